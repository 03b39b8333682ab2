namespace Clarion
{
/// <summary>
/// PrintDialog property values
/// </summary>
//----------------
public enum EPropPrint
{
  /// <summary>
  /// Print properties sit in one block of codes; the first group describes the page and device
  /// settings.
  /// </summary>
  devmode = 0x7B00, // report only
  paper = 0x7B01,
  paperheight = 0x7B02,
  paperwidth = 0x7B03,
  percent = 0x7B04,
  copies = 0x7B05,
  paperbin = 0x7B06,
  resolution = 0x7B07,
  color = 0x7B08,
  duplex = 0x7B09,
  yresolution = 0x7B0A,
  fontmode = 0x7B0B, // report only

  /// <summary>
  /// The second block starts at an offset of 0x20 and holds the output and page-range settings.
  /// </summary>
  printtofile = 0x7B20,
  printtoname = 0x7B21,
  frompage = 0x7B22,
  topage = 0x7B23,
  frommin = 0x7B24, // report only
  tomax = 0x7B25, // report only
  collate = 0x7B26,

  /// <summary>
  /// From here on every code applies to reports only.
  /// </summary>
  driver = 0x7B27, // report only
  device = 0x7B28, // report only
  port = 0x7B29, // report only
  context = 0x7B2A, // report only
  generateall = 0x7B2B, // report only
  extend = 0x7B2C // report only
}

/// <summary>
/// Paper Kind
/// </summary>
//----------------
public enum EPaperKind
{
  /// <summary>
  /// Numbers 1 to 41 follow the standard printer paper-size codes; the comment gives the display
  /// name twice.
  /// </summary>
  LETTER = 1, // "Letter,Letter",
  LETTERSMALL = 2, // "Letter Small,Letter Small",
  TABLOID = 3, // "Tabloid,Tabloid",
  LEDGER = 4, // "Ledger,Ledger",
  LEGAL = 5, // "Legal,Legal",
  STATEMENT = 6, // "Statement,Statement",
  EXECUTIVE = 7, // "Executive,Executive",
  A3 = 8, // "A3,A3",
  A4 = 9, // "A4,A4",
  A4SMALL = 10, // "A4 Small,A4 Small",
  A5 = 11, // "A5,A5",
  B4 = 12, // "B4,B4",
  B5 = 13, // "B5,B5",
  FOLIO = 14, // "Folio,Folio",
  QUARTO = 15, // "Quarto,Quarto",
  SZ10X14 = 16, // "10x14,10x14",
  SZ11X17 = 17, // "11x17,11x17",
  NOTE = 18, // "Note,Note",
  ENV_9 = 19, // "Envelope #9,Envelope #9",
  ENV_10 = 20, // "Envelope #10,Envelope #10",
  ENV_11 = 21, // "Envelope #11,Envelope #11",
  ENV_12 = 22, // "Envelope #12,Envelope #12",
  ENV_14 = 23, // "Envelope #14,Envelope #14",
  CSHEET = 24, // "Sheet C,Sheet C",
  DSHEET = 25, // "Sheet D,Sheet D",
  ESHEET = 26, // "Sheet E,Sheet E",
  ENV_DL = 27, // "Envelope DL,Envelope DL",
  ENV_C5 = 28, // "Envelope C5,Envelope C5",
  ENV_C3 = 29, // "Envelope C3,Envelope C3",
  ENV_C4 = 30, // "Envelope C4,Envelope C4",
  ENV_C6 = 31, // "Envelope C6,Envelope C6",
  ENV_C65 = 32, // "Envelope C65,Envelope C65",
  ENV_B4 = 33, // "Envelope B4,Envelope B4",
  ENV_B5 = 34, // "Envelope B5,Envelope B5",
  ENV_B6 = 35, // "Envelope B6,Envelope B6",
  ENV_ITALY = 36, // "Envelope,Envelope",
  ENV_MONARCH = 37, // "Envelope Monarch,Envelope Monarch",
  ENV_PERSONAL = 38, // "6 3/4 Envelope,6 3/4 Envelope",
  FANFOLD_US = 39, // "US Std Fanfold,US Std Fanfold",
  FANFOLD_STD_GERMAN = 40, // "German Legal Fanfold,German Legal Fanfold",
  FANFOLD_LGL_GERMAN = 41, // "German Std Fanfold,German Std Fanfold",
  /// <summary>
  /// LAST marks the top of the built-in range, so checks against it must be updated if sizes are
  /// added.
  /// </summary>
  LAST = FANFOLD_LGL_GERMAN,
  /// <summary>
  /// Codes from 256 up are for custom paper sizes.
  /// </summary>
  USER = 256
}
}
