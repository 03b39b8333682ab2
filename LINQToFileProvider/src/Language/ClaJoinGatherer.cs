/*
 * Turns a tree of join expressions into a tree of JoinInstance nodes rooted at one table. Gather
 * first visits the expression: each join records one JoinCondition with the column names compared
 * on each side of its condition, indexes it under both its left and right alias, and registers a
 * JoinInstance for each table operand. It then walks from the root alias, following conditions in
 * one direction and switching direction when an alias has none that way, so each child instance
 * receives the condition linking it to its parent. A table alias met twice makes Dictionary.Add
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace LINQToFileProvider.Language
{
    class ClaJoinGatherer:LINQToFileProvider.Data.DbExpressionVisitor
    {
        /// <summary>
        /// Conditions keyed by their left-hand alias; a LeftToRight walk from an alias follows
        /// these to the aliases on their right.
        /// </summary>
        private Dictionary<string, List<JoinCondition>> m_leftConditions = new Dictionary<string, List<JoinCondition>>();
        /// <summary>
        /// Conditions keyed by their right-hand alias; a RightToLeft walk follows these to the
        /// aliases on their left.
        /// </summary>
        private Dictionary<string, List<JoinCondition>> m_rightConditions = new Dictionary<string, List<JoinCondition>>();
        /// <summary>
        /// Root of the join tree: the left table of the first join whose visit finishes. If no join
        /// has a table on its left it stays null and Gather throws when reading its alias.
        /// </summary>
        private JoinInstance m_source;
        private Dictionary<string, JoinInstance> m_instances = new Dictionary<string, JoinInstance>();
        /// <summary>
        /// Which operand of the binary node being visited a column belongs to; VisitColumn reads
        /// it.
        /// </summary>
        private ConditionSide m_side;
        /// <summary>
        /// Condition of the join being visited; VisitColumn appends to it, so it must be created
        /// before the join's condition is visited.
        /// </summary>
        private JoinCondition m_curCondition;
        /// <summary>
        /// Walk direction: LeftToRight goes from a condition's left alias to its right alias,
        /// RightToLeft the reverse.
        /// </summary>
        private enum BypassType
        {
            LeftToRight,
            RightToLeft
        }

        /// <summary>
        /// Visit must run before RetrieveJoin, because the walk reads the dictionaries and
        /// instances the visit fills. The walk builds the tree in place on the root instance, which
        /// is why its return value is dropped.
        /// </summary>
        public static ClaJoinGatherer Gather(Expression source)
        {
            ClaJoinGatherer gatherer = new ClaJoinGatherer();

            gatherer.Visit(source);
            gatherer.RetrieveJoin(gatherer.m_source.SourceAlias, gatherer.m_source.SourceAlias, BypassType.LeftToRight);

            return gatherer;
        }

        public List<JoinInstance> Files
        {
            // A new list on each call, so callers can change it without touching the gatherer's
            // instances dictionary.
            get { return new List<JoinInstance>(m_instances.Values); }
        }

        public JoinInstance Root
        {
            get { return m_source; }
        }

        /// <summary>
        /// Operands are visited before the condition, so nested joins register their tables and
        /// conditions first; only operands that are tables, not nested joins, get a JoinInstance
        /// here.
        /// </summary>
        protected override Expression VisitJoin(LINQToFileProvider.Data.JoinExpression join)
        {
            Expression left = this.Visit(join.Left);
            Expression right = this.Visit(join.Right);

            m_curCondition = new JoinCondition();
            this.Visit(join.Condition);

            // Only JoinType.InnerJoin marks the condition inner; any other join type is stored as
            // not inner.
            m_curCondition.Inner = join.Join == Data.JoinType.InnerJoin;

            AddCondition(m_curCondition);

            var l = left as LINQToFileProvider.Data.TableExpression;
            var r = right as LINQToFileProvider.Data.TableExpression;

            if (l != null)
            {
                JoinInstance instance = new JoinInstance(l.Alias.ToString(), l.Name);
                if (m_source == null)
                {
                    m_source = instance;
                }
                m_instances.Add(l.Alias.ToString(), instance);
            }

            if (r != null)
            {
                JoinInstance instance = new JoinInstance(r.Alias.ToString(), r.Name);
                m_instances.Add(r.Alias.ToString(), instance);
            }

            return join;
        }

        /// <summary>
        /// Sets the side for each operand and restores it afterwards, so for (a.x == b.x)
        /// &amp;&amp; (a.y == b.y) the inner equalities put a.x and a.y on the left and b.x and b.y
        /// on the right, whatever side the outer &amp;&amp; set.
        /// </summary>
        protected override Expression VisitBinary(BinaryExpression b)
        {
            ConditionSide oldSide = m_side;

            m_side = ConditionSide.LeftSide;
            this.Visit(b.Left);

            m_side = ConditionSide.RightSide;
            this.Visit(b.Right);

            m_side = oldSide;

            return b;
        }

        /// <summary>
        /// Every column met while visiting the condition goes into the current condition on the
        /// side chosen by the nearest enclosing binary node.
        /// </summary>
        protected override Expression VisitColumn(LINQToFileProvider.Data.ColumnExpression column)
        {
            m_curCondition.AddColumn(column, m_side);

            return column;
        }

        //left as source
        private JoinInstance RetrieveJoin(string sourceAlias, string linkingAlias, BypassType type)
        {
            // Returns the instance for sourceAlias after attaching a child for each condition
            // leading away from it; linkingAlias is the parent it was reached from.
            bool bChange = false;
            JoinInstance instance = m_instances[sourceAlias];

            if (!HasCondition(sourceAlias, type))
            {
                if (!CanChangeBypass(sourceAlias, linkingAlias, type))
                {
                    return instance;
                }
                type = ChangeBypass(type);
                bChange = true;
            }

            // The edge back to the parent is dropped only after switching direction, since in the
            // new direction the parent's own condition would be found again.
            string linking = bChange ? linkingAlias : null;
            List<JoinCondition> conditions = GetCondition(sourceAlias, type, linking);

            // Example: conditions A-B and C-B (left-right). From A going LeftToRight, B is a
            // child; B has no left conditions, so the walk switches to RightToLeft, drops A-B as
            // it leads back to A, and adds C; C finds nothing away from B and stays a leaf.
            foreach (JoinCondition condition in conditions)
            {
                // The child's alias is the condition's far side in the current, possibly switched,
                // direction, and the recursion keeps that direction; the child then takes this
                // condition as its link to the parent.
                JoinInstance join = RetrieveJoin(GetConditionSide(condition, type), sourceAlias, type);
                join.AddCondition(condition);
                instance.AddJoin(join);
            }

            return instance;
        }

        private bool HasCondition(string alias, BypassType type)
        {
            switch (type)
            {
                case BypassType.LeftToRight:
                    return m_leftConditions.ContainsKey(alias);

                case BypassType.RightToLeft:
                    return m_rightConditions.ContainsKey(alias);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the stored list itself when no linking alias is given and a filtered copy
        /// otherwise; the dictionary indexer throws KeyNotFoundException if the alias has no entry
        /// in the chosen direction.
        /// </summary>
        private List<JoinCondition> GetCondition(string alias, BypassType type, string linkingAlias)
        {
            List<JoinCondition> conditions = new List<JoinCondition>();
            switch (type)
            {
                case BypassType.LeftToRight:
                    conditions = m_leftConditions[alias];
                    break;

                case BypassType.RightToLeft:
                    conditions = m_rightConditions[alias];
                    break;
            }

            if (!String.IsNullOrEmpty(linkingAlias))
            {
                List<JoinCondition> temp = new List<JoinCondition>();

                foreach (JoinCondition condition in conditions)
                {
                    if (!IsRightAlias(condition, linkingAlias, type))
                    {
                        temp.Add(condition);
                    }
                }

                conditions = temp;
            }

            return conditions;
        }

        /// <summary>
        /// True when, in the opposite direction, at least one condition leads somewhere other than
        /// back to linkingAlias.
        /// </summary>
        private bool CanChangeBypass(string alias, string linkingAlias, BypassType type)
        {
            BypassType newType = ChangeBypass(type);
            List<JoinCondition> byPassConditions = GetCondition(alias, newType, linkingAlias);

            return byPassConditions.Count > 0;
        }

        private static BypassType ChangeBypass(BypassType type)
        {
            switch (type)
            {
                case BypassType.LeftToRight:
                    return BypassType.RightToLeft;

                case BypassType.RightToLeft:
                    return BypassType.LeftToRight;

                default:
                    return BypassType.LeftToRight;
            }
        }

        /// <summary>
        /// Alias reached by following the condition in the given direction: its right side for
        /// LeftToRight, its left side for RightToLeft.
        /// </summary>
        private static string GetConditionSide(JoinCondition condition, BypassType type)
        {
            switch (type)
            {
                case BypassType.LeftToRight:
                    return condition.RightAlias;

                case BypassType.RightToLeft:
                    return condition.LeftAlias;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Tests whether alias is the condition's far side in the given direction; GetCondition
        /// uses it to exclude the condition pointing back to the parent.
        /// </summary>
        private static bool IsRightAlias(JoinCondition condition, string alias, BypassType type)
        {
            switch (type)
            {
                case BypassType.LeftToRight:
                    return condition.RightAlias == alias;

                case BypassType.RightToLeft:
                    return condition.LeftAlias == alias;

                default:
                    return false;
            }
        }

        /// <summary>
        /// The same condition object goes under both its aliases, so the walk can reach it from
        /// either end.
        /// </summary>
        private void AddCondition(JoinCondition condition)
        {
            if (!m_leftConditions.ContainsKey(condition.LeftAlias))
            {
                m_leftConditions.Add(condition.LeftAlias, new List<JoinCondition>());
            }
            List<JoinCondition> l = m_leftConditions[condition.LeftAlias];
            l.Add(condition);

            if (!m_rightConditions.ContainsKey(condition.RightAlias))
            {
                m_rightConditions.Add(condition.RightAlias, new List<JoinCondition>());
            }
            List<JoinCondition> r = m_rightConditions[condition.RightAlias];
            r.Add(condition);
        }
    }

    /// <summary>
    /// Column names compared by one join's condition, split by side, with the alias of each side
    /// and whether the join is inner.
    /// </summary>
    class JoinCondition
    {
        private string m_leftAlias;
        private string m_rightAlias;

        public bool Inner;

        public string LeftAlias
        {
            get { return m_leftAlias; }
        }

        public string RightAlias
        {
            get { return m_rightAlias; }
        }

        /// <summary>
        /// Each side's alias comes from its first column; later columns only add names. For a.x ==
        /// b.x &amp;&amp; a.y == b.y this gives LeftAlias a, LeftColumns [x, y], RightAlias b,
        /// RightColumns [x, y].
        /// </summary>
        public void AddColumn(LINQToFileProvider.Data.ColumnExpression column, ConditionSide side)
        {
            switch (side)
            {
                case ConditionSide.LeftSide:
                    if (String.IsNullOrEmpty(m_leftAlias))
                    {
                        m_leftAlias = column.Alias.ToString();
                    }
                    m_leftColumns.Add(column.Name);
                    break;

                case ConditionSide.RightSide:
                    if (String.IsNullOrEmpty(m_rightAlias))
                    {
                        m_rightAlias = column.Alias.ToString();
                    }
                    m_rightColumns.Add(column.Name);
                    break;
            }
        }

        private List<string> m_leftColumns = new List<string>();
        public ReadOnlyCollection<string> LeftColumns
        {
            get
            {
                return m_leftColumns.AsReadOnly();
            }
        }

        private List<string> m_rightColumns = new List<string>();
        public ReadOnlyCollection<string> RightColumns
        {
            get
            {
                return m_rightColumns.AsReadOnly();
            }
        }
    }

    /// <summary>
    /// One table in the join tree: its alias and file name, its child tables, and once linked to a
    /// parent, the columns on each side of that link.
    /// </summary>
    class JoinInstance
    {
        private string m_file;
        private string m_sourceAlias;
        private string m_linkingAlias;
        private List<string> m_sourceFields = new List<string>();
        private List<string> m_linkingFields = new List<string>();
        private List<JoinInstance> m_joins = new List<JoinInstance>();

        public bool Inner;

        public JoinInstance(string alias, string name)
        {
            m_sourceAlias = alias;
            m_file = name;
        }

        public string FileName
        {
            get { return m_file; }
        }

        public string SourceAlias
        {
            get { return m_sourceAlias; }
        }

        public string LinkingAlias
        {
            get { return m_linkingAlias; }
        }

        public string[] LinkingFields
        {
            get
            {
                return m_linkingFields.ToArray();
            }
        }

        public string[] SourceFields
        {
            get
            {
                return m_sourceFields.ToArray();
            }
        }

        public List<JoinInstance> Joins
        {
            get { return m_joins; }
        }

        public void AddJoin(JoinInstance join)
        {
            m_joins.Add(join);
        }

        /// <summary>
        /// Orients the condition so SourceFields are this instance's columns and LinkingFields the
        /// other table's; fields accumulate across calls while LinkingAlias and Inner keep the last
        /// condition's values.
        /// </summary>
        public void AddCondition(JoinCondition condition)
        {
            if (m_sourceAlias.Equals(condition.LeftAlias))
            {
                m_sourceFields.AddRange(condition.LeftColumns);
                m_linkingFields.AddRange(condition.RightColumns);
                m_linkingAlias = condition.RightAlias;
            }
            else
            {
                m_sourceFields.AddRange(condition.RightColumns);
                m_linkingFields.AddRange(condition.LeftColumns);
                m_linkingAlias = condition.LeftAlias;
            }

            this.Inner = condition.Inner;
        }

        /// <summary>
        /// Joins the source field names with "+", so fields [x, y] give "x+y"; with no source
        /// fields, as on the root, it returns null.
        /// </summary>
        public string GetJoinKeyLabel()
        {
            StringBuilder builder = new StringBuilder();

            if (m_sourceFields.Count == 0)
            {
                return null;
            }
            builder.Append(m_sourceFields[0]);

            for (int i = 1; i < m_sourceFields.Count; i++)
            {
                builder.Append("+");
                builder.Append(m_sourceFields[i]);
            }

            return builder.ToString();
        }
    }
}
