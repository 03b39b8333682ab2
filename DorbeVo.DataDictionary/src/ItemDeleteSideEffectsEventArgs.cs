using System;
using System.Collections.Generic;
using System.Text;

namespace DorbeVo.DataDictionary
{
  /// <summary>
  /// Used by events to get a list of side effects of deleting an item
  /// </summary>
  public class ItemDeleteSideEffectsEventArgs : EventArgs
  {
    /// <summary>
    /// Messages are grouped by the affected item, and each item keeps only distinct messages.
    /// </summary>
    private Dictionary<DataDictionaryItem, List<string>> messages;
    private DDLabeledItem deletedItem;
    /// <summary>
    /// Deletion is allowed unless a handler sets CanDelete to false.
    /// </summary>
    private bool deletable = true;
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ItemDeleteSideEffectsEventArgs"/> class.
    /// </summary>
    public ItemDeleteSideEffectsEventArgs(DDLabeledItem deletedItem)
    {
      messages = new Dictionary<DataDictionaryItem, List<string>>();
      this.deletedItem = deletedItem;
    }
    #endregion
    #region Methods

    public void Add(DataDictionaryItem item, string message)
    {
      StringBuilder newMessage = new StringBuilder(message);
      // The placeholder {item} in each message is replaced with the deleted item's name.
      newMessage.Replace("{item}", deletedItem.Name);
      List<string> items;
      if (!messages.TryGetValue(item, out items))
      {
        items = new List<string>();
        messages.Add(item, items);
      }
      string msg = newMessage.ToString();
      // The same message added twice for one item is kept only once, because the check runs after
      // substitution.
      if (!items.Contains(msg))
        items.Add(msg);
    }
    #endregion
    #region Properties
    /// <summary>
    /// Gets the side effect messages for each affected item.
    /// </summary>
    /// <value>The messages per item.</value>
    public Dictionary<DataDictionaryItem, List<string>> MessageList
    {
      get { return messages; }
    }

    /// <summary>
    /// Gets the item being deleted.
    /// </summary>
    /// <value>The item.</value>
    public DataDictionaryItem Item
    {
      get { return deletedItem; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="ItemDeleteSideEffectsEventArgs"/> is deletable.
    /// </summary>
    /// <value><c>true</c> if deletable; otherwise, <c>false</c>.</value>
    public bool CanDelete
    {
      get { return deletable; }
      set { deletable = value; }
    }
    #endregion
  }
}
