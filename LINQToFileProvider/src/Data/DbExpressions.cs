/*
 * Defines the extra node kinds of the file query tree, all deriving from Expression through
 * DbExpression: tables, columns, selects, joins, IS NULL, BETWEEN, named parameters and the
 * skip/take partitioning nodes. DbExpression reports its DbExpressionType cast to ExpressionType,
 * so the standard NodeType carries values from 1000 up. DbExpressionVisitor casts NodeType back to
 * route these values to its own Visit* methods and passes other nodes to ExpressionVisitor. A node
 * is never changed after construction; visitors build a new one only when a visited child comes
 * back as a different object. PartitioningChainExpression is the one node that runs a query
 * itself, turning another select's rows into filter text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Data.Query;
using System.Linq.Expressions;

using LINQToFileProvider.Language;

namespace System.Linq.Data.Query
{
    /// <summary>
    /// The node types of the query tree beyond the ones of System.Linq.Expressions. Their values
    /// lie above every ExpressionType, so a node is told apart by casting its NodeType.
    /// </summary>
    public enum DbExpressionType
    {
        /// <summary>
        /// Starting at 1000 keeps every member apart from the ExpressionType values. Each later
        /// member counts up by one, so NamedValue is 1010 and PartitioningChainIndex is 1013.
        /// Aggregate, AggregateSubquery, ScalarSubquery and Function have no case in
        /// DbExpressionVisitor.Visit, so a node reporting them goes to ExpressionVisitor.
        /// </summary>
        Table = 1000,
        Column,
        Select,
        Join,
        Aggregate,
        AggregateSubquery,
        ScalarSubquery,
        Function,
        IsNull,
        Between,
        NamedValue,
        PartitioningChain,
        PartitioningUnit,
        PartitioningChainIndex
    }
}

namespace LINQToFileProvider.Data
{
    /// <summary>
    /// The node types of the query language that the filter formatter compares with NodeType.
    /// </summary>
    internal static class LanguageExpressionType
    {
        /// <summary>
        /// Gives NamedValue (1010) as an ExpressionType, so it can be compared with NodeType
        /// without a cast at each use.
        /// </summary>
        public const ExpressionType NamedValue = (ExpressionType)DbExpressionType.NamedValue;
    }

    /// <summary>
    /// The name of one source of a query (a FILE, or a select). Two aliases are the same only if
    /// they are the same object; the text is what the filter and order strings carry.
    /// </summary>
    internal class TableAlias
    {
        private string m_name;

        public TableAlias(string name)
        {
            m_name = name;
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    /// <summary>
    /// Base of every node here: it stores the kind and result type itself and returns them from the
    /// NodeType and Type overrides.
    /// </summary>
    internal abstract class DbExpression : Expression
    {
        private DbExpressionType m_nodeType;
        private Type m_type;

        protected DbExpression(DbExpressionType nodeType, Type type)
        {
            m_nodeType = nodeType;
            m_type = type;
        }

        public override ExpressionType NodeType
        {
            // The cast keeps the number, for example Select gives (ExpressionType)1002, which
            // DbExpressionVisitor.Visit casts back to find the node.
            get { return (ExpressionType)m_nodeType; }
        }

        public override Type Type
        {
            get { return m_type; }
        }
    }

    /// <summary>A FILE used as a query source, by the name the provider registered it under.</summary>
    internal class TableExpression : DbExpression
    {
        private TableAlias m_alias;
        private string m_name;

        public TableExpression(Type type, TableAlias alias, string name)
            : base(DbExpressionType.Table, type)
        {
            m_alias = alias;
            m_name = name;
        }

        public TableAlias Alias { get { return m_alias; } }
        public string Name { get { return m_name; } }
    }

    /// <summary>A field of the record of the source with the given alias.</summary>
    internal class ColumnExpression : DbExpression
    {
        private TableAlias m_alias;
        private string m_name;

        public ColumnExpression(Type type, TableAlias alias, string name)
            : base(DbExpressionType.Column, type)
        {
            m_alias = alias;
            m_name = name;
        }

        public TableAlias Alias { get { return m_alias; } }
        public string Name { get { return m_name; } }

        public override string ToString()
        {
            // Joins the alias text and field name with a colon, for example alias A and field NAME
            // give "A:NAME"; a null alias prints as an empty string.
            return m_alias + ":" + m_name;
        }
    }

    /// <summary>An output column of a select: its name and the expression giving its value.</summary>
    internal class ColumnDeclaration
    {
        private string m_name;
        private Expression m_expression;

        public ColumnDeclaration(string name, Expression expression)
        {
            m_name = name;
            m_expression = expression;
        }

        public string Name { get { return m_name; } }
        public Expression Expression { get { return m_expression; } }
    }

    internal enum OrderType
    {
        Asc,
        Desc
    }

    internal class OrderExpression
    {
        private OrderType m_orderType;
        private Expression m_expression;

        public OrderExpression(OrderType orderType, Expression expression)
        {
            m_orderType = orderType;
            m_expression = expression;
        }

        public OrderType OrderType { get { return m_orderType; } }
        public Expression Expression { get { return m_expression; } }
    }

    internal enum JoinType
    {
        CrossJoin,
        InnerJoin,
        LeftOuter
    }

    internal class JoinExpression : DbExpression
    {
        private JoinType m_join;
        private Expression m_left;
        private Expression m_right;
        private Expression m_condition;

        public JoinExpression(Type type, JoinType join, Expression left, Expression right, Expression condition)
            : base(DbExpressionType.Join, type)
        {
            m_join = join;
            m_left = left;
            m_right = right;
            m_condition = condition;
        }

        public JoinType Join { get { return m_join; } }
        public Expression Left { get { return m_left; } }
        public Expression Right { get { return m_right; } }
        public Expression Condition { get { return m_condition; } }
    }

    /// <summary>
    /// One level of a query: the columns read, the source, the filter, grouping, order and the
    /// skip/take units.
    /// </summary>
    internal class SelectExpression : DbExpression
    {
        private TableAlias m_alias;
        private ReadOnlyCollection<ColumnDeclaration> m_columns;
        private Expression m_from;
        private Expression m_where;
        private ReadOnlyCollection<OrderExpression> m_orderBy;
        private ReadOnlyCollection<Expression> m_groupBy;
        private Expression m_skip;
        private Expression m_take;

        public SelectExpression(Type type, TableAlias alias, IEnumerable<ColumnDeclaration> columns, Expression from, Expression where,
            IEnumerable<OrderExpression> orderBy, IEnumerable<Expression> groupBy, Expression skip, Expression take)
            : base(DbExpressionType.Select, type)
        {
            m_alias = alias;
            // A null column list becomes an empty collection, but null order and group lists stay
            // null, so readers must test OrderBy and GroupBy for null but not Columns. All three
            // lists are copied, so later changes to the caller's sequences do not reach the node.
            m_columns = new List<ColumnDeclaration>(columns ?? new ColumnDeclaration[0]).AsReadOnly();
            m_from = from;
            m_where = where;
            m_orderBy = orderBy == null ? null : new List<OrderExpression>(orderBy).AsReadOnly();
            m_groupBy = groupBy == null ? null : new List<Expression>(groupBy).AsReadOnly();
            m_skip = skip;
            m_take = take;
        }

        public TableAlias Alias { get { return m_alias; } }
        public ReadOnlyCollection<ColumnDeclaration> Columns { get { return m_columns; } }
        public Expression From { get { return m_from; } }
        public Expression Where { get { return m_where; } }
        public ReadOnlyCollection<OrderExpression> OrderBy { get { return m_orderBy; } }
        public ReadOnlyCollection<Expression> GroupBy { get { return m_groupBy; } }
        public Expression Skip { get { return m_skip; } }
        public Expression Take { get { return m_take; } }
    }

    internal class IsNullExpression : DbExpression
    {
        private Expression m_expression;

        public IsNullExpression(Expression expression)
            : base(DbExpressionType.IsNull, typeof(bool))
        {
            m_expression = expression;
        }

        public Expression Expression { get { return m_expression; } }
    }

    internal class BetweenExpression : DbExpression
    {
        private Expression m_expression;
        private Expression m_lower;
        private Expression m_upper;

        public BetweenExpression(Expression expression, Expression lower, Expression upper)
            : base(DbExpressionType.Between, expression.Type)
        {
            m_expression = expression;
            m_lower = lower;
            m_upper = upper;
        }

        public Expression Expression { get { return m_expression; } }
        public Expression Lower { get { return m_lower; } }
        public Expression Upper { get { return m_upper; } }
    }

    /// <summary>A value handed to the query as a named parameter (written @name in a filter).</summary>
    internal class NamedValueExpression : DbExpression
    {
        private string m_name;
        private Expression m_value;

        public NamedValueExpression(string name, Expression value)
            : base(DbExpressionType.NamedValue, value.Type)
        {
            m_name = name;
            m_value = value;
        }

        public string Name { get { return m_name; } }
        public Expression Value { get { return m_value; } }
    }

    internal enum PartitioningChainType
    {
        Skip,
        SkipWhile,
        Take,
        TakeWhile
    }

    /// <summary>
    /// A Skip/Take (count) or SkipWhile/TakeWhile (predicate over the record and the row index)
    /// of a select.
    /// </summary>
    internal class PartitioningChainUnit : DbExpression
    {
        private PartitioningChainType m_unitType;
        private Expression m_value;

        public PartitioningChainUnit(PartitioningChainType unitType, Expression value)
            : base(DbExpressionType.PartitioningUnit, value.Type)
        {
            m_unitType = unitType;
            m_value = value;
        }

        public PartitioningChainType UnitType { get { return m_unitType; } }
        public Expression Value { get { return m_value; } }
    }

    /// <summary>The row index argument of a SkipWhile/TakeWhile predicate.</summary>
    internal class PartitioningChainIndexExpression : DbExpression
    {
        public PartitioningChainIndexExpression()
            : base(DbExpressionType.PartitioningChainIndex, typeof(int))
        {
        }
    }

    /// <summary>
    /// A filter condition given by the rows of another select: when formatted, the select runs
    /// and each of its rows becomes one "(field = value AND ...)" alternative.
    /// </summary>
    internal class PartitioningChainExpression : DbExpression
    {
        private SelectExpression m_source;
        private Dictionary<string, FileProperties> m_files;
        /// <summary>
        /// Kept for BuildPartitioningResult: files go to the query executor and fieldsMap to the
        /// builder of the WHERE text.
        /// </summary>
        private Dictionary<string, Delegate> m_fieldsMap;

        public PartitioningChainExpression(SelectExpression source, Dictionary<string, FileProperties> files, Dictionary<string, Delegate> fieldsMap)
            : base(DbExpressionType.PartitioningChain, typeof(bool))
        {
            m_source = source;
            m_files = files;
            m_fieldsMap = fieldsMap;
        }

        public SelectExpression Source { get { return m_source; } }

        public string BuildPartitioningResult(string[] paramNames, object[] paramValues)
        {
            // The select runs now with the given parameters, each name paired with the value at
            // the same index. The reader is passed with the field map to
            // CreatePartioningSubqueryWhere and is disposed whether or not that call throws.
            FileQueryReader reader = FileQueryExecutor.ExecuteReader(m_source, m_files, new List<string>(paramNames).AsReadOnly(), paramValues);
            try
            {
                return ElementExecutors.CreatePartioningSubqueryWhere(reader, m_fieldsMap);
            }
            finally
            {
                reader.Dispose();
            }
        }
    }

    /// <summary>
    /// An expression visitor that also knows the query nodes above. A visitor overrides the
    /// Visit* method of a node to act on it; the defaults visit the children.
    /// </summary>
    internal abstract class DbExpressionVisitor : ExpressionVisitor
    {
        public override Expression Visit(Expression exp)
        {
            // A missing child, such as a select without Where, stays null; the reference
            // comparisons in the rebuild methods rely on this.
            if (exp == null)
                return null;

            // Every NodeType is cast, built-in ones too, and only the values listed here match;
            // every other kind falls through to ExpressionVisitor.
            switch ((DbExpressionType)exp.NodeType)
            {
                case DbExpressionType.Table:
                    return VisitTable((TableExpression)exp);
                case DbExpressionType.Column:
                    return VisitColumn((ColumnExpression)exp);
                case DbExpressionType.Select:
                    return VisitSelect((SelectExpression)exp);
                case DbExpressionType.Join:
                    return VisitJoin((JoinExpression)exp);
                case DbExpressionType.IsNull:
                    return VisitIsNull((IsNullExpression)exp);
                case DbExpressionType.Between:
                    return VisitBetween((BetweenExpression)exp);
                case DbExpressionType.NamedValue:
                    return VisitNamedValue((NamedValueExpression)exp);
                case DbExpressionType.PartitioningChain:
                    return VisitPartitioningChain((PartitioningChainExpression)exp);
                case DbExpressionType.PartitioningUnit:
                    return VisitPartitioningUnit((PartitioningChainUnit)exp);
                case DbExpressionType.PartitioningChainIndex:
                    return VisitPartitioningChainIndex((PartitioningChainIndexExpression)exp);
            }

            return base.Visit(exp);
        }

        /// <summary>
        /// Routes member visits through VisitMemberAccess so that subclasses can override that
        /// method; its default still ends in ExpressionVisitor's own member handling.
        /// </summary>
        protected override Expression VisitMember(MemberExpression node)
        {
            return VisitMemberAccess(node);
        }

        protected virtual Expression VisitMemberAccess(MemberExpression m)
        {
            return base.VisitMember(m);
        }

        /// <summary>
        /// Table, column, named value, partitioning chain and index nodes come back as the same
        /// object by default, so no rebuild happens above them. Their inner parts, such as
        /// NamedValueExpression.Value or the chain's Source, are not visited.
        /// </summary>
        protected virtual Expression VisitTable(TableExpression table)
        {
            return table;
        }

        protected virtual Expression VisitColumn(ColumnExpression column)
        {
            return column;
        }

        protected virtual Expression VisitSelect(SelectExpression select)
        {
            // Only From and Where are visited; columns, order, group, skip and take are carried
            // over unchanged, even into a new node. Because the comparison is by reference, a
            // visitor that changes nothing gets the very same select back.
            Expression from = Visit(select.From);
            Expression where = Visit(select.Where);
            if (from != select.From || where != select.Where)
            {
                return new SelectExpression(select.Type, select.Alias, select.Columns, from, where, select.OrderBy, select.GroupBy, select.Skip, select.Take);
            }
            return select;
        }

        protected virtual Expression VisitJoin(JoinExpression join)
        {
            Expression left = Visit(join.Left);
            Expression right = Visit(join.Right);
            Expression condition = Visit(join.Condition);
            if (left != join.Left || right != join.Right || condition != join.Condition)
            {
                // join.Type is the result type and join.Join is the kind of join, so a rebuilt
                // join keeps both.
                return new JoinExpression(join.Type, join.Join, left, right, condition);
            }
            return join;
        }

        protected virtual Expression VisitIsNull(IsNullExpression isnull)
        {
            Expression expr = Visit(isnull.Expression);
            return expr != isnull.Expression ? new IsNullExpression(expr) : isnull;
        }

        protected virtual Expression VisitBetween(BetweenExpression between)
        {
            Expression expr = Visit(between.Expression);
            Expression lower = Visit(between.Lower);
            Expression upper = Visit(between.Upper);
            if (expr != between.Expression || lower != between.Lower || upper != between.Upper)
            {
                // A rebuilt BETWEEN takes its type from the newly visited tested expression.
                return new BetweenExpression(expr, lower, upper);
            }
            return between;
        }

        protected virtual Expression VisitNamedValue(NamedValueExpression value)
        {
            return value;
        }

        protected virtual Expression VisitPartitioningChain(PartitioningChainExpression chain)
        {
            return chain;
        }

        protected virtual Expression VisitPartitioningUnit(PartitioningChainUnit unit)
        {
            // Only the count or predicate is visited, and a new unit keeps the same UnitType.
            Expression value = Visit(unit.Value);
            return value != unit.Value ? new PartitioningChainUnit(unit.UnitType, value) : unit;
        }

        protected virtual Expression VisitPartitioningChainIndex(PartitioningChainIndexExpression index)
        {
            return index;
        }
    }
}
