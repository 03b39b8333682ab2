namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Describes the format used when a dictionary item is placed on the clipboard.
    /// </summary>
    public enum DictionaryItemClipboardFormat
    {
        /// <summary>
        /// Values are explicit and may be stored, so append new formats rather than renumbering.
        /// </summary>
        Simple = 0,
        Win32FileStructure = 1,
        Win32FileStructureWithInitialValue = 2,
        DotNetFileStructure = 3,
        DotNetFileStructureWithInitialValue = 4,
        ScreenControl = 5,
        ReportControl = 6,
        Xml = 7,
        Txa = 8,
        ADO = 9, Author = 10, CSharp = 11, VBNet = 12, ClarionCode = 13, ClarionCodeOtherFormat = 14,
        CompatibleTemplate = 15, Template = 16, Field = 17, FullControl = 18, Name = 19, Tab = 20,
        Text = 21, TransferAscii = 22
    }
}
