using System;
using System.Xml.Serialization;
using DorbeVo.DataDictionary.Design;
using System.Collections.Generic;
namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// A stored representation of a <see cref="View"/> that facilitates serialization/deserialization of a <see cref="View"/>.
    /// </summary>
    [Serializable]
    public sealed class StoredView : IView
    {
        #region Private Members
        /// <summary>
        /// The live view is never serialized; only the ids and strings below are stored, and the
        /// view is rebuilt through SetDictionary.
        /// </summary>
        [NonSerialized]
        private IView view;

        string _Filter;
        /// <summary>
        /// Guid.Empty stands for "no primary table" when the source view had none.
        /// </summary>
        Guid _PrimaryTable = Guid.Empty;
        Guid _PrimaryKey = Guid.Empty;
        string _Order;
        /// <summary>
        /// The serialization-only constructor creates vp, but the View setter later links it to the
        /// rebuilt view.
        /// </summary>
        InternalStoredViewProject vp;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="StoredView"/>
        /// </summary>
        public StoredView()
        {
            vp = new InternalStoredViewProject();
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Get or Sets the underlying view
        /// </summary>
        /// <value>
        /// Returns the View associated with this StoredView
        /// </value>
        /// <remarks>
        /// Internal access as this should only be set when deserializing.
        /// <para>
        /// Once a view is set, it cannot be changed.
        /// </para>
        /// </remarks>
        [XmlIgnore]
        public IView View
        {
            get { return view; }
            // The first non-null assignment wins and later ones are ignored, so the bound view
            // cannot be swapped after deserialization.
            internal set 
            {
                if (view == null)
                {
                    view = value;
                    vp.ViewProject = value;
                }
            }
        }

        #endregion

        #region Constructor with view
        /// <summary>
        /// Initializes a new instance of <see cref="StoredView"/> using the passed IView.
        /// </summary>
        /// <param name="view"><see cref="View"/> from which this View will be copied</param>
        public StoredView(IView view)
        {
            SetView(view);
        }

        /// <summary>
        /// The view field is written before the calls to the View property below, because those
        /// calls read it back. vp is rebuilt from the view, which replaces any projected columns or
        /// joins stored earlier.
        /// </summary>
        private void SetView(IView view)
        {
            this.view = view;
            vp = new InternalStoredViewProject(view);
            this._Filter = View.Filter;
            this._Order = View.Order;
            // A missing primary table or key leaves the stored id at its current value, Guid.Empty
            // on a new instance.
            if (this.View.PrimaryTable != null)
            {
                this._PrimaryTable = View.PrimaryTable.Id;
            }
            if (this.View.PrimaryKey != null)
            {
                this._PrimaryKey = View.PrimaryKey.Id;
            }
        }

        /// <summary>
        /// Sets the DataDictionary for this <see cref="IView"/>, to be used when this view is being deserialized.
        /// </summary>
        /// <param name="dataDictionary">The <see cref="IDataDictionary"/> to use when populating the <see cref="IView"/>.</param>
        public void SetDictionary(IDataDictionary dataDictionary)
        {
            if (this.View == null)
            {
                // View is constructed from this stored instance's ids, and SetView then
                // re-captures them from the new view. This happens only once: it is skipped when a
                // view is already present.
                SetView(new View(dataDictionary, this));
            }
        }
        #endregion

        #region IView Members
        /// <summary>
        /// Implementation for <see cref="IView.ViewProject"/> .
        /// </summary>
        /// <seealso cref="IView.ViewProject"/>
        public IViewProject ViewProject
        {
            get { return view; }
        }
        /// <summary>
        /// Implementation for <see cref="IView.Filter"/>.
        /// </summary>
        /// <seealso cref="IView.Filter"/>
        public string Filter
        {
            get { return _Filter; }
            set { _Filter = value; }
        }
        /// <summary>
        /// Implementation for <see cref="IView.Order"/>
        /// </summary>
        /// <seealso cref="IView.Order"/>
        public string Order
        {
            get { return _Order; }
            set { _Order = value; }
        }
        /// <summary>
        /// Implementation for <see cref="IView.PrimaryTable"/> .
        /// </summary>
        /// <seealso cref="IView.PrimaryTable"/>
        public Guid PrimaryTable
        {
            get { return _PrimaryTable; }
            set { _PrimaryTable = value; }
        }
        /// <summary>
        /// Implementation for <see cref="IView.PrimaryKey"/> .
        /// </summary>
        /// <seealso cref="IView.PrimaryKey"/>
        public Guid PrimaryKey
        {
            get { return _PrimaryKey; }
            set { _PrimaryKey = value; }
        }

        /// <summary>
        /// The explicit IView members forward to the live view, so they throw a
        /// NullReferenceException until SetDictionary or the View setter has supplied one.
        /// </summary>
        ITable IView.PrimaryTable
        {
            get { return View.PrimaryTable; }
        }
        IKey IView.PrimaryKey
        {
            get { return View.PrimaryKey; }
        }
        string IView.Filter
        {
            get { return View.Filter; }
        }
        string IView.Order
        {
            get { return View.Order; }
        }
        IEnumerable<ITable> IView.JoinedTables
        {
            get { return View.JoinedTables; }
        }
        IEnumerable<IColumn> IView.PositionColumns
        {
            get { return View.PositionColumns; }
        }

        string IView.Struct(string viewLabel)
        {
            return View.Struct(viewLabel);
        }
        string IView.Struct(string viewLabel, string componentsPrefix)
        {
            return View.Struct(viewLabel, componentsPrefix);
        }
        string IView.Struct(string viewLabel, string componentsPrefix, string projectedColumns)
        {
            return View.Struct(viewLabel, componentsPrefix, projectedColumns);
        }
        #endregion

        #region IViewProject Members
        /// <summary>
        /// Array of projected Columns as Guid id's
        /// </summary>
        /// <value>
        /// An array of Guid id's representation of the projected columns
        /// </value>
        public Guid[] ProjectedColumns
        {
            // These public Guid-based members are the ones the serializer sees; the explicit
            // interface versions resolve against the live view instead.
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

        IEnumerable<IColumn> IViewProject.ProjectedColumns
        {
            get { return View.ProjectedColumns; }
        }

        IEnumerable<IViewJoin> IViewProject.Joins
        {
            get { return View.Joins; }
        }
        #endregion

        string INamedEntity.Name
        {
            get { return View.Name; }
        }
    }
    

}
