/*
 * Keeps a collection of labeled data dictionary items in which no two share a name, compared
 * without regard to case, together with the event-argument, exception and property-descriptor
 * types the dictionary uses. UniqueDataDictionaryItemList pairs the base list of items with a
 * name-to-Id map. Each add or insert path registers a name and subscribes to the item's
 * LabelChanged event, so a later rename re-keys the map, while Remove unsubscribes and drops the
 * entry. Name lookups go through the names property, which calls ForceInit first, and then resolve
 * the Id through the base Find. The remaining types carry data for dictionary events, report
 * invalid items with messages fetched from the resource service, and let a property descriptor's
 * read-only flag be overridden.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using DorbeVo.DataDictionary;
using DorbeVo.DataDictionary.Design;
using DorbeVo.DataDictionary.Schema;
using System.Runtime;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// A specialized collection.  Contains DataDictionaryItems that have a
    /// Name.  No two items can have the same Name.
    /// </summary>
    public class UniqueDataDictionaryItemList<T> : BaseDataDictionaryItemList<T>
        where T : DDLabeledItem
    {
        /// <summary>
        /// Maps each registered name to the Id of its item, so a name lookup costs one hash probe
        /// and then an Id lookup in the base list.
        /// </summary>
        private Dictionary<string, Guid> _names;
        private DorbeVo.DataDictionary.Schema.FileSchema fileSchema;

        /// <summary>
        /// Callers reach the map through this property so that ForceInit runs before any read; code
        /// that uses _names directly skips that call.
        /// </summary>
        Dictionary<string, Guid> names
        {
            get
            {
                ForceInit
();
                return _names;
            }
            set { _names = value; }
        }

        public UniqueDataDictionaryItemList( DataDictionaryItem parent )
            : 
base( parent )
        {
            names = new Dictionary<string, Guid>( StringComparer.InvariantCultureIgnoreCase );
        }

        /// <summary>
        /// When copy is true each item is rebuilt with Copy against the new parent; otherwise it is
        /// cloned. An item is skipped when List already holds its Id, so an Id never appears twice.
        /// </summary>
        public UniqueDataDictionaryItemList( DataDictionaryItem parent,
                                             UniqueDataDictionaryItemList<T> items,
                                             bool copy )
            : 
base( parent, items )
        {
            // Names compare case-insensitively, as in the other constructor, and each copied item
            // is registered under its label.
            this.names = new Dictionary<string, Guid>( StringComparer.InvariantCultureIgnoreCase );
            if( items != null )
            {
                foreach( T item in items )
                {
                    if( !this.List.Contains( item.Id ) )
                    {
                        T newItem;
                        if( copy )
                        {
                            newItem = (T)item.Copy( parent, false );
                        }
                        else
                        {
                            newItem = (T)item.Clone();
                        }
                        List.Add( newItem );
                        // The key is the new item's Label, so two source items whose labels differ
                        // only in case make Add throw an ArgumentException.
                        _names.Add( newItem.Label, newItem.Id );
                        newItem.LabelChanged += new EventHandler( ItemLabelChanged );
                    }
                }
            }
        }

        /// <summary>
        /// The schema is stored on the list and pushed down to each item only once the list is
        /// inited; before that only the field changes.
        /// </summary>
        public virtual DorbeVo.DataDictionary.Schema.FileSchema Schema
        {
            get
            {
                return fileSchema;
            }

            set
            {
                this.fileSchema = value;
                if( this.IsInited )
                {
                    foreach( T item in this.List )
                    {
                        item.Schema = value;
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the schema from each item and empties the name map before the base clear runs,
        /// so no name stays registered for an item that has left the list.
        /// </summary>
        protected override void ClearInternal()
        {
            if( this.IsInited )
            {
                foreach( T item in this.List )
                {
                    item.Schema = null;
                }
            }
            fileSchema = null;
            _names.Clear();
            base.ClearInternal();
        }

        /// <summary>
        /// Creates an item through NewItem and registers it under the given name, not under the
        /// item's Label. When the name is already taken, compared without case, nothing is created
        /// and default(T), which is null, comes back.
        /// </summary>
        public T New( string name )
        {
            if( !names.ContainsKey( name ) )
            {
                T item = NewItem();
                if( !item.Equals(default( T ) ) )
                {
                    // The new item takes the list's schema before it is added, so it matches the
                    // items already in the list.
                    item.Schema = this.Schema;
                    AddItem( item );
                    parentItem.ChildListTouched();
                    names.Add( name, item.Id );
                    item.LabelChanged += new EventHandler( ItemLabelChanged );
                    OnItemAdded( item );
                    return item;
                }
            }

            return default(T);
        }

        /// <summary>
        /// The name is registered before the item is added, so a duplicate name throws an
        /// ArgumentException and leaves the list unchanged.
        /// </summary>
        public void Add( string name, T newItem )
        {
            names.Add( name, newItem.Id );
            AddItem( newItem );
            newItem.LabelChanged += new EventHandler( ItemLabelChanged );
            OnItemAdded( newItem );
        }

        /// <summary>
        /// Unsubscribing with a new delegate works because delegates compare equal by target and
        /// method. The name entry is removed only when the base removal succeeds, using the item's
        /// current Label.
        /// </summary>
        public override bool Remove(T item)
        {
            if( item != null )
            {
                item.LabelChanged -= new EventHandler( ItemLabelChanged );
                if( base.Remove( item ) )
                {
                    // An item with a null Label is removed from the list without touching the map,
                    // since Dictionary.Remove throws on a null key.
                    if( item.Label != null )
                    {
                        names.Remove( item.Label );
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the item's own Label as its key, so two items whose labels differ only in case
        /// cannot both be added.
        /// </summary>
        public
        void Add( T newItem )
        {
            DDLabeledItem item = newItem;
            Add( item.Label, newItem );
        }

        /// <summary>
        /// The label is registered before the insert, so a clash throws before the list changes.
        /// </summary>
        public
        void Insert( int index, T newItem )
        {
            DDLabeledItem item = newItem;
            names.Add( item.Label, item.Id );
            InsertItem( index - 1, newItem );
            item.LabelChanged += new EventHandler( ItemLabelChanged );
        }

        /// <summary>
        /// Re-keys the map after a rename: it finds the entry whose value is the item's Id, removes
        /// the old key and adds the new Label. For example, an entry "Cust" mapped to Id A becomes
        /// "Customer" mapped to A.
        /// </summary>
        private void ItemLabelChanged( object sender, EventArgs args )
        {
            DDLabeledItem item = ( DDLabeledItem ) sender;

            foreach( KeyValuePair<string, Guid> pair in names )
            {
                if( pair.Value == item.Id )
                {
                    names.Remove( pair.Key );
                    // Add throws an ArgumentException if another item already holds the new label
                    // under the case-insensitive comparer.
                    names.Add( item.Label, item.Id );
                    // Stopping here is required: the map was just changed, and moving the
                    // enumerator on would throw an InvalidOperationException.
                    break;
                }
            }
        }

        /// <summary>
        /// Add a whole list together.
        /// </summary>
        public void AddRange( UniqueDataDictionaryItemList<T> newItems )
        {
            // Each item goes through Add(T). A duplicate label throws partway through, and the
            // items before it stay added.
            foreach( T item in newItems )
            {
                Add( item );
            }
        }

        /// <summary>
        /// Returns null when the name is unknown; otherwise it returns whatever the Id-based Find
        /// yields for the mapped Id.
        /// </summary>
        public T Find( string name )
        {
            ForceInit
();
            Guid foundId;
            if( names.TryGetValue( name, out foundId ) )
            {
                return Find( foundId );
            }
            return( null );
        }

        /// <summary>
        /// True only when the name is taken by an item other than currentItem. For example, if
        /// "Customer" maps to Id A, passing the item with Id A gives false, so an item keeping its
        /// own name is not a clash, while passing null gives true.
        /// </summary>
        public bool Contains( string name, T currentItem )
        {
            ForceInit
();
            return( ( names.ContainsKey( name ) ) && (
                            ( currentItem == null ) ||
                            ( names[ name ] != currentItem.Id ) ) );
        }

        #region Operators
        /// <summary>
        /// Set difference for two lists that share a parent. The result is a new non-owning list
        /// holding each item of list1 that list2 does not contain.
        /// </summary>
        public static UniqueDataDictionaryItemList<T> operator -( UniqueDataDictionaryItemList<T> list1,
                                                                  UniqueDataDictionaryItemList<T> list2 )
        {
            // In these cases list1 itself is returned rather than a copy, so changes to the result
            // also change list1.
            if( list2 == null || list1 == null || list2.Count == 0 || list1.Parent != list2.Parent )
            {
                return( list1 );
            }

            UniqueDataDictionaryItemList<T> result =null;

            if( list1 != null )
            {
                result = new UniqueDataDictionaryItemList<T>( list1.Parent );
                // IsOwner is false because the result only refers to items that still belong to
                // list1.
                result.IsOwner = false;
                // PushKeepTrack(false) and PopKeepTrack are paired around the adds below; keep any
                // new add inside that pair.
                result.PushKeepTrack( false );
                if( list1.Parent == null || list1.Parent == list2.Parent )
                {
                    foreach( T item in list1 )
                    {
                        if( !list2.Contains( item ) )
                        {
                            // Add(T) keys by Label and subscribes the result to each item's
                            // LabelChanged event, so the result keeps its own map current after
                            // renames.
                            result.Add( item );
                        }
                    }
                }
                result.PopKeepTrack();
            }

            return( result );
        }
        /// <summary>
        /// Difference against an Id-keyed collection: the result is a new GuidKeyedCollection
        /// holding each item of list1 that list2 does not contain, or null when list1 is null.
        /// </summary>
        public static GuidKeyedCollection<T> operator -( UniqueDataDictionaryItemList<T> list1, GuidKeyedCollection<T> list2 )
        {
           
            GuidKeyedCollection<T> result = null;

            if( list1 != null )
            {
                result = new GuidKeyedCollection<T>( );
                foreach( T item in list1 )
                {
                    if( !list2.Contains( item ) )
                    {
                        result.Add( item );
                    }
                }
                
            }

            return( result );
        }

        /// <summary>
        /// Intersection of two lists. A null operand gives an empty list with no parent; lists with
        /// different parents give an empty non-owning list under list1's parent.
        /// </summary>
        public static UniqueDataDictionaryItemList<T> operator &( UniqueDataDictionaryItemList<T> list1,
                                                                  UniqueDataDictionaryItemList<T> list2 )
        {
            if( list1 == null || list2 == null )
            {
                return( new UniqueDataDictionaryItemList<T>((DataDictionaryItem)null) );
            }

            UniqueDataDictionaryItemList<T> result = new UniqueDataDictionaryItemList<T>( list1.Parent );
            result.IsOwner = false;
            if( list1.Parent == list2.Parent )
            {
                foreach( T item in list1 )
                {
                    if( list2.Contains( item ) )
                    {
                        // Items are added in list1's order, with each label registered in the
                        // result's own map.
                        result.Add( item );
                    }
                }
            }

            return( result );
        }

        /// <summary>
        /// Builds a non-owning unique list from a plain item list, keyed by each item's UniqueName
        /// instead of its Label. Two items with the same UniqueName, compared without case, make
        /// Add throw.
        /// </summary>
        public static explicit operator UniqueDataDictionaryItemList<T>( DataDictionaryItemList<T> itemList )
        {
            UniqueDataDictionaryItemList<T> result
                = new UniqueDataDictionaryItemList<T>
( itemList.Parent );
            result.IsOwner = false;
            foreach( T item in itemList )
            {
                DataDictionaryItem ddi = item;
                result.Add( ddi.UniqueName, item );
            }

            return( result );
        }

        #endregion
    }
    #region Events

    /// <summary>
    /// Event data a handler can use to cancel an operation, or to mark it as already done. Both
    /// flags start false.
    /// </summary>
    public class DataDictionaryCancelEventArgs : DataDictionaryEventArgs
    {
        bool cancel;
        bool operationAlreadyDone;

        #region Properties

        public bool Cancel
        {
            get
            {
                return( cancel );
            }
            set
            {
                cancel = value;
            }
        }

        public bool OperationAlreadyDone
        {
            get
            {
                return operationAlreadyDone;
            }

            set
            {
                operationAlreadyDone = value;
            }
        }
        #endregion

        public DataDictionaryCancelEventArgs( DataDictionaryItem item )
            : 
base( item )
        {
            cancel = false;
            operationAlreadyDone = false;
        }
    }

    /// <summary>
    /// Event data that adds a position to the item, fixed when the object is built.
    /// </summary>
    public class DataDictionaryIndexedEventArgs : DataDictionaryEventArgs
    {
        int _Index;
        public int Index
        {
            get
            {
                return( _Index );
            }
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public DataDictionaryIndexedEventArgs( DataDictionaryItem item,
                                               int index )
            : base( item )
        {
            _Index = index;
        }
    }

    /// <summary>
    /// Move event data that also keeps the field container passed in as parent, exposed only
    /// through the private NewParent property.
    /// </summary>
    public class FieldMovedEventArgs : DataDictionaryIndexedEventArgs
    {
        IFieldContainer fieldContainer;

        public FieldMovedEventArgs( DataDictionaryItem item,
                                    IFieldContainer parent,
                                    int index )
            : base( item, index )
        {
            fieldContainer = parent;
        }

        IFieldContainer NewParent
        {
            get
            {
                return fieldContainer;
            }
        }
    }
    /// <summary>
    /// After-move event data: the inherited Index holds the old position and NewIndex the new one.
    /// </summary>
    public class DataDictionaryItemMovedEventArgs : DataDictionaryIndexedEventArgs
    {
        int _NewIndex;
        public int NewIndex
        {
            get
            {
                return( _NewIndex );
            }
        }

        public DataDictionaryItemMovedEventArgs( DataDictionaryItem item, int oldIndex, int newIndex )
            : base( item, oldIndex )
        {
            _NewIndex = newIndex;
        }
    }

    /// <summary>
    /// Cancelable before-move event data. It keeps its own old and new positions because it derives
    /// from the cancel args rather than the indexed args.
    /// </summary>
    public class DataDictionaryItemMovingEventArgs : DataDictionaryCancelEventArgs
    {
        int _Index;
        public int Index
        {
            get
            {
                return( _Index );
            }
        }
        int _NewIndex;
        public int NewIndex
        {
            get
            {
                return( _NewIndex );
            }
        }

        public DataDictionaryItemMovingEventArgs( DataDictionaryItem item, int oldIndex, int newIndex )
            : 
base( item )
        {
            _Index = oldIndex;
            _NewIndex = newIndex;
        }
    }

    /// <summary>
    /// Conversion event data whose Dictionary property holds the path made absolute against the
    /// current directory.
    /// </summary>
    public class ConversionStartEventArgs : EventArgs
    {
        string name;

        public string Dictionary
        {
            get
            {
                return( name );
            }
        }

        public ConversionStartEventArgs( string dict )
        {
            // Path.GetFullPath throws for a null, empty or malformed path, so the event cannot be
            // built from one.
            name = Path.GetFullPath( dict );
        }
    }

    /// <summary>
    /// Cancelable loading event data. Unlike ConversionStartEventArgs, FullPath returns the string
    /// exactly as given, without normalizing it.
    /// </summary>
    public class DataDictionaryLoadingEventArgs : System.ComponentModel.CancelEventArgs
    {
        string fileName;

        internal DataDictionaryLoadingEventArgs( string dct )
        {
            fileName = dct;
        }

        public string FullPath
        {
            get
            {
                return( fileName );
            }
        }
    }
    #endregion Events

    #region Exceptions

    /// <summary>
    /// The message comes from the resource service under the InvalidUser key, read when the
    /// exception is built.
    /// </summary>
    public class InvalidLoginException : DataDictionaryException
    {
        public InvalidLoginException()
            : base( ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Exception.InvalidUser") )
        {
        }
    }

    public class DataDictionaryMultiOpenException : DataDictionaryException
    {
        public DataDictionaryMultiOpenException()
            : base( "Can't open the same dictionary from the same editor more than once." )
        {
        }
    }

    /// <summary>
    /// An exception to be thrown when a property does not contain a valid load (import) value. 
    /// </summary>
    public class InvalidItemException : DataDictionaryException
    {
        /// <summary>
        /// The item that failed to load, and the name of the property it failed on, such as "label"
        /// or "dim".
        /// </summary>
        DataDictionaryItem item;
        string element;

        protected InvalidItemException( DataDictionaryItem item, string message, Exception innerException )
            : 
base( message, innerException )
        {
            this.item = item;
            this.element = String.Empty;
        }

        /// <summary>
        /// Element is not assigned here, so it stays null; the inner-exception overload sets it to
        /// String.Empty instead.
        /// </summary>
        protected InvalidItemException( DataDictionaryItem item, string message )
            : 
base( message )
        {
            this.item = item;
        }

        internal InvalidItemException( DataDictionaryItem item, string message, string element )
            : 
base( message )
        {
            this.item = item;
            this.element = element;
        }

        public DataDictionaryItem Item
        {
            get
            {
                return( item );
            }
        }
        public string Element
        {
            get
            {
                return( element );
            }
        }        
    }

    /// <summary>
    /// An exception to be thrown when an item is not unique. 
    /// </summary>
    public class NotUniqueException : InvalidItemException
    {
        /// <summary>
        /// The element name is inserted into the DuplicateItem resource text with String.Format,
        /// and is also stored as Element.
        /// </summary>
        internal NotUniqueException( DataDictionaryItem item, string element )
            : 
base( item, String.Format( ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Exception.DuplicateItem"), element ), element )
        {
        }
    }

    public class LabelEmptyException : InvalidItemException
    {
        internal LabelEmptyException( DataDictionaryItem item )
            : 
base( item, ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Exception.BlankLabel"), "label" )
        {
        }
    }

    public class InvalidClarionLabelException : InvalidItemException
    {
        public InvalidClarionLabelException( DataDictionaryItem item )
            : 
base( item, ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Exception.InvalidClarionLabel"), "label" )
        {
        }
    }

    /// <summary>
    /// Keeps the label from the base exception but replaces Message, so the text names the reserved
    /// word that was rejected.
    /// </summary>
    public class ClarionReservedWordException : InvalidClarionLabelException
    {
        string badName;

        public ClarionReservedWordException( DataDictionaryItem item, string name )
            : 
base( item )
        {
            badName = name;
        }

        public override string Message
        {
            get
            {
                // Message is rebuilt on each read by formatting the ReservedWordLabel resource
                // with badName.
                return String.Format(
                    ICSharpCode.Core.ResourceService.GetString(
                        "DorbeVo.DataDictionary.Exception.ReservedWordLabel" ), badName );
            }
        }
    }

    public class InvalidPrefixException : InvalidItemException
    {
        public InvalidPrefixException( DataDictionaryItem item )
            : 
base( item, ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Exception.InvalidPrefix"), "prefix" )
        {
        }
    }

    public class InvalidTypeException : InvalidItemException
    {
        public InvalidTypeException( DataDictionaryItem item )
            :
base( item, ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Exception.InvalidType"), "type" )
        {
        }
    }

    public class InvalidOverException : InvalidItemException
    {
        public InvalidOverException( DataDictionaryItem item )
            : 
base( item, ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Exception.InvalidOver"), "over" )
        {
        }
    }

    public class InvalidDimException : InvalidItemException
    {
        public InvalidDimException( DataDictionaryItem item )
            : 
base( item, ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Exception.InvalidDim"), "dim" )
        {
        }
    }

    public class InvalidKeyDimException : InvalidItemException
    {
        public InvalidKeyDimException( DataDictionaryItem item )
            : 
base( item, ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.Exception.InvalidKeyDim"), "dim" )
        {
        }
    }

    /// <summary>
    /// An exception to be thrown when an specified Id cannot be found within a child item.
    /// </summary>
    public class IdNotFoundException : InvalidItemException
    {
        /// <summary>
        /// The Id and type of the child that could not be found under the item.
        /// </summary>
        Guid _ChildId;
        Type _ChildType;

        public Type ChildType
        {
            get
            {
                return _ChildType;
            }
        }
        public Guid ChildId
        {
            get
            {
                return _ChildId;
            }
        }

        /// <summary>
        /// Overloads that take a DDLabeledItem add the item's Name to the message. C# overload
        /// resolution picks them when the argument's static type is DDLabeledItem.
        /// </summary>
        public IdNotFoundException( DDLabeledItem item, Guid childId, Type childType, Exception innerException )
            : 
base( item, "The given key was not present in the dictionary. Item Name:" + item.Name + " Item:" + item.Id + " Child:" + childId.ToString() + " Child Type:" + childType.ToString(), innerException )
        {
            this._ChildId = childId;
            this._ChildType = childType;
        }

        public IdNotFoundException( DataDictionaryItem item, Guid childId, Type childType, Exception innerException )
            : 
base( item, "The given key was not present in the dictionary. Item:" + item.Id + " Child:" + childId.ToString() + " Child Type:" + childType.ToString(), innerException )
        {
            this._ChildId = childId;
            this._ChildType = childType;
        }

        public IdNotFoundException( DataDictionaryItem item, Guid childId, Type childType )
            : 
base( item, "The given key was not present in the dictionary. Item:" + item.Id + " Child:" + childId.ToString() + " Child Type:" + childType.ToString() )
        {
            this._ChildId = childId;
            this._ChildType = childType;
        }

        public IdNotFoundException( DDLabeledItem item, Guid childId, Type childType )
            : 
base( item, "The given key was not present in the dictionary. Item Name:" + item.Name + " Item:" + item.Id + " Child:" + childId.ToString() + " Child Type:" + childType.ToString() )
        {
            this._ChildId = childId;
            this._ChildType = childType;
        }
    }

    #endregion

    /// <summary>
    /// Lets a caller force a property to read-only or writable, or leave the wrapped descriptor to
    /// decide.
    /// </summary>
    public class DataDictionaryItemPropertyDescriptor : ICSharpCode.SharpDevelop.Gui.LocalizedPropertyDescriptor
    {
        private ReadOnlyState readOnly;

        public DataDictionaryItemPropertyDescriptor( PropertyDescriptor basePropertyDescriptor )
            : base(basePropertyDescriptor)
        {
            readOnly = ReadOnlyState.Default;
        }

        public override bool IsReadOnly
        {
            get
            {
                // Default defers to the wrapped descriptor; Yes and No override it either way.
                switch( readOnly )
                {
                    case ReadOnlyState.Default:
                        return base.IsReadOnly;
                    case ReadOnlyState.Yes:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Once this is called the state is Yes or No; nothing shown sets it back to Default.
        /// </summary>
        public void SetReadOnly( bool value )
        {
            readOnly = value ? ReadOnlyState.Yes : ReadOnlyState.No;
        }

        private enum ReadOnlyState
        {
            Default,
            Yes,
            No
        }
    }

    /// <summary>
    /// Declares no overrides, so it keeps all of TypeDescriptionProvider's base behaviour.
    /// </summary>
    internal class DataDictionaryItemTypeDescriptionProvider : TypeDescriptionProvider
    {
        public DataDictionaryItemTypeDescriptionProvider()
        {
        }
    }
}
