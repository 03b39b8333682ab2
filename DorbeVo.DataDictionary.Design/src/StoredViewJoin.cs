using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// A type used to signify the type of join for a <see cref="StoredViewJoin"/>
    /// </summary>
    public enum StoredViewJoinType
    {
        /// <summary>
        /// ByTable is the default value (0), so a deserialized join with no JoinType set is read
        /// back as a ByTable join.
        /// </summary>
        ByTable,
        ByKey
    }
    /// <summary>
    /// A stored representation of a <see cref="IViewJoin"/> that facilitates serialization/deserialization of a <see cref="IViewJoin"/> .
    /// </summary>
    /// <remarks>
    /// The <see cref="JoinType"/> tells whether a <see cref="IViewJoinByKey"/> (using <see cref="SecondaryKey"/>)
    /// or a <see cref="IViewJoinByTable"/> (using <see cref="LinkingExpression"/>) will be deserialized.
    /// </remarks>
    [Serializable]
    public sealed class StoredViewJoin
    {
        #region Private Members

        /// <summary>
        /// Only the fields that match JoinType are meaningful: SecondaryKey and LinkingColumns
        /// apply to ByKey, LinkingExpression to ByTable.
        /// </summary>
        StoredViewJoinType _JoinType;
        Boolean _Inner;
        Guid _SecondaryTable;
        /// <summary>
        /// vp is a field rather than an inherited base, which keeps the stored types in a flat
        /// shape.
        /// </summary>
        InternalStoredViewProject vp;
        Guid _SecondaryKey;
        Guid[] _LinkingColumns;

        /// <summary>
        /// The <see cref="StoredViewJoinType"/> of this join.
        /// This value will describe if this is a ByTable or ByKey join.
        /// </summary>
        /// <value>
        /// Returns the <see cref="StoredViewJoinType"/> of the this object.
        /// </value>
        public StoredViewJoinType JoinType
        {
            get { return _JoinType; }
            set { _JoinType = value; }
        }

        /// <summary>
        /// Starts empty rather than null, so a ByKey join or a parameterless-constructed join still
        /// yields a non-null expression.
        /// </summary>
        private string _LinkingExpression = String.Empty;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of StoredViewJoin
        /// </summary>
        /// <remarks>
        /// Only provided to facilitate serialization
        /// </remarks>
        public StoredViewJoin()
        {
            vp = new InternalStoredViewProject();
        }

        /// <summary>
        /// This shared part is private; the typed constructors below call it first and then add the
        /// data specific to their join kind.
        /// </summary>
        StoredViewJoin(IViewJoin viewJoin)
        {
            vp = new InternalStoredViewProject(viewJoin);
            // Requires the join to have a secondary table; a null one throws here.
            this._SecondaryTable = viewJoin.SecondaryTable.Id;
            this._Inner = viewJoin.Inner;
        }
        /// <summary>
        /// Initializes a new instance of StoredViewJoin based on the specified <see cref="ViewJoinByKey"/> instance
        /// </summary>
        /// <param name="viewJoinByKey"><see cref="IViewJoinByKey"/> instance which this <see cref="StoredViewJoin"/> instance will be initialized</param>
        public StoredViewJoin(ViewJoinByKey viewJoinByKey)
            : this((IViewJoin)viewJoinByKey)
        {
            this._JoinType = StoredViewJoinType.ByKey;
            // Requires a non-null secondary key on the join. Linking columns are stored as ids, in
            // the order the join lists them.
            this._SecondaryKey = viewJoinByKey.SecondaryKey.Id;
            var list = new List<Guid>();
            foreach (var c in viewJoinByKey.LinkingColumns)
            {
                list.Add(c.Id);
            }
            this._LinkingColumns = list.ToArray();
        }
        /// <summary>
        /// Initializes a new instance of StoredViewJoin based on the specified <see cref="ViewJoinByTable"/> instance
        /// </summary>
        /// <param name="viewJoinByTable"><see cref="IViewJoinByTable"/> instance which this <see cref="StoredViewJoin"/> instance will be initialized</param>
        public StoredViewJoin(ViewJoinByTable viewJoinByTable)
            : this((IViewJoin)viewJoinByTable)
        {
            this._JoinType = StoredViewJoinType.ByTable;
            this._LinkingExpression = viewJoinByTable.LinkingExpression;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Indicates whether this join should be an inner join.
        /// </summary>
        /// <value>true if the join should be inner, otherwise false.</value>
        public Boolean Inner
        {
            get { return _Inner; }
            set { _Inner = value; }
        }
        /// <summary>
        /// The id of the <see cref="ITable"/> to which this <see cref="IViewJoin"/> should be applied.
        /// </summary>
        /// <value>The id of the <see cref="ITable"/> to which this <see cref="IViewJoin"/> should be applied.</value>
        public Guid SecondaryTable
        {
            get { return _SecondaryTable; }
            set { _SecondaryTable = value; }
        }
        /// <summary>
        /// Array of projected Columns as Guid id's
        /// </summary>
        /// <value>
        /// An array of Guid id's representation of the projected columns
        /// </value>
        public Guid[] ProjectedColumns
        {
            get
            {
                return vp.ProjectedColumns;
            }
            set
            {
                vp.ProjectedColumns = value;
            }
        }
        /// <summary>
        /// An array of StoredViewJoin objects.
        /// These will be converted to a <see cref="IViewJoin"/>
        /// </summary>
        /// <value>
        /// An array of StoredViewJoin objects
        /// </value>
        public StoredViewJoin[] Joins
        {
            get
            {
                return vp.Joins;
            }
            set
            {
                vp.Joins = value;
            }
        }

        /// <summary>
        /// The id of the <see cref="IKey"/> to which this <see cref="IViewJoin"/> should be linked.
        /// </summary>
        /// <value>The id of the <see cref="IKey"/> to which this <see cref="IViewJoin"/> should be linked.</value>
        public Guid SecondaryKey
        {
            get { return _SecondaryKey; }
            set { _SecondaryKey = value; }
        }
        /// <summary>
        /// The array of ids of the <see cref="IColumn"/>s used to link the <see cref="IViewJoin"/>-to-<see cref="ITable"/> to the previous portion of the <see cref="View"/>.
        /// </summary>
        /// <value>The array of ids of the <see cref="IColumn"/>s used to link the <see cref="IViewJoin"/>-to-<see cref="ITable"/> to the previous portion of the <see cref="View"/>.</value>
        public Guid[] LinkingColumns
        {
            get { return _LinkingColumns; }
            set { _LinkingColumns = value; }
        }

        /// <summary>
        /// The <see cref="String"/> containing the linking expression between the <see cref="ITable"/> in this join and the previous portion of the view.
        /// </summary>
        /// <value>
        /// The linking expression for this join.
        /// </value>
        public string LinkingExpression
        {
            get { return _LinkingExpression; }
            set { _LinkingExpression = value; }
        }
        #endregion
    }
}
