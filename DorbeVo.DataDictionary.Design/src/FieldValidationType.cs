namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Describes the validation applied to a field.
    /// </summary>
    public enum FieldValidationType
    {
        /// <summary>
        /// None (0) means no validation and is the default.
        /// </summary>
        None = 0,
        NonZero = 1,
        InRange = 2,
        Boolean = 3,
        InFile = 4,
        InList = 5,
        RULSet = 6
    }
}
