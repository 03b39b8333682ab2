using System;
using System.Diagnostics;

namespace DorbeVo.DataDictionary
{
  /// <summary>
  /// Used by Property Changed events to indicate the old and new values of the property
  /// </summary>
  /// <typeparam name="T">The type of the variable being changed</typeparam>
  public class PropertyChangedEventArgs<T> : System.EventArgs
  {
    #region Fields
    /// <summary>
    /// Variable to hold the old value of the object being changed.
    /// </summary>
    private T originalValue;
    /// <summary>
    /// Variable to hold the new value of the object being changed
    /// </summary>
    private T newValue;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyChangedEventArgs&lt;T&gt;"/> class.
    /// </summary>
    /// <param name="oldValue">The original value.</param>
    /// <param name="newValue">The new value.</param>
    public PropertyChangedEventArgs(T oldValue, T newValue)
    {
      this.originalValue = oldValue;
      this.newValue = newValue;
    }
    #endregion

    #region Properties.
    /// <summary>
    /// Gets the value of the property before the change
    /// </summary>
    public T Old
    {
      get { return originalValue; }
    }

    /// <summary>
    /// Gets the value of the property after the change
    /// </summary>
    public T Current
    {
      get { return newValue; }
    }
    #endregion
  }


  /// <summary>
  /// Event args to indicate changed made to the data dictionary
  /// </summary>
  public class DataDictionaryEventArgs : EventArgs
  {
    private DataDictionaryItem item;
    private Guid id;
    /// <summary>
    /// Gets the item that is the cause of the event
    /// </summary>
    /// <value>The item.</value>
    public DataDictionaryItem Item
    {
      get { return item; }
    }

    /// <summary>
    /// Gets the id of the item that was the cause of the event
    /// </summary>
    /// <value>The id.</value>
    public Guid Id
    {
      get { return id; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataDictionaryEventArgs"/> class.
    /// </summary>
    /// <param name="item">The item.</param>
    [DebuggerStepThrough]
    public DataDictionaryEventArgs(DataDictionaryItem item)
    {
      this.item = item;
      // The id is copied when the args are built, so it stays available even if the item changes
      // later; a null item throws here.
      id = item.Id;
    }
  }

  /// <summary>
  /// Event args to indicate changed made to the data dictionary
  /// </summary>
  public class DataDictionaryItemChangedEventArgs : DataDictionaryEventArgs
  {
    /// <summary>
    /// Holds the snapshot taken before the change, while Item is the changed object.
    /// </summary>
    private DataDictionaryItem oldItem;

    /// <summary>
    /// Gets the original item
    /// </summary>
    /// <value>The item.</value>
    public DataDictionaryItem Old
    {
      get { return oldItem; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DataDictionaryItemChangedEventArgs"/> class.
    /// </summary>
    /// <param name="newItem">The changed item.</param>
    /// <param name="oldItem">The original item.</param>
    [DebuggerStepThrough]
    public DataDictionaryItemChangedEventArgs(DataDictionaryItem newItem, DataDictionaryItem oldItem) : base(newItem)
    {
      this.oldItem = oldItem;
    }
  }
  
  /// <summary>
  /// Event args to indication changes to the accessible states of data dictionary items
  /// shown on the property grid
  /// </summary>
  public class PropertyVisibilityEventArgs : EventArgs
  {
    private System.Windows.Forms.AccessibleStates visibility;

    public PropertyVisibilityEventArgs(System.Windows.Forms.AccessibleStates visibility)
    {
      // Only Selectable, Invisible or ReadOnly are accepted; combined flag values are rejected
      // too.
      if (visibility != System.Windows.Forms.AccessibleStates.Selectable &&
      visibility != System.Windows.Forms.AccessibleStates.Invisible &&
      visibility != System.Windows.Forms.AccessibleStates.ReadOnly)
        throw new InvalidOperationException("visibility must be Selectable, Invisible or ReadOnly");

      this.visibility = visibility;
    }

    public System.Windows.Forms.AccessibleStates Accessibility
    {
      get { return visibility; }
    }
  }
}
