namespace LINQToFileProvider.Language
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using LINQToFileProvider.Data;
    using Clarion;
    #endregion
    /// <summary>
    /// Base class for partitioning evaluation and handling
    /// </summary>
    internal abstract class PartitioningUnitGatherer : DbExpressionVisitor
    {
        #region Properties

        private Dictionary<string, FileProperties> m_aliasedProps = new Dictionary<string, FileProperties>();
        /// <summary>
        /// Index value provided from Clarion RTL (used in partitioning evaluation)
        /// </summary>
        protected ParameterExpression m_index;

        #endregion

        #region Constructor

        /// <summary>
        /// Create
        /// </summary>
        protected PartitioningUnitGatherer(Dictionary<string, FileProperties> aliasedProps)
        {
            m_aliasedProps = aliasedProps;
            // A single index parameter shared by every lambda compiled from this visitor.
            m_index = Expression.Parameter(typeof(int), "index");
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Visit a ColumnExpression and replace with the corresponding columns from the Clarion Record Structure
        /// </summary>
        /// <returns>Modified ColumnExpression</returns>
        protected override Expression VisitColumn(ColumnExpression column)
        {
            FileProperties fileprop;
            if (!m_aliasedProps.TryGetValue(column.Alias.ToString(), out fileprop))
                return column;
            CFile file = fileprop.File;
            CGroup record = file.__CLA_GetRecord();
            // Columns bind to the file's live record buffer, so compiled predicates read whatever
            // record is loaded when they are called.
            return Expression.Field(Expression.Constant(record), column.Name);
        }
        /// <summary>
        /// Visit a NamedValueExpression in a partitioning expression and replace with a values that is
        /// variable dependant.
        /// </summary>
        /// <returns>Value of the NamedValueExpression Expression</returns>
        protected override Expression VisitNamedValue(NamedValueExpression value)
        {
            return value.Value;
        }
        /// <summary>
        /// Visit a PartitioningChainIndexExpression and replace with the index expression.
        /// </summary>
        /// <returns>Index expression</returns>
        protected override Expression VisitPartitioningChainIndex(PartitioningChainIndexExpression index)
        {
            return m_index;
        } 
        #endregion
    }
}
