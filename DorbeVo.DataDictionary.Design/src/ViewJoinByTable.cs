using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Represents a join via a table on a <see cref="View"/>.
    /// </summary>
    public class ViewJoinByTable : ViewJoin, IViewJoinByTable
    {

        #region Private Members

        private string _LinkingExpression = String.Empty;

        /// <summary>
        /// Appends the struct of this view join.
        /// </summary>
        internal override void StructJ(ref StringBuilder retVal, int indent, String componentsPrefix,
            List<IColumn> projectedColumns)
        {
            Struct(ref retVal, indent, SecondaryTable, componentsPrefix, projectedColumns);
        }

        /// <summary>
        /// Appends the join header of this view join.
        /// </summary>
        protected override void StructHeader(ref StringBuilder retVal, int indent, String prefix,
            List<IColumn> projectedColumns)
        {
            // Unlike the by-key header, this one is written at every indent. The table is
            // formatted through its ToString, not its Name.
            retVal.AppendFormat("{0}OIN({1}, {2})\r\n",
                                "J".PadLeft(22 + (indent * 3)),
                                SecondaryTable,
                                LinkingExpression);
        }
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ViewJoinByTable.
        /// </summary>
        public ViewJoinByTable(IDataDictionary dataDictionary, StoredViewJoin storedView)
            : base(dataDictionary, storedView)
        {
            // A null stored join keeps the empty expression.
            if (storedView != null)
            {
                _LinkingExpression = storedView.LinkingExpression;
            }
        }

        /// <summary>
        /// Initializes a new instance of the ViewJoinByTable.
        /// copies attributes from the orignal
        /// </summary>
        /// <param name="original">The <see cref="IViewJoinByTable"/> from which this instance will be copied.</param>
        public ViewJoinByTable(IViewJoinByTable original)
            : base(original)
        {
            this._LinkingExpression = original.LinkingExpression;
            // Repeats what the base constructor already copied; the value is the same.
            this._SecondaryTable = original.SecondaryTable;
        }

        /// <summary>
        /// Initializes a new instance of the ViewJoinByTable.
        /// </summary>
        public ViewJoinByTable(ITable secondaryTable, string linkingExpression)
        {
            _LinkingExpression = linkingExpression;
            _SecondaryTable = secondaryTable;
        }

        #endregion


        #region IViewJoinByTable Members


        /// <summary>
        /// A string containing the expression that will be resolved to perform the join.
        /// </summary>
        /// <value>
        /// A String that is a be resolved to the actual linking expression.
        /// </value>
        public string LinkingExpression
        {
            get { return _LinkingExpression; }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a copy of this join.
        /// </summary>
        public object Clone()
        {
            return new ViewJoinByTable(this);
        }
        #endregion
    }
}
