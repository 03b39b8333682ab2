/*
 * Ties one field of a file to a key, with a sort direction, and stores it as a KeyComponents
 * record. The component subscribes to its field's removal events. Removing the field then removes
 * the component, or the whole key if this is its only component, and that outcome is reported
 * beforehand as a side effect. The file driver decides whether a key type allows descending
 * components and whether each component may have its own direction; if it may not, a direction
 * change spreads to every component of the key. Order is the component's one-based place in the
 * key's list and is written to the record.
 */
using System; 
using System.Data; 
using Clarion; 
using Clarion.ASL;
using DorbeVo.DataDictionary;
using ICSharpCode.Core;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary
{
  /// <summary>
  /// This class models a Key Component: a field of a key together with
  /// its sort direction.
  /// </summary>
  public class DDKeyComponent : DataDictionaryItem, IKeyComponent
  {
    #region Fields
    /// <summary>
    /// The property to hold the Component local field
    /// </summary>
    private DDField component;
    
    /// <summary>
    /// The sort direction of the Component
    ///</summary>
    private SortDirectionType _Sort;
    #endregion
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="DDKeyComponent"/> class.
    /// </summary>
    public DDKeyComponent(DataDictionaryItem parent) : base(parent)
    {
      // A new component copies the direction of the key's first component, so it matches keys
      // whose driver forbids per-component directions. An empty key starts Ascending.
      if (Key.KeyComponents.Count > 0)
        Sort = Key.KeyComponents[0].Sort;
      else
        Sort = SortDirectionType.Ascending;
    }

    public DDKeyComponent(DDKey parent, Guid id, DDField field, SortDirectionType sort, Audit audit) : base(parent, id, audit)
    {
      // Field and Sort are assigned while touching is suspended.
      SuspendTouching();
      Field = field;
      Sort = sort;
      EnableTouching();
    }

    public DDKeyComponent(DDKey parent, Guid id, DDField field, Audit audit) : base(parent, id, audit)
    {
      SuspendTouching();
      Field = field;
      EnableTouching();
    }
    public DDKeyComponent(DDKey parent, KeyComponents.Record record): base(parent, Convert.ToGuid(record.IdKeyComponent), record.Audit)
    {
      SuspendTouching();
      FromRecord(record);
      EnableTouching();
    }
    #endregion
    #region Methods
    #region Properties and Indexers
    
    private DDKey Key
    {
      get { return (DDKey)Parent; }
    }
    
    private void Field_ItemRemoved(object sender, DataDictionaryEventArgs e)
    {
      // Both handlers are detached from the removed field before the component or the key is
      // deleted.
      e.Item.ItemRemoved -= Field_ItemRemoved;
      e.Item.ItemRemovedSideEffectsEvent -= Field_ItemRemovedSideEffects;
      // If this is the key's last component, the whole key is deleted; otherwise only this
      // component is.
      if (Key.KeyComponents.Count == 1)
        Key.Delete();
      else
        Delete();
    }
    
    private void Field_ItemRemovedSideEffects(object sender, ItemDeleteSideEffectsEventArgs e)
    {
      // No message is added when the item being removed is BaseFile.
      if (e.Item != BaseFile)
      {
        if (Key.KeyComponents.Count == 1)
        {
          // The check mirrors Field_ItemRemoved, so the reported side effect matches what removal
          // will do. In both branches the message is filed under the key.
          e.Add(Key, ResourceService.GetString("DorbeVo.DataDictionary.KeyComponent.Key.Delete"));
          Key.DoRemoveSideEffects(e);
        }
        else
        {
          e.Add(Key, ResourceService.GetString("DorbeVo.DataDictionary.KeyComponent.Delete"));
          DoRemoveSideEffects(e);
        }
      }
    }
    
    #region IKeyComponent Members

    /// <summary>
    /// Gets the label of the component.
    /// </summary>
    /// <value>The label.</value>
    public string Label
    {
      get { return Field.Label; }
    }

    /// <summary>
    /// Gets the data type of the component.
    /// </summary>
    /// <value>The type of the data.</value>
    public FieldType ColumnDataType
    {
      get { return Field.DataType; }
    }

    public string ColumnDescription
    {
      get
      {
        return Field.Description;
      }
    }

    /// <summary>
    /// Gets the ID of the component.
    /// </summary>
    /// <value>The id.</value>
    public Guid IdKeyComponent
    {
      get { return Id; }
    }

    /// <summary>
    /// Gets or sets the field.
    /// </summary>
    /// <value>The field.</value>
    public DDField Field
    {
      get
      {
        return component;
      }
      set
      {
        if (component != value)
        {
          // The old field's handlers are dropped, so that field no longer deletes this component.
          if (component != null)
          {
            component.ItemRemoved -= Field_ItemRemoved;
            component.ItemRemovedSideEffectsEvent -= Field_ItemRemovedSideEffects;
          }
          DataDictionaryItem copy = GetTouchCopy();
          // The value is replaced by the instance DeepFind returns from the field's own file,
          // looked up by Id. If nothing is found, the component ends up with no field and no
          // subscriptions.
          if (value != null)
            value = (DDField)value.File.DeepFind(value.Id, DictionaryItemType.Field);

          component = value;

          if (component != null)
          {
            component.ItemRemoved += Field_ItemRemoved;
            component.ItemRemovedSideEffectsEvent += Field_ItemRemovedSideEffects;
          }
          Touch(copy);
        }
      }
    }

    public Guid IdField
    {
      get { return Field.Id; }
    }

    /// <summary>
    /// Gets the ID of the key that owns this component.
    /// </summary>
    public Guid IdKey
    {
      get { return this.Parent.Id; }
    }

    public override int CompareTo(DataDictionaryItem other)
    {
      DDKeyComponent component = (DDKeyComponent) other;
      // Components order by their position in the key, not by their field.
      return Order.CompareTo(component.Order);
    }
    public int Order
    {
      // Order is one-based, and it is 0 when this component is not in the key's list.
      get { return Key.KeyComponents.IndexOf(this) + 1; }
    }
    #endregion

    /// <summary>
    /// Occurs when [sort direction changed].
    /// </summary>
    public event EventHandler SortDirectionChanged;

    /// <summary>
    /// Gets or sets the KeyComponent SortDirection.
    /// </summary>
    /// <value>The sort direction.</value>
    public SortDirectionType Sort
    {
      get { return _Sort; }
      set
      {
        if (_Sort != value)
        {
          // Descending is refused, before anything changes, when the file driver does not support
          // it for this key type.
          if (!File.FileDriver.Base.Supports(Key.KeyType, KeyAttribute.CanBeDescending) && value == SortDirectionType.Descending)
            throw new InvalidOperationException(ResourceService.GetString("DorbeVo.DataDictionary.Exception.KeyComponent.Descending"));
          
          DataDictionaryItem copy = GetTouchCopy();
          _Sort = value;
          Touch(copy);

          // Handlers receive null as the event args.
          if (SortDirectionChanged != null)
            SortDirectionChanged(this, null);

          // Without per-component support, every component of the key takes the same direction.
          // For example, setting the second of three components to Descending also sets the first
          // and third. When the loop reaches the second, it already holds the value, so the setter
          // does nothing; this also ends the recursion.
          if (!File.FileDriver.Base.Supports(Key.KeyType, KeyAttribute.PerComponent))
          {
            SuspendTouching();
            foreach (DDKeyComponent component in Key.KeyComponents)
            {
              component.Sort = value;
            }
            EnableTouching();
          }
        }
      }
    }

    public bool Ascending
    {
      get { return _Sort == SortDirectionType.Ascending; }
      set
      {
        if (value)
          Sort = SortDirectionType.Ascending;
        else
          Sort = SortDirectionType.Descending;
      }
    }

    protected override void AssignFrom(DataDictionaryItem itemCopied)
    {
      throw new NotSupportedException();
    }

    private void FromRecord(KeyComponents.Record record)
    {
      // The direction is applied before the field lookup.
      Ascending = Convert.ToBool(record.Ascending);

      // The component's grandparent is taken as the DDFile that owns the key.
      DDFile ddFile = (DDFile)Parent.Parent;
      try
      {
        Field = ddFile.Fields[Convert.ToGuid(record.IdField)];
      }
      catch (IdNotFoundException)
      {
        // A field missing from the file's own Fields is looked up with DeepFindAllFields.
        Field = ddFile.DeepFindAllFields(Convert.ToGuid(record.IdField));
        if (Field == null)
        {
          // If the field is still not found, a writable dictionary deletes this component and is
          // marked dirty. The exception is rethrown in every case.
          if (!DataDictionary.ReadOnly)
          {
            Delete();
            DataDictionary.IsDirty = true;
          }
          throw;
        }
      }
      OnDisk = true;
    }
    
    private KeyComponents.Record ToRecord()
    {
      KeyComponents.Record record = new KeyComponents.Record();
      record.IdKeyComponent = Convert.ToClaString(IdKeyComponent);
      record.IdField = Convert.ToClaString(IdField);
      record.IdKey = Convert.ToClaString(IdKey);
      // Order comes from the component's current position in the key when the record is built.
      record.Order = Order;
      
      record.Ascending = Convert.ToByte(Ascending);
      Audit.ToAuditGroup(record.Audit);
      return record;
    }
    #endregion
    #region Db Methods
    protected override void DoDelete()
    {
      DataDictionary.PhysicalFile.KeyComponents.Delete(Convert.ToClaString(IdKeyComponent));
      OnRemoved();
    }

    protected override void DoInsert()
    {
      KeyComponents.Record record = ToRecord();

      DataDictionary.PhysicalFile.KeyComponents.Insert(record, insertPosition);
      OnDisk = true;
    }

    protected override void DoUpdate()
    {
      // A component that was never inserted is not written.
      if (OnDisk)
      {
        KeyComponents.Record record = ToRecord();

        DataDictionary.PhysicalFile.KeyComponents.Update(record);
      }
    }

    protected internal override IndexedDataDictionaryTable Table
    {
      get { return DataDictionary.PhysicalFile.KeyComponents; }
    }

    #endregion

    public override DictionaryItemType ItemType
    {
      get { return DictionaryItemType.KeyComponent; }
    }

    public override string TypeName
    {
      get { return "Component"; }
    }
    #endregion
    #region IKeyComponent Members

    IColumn IKeyComponent.Column
    {
      get { return Field; }
    }

    bool IKeyComponent.IsAscending
    {
      get { return Sort == SortDirectionType.Ascending; }
    }
    #endregion
    protected override void DoDispose()
    {
      // Setting Field to null runs the setter, which detaches the removal handlers from the field
      // before the base disposal.
      Field = null;
      base.DoDispose();
    }
  }
}
