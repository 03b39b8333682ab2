namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Describes the access scope of a field.
    /// </summary>
    public enum FieldScopeType
    {
        /// <summary>
        /// Explicit values may be persisted; do not renumber them.
        /// </summary>
        Public = 0,
        Private = 1,
        Protected = 2,
        Internal = 3,
        InternalProtected = 4
    }
}
