using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using LINQToFileProvider.Data;

namespace LINQToFileProvider.Translators
{
    /// <summary>
    /// Turns the constant values of a query's filter into named parameters (@p0_, @p1_...), so one
    /// command can be executed again with other values.
    /// </summary>
    internal class Parameterizer : DbExpressionVisitor
    {
        private int m_count;

        public static Expression Parameterize(Expression expression)
        {
            return new Parameterizer().Visit(expression);
        }

        protected override Expression VisitSelect(SelectExpression select)
        {
            Expression where = Visit(select.Where);
            if (where != select.Where)
            {
                return new SelectExpression(select.Type, select.Alias, select.Columns, select.From, where, select.OrderBy, select.GroupBy, select.Skip, select.Take);
            }
            return select;
        }

        protected override Expression VisitConstant(ConstantExpression c)
        {
            // null stays a constant (written NULL); strings, numbers and the Clarion field types
            // become parameters.
            if (c.Value == null || c.Value is bool)
                return c;
            // The name ends in "_", so no name is the start of another (@p1_ and @p10_).
            return new NamedValueExpression("p" + (m_count++) + "_", c);
        }

        protected override Expression VisitMethodCall(MethodCallExpression m)
        {
            // The constant arguments of SUB/ROUND and the like are written in place by the
            // filter formatter, which reads them as constants.
            Expression obj = Visit(m.Object);
            if (obj != m.Object)
                return Expression.Call(obj, m.Method, m.Arguments);
            return m;
        }
    }

    // The query language's clean-up passes. The provider builds one select over the file or
    // the joins of the files, declaring each column once: there is no inner select to merge or
    // trim and no column to drop, so each pass hands the select back as it is.

    internal static class UnusedColumnRemover
    {
        public static Expression Remove(Expression expression)
        {
            return expression;
        }
    }

    internal static class RedundantColumnRemover
    {
        public static Expression Remove(Expression expression)
        {
            return expression;
        }
    }

    internal static class RedundantSubqueryRemover
    {
        public static Expression Remove(Expression expression)
        {
            return expression;
        }
    }
}
