/*
 * Translates LINQ expression trees over Clarion files into one select over the files and reads its
 * rows back as elements. BindSequence walks the operator chain from the outer call down to the
 * root FileQuery, folding each operator into a QueryState. BuildCommand turns that state into a
 * select, translates and parameterizes it, and compiles a projector from reader rows. OpenReader
 * then runs the select through FileQueryExecutor. Sequences are read lazily by ReadAll, while
 * element, count and aggregate operators go through ExecuteTerminal to generic Run methods invoked
 * by reflection. Data views read whole records together with their file positions, and
 * SubmitChanges writes back deletions, then edits, then additions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using Clarion;
using LINQToFileProvider.Data;
using LINQToFileProvider.Language;
using LINQToFileProvider.QueryExtensions;
using LINQToFileProvider.QueryExtensions.AutoIncrement;
using LINQToFileProvider.QueryExtensions.RIRelation;
using LINQToFileProvider.QueryExtensions.Validation;

namespace LINQToFileProvider
{
    /// <summary>
    /// The LINQ provider over Clarion FILEs. A query (Where, OrderBy/ThenBy, Select, Skip, Take,
    /// SkipWhile, TakeWhile and the element and aggregate operators) becomes one VIEW of the
    /// file: the predicates its FILTER, the keys its ORDER, the fields read its PROJECT. Data
    /// views of a query write their changes back with the file's auto-increment keys,
    /// referential-integrity relations and validations applied.
    /// </summary>
    public class FileQueryProvider : IQueryProvider
    {
        /// <summary>
        /// Properties of every registered file, keyed by full name; the whole dictionary goes to
        /// the executor, which resolves table names through it.
        /// </summary>
        private Dictionary<string, FileProperties> m_files = new Dictionary<string, FileProperties>();
        /// <summary>
        /// Maps each CFile instance to its full name, so repeat registrations reuse the same
        /// FileProperties.
        /// </summary>
        private Dictionary<CFile, string> m_names = new Dictionary<CFile, string>();
        private QueryLanguage m_language = new ClaQueryLanguage();
        /// <summary>
        /// These managers hold the rules registered through AddAutoInc, AddValidation and
        /// AddRIRelation. Data views and SubmitChanges apply them.
        /// </summary>
        private IAutoIncrementManager m_autoinc = new AutoIncrementManager();
        private IValidationManager m_validation = new ValidationManager();
        private IRIRelationManager m_relations = new RelationManager();

        #region Sources

        /// <summary>The file as a query source of its record type.</summary>
        public IFileQuery GetQueryableFile(CFile file)
        {
            FileProperties props = Register(file);
            // The element type is the runtime type of the file's record group, so T matches the
            // record's concrete class rather than CGroup.
            Type queryType = typeof(FileQuery<>).MakeGenericType(props.Record.GetType());
            // FileQuery's constructors are internal, so they are found with NonPublic binding
            // flags. A CFile argument selects the root constructor.
            return (IFileQuery)Activator.CreateInstance(queryType, BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { this, file }, null);
        }

        public FileQuery<T> GetQueryableFile<T>(CFile file) where T : CGroup
        {
            // If T is not exactly the record's runtime type, this cast throws
            // InvalidCastException.
            return (FileQuery<T>)GetQueryableFile(file);
        }

        private FileProperties Register(CFile file)
        {
            string name;
            // A file seen before returns its stored properties. A different CFile with the same
            // full name replaces the entry in m_files, while both stay in m_names.
            if (m_names.TryGetValue(file, out name))
                return m_files[name];
            FileProperties props = new FileProperties(file);
            m_files[props.FullName] = props;
            m_names[file] = props.FullName;
            return props;
        }

        #endregion

        #region IQueryProvider

        public IQueryable<S> CreateQuery<S>(Expression expression)
        {
            // Queries built by operators carry no file; binding reaches the root by walking their
            // expression.
            return new FileQuery<S>(this, expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            // The element type derived from the expression's type selects the FileQuery<> instance
            // to construct.
            Type elementType = TypeHelper.GetElementType(expression.Type);
            return (IQueryable)Activator.CreateInstance(typeof(FileQuery<>).MakeGenericType(elementType), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { this, expression }, null);
        }

        public S Execute<S>(Expression expression)
        {
            // The cast expects S to match what Execute returns: the element or aggregate value, or
            // IEnumerable of elements for a sequence.
            return (S)Execute(expression);
        }

        /// <summary>
        /// Runs the query: a sequence comes back as a lazily read IEnumerable of its elements, an
        /// element or aggregate operator as its value.
        /// </summary>
        public object Execute(Expression expression)
        {
            // A terminal operator is detected only when it is the outermost call and is declared
            // on Queryable or Enumerable. Every other expression is bound as a sequence.
            MethodCallExpression call = expression as MethodCallExpression;
            if (call != null && IsQueryOperator(call) && s_terminals.Contains(call.Method.Name))
            {
                return ExecuteTerminal(call);
            }

            // Binding happens now, so unsupported operators throw here. Building and opening the
            // reader waits for the first MoveNext, because ReadAll is an iterator.
            QueryState state = BindSequence(expression);
            Type elementType = state.ElementType;
            // The element type is only known at run time, so ReadAll is made generic on it by
            // reflection.
            MethodInfo read = typeof(FileQueryProvider).GetMethod("ReadAll", BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(elementType);
            return Call(read, new object[] { state });
        }

        #endregion

        #region Running

        /// <summary>Runs a generic reader of the provider; its own exception, not the reflection one, reaches the caller.</summary>
        private object Call(MethodInfo method, object[] args)
        {
            try
            {
                // Invoke wraps any exception from the invoked method in a
                // TargetInvocationException.
                return method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the inner exception with its original stack trace. The throw after it
                // is never reached; it only lets the catch end without returning a value.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private IEnumerable<T> ReadAll<T>(QueryState state)
        {
            // Runs on the first MoveNext. The finally disposes the reader when enumeration ends or
            // when the enumerator is disposed early, for example by a break out of foreach.
            FileQueryReader reader = OpenReader<T>(state, out Func<FileQueryReader, T> projector);
            try
            {
                while (reader.Read())
                {
                    yield return projector(reader);
                }
            }
            finally
            {
                reader.Dispose();
            }
        }

        private FileQueryReader OpenReader<T>(QueryState state, out Func<FileQueryReader, T> projector)
        {
            // BuildCommand has just stored this command's parameter values in m_parameters. They
            // are taken by name in the command's parameter order, so names and values line up for
            // the executor.
            FileQueryCommand<T> command = BuildCommand<T>(state);
            projector = command.Projector;
            List<object> values = new List<object>();
            foreach (string name in command.ParameterNames)
                values.Add(m_parameters[name]);
            return FileQueryExecutor.ExecuteReader(command.Source, m_files, command.ParameterNames, values.ToArray());
        }

        /// <summary>
        /// Operators that yield one value instead of a sequence, matched by method name only.
        /// </summary>
        private static readonly HashSet<string> s_terminals = new HashSet<string>
        {
            "First", "FirstOrDefault", "Single", "SingleOrDefault", "Last", "LastOrDefault", "ElementAt", "ElementAtOrDefault",
            "Any", "Count", "LongCount", "Sum", "Min", "Max", "Average"
        };

        private object ExecuteTerminal(MethodCallExpression call)
        {
            string name = call.Method.Name;
            // The source is bound first. A second argument is a predicate or selector lambda. For
            // ElementAt it is the index, which GetLambda turns into null; the ElementAt case
            // clears lambda in any case.
            QueryState state = BindSequence(call.Arguments[0]);
            LambdaExpression lambda = call.Arguments.Count > 1 ? GetLambda(call.Arguments[1]) : null;

            switch (name)
            {
                case "Sum":
                case "Min":
                case "Max":
                case "Average":
                    // A selector becomes the element. For example, Sum(r => r.AMOUNT) makes
                    // Current the AMOUNT member of the record, so the value type is that field's
                    // type. R is the method's return type, which differs for Average: an int field
                    // averages to double.
                    if (lambda != null)
                        state.Current = Compose(state, lambda);
                    Type valueType = state.ElementType;
                    MethodInfo aggregate = typeof(FileQueryProvider).GetMethod("RunAggregate", BindingFlags.NonPublic | BindingFlags.Instance)
                        .MakeGenericMethod(valueType, call.Method.ReturnType);
                    return Call(aggregate, new object[] { state, name });
                case "ElementAt":
                case "ElementAtOrDefault":
                    // ElementAt(n) becomes Skip(n) on the view. The state holds only one Skip, so
                    // an earlier Skip or Take is refused.
                    if (state.Skip != null || state.Take != null)
                        throw new NotSupportedException("ElementAt after Skip or Take is not supported");
                    state.Skip = new PartitioningChainUnit(PartitioningChainType.Skip, Expression.Constant(Convert.ToInt32(Evaluate(call.Arguments[1]))));
                    lambda = null;
                    break;
                case "Count":
                case "LongCount":
                    // Count(p) folds p into the filter and counts every remaining row. RunCount
                    // gets int or long from the method's return type.
                    if (lambda != null)
                        AddWhere(state, BindColumns(state, Compose(state, lambda)));
                    MethodInfo count = typeof(FileQueryProvider).GetMethod("RunCount", BindingFlags.NonPublic | BindingFlags.Instance)
                        .MakeGenericMethod(call.Method.ReturnType);
                    return Call(count, new object[] { state });
            }

            // First(p), Single(p), Last(p) and Any(p) apply their predicate as part of the view's
            // filter.
            if (lambda != null)
                AddWhere(state, BindColumns(state, Compose(state, lambda)));

            // For example, FirstOrDefault yields executor "First" with orDefault true. Any returns
            // bool, so its element type is bool and not the query's element type.
            bool orDefault = name.EndsWith("OrDefault");
            string executor = name.Replace("OrDefault", "");
            MethodInfo run = typeof(FileQueryProvider).GetMethod("RunElement", BindingFlags.NonPublic | BindingFlags.Instance)
                .MakeGenericMethod(executor == "Any" ? typeof(bool) : state.ElementType);
            return Call(run, new object[] { state, executor, orDefault });
        }

        private object RunElement<T>(QueryState state, string executor, bool orDefault)
        {
            if (executor == "Any")
            {
                // T is bool for Any, so the rows are read through an object projector instead.
                FileQueryReader anyReader = OpenReader<object>(state, out Func<FileQueryReader, object> anyProjector);
                try
                {
                    return ElementExecutors.Any(anyReader, anyProjector, orDefault);
                }
                finally
                {
                    anyReader.Dispose();
                }
            }

            FileQueryReader reader = OpenReader<T>(state, out Func<FileQueryReader, T> projector);
            try
            {
                switch (executor)
                {
                    case "First": return ElementExecutors.First(reader, projector, orDefault);
                    case "Single": return ElementExecutors.Single(reader, projector, orDefault);
                    case "Last": return ElementExecutors.Last(reader, projector, orDefault);
                    case "ElementAt": return ElementExecutors.ElementAt(reader, projector, orDefault);
                }
                throw new NotSupportedException("The method '" + executor + "' is not supported");
            }
            finally
            {
                reader.Dispose();
            }
        }

        private R RunAggregate<T, R>(QueryState state, string name)
        {
            FileQueryReader reader = OpenReader<T>(state, out Func<FileQueryReader, T> projector);
            // Each call projects the reader's current row, so the aggregators read values row by
            // row as they advance the reader.
            Func<T> value = delegate { return projector(reader); };
            try
            {
                switch (name)
                {
                    // The value is cast through object, which unboxes only if the aggregator's
                    // result already has type R.
                    case "Sum": return (R)(object)FileQueryAggregators.Sum(reader, value);
                    case "Min": return (R)(object)FileQueryAggregators.Min(reader, value);
                    case "Max": return (R)(object)FileQueryAggregators.Max(reader, value);
                    // Average takes both types because its result type can differ from the value
                    // type.
                    case "Average": return FileQueryAggregators.Average<T, R>(reader, value);
                }
                throw new NotSupportedException("The method '" + name + "' is not supported");
            }
            finally
            {
                reader.Dispose();
            }
        }

        private R RunCount<R>(QueryState state)
        {
            FileQueryReader reader = OpenReader<object>(state, out Func<FileQueryReader, object> projector);
            try
            {
                // Any predicate is already in the view's filter, so every row read is counted.
                return FileQueryAggregators.Count<R>(reader, delegate { return true; });
            }
            finally
            {
                reader.Dispose();
            }
        }

        #endregion

        #region Binding the query operators

        /// <summary>One file of a query: its alias and the parameter standing for its record.</summary>
        private class QuerySource
        {
            /// <summary>
            /// One file of the query: its properties, its alias in the select, and the parameter
            /// that stands for its record.
            /// </summary>
            public FileProperties File;
            public TableAlias Alias;
            /// <summary>
            /// ColumnBinder turns members of this exact parameter node into columns under Alias.
            /// </summary>
            public ParameterExpression Record;
        }

        /// <summary>What the operators of a query have built so far over its files.</summary>
        private class QueryState
        {
            /// <summary>
            /// Index 0 is the root file with alias t0. Joined files follow as t1, t2 and so on.
            /// </summary>
            public List<QuerySource> Sources = new List<QuerySource>();
            /// <summary>The file, or the joins of the files.</summary>
            public Expression From;
            /// <summary>
            /// Null until the first predicate; later predicates are ANDed onto it.
            /// </summary>
            public Expression Where;
            /// <summary>
            /// The first entry is the primary sort key.
            /// </summary>
            public List<OrderExpression> Orders = new List<OrderExpression>();
            /// <summary>
            /// At most one Skip or SkipWhile and one Take or TakeWhile are held.
            /// </summary>
            public PartitioningChainUnit Skip;
            public PartitioningChainUnit Take;
            /// <summary>The element so far, over the records' parameters: a record, or a projection.</summary>
            public Expression Current;
            /// <summary>GroupBy: the key field, the grouped query and its key selector.</summary>
            public ColumnExpression GroupKey;
            public Expression GroupSource;
            public LambdaExpression GroupKeySelector;

            /// <summary>The first (for a single file query, the only) file.</summary>
            public FileProperties File
            {
                get { return Sources[0].File; }
            }

            public Type ElementType
            {
                // Without grouping, this is the type of the current element. With grouping, it is
                // IGrouping of the key field's type and that element type: for example, records
                // grouped on a ClaString field give IGrouping<ClaString, record type>.
                get { return GroupKey == null ? Current.Type : typeof(IGrouping<,>).MakeGenericType(GroupKey.Type, Current.Type); }
            }

            public QuerySource SourceOf(Expression record)
            {
                // Matches by reference, so only a bare record parameter is found, not an
                // expression built from one.
                return Sources.Find(source => source.Record == record);
            }

            public bool IsPlain
            {
                // True only for a bare file with no operators applied; Join requires this of its
                // inner source.
                get { return Sources.Count == 1 && Where == null && Orders.Count == 0 && Skip == null && Take == null && Current == Sources[0].Record; }
            }
        }

        private static bool IsQueryOperator(MethodCallExpression call)
        {
            // Enumerable calls inside the tree are accepted and bound the same way as Queryable
            // ones.
            return call.Method.DeclaringType == typeof(Queryable) || call.Method.DeclaringType == typeof(Enumerable);
        }

        private QueryState BindSequence(Expression expression)
        {
            ConstantExpression constant = expression as ConstantExpression;
            // Only the root query has a file; queries built by operators fall through to the
            // method-call case.
            if (constant != null && constant.Value is IFileQuery && ((IFileQuery)constant.Value).File != null)
            {
                CFile file = ((IFileQuery)constant.Value).File;
                QuerySource source = new QuerySource();
                source.File = Register(file);
                // The root file is aliased t0, and its record parameter is named r.
                source.Alias = new TableAlias("t0");
                source.Record = Expression.Parameter(source.File.Record.GetType(), "r");
                QueryState state = new QueryState();
                state.Sources.Add(source);
                // The table is named by full name, which the executor resolves through m_files.
                state.From = new TableExpression(source.Record.Type, source.Alias, source.File.FullName);
                state.Current = source.Record;
                return state;
            }

            MethodCallExpression call = expression as MethodCallExpression;
            if (call == null || !IsQueryOperator(call))
                throw new NotSupportedException("The query source '" + expression + "' is not a file");

            // The inner chain is bound first, so operators fold into the state in source order.
            QueryState s = BindSequence(call.Arguments[0]);
            LambdaExpression lambda = call.Arguments.Count > 1 ? GetLambda(call.Arguments[1]) : null;
            // No operator may follow GroupBy in the chain.
            if (s.GroupKey != null)
                throw new NotSupportedException("The method '" + call.Method.Name + "' after GroupBy is not supported");
            switch (call.Method.Name)
            {
                case "GroupBy":
                    CheckNoPartitioning(s, call);
                    // Only the overload with one key selector over a single file is accepted;
                    // element or result selector overloads are refused.
                    if (call.Arguments.Count != 2 || s.Sources.Count != 1)
                        throw new NotSupportedException("GroupBy is supported with a key selector over one file");
                    // The key must bind to a single column, as in r => r.CITY.
                    s.GroupKey = BindColumns(s, Compose(s, lambda)) as ColumnExpression;
                    if (s.GroupKey == null)
                        throw new NotSupportedException("Only a field can be a group key");
                    // The unbound query before GroupBy and its key selector are kept. NewGrouping
                    // rebuilds each group's records from them.
                    s.GroupSource = call.Arguments[0];
                    s.GroupKeySelector = lambda;
                    return s;
                case "Where":
                    CheckNoPartitioning(s, call);
                    // The indexed form Where((r, i) => ...) is refused.
                    if (lambda.Parameters.Count != 1)
                        throw new NotSupportedException("Where with the element index is not supported");
                    AddWhere(s, BindColumns(s, Compose(s, lambda)));
                    return s;
                case "OrderBy":
                case "OrderByDescending":
                case "ThenBy":
                case "ThenByDescending":
                    CheckNoPartitioning(s, call);
                    // The direction comes from the method name suffix. For example,
                    // OrderBy(a).ThenBy(b).OrderBy(c) leaves the keys in the order c, a, b.
                    OrderExpression order = new OrderExpression(call.Method.Name.EndsWith("Descending") ? OrderType.Desc : OrderType.Asc,
                        BindColumns(s, Compose(s, lambda)));
                    if (!(order.Expression is ColumnExpression))
                        throw new NotSupportedException("Only a field can be an order key");
                    // A new OrderBy becomes the first key; the earlier ones break its ties.
                    if (call.Method.Name.StartsWith("OrderBy"))
                        s.Orders.Insert(0, order);
                    else
                        s.Orders.Add(order);
                    return s;
                case "Select":
                    if (lambda.Parameters.Count != 1)
                        throw new NotSupportedException("Select with the element index is not supported");
                    // The new element is composed over the records but not yet bound. Later
                    // lambdas compose through it, and BuildCommand binds it when reading.
                    s.Current = Compose(s, lambda);
                    return s;
                case "Join":
                    return BindJoin(s, call);
                case "Skip":
                    // Skip is refused after Skip or Take, while Take after Skip is allowed. The
                    // count is evaluated now, so it may come from a captured variable.
                    if (s.Skip != null || s.Take != null)
                        throw new NotSupportedException("Only one Skip before Take is supported");
                    s.Skip = new PartitioningChainUnit(PartitioningChainType.Skip, Expression.Constant(Convert.ToInt32(Evaluate(call.Arguments[1]))));
                    return s;
                case "Take":
                    // Take after Skip or SkipWhile is allowed, but only one Take or TakeWhile is
                    // held.
                    if (s.Take != null)
                        throw new NotSupportedException("Only one Take is supported");
                    s.Take = new PartitioningChainUnit(PartitioningChainType.Take, Expression.Constant(Convert.ToInt32(Evaluate(call.Arguments[1]))));
                    return s;
                case "SkipWhile":
                    if (s.Skip != null || s.Take != null)
                        throw new NotSupportedException("Only one Skip before Take is supported");
                    // The SkipWhile predicate is bound to columns and stored as the skip unit of
                    // the view.
                    s.Skip = new PartitioningChainUnit(PartitioningChainType.SkipWhile, BindPartitioningPredicate(s, lambda));
                    return s;
                case "TakeWhile":
                    if (s.Take != null)
                        throw new NotSupportedException("Only one Take is supported");
                    s.Take = new PartitioningChainUnit(PartitioningChainType.TakeWhile, BindPartitioningPredicate(s, lambda));
                    return s;
            }
            throw new NotSupportedException("The method '" + call.Method.Name + "' is not supported");
        }

        /// <summary>
        /// outer.Join(inner, outerKey, innerKey, result): the files joined on the keys' fields (an
        /// inner JOIN of the VIEW, through the inner file's key of those fields), the element the
        /// result selector.
        /// </summary>
        private QueryState BindJoin(QueryState outer, MethodCallExpression call)
        {
            // The inner source is bound on its own, then its single source moves into the outer
            // state under the next alias. A first join gets t1, a second t2.
            QueryState inner = BindSequence(call.Arguments[1]);
            if (!inner.IsPlain || outer.Skip != null || outer.Take != null)
                throw new NotSupportedException("Join is supported between files, before Skip and Take");
            // Two sources of one file would share its record parameter and buffer, so this is
            // refused.
            if (outer.Sources.Exists(source => source.File == inner.File))
                throw new NotSupportedException("A file can be joined to itself only through an alias");

            QuerySource joined = inner.Sources[0];
            joined.Alias = new TableAlias("t" + outer.Sources.Count);
            TableExpression table = new TableExpression(joined.Record.Type, joined.Alias, joined.File.FullName);
            outer.Sources.Add(joined);

            // The outer key composes through the outer element, so it may use earlier join
            // results. The inner key's parameter becomes the joined record. Both are bound with
            // the outer state, which now holds the joined source.
            Expression outerKey = BindColumns(outer, Compose(outer, GetLambda(call.Arguments[2])));
            LambdaExpression innerLambda = GetLambda(call.Arguments[3]);
            Expression innerKey = BindColumns(outer, new ParameterReplacer(innerLambda.Parameters[0], joined.Record).Visit(innerLambda.Body));
            Expression condition = KeyCondition(outerKey, innerKey);
            // Each join wraps the previous FROM, so several joins nest leftward from the root
            // file.
            outer.From = new JoinExpression(typeof(void), JoinType.InnerJoin, outer.From, table, condition);

            LambdaExpression result = GetLambda(call.Arguments[4]);
            // The result selector's first parameter becomes the outer element and its second the
            // joined record. For example, (c, o) => new { c, o } becomes a new object over the two
            // record parameters.
            Expression body = new ParameterReplacer(result.Parameters[0], outer.Current).Visit(result.Body);
            outer.Current = new ParameterReplacer(result.Parameters[1], joined.Record).Visit(body);
            return outer;
        }

        /// <summary>The keys' fields compared pairwise: a field, or the fields of an anonymous key.</summary>
        private static Expression KeyCondition(Expression outerKey, Expression innerKey)
        {
            NewExpression outerNew = outerKey as NewExpression;
            NewExpression innerNew = innerKey as NewExpression;
            // Composite keys such as new { a, b } and new { x, y } are compared by position and
            // combined with AndAlso. If the counts differ, this falls through and throws, because
            // a NewExpression is not a column.
            if (outerNew != null && innerNew != null && outerNew.Arguments.Count == innerNew.Arguments.Count)
            {
                Expression condition = null;
                for (int i = 0; i < outerNew.Arguments.Count; i++)
                {
                    Expression equal = KeyCondition(outerNew.Arguments[i], innerNew.Arguments[i]);
                    condition = condition == null ? equal : Expression.AndAlso(condition, equal);
                }
                return condition;
            }
            if (!(outerKey is ColumnExpression) || !(innerKey is ColumnExpression))
                throw new NotSupportedException("Files are joined on fields only");
            return Expression.Equal(outerKey, innerKey);
        }

        private static void CheckNoPartitioning(QueryState s, MethodCallExpression call)
        {
            if (s.Skip != null || s.Take != null)
                throw new NotSupportedException("The method '" + call.Method.Name + "' after Skip or Take is not supported");
        }

        private static void AddWhere(QueryState s, Expression predicate)
        {
            // The VIEW filters before it skips and takes: a condition on the records left after
            // Skip or Take (Count(p), First(p), Any(p)...) would be applied to all of them.
            if (s.Skip != null || s.Take != null)
                throw new NotSupportedException("A condition after Skip or Take is not supported");
            s.Where = s.Where == null ? predicate : Expression.AndAlso(s.Where, predicate);
        }

        private Expression BindPartitioningPredicate(QueryState s, LambdaExpression lambda)
        {
            // For the indexed forms, such as TakeWhile((r, i) => i < 10), the index parameter
            // becomes a PartitioningChainIndexExpression.
            Expression body = Compose(s, lambda);
            if (lambda.Parameters.Count > 1)
                body = new ParameterReplacer(lambda.Parameters[1], new PartitioningChainIndexExpression()).Visit(body);
            return BindColumns(s, body);
        }

        private static LambdaExpression GetLambda(Expression e)
        {
            // Quoted lambdas are unwrapped. Any other argument is evaluated, and the result is
            // null when it is not a lambda.
            while (e.NodeType == ExpressionType.Quote)
                e = ((UnaryExpression)e).Operand;
            LambdaExpression lambda = e as LambdaExpression;
            if (lambda == null)
            {
                lambda = Evaluate(e) as LambdaExpression;
            }
            return lambda;
        }

        /// <summary>The lambda's body over the record, through the projection chosen so far.</summary>
        private static Expression Compose(QueryState s, LambdaExpression lambda)
        {
            // For example, after Select(r => new { r.NAME }), Where(x => x.NAME == n) becomes new
            // { r.NAME }.NAME == n. ColumnBinder later reduces that member access to the field
            // r.NAME.
            return new ParameterReplacer(lambda.Parameters[0], s.Current).Visit(lambda.Body);
        }

        /// <summary>
        /// Values that do not depend on the record become constants; fields of the record become
        /// columns of the file.
        /// </summary>
        private Expression BindColumns(QueryState s, Expression e)
        {
            // Partial evaluation comes first, so captured locals are constants before fields are
            // bound to columns.
            e = new PartialEvaluator().Evaluate(e);
            return new ColumnBinder(s).Visit(e);
        }

        private static object Evaluate(Expression e)
        {
            ConstantExpression c = e as ConstantExpression;
            if (c != null)
                return c.Value;
            // Non-constant expressions are compiled into a parameterless lambda and run. This
            // fails if the expression still refers to a parameter.
            return Expression.Lambda<Func<object>>(Expression.Convert(e, typeof(object))).Compile()();
        }

        #endregion

        #region Command

        /// <summary>
        /// Shared by all commands of the provider: BuildCommand stores values here, and OpenReader
        /// reads them right after.
        /// </summary>
        private Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        private SelectExpression BuildSelect(QueryState s, IEnumerable<ColumnDeclaration> columns)
        {
            List<Expression> groupBy = s.GroupKey == null ? null : new List<Expression> { s.GroupKey };
            // The select alias s0 must match the alias that ReadValue uses in its "s0:name" keys.
            return new SelectExpression(s.ElementType, new TableAlias("s0"), columns, s.From, s.Where, s.Orders, groupBy, s.Skip, s.Take);
        }

        /// <summary>
        /// The select with the columns the projection reads, translated and parameterized, and the
        /// projector that makes each element from a reader row.
        /// </summary>
        private FileQueryCommand<T> BuildCommand<T>(QueryState s)
        {
            ParameterExpression reader = Expression.Parameter(typeof(FileQueryReader), "reader");
            List<ColumnDeclaration> columns = new List<ColumnDeclaration>();
            string selectAlias = "s0";
            Expression body;

            // Non-null when the element is a record itself, including a joined record chosen by a
            // Select. In that case every mapped field is read.
            QuerySource whole = s.SourceOf(s.Current);
            if (s.GroupKey != null)
            {
                // One row per key value (the view's grouping filter steps from one value to the
                // next); its records come from the grouped query filtered on the value.
                string name = ColumnName(s.GroupKey);
                columns.Add(new ColumnDeclaration(name, s.GroupKey));
                MethodInfo group = typeof(FileQueryProvider).GetMethod("NewGrouping", BindingFlags.NonPublic | BindingFlags.Instance)
                    .MakeGenericMethod(s.GroupKey.Type, s.Current.Type);
                // Each row's key value is passed to NewGrouping together with the grouped query
                // and key selector, which are embedded as constants.
                body = Expression.Call(Expression.Constant(this), group, ReadValue(reader, selectAlias, name, s.GroupKey.Type),
                    Expression.Constant(s.GroupSource, typeof(Expression)), Expression.Constant(s.GroupKeySelector));
            }
            else if (whole != null)
            {
                body = NewRecord(whole, reader, selectAlias, columns);
            }
            else
            {
                // Fields are bound to columns, and each column becomes a read of its declared
                // output value.
                Expression bound = BindColumns(s, s.Current);
                body = new ProjectionBuilder(reader, selectAlias, columns).Visit(bound);
                // Any record parameter left after this means the projection uses the record as a
                // whole, for example by passing r to a method. Such a projection cannot be read
                // from columns.
                foreach (QuerySource source in s.Sources)
                {
                    if (new ParameterFinder(source.Record).Contains(body))
                        throw new NotSupportedException("The projection '" + s.Current + "' reads more than fields of the records");
                }
            }

            // The conversion covers projecting as object for Any and Count, or a value type into a
            // wider element type.
            if (body.Type != typeof(T))
                body = Expression.Convert(body, typeof(T));
            // The projector is compiled anew each time a command is built.
            Func<FileQueryReader, T> projector = Expression.Lambda<Func<FileQueryReader, T>>(body, reader).Compile();

            Expression select = BuildSelect(s, columns);
            select = m_language.Translate(select);
            // Parameterizing turns values into named values whose values are constants, as the
            // cast below relies on.
            select = m_language.Parameterize(select);

            List<string> names = new List<string>();
            // Names are collected in visiting order, which is the order OpenReader supplies the
            // values in.
            foreach (NamedValueExpression value in new NamedValueGatherer().Gather(select))
            {
                names.Add(value.Name);
                m_parameters[value.Name] = ((ConstantExpression)value.Value).Value;
            }
            return new FileQueryCommand<T>((SelectExpression)select, names, projector);
        }

        private IGrouping<TKey, TElement> NewGrouping<TKey, TElement>(TKey key, Expression source, LambdaExpression keySelector)
        {
            Expression condition;
            // A ClaString key is compared through the string conversion of the selector body.
            // Other keys are compared as typed constants.
            if (key is ClaString)
                condition = Expression.Equal(Expression.Convert(keySelector.Body, typeof(string)), Expression.Constant(key.ToString()));
            else
                condition = Expression.Equal(keySelector.Body, Expression.Constant(key, typeof(TKey)));
            // Each group is the grouped query filtered on its key. It is a new FileQuery whose
            // records are read only when the group is enumerated.
            Expression members = Expression.Call(typeof(Queryable), "Where", new Type[] { typeof(TElement) }, source,
                Expression.Quote(Expression.Lambda(condition, keySelector.Parameters[0])));
            return new Grouping<TKey, TElement>(key, CreateQuery<TElement>(members));
        }

        /// <summary>A new record of the file's record type with every field read from the row.</summary>
        private static Expression NewRecord(QuerySource s, ParameterExpression reader, string selectAlias, List<ColumnDeclaration> columns)
        {
            Type recordType = s.Record.Type;
            List<MemberBinding> bindings = new List<MemberBinding>();
            foreach (string name in s.File.GetMappedFields())
            {
                FieldInfo field = recordType.GetField(name);
                // Mapped fields that are missing from the record type, read-only or static get no
                // binding and are not read.
                if (field == null || field.IsInitOnly || field.IsStatic)
                    continue;
                ColumnExpression column = new ColumnExpression(field.FieldType, s.Alias, name);
                // Output names are alias plus field, so field NAME of t0 becomes t0_NAME and is
                // read as "s0:t0_NAME".
                columns.Add(new ColumnDeclaration(ColumnName(column), column));
                bindings.Add(Expression.Bind(field, ReadValue(reader, selectAlias, ColumnName(column), field.FieldType)));
            }
            return Expression.MemberInit(Expression.New(recordType), bindings);
        }

        /// <summary>The output name of a column, one per field of each file.</summary>
        private static string ColumnName(ColumnExpression column)
        {
            // The alias prefix keeps equal field names of joined files apart.
            return column.Alias + "_" + column.Name;
        }

        private static Expression ReadValue(ParameterExpression reader, string selectAlias, string name, Type type)
        {
            MethodInfo getValue = typeof(FileQueryReader).GetMethod("GetValue").MakeGenericMethod(type);
            Expression value = Expression.Call(reader, getValue, Expression.Constant(selectAlias + ":" + name));
            // A string field is copied, so each element keeps its own value when the next row is read.
            if (type == typeof(ClaString))
                value = Expression.Call(typeof(FileQueryProvider).GetMethod("CopyString", BindingFlags.NonPublic | BindingFlags.Static), value);
            return value;
        }

        private static ClaString CopyString(ClaString value)
        {
            // A null value stays null.
            if (value == null)
                return null;
            return new ClaString(value.ToString());
        }

        #endregion

        #region Data views

        /// <summary>
        /// The records of the query in a bindable list; edits, additions and removals in it are
        /// kept until SubmitChanges writes them to the file.
        /// </summary>
        public FileDataView<T> GetDataView<T>(IQueryable<T> query) where T : CGroup
        {
            QueryState state = BindSequence(query.Expression);
            // Filtering, ordering, Skip and Take are allowed, but joins and projections are not.
            if (state.Sources.Count != 1 || state.Current != state.Sources[0].Record)
                throw new NotSupportedException("A data view holds whole records of one file; the query must not join or project them");
            CFile file = state.File.File;
            List<KeyValuePair<ClaString, CGroup>> records = new List<KeyValuePair<ClaString, CGroup>>();
            FileQueryReader reader = OpenReader<T>(state, out Func<FileQueryReader, T> projector);
            try
            {
                while (reader.Read())
                {
                    T record = projector(reader);
                    // The file's POSITION after each row is read is stored with the record.
                    // SubmitChanges REGETs that position to reach the record again.
                    records.Add(new KeyValuePair<ClaString, CGroup>(new ClaString(RTLProcs.POSITION(file).ToString()), record));
                }
            }
            finally
            {
                reader.Dispose();
            }
            // The view keeps its source query, which SubmitChanges binds again to find the file.
            return new FileDataView<T>(query, records, m_autoinc, m_validation);
        }

        /// <summary>
        /// Writes the changes of a data view to its file: removals (with their relations'
        /// cascades), edits (likewise) and additions (numbered by the auto-increment keys and
        /// checked against the relations they link to).
        /// </summary>
        public void SubmitChanges<T>(FileDataView<T> view) where T : CGroup
        {
            IFileDataView<T> changes = view;
            FileProperties props = BindSequence(view.SourceQuery.Expression).File;
            CFile file = props.File;
            // The file is closed at the end unless CheckOpen reported it already open as Shared.
            bool wasOpen = FileUtils.CheckOpen(file) == FileUtils.Open.Shared;
            Dictionary<int, ClaString> inserted = new Dictionary<int, ClaString>();
            try
            {
                // Deletions run first. Each record is reloaded by position, relations are
                // processed for it, and it is reloaded again so the buffer holds this record when
                // DELETE runs.
                foreach (KeyValuePair<ClaString, CGroup> item in changes.GetRecordsForDeletion())
                {
                    Reget(file, item.Key);
                    m_relations.ProcessModify(item.Value, ModifyActionType.Delete);
                    Reget(file, item.Key);
                    RTLProcs.DELETE(file);
                    Check(file, "delete");
                }

                foreach (KeyValuePair<ClaString, CGroup> item in changes.GetChangedRecords())
                {
                    Reget(file, item.Key);
                    m_relations.ProcessModify(item.Value, ModifyActionType.Update);
                    Reget(file, item.Key);
                    // The edited values are copied into the file's record buffer before PUT writes
                    // it.
                    props.Record.__CLA_CopyFrom(item.Value);
                    RTLProcs.PUT(file);
                    Check(file, "update");
                }

                // The int is the new record's index in the view. The insertion's position is
                // stored under that index and handed back to the view.
                foreach (KeyValuePair<CGroup, int> item in changes.GetRecordsForInsertion())
                {
                    // The auto-increment manager numbers the record. An insertion that links to no
                    // related record stops the submit.
                    CGroup record = m_autoinc.ProcessAutoInc(item.Key);
                    if (!m_relations.ProcessInsert(record))
                        throw new InvalidOperationException("Can't insert the record into file '" + file + "'. It links to no record of a related file.");
                    props.Record.__CLA_CopyFrom(record);
                    RTLProcs.ADD(file);
                    Check(file, "insert");
                    inserted.Add(item.Value, new ClaString(RTLProcs.POSITION(file).ToString()));
                }
            }
            finally
            {
                // The finally closes the file on failure as well.
                if (!wasOpen)
                    RTLProcs.CLOSE(file);
            }
            // This runs only if every write succeeded. Writes made before an exception are not
            // undone here, and the view is not told of them.
            view.OnCommitCompleted(inserted);
        }

        private static void Reget(CFile file, ClaString position)
        {
            RTLProcs.REGET(file, position);
            Check(file, "read");
        }

        private static void Check(CFile file, string action)
        {
            // Any nonzero ERRORCODE after a file operation raises an exception carrying the code
            // and the ERROR text.
            if (RTLProcs.ERRORCODE() != 0)
                throw new InvalidOperationException(String.Format("Can't {0} the record of file '{1}'. Reason: ({2}) {3}", action, file, RTLProcs.ERRORCODE(), RTLProcs.ERROR()));
        }

        /// <summary>Numbers the fields of the key (from component index on, 0: all) of new records.</summary>
        public void AddAutoInc(CFile file, CKey key, int index)
        {
            m_autoinc.AddAutoInc(file, key, index);
        }

        /// <summary>Relates the file's fields (by number) to the components of the related file's key.</summary>
        public void AddRIRelation(CFile primaryFile, CFile relatedFile, RIAction updateAction, RIAction deleteAction, CKey relatedKey, int primaryField, params int[] primaryFields)
        {
            m_relations.AddRIRelation(primaryFile, relatedFile, updateAction, deleteAction, relatedKey, primaryField, primaryFields);
        }

        public void AddRIRelation(CFile primaryFile, CFile relatedFile, RIAction updateAction, RIAction deleteAction, RIFieldPair requiredPair, params RIFieldPair[] optionalPairs)
        {
            m_relations.AddRIRelation(primaryFile, relatedFile, updateAction, deleteAction, requiredPair, optionalPairs);
        }

        public void AddValidation<F>(F record, RecordValidationEventHandler<F> validation) where F : CGroup
        {
            m_validation.AddValidation(record, validation);
        }

        public void AddValidation<F>(F record, ColumnValidationEventHandler<F> validation) where F : CGroup
        {
            m_validation.AddValidation(record, validation);
        }

        #endregion

        #region Visitors

        private class ParameterReplacer : ExpressionVisitor
        {
            private ParameterExpression m_from;
            private Expression m_to;

            public ParameterReplacer(ParameterExpression from, Expression to)
            {
                m_from = from;
                m_to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                // Only the exact parameter node is replaced; every other node is kept.
                return node == m_from ? m_to : node;
            }
        }

        private class ParameterFinder : DbExpressionVisitor
        {
            private ParameterExpression m_parameter;
            private bool m_found;

            public ParameterFinder(ParameterExpression parameter)
            {
                m_parameter = parameter;
            }

            public bool Contains(Expression e)
            {
                // The flag is reset on each call, so one finder can test several trees.
                m_found = false;
                Visit(e);
                return m_found;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                if (node == m_parameter)
                    m_found = true;
                return node;
            }
        }

        /// <summary>Replaces every subtree that uses no parameter and no column by its value.</summary>
        private class PartialEvaluator : DbExpressionVisitor
        {
            private HashSet<Expression> m_candidates;
            private bool m_blocked;

            public Expression Evaluate(Expression e)
            {
                m_candidates = new HashSet<Expression>();
                m_blocked = false;
                // Two passes: Nominate marks the subtrees that can be evaluated, then Replacer
                // swaps each outermost marked subtree for its value.
                Nominate(e);
                return new Replacer(m_candidates).Visit(e);
            }

            private void Nominate(Expression e)
            {
                Visit(e);
            }

            public override Expression Visit(Expression e)
            {
                if (e == null)
                    return null;
                // The flag is saved and then cleared, so it reports only whether this node's
                // subtree holds something that cannot be evaluated.
                bool saved = m_blocked;
                m_blocked = false;
                base.Visit(e);
                if (!m_blocked)
                {
                    // Parameters, lambdas, quotes and the provider's own node types (at or above
                    // Table) block their parents. For example, in r.AGE > limit + 1, limit + 1 is
                    // nominated, while r blocks r.AGE and the comparison.
                    if (e.NodeType == ExpressionType.Parameter || e.NodeType == ExpressionType.Lambda || e.NodeType == ExpressionType.Quote
                        || (int)e.NodeType >= (int)System.Linq.Data.Query.DbExpressionType.Table)
                        m_blocked = true;
                    else
                        m_candidates.Add(e);
                }
                // A blocked child also blocks every ancestor.
                m_blocked |= saved;
                return e;
            }

            private class Replacer : DbExpressionVisitor
            {
                private HashSet<Expression> m_candidates;

                public Replacer(HashSet<Expression> candidates)
                {
                    m_candidates = candidates;
                }

                public override Expression Visit(Expression e)
                {
                    if (e == null)
                        return null;
                    // The visit is top-down, so the largest nominated subtree is replaced whole
                    // and its parts are never visited. Existing constants are left as they are.
                    if (m_candidates.Contains(e) && e.NodeType != ExpressionType.Constant)
                    {
                        return Expression.Constant(FileQueryProvider.Evaluate(e), e.Type);
                    }
                    return base.Visit(e);
                }
            }
        }

        /// <summary>Fields of the record parameter become columns of the query's file.</summary>
        private class ColumnBinder : DbExpressionVisitor
        {
            private QueryState m_state;

            public ColumnBinder(QueryState state)
            {
                m_state = state;
            }

            protected override Expression VisitMemberAccess(MemberExpression m)
            {
                // Static members have no instance and stay as they are.
                if (m.Expression == null)
                    return m;
                // The instance is visited first, so nested members such as new { c, o }.o.NAME
                // resolve from the inside out.
                Expression inner = Visit(m.Expression);
                QuerySource source = m_state.SourceOf(inner);
                // A member becomes a column only on a bare record parameter, and only if its file
                // has a field of that name.
                if (source != null && source.File.ContainsField(m.Member.Name))
                {
                    return new ColumnExpression(m.Type, source.Alias, m.Member.Name);
                }
                // A member of an element made by a join or a projection (new { c, o }.o) is the
                // expression it was made from.
                NewExpression created = inner as NewExpression;
                if (created != null && created.Members != null)
                {
                    for (int i = 0; i < created.Members.Count; i++)
                    {
                        // The members of a NewExpression may name the property or its get_
                        // accessor, so both names are matched.
                        if (created.Members[i].Name == m.Member.Name || created.Members[i].Name == "get_" + m.Member.Name)
                            return created.Arguments[i];
                    }
                }
                // The member access is rebuilt only when its instance was changed.
                return inner == m.Expression ? m : Expression.MakeMemberAccess(inner, m.Member);
            }
        }

        /// <summary>Columns in a projection become reads of the row's values, each declared once.</summary>
        private class ProjectionBuilder : DbExpressionVisitor
        {
            private ParameterExpression m_reader;
            private string m_selectAlias;
            private List<ColumnDeclaration> m_columns;

            public ProjectionBuilder(ParameterExpression reader, string selectAlias, List<ColumnDeclaration> columns)
            {
                m_reader = reader;
                m_selectAlias = selectAlias;
                m_columns = columns;
            }

            protected override Expression VisitColumn(ColumnExpression column)
            {
                string name = ColumnName(column);
                // A column used more than once is declared once and read through the same output
                // name.
                if (!m_columns.Exists(c => c.Name == name))
                    m_columns.Add(new ColumnDeclaration(name, column));
                return ReadValue(m_reader, m_selectAlias, name, column.Type);
            }
        }

        private class NamedValueGatherer : DbExpressionVisitor
        {
            private List<NamedValueExpression> m_values = new List<NamedValueExpression>();

            public List<NamedValueExpression> Gather(Expression e)
            {
                Visit(e);
                return m_values;
            }

            protected override Expression VisitNamedValue(NamedValueExpression value)
            {
                // Named values are gathered in visiting order, which fixes the order of the
                // command's parameter names.
                m_values.Add(value);
                return value;
            }
        }

        #endregion
    }
}
