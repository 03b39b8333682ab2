using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Represents a join via a key on a <see cref="View"/>.
    /// </summary>
    public class ViewJoinByKey : ViewJoin, IViewJoinByKey
    {
        #region Private Members
        private List<IColumn> _LinkingColumns;
        private IRelation _Relation;
        private IKey _SecondaryKey;
        
        #endregion

        #region private Helpers

        /// <summary>
        /// Appends the join header of this view join.
        /// </summary>
        protected override void StructHeader(ref StringBuilder retVal, int indent, String prefix,
            List<IColumn> projectedColumns)
        {
            // At indent 0 nothing is written, so a by-key join only prints a header when it is
            // nested.
            if (indent != 0)
            {
                // Example: at indent 1 the "J" is padded to 25 characters, giving 24 spaces
                // followed by "JOIN(".
                retVal.AppendFormat("{0}OIN({1}{2}.{3} ",
                                    "J".PadLeft(22 + (indent * 3)),
                                    prefix,
                                    SecondaryKey.Table.Name,
                                    SecondaryKey.Label);
                foreach (IColumn c in LinkingColumns)
                {
                    retVal.AppendFormat(", {0}{1}.{2}",
                                        prefix,
                                        c.Table.Name,
                                        c.Label);
                }
                retVal.Append(")\r\n");
            }
        }

        internal override void StructJ(ref StringBuilder retVal, int indent, String componentsPrefix,
            List<IColumn> projectedColumns)
        {
            Struct(ref retVal, indent, SecondaryTable, componentsPrefix, projectedColumns);
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ViewJoinByKey.
        /// </summary>
        public ViewJoinByKey(IDataDictionary dataDictionary, ITable primaryTable, StoredViewJoin storedView)
            : base(dataDictionary, storedView)
        {

            // If any input is missing the key, the linking columns and the relation stay null. The
            // LinkingColumns property and StructHeader would then throw on the null list.
            if (SecondaryTable != null && storedView != null && primaryTable != null)
            {
                _SecondaryKey = SecondaryTable.Key(storedView.SecondaryKey);
                _LinkingColumns = new List<IColumn>();
                foreach (Guid id in storedView.LinkingColumns)
                {
                    // Linking columns are resolved against the primary (parent) table, not the
                    // secondary one. Unknown ids add whatever Column returns.
                    _LinkingColumns.Add(primaryTable.Column(id));

                }
                
                // The relation is looked up from the primary table's side, while the constructors
                // below look it up from the secondary table's side.
                _Relation = primaryTable.Relation(SecondaryTable);
            }
        }

        /// <summary>
        /// Initializes a new instance of the ViewJoinByKey.
        /// copies attributes from the orignal
        /// </summary>
        /// <param name="original">The <see cref="IViewJoinByKey"/> from which this instance will be copied.</param>
        public ViewJoinByKey(IViewJoinByKey original)
            : base(original)
        {
            this._Relation = original.Relation;
            this._SecondaryKey = original.SecondaryKey;
            this._SecondaryTable = original.SecondaryTable;
            // The list is copied so that changes to the clone do not affect the original; the
            // column objects themselves are shared.
            this._LinkingColumns = new List<IColumn>(original.LinkingColumns);
        }

        /// <summary>
        /// Initializes a new instance of the ViewJoinByKey.
        /// </summary>
        /// <param name="secondaryKey">The <see cref="IKey"/> on which these columns will be joined.</param>
        /// <param name="linkingColumns">Columns that provide a link to the primary table.</param>
        public ViewJoinByKey(IKey secondaryKey, params IColumn[] linkingColumns)
        {
            _SecondaryKey = secondaryKey;
            _SecondaryTable = secondaryKey.Table;
            this._LinkingColumns = new List<IColumn>(linkingColumns);
            // The relation is taken from the table of the first linking column only; with no
            // linking columns it stays null.
            if (SecondaryTable != null && _LinkingColumns.Count >0)
            {
                _Relation = SecondaryTable.Relation(linkingColumns[0].Table);
            }
        }

        /// <summary>
        /// Initializes a new instance of the ViewJoinByKey.
        /// </summary>
        /// <param name="secondaryKey">The <see cref="IKey"/> on which these columns will be joined.</param>
        /// <param name="linkingColumns">Columns that provide a link to the primary table.</param>
        public ViewJoinByKey(IKey secondaryKey, IEnumerable<IColumn> linkingColumns)
        {
            _SecondaryKey = secondaryKey;
            _SecondaryTable = secondaryKey.Table;
            this._LinkingColumns = new List<IColumn>(linkingColumns);
            if (SecondaryTable != null && _LinkingColumns.Count > 0)
            {
                _Relation = SecondaryTable.Relation(_LinkingColumns[0].Table);
            }
        }

        #endregion
        #region Protected Members
        /// <summary>
        /// Gets the full position columns, notwithstanding whether this join is a joinByKey that implies a one-to-many join between two tables.
        /// </summary>
        /// <value>
        /// IEnumerable of <see cref="IColumn"/> that represents the full position columns of this view join.
        /// </value>
        protected override IEnumerable<IColumn> FullPositionColumns
        {
            get
            {
                // A join that Relation reports as one-to-many from the secondary table adds no
                // position columns. Throws if Relation is null.
                if (this.SecondaryTable.PrimaryOrUniqueKey != null && !Relation.IsOneToMany(SecondaryTable))
                    return this.SecondaryTable.PrimaryOrUniqueKey.ComponentsColumn;
                return new List<IColumn>();
            }
        }

        #endregion

        #region IViewJoinByKey Members

        /// <summary>
        /// Implements <see cref="IViewJoinByKey.Relation"/>
        /// </summary>
        public IRelation Relation
        {
            get { return _Relation; }
        }


        /// <summary>
        /// Determines whether this join is a OneToMany based on its <see cref="Relation"/> value
        /// </summary>
        /// <value>
        /// A Boolean value indicating whether this join is a OneToMany
        /// </value>
        public bool IsOneToMany
        {
            get
            {
                // Returns false when there is no relation. It is true exactly when
                // Relation.IsOneToMany(SecondaryTable) is false, which is the opposite of the
                // name.
                return Relation != null && !Relation.IsOneToMany(SecondaryTable);
            }
        }

        /// <summary>
        /// IEnumerable of <see cref="IColumn"/> to which <see cref="View.PrimaryTable"/>  <see cref="Column"/>s (or preceding joins)
        /// will be linked/joined.
        /// </summary>
        /// <value>
        /// IEnumerable of <see cref="IColumn"/> to which <see cref="View.PrimaryTable"/>  <see cref="Column"/>s (or preceding joins)
        /// will be linked/joined.
        /// </value>
        public IEnumerable<IColumn> LinkingColumns
        {
            // Iterates lazily over the live list, so changes made during enumeration surface as an
            // InvalidOperationException.
            get { foreach (var c in _LinkingColumns) yield return c; }
        }

        /// <summary>
        /// <see cref="IKey"/> that will be joined.
        /// </summary>
        /// <value>
        /// <see cref="IKey"/> that will be joined.
        /// </value>
        public IKey SecondaryKey
        {
            get { return _SecondaryKey; }
        }
        #endregion

        /// <summary>
        /// Creates a copy of this join.
        /// </summary>
        public object Clone()
        {
            return new ViewJoinByKey(this);
        }
    }
}
