/*
 * Turns a Skip or SkipWhile partitioning unit into a SkipScenario. Skip takes its constant count
 * directly. SkipWhile's predicate is rewritten by the base visitor: columns become fields of the
 * live record buffer and the chain index becomes the int parameter. The result is then compiled
 * into an index predicate.
 */
namespace LINQToFileProvider.Language
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using LINQToFileProvider.Data;

    #endregion

    /// <summary>
    /// Visitor that parses a Skip/SkipWhile partitioning unit
    /// </summary>
    internal class SkipGatherer : PartitioningUnitGatherer
    {
        /// <summary>
        /// Stays null until VisitPartitioningUnit sets it.
        /// </summary>
        private SkipScenario m_skip;

        private SkipGatherer(Dictionary<string, FileProperties> aliasedProps)
            : base(aliasedProps)
        {
        }
        /// <summary>
        /// Create a SkipScenario instance from a PartitioningUnit
        /// </summary>
        public static SkipScenario Gather(PartitioningChainUnit exp, Dictionary<string,FileProperties> aliasedProps)
        {
            // A new visitor is made for each call, so the result of one call is never mixed with
            // another.
            SkipGatherer builder = new SkipGatherer(aliasedProps);
            builder.VisitPartitioningUnit(exp);
            return builder.m_skip;
        }

        /// <summary>
        /// Visit a PartitioningUnit produces a SkipScenario instance
        /// </summary>
        protected override Expression VisitPartitioningUnit(PartitioningChainUnit unit)
        {
            if (unit.UnitType == PartitioningChainType.Skip)
            {
                ConstantExpression cex = (ConstantExpression)unit.Value;
                // The unit value must be a ConstantExpression; a value of 3 gives
                // SkipSingleScenario(3).
                m_skip = new SkipSingleScenario(Convert.ToInt32(cex.Value));
            }
            else
            {
                var body = Visit(unit.Value);
                LambdaExpression lambda = Expression.Lambda(body, m_index);
                // Compiling over m_index yields the Func<int, bool> that SkipWhileScenario casts
                // the delegate to.
                m_skip = new SkipWhileScenario(lambda.Compile());
            }
            return unit;
        }
    }
}
