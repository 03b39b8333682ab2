/*
 * One column of a key together with its sort direction.
 */
namespace DorbeVo.DataDictionary.Design
{
    public interface IKeyComponent
    {
        IColumn Column { get; }
        bool IsAscending { get; }
    }
}
