namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// A data field declared as a variable (global data, trigger data), with its source text.
    /// </summary>
    public interface IVariable : IDataField
    {
        string FieldStruct { get; }
        string FieldStatement { get; }
    }
}
