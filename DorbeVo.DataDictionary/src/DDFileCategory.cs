/*
 * Models a data dictionary category that groups tables, globals and pools, and stores itself as a
 * Categories record with its memberships as TableCategories link rows. A category read from
 * storage takes its Description from the record and is marked as on disk. Each of its three member
 * lists is filled from the link rows with the matching usage code. Inserting a category writes its
 * record, and when it is the dictionary's only category every field container is linked to it.
 * Order is not stored but derived from the category's position in the parent's Categories list.
 */
using System;
using Clarion;

namespace DorbeVo.DataDictionary
{
    public class DDFileCategory : FileContainer
    {
        #region fields
    	private string _Description;
    	#endregion
        
        #region constructors
        public DDFileCategory(DataDictionaryItem parent) : base(parent)
    	{
    	}
    	
        internal DDFileCategory(DataDictionaryItem parent, Categories.Record record) : this(parent)
		{
			// Loading from a record runs between SuspendTouching and EnableTouching, so the
			// Description setter's touch copy and Touch call do not act as an ordinary edit.
			SuspendTouching();
			FromRecord(record);
            EnableTouching();
		}

        #endregion

        #region private functions

        /// <summary>
        /// The type argument is the same usage code that NewLinkRecord writes: 0 for tables, 1 for
        /// globals, 2 for pools.
        /// </summary>
        private void InitList(byte type, UniqueDataDictionaryItemList<DDBaseFile> list, UniqueDataDictionaryItemList<DDBaseFile> parentList, string listName)
        {
        	TableCategories.Record[] rows = null;

            // Fills rows with the link rows for this category's id that carry the given usage
            // code.
            DataDictionary.PhysicalFile.TableCategories.Fetch(ref rows, Convert.ToClaString(Id), type);
            using (new Tracer(this, "Loading " + listName + " for ", false))
            {
	            // Adds run between PushKeepTrack(false) and PopKeepTrack, so the list's tracking
	            // setting is restored once loading ends.
	            list.PushKeepTrack(false);
	            foreach (TableCategories.Record relationRecord in rows)
	            {
	                // Each link row's IdTable is resolved against the dictionary-wide list of the
	                // same kind.
	                DDBaseFile f = parentList[Convert.ToGuid(relationRecord.IdTable)];
	
	                list.Add(f);
	
	                // Hooks each member's ItemRemoved event to FileRemoved.
	                f.ItemRemoved += FileRemoved;
	            }
	            list.PopKeepTrack();	            	
            }
        }
        
        #endregion

        #region protected overrides

        internal override void InitPoolsList(UniqueDataDictionaryItemList<DDBaseFile> list)
        {
			InitList(2, list, DataDictionary.Pools, "pools");
        }

		internal override void InitGlobalsList(UniqueDataDictionaryItemList<DDBaseFile> list)
        {
			InitList(1, list, DataDictionary.Globals, "globals");
        }

        internal override void InitFilesList(UniqueDataDictionaryItemList<DDBaseFile> list)
        {
        	InitList(0, list, DataDictionary.Tables, "files");
        }

        internal override void FileRemovedFromList(DDBaseFile f)
        {
			// Deletes the single link row keyed by this category's id and the file's id.
			DataDictionary.PhysicalFile.TableCategories.Delete(Convert.ToClaString(IdCategory), Convert.ToClaString(f.Id));
        }
		#endregion
        
        #region Public properties

        public Guid IdCategory
        {
            get { return Id; }
        }

        public override int CompareTo(DataDictionaryItem other)
        {
        	// The cast requires other to be a DDFileCategory, and categories sort by their list
        	// position.
        	DDFileCategory item = (DDFileCategory)other;
        	return Order.CompareTo(item.Order);
        }
       
        public int Order
        {
            // Order is one-based, so the third category in the parent's list gives 3, and a
            // category missing from the list gives 0.
            get { return ((DDDataDictionary)Parent).Categories.IndexOf(this) + 1; }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if ( _Description != value )
                {
                	// The copy is taken before the assignment and passed to Touch, and equal
                	// values skip both.
                	DataDictionaryItem copy = GetTouchCopy();
                    _Description = value;
                    Touch(copy);
                }
            }
        }

        public override DictionaryItemType ItemType
        {
            get { return DictionaryItemType.Category; }
        }

        public override string TypeName
        {
            get { return "Category"; }
        }
        #endregion

        #region private functions
        protected override void AssignFrom(DataDictionaryItem itemCopied)
        {
        }


        private void FromRecord(Categories.Record record)
        {
            // Trailing padding is trimmed from the stored description.
            Description = record.Description.ToString().TrimEnd();

            OnDisk = true;
        }

        private Categories.Record ToRecord()
        {
            Categories.Record record = new Categories.Record();
			
            record.IdCategory = Convert.ToClaString(IdCategory);
			
			// The stored Order is the current list position at the moment the record is built.
			record.Order = Order;
            record.Name = Convert.ToClaString(Name);
            record.Description = Convert.ToClaString(Description);
			
            Audit.ToAuditGroup(record.Audit);
            return record;
        }
        
        private TableCategories.Record NewLinkRecord(DDBaseFile f)
        {
			TableCategories.Record record = new TableCategories.Record();
			record.IdCategory = Convert.ToClaString(IdCategory);
			record.IdTable = Convert.ToClaString(f.Id);
			// Pools are tested first, and anything that is neither a pool nor a global gets usage
			// 0.
			if (f is DDPool)
            {
				record.Usage = 2;
			} else if (f is DDGlobal) {
            	record.Usage = 1;
            } else {
				record.Usage = 0;
			}
			return record;        	
        }
        #endregion

        #region protected abstract functions
        protected override void DoDelete()
        {
            DataDictionary.PhysicalFile.Categories.Delete(Convert.ToClaString(IdCategory));
			
            if (DataDictionary.Categories.Count == 1)
            {
                foreach (DDPool pool in Pools)
                {
                    int index = DataDictionary.Pools.IndexOf(pool);
                }
            }
            OnRemoved();
        }
        
        protected override void DoInsert()
        {

        	Categories.Record record = ToRecord();
            // The category row is written at insertPosition.
            DataDictionary.PhysicalFile.Categories.Insert(record, insertPosition);

            // if there are no pre-existing categories, add all files to this category
            if (DataDictionary.Categories.Count == 1)
            {
            	// A count of 1 means this category is the only one, so each field container is
            	// added to it and gets its own link row.
            	foreach (DDBaseFile file in DataDictionary.AllFieldContainers)
            	{
				NewLinkRecord(file);
				Insert(file);
				DataDictionary.PhysicalFile.TableCategories.Insert(NewLinkRecord(file));
            	}
            }
            OnDisk = true;
        }

        protected override void DoUpdate()
        {
			// Categories not yet marked as on disk write nothing on update.
			if (OnDisk)
			{
				Categories.Record record = ToRecord();
				DataDictionary.PhysicalFile.Categories.Update(record);
			}
        }

        protected internal override IndexedDataDictionaryTable Table
        {
            get { return DataDictionary.PhysicalFile.Categories; }
        }

        #endregion
    }
}
