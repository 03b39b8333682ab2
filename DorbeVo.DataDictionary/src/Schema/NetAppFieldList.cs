/*
 * Exposes a design data field list as a FieldList and writes edits back into it. The global
 * variant places the dictionary's global columns ahead of the variables and counts them, so each
 * index handed to the wrapped list is shifted down by that count.
 */
using System;

using Design=DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary.Schema
{
	public class NetAppFieldList : FieldList
	{
		Design.IDataFieldList list;
		/// <summary>
		/// Number of leading dictionary global columns, which are absent from the wrapped list;
		/// zero for local lists.
		/// </summary>
		int dictionaryFields;
		
		private NetAppFieldList(Design.IDataFieldList baseList, Design.IDataDictionary dct, FileSchema schema, string name, bool local)
		:base(null, schema, name, local)
		{
			this.list=baseList;
            if (!local && dct != null && dct.HasGlobalData)
            {
            	foreach (Design.IColumn column in dct.GlobalData) 
				{
					AddField(column as DDField);
					dictionaryFields++;
				}
            }
			foreach (Design.IDataField field in baseList.List) {
                AddField(DDField.MakeField(this, field));
            }
            // Attached after the initial fields are added, so loading does not write them back.
            Fields.ItemAdded += new EventHandler<DataDictionaryEventArgs>(VariableAdded);
            Fields.ItemRemoved += new EventHandler<DataDictionaryIndexedEventArgs>(VariableRemoved);
            Fields.ItemMoving += new EventHandler<DataDictionaryItemMovingEventArgs>(VariableMoving);
            FieldChanged += new EventHandler<DataDictionaryItemChangedEventArgs>(VariableChanged);
		}

        public NetAppFieldList(Design.IDataFieldList baseList, Design.IDataDictionary dct)
            : this(baseList, dct, null, "Globals", false)
		{
			
		}
        public NetAppFieldList(Design.IDataFieldList baseList, FileSchema schema, string name)
            : this(baseList, null, schema, name, true)
		{
			
		}

        void VariableMoving(object sender, DataDictionaryItemMovingEventArgs e)
        {
            // Example: with 3 dictionary fields, moving index 5 to index 1 calls Move(2, 0);
            // targets inside the dictionary block clamp to 0.
            int variableIndex = e.Index - this.dictionaryFields;
			int newIndex = (e.NewIndex<dictionaryFields?0:e.NewIndex-dictionaryFields);
            this.list.Move(variableIndex, newIndex);
        }

        void VariableRemoved(object sender, DataDictionaryIndexedEventArgs e)
        {
            this.list.Remove(e.Id);
        }

        void VariableAdded(object sender, DataDictionaryEventArgs e)
        {
            DDField field = (DDField)e.Item;
            // Order is 1-based: Order 6 with 3 dictionary fields inserts at 2, and any Order up to
            // 3 inserts at 0.
            int index = ((field.Order - 1)<dictionaryFields?0:field.Order - 1-dictionaryFields);
            field.NetVariable = this.list.Insert(index, field);
        }

        void VariableChanged(object sender, DataDictionaryItemChangedEventArgs e)
        {
            ((DDField)e.Item).UpdateNetVariable();
        }
	}
}
