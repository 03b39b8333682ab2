/*
 * A dated comment with its details and user, comparable with another comment.
 */
using System;
namespace DorbeVo.DataDictionary.Design
{
    public interface IDataDictionaryComment : IEquatable<IDataDictionaryComment>
    {
        DateTime Date { get; }
        string Details { get; }
        string User { get; }
    }
}
