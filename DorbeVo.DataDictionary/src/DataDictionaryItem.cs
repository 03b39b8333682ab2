using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using ICSharpCode.Core;
using Clarion;
using DorbeVo.DataDictionary.Design;
using DorbeVo.DataDictionary.Schema;
using System.Windows.Forms;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace DorbeVo.DataDictionary
{
	[System.Diagnostics.DebuggerDisplay("{TypeName} {ToString()} : {internalId}")] 
	public abstract class DataDictionaryItem : IItemWithGuid, IComparable<DataDictionaryItem>, IComparable,IDisposable
        , IPropertyConditionEvaluator, ISearchResult, IPropertyValueReplacer, IStringTagProvider
	{
        #region Private members

        Dictionary<string, List<Control>> visibles;
        Dictionary<string, AccessibleStates> currentAccessibility;

        private bool itemHasChanged;
        private int noTouchings;
        private Guid internalId;
        private Guid itemGuid;
        private DataDictionaryItem parentItem;
        private Audit auditDetails;
        private bool hasBeenRemoved;
        private bool stored;

        /// <summary>
        /// Used by sqlDriver
        /// </summary>
        public int insertPosition;

        private FileSchema fileSchema;

        #endregion

        #region Abstract Members

        protected abstract void AssignFrom(DataDictionaryItem itemCopied);

        /// <summary>
        /// Copies the fields class t declares, but its events, from one item to the other.
        /// </summary>
        protected static void AssignDeclaredFields(Type t, DataDictionaryItem to, DataDictionaryItem from)
        {
            foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
                    f.SetValue(to, f.GetValue(from));
        }

        protected abstract void DoDelete();
        /// <summary>
        /// Perform actual insertion of this object into the dictionary. 
        /// This object should not be added to the parents list of child objects. This will happen by virtue of setting the Parent
        /// property later.
        /// Do anything needed to insert onto disk and readjust indexes that point to DDItems by their 
        /// index in the list.
        /// </summary>
        protected abstract void DoInsert();

        protected abstract void DoUpdate();

        protected internal abstract IndexedDataDictionaryTable Table {get;}

        public abstract DictionaryItemType ItemType { get; }

        public abstract string TypeName { get; }

        public abstract int CompareTo(DataDictionaryItem other);

        #endregion

        #region Parent and Access methods

        /// <summary>
        /// The schema is inherited from the parent at construction. Setting Parent later does not
        /// update it.
        /// </summary>
        private void SetParent(DataDictionaryItem parent)
        {
            parentItem = parent;
            if (parent != null)
            {
                Schema = parent.Schema;
            }
        }

#endregion
         /// <summary>
        /// Convenient place to do any initialization shared by all constructors
        /// </summary>
        protected virtual void Initialize()
        {
        }

		private bool allowAudit = true;

		protected DataDictionaryItem()
		{
		    itemHasChanged = false;
			noTouchings = 0;
			internalId = Guid.NewGuid();
			Initialize();
		}

		protected DataDictionaryItem(DataDictionaryItem parent) : this()
		{
			itemGuid = Guid.NewGuid();
			SetParent(parent);
			auditDetails = new Audit(this);
		}


		protected DataDictionaryItem(DataDictionaryItem parent, Guid id) : this()
		{
			itemGuid = id;
			SetParent(parent);
			// An item loaded with a known Guid gets an audit with no owner. The three-argument
			// constructor rebinds an unowned audit to this item by cloning it.
			auditDetails = new Audit( (DataDictionaryItem) null);
		}

		protected DataDictionaryItem(DataDictionaryItem parent, Guid id, 
			Audit auditDetails) : this()
		{
			itemGuid = id;
			SetParent(parent);
			// An audit that already belongs to some item is shared as is, not copied.
			if (auditDetails.Parent == null)
				this.auditDetails = auditDetails.Clone(this);
			else
				this.auditDetails = auditDetails;
		}

        protected void Init(Guid id, AuditGroup auditGroup)
        {
            itemGuid = id;
            auditDetails = new Audit(this, auditGroup);
        }

        protected DataDictionaryItem(DataDictionaryItem parent, Guid id, 
			AuditGroup auditGroup) : this()
		{
			SetParent(parent);
            Init(id, auditGroup);
		}
        
        #region Control/Invisibility methods
        private Dictionary<string, List<Control>> VisibileControls
        {
            get
            {
                if (visibles == null)
                {
                    visibles = new Dictionary<string, List<Control>>();
                }
                return visibles;
            }
        }

        private Dictionary<string, AccessibleStates> Accessibility
        {
            get
            {
                if (currentAccessibility == null)
                {
                    currentAccessibility = new Dictionary<string, AccessibleStates>();
                }
                return currentAccessibility;
            }
        }

        /// <summary>
        /// A property never seen before is recorded as Selectable, so the first lookup also creates
        /// the entry.
        /// </summary>
        private AccessibleStates GetAccessibility(string property)
        {
            var dict = Accessibility;
            AccessibleStates status;
            if (dict.TryGetValue(property, out status))
            {
                return status;
            }
            else
            {
                dict.Add(property, AccessibleStates.Selectable);
                return AccessibleStates.Selectable;
            }
        }

        private void SetAccessibility(string property, AccessibleStates newState)
        {
            var dict = Accessibility;
            if (dict.ContainsKey(property))
            {
                dict[property] = newState;
            }
            else
            {
                dict.Add(property, newState);
            }
        }
        private void SetControlState(Control c, AccessibleStates newState)
        {
            AccessibleStates status = newState;
            switch (status)
            {
                // ReadOnly keeps the control visible but disabled.
                case AccessibleStates.ReadOnly:
                    c.Enabled = false;
                    c.Visible = true;
                    break;
                case AccessibleStates.Selectable:
                    c.Enabled = true;
                    c.Visible = true;
                    break;
                // Invisible hides the control and leaves Enabled as it was.
                case AccessibleStates.Invisible:
                    c.Visible = false;
                    break;
            }
        }
        protected void ProcessPropertyVisibility(string property, AccessibleStates newState)
        {
            SetAccessibility(property, newState);
            List<Control> controls = null;
            if (VisibileControls.TryGetValue(property, out controls))
            {
                foreach (Control c in controls)
                {
                    SetControlState(c, newState);
                }
            }
        }

        private void ControlControl(Control c, string property)
        {
            List<Control> controls = null;
            if (!VisibileControls.TryGetValue(property, out controls))
            {
                controls = new List<Control>();
                VisibileControls.Add(property, controls);
            }
            if (!controls.Contains(c))
            {
                controls.Add(c);
            }
            // A newly registered control stays hidden and disabled until ProcessPropertyVisibility
            // gives it a state.
            c.Visible = false;
            c.Enabled = false;

        }

        private void ReleaseControl(Control c, string property)
        {
            List<Control> controls = null;
            if (VisibileControls.TryGetValue(property, out controls))
            {
                // Removing a control that was never registered does nothing.
                controls.Remove(c);
            }
        }

        #endregion

        #region Touch/NoTouch/IsChanged methods
        
        /// <summary>
		/// Attach handlers to get call back when some properties of this item has changed.
		/// You will need to maintain a reference to this delegate if you need to reverse
		/// this attachment. The call back will be called once for each property changed, no
		/// matter how many there were.
		/// </summary>
		public event EventHandler<DataDictionaryItemChangedEventArgs> ItemChanged;
		
		
		/// <summary>
		/// Returns true if this item has been changed since it was last saved.
		/// </summary>
		public bool Touched
		{
			get
			{
				return !IsNull && itemHasChanged;
			}
		}

		internal void Touch (DataDictionaryItem oldState)
		{   
		    // noTouchings is a nesting counter, so touches are ignored until every SuspendTouching
		    // has been matched. Items with an empty Guid are never marked changed.
		    if (noTouchings == 0 && !IsNull)
		    {
		        if (allowAudit)
		        {
		            auditDetails.Touch();
		        }
		        itemHasChanged = true;
		        DoItemChanged(oldState);
		    }
		}
		
		
		/// <summary>
		/// Raise the ItemChanged event if there are any receivers.  Items with circular
		/// (bidirectional) references may want to call this from a DataDictionaryItemChangedEventHandler
		/// when they are called to allow a round trip.  Derived classes may want to override
		/// to raise specific item changed events.
		/// </summary>
		/// <param name="oldState">The DataDictionaryItem representing the state of the object
		/// before the change.</param>
		protected void DoItemChanged(DataDictionaryItem oldState)
		{
			if (ItemChanged != null)
				ItemChanged(this, new DataDictionaryItemChangedEventArgs(this, oldState));
		}

        /// <summary>
        /// This is different from the Touched propery or the IsChanged method in
        /// that it marks a parent item as having been touched if a change is made 
        /// to the children. A parent to a item with children (list items) needs
        /// to be touched whenever one of its children is touched.
        /// </summary>
		internal void ChildListTouched()
        {
            // The parent chain is walked upward, touching each ancestor. The walk stops at the
            // first item whose touching is suspended.
            if (noTouchings == 0 && !IsNull)
            {
                Touch(this);
                if (parentItem != null)
                    parentItem.ChildListTouched();
            }
        }

        /// <summary>
        /// Used to propagate events to this objects parent  this is in 
        /// case this object was the one whose state was directly affected 
        /// by user interface. This event is subscribed by the parent to
        /// respond to this object changes. This mechanism is recursive.
        /// </summary>
        protected virtual void ChildChanged(object sender, DataDictionaryItemChangedEventArgs e)
        {
            // The notification reaches the root before this item touches itself, so ancestors are
            // processed first.
            if (Parent != null)
                    Parent.ChildChanged(sender, e);
            
            // Touch handling
            Touch(this);

            if (this.DataDictionary != null)
            {
                IndexedDataDictionaryTable table = Table;
                if (table != null)
                    try
                    {
                        // The timestamp is keyed by this item's Guid in Clarion string form. A
                        // lock conflict is ignored so the edit itself still succeeds.
                        table.SetTimeStamp(Convert.ToClaString(GetGuid()));
                    }
                    catch (InvalidOperationException)
                    {
                        // Dont grind to halt because of a lock violation
                    }
            }
        }

		/// <summary>
		/// The derivation should call this method at the end of the InsertItem 
		/// and UpdateItem methods to reset any change indicators.
		/// </summary>
		protected void DataSaved()
		{
			itemHasChanged = false;
		}


	    /// <summary>
	    /// Disable any changes to the AuditDetails corresponding to this object, like
	    /// when loading an item from the database.
	    /// </summary>
	    public void SuspendTouching()
	    {
	        noTouchings++;
	    }
	
	
	    /// <summary>
	    /// Enable future changes to the AuditDetails corresponding to this object.
	    /// </summary>
	    public void EnableTouching()
	    {
	        // Unbalanced calls fail here rather than letting the counter go negative, which would
	        // disable touching forever.
	        if (noTouchings == 0)
	            throw new InvalidOperationException("EnableTouching called with no matching SuspendTouching");
	        noTouchings--;
	    }

        
        
	    public bool IsAuditOn()
        {
            return allowAudit;
        }

	    /// <summary>
        /// Disable any changes to the Audit Details corresponding to this object
	    /// </summary>
        public void SuspendAudit()
        {
            allowAudit = false;
        }

	    /// <summary>
	    /// Enable future changes to the AuditDetails corresponding to this object.
	    /// </summary>
        public void EnableAudit()
        {
            allowAudit = true;
        }

        #endregion
        /// <summary>
        /// Allows access to the itemGuid property of this object.
        /// </summary>
        public Guid Id
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return itemGuid; }            
        }

		/// <summary>
		/// replace the Guid of this item with a new random one
		/// </summary>
		public void GenerateNewId()
		{
			itemGuid = Guid.NewGuid();
		}

		/// <summary>
		/// Returns true if the Guid is the null Guid
		/// </summary>
		/// <returns></returns>
		public bool IsNull 
		{
			get 
			{   
				// The empty Guid marks a null item. Such an item is never reported as touched and
				// never records touches.
				if (itemGuid == Guid.Empty)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Returns true if possibleParent is a parent of this object
		/// </summary>
		/// <param name="possibleParent"></param>
		/// <returns></returns>
		public bool IsParent(DataDictionaryItem possibleParent)
		{
			if (Parent == null)
				return false;
			// The parent chain is followed up to the root. An item is not its own parent.
			return (Parent == possibleParent) || Parent.IsParent(possibleParent);
		}
        #region Hierarchical Properties


        /// <summary>
        /// Get access to the directly containing DataDictionaryItem
        /// </summary>
        public virtual DataDictionaryItem Parent
        {
            get
            { return parentItem; }
            protected internal set
            {
                parentItem = value;
            }
        }
       
        
        public DDBaseFile BaseFile
        {
            get
            {
                DataDictionaryItem item = Parent;
                while (item != null && !(item is DDBaseFile))
                    item = item.Parent;
                return item as DDBaseFile;
            }
        }

        public virtual DDFile File
        {
            get
            {
                DataDictionaryItem item = Parent;
                while (item != null && !(item is DDFile))
                    item = item.Parent;
                return item as DDFile;
            }
        }

        public virtual DDDataDictionary DataDictionary
        {
            get
            {
                // The dictionary is the root of the parent chain, and only when that root is a
                // DDDataDictionary. A detached item that is not a dictionary gets null.
                if (parentItem == null)
                    return this as DDDataDictionary;
                return parentItem.DataDictionary;
            }
        }
        public virtual DDDataDictionary SchemaDataDictionary
        {
            get
            {
                DDDataDictionary dct = DataDictionary;
                // Items outside a dictionary tree fall back to the dictionary of their schema.
                if (dct == null && Schema != null)
                {
                    dct = Schema.DataDictionary;
                }
                return dct;
            }
        }

        /// <summary>
        /// Internal method to inform item of being added to some data dictionary
        /// structure.  Sets the dataDictionary property here and to all children,
        /// allowing items from multiple dictionaries to be held in the same structure.
        /// </summary>
        protected internal void AddedToContainer(DataDictionaryItem container)
        {
            Parent = container;
        }

        #endregion

        #region Object tracking methods

        /// <summary>
		/// Returns the date item was inserted as per local settings in
		/// a short date format.
		/// </summary>
		public string CreatedDate
		{
			get
			{ 
				// The format is fixed as yyyy/MM/dd with the invariant culture, whatever the
				// user's locale.
				return Audit.Created.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
			}
		}
		

		/// <summary>
		/// Returns the date item was last modified as per local settings in
		/// a short date format.
		/// </summary>
		public string ModifiedDate
		{
			get
			{ 
				return Audit.Modified.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
			}
		}

		public Audit Audit
		{
			get { return auditDetails; }
		}

		/// <summary>
		/// A string to be displayed by a dictionary browser about statistics
		/// for this item. Return string.empty if there are no statistics.
		/// </summary>
		public virtual string StatisticsInformation
		{
			get { return string.Empty; }
		}

        #endregion

        #region Remove Methods

		/// <summary>
		/// Attach handlers to get call back after we are removed from our
		/// container and any items contained by this item for commit house-keeping.
		/// </summary>
        public event EventHandler<ItemDeleteSideEffectsEventArgs> ItemRemovedSideEffectsEvent;

        internal virtual void DoRemoveSideEffects(ItemDeleteSideEffectsEventArgs deleteArgs)
        {
            if (ItemRemovedSideEffectsEvent != null)
                ItemRemovedSideEffectsEvent(this, deleteArgs);
        }        

        public Dictionary<DataDictionaryItem, List<string>> RemoveSideEffects(out bool canDelete)
        {
            // The event args receive null when this item is not a DDLabeledItem.
            ItemDeleteSideEffectsEventArgs deleteArgs = new ItemDeleteSideEffectsEventArgs(this as DDLabeledItem);
            DoRemoveSideEffects(deleteArgs);
            canDelete = deleteArgs.CanDelete;
            return deleteArgs.MessageList;            
        }
		/// <summary>
		/// Attach handlers to get call back before we are removed from our
		/// container.
		/// </summary>
		public event EventHandler<DataDictionaryCancelEventArgs> ItemRemoving;
		
		
		/// <summary>
		/// Attach handlers to get call back after we are removed from our
		/// container.
		/// </summary>
		public event EventHandler<DataDictionaryEventArgs> ItemRemoved;
		
	    
		/// <summary> Raise the ItemRemoving event if there are any receivers.
		/// Derived classes may need to override to raise specific item removing events.
		/// </summary>
		internal bool CanBeRemoved()
		{
			// Once the item has been removed, the ItemRemoving handlers are not asked again and
			// removal is always allowed.
			if (hasBeenRemoved)
				return true;
		    if (ItemRemoving != null)
		    {
		        var eventArgs = new DataDictionaryCancelEventArgs(this);
		        ItemRemoving(this, eventArgs);
		        if (eventArgs.Cancel)
		            return false;
		    }
		    return true;
		}

		/// <summary>
		/// Raise the ItemRemoved event if there are any receivers.
		/// Derived classes may need to override to raise specific item removed events.
		/// </summary>
		internal void OnRemoved()
		{
		    // Clearing OnDisk means a later save would be treated as a new write.
		    OnDisk = false;
			hasBeenRemoved = true;
		    if (ItemRemoved != null)
		        ItemRemoved(this, new DataDictionaryEventArgs(this));
		}

        #endregion

        #region Move Methods
        /// <summary>
        /// Attach handlers to get call back after we are moved in our
        /// container.
        /// </summary>
        public event EventHandler<DataDictionaryItemMovedEventArgs> ItemMoved;

        /// <summary> Raise the ItemMoved event if there are any receivers.
        /// Derived classes may need to override to raise specific item moved events.
        /// </summary>
        internal void OnMoved(int oldIndex, int newIndex)
        {
            if (ItemMoved != null)
                ItemMoved(this, new DataDictionaryItemMovedEventArgs(this, oldIndex, newIndex));
        }

        /// <summary>
        /// Subscribers are told of the move first, then the containing base file persists the new
        /// order, if there is one.
        /// </summary>
        internal void FinishMove(int oldIndex, int newIndex)
        {
            OnMoved(oldIndex, newIndex);
            if (BaseFile != null)
                BaseFile.SaveMoveTo(this, oldIndex, newIndex);
        }
        #endregion

        private void ClearLists(Type t)
        {
            Type fType;
            foreach (FieldInfo f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                fType = f.FieldType;
                if (fType.Name.Contains("DataDictionaryItemList"))
                {
                    f.SetValue(this, null);
                }
            }
            if (t != typeof(DataDictionaryItem))
            {
                ClearLists(t.BaseType);
            }
        }

        private DataDictionaryItem GetClone()
        {
            // MemberwiseClone copies every field, so the clone shares reference fields such as the
            // audit object and the parent. Only internalId is renewed here, and the item Guid
            // stays the same.
            var copied = MemberwiseClone() as DataDictionaryItem;// clone the base fields of this object
            copied.internalId = Guid.NewGuid();

            //clear all event handlers:
            copied.ItemRemoving = null;
            copied.ItemRemoved = null;
            copied.ItemChanged = null;
            copied.ItemMoved = null;
            copied.ItemRemovedSideEffectsEvent = null;

            //clear all list fields:
            copied.ClearLists(copied.GetType());

            return copied;
        }

		/// <summary>
		/// Returns null while touching is suspended. Touch then receives a null old state, but it
		/// would not run in that state anyway.
		/// </summary>
		internal DataDictionaryItem GetTouchCopy()
		{
			if (noTouchings == 0)
				return GetClone();
			return null;
		}

	    /// <summary>
	    /// Make a copy of an object without copying its Guid, child objects, event handlers
	    /// or changed state.  The copies must be inserted in a container and given
	    /// their own Guid before they are saved to disk.  If the item contains lists,
	    /// the copy will be set to reference the same lists - and only those lists.
	    /// </summary>
	    public virtual DataDictionaryItem Clone()
		{
			return GetClone();
		}

        /// <summary>
        /// Make a copy of an object without copying its Guid or event handlers.
        /// Call an update method with this new item to set the values of the original item after clone is called.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="quiet"></param>
        /// <returns></returns>
		public virtual DataDictionaryItem Copy(DataDictionaryItem parent, bool quiet)
		{
		    // Copy builds on GetClone. It then gives the item its own Guid, its own audit record
		    // bound to the copy, and the new parent. It also clears OnDisk so the copy is
		    // inserted, not updated.
		    var copied = GetClone(); // clone the base fields of this object
		    copied.GenerateNewId(); // new Guid
            copied.Parent = parent;  // put clone in the given container
		    copied.auditDetails = Audit.Clone(copied); // make  a copy of the auditdetail
		    copied.OnDisk = false;
		    return copied;
		}

        private void ClearEventHandlers(Type t)
        {
            Type fType;
            foreach (FieldInfo f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                fType = f.FieldType;
                if (fType.Name.StartsWith("EventHandler"))
                {
                    f.SetValue(this, null);
                }
            }
            if (t != typeof(DataDictionaryItem))
            {
                ClearEventHandlers(t.BaseType);
            }
        }

        public void ClearEventHandlers()
        {
            ClearEventHandlers(GetType());
        }

        /// <summary>
        /// This method is used to copy the property values of an object that is the same type this this item or
        /// a base type of this object.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="itemCopied"></param>
        protected virtual void SetFields(Type t, DataDictionaryItem itemCopied)
        {
            // Only value-type and string private fields are copied, walking up the base types to
            // this class. These include itemGuid, internalId, the change flag and the touch
            // counter, so the target takes those from itemCopied. Reference fields are left to
            // CopyReferences.
            bool isValue;
            Type fType;
            foreach (FieldInfo f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                isValue = f.FieldType.IsValueType;
                fType = f.FieldType;
                if (isValue || fType == typeof(string))
                {
                    f.SetValue(this, f.GetValue(itemCopied));
                }
            }
            if (t != typeof(DataDictionaryItem))
            {
                SetFields(t.BaseType, itemCopied);
            }
        }

        /// <summary>
        /// This method is called after the SetFields method is used when the UpdatedForm is called.
        /// </summary>
        protected virtual void CopyReferences(DataDictionaryItem itemCopied)
        {
            //does nothing by default
        }

        /// <summary>
        /// This method is used to update the properties in an existing item to have the same "properties" or values as 
        /// an object that represents those properties.
        /// </summary>
        /// <param name="itemCopied"></param>
        /// <returns></returns>
		public virtual DataDictionaryItem UpdateFrom(DataDictionaryItem itemCopied)
		{
			// We want the copy to capture the state of the object before it is changed
		    DataDictionaryItem updatedCopy = GetTouchCopy();
		    // The touch copy above must be taken before SetFields runs, so that the ItemChanged
		    // event reports the state prior to the update.
		    bool hadChangedBefore = itemHasChanged;
			itemHasChanged = false; // Will be set if any more calls to Touch
            
		    // Audit is suspended so that property setters touched during the field copy do not
		    // restamp the audit. Touch can still set itemHasChanged.
		    SuspendAudit();

		    Guid keptGuid = itemGuid;
		    Guid keptInternalId = internalId;
		    bool keptRemoved = hasBeenRemoved;
		    bool keptStored = stored;
		    SetFields(itemCopied.GetType(), itemCopied); // copies all the simple value properties to this
		    itemGuid = keptGuid;
		    internalId = keptInternalId;
		    hasBeenRemoved = keptRemoved;
		    stored = keptStored;
            CopyReferences(itemCopied); // updates references as provided by this member
            
			EnableAudit();

			// If TouchItem has done its job, report the change
			if (itemHasChanged || hadChangedBefore)
			    Touch(updatedCopy);

			return this;
		}

        #region Update/Insert/delete

        /// <summary>
        /// This property is used on DDDataDictionary DDFile and other items that are top
        /// level items that can include the file name property or filepath etc. This item
        /// is set true right after the item is loaded and false before the item can be re-written
        /// (update or insert).
        /// This is then used to prevent the overwriting of these files without an explicit operation
        /// to do so.
        /// </summary>
        protected bool OnDisk 
        {   
            get { return stored; }
            set { stored = value; }
        }


        void TransactionedCode(ExecutingCode realCode)
        {
            if (DataDictionary != null)
            {
                DataDictionary.PhysicalFile.TransactionedCode(realCode);
            }
            else
            {
                realCode();
            }
        }

        public void Delete()
        {
            // The parent is notified before the delete runs. Delete requires a non-null Parent.
            Parent.ChildChanged(this, null);
            TransactionedCode(DoDelete);
        }

        /// <summary>
        /// This method is used to save or add the item to the disk.
        /// </summary>
        /// <param name="position"></param>
        public void Insert(int position)
        {
            // DoInsert runs inside the dictionary's physical-file transaction when there is a
            // dictionary. Otherwise it runs directly.
            CheckState();
            insertPosition = position;
            TransactionedCode(DoInsert);
            DataSaved();
            //object holds and triggers Parent as sender when changed - this needs to be
            //set up after the insert has taken place.
            ItemChanged += Parent.ChildChanged;
            Parent.ChildChanged(this, null);
        }

        /// <summary>
        /// This method is used to save a previously saved item that has changed.
        /// </summary>
        public virtual void Update()
        {
            // A removed item is never written back, even if it is still marked as changed.
            if (hasBeenRemoved)
            {
                return; //don't save a removed item
            }
            CheckState();
            TransactionedCode(DoUpdate);
            DataSaved();
        }

        #endregion
        public Guid GetGuid()
        {
            return Id;
        }

        public virtual string GetTypedString()
        {
            return ResourceService.GetString("DorbeVo.DataDictionary." + TypeName + ".ToString.Name");
        }

        public string GetTypeName()
        {
            return ResourceService.GetString("DorbeVo.DataDictionary." + TypeName + ".ToString.Name");
        }
        public override string ToString()
		{
			return Id.ToString();
		}

        public override bool Equals(object obj)
        {
            // Equality and hashing use only the item Guid. Clones, and all items with the empty
            // Guid, compare equal.
            if (obj is DataDictionaryItem)
                return Id == ((DataDictionaryItem)obj).Id;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public int CompareTo(object other)
        {
            if (other is DataDictionaryItem)
                return CompareTo((DataDictionaryItem)other);
            // Comparing to anything other than a DataDictionaryItem, including null, throws.
            throw new ArgumentException("other");
        }

        internal virtual void Visit(Visitor visitor, object info)
        {
            visitor(this, info);
        }
        internal delegate void Visitor(DataDictionaryItem item, object info);

        public virtual DataDictionaryItem DeepFind(Guid id, DictionaryItemType t)
        {
            return id == Id ? this : null;
        }

		internal virtual string UniqueName
		{
			get { return Id.ToString(); }
		}

		public void CheckState()
		{
			CheckState(true);
		}

		/// <summary>
		/// Throw a DictionaryException if the item being checked does not know itself: it
		/// at is in a state that should never occur - based on the way the dictionary is facaded
		/// to users.
		/// </summary>
        public virtual void CheckState(bool recordValid)
		{
		}

        internal virtual void DriverChangeEffects(ItemDeleteSideEffectsEventArgs e, FileDriver newDriver)
        {
            
        }
        internal virtual void DriverChangedTo( FileDriver newDriver)
        {
        }   
        #region Definition of item class

        protected string AsQuotedString(string fieldOrVar)
        {
            if (string.IsNullOrEmpty(fieldOrVar))
                return "''";
            // A leading '!' marks a field or variable name, which is emitted unquoted. For
            // example, "!Cus:Name" gives Cus:Name, while "abc" gives 'abc'.
            if (fieldOrVar[0] == '!')
                return fieldOrVar.Substring(1);
            return "'" + fieldOrVar + "'";
        }

        public virtual string ToDetailedString(int indent, DictionaryItemClipboardFormat format, bool withId)
        {
            return ToString();
        }
        public string ToClipBoard(DictionaryItemClipboardFormat format)
        {
            
            // The Tab format uses only ToString. Other formats get the detailed form indented by
            // 16.
            if (format == DictionaryItemClipboardFormat.Tab)
                return ToString();
            return ToDetailedString(16, format, false);
        }
        #endregion

        #region Party Time Vars

        public virtual FileSchema Schema
        {
            get { return fileSchema; }
            set { fileSchema = value;}
        }

        #endregion

        #region IDisposable Members

        protected virtual void DoDispose()
        {
        }

        /// <summary>
        /// Only use if you want to remove the item from your own list. Generally this is not
        /// needed as the file schema cache management handles this. Using this on loaded file schemas does not remove
        /// the fileschema from the cache.
        /// </summary>
        public void Dispose()
        {
            DoDispose();
        }

        #endregion

        protected virtual string TranslatePropetyName(string propertyName)
        {
            return propertyName;
        }

        protected virtual bool EvaluateCondition(string propertyName, string operation,
            string value, SearchCancelEventArgs e)
        {
            return DoEvaluateCondition(TranslatePropetyName(propertyName), operation, value, e);
        }
        protected bool DoEvaluateCondition(string propertyName, string operation,
            string value, SearchCancelEventArgs e)
        {
            // Resolve the property by reflection on the runtime type, so a search condition can
            // name any public property a derived item exposes. An unknown name shows an error box
            // and sets e.Cancel, which stops the whole search instead of just failing this one
            // item.
            PropertyInfo prop = GetType().GetProperty(propertyName);
            if (prop == null)
            {
                MessageBox.Show("The property named:" + propertyName + " does not exist in " + GetType().Name,
                    "Evaluation Problem", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
                return false;
            }

            // Every comparison works on the property's ToString() text. A non-null value of any
            // type is matched as a string, and the "Is Empty" branch below is reached only when
            // the property value is null.
            object prpValue = prop.GetValue(this, null);
            if (prpValue != null)
            {
                string strValue = prpValue.ToString();
                if (operation == "=")
                {
                    if (strValue.Equals(value, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (operation == "<>")
                {
                    if (!strValue.Equals(value, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (operation == ">=")
                {
                    // Both sides must parse as Int32, or the result is false. The property value is
                    // compared against the search value, so with a property of 5 and a value of 7,
                    // ">=" is false and "<=" is true.
                    int intChk = 0;
                    if (int.TryParse(strValue, out intChk))
                    {
                        int intValue = 0;
                        if (int.TryParse(value.ToString(), out intValue))
                        {
                            if (intValue <= intChk)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                else if (operation == "<=")
                {
                    int intChk = 0;
                    if (int.TryParse(strValue, out intChk))
                    {
                        int intValue = 0;
                        if (int.TryParse(value.ToString(), out intValue))
                        {
                            if (intValue >= intChk)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                else if (operation == "EndsWith")
                {
                    // Null or empty property text never matches, even when the search value is
                    // empty. Case is folded with ToUpper, which uses the current culture.
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        if (strValue.ToUpper().EndsWith(value.ToUpper()))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else if (operation == "StartsWith")
                {
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        if (strValue.ToUpper().StartsWith(value.ToUpper()))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else if (operation == "Contains")
                {
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        if (strValue.ToUpper().Contains(value.ToUpper()))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else if (operation == "Not Contains")
                {
                    // Empty property text returns false here as well, so an empty value never
                    // satisfies "Not Contains".
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        if (!strValue.ToUpper().Contains(value.ToUpper()))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else if (operation == "Is True")
                {
                    // A value counts as true when it is non-empty, not "false" in any case, and,
                    // if numeric, greater than zero. So "2" or "Yes" is true, while "0", "-1", ""
                    // and "False" are not.
                    bool bValue = false;
                    bool isBool = false;
                    int intValue = 0;
                    bool isInt = false;

                    if (bool.TryParse(strValue, out bValue))
                    {
                        isBool = true;
                    }
                    if (int.TryParse(strValue, out intValue))
                    {
                        isInt = true;
                    }
                    if (!string.IsNullOrEmpty(strValue) && !strValue.Equals("false",
                        StringComparison.OrdinalIgnoreCase))
                    {
                        if (!isInt || (isInt && intValue > 0))
                        {
                            if (!isBool || (isBool && bValue != false))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                else if (operation == "Is False")
                {
                    // This is the complement of "Is True" except for negative numbers. "-1" is
                    // neither true nor false here, because only zero counts as false.
                    bool bValue = false;
                    bool isBool = false;
                    int intValue = 0;
                    bool isInt = false;

                    if (bool.TryParse(strValue, out bValue))
                    {
                        isBool = true;
                    }
                    if (int.TryParse(strValue, out intValue))
                    {
                        isInt = true;
                    }
                    if (string.IsNullOrEmpty(strValue) ||
                        strValue.Equals("false", StringComparison.OrdinalIgnoreCase) ||
                        (isInt && intValue == 0) || (isBool && bValue == false))
                    {
                        return true;
                    }
                    return false;
                }
                else if (operation == "Is Not Empty")
                {
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        return true;
                    }
                    return false;
                }
            }
            else if (operation == "Is Empty")
            {
                if (prpValue == null || string.IsNullOrEmpty(prpValue.ToString()))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        bool IPropertyConditionEvaluator.Evaluate(string propertyName, string operation, string value,
            SearchCancelEventArgs e)
        {
            return EvaluateCondition(propertyName, operation, value, e);
        }

        bool IPropertyValueReplacer.Replace(string propertyName, string findWhat, string newValue, SearchCancelEventArgs e)
        {
            try
            {
                // Any exception from a replace, including a failed SetValue, is shown once and
                // cancels the remaining search.
                return DoReplace(propertyName, findWhat, newValue, e);
            }
            catch (Exception ex)
            {
                MessageService.ShowError(ex);
                e.Cancel = true;
                return false;
            }
            
        }

        protected virtual bool DoReplace(string propertyName, string findWhat, string newValue, SearchCancelEventArgs e)
        {
            // A property name that does not resolve is skipped quietly with false, unlike the
            // evaluator, which cancels the search.
            PropertyInfo prop = GetType().GetProperty(propertyName);

            if (prop == null)
            {
                return false;
            }
            string pTypeName = prop.PropertyType.Name;
            
            //Parse text
            string nValue = StringParser.Parse(newValue, "DCT:", this);
            
            if (pTypeName == "Boolean")
            {
                // For Boolean properties, empty text, "false" and "0" give false, and any other
                // text gives true.
                if (string.IsNullOrEmpty(nValue) || nValue.Equals("false", StringComparison.CurrentCultureIgnoreCase) 
                    || nValue.Equals("0", StringComparison.CurrentCultureIgnoreCase))
                {
                    prop.SetValue(this, false, null);
                }
                else
                {
                    prop.SetValue(this, true, null);
                }
            }
            else if (prop.PropertyType.IsEnum)
            {
                object val = null;
                try
                {
                    // Enum names are tried exactly as typed, then upper-cased. If both fail, the
                    // valid names are listed and the replace is cancelled.
                    val = Enum.Parse(prop.PropertyType, nValue);
                }
                catch (ArgumentException aex)
                {
                    try
                    {
                        val = Enum.Parse(prop.PropertyType, nValue.ToUpper());
                    }
                    catch (ArgumentException)
                    {
                        string[] enumNames = Enum.GetNames(prop.PropertyType);
                        StringBuilder strBld = new StringBuilder();
                        foreach (string enumName in enumNames)
                        {
                            strBld.Append(enumName);
                            strBld.Append(",");
                        }
                        
                        MessageService.ShowError(aex.Message +  "\r\nThe value used for Replace is not valid." +
                            "\r\nUse:\r\n" + strBld.ToString());

                        e.Cancel = true;
                        return false;
                    }
                }
                prop.SetValue(this, val, null);
            }
            else
            {
                // In a string property findWhat is replaced by the new text, case ignored as the
                // search conditions ignore it; with no findWhat the new text is the whole value.
                // For a non-string property the cast throws, and the exception is caught by the
                // interface wrapper, which shows it and cancels.
                prop.SetValue(this, string.IsNullOrEmpty(findWhat) ? nValue : Regex.Replace((string)prop.GetValue(this, null) ?? string.Empty,
                    Regex.Escape(findWhat), m => nValue, RegexOptions.IgnoreCase), null);
            }

            // Any successful replace is written and marks the owning dictionary dirty. This needs
            // a non-null DataDictionary, so the item must be attached to a dictionary.
            Update();
            DataDictionary.IsDirty = true;
            
            return true;
        }

        object ISearchResult.ResultObject
        {
            get { return this; }
        }
        protected virtual string GetResultObjectToString()
        {
            return ToString();
        }
        string ISearchResult.ResultObjectToString
        {
            get { return GetResultObjectToString(); }
        }

        void ISearchResult.Activate()
        {
        }

        protected virtual string StringTagProviderConvert(string tag)
        {
            return string.Empty;
        }
        string IStringTagProvider.Convert(string tag)
        {
            return StringTagProviderConvert(tag);
        }

        protected virtual List<string> StringTagProviderTags()
        {
            return null;
        }

        string[] IStringTagProvider.Tags
        {
            // Derived items must return a list, since the default null would fail at ToArray.
            get { return StringTagProviderTags().ToArray(); }

        }
    }
}
