/*
 * Binds a template slot to its primary file and, when built from a design view provider, keeps
 * that view's primary table and key in step with it. Flags taken from the view's primary flag
 * decide whether a file and a key are required. The SetPrimary overloads accept a file, open a
 * table picker, or fall back to a to-do placeholder that is created on first use. Each switch
 * moves the removal and key-change subscriptions to the new file, raises FileSet, then pushes the
 * table to the view. When the primary file is removed, control returns to SetPrimary(null).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms.Design;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Gui;

namespace DorbeVo.DataDictionary.Schema
{
    public class FileBasedTemplate : DataDictionaryItem
    {
        /// <summary>
        /// Set from the view flag or the constructor argument; when true, SetPrimary forces an
        /// order key on files that have keys, and KeylessTables lists the tables that lack one.
        /// </summary>
        bool mustHaveKey;
        bool canHaveKey;
        bool mustHavePrimaryFile;

        string name;
        PrimaryFile toDoPrimary;
        PrimaryFile pf;

        /// <summary>
        /// Raised by SetPrimary after each primary change, before the view is updated.
        /// </summary>
        public EventHandler FileSet;
        /// <summary>
        /// Null for templates built with the first constructor, which makes WrapsNetView false and
        /// skips all view synchronisation.
        /// </summary>
        Design.IViewUpdaterProvider netView;
        
        #region Constructors.
        public FileBasedTemplate(DDDataDictionary dict, FileSchema schema, string name, PrimaryFile file, bool mustHaveKey)
        {
            this.name = name;
            this.mustHaveKey = mustHaveKey;
            this.canHaveKey = true;
            this.mustHavePrimaryFile = false;
            // SetPrimary runs before Schema is assigned, and the Schema setter then copies the
            // schema onto whichever primary file was chosen; with a null file the to-do
            // placeholder is used and gets the given dictionary on the next line.
            this.SetPrimary(file);
            if (file == null) this.Primary.Dict = dict;
            this.Schema= schema;
        }

        public FileBasedTemplate(Design.IViewUpdaterProvider view, FileSchema schema)
        {
            this.name = view.Description;
            // Example mapping: Required sets must-have-file, must-have-key and can-have-key;
            // RequiredNoKey sets must-have-file only; OptionalOptKey sets only can-have-key.
            this.mustHavePrimaryFile = (view.PrimaryFlag == Design.ViewPrimaryFlag.Required || view.PrimaryFlag == Design.ViewPrimaryFlag.RequiredNoKey
                || view.PrimaryFlag == Design.ViewPrimaryFlag.RequiredOptKey);
            this.mustHaveKey = (view.PrimaryFlag == Design.ViewPrimaryFlag.Required || view.PrimaryFlag == Design.ViewPrimaryFlag.Optional);
            this.canHaveKey = this.mustHaveKey || view.PrimaryFlag == Design.ViewPrimaryFlag.RequiredOptKey
                || view.PrimaryFlag == Design.ViewPrimaryFlag.OptionalOptKey;

            // For a to-do view that requires a primary file, the table dialog is shown again until
            // a table is chosen. That table is then written into the view, creating the view if
            // absent, before the primary file is built.
            if (view.IsToDo && this.mustHavePrimaryFile)
            {
                List<Design.ITable> keylessTables = KeylessTables(schema.DataDictionary);
                Design.ITable newPrim = null;
                do
                {
                    newPrim = Design.SelectTableDialog.Select(schema.DataDictionary, null, keylessTables, System.Linq.Enumerable.Cast<Design.ITable>(schema.DataDictionary.Tables), null);
                    if (newPrim != null)
                    {
                        if (view.View == null)
                        {
                            view.Update(new Design.View(newPrim));
                        }
                        else
                        {
                            ((Design.View)view.View).PrimaryTable = newPrim;
                        }
                    }
                } while (newPrim == null);
            }
            this.Schema = schema;
            // netView is assigned only at the end, so this call runs with WrapsNetView false: no
            // view update is pushed here and this first primary file is not subscribed to
            // KeyChanged.
            this.SetPrimary((view.IsToDo) ? null : new PrimaryFile(schema, view, this));
            // When a key is required, the view's table has at least one key and the view holds no
            // key yet, ForceOrder makes the first key the order.
            if (this.mustHaveKey && view.View.PrimaryTable != null && view.View.PrimaryKey == null
                && view.View.PrimaryTable.Keys.GetEnumerator().MoveNext())
            {
                this.pf.ForceOrder();
            }
            if (view.IsToDo) this.Primary.Dict=schema.DataDictionary;
            this.Schema = schema;
            netView = view;
        }
        #endregion
        #region DataDictionaryItem Overrides
        public override int CompareTo(DataDictionaryItem other)
        {
            throw new InvalidOperationException();
        }
        #endregion

        public bool MustHaveKey { get { return this.mustHaveKey; } }
        public bool CanHaveKey { get { return this.canHaveKey; } }
        internal bool MustHavePrimaryFile { get { return this.mustHavePrimaryFile; } }

        [LocalizedProperty("${res:DorbeVo.DataDictionary.FileSchematic.Template.Name}",
            Description = "${res:DorbeVo.DataDictionary.FileSchematic.Template.Name.Description}")]
        [ReadOnly(true)]
        public string Name { get { return name; } }
        /// <summary>
        /// Built on first access and cached, so every fall back to no primary reuses the same
        /// placeholder object.
        /// </summary>
        PrimaryFile ToDo { get { if(this.toDoPrimary == null) { this.toDoPrimary = PrimaryFile.NewToDo(this); } return this.toDoPrimary; } }

        public PrimaryFile Primary { get { return pf; } }

        public void SetPrimary(PrimaryFile value)
        {
            // Goes ahead when there is no current primary, when clearing, when the new file is
            // unset, or when the new file's Id differs from the current primary's Id; otherwise
            // nothing changes and no event is raised.
            if (this.pf == null || value == null || value.File == null || value.File.Id != this.pf.Id)
            {
                // Clearing a template that must have a file opens the table dialog instead. A
                // chosen table comes back in through the DDFile overload, while cancelling leaves
                // the current primary unchanged.
                if (value == null && this.mustHavePrimaryFile)
                {
                    List<Design.ITable> keylessTables = KeylessTables(this.Schema.DataDictionary);
                    Design.ITable newPrim = Design.SelectTableDialog.Select(this.Schema.DataDictionary, null, keylessTables, System.Linq.Enumerable.Cast<Design.ITable>(this.Schema.DataDictionary.Tables), null);
                    if (newPrim != null)
                    {
                        this.SetPrimary((DDFile)newPrim);
                    }
                    return;
                }

                // Detach from the outgoing primary first, so its later removal or key change no
                // longer reaches this template.
                if (this.pf != null)
                {
                    pf.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(PrimaryRemoved);
                    if (WrapsNetView)
                    {
                        pf.KeyChanged -= StoreKey;
                    }
                }
                // Without a file, the cached to-do placeholder takes the slot, so pf is not left
                // null on this path.
                if (value == null) { value = this.ToDo; }
                this.pf = value;
                if (this.pf != null)
                {
                    pf.Schema = this.Schema;
                    pf.ItemRemoved += new EventHandler<DataDictionaryEventArgs>(PrimaryRemoved);
                    if (WrapsNetView)
                    {
                        pf.KeyChanged += StoreKey;
                    }

                    // Placeholders are skipped; for real files with keys, ForceOrder keeps a valid
                    // order key or picks one.
                    if (this.mustHaveKey && !pf.IsToDo && pf.File.Keys.Count > 0)
                    {
                        pf.ForceOrder();
                    }

                }
                if (this.FileSet != null) this.FileSet(this, EventArgs.Empty);
                // The view's primary table is set first; a to-do primary then clears the view
                // through Update(null), while a real one publishes the current view again.
                if (WrapsNetView)
                {
                    if (netView.View == null)
                    {
                        netView.Update(new Design.View(pf.File));
                    }
                    else
                    {
                        Design.View v = (Design.View)netView.View;
                        v.PrimaryTable = pf.File;
                    }
                    if (pf.IsToDo) {
                        netView.Update(null);
                    } else {
                        netView.Update(netView.View);
                    }
                }
            }
        }

        public void SetPrimary(DDFile file)
        {
            PrimaryFile newPfile;
            // When wrapping a view, the file is written into it first, because the view-based
            // PrimaryFile constructor reads its table and key from view.View.
            if (WrapsNetView)
            {
                if (netView.View == null)
                {
                    netView.Update(new Design.View(file));
                }
                else
                {
                    Design.View v = (Design.View)netView.View;
                    v.PrimaryTable = file;
                }
                newPfile = new PrimaryFile(Schema, netView, this);
            }
            else
            {
                // Without a view, the file starts with no order key.
                newPfile = new PrimaryFile(Schema, file, null, this);
            }
            SetPrimary(newPfile);
        }

        void PrimaryRemoved(object sender, DataDictionaryEventArgs args)
        {
            // Falls back as for clearing: the table dialog when a file is required, otherwise the
            // to-do placeholder.
            this.SetPrimary((PrimaryFile)null);
        }

        /// <summary>
        /// Returns each table whose key collection is empty, or an empty list when the template
        /// does not require a key; the list is passed to the table dialog alongside all tables.
        /// </summary>
        List<Design.ITable> KeylessTables(Design.IDataDictionary dct)
        {
            List<Design.ITable> keylessTables = new List<Design.ITable>();
            if (this.mustHaveKey)
            {
                foreach (Design.ITable t in dct.Tables)
                {
                    IEnumerator<Design.IKey> keyEnum = t.Keys.GetEnumerator();
                    if (!keyEnum.MoveNext())
                    {
                        keylessTables.Add(t);
                    }
                }
            }
            return keylessTables;
        }

        /// <summary>
        /// Copies the primary file's new order key into the wrapped view and pushes the view back
        /// to its provider.
        /// </summary>
        void StoreKey(object sender, PrimaryFile.KeyChangedEventArgs args)
        {
            ((Design.View)netView.View).PrimaryKey = args.Key;
            netView.Update(netView.View);
        }

        bool WrapsNetView { get { return (this.netView != null); } }

        public override string TypeName
        {
            get { return "FileBasedTemplate"; }
        }

        #region DataDictionaryItem Overrides

        /// <summary>
        /// Copying and deleting throw, as do CompareTo above and Table below; insert and update do
        /// nothing.
        /// </summary>
        protected override void AssignFrom(DataDictionaryItem other)
        {
            throw new InvalidOperationException();
        }

        protected override void DoDelete()
        {
        	throw new InvalidOperationException("You cannot delete a template");
        }

        protected override void DoInsert()
        {
        }

        protected override void DoUpdate()
        {
        }

        protected internal override IndexedDataDictionaryTable Table
        {
            get { throw new InvalidOperationException(); }
        }

        public override DictionaryItemType ItemType
        {
            get { return DictionaryItemType.Unknown; }
        }
        #endregion

        /// <summary>
        /// The setter forwards the schema to the current primary file so both stay on the same
        /// schema.
        /// </summary>
        public override FileSchema Schema
        {
            get {
                return base.Schema;
            }
            set {
                base.Schema = value;
                if (pf!=null) pf.Schema=value;
            }
        }
    }

}
