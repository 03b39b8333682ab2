using System;
using System.Collections.Generic;
using System.Text;

using Schema = DorbeVo.DataDictionary.Schema;
using FieldType = DorbeVo.DataDictionary.Design.FieldType;
using DataDictionaryItemClipboardFormat = DorbeVo.DataDictionary.Design.DictionaryItemClipboardFormat;
using IDataField = DorbeVo.DataDictionary.Design.IDataField;
using IDataFieldStored = DorbeVo.DataDictionary.Design.IDataFieldStored;
using IColumn = DorbeVo.DataDictionary.Design.IColumn;

using Clarion;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// Description of ContainerField.
	/// </summary>
	public class DDContainerField: DDField, IFieldContainer
	{
		private BaseDataDictionaryItemList<DDField>.InitListCallBackHandler InitFieldsCallBack;
        FieldContainer fields = null;

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.PrefixChanged"/>
        /// </summary>
        public event EventHandler PrefixChanged;

		/// <summary>
		/// Make a ContainerField.
		/// </summary>
		/// <param name="parent">The <see cref="DataDictionary"/> of the field.</param>
		/// <param name="record">The record read from the field file.</param>
        public DDContainerField(DataDictionaryItem parent, Fields.Record record)
            : base(parent, record)
		{
			// The handler is only stored here. The field list is built lazily by FC, which picks
			// up whatever callback is set at that time, so setting it later has no effect once FC
			// exists.
			InitContainedFieldsCallBack = new BaseDataDictionaryItemList<DDField>.InitListCallBackHandler(InitContainedFields);
		}

        /// <summary>
        /// Create a new DDContainer field from an existing one.
        /// </summary>
        /// <param name="original">The container field being cloned.</param>
        /// <remarks>This is used when making a copy for the clipboard, or when undo
        /// makes a copy to save.
        /// This makes only a shallow copy and contains only the minimum required
        /// to paste or restore.</remarks>
        public DDContainerField(DDField original)
            : base(original)
		{
            // Setting Prefix also sets DataTypePrefix and raises PrefixChanged, so the copy's
            // prefix and its data type prefix start out equal.
            Prefix = original.DataTypePrefix;
            if( IsNetVariable )
            {
                ((IDataFieldStored)NetVariable).IsContainer = true;
                // A copy tied to a .NET variable must watch its own field list so that later adds,
                // moves and removes are mirrored into the variable's contained fields.
                SetupWatchersForDotNet();
            }
        }

        /// <summary>
        /// Make a DDContainerField from an existing IDataField.
        /// </summary>
        /// <param name="parent">The parent of the new field.</param>
        /// <param name="variable">The IDataField to make into a DD field.</param>
        /// <remarks>This is called when making a DD field based on a .NET variable.</remarks>
        internal DDContainerField(DataDictionaryItem parent, IDataField variable)
            : base(parent, variable)
        {
            // The children are built from the variable's contained fields in their existing order.
            // The watchers are attached only afterwards, so these adds are not echoed back into
            // the same variable.
            foreach( IDataField cdf in variable.ContainedDataFields )
            {
                FC.Fields.Add(DDField.MakeField(this, cdf));
            }
            SetupWatchersForDotNet();
        }

		/// <summary>
		/// Set the function that should be called to initialize the list of fields.
		/// </summary>
		public BaseDataDictionaryItemList<DDField>.InitListCallBackHandler InitContainedFieldsCallBack
		{
            set { this.InitFieldsCallBack = value; }
		}

        /// <summary>
        /// Lazily creates the container on first use. The container is inside BaseFile, so prefix
        /// rules come from the file. Its size changes are forwarded through GroupSizeHasChanged.
        /// </summary>
        private FieldContainer FC
        {
            get
            {
                if (fields == null)
                {
                    fields = new FieldContainer(BaseFile, this, "");
                    fields.InitCallBack = InitFieldsCallBack;
                    fields.SizeHasChanged += GroupSizeHasChanged;
                }
                return fields;
            }
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.Prefix"/>
        /// </summary>
        public string Prefix
        {
            get { return FC.Prefix; }
            set
            {
                // FC.Prefix can throw InvalidPrefixException when the parent does not allow
                // prefixed children. In that case DataTypePrefix stays unchanged and no event is
                // raised.
                FC.Prefix = value;
                // The DataTypePrefix override calls back into Prefix. The recursion stops because
                // IsDifferentString is false once the values match.
                DataTypePrefix = value;
                if (PrefixChanged != null)
                {
                    PrefixChanged(this, null);
                }
            }
        }

        /// <summary>
        /// <inheritdoc cref="IColumn.DataTypePrefix"/>
        /// </summary>
        public override string DataTypePrefix
        {
            get
            {
                return base.DataTypePrefix;
            }
            set
            {
                // This guard breaks the mutual recursion with Prefix. Without it, setting either
                // property would loop forever.
                if( IsDifferentString(DataTypePrefix, value) )
                {
                    base.DataTypePrefix = value;
                    Prefix = value;
                }
            }
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.HasPrefix"/>
        /// </summary>
        public bool HasPrefix
        {
            // At global level, or when not attached to a dictionary, the container always counts
            // as prefixed. Its children then use "PRE:" naming instead of "Label." naming.
            get { return (BaseFile is DDGlobal || DataDictionary == null) ? true : FC.HasPrefix; }
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.FieldPrefix"/>
        /// </summary>
        public string FieldPrefix
        {
            get
            {
                // Example: with prefix "GRP" this yields "GRP:". With an empty prefix it yields an
                // empty string, so child names have no qualifier.
                if (BaseFile is DDGlobal || DataDictionary == null)
                {
                    string p = FC.Prefix;
                    if (string.IsNullOrEmpty(p))
                        return string.Empty;
                    return p + ":";
                }

                return FC.FieldPrefix;
            }
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.ChildCanHavePrefix"/>
        /// </summary>
        public bool ChildCanHavePrefix
        {
            get { return FC.ChildCanHavePrefix; }
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.LabelUnique"/>
        /// </summary>
        public bool LabelUnique(DDLabeledItem currentItem, string label)
        {
            return FC.LabelUnique(currentItem, label);
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.FieldsThatTheFieldCanBeOver"/>
        /// </summary>
        public DataDictionaryItemList<DDField> FieldsThatTheFieldCanBeOver(DDField field)
        {
            return FC.FieldsThatTheFieldCanBeOver(field);
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.Fields"/>
        /// </summary>
        public UniqueDataDictionaryItemList<DDField> Fields
        {
            get { return FC.Fields; }
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.AllFields"/>
        /// </summary>
        public IEnumerable<DDField> AllFields
        {
            get { return FC.AllFields; }
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.AllFieldsCount"/>
        /// </summary>
        public int AllFieldsCount
        {
            get { return FC.AllFieldsCount; }
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.DeepFindAllFields(IFieldContainer, string)"/>
        /// </summary>
        public DDField DeepFindAllFields(IFieldContainer parent, string label)
        {
            return FC.DeepFindAllFields(parent, label);
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.DeepFindAllFields(Guid)"/>
        /// </summary>
        public DDField DeepFindAllFields(Guid id)
        {
            return FC.DeepFindAllFields(id);
        }

        /// <summary>
        /// <inheritdoc cref="IFieldContainer.AddField"/>
        /// </summary>
        public void AddField(DDField fld)
        {
            // The field is keyed by its label. UniqueDataDictionaryItemList is expected to reject
            // a duplicate label.
            FC.Fields.Add(fld.Label, fld);
        }

        /// <summary>
        /// <inheritdoc cref="DDField.Size"/>
        /// </summary>
        public ulong Size
        {
            get { return FC.Size; }
        }

        /// <summary>
        /// The container reports the size of one element. The field's size covers all its
        /// dimensions, so both values are scaled. For example, with 3 dimensions, a change from 10
        /// to 12 is reported as 30 to 36.
        /// </summary>
        private void GroupSizeHasChanged(object sender, PropertyChangedEventArgs<ulong> e)
        {
            OnSizeChanged(e.Old * Dimensions, e.Current * Dimensions);
        }

		/// <summary>
		/// <inheritdoc cref="DDField.ItemSize"/>
		/// </summary>
		public override ulong ItemSize
		{
			get
            {
                // This is the size of a single element, without Dimensions. Reading it forces the
                // lazy child list to load.
                return FC.Size;
			}
		}

		/// <summary>
		/// Says whether a value is a valid container type.
		/// </summary>
        public static bool IsValidContainerType(int value)
		{
            // The int is cast to FieldType without a range check. Any value outside Group, Queue
            // or View gives false.
            return IsValidContainerType((FieldType)value);
        }

        /// <summary>
        /// Says whether a value is a valid container type.
        /// </summary>
        public static bool IsValidContainerType(FieldType value)
        {
            return value == FieldType.GROUP ||
                   value == FieldType.QUEUE ||
                   value == FieldType.VIEW;
        }

        #region Storage methods
        /// <summary>
        /// Initialize the container's children, reading them from disk.
        /// </summary>
        private void InitContainedFields()
		{
            // Reading the children from the data file is handled by FieldContainer, using this
            // field's Id as the parent key.
            FieldContainer.InitFields(this, Fields);
        }

		internal override void SetInFile()
		{
			base.SetInFile();
			
			foreach(DDField field in Fields)
			{
				field.SetInFile();
			}
		}

		internal override void DoRemoveSideEffects(ItemDeleteSideEffectsEventArgs deleteArgs)
		{
			base.DoRemoveSideEffects(deleteArgs);
			
			// The group warning is added only when this container is not itself the item being
			// deleted. Children are still visited either way, so their side effects are collected.
			if (!IsParent(deleteArgs.Item))
			{
				deleteArgs.Add(this, ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Field.Delete.Group"));
			}

			foreach(DDField field in Fields)
			{
				field.DoRemoveSideEffects(deleteArgs);
			}
		}
		#endregion

        /// <summary>
        /// <inheritdoc cref="DataDictionaryItem.Schema" path="/summary|/remarks"/>
        /// </summary>
        public override Schema.FileSchema Schema
        {
            get
            {
                return base.Schema;
            }
            set
            {
                base.Schema = value;
                foreach(DDField cf in FC.Fields)
                {
                    // Contained fields must share the owner's schema, so the value is pushed down
                    // to every direct child. Each child container then passes it on to its own
                    // children.
                    cf.Schema = value;
                }
            }
        }

		
		#region Find methods

		/// <summary>
		/// <inheritdoc cref="DataDictionaryItem.DeepFind(Guid, DictionaryItemType)"/>
		/// </summary>
        public override DataDictionaryItem DeepFind(Guid id, DictionaryItemType t)
        {
			// The id check comes first so that a match on the container itself does not search its
			// children.
			if (id == Id)
				return this;
			DataDictionaryItem item = base.DeepFind(id, t);
			if (item != null)
				return item;
			return FC.Fields.DeepFind(id, t);
		}

		/// <summary>
		/// <inheritdoc cref="DataDictionaryItem.DeepFind(string, DictionaryItemType)"/>
		/// </summary>
		public override DDLabeledItem DeepFind(string label, DictionaryItemType t)
		{
			DDLabeledItem item = base.DeepFind(label, t);
			if (item == null)
			{
				item = FC.DeepFind(label);
			}
			
			return item;
		}
		#endregion

		/// <summary>
		/// Called to have a visitor visit this item and, if desired, its members.
		/// </summary>
		/// <param name="visitor"></param>
		/// <param name="info"></param>
		internal override void Visit(DataDictionaryItem.Visitor visitor, object info)
		{
			base.Visit (visitor, info);

			foreach(var x in Fields)
			{
				x.Visit(visitor, info);
			}
		}

		#region txa Methods
		/// <summary>
		/// Create the struct for this item, used when writing a TXA.
		/// </summary>
		/// <param name="label">The label of the file, if the file is in a group or other container.</param>
		/// <param name="indent">The amount the struct should be indented, in spaces</param>
		/// <param name="format">The format the structure is being written in.</param>
		/// <returns>A StringBuilder </returns>
		protected override StringBuilder Struct(string label, int indent, DataDictionaryItemClipboardFormat format)
		{
			StringBuilder builder = base.Struct(label, indent, format);
			
			if (!String.IsNullOrEmpty(Prefix))
			{
				builder.Append(",PRE(");
				builder.Append(Prefix);
				builder.Append(")");
			}
			
			return builder;
		}

		/// <summary>
		/// Turn the fields contained in this container into a string, using the transfer TXA
		/// format.
		/// </summary>
		/// <returns>The transfer ASCII string representing the list of fields.</returns>
		protected override String ChildrenToTxa(int indent)
		{
            var builder = new StringBuilder();

			foreach(DDField field in Fields)
			{
				// Children are indented two spaces more than their container. The closing END
				// lines up with the container's own indent.
				builder.Append(field.ToDetailedString(indent+2, DataDictionaryItemClipboardFormat.TransferAscii, true));
			}

			builder.Append(' ', indent);
			builder.AppendLine("END");

			return builder.ToString();
		}
		#endregion

        /// <summary>
		/// Put the children of this item into the passed xml tree.
		/// </summary>
		/// <param name="writer">The XML tree the description should be put into.</param>
		protected override void ChildrenToXml(System.Xml.XmlWriter writer)
		{
			foreach(DDField child in Fields)
			{
				child.ToXML(writer);
			}
		}

		/// <summary>
		/// Create a detailed description of this item
		/// </summary>
		/// <param name="indent">The indentation.</param>
		/// <param name="format">The format the structure is being written in.</param>
		/// <param name="withId">Whether to include the id in the description.</param>
		/// <returns>This item formatted based on the fomat.</returns>
		public override string ToDetailedString(int indent, DataDictionaryItemClipboardFormat format, bool withId)
		{
            switch(format)
			{
				case DataDictionaryItemClipboardFormat.Field:
				case DataDictionaryItemClipboardFormat.Text:
				case DataDictionaryItemClipboardFormat.Win32FileStructure:
				case DataDictionaryItemClipboardFormat.Txa:
				case DataDictionaryItemClipboardFormat.TransferAscii:
				case DataDictionaryItemClipboardFormat.FullControl:
					// The indent grows when the label would overrun it. For example, a label of
					// length 8 with indent 6 gives indent 10, which keeps child columns past the
					// label.
					if (Label.Length >= indent)
						indent = Label.Length + 2;
                    StringBuilder builder = new StringBuilder(base.ToDetailedString(indent, format, withId));
					
                    // A field marked IsTimeStamp causes the next field in the list to be left out
                    // of the output. Only the one directly following field is skipped.
                    bool skipNextTStamp = false;
					foreach(DDField field in Fields)
					{
						if (skipNextTStamp)
							skipNextTStamp = false;
						else
						{
							builder.Append(field.ToDetailedString(indent+2, format, withId));
							skipNextTStamp = field.IsTimeStamp;
						}
					}
					builder.Append(' ', indent);
					builder.AppendLine("END");
					return builder.ToString();
				default:
					return base.ToDetailedString(indent, format, withId);
			}
		}

        /// <summary>
        /// The prefix is compared case-insensitively against sibling containers, including this one
        /// if it is already in the parent. On a clash it tries the original with 2, 3 and so on
        /// appended, for example "GRP", then "GRP2", then "GRP3". The scan restarts after each
        /// rename.
        /// </summary>
        private string EnsurePrefixIsUnique()
        {
            var original = Prefix;
            var result = Prefix;
            int count = 2;
            var parent = Parent as IFieldContainer;

            if (parent != null)
            {
                bool startAgain = true;
                while (startAgain)
                {
                    startAgain = false;
                    foreach (var field in parent.Fields)
                    {
                        var containerField = field as DDContainerField;

                        if (containerField != null)
                        {
                            if (result.Equals(containerField.Prefix, StringComparison.OrdinalIgnoreCase))
                            {
                                result = original + count.ToString();
                                ++count;
                                startAgain = true;
                                break;
                            }
                        }

                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// <inheritdoc cref="DataDictionaryItem.Copy" path="/summary|/remarks|/param"/>
        /// </summary>
        /// <exception cref="DuplicateLabelException">The original parent of the file has a file with
        /// the same name.</exception>
        public override DataDictionaryItem Copy(DataDictionaryItem parent, bool quiet)
        {
            var item = (DDContainerField)base.Copy(parent, quiet);
            // Touching is suspended so that the prefix change and the child copies are not
            // recorded as separate edits on the new item.
            item.SuspendTouching();
            
            string prefix = item.Prefix;
            if (!string.IsNullOrEmpty(prefix))
            {
                prefix = item.EnsurePrefixIsUnique();
            }

            // A new container replaces any one created by base.Copy, so the copy never shares a
            // child list with the source. Init copies the children deeply into the new owner.
            item.fields = new FieldContainer(item.BaseFile, item, "");
            item.fields.Init(fields, quiet);
            item.fields.SizeHasChanged += item.GroupSizeHasChanged;
            if (!string.IsNullOrEmpty(prefix))
            {
                item.Prefix = prefix;
            }

            item.EnableTouching();
            
            return item;
        }

        #region DataDictionaryItem methods
        /// <summary>
		/// <inheritdoc cref="DDField.DoInsert"/>
		/// </summary>
		protected override void DoInsert()
		{
			BaseFile.InsertField(this);
            // The container record must be inserted before its children are written, because their
            // records refer to it as their parent.
            Fields.ToDisk();
		}

		/// <summary>
		/// <inheritdoc cref="IFieldContainer.GetColumnCount"/>
		/// </summary>
		protected override int GetColumnCount()
		{
			// Only direct children are counted. Nested fields are not included.
			return Fields.Count;
		}

		/// <summary>
		/// <inheritdoc cref="DDField.GetContainedColumns"/>
		/// </summary>
		protected override IEnumerable<IColumn> GetContainedColumns()
		{
			foreach(var f in FC.Fields)
				yield return f;
		}

        /// <summary>
        /// <inheritdoc cref="DDField.GetContainedDataFields"/>
        /// </summary>
        protected override IEnumerable<IDataField> GetContainedDataFields()
        {
            foreach (var c in FC.NetFields)
                yield return (IDataField)c;
        }
		#endregion

        #region .NET variable

        private void SetupWatchersForDotNet()
        {
            FC.Fields.ItemAdded += VariableAdded;
            FC.Fields.ItemMoved += VariableMoved;
            FC.Fields.ItemRemoved += VariableRemoved;
        }

        /// <summary>
        /// Each handler reaches the .NET variable through IDataFieldStored. When NetVariable is not
        /// a stored field, the change is ignored.
        /// </summary>
        private void VariableRemoved(object sender, DataDictionaryIndexedEventArgs e)
        {
            var container = NetVariable as IDataFieldStored;
            
            if( container != null )
                container.ContainedDataFields.Remove(e.Id);
        }

        private void VariableMoved(object sender, DataDictionaryItemMovedEventArgs e)
        {
            var container = NetVariable as IDataFieldStored;
            
            if( container != null )
                container.ContainedDataFields.Move(e.Index, e.NewIndex);
        }

        private void VariableAdded(object sender, DataDictionaryEventArgs e)
        {
            var container = NetVariable as IDataFieldStored;
            
            if( container != null )
            {
                var child = (DDField)e.Item;

                // Order is 1-based while the contained list is 0-based, hence the minus one. The
                // variable returned by Insert becomes the child's link.
                child.NetVariable = container.ContainedDataFields.Insert(child.Order - 1, child);
            }
        }

        internal override IDataField NetVariable
        {
            get
            {
                return base.NetVariable;
            }
            set
            {
                // Each time a stored variable is set, another set of watchers is added to the
                // field list. Handlers from an earlier set are not removed here.
                base.NetVariable = value;

                var container = NetVariable as IDataFieldStored;

                if( container != null )
                {
                    container.IsContainer = true;
                    SetupWatchersForDotNet();
                }
            }
        }
        #endregion

        protected override void DoDispose()
        {
            if (fields != null)
                fields.Dispose();
            base.DoDispose ();
        }
    }
}
