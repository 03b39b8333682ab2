using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Interface that provides capabilities for a Column elements in data dictionary.
    /// </summary>
    [Editor(typeof(IColumnTableTypeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(IColumnTableTypeConverter))]
	public interface IColumn : INamedDataDictionaryEntity, IField
    {
        /// <summary>
        /// The <see cref="ITable"/> that defines this <see cref="IColumn"/>.
        /// </summary>
        /// <value>
        /// the <see cref="ITable"/> that contains this <see cref="IColumn"/>
        /// </value>
        ITable Table
        {
            // The owning table; a column with this as its Table is the one printed under that
            // table's struct.
            get;
        }

        /// <summary>
        /// The label of this column, as it exists in the underlying database.
        /// </summary>
        /// <value>
        /// A string containing the label.
        /// </value>
        string ExternalName
        {
            get;
        }

        /// <summary>
        /// The column overlayed by this column.
        /// </summary>
        IColumn OverColumn
        {
            // May be null when the column overlays nothing.
            get;
        }

        /// <summary>
        /// Collection of <see cref="IColumn">IColumns</see> contained by this <see cref="IColumn"/>.
        /// </summary>
        IEnumerable<IColumn> ContainedColumns
        {
            // Empty for a column that contains no others.
            get;
        }
        
        /// <summary>
        /// Determines if this object is a BLOB or MEMO.
        /// </summary>
        Boolean IsBLOBorMEMO { get;}

        /// <summary>
        /// Determines if this object is Binary Data
        /// </summary>
        Boolean Binary { get;}

        /// <summary>
        /// Indicates that procedures shall not populate the WINDOW control of this field (FORM, UPDATE, INSERT etc.)
        /// </summary>
        Boolean DoNotAutoPopulate { get ;}

        /// <summary>
        /// The tab in procedure window which contains the control
        /// </summary>
        string FormTab { get; }

        /// <summary>
        /// Indicates whether the procedures should add extra vertical spacing between
        /// fields on the procedure window.
        /// </summary>
        Boolean AddVerticalSpace { get; }

        /// <summary>
        /// If this is not NoPopulationOrder, this will be the tab order of the
        /// item on the procedure window.
        /// This value should be 1 greater than the next control on the form and the same as any other column
        /// defined as part of the same view, LIST, or DROP box.
        /// </summary>
        PopulationOrderType PopulationOrder { get; }

        /// <summary>
        /// The help id of this window control.
        /// </summary>
        string HelpID { get; }

        /// <summary>
        /// The text displayed in the message area of the procedure window for this window control.
        /// </summary>
        String Message { get; }


        /// <summary>
        /// The tooltip string of this window control. By default window sets to null value.
        /// </summary>
        String ToolTip { get; }

        /// <summary>
        /// The value of the table for lookupfields.
        /// </summary>
        /// <value>
        /// The <see cref="ITable"/> that ties to this window control.
        /// </value>
        ITable LookupTable { get; }

        /// <summary>
        /// The caption of the component. If a caption does not exist the <see cref="IIdEntity.Name"/> 
        /// </summary>
        string ColumnHeading { get; }

        /// <summary>
        /// Determines if this object is autonumber.
        /// </summary>
        Boolean IsAutoNumber { get;}
        
        /// <summary>
        /// Determines if this object is a reference.
        /// </summary>
        Boolean Reference { get; }

        /// <summary>
        /// Determines whether this <see cref="IColumn"/> is representative of a timestamp in the table.
        /// </summary>
        /// <value>
        /// A Boolean value indicating whether this <see cref="IColumn"/> is representative of a timestamp.
        /// </value>
        bool IsTimeStamp { get; }
    }

}
