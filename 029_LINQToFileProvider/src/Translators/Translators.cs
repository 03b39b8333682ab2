using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using LINQToFileProvider.Data;

namespace LINQToFileProvider.Translators
{
    /// <summary>
    /// Turns the constant values of a query's filter into named parameters (@p0, @p1...), so one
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

    /// <summary>
    /// Drops the columns of an inner select that the outer select does not read.
    /// </summary>
    internal class UnusedColumnRemover : DbExpressionVisitor
    {
        private Dictionary<string, HashSet<string>> m_used = new Dictionary<string, HashSet<string>>();

        public static Expression Remove(Expression expression)
        {
            return new UnusedColumnRemover().Visit(expression);
        }

        protected override Expression VisitColumn(ColumnExpression column)
        {
            HashSet<string> names;
            if (!m_used.TryGetValue(column.Alias.ToString(), out names))
            {
                names = new HashSet<string>();
                m_used.Add(column.Alias.ToString(), names);
            }
            names.Add(column.Name);
            return column;
        }

        protected override Expression VisitSelect(SelectExpression select)
        {
            foreach (ColumnDeclaration column in select.Columns)
                Visit(column.Expression);
            Visit(select.Where);
            if (select.OrderBy != null)
                foreach (OrderExpression order in select.OrderBy)
                    Visit(order.Expression);
            if (select.GroupBy != null)
                foreach (Expression group in select.GroupBy)
                    Visit(group);

            Expression from = select.From;
            SelectExpression inner = from as SelectExpression;
            if (inner != null)
            {
                HashSet<string> used;
                m_used.TryGetValue(inner.Alias.ToString(), out used);
                List<ColumnDeclaration> kept = new List<ColumnDeclaration>();
                foreach (ColumnDeclaration column in inner.Columns)
                {
                    if (used != null && used.Contains(column.Name))
                        kept.Add(column);
                }
                if (kept.Count != inner.Columns.Count)
                {
                    inner = new SelectExpression(inner.Type, inner.Alias, kept, inner.From, inner.Where, inner.OrderBy, inner.GroupBy, inner.Skip, inner.Take);
                }
                from = Visit(inner);
            }
            if (from != select.From)
            {
                return new SelectExpression(select.Type, select.Alias, select.Columns, from, select.Where, select.OrderBy, select.GroupBy, select.Skip, select.Take);
            }
            return select;
        }
    }

    /// <summary>
    /// Drops a column declared twice in one select under the same name for the same field.
    /// </summary>
    internal class RedundantColumnRemover : DbExpressionVisitor
    {
        public static Expression Remove(Expression expression)
        {
            return new RedundantColumnRemover().Visit(expression);
        }

        protected override Expression VisitSelect(SelectExpression select)
        {
            select = (SelectExpression)base.VisitSelect(select);
            List<ColumnDeclaration> kept = new List<ColumnDeclaration>();
            HashSet<string> seen = new HashSet<string>();
            foreach (ColumnDeclaration column in select.Columns)
            {
                if (seen.Add(column.Name + "=" + column.Expression))
                    kept.Add(column);
            }
            if (kept.Count != select.Columns.Count)
            {
                return new SelectExpression(select.Type, select.Alias, kept, select.From, select.Where, select.OrderBy, select.GroupBy, select.Skip, select.Take);
            }
            return select;
        }
    }

    /// <summary>
    /// Merges a select over a plain inner select (no grouping, skip or take) into one level: the
    /// filters are joined with AND, the outer order comes first, and the outer columns are
    /// pointed at the inner source.
    /// </summary>
    internal class RedundantSubqueryRemover : DbExpressionVisitor
    {
        public static Expression Remove(Expression expression)
        {
            return new RedundantSubqueryRemover().Visit(expression);
        }

        protected override Expression VisitSelect(SelectExpression select)
        {
            select = (SelectExpression)base.VisitSelect(select);
            SelectExpression inner = select.From as SelectExpression;
            if (inner == null || (inner.GroupBy != null && inner.GroupBy.Count > 0) || inner.Skip != null || inner.Take != null)
                return select;

            Dictionary<string, Expression> map = new Dictionary<string, Expression>();
            foreach (ColumnDeclaration column in inner.Columns)
                map[column.Name] = column.Expression;
            ColumnMapper mapper = new ColumnMapper(inner.Alias, map);

            List<ColumnDeclaration> columns = new List<ColumnDeclaration>();
            foreach (ColumnDeclaration column in select.Columns)
                columns.Add(new ColumnDeclaration(column.Name, mapper.Visit(column.Expression)));

            Expression where = mapper.Visit(select.Where);
            if (inner.Where != null)
                where = where == null ? inner.Where : Expression.AndAlso(inner.Where, where);

            List<OrderExpression> orders = new List<OrderExpression>();
            if (select.OrderBy != null)
                foreach (OrderExpression order in select.OrderBy)
                    orders.Add(new OrderExpression(order.OrderType, mapper.Visit(order.Expression)));
            if (inner.OrderBy != null)
                orders.AddRange(inner.OrderBy);

            List<Expression> groups = null;
            if (select.GroupBy != null)
            {
                groups = new List<Expression>();
                foreach (Expression group in select.GroupBy)
                    groups.Add(mapper.Visit(group));
            }

            return new SelectExpression(select.Type, select.Alias, columns, inner.From, where, orders, groups,
                mapper.Visit(select.Skip), mapper.Visit(select.Take));
        }

        private class ColumnMapper : DbExpressionVisitor
        {
            private TableAlias m_alias;
            private Dictionary<string, Expression> m_map;

            public ColumnMapper(TableAlias alias, Dictionary<string, Expression> map)
            {
                m_alias = alias;
                m_map = map;
            }

            protected override Expression VisitColumn(ColumnExpression column)
            {
                Expression mapped;
                if (column.Alias == m_alias && m_map.TryGetValue(column.Name, out mapped))
                    return mapped;
                return column;
            }
        }
    }
}
