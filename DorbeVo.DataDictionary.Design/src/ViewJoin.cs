using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Abstract <see cref="ViewProject"/> deriviative that also implements <see cref="IViewJoin"/>.
    /// </summary>
    public abstract class ViewJoin : ViewProject, IViewJoin
    {
        /// <summary>
        /// Defaults to an outer join unless the stored data or the original says otherwise.
        /// </summary>
        bool _Inner = false;

        /// <summary>
        /// The <see cref="ITable"/> to which this view join is applied.
        /// </summary>
        protected ITable _SecondaryTable;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ViewJoin class from a stored join.
        /// </summary>
        /// <param name="dataDictionary">The <see cref="IDataDictionary"/> used to resolve tables and columns.</param>
        /// <param name="storedView">The <see cref="StoredViewJoin"/> from which this instance will be built.</param>
        public ViewJoin(IDataDictionary dataDictionary, StoredViewJoin storedView)
            : base(dataDictionary, dataDictionary.Table(storedView.SecondaryTable), storedView)
        {
            _Inner = storedView.Inner;
            // This check comes after the base call has already dereferenced dataDictionary, so a
            // null dictionary would throw before reaching it.
            if (dataDictionary != null)
            {
                _SecondaryTable = dataDictionary.Table(storedView.SecondaryTable);
            }
        }

        /// <summary>
        /// Initializes a new instance of the ViewJoin class.
        /// </summary>
        protected ViewJoin()
        {
            _Inner = false;
            _SecondaryTable = null;
        }

        /// <summary>
        /// Initializes a new instance of the ViewJoin class.
        /// </summary>
        /// <param name="original">The <see cref="IViewJoin"/> from which this instance will be copied.</param>
        protected ViewJoin(IViewJoin original)
        {
            // CopyFrom deep-clones the sub-joins through their Clone methods; projected columns
            // are copied by reference.
            CopyFrom(original);
            _Inner = original.Inner;
            _SecondaryTable = original.SecondaryTable;
        }
        #endregion

        #region IViewJoin Members

        /// <summary>
        /// Gets or sets whether this <see cref="DorbeVo.DataDictionary.Design.IViewJoin"/> should be an inner join.
        /// </summary>
        /// <value>Whether this <see cref="DorbeVo.DataDictionary.Design.IViewJoin"/> should be an inner join.</value>
        public bool Inner
        {
            get { return _Inner; }
            set { _Inner = value; }
        }
        
        /// <summary>
        /// <see cref="ITable"/> to which this view join should be applied.
        /// </summary>
        /// <value>
        /// The <see cref="ITable"/> to which this view join should be applied.
        /// </value>
        public ITable SecondaryTable
        {
            get { return _SecondaryTable; }
        }
        #endregion

        #region INamedEntity Members
        /// <summary>
        /// The name of the <see cref="SecondaryTable"/>
        /// </summary>
        public string Name
        {
            get
            {
                if (SecondaryTable != null)
                {
                    return SecondaryTable.Name;
                }
                // Placeholder name returned when the secondary table could not be resolved or was
                // never set.
                return "<ToDo>";
            }
        }
        #endregion

        #region Protected Members

        /// <summary>
        /// Gets whether this join is a <see cref="T:DorbeVo.DataDictionary.Design.IViewJoinByKey"/>.
        /// </summary>
        /// <value>True if this <see cref="DorbeVo.DataDictionary.Design.IViewJoin"/> is a view join by key, otherwise false.</value>
        public bool IsJoinWithRelated
        {
            get {
                if (this is IViewJoinByKey)
                    return true;
                return false;
            } 
        }

        /// <summary>
        /// Returns the position columns for this view join and its responsible joins.
        /// </summary>
        /// <value>
        /// IEnumerable of <see cref="IColumn"/> that are postion columns for this join and its responsible joins.
        /// </value>
        public IEnumerable<IColumn> PositionColumns
        {
            get
            {
                List<IColumn> list = new List<IColumn>();
                list.AddRange(this.FullPositionColumns);
                foreach (var j in Joins)
                {
                    // Assumes every sub-join derives from ViewJoin; any other IViewJoin
                    // implementation throws an InvalidCastException here.
                    list.AddRange(((ViewJoin)j).PositionColumns);
                }
                return list;
            }
        }

        /// <summary>
        /// Gets the full position columns, notwithstanding whether this join is a joinByKey that implies a one-to-many join between two tables.
        /// </summary>
        /// <value>
        /// IEnumerable of <see cref="IColumn"/> that represents the full position columns of this view join.
        /// </value>
        protected virtual IEnumerable<IColumn> FullPositionColumns
        {
            get
            {
                // Throws if SecondaryTable is null. A table with no primary or unique key
                // contributes no position columns.
                if (this.SecondaryTable.PrimaryOrUniqueKey != null)
                    return this.SecondaryTable.PrimaryOrUniqueKey.ComponentsColumn;
                return new List<IColumn>();
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// ToString implementation that prints the file struct for this join
        /// </summary>
        /// <param name="retVal">the current <see cref="StringBuilder"/></param>
        /// <param name="indent">the indent amount</param>
        /// <param name="componentsPrefix">the prefix to be added to every label/member of table</param>
        /// <param name="projectedColumns">the <see cref="IColumn"/> to be projected for this view</param>
        internal abstract void StructJ(ref StringBuilder retVal, int indent, String componentsPrefix,
			List<IColumn> projectedColumns);
        #endregion
    }
}
