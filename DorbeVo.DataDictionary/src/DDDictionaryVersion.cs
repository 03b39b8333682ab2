/*
 * Represents one numbered, described version entry of a data dictionary and stores it as a
 * DictionaryVersions record in the dictionary's physical file. A new entry takes the next number
 * from the dictionary's version list, and a loaded entry takes its number from the record. The
 * number is set only during construction. Description changes go through the touch calls, and the
 * Do methods map the item to records for delete, insert and update.
 */
using System;


using DorbeVo.DataDictionary;

namespace DorbeVo.DataDictionary
{
  public class DDDictionaryVersion : DataDictionaryItem
  {
    private int version;
    private string versionDescription;

    public DDDictionaryVersion(DataDictionaryItem parent) : base(parent)
    {
      // The number comes from the first entry of the dictionary's Versions. If that entry holds
      // version 3, this one becomes 4; an empty list starts at 1.
      if (DataDictionary.Versions.Count == 0)
        version = 1;
      else
        version = DataDictionary.Versions[0].version + 1;
    }
    public DDDictionaryVersion(DataDictionaryItem parent, Guid id, int versionNumber, string description, Audit audit) : base(parent, id, audit)
    {
      version = versionNumber;
      versionDescription = description;
    }

    public DDDictionaryVersion(DataDictionaryItem parent, DictionaryVersions.Record record) : base(parent, Convert.ToGuid(record.IdDictVersion), record.Audit)
    {
      // The record's values are loaded while touching is suspended.
      SuspendTouching();
      FromRecord(record);
      EnableTouching();
    }

    #region Proporties
    public int VersionNumber
    {
      get { return version; }
    }

    public string Description
    {
      get { return versionDescription; }
      set 
      {
        // A copy is taken before the change and handed to Touch afterwards. Assigning the same
        // text does nothing.
        if (value != versionDescription)
        {
          DataDictionaryItem copy = GetTouchCopy();
          versionDescription = value;
          Touch(copy);
        }
      }
    }

    public override int CompareTo(DataDictionaryItem other)
    {
      // Any other item type throws InvalidCastException; versions order by number.
      DDDictionaryVersion version = (DDDictionaryVersion) other;
      return VersionNumber.CompareTo(version.VersionNumber);
    }

    public override DictionaryItemType ItemType
    {
      get { return DictionaryItemType.DictionaryVersion; }
    }
    protected override void AssignFrom(DataDictionaryItem itemCopied)
    {
      throw new NotSupportedException();
    }

    private void FromRecord(DictionaryVersions.Record record)
    {
      // Trailing blanks in the stored text are trimmed off.
      versionDescription = record.Description.ToString().TrimEnd();
      version = record.VersionNumber;
      OnDisk = true;
    }

    private DictionaryVersions.Record ToRecord()
    {
      DictionaryVersions.Record record = new DictionaryVersions.Record();
      record.Description = Convert.ToClaString(Description);
      record.IdDictVersion = Convert.ToClaString(Id);
      record.VersionNumber = VersionNumber;
      Audit.ToAuditGroup(record.Audit);
      return record;
    }
    #endregion

    #region Db Methods
    protected override void DoDelete()
    {
      this.DataDictionary.PhysicalFile.DictionaryVersions.Delete(Convert.ToClaString(Id));
      OnRemoved();
    }

    protected override void DoInsert()
    {
      DictionaryVersions.Record record = ToRecord();

      DataDictionary.PhysicalFile.DictionaryVersions.Insert(record);
      OnDisk = true;
    }

    protected override void DoUpdate()
    {
      // An entry that was never inserted is not written.
      if (OnDisk)
      {
        DictionaryVersions.Record record = ToRecord();
        DataDictionary.PhysicalFile.DictionaryVersions.Update(record);
      }
    }

    protected internal override IndexedDataDictionaryTable Table
    {
      // This item has no indexed table, so reading this property always throws.
      get { throw new InvalidOperationException(); }
    }
    #endregion

    public override string TypeName
    {
      get { return "DictionaryVersion"; }
    }

  }
}
