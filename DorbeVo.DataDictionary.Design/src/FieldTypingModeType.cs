namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Describes the typing mode of a field.
    /// </summary>
    public enum FieldTypingModeType
    {
        /// <summary>
        /// None (0) is the default when no typing mode is set.
        /// </summary>
        None = 0,
        Insert = 1,
        Overwrite = 2
    }
}
