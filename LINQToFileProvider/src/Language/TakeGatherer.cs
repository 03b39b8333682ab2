/*
 * Turns a Take or TakeWhile partitioning unit into a TakeScenario holding a compiled predicate
 * over the taken-record index. Take n becomes "index < n", so with n = 2 the indices 0 and 1 pass.
 * TakeWhile's predicate is rewritten by the base visitor and compiled unchanged.
 */
namespace LINQToFileProvider.Language
{
    #region Using
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using LINQToFileProvider.Data; 
    #endregion

    /// <summary>
    /// Visitor that parses a Take/TakeWhile partitioning unit
    /// </summary>
    internal class TakeGatherer : PartitioningUnitGatherer
    {
        /// <summary>
        /// Stays null until VisitPartitioningUnit sets it.
        /// </summary>
        private TakeScenario m_take;

        private TakeGatherer(Dictionary<string, FileProperties> aliasedProps)
            : base(aliasedProps)
        {
        }
        /// <summary>
        /// Create a TakeScenario instance from a PartitioningUnit
        /// </summary>
        public static TakeScenario Gather(PartitioningChainUnit exp, Dictionary<string,FileProperties> aliasedProps)
        {
            // A new visitor is made for each call, so the result of one call is never mixed with
            // another.
            TakeGatherer builder = new TakeGatherer(aliasedProps);
            builder.VisitPartitioningUnit(exp);
            return builder.m_take;
        }

        /// <summary>
        /// Visit a PartitioningUnit produces a TakeScenario instance
        /// </summary>
        protected override Expression VisitPartitioningUnit(PartitioningChainUnit unit)
        {
            LambdaExpression lambda;
            if (unit.UnitType == PartitioningChainType.Take)
            {
                // unit.Value must be an int-typed expression for LessThan to be built against the
                // int index parameter.
                lambda = Expression.Lambda(Expression.LessThan(m_index, unit.Value), m_index);
            }
            else
            {
                var body = Visit(unit.Value);
                lambda = Expression.Lambda(body, m_index);
                
            }
            m_take = new TakeScenario(lambda.Compile());
            return unit;
        }
    }
}
