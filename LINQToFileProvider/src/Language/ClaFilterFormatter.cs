/*
 * Turns a LINQ expression tree into the text of a Clarion filter by visiting its nodes and
 * building a tree of ClarionFilterClause objects. currentFilter is the innermost open clause.
 * StartCondition opens a child of it, SetConditionSide picks which slot of that clause the next
 * AddMember fills, and FinishCondition adds the finished child to the slot its parent is on at
 * that moment, then steps back up. Format runs the visit and writes the root clause, whose
 * ToString writes its members through WriteValue, each child clause in its own parentheses. Column
 * names met along the way are collected per alias for GetUsedColumns, and unsupported methods and
 * operators throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using LINQToFileProvider.Data;

namespace LINQToFileProvider.Language
{
    /// <summary>
    /// Converts a operation tree to Clarion filter
    /// </summary>
    internal class ClaFilterFormatter : DbExpressionVisitor
    {
        /// <summary>
        /// Current filter
        /// </summary>
        private ClarionFilterClause currentFilter;

        /// <summary>
        /// Side of processing filter member
        /// </summary>
        private ConditionSide conditionSide;

        /// <summary>
        /// Previous side of processing filter member. It is used to populate 
        /// this side of terminal filters in "currentFilter" variable.
        /// </summary>
        private ConditionSide prevConditionSide;

        /// <summary>
        /// Params to modify filter
        /// </summary>
        private Dictionary<string, object> m_paramsMap = new Dictionary<string, object>();

        /// <summary>
        /// Column names met in the filter, keyed by the text of their table alias; a column used
        /// twice is listed twice.
        /// </summary>
        private Dictionary<string, List<string>> m_columns = new Dictionary<string, List<string>>();

        /// <summary>
        /// Creates a new instance of ClaFilterFormatter
        /// </summary>
        public ClaFilterFormatter(Dictionary<string, object> externalParams)
        {
            // The given dictionary replaces the empty one the field starts with, and the reference
            // is kept, not copied; only VisitPartitioningChain reads it.
            this.m_paramsMap = externalParams;
        }

        /// <summary>
        /// Creates a string for the Clarion filter
        /// </summary>
        public string Format(Expression clause)
        {
            // The root expression must open a clause, because AddMember writes into currentFilter;
            // a column or constant visited first has no clause to go into. After the visit
            // currentFilter is the root, since FinishCondition never steps above a clause without
            // a parent.
            Visit(clause);

            // only return some text if it's valid
            if (this.currentFilter != null)
            {
                // Writing the root writes the whole tree, each nested clause wrapped in its own
                // parentheses.
                return this.currentFilter.ToString();
            }
            // null when the visit opened no clause at all.
            return null;
        }

        /// <summary>
        /// Sets a new filter as a current filter.
        /// </summary>
        private void StartCondition(ClarionFilterType type)
        {
            // The new clause takes the current one as its parent but is not added to it until
            // FinishCondition, so a parent only ever receives finished children.
            this.currentFilter = ClarionFilterClause.GetFilter(type, this.currentFilter);

            this.prevConditionSide = this.conditionSide;
            this.conditionSide = this.currentFilter.DefaultConditionSide;
        }

        /// <summary>
        /// Sets parent filter as a current filter.
        /// When current filter does not have a parent, it stays the same
        /// </summary>
        private void FinishCondition()
        {
            this.conditionSide = this.prevConditionSide;

            // The parent's Side at this moment chooses the slot: a child finished while the parent
            // is on LeftSide becomes its left operand, and one finished while it is on MethodParam
            // becomes its next parameter.
            ClarionFilterClause parentFilter = this.currentFilter.Parent;
            // The root has no parent, so it stays current and is what Format writes.
            if (parentFilter != null)
            {
                parentFilter.AddMember(this.currentFilter);
                this.currentFilter = parentFilter;
            }
        }

        /// <summary>
        /// Sets current side of processing filter member.
        /// </summary>
        private void SetConditionSide(ConditionSide side)
        {
            // The side is stored on the clause, not on the formatter, so an outer clause keeps its
            // side while its children are visited and goes on from there after FinishCondition.
            this.currentFilter.Side = side;
        }

        /// <summary>
        /// Gets used by filter columns by aliases
        /// </summary>
        public Dictionary<string, List<string>> GetUsedColumns()
        {
            // The live dictionary is returned and is filled as Format visits columns, so it is
            // complete only after Format.
            return m_columns;
        }

        /// <summary>
        /// Adds a member to current filter.
        /// </summary>
        private void AddMember(object member)
        {
            // Where the member lands depends on the current clause's Side: a condition clause
            // fills its left operand, operator or right operand, a method clause its name or next
            // parameter, and any other side drops the member.
            this.currentFilter.AddMember(member);
        }

        /// <summary>
        /// Creates the alias's list on first use, then appends, keeping duplicates.
        /// </summary>
        private void AddColumn(string alias, string name)
        {
            if (!m_columns.ContainsKey(alias))
            {
                m_columns.Add(alias, new List<string>());
            }
            List<string> columns = m_columns[alias];
            columns.Add(name);
        }


        protected override Expression VisitColumn(ColumnExpression column)
        {
            // The column node itself is stored; WriteValue writes it as Alias:Name, so alias t0
            // and column Name give t0:Name.
            AddMember(column);

            AddColumn(column.Alias.ToString(), column.Name);

            return column;
        }

        protected override Expression VisitMemberAccess(MemberExpression m)
        {
            // Any member named Length, whatever type declares it, is wrapped in LEN: s.Length > 3
            // gives ((LEN(t0:S)) > 3). Other member accesses write only their object.
            if (m.Member.Name.Equals("Length"))
            {
                StartCondition(ClarionFilterType.Method);
                SetConditionSide(ConditionSide.MethodName);
                AddMember("LEN");
                SetConditionSide(ConditionSide.MethodParam);
            }

            // The object is visited between the two Length checks so that its text lands as the
            // LEN parameter.
            Expression memberExpression = Visit(m.Expression);

            if (m.Member.Name.Equals("Length"))
            {
                FinishCondition();
            }

            if (memberExpression != m.Expression)
            {
                return Expression.MakeMemberAccess(memberExpression, m.Member);
            }
            return m;
        }

        /// <summary>
        /// Converts a method calls to Clarion filter.
        /// </summary>
        protected override Expression VisitMethodCall(MethodCallExpression m)
        {
            // string and ClaString methods share one mapping; a method of these types not named in
            // the switch goes on to the ToString check and the final throw below.
            if (m.Method.DeclaringType == typeof(string) || m.Method.DeclaringType == typeof(Clarion.ClaString))
            {
                ConstantExpression startExp;
                ConstantExpression sizeExp;
                switch (m.Method.Name)
                {
                    // ToUpper, ToLower and Trim each wrap the instance in a one-parameter call:
                    // ToUpper gives (UPPER(x)), ToLower (LOWER(x)) and Trim (CLIP(x)).
                    case "ToUpper":
                        StartCondition(ClarionFilterType.Method);
                        SetConditionSide(ConditionSide.MethodName);
                        AddMember("UPPER");
                        SetConditionSide(ConditionSide.MethodParam);
                        Visit(m.Object);
                        FinishCondition();
                        return m;
                    case "ToLower":
                        StartCondition(ClarionFilterType.Method);
                        SetConditionSide(ConditionSide.MethodName);
                        AddMember("LOWER");
                        SetConditionSide(ConditionSide.MethodParam);
                        Visit(m.Object);
                        FinishCondition();
                        return m;
                    case "Trim":
                        StartCondition(ClarionFilterType.Method);
                        SetConditionSide(ConditionSide.MethodName);
                        AddMember("CLIP");
                        SetConditionSide(ConditionSide.MethodParam);
                        Visit(m.Object);
                        FinishCondition();
                        return m;
                    // Both become SUB(x,start,length) with a 1-based start; Substring's second
                    // argument is a length, GetSlice's an end position.
                    case "GetSlice":
                    case "Substring":
                        StartCondition(ClarionFilterType.Method);
                        SetConditionSide(ConditionSide.MethodName);
                        AddMember("SUB");
                        SetConditionSide(ConditionSide.MethodParam);
                        Visit(m.Object);

                        // start
                        startExp = (ConstantExpression)m.Arguments[0];
                        // Both arguments must be ConstantExpression nodes; any other node makes
                        // the cast throw InvalidCastException.
                        int start = Convert.ToInt32(startExp.Value);
                        // .NET counts from 0 and SUB from 1, so Substring(2, 3) gives SUB(x,3,3).
                        AddMember(start + 1);

                        // end
                        sizeExp = m.Arguments.Count > 1 ? (ConstantExpression)m.Arguments[1] : null;
                        if (sizeExp == null)
                        {
                            // Substring(start) takes the rest of the string. SUB stops at the end,
                            // so LEN of the string will do: start 2 gives SUB(x,3,LEN(x)).
                            StartCondition(ClarionFilterType.Method);
                            SetConditionSide(ConditionSide.MethodName);
                            AddMember("LEN");
                            SetConditionSide(ConditionSide.MethodParam);
                            Visit(m.Object);
                            FinishCondition();
                        }
                        else if (m.Method.Name == "GetSlice")
                        {
                            // The end position becomes a length by subtracting start: GetSlice(2,
                            // 5) gives SUB(x,3,3).
                            AddMember(Convert.ToInt32(sizeExp.Value) - start);
                        }
                        // length
                        else
                        {
                            AddMember(Convert.ToInt32(sizeExp.Value));

                        }

                        // Closes the SUB clause once all three parameters are in.
                        FinishCondition();
                        return m;

                    case "IndexOf":
                    case "IsNullOrEmpty":
                    case "Remove":
                    case "Replace":
                    case "Concat":
                    case "Contains":
                    case "EndsWith":
                    case "StartsWith":
                        // These throw here rather than being translated.
                        throw new NotSupportedException(String.Format("The method '{0}' is not supported", m.Method.Name));
                }
            }
            else if (m.Method.DeclaringType == typeof(Clarion.RTLProcs))
            {
                // RTLProcs calls are written under their own method names, with their arguments as
                // parameters.
                switch (m.Method.Name)
                {
                    case "LOWER":
                    case "UPPER":
                    case "CLIP":
                    case "SQRT":
                    case "LEN":
                    case "ABS":
                    case "ACOS":
                    case "ASIN":
                    case "ATAN":
                    case "COS":
                    case "SIN":
                    case "TAN":
                    case "LOGE":
                    case "LOG10":
                        StartCondition(ClarionFilterType.Method);
                        SetConditionSide(ConditionSide.MethodName);
                        AddMember(m.Method.Name);
                        SetConditionSide(ConditionSide.MethodParam);
                        // Only the first argument is written; any further argument is dropped.
                        Visit(m.Arguments[0]);
                        FinishCondition();
                        return m;
                    case "ROUND":
                        StartCondition(ClarionFilterType.Method);
                        SetConditionSide(ConditionSide.MethodName);
                        AddMember(m.Method.Name);
                        SetConditionSide(ConditionSide.MethodParam);
                        // Value first, then the rounding order, in call order.
                        Visit(m.Arguments[0]);
                        Visit(m.Arguments[1]);
                        FinishCondition();
                        return m;
                    case "SUB":
                        StartCondition(ClarionFilterType.Method);
                        SetConditionSide(ConditionSide.MethodName);
                        AddMember("SUB");
                        SetConditionSide(ConditionSide.MethodParam);
                        Visit(m.Arguments[0]);

                        // start
                        ConstantExpression startExp = (ConstantExpression)m.Arguments[1];
                        int start = Convert.ToInt32(startExp.Value);
                        // The start is shifted by one here as well, so RTLProcs.SUB(x, 2, 3) gives
                        // SUB(x,3,3).
                        AddMember(start + 1);

                        // length, which SUB takes as it is
                        ConstantExpression sizeExp = (ConstantExpression)m.Arguments[2];
                        AddMember(Convert.ToInt32(sizeExp.Value));

                        FinishCondition();
                        return m;

                    default:
                        throw new NotSupportedException(String.Format("The method '{0}' is not supported", m.Method.Name));
                }
            }
            else if (m.Method.DeclaringType == typeof(DateTime))
            {
                switch (m.Method.Name)
                {
                    case "op_Subtract":
                        // A DateTime right operand throws here; with any other operand the break
                        // reaches the final throw below, so every DateTime call except ToString
                        // ends in NotSupportedException.
                        if (m.Arguments[1].Type == typeof(DateTime))
                            throw new NotSupportedException(String.Format("The method '{0}' is not supported", m.Method.Name));
                        break;
                }
            }
            else if (m.Method.DeclaringType == typeof(decimal))
            {
                // The listed decimal methods throw at once; any other decimal method goes on to
                // the ToString check and the final throw.
                switch (m.Method.Name)
                {
                    case "Add":
                    case "Subtract":
                    case "Multiply":
                    case "Divide":
                    case "Remainder":
                    case "Negate":
                    case "Ceiling":
                    case "Floor":
                    case "Round":
                    case "Truncate":
                        throw new NotSupportedException(String.Format("The method '{0}' is not supported", m.Method.Name));
                }
            }
            else if (m.Method.DeclaringType == typeof(Math))
            {
                switch (m.Method.Name)
                {
                    case "Log":
                        if (m.Arguments.Count > 1)
                        {
                            throw new NotSupportedException("The method 'Math.Log' with 2 parameters is not supported");
                        }
                        StartCondition(ClarionFilterType.Method);
                        SetConditionSide(ConditionSide.MethodName);
                        // Math.Log with one argument is the natural logarithm, written LOGE(x).
                        AddMember("LOGE");
                        SetConditionSide(ConditionSide.MethodParam);
                        Visit(m.Arguments[0]);
                        FinishCondition();
                        return m;

                    case "Log10":
                    case "Sqrt":
                    case "Abs":
                    case "Acos":
                    case "Asin":
                    case "Atan":
                    case "Cos":
                    case "Sin":
                    case "Tan":
                        StartCondition(ClarionFilterType.Method);
                        SetConditionSide(ConditionSide.MethodName);
                        // Upper-casing the .NET name gives the Clarion name: Log10 becomes LOG10
                        // and Sqrt becomes SQRT.
                        AddMember(m.Method.Name.ToUpper());
                        SetConditionSide(ConditionSide.MethodParam);
                        Visit(m.Arguments[0]);
                        FinishCondition();
                        return m;

                    case "Round":
                        StartCondition(ClarionFilterType.Method);
                        SetConditionSide(ConditionSide.MethodName);
                        AddMember("ROUND");
                        SetConditionSide(ConditionSide.MethodParam);
                        Visit(m.Arguments[0]);
                        // The digit count must be a constant node, or the cast below throws;
                        // Math.Round(x, 3, mode) also takes this branch and gives ROUND(x,0.001),
                        // the mode being dropped.
                        if (m.Arguments.Count > 1 && m.Arguments[1].Type == typeof(int))
                        {
                            // Round takes a count of digits and ROUND an order, so 2 digits are
                            // written as 0.01.
                            AddMember(1m / (decimal)Math.Pow(10, Convert.ToInt32(((ConstantExpression)m.Arguments[1]).Value)));
                        }
                        else
                        {
                            // A missing precision argument, or a rounding mode alone, is written as 1.
                            AddMember(1);
                        }
                        FinishCondition();
                        return m;

                    case "Exp":
                    case "Sign":
                    case "Ceiling":
                    case "Floor":
                    case "Atan2":
                    case "Pow":
                    case "Truncate":
                        throw new NotSupportedException(String.Format("The method '{0}' is not supported", m.Method.Name));
                }
            }
            else if (m.Method.DeclaringType == typeof(Convert))
            {
                // Every Convert method writes only its first argument, so the conversion itself
                // and any format or provider argument are dropped.
                Visit(m.Arguments[0]);
                return m;
            }

            if (m.Method.Name == "ToString")
            {
                // ToString on a string or ClaString adds no call of its own: only its object is
                // written.
                if (m.Object.Type == typeof(string) || typeof(Clarion.ClaString).IsAssignableFrom(m.Object.Type))
                {
                    Visit(m.Object);
                }

                return m;
            }

            // Every call not matched above ends here.
            throw new NotSupportedException(String.Format("The method '{0}' is not supported", m.Method.Name));
        }

        /// <summary>
        /// Converts unary operator to Clarion
        /// </summary>
        protected override Expression VisitUnary(UnaryExpression u)
        {
            switch (u.NodeType)
            {
                case ExpressionType.Not:
                    // Not becomes a method clause, so !(a > b) is written (NOT((a > b))).
                    StartCondition(ClarionFilterType.Method);
                    SetConditionSide(ConditionSide.MethodName);
                    AddMember("NOT");
                    SetConditionSide(ConditionSide.MethodParam);
                    Visit(u.Operand);
                    FinishCondition();
                    break;

                case ExpressionType.Negate:
                case ExpressionType.NegateChecked:
                    StartCondition(ClarionFilterType.Method);
                    SetConditionSide(ConditionSide.MethodName);
                    // Negate is written as -(operand).
                    AddMember("-");
                    SetConditionSide(ConditionSide.MethodParam);
                    Visit(u.Operand);
                    FinishCondition();
                    break;

                case ExpressionType.UnaryPlus:
                    Visit(u.Operand);
                    break;

                // Unary plus and conversions add nothing of their own, so (decimal)t.Qty is
                // written t0:Qty.
                case ExpressionType.Convert:
                    Visit(u.Operand);
                    break;

                default:
                    throw new NotSupportedException(String.Format("The unary operator '{0}' is not supported", u.NodeType));
            }
            return u;
        }

        /// <summary>
        /// Converts binary operator to Clarion
        /// </summary>
        protected override Expression VisitBinary(BinaryExpression b)
        {
            // Every binary node opens a clause, a condition one except for Coalesce, including the
            // branches that exit before writing an operator. Every path that breaks out must reach
            // FinishCondition below.
            StartCondition(b.NodeType == ExpressionType.Coalesce ? ClarionFilterType.Method : ClarionFilterType.Condition);

            // The operator text is taken before the switch; the null and compare branches below
            // change only the operands, never op.
            string op = this.GetOperator(b);
            Expression left = b.Left;
            Expression right = b.Right;

            switch (b.NodeType)
            {
                case ExpressionType.And:
                case ExpressionType.AndAlso:
                case ExpressionType.Or:
                case ExpressionType.OrElse:

                    // Both operands go into the one condition clause: t.A == 1 && t.B > 2 gives
                    // ((t0:A = 1) AND (t0:B > 2)), each comparison being a child clause that
                    // FinishCondition drops into the left or right slot.
                    SetConditionSide(ConditionSide.LeftSide);
                    Visit(left);

                    SetConditionSide(ConditionSide.Clause);
                    AddMember(op);

                    SetConditionSide(ConditionSide.RightSide);
                    Visit(right);

                    break;

                case ExpressionType.Equal:
                case ExpressionType.NotEqual:
                case ExpressionType.GreaterThan:
                case ExpressionType.GreaterThanOrEqual:
                case ExpressionType.LessThan:
                case ExpressionType.LessThanOrEqual:
                    if (b.NodeType == ExpressionType.Equal || b.NodeType == ExpressionType.NotEqual)
                    {
                        // Only a constant null takes the null form; a parameter that holds null
                        // takes the normal path and is written as @name.
                        if (right.NodeType == ExpressionType.Constant)
                        {
                            ConstantExpression rightConst = (ConstantExpression)right;
                            if (rightConst.Value == null)
                            {
                                // x == null is written (NULL(x) = 1) and x != null (NULL(x) <> 1).
                                WriteNullTest(left, op);
                                // The break skips the normal operand writing but still reaches
                                // FinishCondition.
                                break;
                            }
                        }
                        // Nullable value as right value: this should be the same as the null check above but with swapped values.
                        else if (left.NodeType == ExpressionType.Constant)
                        {
                            ConstantExpression leftConst = (ConstantExpression)left;
                            if (leftConst.Value == null)
                            {
                                WriteNullTest(right, op);
                                break;
                            }
                        }
                    }

                    // string comparison
                    if (left.NodeType == ExpressionType.Call && right.NodeType == ExpressionType.Constant)
                    {
                        // A compare call tested against 0 is unwrapped into a direct comparison of
                        // its two operands under the same operator: string.Compare(t.Name, "B") <
                        // 0 gives (t0:Name < 'B'), and a.CompareTo(b) == 0 gives (a = b).
                        MethodCallExpression leftCall = (MethodCallExpression)left;
                        ConstantExpression rightConst = (ConstantExpression)right;

                        // Only the int constant 0 qualifies; against 1 or -1 the call is kept and
                        // then throws in VisitMethodCall.
                        if (rightConst.Value != null
                            && rightConst.Value.GetType() == typeof(Int32)
                            && (int)rightConst.Value == 0)
                        {
                            // CompareTo qualifies on any type, as long as it is an instance call
                            // with one argument.
                            if (leftCall.Method.Name == "CompareTo"
                                && !leftCall.Method.IsStatic
                                && leftCall.Arguments.Count == 1)
                            {
                                left = leftCall.Object;
                                right = leftCall.Arguments[0];
                            }
                            else if (leftCall.Method.DeclaringType == typeof(string) || leftCall.Method.DeclaringType == typeof(decimal))
                            {
                                if (leftCall.Method.Name == "Compare"
                                    && leftCall.Method.IsStatic
                                    && leftCall.Arguments.Count == 2)
                                {
                                    left = leftCall.Arguments[0];
                                    right = leftCall.Arguments[1];
                                    // A named value on the right is replaced by its Value, so it
                                    // is not written as @name.
                                    if (right.NodeType == LanguageExpressionType.NamedValue)
                                    {
                                        right = ((NamedValueExpression)right).Value;
                                    }
                                }
                            }
                        }
                    }

                    SetConditionSide(ConditionSide.LeftSide);
                    Visit(left);

                    SetConditionSide(ConditionSide.Clause);
                    AddMember(op);

                    SetConditionSide(ConditionSide.RightSide);
                    Visit(right);

                    break;

                case ExpressionType.Add:
                case ExpressionType.AddChecked:
                case ExpressionType.Divide:
                case ExpressionType.ExclusiveOr:
                case ExpressionType.Modulo:
                case ExpressionType.Multiply:
                case ExpressionType.MultiplyChecked:
                case ExpressionType.Power:
                case ExpressionType.Subtract:
                case ExpressionType.SubtractChecked:

                    // Arithmetic uses the same condition clause, so t.A + 1 > 5 gives ((t0:A + 1)
                    // > 5).
                    SetConditionSide(ConditionSide.LeftSide);
                    Visit(left);

                    SetConditionSide(ConditionSide.Clause);
                    AddMember(op);

                    SetConditionSide(ConditionSide.RightSide);
                    Visit(right);

                    break;

                // A filter value is never null, so a ?? b is the left operand alone, written ((a)).
                case ExpressionType.Coalesce:
                    SetConditionSide(ConditionSide.MethodName);
                    AddMember("");
                    SetConditionSide(ConditionSide.MethodParam);
                    Visit(left);
                    break;

                default:
                    throw new NotSupportedException(String.Format("The binary operator '{0}' is not supported", b.NodeType));

            }

            // Closing here pairs with the StartCondition at the top for every case that does not
            // throw.
            FinishCondition();
            return b;
        }

        /// <summary>
        /// Writes a comparison of a value with null into the current condition as (NULL(x) op 1).
        /// </summary>
        private void WriteNullTest(Expression operand, string op)
        {
            // LeftSide is set on the enclosing condition before the NULL clause opens, so
            // FinishCondition puts it in the left slot: t.Note == null gives ((NULL(t0:Note)) =
            // 1).
            SetConditionSide(ConditionSide.LeftSide);
            StartCondition(ClarionFilterType.Method);
            SetConditionSide(ConditionSide.MethodName);
            AddMember("NULL");
            SetConditionSide(ConditionSide.MethodParam);
            Visit(operand);
            FinishCondition();

            SetConditionSide(ConditionSide.Clause);
            AddMember(op);

            SetConditionSide(ConditionSide.RightSide);
            AddMember(1);
        }

        protected override Expression VisitConstant(ConstantExpression c)
        {
            // The raw value is stored and formatted only when the tree is written: strings are
            // quoted with inner quotes doubled, so O'Hara becomes 'O''Hara', bools become 1 or 0,
            // null becomes NULL and an empty string writes nothing.
            AddMember(c.Value);
            return c;
        }

        protected override Expression VisitPartitioningChain(PartitioningChainExpression chain)
        {
            // A Dictionary lists Keys and Values in the same order, so index i of both arrays
            // belongs to the same entry.
            string[] paramsArray = new string[m_paramsMap.Keys.Count];
            m_paramsMap.Keys.CopyTo(paramsArray, 0);
            object[] valuesArray = new object[m_paramsMap.Values.Count];
            m_paramsMap.Values.CopyTo(valuesArray, 0);
            string result = chain.BuildPartitioningResult(paramsArray, valuesArray);
            // The text goes into an unnamed method clause as a FilterStringMember, so it is
            // written unquoted inside double parentheses: text R gives ((R)).
            StartCondition(ClarionFilterType.Method);
            SetConditionSide(ConditionSide.MethodName);
            AddMember("");
            SetConditionSide(ConditionSide.MethodParam);
            AddMember(new FilterStringMember(result));
            FinishCondition();
            return chain;
        }

        protected override Expression VisitIsNull(IsNullExpression isnull)
        {
            // Written as (x IS NULL), the null right member being written by WriteValue as NULL.
            StartCondition(ClarionFilterType.Condition);
            SetConditionSide(ConditionSide.LeftSide);
            Visit(isnull.Expression);

            SetConditionSide(ConditionSide.Clause);
            AddMember("IS");
            SetConditionSide(ConditionSide.RightSide);
            AddMember(null);
            FinishCondition();
            return isnull;
        }

        protected override Expression VisitBetween(BetweenExpression between)
        {
            // Between nodes are refused outright.
            throw new NotSupportedException("Method 'Between' is not supported");
        }

        protected override Expression VisitNamedValue(NamedValueExpression value)
        {
            // The node itself is stored; WriteValue writes it as @ followed by its Name.
            AddMember(value);
            return value;
        }

        string GetOperator(BinaryExpression b)
        {
            switch (b.NodeType)
            {
                case ExpressionType.And:
                case ExpressionType.AndAlso:
                    // The left operand's type picks the logical or bitwise form: two bools give
                    // AND, two ints give &.
                    return IsBoolean(b.Left.Type) ? "AND" : "&";

                case ExpressionType.Or:
                case ExpressionType.OrElse:
                    return IsBoolean(b.Left.Type) ? "OR" : "|";

                // Two boolean comparisons compare as their values 1 and 0, so "(a > b) == (c > d)"
                // is written with = as well.
                case ExpressionType.Equal: return "=";
                case ExpressionType.NotEqual: return "<>";
                case ExpressionType.LessThan: return "<";
                case ExpressionType.LessThanOrEqual: return "<=";
                case ExpressionType.GreaterThan: return ">";
                case ExpressionType.GreaterThanOrEqual: return ">=";

                case ExpressionType.Add:
                case ExpressionType.AddChecked: return "+";

                case ExpressionType.Subtract:
                case ExpressionType.SubtractChecked: return "-";

                case ExpressionType.Multiply:
                case ExpressionType.MultiplyChecked: return "*";

                case ExpressionType.Divide: return "/";
                case ExpressionType.Modulo: return "%";
                case ExpressionType.Power: return "^";
                case ExpressionType.ExclusiveOr: return "XOR";
            }
            // Node types with no operator here, Coalesce among them, get an empty string;
            // VisitBinary throws for all of them except Coalesce, which writes no operator.
            return "";
        }

        bool IsBoolean(Type type)
        {
            // Nullable bool counts too, so bool? operands still give AND and OR.
            return type == typeof(bool) || type == typeof(bool?);
        }
    }

    /// <summary>
    /// Wraps a ready-made filter string that is written into the filter as is.
    /// </summary>
    class FilterStringMember
    {
        /// <summary>
        /// WriteValue returns this text exactly as given, with no quoting or escaping.
        /// </summary>
        string m_value;

        public FilterStringMember(string value)
        {
            this.m_value = value;
        }

        public string Value
        {
            get { return m_value; }
        }
    }
}
