using System.Drawing.Printing;

namespace ReportConvert.TxrParser
{
    public class PaperInfo
    {
        public PaperInfo()
        {
        }

        /// <summary>
        /// Indexed by the stored paper type number; entries 0 and 1 both give Letter, so the number
        /// lines up with the printing paper codes that start at 1. Adding or removing an entry
        /// shifts every later mapping.
        /// </summary>
        public static PaperKind[] m_KindTransform = {
            PaperKind.Letter,                //A/Letter 8 1/2 x 11 in
            PaperKind.Letter,
            PaperKind.LetterSmall,           //A/Letter Small 8 1/2 x 11 in
            PaperKind.Tabloid,               //A/Tabloid 11 x 17 in
            PaperKind.Ledger,                //A/Ledger 17 x 11 in
            PaperKind.Legal,                 //A/Legal 8 1/2 x 14 in
            PaperKind.Statement,             //A/Statement 5 x 8 1/2 in
            PaperKind.Executive,             //A/Executive 7 1/4 x 10 1/2 in
            PaperKind.A3,                    //A/A3 297 x 420 mm
            PaperKind.A4,                    //A/A4 210 x 297 mm
            PaperKind.A4Small,               //A/A4 Small 210 x 297 mm
            PaperKind.A5,                    //A/A5 148 x 210 mm
            PaperKind.B4,                    //A/B4 250 x 354
            PaperKind.B5,                    //A/B5 182 x 257-mm
            PaperKind.Folio,                 //A/Folio 8 1/2 x 13-in
            PaperKind.Quarto,                //A/Quarto 215 x 275-mm
            PaperKind.Standard10x14,         //A/10x14 in
            PaperKind.Standard11x17,         //A/11x17 in
            PaperKind.Note,                  //A/Note 8 1/2 x 11 in
            PaperKind.Number9Envelope,       //A/#9 Envelope 3 7/8 x 8 7/8
            PaperKind.Number10Envelope,      //A/#10 Envelope 4 1/8 x 9 1/2
            PaperKind.Number11Envelope,      //A/#11 Envelope 4 1/2 x 10 3/8
            PaperKind.Number12Envelope,      //A/#12 Envelope 4 1/4 x 11
            PaperKind.Number14Envelope,      //A/#14 Envelope 5 x 11 1/2
            PaperKind.CSheet,                //A/C size sheet
            PaperKind.DSheet,                //A/D size sheet
            PaperKind.ESheet,                //A/E size sheet
            PaperKind.DLEnvelope,            //A/Envelope DL 110 x 220mm
            PaperKind.C5Envelope,            //A/Envelope C5 162 x 229 mm
            PaperKind.C3Envelope,            //A/Envelope C3  324 x 458 mm
            PaperKind.C4Envelope,            //A/Envelope C4  229 x 324 mm
            PaperKind.C6Envelope,            //A/Envelope C6  114 x 162 mm
            PaperKind.C65Envelope,           //A/Envelope C65 114 x 229 mm
            PaperKind.B4Envelope,            //A/Envelope B4  250 x 353 mm
            PaperKind.B5Envelope,            //A/Envelope B5  176 x 250 mm
            PaperKind.B6Envelope,            //A/Envelope B6  176 x 125 mm
            PaperKind.ItalyEnvelope,         //A/Envelope 110 x 230 mm
            PaperKind.MonarchEnvelope,       //A/Envelope Monarch 3.875 x 7.5 in
            PaperKind.PersonalEnvelope,      //A/6 3/4 Envelope 3.625 x 6.5 in
            PaperKind.USStandardFanfold,     //A/US Std Fanfold 14 7/8 x 11 in
            PaperKind.GermanStandardFanfold, //A/German Std Fanfold 8 1/2 x 12 in
            PaperKind.GermanLegalFanfold,    //A/German Legal Fanfold 8 1/2 x 13 in
            };
    }
}
