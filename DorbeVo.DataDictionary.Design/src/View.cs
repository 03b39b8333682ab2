/*
 * Models a view over a primary table with a filter, an order and a key, and renders it as text. A
 * view can be built directly from a table, resolved from a StoredView through a data dictionary,
 * or copied from another IView. JoinedTables walks the join tree, and Struct pads the label, adds
 * a prefix and projected columns, then hands off to the base Struct, whose header hook this class
 * overrides.
 */
namespace DorbeVo.DataDictionary.Design
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Text;
	using System.Xml.Serialization;

	[Serializable]
	public class View : ViewProject, IView
	{
		private ITable _PrimaryTable;
		private IKey _PrimaryKey;

		public View(ITable primaryTable) : this(primaryTable, null)
		{ }

		private String _Filter = string.Empty;
		private String _Order = string.Empty;

		public View(ITable primaryTable, IKey primaryKey)
		{
			_PrimaryTable = primaryTable;
			_PrimaryKey = primaryKey;
		}
		/// <summary>
		/// When either argument is null, the base gets a null table and the view keeps an empty
		/// Filter and Order and a null table and key. The stored view is linked back to this view
		/// only if it has no view yet, so an existing link is kept.
		/// </summary>
		public View(IDataDictionary dataDictionary, StoredView storedView)
			: base(dataDictionary, dataDictionary != null && storedView != null ? dataDictionary.Table(storedView.PrimaryTable) : null, storedView)
		{
			if (dataDictionary != null && storedView != null)
			{
				Filter = storedView.Filter;
				Order = storedView.Order;

				_PrimaryTable = dataDictionary.Table(storedView.PrimaryTable);
				if (_PrimaryTable != null)
				{
					// The key is looked up by name only when the table was found; otherwise it
					// stays null.
					_PrimaryKey = _PrimaryTable.Key(storedView.PrimaryKey);
				}

				if (storedView.View == null)
				{
					storedView.View = this;
				}
			}
		}
		public String Filter
		{
			get { return _Filter; }
			set { _Filter = value; }
		}
		public String Order
		{
			get { return _Order; }
			set { _Order = value; }
		}
		[XmlIgnore]
		public ITable PrimaryTable
		{
			get { return _PrimaryTable; }
			set { _PrimaryTable = value; }
		}
		[Browsable(false)]
		public IKey PrimaryKey
		{
			get { return _PrimaryKey; }
			set { _PrimaryKey = value; }
		}
		[ReadOnly(true), Browsable(false)]
		public IEnumerable<ITable> JoinedTables
		{
			get
			{
				// The primary table comes first, even when it is null.
				yield return PrimaryTable;
				foreach (ITable t in GetJoinedTables(this))
				{
					yield return t;
				}
			}
		}
		/// <summary>
		/// For each level, direct secondary tables come before their nested joins. With joins A and
		/// B, where B has its own join C, the order is A, B, C.
		/// </summary>
		public IEnumerable<ITable> GetJoinedTables(IViewProject vp)
		{
			foreach (IViewJoin j in vp.Joins)
			{
				yield return j.SecondaryTable;
			}
			foreach (IViewJoin j in vp.Joins)
			{
				foreach (ITable t in GetJoinedTables(j))
				{
					yield return t;
				}
			}
		}

		public IEnumerable<IColumn> PositionColumns
		{
			get
			{
				// Builds a new list on each call. It is empty when there is no primary table or
				// the table has no primary or unique key.
				List<IColumn> retVal = new List<IColumn>();
				if (PrimaryTable != null && PrimaryTable.PrimaryOrUniqueKey != null)
				{
					retVal.AddRange(PrimaryTable.PrimaryOrUniqueKey.ComponentsColumn);
				}
				return retVal;
			}
		}
		public string Struct(string viewLabel)
		{
			return Struct(viewLabel, String.Empty);
		}
		public string Struct(string viewLabel, string componentsPrefix)
		{
			return Struct(viewLabel, componentsPrefix, String.Empty);
		}
		/// <summary>
		/// With no projectedColumns the list passed on is empty. Otherwise it holds the matches
		/// from the primary table, then from the other joined tables, then each joined table's key
		/// columns. Only the first occurrence of each column is kept. PrimaryTable must be non-null
		/// on this path.
		/// </summary>
		public string Struct(string viewLabel, string componentsPrefix, string projectedColumns)
		{
			List<IColumn> projectedColumnsList = new List<IColumn>();
			if (!string.IsNullOrEmpty(projectedColumns))
			{
				// Parse the passed columns from the table columns and add to retVal
				List<IColumn> userColumns = new List<IColumn>();
				userColumns.AddRange(PrimaryTable.ColumnsFromString(projectedColumns));
				foreach (ITable jt in this.JoinedTables)
				{
					if (jt != this.PrimaryTable)
					{
						userColumns.AddRange(jt.ColumnsFromString(projectedColumns));
					}
				}
				// Add all the primary columns later
				foreach (ITable jt in this.JoinedTables)
				{
					IKey p = jt.PrimaryOrUniqueKey;
					if (p != null)
					{
						userColumns.AddRange(p.ComponentsColumn);
					}
				}
				// Test for no duplicate columns in retVal
				foreach (IColumn c in userColumns)
				{
					if (!projectedColumnsList.Contains(c))
					{
						projectedColumnsList.Add(c);
					}
				}
				userColumns.Clear();
				userColumns = null;
			}
			StringBuilder retVal = new StringBuilder();
			// A prefix of "App" becomes "App.", and an empty prefix stays empty.
			if (!string.IsNullOrEmpty(componentsPrefix) && !componentsPrefix.EndsWith("."))
			{
				componentsPrefix += ".";
			}
			// PadRight pads short labels to 22 characters and leaves longer ones uncut.
			retVal.Append(viewLabel.PadRight(22));
			Struct(ref retVal, 0, PrimaryTable, componentsPrefix, projectedColumnsList);
			return retVal.ToString();
		}
		protected override void StructHeader(ref StringBuilder retVal, int indent,
			string  componentsPrefix, List<IColumn> projectedColumns)
		{
			string componentsPrefixInner = string.Empty;
			if (!string.IsNullOrEmpty(componentsPrefix))
			{
				componentsPrefixInner = componentsPrefix;
				if (!componentsPrefixInner.EndsWith("."))
				{
					componentsPrefixInner += ".";
				}
			}
			// With prefix "App", table "Orders" and filter "x>1", this writes "
			// VIEW(App.Orders),FILTER(x>1)" and then CRLF.
			retVal.AppendFormat(" VIEW({0}{1})", componentsPrefixInner, PrimaryTable.Name);
			if (!string.IsNullOrEmpty(this.Filter))
			{
				retVal.Append(string.Format(",FILTER({0})", this.Filter));
			}
			retVal.Append("\r\n");
		}
		public View(IView original)	{ CopyFrom(original); }
		/// <summary>
		/// Base state is copied first. The table and key references are shared with the original,
		/// not duplicated.
		/// </summary>
		public void CopyFrom(IView original)
		{
			base.CopyFrom(original);
			this._PrimaryTable = original.PrimaryTable;
			this._Filter = original.Filter;
			this._Order = original.Order;
			this.PrimaryKey = original.PrimaryKey;
		}
		public object Clone() { return new View(this); }
		public string Name
		{
			get
			{
				if (PrimaryTable != null)
				{
					return PrimaryTable.Name;
				}
				// Placeholder shown when no primary table is set.
				return "<ToDo>";
			}
		}
	}
}
