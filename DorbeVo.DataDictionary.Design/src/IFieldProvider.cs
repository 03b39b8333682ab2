/*
 * Converts fields to and from a string, and finds a field by name through an out parameter.
 */
using System.Collections.Generic;
namespace DorbeVo.DataDictionary.Design
{
    public interface IFieldProvider
    {
        IEnumerable<IField> FieldsFromString(string fieldsStream);
        string FieldsToString(IEnumerable<IField> fieldsCollection);
        bool Field(string fieldName, out IField field);
    }
}
