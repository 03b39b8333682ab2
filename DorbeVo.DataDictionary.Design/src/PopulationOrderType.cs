/*
 * Normal is 0, First 1 and Last 2, so the explicit 3 on NotSet matches its position.
 */
namespace DorbeVo.DataDictionary.Design
{
    public enum PopulationOrderType
    {
        Normal,
        First,
        Last,
        NotSet = 3
    }
}
