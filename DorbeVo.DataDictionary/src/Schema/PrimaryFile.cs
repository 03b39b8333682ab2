/*
 * Represents a template's primary file together with its order key. Changing the key raises
 * KeyChanged and, when the file came from a view, writes the key into that view. A to-do variant
 * stands in for a slot that has no file yet.
 */
using System;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;

using Design=DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary.Schema
{
	public class PrimaryFile : BaseRelatedFile
	{
        /// <summary>
        /// Kept as the design key interface; OrderBy exposes it as DDKey and yields null for a key
        /// of another type.
        /// </summary>
        Design.IKey order;
		
        public class KeyChangedEventArgs : EventArgs
		{
            DDKey newKey;
            internal KeyChangedEventArgs(DDKey key)
			{
                newKey = key;
			}
			public DDKey Key { get { return newKey; } }
		}
        public EventHandler<KeyChangedEventArgs> KeyChanged;

        public PrimaryFile(FileSchema schema, DDFile file, DDKey order, FileBasedTemplate parent)
            : base(schema, file, parent)
		{
			this.order = order;
		}
        public PrimaryFile(FileSchema schema, Design.IViewUpdaterProvider view, FileBasedTemplate parent)
            : base(schema, view, view.View, view.View.PrimaryTable, parent)
		{
			this.order = view.View.PrimaryKey;
			
		}

        public DDKey OrderBy
        {
            get { return order as DDKey; }
            set
            {
                // Assigning the same instance does nothing, so no event or view update fires.
                if (!object.ReferenceEquals(value, this.order))
                {
                    this.order = value;
                    if (this.KeyChanged != null) this.KeyChanged(this, new KeyChangedEventArgs(value));
                    if (this.NetAppView != null)
                    {
                        ((Design.View)NetAppView.View).PrimaryKey = value;
                        NetAppView.Update(NetAppView.View);
                    }
                }
            }
        }

		/// <summary>
		/// With no key, or a key whose name File lacks, the first key of File is used, so File
		/// needs at least one key; FileBasedTemplate checks this first. Otherwise the order is
		/// rebound to File's own key of that name.
		/// </summary>
		public void ForceOrder()
		{
            if (this.OrderBy == null)
            {
                this.OrderBy = File.Keys[0];
                return;
            }
            DDKey k = (DDKey)File.DeepFind(OrderBy.Name, DictionaryItemType.Key);
            if (k == null)
            {
                this.OrderBy = File.Keys[0];
                return;
            }
            this.OrderBy = k;
		}

		/// <summary>
		/// Builds a parentless file with no field or key callbacks and the placeholder label; the
		/// dictionary comes from the template, else from its schema.
		/// </summary>
		public static PrimaryFile NewToDo(FileBasedTemplate parent)
		{
			DDFile file=new DDFile(null);
			file.InitFieldsCallBack=null;
			file.InitKeysCallBack=null;
			file.SetLabelUnchecked(ToDoLabel);
            PrimaryFile result = new PrimaryFile(parent.Schema, file, null, parent);
			result.Dict=parent.DataDictionary;
			if (result.Dict==null && parent != null && parent.Schema != null) result.Dict=parent.Schema.DataDictionary;
            result.toDo = true;
			return result;
		}


		public override string CodeName { get { return this.Label; } }
		
		public override string Name {
			get {
				// Example: a real file labelled Orders, with no key, under a template that
				// requires one shows "Orders - (", the resource text and ")".
				if (OrderBy==null && Label!=null && Parent!=null) {
					if (!IsToDo && ((FileBasedTemplate)Parent).MustHaveKey) {
						return this.Label+" - ("+ResourceService.GetString("DorbeVo.DataDictionary.PrimaryFile.MustHaveKey")+")";
					}
					return this.Label;
				}
				if (Label!=null && OrderBy!=null && OrderBy.Name !=null) return this.Label + " - " 
					+ OrderBy.GetName(this.RealFile);
				return ToDoLabel;
			}
		}
        private bool toDo;
        public bool IsToDo { get { return this.toDo; } }
        private DDDataDictionary dict;
        public DDDataDictionary Dict { get { return dict; } set { dict = value; } }
        public override BaseRelatedFile Primary { get { return this; } }
	}
}
