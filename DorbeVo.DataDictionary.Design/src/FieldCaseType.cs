namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Describes the letter case applied to a field.
    /// </summary>
    public enum FieldCaseType
    {
        /// <summary>
        /// Explicit values may be persisted; do not renumber them.
        /// </summary>
        Normal = 0,
        Uppercase = 1,
        WordCapitalize = 2
    }
}
