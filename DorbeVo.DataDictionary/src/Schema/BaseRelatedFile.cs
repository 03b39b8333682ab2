/*
 * Represents a table in a view's relationship tree by wrapping an ITable and holding the
 * RelatedFile links that hang off it. Construction swaps an alias for its data-pad copy, so File
 * works on the copy while RealFile still returns the alias. The view-aware constructor then builds
 * one RelatedFile per join of the view project and registers each through AddRelated. AddRelated
 * appends to the list, hooks removal, raises RelationshipAdded and refreshes the view. Setting
 * Schema pushes the value down to the relationships held at that moment, and RelatedFiles walks
 * the links recursively to collect the files that can be reached.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DorbeVo.DataDictionary.Design;
using ICSharpCode.Core;
using System.Linq;
using System.Windows.Forms;

namespace DorbeVo.DataDictionary.Schema
{
    /// <summary>
    /// This is duplicates the DDRelation class, even the calling interface is 
    /// same as DDRelation, except the public interface is taken account of 
    /// the relationship to the primary.
    /// </summary>
    [DebugEditor]
    public partial class BaseRelatedFile : DDLabeledItem
    {
#pragma warning disable 649
        /// <summary>
        /// Holds the table this item stands for; when an alias was supplied, this is the copy made
        /// by CopyForDataPad and not the alias itself.
        /// </summary>
        protected DorbeVo.DataDictionary.Design.ITable file;
#pragma warning restore
        /// <summary>
        /// Set only when the constructor receives an alias; RealFile returns it ahead of the copy
        /// held in file.
        /// </summary>
        private DDFile alias;
        /// <summary>
        /// Relationships attached to this file; within this class, entries are appended only by
        /// AddRelated and exposed read-only through Relationships.
        /// </summary>
        List<RelatedFile> _Relationships = new List<RelatedFile>();

        public static readonly String ToDoLabel = ResourceService.GetString("DorbeVo.DataDictionary.PrimaryFile.ToDo");

        /// <summary>
        /// Raised by AddRelated after each append; because it is a public delegate field rather
        /// than an event, callers can also overwrite or invoke it directly.
        /// </summary>
        public EventHandler<AddRelationshipEventArgs> RelationshipAdded;

        private IViewUpdaterProvider view;
        private IViewProject viewFile;

        public BaseRelatedFile(FileSchema schema, ITable f, DataDictionaryItem parent)
            : base(parent)
        {
            if (schema == null && !f.Name.Equals(ToDoLabel))
            {
                throw new ArgumentNullException("FileSchema");
            }
#pragma warning disable 618
            // The alias is replaced by its data-pad copy so that File and Label work on a DDFile
            // copy, while RealFile still returns the alias.
            if (f is DDAlias)
            {
                alias = (DDAlias)f;
                DDFile copy = ((DDAlias)f).CopyForDataPad();
                file = copy;
            }
            else
            {
                file = f;
            }
#pragma warning restore
            // Assigned through the overridden setter; the relationship list is still empty here,
            // so only the base schema is affected.
            Schema = schema;
        }

        public BaseRelatedFile(FileSchema schema, IViewUpdaterProvider view, IViewProject viewFile, ITable f,  
            DataDictionaryItem parent)
            : this(schema, f, parent)
        {
            this.view = view;
            this.viewFile = viewFile;
            // Each join in the view project becomes one RelatedFile; only ViewJoinByTable joins
            // supply a linking expression, and every other kind of join passes null.
            foreach (IViewJoin join in viewFile.Joins)
            {
                ViewJoinByTable byTable = join as ViewJoinByTable;
                string linkSql = byTable != null ? byTable.LinkingExpression : null;
                // RelationshipAdded has no subscribers yet at this point, but view is already set,
                // so the view is updated once per join during construction.
                AddRelated(new RelatedFile(this, this.view, join, join.SecondaryTable, join.Inner, linkSql));
            }
        }

        public override string Label
        {
            get
            {
                // Falls back to an empty string when no table is held.
                return file != null ? file.Name : String.Empty;
            }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<RelatedFile> Relationships
        {
            get
            {
                // Wraps the live list each time it is called, so callers see later additions but
                // cannot add through the wrapper.
                return new System.Collections.ObjectModel.ReadOnlyCollection<RelatedFile>(_Relationships);
            }
        }

        public RelatedFile AddRelated(DDFile childFile)
        {
            return AddRelated(childFile, false, null);
        }

        /// <summary>
        /// Only used for incomplete joins
        /// </summary>
        /// <param name="mappings">copy of the mappings that have columns set.</param>
        /// <returns>the columns of the mappings that are set.</returns>
        private IEnumerable<IColumn> GetColumns(MappingsList mappings)
        {
            // As an iterator, this filter runs only when the result is enumerated, and it skips
            // mappings whose Field is unset.
            foreach (DDRelationMapping m in mappings)
            {
                if (m.Field != null)
                {
                    yield return m.Field;
                }
            }
        }

        /// <summary>
        /// With an explicit expression, the join is by table; otherwise the first relation in
        /// File.Relations that touches childFile on either side supplies the key and its set
        /// columns. For example, if Relations holds A (unrelated) followed by B whose ChildFile is
        /// childFile, the join uses B.ChildKey and B.ChildMappings. The result is null when no
        /// expression is given and no relation matches.
        /// </summary>
        protected  ViewJoin MakeJoin(DDFile childFile, string joinExpression)
        {
            ViewJoin join = null;
            if (joinExpression != null)
            {
                join = new ViewJoinByTable(childFile, joinExpression);
            }
            else
            {
                //search for a key that is linked, and use that
                foreach (DDRelation rel in File.Relations)
                {
                    if (rel.ParentFile == childFile)
                    {
                        join = new ViewJoinByKey(rel.ParentKey, GetColumns(rel.ParentMappings));
                        break;
                    }
                    else if (rel.ChildFile == childFile)
                    {
                        join = new ViewJoinByKey(rel.ChildKey, GetColumns(rel.ChildMappings));
                        break;
                    }
                }
            }
            return join;
        }

        /// <summary>
        /// Carries the relationship that was just appended to the handlers of RelationshipAdded.
        /// </summary>
        public class AddRelationshipEventArgs : EventArgs
        {
            RelatedFile newRel;

            internal AddRelationshipEventArgs(RelatedFile rel)
            {
                newRel = rel;
            }
            public RelatedFile Relationship
            {
                get
                {
                    return newRel;
                }
            }
        }

        /// <summary>
        /// For an IncOnly, or IncIOnly structure the relation is to the primary.
        /// </summary>
        /// <param name="r"></param>
        public  void AddRelated(RelatedFile r)
        {
            // No duplicate check is made, so adding the same RelatedFile twice lists it twice and
            // subscribes its removal handler twice.
            _Relationships.Add(r);
            r.ItemRemoved += RelatedItemRemoved;
            if (RelationshipAdded != null)
            {
                RelationshipAdded(this, new AddRelationshipEventArgs(r));
            }
            if (view != null)
            {
                // Runs only when a view was supplied; items built with the three-argument
                // constructor have none and skip the refresh.
                view.Update(view.View);
            }
        }

        /// <summary>
        /// Overridden in RelatedFile to allow related fields to know who the primary is (which is only knowable at run time).
        /// </summary>
        public virtual BaseRelatedFile Primary
        {
            get
            {
                // Asks each ancestor in turn until an override answers; every Parent on the way
                // must be a BaseRelatedFile, or the cast throws.
                return ((BaseRelatedFile)Parent).Primary;
            }
        }

        public override DDFile File
        {
            get
            {
                // Null when the held table is not a DDFile, which includes the case where no table
                // is held.
                return file as DDFile;
            }
        }

        public DDFile RealFile
        {
            get
            {
                // Returns the alias when one was supplied, otherwise the held table as a DDFile.
                return alias ?? file as DDFile;
            }
        }

        /// <summary>
        /// All files other than which may be included
        /// </summary>
        public UniqueDataDictionaryItemList<DDFile> RelatedFiles
        {
            get
            {
                UniqueDataDictionaryItemList<DDFile> files =
                    new UniqueDataDictionaryItemList<DDFile>(this.File.Parent);
                files.IsOwner = false;
                foreach (RelatedFile r in _Relationships)
                {
                    BaseRelatedFile from = null;
                    // Takes the far end of each relationship, whichever side this file sits on.
                    if (r.ParentFile == this)
                    {
                        from = r.ChildFile;
                    }
                    else
                    {
                        from = r.ParentFile;
                    }
                    // Recurses into the far file's own relationships, so files that are only
                    // indirectly related are included as well.
                    UniqueDataDictionaryItemList<DDFile> related = from.RelatedFiles;
                    // Looks the far file up by label in this file's dictionary, first as a table
                    // and then as an alias, so the list holds the dictionary's entry rather than
                    // the far item's File.
                    DDFile localCpy = (DDFile)RealFile.DataDictionary.DeepFind(from.File.Label, DictionaryItemType.Table);
                    if (localCpy == null)
                    {
                        localCpy = (DDFile)RealFile.DataDictionary.DeepFind(from.File.Label, DictionaryItemType.Alias);
                    }
                    files.Add(localCpy);
                    files.AddRange(related);
                }
				return files;
            }
        }

        override public int CompareTo(DataDictionaryItem other)
        {
            throw new InvalidOperationException();
        }

        protected IViewUpdaterProvider NetAppView
        {
            get { return view; }
        }

        protected void SetViewProject(IViewProject newProject)
        {
            viewFile = newProject;
        }
        internal IViewProject ViewProject
        {
            get { return viewFile; }
        }

        public override string TypeName
        {
            get { return "RelatedFile"; }
        }

        #region Database Methods
        protected override void AssignFrom(DataDictionaryItem other)
        {
            throw new NotImplementedException();
        }

        protected override void DoDelete()
        {
            // Deletion only raises the removal notification; insert, update, assignment and Table
            // all throw.
            OnRemoved();
        }

        protected override void DoInsert()
        {
            throw new NotImplementedException();
        } 

        protected override void DoUpdate()
        {
            throw new NotImplementedException();
        }

        protected internal override IndexedDataDictionaryTable Table
        {
            get { throw new InvalidOperationException(); }
        }
        #endregion

        public override DictionaryItemType ItemType
        {
            get { return DictionaryItemType.Table; }
        }

        public override string Name
        {
            // Unlike Label, this throws when no table is held.
            get { return this.file.Name; }
        }

        public override string ToString()
        {
            return File.ToString();
        }

        public override FileSchema Schema
        {
            get
            {
                return base.Schema;
            }
            set
            {
                // Pushes the schema to every relationship present now; relationships added later
                // are not updated by this setter.
                base.Schema = value;
                foreach (RelatedFile r in _Relationships)
                {
                    r.Schema = value;
                }
            }
        }
    }
}
