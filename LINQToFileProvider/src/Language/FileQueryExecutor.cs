/*
 * Turns one SelectExpression tree into a Clarion view and wraps it in a FileQueryReader. Execute
 * first walks the tree with RetrieveSelect, which fills the instance state: the alias-to-file map,
 * selected fields, bindings, filter text, grouping items, order text and skip/take scenarios. The
 * Build methods then read that state to assemble the view, its joins, projections, filter and
 * order, plus compiled delegates that read selected fields and grouping values from the files'
 * record buffers. That order is required, because each Build step depends on what the walk
 * collected. A new executor is made for each call, so none of this state carries over between
 * queries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

using Clarion;
using Clarion.DynamicView;

using LINQToFileProvider.Data;

namespace LINQToFileProvider.Language
{
	/// <summary>
	/// Represents the Execution Query Tree and contains its related operation processor.
	/// </summary>
	internal class FileQueryExecutor
	{
		/// <summary>
		/// Both stay null unless the select carries Skip or Take.
		/// </summary>
		private TakeScenario m_take = null;
		private SkipScenario m_skip = null;

		/// <summary>
		/// Root of the join tree, set by RetrieveFrom from either a single table or the gathered
		/// joins.
		/// </summary>
		private JoinInstance m_root = null;
		
		/// <summary>
		/// stores the variables collected by the process tree's columns
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> m_fieldsToSelect = new Dictionary<string, Dictionary<string, string>>();

		/// <summary>
		/// stores the variables collected by the bind expression
		/// </summary>
		private Dictionary<string, List<string>> m_bindings = new Dictionary<string, List<string>>();

		/// <summary>
		/// stores the file properties by file name
		/// </summary>
		private Dictionary<string, FileProperties> m_filesProp = new Dictionary<string, FileProperties>();
		/// <summary>
		/// Query alias to file properties, filled by RetrieveFrom by looking up each file name in
		/// m_filesProp.
		/// </summary>
		private Dictionary<string, FileProperties> m_aliasedProps = new Dictionary<string, FileProperties>();

		private Dictionary<string, object> m_paramsMap = new Dictionary<string, object>();

		private List<GroupingItem> m_groupingItems = new List<GroupingItem>();

		/// <summary>
		/// Stays null when the select has no Where.
		/// </summary>
		private string m_filterClause = null;
		/// <summary>
		/// Comma-separated order items, each "alias:field" with a leading "-" for descending.
		/// </summary>
		private StringBuilder orderClause = new StringBuilder();
		/// <summary>
		/// Alias of the select, used as the prefix of every key in the field-lambda dictionary.
		/// </summary>
		private string selectAlias;

		private FileQueryExecutor(
			Dictionary<string, FileProperties> filesProp, 
			ReadOnlyCollection<string> paramNames, 
			object[] paramValues)
		{
			m_filesProp = filesProp;

			// The parameters must be mapped before RetrieveSelect runs, since the filter formatter
			// receives m_paramsMap.
			InitParams(paramNames, paramValues);
		}

		/// <summary>
		/// Executes the tree expression of a command
		/// </summary>
		/// <param name="exp">The top-level expression of an tree expression</param>
		/// <returns></returns>
		private FileQueryReader Execute(Expression exp)
		{
			RetrieveSelect(exp as SelectExpression);

			//create the Clarion view
			CView view = BuildView();

			//build lambdas for select columns
			Dictionary<string, Delegate> fieldsLambda = BuildFieldsLambda();
			List<GroupingItem> groupingLambda = BuildGroupingLambdas();

			//create a query scenario
			QueryScenario commandScenario = new QueryScenario(view, fieldsLambda, groupingLambda, m_skip, m_take);
			var reader = new FileQueryReader(commandScenario, m_aliasedProps, m_bindings);

			return reader;
		}

		/// <summary>
		/// Factory for generating the typed execution tree.
		/// </summary>
		/// <param name="exp">the parameter executor</param>
		/// <returns></returns>
		public static FileQueryReader ExecuteReader(
			Expression exp, 
			Dictionary<string, FileProperties> filesProp,
			ReadOnlyCollection<string> paramNames,
			object[] paramValues)
		{
			// Each call builds a fresh executor, so collected state is never shared between
			// queries.
			return new FileQueryExecutor(filesProp, paramNames, paramValues).Execute(exp);
		}

		#region BuildingProcesses

		private CView BuildView()
		{
			FileProperties properties;
			// The root alias must have been registered by RetrieveFrom, otherwise no view can be
			// built.
			if (m_aliasedProps.TryGetValue(m_root.SourceAlias, out properties) == false)
			{
				throw new InvalidOperationException("Unknown source '" + m_root.FileName + "' in query expression");
			}

			ClaViewBuilder viewBuilder = new ClaViewBuilder(properties.File);

			List<ClaJoin> joins = BuildJoin(m_root);
			if (joins.Count > 0)
			{
				viewBuilder.Joins.AddRange(joins);
			}
			
			// Filter and order are built here, and both call RebuildViewExpression, which also
			// prunes m_bindings before the reader receives them.
			viewBuilder.Project = BuildProject(m_root.SourceAlias);
			viewBuilder.Filter = BuildFilterClause();
			viewBuilder.Order = BuildOrder();

			return viewBuilder.Create();
		}

		/// <summary>
		/// Recurses through the join tree; a join for which RetrieveJoin returns null is dropped
		/// together with its nested joins.
		/// </summary>
		private List<ClaJoin> BuildJoin(JoinInstance source)
		{
			List<ClaJoin> joins = new List<ClaJoin>();
			ClaJoin join;
			foreach (var item in source.Joins)
			{
				join = RetrieveJoin(item);
				if (join != null)
				{
					if (item.Joins.Count > 0)
					{
						join.Joins.AddRange(BuildJoin(item));
					}
					
					join.Project = BuildProject(item.SourceAlias);
					join.Inner = item.Inner;
					
					joins.Add(join);
				}
			}
			return joins;
		}

		private ClaJoin RetrieveJoin(JoinInstance join)
		{
			StringBuilder filter = new StringBuilder();
			string[] linkingFields = join.LinkingFields;
			string linkingKeyLabel = join.GetJoinKeyLabel();
			
			// When the joined file has a key matching the join key label, the join uses that key
			// with the linking fields and no filter text is built.
			CKey joinKey = GetFileKey(join.SourceAlias, linkingKeyLabel);
			if (joinKey != null)
			{
				return new ClaJoin(joinKey, linkingFields);
			}
			
			string sourcePre = GetFilePre(join.SourceAlias);
			string linkPre = GetFilePre(join.LinkingAlias);

			string[] fromFields = join.SourceFields;

			// Builds one equality per linking field; fromFields is indexed by the linking count,
			// so it needs at least that many entries.
			for (int i = 0; i < linkingFields.Length; i++)
			{
				filter.Append(" AND ");
				filter.Append(sourcePre + ":" + fromFields[i]);
				filter.Append(" = ");
				filter.Append(linkPre + ":" + linkingFields[i]);
			}
			// Strips the leading " AND ": two field pairs give "SP:X = LP:Y AND SP:Z = LP:W".
			filter = filter.Length == 0 ? filter : filter.Remove(0, 5);
			CFile fileToJoin = GetFile(join.SourceAlias);
            if (fileToJoin == null)
            {
                return null;
            }
            
			return new ClaJoin(fileToJoin, filter.ToString());
		}

		private ClaProject BuildProject(string alias)
		{
			List<int> project = new List<int>();
			
			//add fieldnames to 'Select list'
			Dictionary<string, string> fieldsToSelect;
			// An alias with no selected fields gets an empty projection.
			if (m_fieldsToSelect.TryGetValue(alias, out fieldsToSelect) == false)
			{
				return new ClaProject();
			}
			
			foreach (var item in fieldsToSelect)
			{
				int fieldIndex = GetFieldIndex(alias, item.Value);
				// An index of 0 means the alias or field was not found, so it is left out of the
				// projection.
				if (fieldIndex != 0)
				{
					project.Add(fieldIndex);
				}
			}
			
			return new ClaProject(project.ToArray());
		}
		
		private string BuildOrder()
		{
			//generate orderClause
			if (!string.IsNullOrEmpty(orderClause.ToString()))
			{
				return RebuildViewExpression(orderClause.ToString());
			}

			return null;
		}

		private string BuildFilterClause()
		{
			//use it because m_filterClause can be null
			string filter = string.IsNullOrEmpty(m_filterClause) ? "" : m_filterClause;
			// RebuildViewExpression runs even without a Where clause, so its pruning of m_bindings
			// happens in every query.
			string newfilter = RebuildViewExpression(filter);
			
			//then replace paramNames whis values
			newfilter = ParameterizeFilterClause(newfilter);

			//return filter if it available else return nothing 
			if (!string.IsNullOrEmpty(m_filterClause))
			{
				return newfilter;
			}
			else
			{
				return null;
			}
		}

		private string ParameterizeFilterClause(string clause)
		{
			foreach (var pair in m_paramsMap)
			{
				// Plain text replacement of each "@name" with the value written as a Clarion
				// literal, in dictionary order.
				clause = clause.Replace("@" + pair.Key, ClarionFilterClause.WriteValue(pair.Value));
			}
			return clause;
		}
		
		/// <summary>
		/// builds fields lambda
		/// </summary>
		/// <returns>the list of lambda which created</returns>
		private Dictionary<string, Delegate> BuildFieldsLambda()
		{
			Dictionary<string, Delegate> fieldsLambda = new Dictionary<string, Delegate>();

			// Produces one parameterless delegate per selected field, keyed
			// "selectAlias:columnName".
			foreach (var selectPair in m_fieldsToSelect)
			{
				FileProperties properties;
				if (m_aliasedProps.TryGetValue(selectPair.Key, out properties) == false)
					throw new InvalidOperationException("Unknown source in query expression.");

				CFile file = properties.File;
				// The record object is captured as a constant, so each delegate reads whatever the
				// file's record buffer holds when it is called, that is, the current row.
				CGroup record = file.__CLA_GetRecord();
				foreach (var keyPair in selectPair.Value)
				{
					Type type = TypeHelper.GetMemberType(record.GetType(), keyPair.Value);
					// Fields whose member type cannot be resolved on the record class get no
					// delegate.
					if (type == null)
						continue;

					int fieldIndex = properties.GetFieldIndex(keyPair.Value);

					//convert (ClaFnOODWrapper)WHAT((object)fn.fn, fieldIndex).Value
					Expression what = Expression.Call(typeof(RTLProcs).GetMethod("WHAT", new Type[] { typeof(object), typeof(int) }),
						Expression.Constant(record), Expression.Constant(fieldIndex));

					//converf ((ClaFnOODWrapper)WHAT((object)fn.fn, fieldIndex)).Value to pscudo code: 
					//new ClaString(RTLSupport.CastObjectToClaObject(((ClaFnOODWrapper)WHAT(fn, 0)).Value, ClaFnOODWrapper.Buffer))
					Expression wrapValue = Expression.Call(typeof(RTLSupport).GetMethod("CastObjectToTypedObject"),
						Expression.PropertyOrField(what, "Value"), Expression.Constant(type.ToString() == "Clarion.ClaString" ? "Clarion.ClaString.Buffer" : type.ToString()));
					Expression convert = Expression.Convert(wrapValue, type);
					LambdaExpression field = Expression.Lambda(convert);
					fieldsLambda.Add(selectAlias + ":" + keyPair.Key, field.Compile());
				}
			}

			return fieldsLambda;
		}

		/// <summary>
		/// Same construction as in BuildFieldsLambda for one field, returned uncompiled; null when
		/// the field type cannot be resolved.
		/// </summary>
		private static LambdaExpression BuildFieldLambda(CGroup record, string fieldName, int fieldIndex)
		{
			//create the fieldsLambda lambda expression for each field
			Type type = TypeHelper.GetMemberType(record.GetType(), fieldName);
			if (type == null)
				return null;

			//Convert ((ClaFnOODWrapper)WHAT((object)fn.fn, fieldIndex)).Value as type
			Expression what = Expression.Call(typeof(RTLProcs).GetMethod("WHAT", new Type[] { typeof(object), typeof(int) }),
				Expression.Constant(record), Expression.Constant(fieldIndex));
			Expression wrapValue = Expression.Call(typeof(RTLSupport).GetMethod("CastObjectToTypedObject"),
					Expression.PropertyOrField(what, "Value"), Expression.Constant(type.ToString() == "Clarion.ClaString" ? "Clarion.ClaString.Buffer" : type.ToString()));
			Expression convert = Expression.Convert(wrapValue, type);
			return Expression.Lambda(convert);
		}

		/// <summary>
		/// Builds lambda for group by statement
		/// </summary>
		/// <returns>the list of lambda which created</returns>
		private List<GroupingItem> BuildGroupingLambdas()
		{
			List<GroupingItem> groupingLambdas = new List<GroupingItem>();
			//create the grouping lambda expression for each field
			foreach (GroupingItem item in m_groupingItems)
			{
				FileProperties properties;
				// Every grouping alias must be registered, otherwise this throws; an unresolved
				// field type only skips the item.
				if (m_aliasedProps.TryGetValue(item.Prefix, out properties) == false)
					throw new InvalidOperationException("Unknown source in query expression");

				CFile file = properties.File;
				CGroup record = file.__CLA_GetRecord();
				Type type = TypeHelper.GetMemberType(record.GetType(), item.Name);
				if (type == null)
					continue;

				// The delegate calls ClarionFilterClause.WriteValue with a lambda reading the
				// record field, so it yields the current row's value as text.
				Expression toconvert = Expression.Call(typeof(ClarionFilterClause), "WriteValue", new Type[] { type },
					Expression.Lambda(Expression.Field(Expression.Constant(record), item.Name)));

				LambdaExpression textLambda = Expression.Lambda(toconvert);

				// Binding is added only for files without a prefix, matching the bindings that
				// RebuildViewExpression leaves in place.
				if (properties.HasPre == false)
					AddBinding(item.Prefix, item.Name);

				// The item is changed in place: a file with a prefix has its alias replaced by
				// that prefix.
				item.Prefix = properties.HasPre ? properties.Pre : item.Prefix;
				item.SetDelegate(textLambda.Compile());
				groupingLambdas.Add(item);
			}

			return groupingLambdas;
		}
		#endregion

		#region Retrieving helpers

		/// <summary>
		/// For every alias whose file has a prefix, each textual occurrence of the alias is
		/// replaced by the prefix, so "A:Name" with prefix P becomes "P:Name", and that alias is
		/// removed from m_bindings.
		/// </summary>
		private string RebuildViewExpression(string expression)
		{
			foreach (var pair in m_aliasedProps)
			{
				if (pair.Value.HasPre)
				{
					expression = expression.Replace(pair.Key, pair.Value.Pre);
					m_bindings.Remove(pair.Key);
				}
			}
			return expression;
		}

		/// <summary>
		/// These lookups return null or 0 for an unknown alias, while GetFilePre throws instead.
		/// </summary>
		private CFile GetFile(string alias)
		{
			FileProperties properities;
			if (m_aliasedProps.TryGetValue(alias, out properities) == false)
			{
				return null;
			}
			return properities.File;
		}

		private CKey GetFileKey(string alias, string fieldName)
		{
			FileProperties properities;
			if (m_aliasedProps.TryGetValue(alias, out properities) == false)
			{
				return null;
			}
			return properities.GetKey(fieldName);
		}

		private int GetFieldIndex(string alias, string fieldName)
		{
			FileProperties properities;
			if (m_aliasedProps.TryGetValue(alias, out properities) == false)
			{
				return 0;
			}
			return properities.GetFieldIndex(fieldName);
		}

		private string GetFilePre(string alias)
		{
			FileProperties properities;
			if (m_aliasedProps.TryGetValue(alias, out properities) == false)
			{
				throw new InvalidOperationException("Unknown source in query expression");
			}
			return properities.Pre;
		}

		private void InitParams(ReadOnlyCollection<string> paramNames, object[] paramValues)
		{
			int paramCount = paramNames.Count;
			// When the counts differ no parameter is stored, so "@name" markers stay unreplaced in
			// the filter; a repeated name makes Dictionary.Add throw ArgumentException.
			if (paramCount != paramValues.Length)
			{
				return;
			}
			
			for (int i = 0; i < paramCount; i++)
			{
				m_paramsMap.Add(paramNames[i], paramValues[i]);
			}
		}
		#endregion

		#region retrieving
		private void RetrieveFrom(Expression source)
		{
			SelectExpression select = source as SelectExpression;
			//if subselect then throw an exception
			if (select != null)
			{
				throw new InvalidOperationException("Select expression can't be enclosed");
			}

			TableExpression table = source as TableExpression;
			// A single table becomes a root with no joins; assigning through the indexer lets a
			// repeated alias overwrite the earlier entry.
			if (table != null)
			{
				FileProperties properties;
				if (m_filesProp.TryGetValue(table.Name, out properties) == false)
				{
					//if the name of table is unknown, then throw an exception
					throw new InvalidOperationException("Unknown source '" + table.Name + "' in query expression");
				}

				m_aliasedProps[table.Alias.ToString()] = properties;

				m_root = new JoinInstance(table.Alias.ToString(), table.Name);
			}
			else
			{
				// Otherwise the join gatherer supplies the root and every joined file, each of
				// which must be known by file name.
				ClaJoinGatherer gatherer = ClaJoinGatherer.Gather(source);
				
				//save the every alias for join property
				m_root = gatherer.Root;
				foreach (var item in gatherer.Files)
				{
					FileProperties properties;
					if (m_filesProp.TryGetValue(item.FileName, out properties) == false)
					{
						//if the name of table is unknown, then throw an exception
						throw new InvalidOperationException("Unknown source '" + item.FileName + "' in query expression");
					}

					m_aliasedProps[item.SourceAlias] = properties;
				}
			}
		}
		
		/// <summary>
		/// Recovers the order by statement and creates the order line
		/// </summary>
		/// <remarks>
		/// Each call appends line with one order
		/// </remarks>
		/// <param name="exp">the expression which will be handled</param>
		private void RetrieveOrder(OrderExpression exp)
		{
			// Successive calls build, for example, "A:Name, -A:Date" for ascending Name then
			// descending Date.
			if (orderClause.Length > 0)
			{
				orderClause.Append(", ");
			}

			if (exp.OrderType == OrderType.Desc)
			{
				orderClause.Append("-");
			}

			ColumnExpression column = exp.Expression as ColumnExpression;
			if (column != null)
			{
				//append orderClause
				orderClause.Append(column.Alias + ":" + column.Name);

				AddBinding(column.Alias.ToString(), column.Name);
			}
		}

		private void RetrieveGroupBy(ColumnExpression column, int index)
		{
			//we can handle the index participating in group by regardless of whether it is right or not
			m_groupingItems.Add(new GroupingItem(column.Alias.ToString(), column.Name, index));
			AddBinding(column.Alias.ToString(), column.Name);
		}
		
		private void RetrieveColumn(ColumnDeclaration column)
		{
			// Each selected column must be a ColumnExpression, otherwise the cast throws
			// InvalidCastException.
			ColumnExpression columnEx = (ColumnExpression)column.Expression;
			string alias = columnEx.Alias.ToString();
			
			//retrieve the fields to select
			if (!m_fieldsToSelect.ContainsKey(alias))
				m_fieldsToSelect.Add(alias, new Dictionary<string, string>());

			Dictionary<string, string> fieldsToSelect = m_fieldsToSelect[alias];
			// Maps the result column name to the file field name; a repeated column name for the
			// same alias makes Add throw ArgumentException.
			fieldsToSelect.Add(column.Name, columnEx.Name);
			
			//and create binding setter for this column
			AddBinding(columnEx.Alias.ToString(), columnEx.Name);
		}
		
		/// <summary>
		/// Recovers the select statement
		/// </summary>
		/// <param name="select"></param>
		private void RetrieveSelect(SelectExpression select)
		{
			if (select == null)
			{
				throw new InvalidOperationException("Query source can't be null", new ArgumentNullException("select"));
			}

			selectAlias = select.Alias.ToString();

			//retrieve columns
			if (select.Columns.Count > 0)
			{
				// Columns are gathered before the source is resolved; they need only alias names,
				// and the aliases are checked later when lambdas are built.
				for (int i = 0, n = select.Columns.Count; i < n; i++)
				{
					RetrieveColumn(select.Columns[i]);
				}
			}
			
			//retrariev from
			if (select.From != null)
			{
				RetrieveFrom(select.From);
			}

			//retrieve where
			if (select.Where != null)
			{
				ClaFilterFormatter formatter = new ClaFilterFormatter(m_paramsMap);
				// The formatter emits "alias:field" text with "@name" parameter markers, which
				// BuildFilterClause later rewrites.
				m_filterClause = formatter.Format(select.Where);

				//fill up binding by uset columns from filter
				AddBindings(formatter.GetUsedColumns());
			}

			//retrieve group by
			if (select.GroupBy != null && select.GroupBy.Count > 0)
			{
				for (int i = 0, n = select.GroupBy.Count; i < n; i++)
				{
					RetrieveGroupBy(select.GroupBy[i] as ColumnExpression, i);
				}
			}
			
			//retrieve order by
			if (select.OrderBy != null && select.OrderBy.Count > 0)
			{
				for (int i = 0, n = select.OrderBy.Count; i < n; i++)
				{
					OrderExpression order = select.OrderBy[i];
					RetrieveOrder(order);
				}
			}

			// Skip and Take are gathered after RetrieveFrom, since the gatherers need the filled
			// m_aliasedProps.
			if (select.Skip != null)
			{
				m_skip = SkipGatherer.Gather(select.Skip as PartitioningChainUnit, m_aliasedProps);
			}

			if (select.Take != null)
			{
				m_take = TakeGatherer.Gather(select.Take as PartitioningChainUnit, m_aliasedProps);
			}
		}
		#endregion

		#region binding-utils
		/// <summary>
		/// Keeps one list per alias without duplicate column names.
		/// </summary>
		private void AddBinding(string alias, string columnName)
		{
			if (!m_bindings.ContainsKey(alias))
			{
				m_bindings.Add(alias, new List<string>());
			}

			List<string> bindingColumns = m_bindings[alias];

			if (!bindingColumns.Contains(columnName))
			{
				bindingColumns.Add(columnName);
			}
		}

		private void AddBindings(Dictionary<string, List<string>> columns)
		{
			foreach (var item in columns)
			{
				foreach (var inner in item.Value)
				{
					AddBinding(item.Key, inner);
				}
			}
		}
		#endregion
	}
}
