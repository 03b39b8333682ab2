using System;
using System.Collections.Generic;
using DorbeVo.DataDictionary.Design;
using DorbeVo.DataDictionary;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// IDataDictionaryUser interface must be implemented by any object
    /// that uses DDBL.
    /// </summary>
    public interface IDataDictionaryUser
    {
        /// <summary>
        /// Raised when a user of the dictionary closes, so holders of that user can release what
        /// they keep for it.
        /// </summary>
        event EventHandler DataDictionaryUserClosed;
    }

    /// <summary>
    /// IFieldContainer defines the properties of an item that holds fields.
    /// </summary>
    public interface IFieldContainer
    {
        /// <summary>
        /// The prefix of all fields inside the File DLL Item.
        /// </summary>
        string FieldPrefix { get; }
        /// <summary>
        /// Whether the child can have a different prefix.
        /// </summary>
        bool ChildCanHavePrefix { get; }
        /// <summary>
        /// Whether this item, or any item inside this item, has a prefix.
        /// </summary>
        bool HasPrefix { get; }

        /// <summary>
        /// Returns whether the label is unique on the IFieldContainer (currentItem). This allows for two
        /// File DLLs in a File Collection to have the same label, but it does not allow the two tables within
        /// the File DLLs to have the same label.
        /// </summary>
        /// <param name="currentItem">The item that is creating the instance of the IFieldContainer.</param>
        /// <param name="label">The label to check.</param>
        /// <returns>True if the label is unique on the IFieldContainer.</returns>
        bool LabelUnique(DDLabeledItem currentItem, string label);

        /// <summary>
        /// Returns a list of fields that the (TDL) field can be over.
        /// </summary>
        /// <param name="field">The field we are checking.</param>
        /// <returns>A list of fields which the item can be over.</returns>
        DataDictionaryItemList<DDField> FieldsThatTheFieldCanBeOver(DDField field);

        /// <summary>
        /// Returns all of the fields. Fields which are part of a Group instead of a Table 
        /// or Field Collection should still be returned.
        /// </summary>
        /// <remarks>
        /// The fields inside of a DLL item cannot have unique labels, so we need to use 
        /// UniqueDataDictionaryItemList. (for Global embed type DLL items, the prefix is 
        /// different and that means the fields won't have the same label).
        /// </remarks>
        UniqueDataDictionaryItemList<DDField> Fields { get; }

		/// <summary>
        /// Returns all fields, including sub-tables and sub-groups.
        /// </summary>
        IEnumerable<DDField> AllFields { get; }

        /// <summary>
        /// Returns the number of fields in all subtables.
        /// </summary>
        int AllFieldsCount { get; }

        /// <summary>
        /// Find the field with the label.
        /// </summary>
        /// <param name="label">The label of the field.</param>
        /// <returns>The field with the label, or null if it doesn't exist.</returns>
        DDField DeepFindAllFields(IFieldContainer parent, string label);

        /// <summary>
        /// Find the field with the correct id (guid).
        /// </summary>
        DDField DeepFindAllFields(Guid id);
        /// <summary>
        /// Fields may share a label here, because Fields is a UniqueDataDictionaryItemList rather
        /// than a list keyed by label.
        /// </summary>
        void AddField(DDField fld);

        /// <summary>
        /// Returns the total record size of all fields in the table.
        /// </summary>
        ulong Size { get; }
    }
}
