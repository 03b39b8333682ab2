using System;
using System.Collections.Generic;
using System.Text;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Base Class for a View Join or View
    /// Contains common code between View and ViewJoin classes
    /// </summary>
    /// <remarks>
    /// It also implements IViewProject
    /// </remarks>
    public abstract class ViewProject : IViewProject
    {
        #region Private Members

        /// <summary>
        /// Order matters: Struct prints the projected columns in list order. Duplicates and null
        /// entries are allowed.
        /// </summary>
        List<IColumn> _ProjectedColumns;
        List<IViewJoin> _Joins;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of ViewProject
        /// </summary>
        public ViewProject()
        {
            _ProjectedColumns = new List<IColumn>();
            _Joins = new List<IViewJoin>();
        }
        /// <summary>
        /// Initializes a new instance of ViewProject
        /// </summary>
        /// <remarks>
        /// Constructs this class based on a StoredViewJoin object
        /// </remarks>
        public ViewProject(IDataDictionary dataDictionary, ITable table, StoredViewJoin storedView)
            : this()
        {
            // Any null argument gives an empty projection with no joins, and no error is raised.
            if (dataDictionary != null && table != null && storedView != null)
            {
                // Column ids are resolved only against this table, so ids from other tables
                // resolve however table.Column handles them.
                foreach (Guid id in storedView.ProjectedColumns)
                {
                    this.AddColumn(table.Column(id));

                }
                foreach (StoredViewJoin subStored in storedView.Joins)
                {
                    if (subStored.JoinType == StoredViewJoinType.ByTable)
                    {
                        this.AddJoin(new ViewJoinByTable(dataDictionary, subStored));
                    }
                    else
                    {
                        this.AddJoin(new ViewJoinByKey(dataDictionary, table, subStored));
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of ViewProject
        /// </summary>
        /// <remarks>
        /// Constructs this class based on a StoredView object
        /// </remarks>
        public ViewProject(IDataDictionary dataDictionary, ITable table, StoredView storedView)
            : this()
        {
            if (dataDictionary != null && table != null && storedView != null)
            {
                foreach (Guid id in storedView.ProjectedColumns)
                {
                    this.AddColumn(table.Column(id));

                }
                foreach (StoredViewJoin subStored in storedView.Joins)
                {
                    if (subStored.JoinType == StoredViewJoinType.ByTable)
                    {
                        this.AddJoin(new ViewJoinByTable(dataDictionary, subStored));
                    }
                    else
                    {
                        this.AddJoin(new ViewJoinByKey(dataDictionary, table, subStored));
                    }
                }
            }
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// Initializes the values of this <see cref="ViewProject"/> from another.
        /// </summary>
        /// <param name="original">An <see cref="IViewProject"/> from which this will be copied.</param>
        protected void CopyFrom(IViewProject original)
        {
            if (_ProjectedColumns != null)
            {
                _ProjectedColumns.Clear();
            }
            if(_Joins != null)
            {
                _Joins.Clear();
            }
            
            foreach (IColumn c in original.ProjectedColumns)
            {
                AddColumn(c);
            }
            foreach (IViewJoin j in original.Joins)
            {
                // Any join that is not by-table is assumed to be a ViewJoinByKey; other
                // implementations throw an InvalidCastException.
                if (j is IViewJoinByTable)
                {
                    AddJoin((IViewJoin)(((ViewJoinByTable)j).Clone()));
                }
                else
                {
                    AddJoin((IViewJoin)(((ViewJoinByKey)j).Clone()));
                }
            }
        }

        #endregion

        #region Public Members
        /// <summary>
        /// Adds to list of <see cref="IColumn"/> to be projected.
        /// </summary>
        /// <paramref name="column">Contains <see cref="IColumn"/> that are to be projected.</paramref>
        public void AddColumn(IColumn column)
        {
            _ProjectedColumns.Add(column);
        }
        /// <summary>
        /// Adds to list of <see cref="IColumn"/> to be projected.
        /// </summary>
        /// <paramref name="column">Contains <see cref="IColumn"/> that are to be projected.</paramref>
        public void InsertAtColumn(int index, IColumn column)
        {
            _ProjectedColumns.Insert(index, column);
        }
        /// <summary>
        /// Removes <see cref="IColumn"/> from the previously established <see cref="IColumn"/> to be projected list.
        /// </summary>
        /// <paramref name="column">Contains <see cref="IColumn"/> to be removed from the projected column list.</paramref>
        public void RemoveColumn(IColumn column)
        {
            _ProjectedColumns.Remove(column);
        }

        /// <summary>
        /// <see cref="IColumn">IColumns</see> that will be projected by this <see cref="IViewJoin"/>.
        /// </summary>
        /// <remarks>
        /// For a <see cref="View"/>, these are the real <see cref="IColumn">IColumns</see> that will be returned.
        /// <para>
        /// For a <see cref="IViewJoin"/>, these will be returned by <see cref="View"/> members and represent the last columns to the <paramref name="IColumn">IColumn(s)</paramref>
        /// which this join shall serve as a link.
        /// </para>
        /// </remarks>
        public IEnumerable<IColumn> ProjectedColumns
        {
            get { return _ProjectedColumns; }
        }
        
        /// <summary>
        /// Adds to list of Joins
        /// </summary>
        /// <paramref name="viewJoin">Contains <see cref="IViewJoin"/>that are to be projected.</paramref>
        public void AddJoin(IViewJoin viewJoin)
        {
            this._Joins.Add(viewJoin);
        }

        /// <summary>
        /// If oldJoin is absent, IndexOf returns -1 and Insert throws an
        /// ArgumentOutOfRangeException. If the same instance appears twice, only its first
        /// occurrence is replaced.
        /// </summary>
        public void SwitchJoin(IViewJoin oldJoin, IViewJoin newJoin)
        {
            this._Joins.Insert(this._Joins.IndexOf(oldJoin), newJoin);
            this._Joins.Remove(oldJoin);
        }
        /// <summary>
        /// Adds to list of Joins
        /// </summary>
        /// <paramref name="viewJoin">Contains <see cref="IViewJoin"/>that are to be projected.</paramref>
        public void InsertAtJoin(int index, IViewJoin viewJoin)
        {
            this._Joins.Insert(index, viewJoin);
        }
        /// <summary>
        /// Removes <see cref="IViewJoin"/> from the previously established <see cref="IViewJoin"/> 
        /// </summary>
        /// <paramref name="viewJoin">Contains <see cref="IViewJoin"/> to be removed from the Join list.</paramref>
        public void RemoveJoin(IViewJoin viewJoin)
        {
            this._Joins.Remove(viewJoin);
        }

        /// <summary>
        /// <see cref="IViewJoin">IViewJoins</see> that will be projected by this <see cref="View"/>
        /// </summary>

        public IEnumerable<IViewJoin> Joins
        {
            get { return _Joins; }
        }
        #endregion
        #region Internals

        /// <summary>
        /// implementation of the ToString that prints the file struct for a specific table
        /// </summary>
        /// <param name="retVal">the current <see cref="StringBuilder"/></param>
        /// <param name="indent">the indent amount</param>
        /// <param name="table">the table for which we are getting struct info</param>
        /// <param name="componentsPrefix">the prefix to be added to every label/member of table</param>
        /// <param name="projectedColumns">the <see cref="IColumn"/> to be projected for this view</param>
        protected void Struct(ref StringBuilder retVal, int indent, ITable table, String componentsPrefix,
			List<IColumn> projectedColumns)
        {
            String prefix;
            if (!String.IsNullOrEmpty(componentsPrefix))
            {
                // Example: a prefix "A:" with table "T" yields "A:T."; with no prefix the table's
                // own Prefix is used, as in "PRE:".
                prefix = String.Concat(componentsPrefix, table.Name, ".");
            }
            else
            {
                prefix = String.Concat(table.Prefix, ":");
            }

            // The header receives the raw componentsPrefix and not the built prefix, so each join
            // builds its own.
            StructHeader(ref retVal, indent, componentsPrefix, projectedColumns);
            indent++;
            // Only the columns belonging to this table are printed; the full list is passed down
            // so that each join can pick out its own.
            foreach (IColumn c in projectedColumns)
            {
                if (c != null && c.Table == table)
                {
                    // Example: at indent 1 (after the increment) the "P" is padded to 31
                    // characters.
                    retVal.AppendFormat("{0}ROJECT({1}{2})\r\n",
                                        "P".PadLeft(25 + ((indent + 1) * 3)),
                                        prefix,
                                        c.Label);
                }
            }
            foreach (ViewJoin j in Joins)
            {
                j.StructJ(ref retVal, indent, componentsPrefix, projectedColumns);
            }

            // Top level prints " END"; nested levels pad it, e.g. indent 2 gives "END"
            // right-aligned in 27 characters.
            if (indent == 1)
            {
                retVal.Append(" END");
            }
            else
            {
                retVal.Append("END".PadLeft(21 + (indent * 3)));
            }
            retVal.Append("\r\n");
            
        }

        /// <summary>
        /// Get the viewTilte of this project/viewJoin.
        /// </summary>
        abstract protected void StructHeader(ref StringBuilder retVal, int indent, String componentsPrefix,
			List<IColumn> projectedColumns);
        #endregion
    }
}
