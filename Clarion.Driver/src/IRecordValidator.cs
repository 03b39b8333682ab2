namespace Clarion
{
    /// <summary>
    /// Validate returns null when the record is valid; otherwise the errors are nested by field
    /// name.
    /// </summary>
    public interface IRecordValidator
    {
        // Return an IDataErrorInfo object or null if the record is valid
        // The top level group has dataerrorinfo with an item indexer for the property name,
        // with the main data error containing an object that is a collecion of dataerrorinfo!
        System.ComponentModel.IDataErrorInfo Validate( CGroup record );
    }
}
