namespace LINQToFileProvider.Utilities
{
    /// <summary>The aggregate functions of a query: Count, Sum, Min, Max, Average.</summary>
    internal enum AggregateType
    {
        Count,
        Sum,
        Min,
        Max,
        Average
    }
}
