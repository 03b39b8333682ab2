namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Describes where data is stored.
    /// </summary>
    public enum DataStorageLocation
    {
        /// <summary>
        /// The explicit values are part of the stored format; keep them unchanged.
        /// </summary>
        Application = 0,
        Dictionary = 1,
        Template = 2,
        File = 3
    }
}
