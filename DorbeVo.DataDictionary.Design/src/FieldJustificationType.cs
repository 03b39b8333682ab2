namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Describes the justification of a field.
    /// </summary>
    public enum FieldJustificationType
    {
        /// <summary>
        /// None (0) is the default for an unset justification.
        /// </summary>
        None = 0,
        Left = 1,
        Right = 2,
        Center = 3,
        Decimal = 4
    }
}
