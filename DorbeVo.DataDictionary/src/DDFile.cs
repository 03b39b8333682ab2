/*
 * Models one dictionary table: its driver and file attributes, and the keys, triggers, aliases and
 * relations that belong to it, each loaded from the dictionary's physical store the first time it
 * is asked for. Property setters record every change through a GetTouchCopy/Touch pair. Changing
 * the driver first lists, then applies, the side effects on fields and keys. Loading goes through
 * FromRecord and saving through ToRecord and DoInsert. The file can be emitted as a FILE structure
 * or as XML. Callers reach it through the ITable interface, which resolves columns and keys by
 * name, by id or by prefixed name.
 */
#region Using directives

using System;
using System.Xml;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.Core;
using DorbeVo.DataDictionary.Design;

#endregion

namespace DorbeVo.DataDictionary
{
  /// <summary>
  /// Description of Table.
  /// </summary>
  public class DDFile : DDBaseFile, ITable
  {

    #region StringFields

    /// <summary>
    /// Holds the statistics format string from the resource service. It is fetched on first use and
    /// then shared by every DDFile.
    /// </summary>
    private static string _StatisticsInformationDDFile;

    #endregion

    /// <summary>
    /// Called from every constructor and from SetupForCopy. The key loader is stored before Keys is
    /// touched, because the Keys getter copies the callback into the list when it creates it.
    /// Subscribing to ContentChanged keeps the cached primary and unique keys in step with the key
    /// list.
    /// </summary>
    private void Init()
    {
      InitKeysCallBack = new BaseDataDictionaryItemList<DDKey>.InitListCallBackHandler(InitKeys);
      Keys.ContentChanged += OnKeysContentChanged;
    }

    /// <summary>
    /// Clears both key caches so the next PrimaryKey or PrimaryOrUniqueKey read rescans Keys.
    /// </summary>
    private void OnKeysContentChanged(object sender, EventArgs e)
    {
      _PrimaryKey = null;
      _PrimaryOrUniqueKey = null;
    }

    /// <summary>
    /// Builds a file with no parent, clears both stored init callbacks and sets the label without
    /// uniqueness checks.
    /// </summary>
    public static DDFile GetNewEmptyFile(string label)
    {
      DDFile newFile = new DDFile(null);
      newFile.InitFieldsCallBack = null;
      newFile.InitKeysCallBack = null;
      newFile.SetLabelUnchecked(label);
      return newFile;
    }

    public DDFile(DataDictionaryItem parent)
      : base(parent)
    {
      Init();
    }

    protected DDFile(DataDictionaryItem parent, Guid id, AuditGroup audit)
      : base(parent, id, audit)
    {
      Init();
    }

    public DDFile(DataDictionaryItem parent, Tables.Record record)
      : base(parent, record)
    {
      Init();
    }

    /// <summary>
    /// RelationsCount is only updated while Relations is enumerated, so this string shows the count
    /// from the last full pass (0 before any pass).
    /// </summary>
    public override string StatisticsInformation
    {
    get
    {
      if (_StatisticsInformationDDFile == null)
      {
        _StatisticsInformationDDFile = ResourceService.GetString("DorbeVo.DataDictionary.AuditViewer.Statistics.DDFile");
      }
      return string.Format(_StatisticsInformationDDFile, FC.AllFieldsCount, Keys.Count, RelationsCount, Triggers.Count, Aliases.Count, Size);
      }
    }

    /// <summary>
    /// The key loader is kept here until the key list exists. Keys then copies it into the list
    /// when that list is first created.
    /// </summary>
    private BaseDataDictionaryItemList<DDKey>.InitListCallBackHandler keyListInitCallBack = null;
    private UniqueDataDictionaryItemList<DDKey> keyList = null;
    /// <summary>
    /// This setter only stores the handler. It reaches a list only if Keys has not yet created one.
    /// </summary>
    public virtual BaseDataDictionaryItemList<DDKey>.InitListCallBackHandler InitKeysCallBack
    {
      set
      {
        keyListInitCallBack = value;
      }
    }
    /// <summary>
    /// The list is created lazily with this file as owner, and its content is loaded through the
    /// stored callback.
    /// </summary>
    public virtual UniqueDataDictionaryItemList<DDKey> Keys
    {
      get
      {
        if (keyList == null)
        {
          keyList = new UniqueDataDictionaryItemList<DDKey>(this);
          keyList.InitCallBack = keyListInitCallBack;
        }
        return keyList;
      }
    }
  
    /// <summary>
    /// The key's label is the list entry's name, so adding a second key under the same label
    /// depends on how the unique list handles it.
    /// </summary>
    public void AddKey(DDKey k)
    {
      Keys.Add(k.Label, k);
    }

    /// <summary>
    /// Reads relation records for one side: parentFile true fetches relations where this table is
    /// the parent, false where it is the child. A copied table (CopiedFromId set) reads its
    /// source's relations. Each record becomes a DDRelation, and only relations not already in the
    /// dictionary-wide pool are added to the pool and to added. Duplicates are disposed, and
    /// records whose ids no longer resolve (IdNotFoundException) are skipped. Pool tracking is
    /// switched off for these adds, and PushKeepTrack/PopKeepTrack must stay paired.
    /// </summary>
    private void InitRelationsPart(bool parentFile, List<DDRelation> added)
    {
      Relations.Record[] relations = null;
      // A copy shares its source's relations, so the lookup uses the source id whenever one was
      // recorded.
      Guid actualId = CopiedFromId == Guid.Empty ? Id : CopiedFromId;
      DataDictionary.PhysicalFile.Relations.Fetch(ref relations, actualId.ToClaString(), parentFile, (this is DDAlias || CopiedFromId != Guid.Empty));
      DataDictionary.RelationsPool.PushKeepTrack(false);
      foreach (Relations.Record relRecord in relations)
      {
        try
        {
          DDRelation relation = new DDRelation(DataDictionary, relRecord);
          if (!DataDictionary.RelationsPool.Contains(relation))
          {
            added.Add(relation);
            DataDictionary.RelationsPool.Add(relation);
          }
          else
          {
            relation.Dispose();
          }
        }
        catch (IdNotFoundException)
        {
        }
      }
      DataDictionary.RelationsPool.PopKeepTrack();
    }

    /// <summary>
    /// Loads parent-side and child-side relations into the shared pool. InitKeyEvents runs only
    /// after both passes, on relations that are new to the pool, so each one is hooked once even if
    /// it links this table to itself. SetInFile is then applied to every field.
    /// </summary>
    internal void InitRelations()
    {
      List<DDRelation> added = new List<DDRelation>();
      InitRelationsPart(true, added);
      InitRelationsPart(false, added);
      foreach (DDRelation r in added)
      {
        r.InitKeyEvents();
      }
      SetInFile();
    }

    /// <summary>
    /// Counted while Relations is enumerated. It stays 0 until something walks Relations, and a
    /// partial enumeration leaves a partial count.
    /// </summary>
    private int _RelationsCount = 0;
    public int RelationsCount
    {
      get {return _RelationsCount;}
    }

    /// <summary>
    /// Lazily loads relations once per instance, then filters the dictionary-wide pool for
    /// relations whose parent or child equals this file. Equals also matches copies by
    /// CopiedFromId. Each enumeration resets and recounts RelationsCount. Without a DataDictionary
    /// it yields nothing.
    /// </summary>
    public IEnumerable<DDRelation> Relations
    {
      get
      {
        if (DataDictionary != null)
        {
          if (!relationsInited)
          {
            relationsInited = true;
            InitRelations();
          }
          _RelationsCount = 0;
          foreach (DDRelation rel in DataDictionary.RelationsPool)
          {
            if (Equals(rel.ParentFile) || Equals(rel.ChildFile))
            {
              ++_RelationsCount;
              yield return rel;
            }
          }
        }
      }
    }

    /// <summary>
    /// Finds the relation, in either direction, between this table and the table with the given id.
    /// Returns null if none.
    /// </summary>
    private DDRelation Relation(Guid relatedTableId)
    {
      foreach (DDRelation rel in Relations)
      {
        if (rel.ParentFile.Id == Id && rel.ChildFile.Id == relatedTableId ||
            rel.ChildFile.Id == Id && rel.ParentFile.Id == relatedTableId)
        {
          return rel;
        }
      }

      return null;
    }

    /// <summary>
    /// Same as the id overload, but matches the other table's name without regard to case.
    /// </summary>
    private DDRelation Relation(string relatedTableName)
    {
      foreach (DDRelation rel in Relations)
      {
        if (rel.ParentFile.Id == Id && rel.ChildFile.Name.Equals(relatedTableName, StringComparison.OrdinalIgnoreCase) ||
            rel.ChildFile.Id == Id && rel.ParentFile.Name.Equals(relatedTableName, StringComparison.OrdinalIgnoreCase))
        {
          return rel;
        }
      }

      return null;
    }

    /// <summary>
    /// Yields this file's relations first, then those of each alias, so a relation may appear more
    /// than once if it touches both.
    /// </summary>
    public IEnumerable<DDRelation> AllRelations
    {
    get
    {
      foreach (DDRelation rel in Relations)
      {
        yield return rel;
      }
      foreach (DDAlias alias in Aliases)
      {
        foreach (DDRelation rel in alias.Relations)
        {
          yield return rel;
        }
      }
    }
    }

    /// <summary>
    /// Builds a non-owning, untracked list of the tables on the other side of each relation. When
    /// this file is the parent, the child is added unless it is null. When this file is not the
    /// parent, the parent is added.
    /// </summary>
    public UniqueDataDictionaryItemList<DDFile> RelatedFiles
    {
      get
      {
        UniqueDataDictionaryItemList<DDFile> files = new UniqueDataDictionaryItemList<DDFile>(Parent);
        files.IsOwner = false;
        files.KeepTrack = false;
        foreach (DDRelation rel in Relations)
        {
          if (!Equals(rel.ParentFile))
          {
            files.Add(rel.ParentFile);
          }
          else if (rel.ChildFile != null)
          {
            files.Add(rel.ChildFile);
          }
        }
        return files;
      }
    }

    /// <summary>
    /// Like RelatedFiles, but a child table is included only when the relation also has a child
    /// key. Parent tables are always included.
    /// </summary>
    public UniqueDataDictionaryItemList<DDFile> RelatedFilesWithKey
    {
      get
      {
        UniqueDataDictionaryItemList<DDFile> files = new UniqueDataDictionaryItemList<DDFile>(Parent);
        files.IsOwner = false;
        files.KeepTrack = false;
        foreach (DDRelation rel in Relations)
        {
          if (!Equals(rel.ParentFile))
          {
            files.Add(rel.ParentFile);
          }
          else if (rel.ChildFile != null && rel.ChildKey != null)
          {
            files.Add(rel.ChildFile);
          }
        }
        return files;
      }
    }

    private bool relationsInited = false;
    /// <summary>
    /// Set in FromRecord from the physical store, so HasTriggers can answer without loading the
    /// trigger list.
    /// </summary>
    private bool offlineHasTriggers = false;
    /// <summary>
    /// Uses the stored flag until the trigger list has been created. After that it counts the
    /// loaded triggers.
    /// </summary>
    public bool HasTriggers
    {
      get { return triggerList == null ? offlineHasTriggers : Triggers.Count > 0; }
    }

    private UniqueDataDictionaryItemList<DDTrigger> triggerList = null;
    /// <summary>
    /// Lazily created, and filled by InitTriggers. The global data trigger is kept apart from this
    /// list.
    /// </summary>
    public UniqueDataDictionaryItemList<DDTrigger> Triggers
    {
      get
      {
        if (triggerList == null)
        {
          triggerList = new UniqueDataDictionaryItemList<DDTrigger>(this);
          triggerList.InitCallBack = new BaseDataDictionaryItemList<DDTrigger>.InitListCallBackHandler(InitTriggers);
        }
        return triggerList;
      }
    }

    private DDTrigger globalDataTrigger = null;
    /// <summary>
    /// Loading the triggers may set globalDataTrigger from a stored record, so it is checked again
    /// after ForceInit. If still absent, a new empty GlobalData trigger is created, and its changes
    /// bubble up through ChildChanged.
    /// </summary>
    public DDTrigger DataOnlyTrigger
    {
      get
      {
        if (globalDataTrigger == null)
        {
          Triggers.ForceInit();
          if (globalDataTrigger == null)
          {
            globalDataTrigger = new DDTrigger(this, TriggerType.GlobalData);
            globalDataTrigger.ItemChanged += ChildChanged;
            globalDataTrigger.PrepareEmptyNew();
          }
        }
        return globalDataTrigger;
      }
    }

    /// <summary>
    /// Lists every TriggerType except GlobalData that no trigger in Triggers uses yet. Each
    /// candidate value is compared against every loaded trigger's type.
    /// </summary>
    public List<EnumHolder<TriggerType>> AvailableTriggers
    {
      get
      {
        List<EnumHolder<TriggerType>> availTriggers = new List<EnumHolder<TriggerType>>();
        bool alreadyDefined = false;
        foreach (int val in Enum.GetValues(typeof(TriggerType)))
        {
          if (val == (int)TriggerType.GlobalData) continue;
          alreadyDefined = false;
          foreach (DDTrigger trig in Triggers)
          {
            if ((int)trig.Type.Value == val)
            {
              alreadyDefined = true;
              break;
            }
          }
          if (!alreadyDefined)
          {
            availTriggers.Add(EnumHolder<TriggerType>.GetEnumHolder((TriggerType)val));
          }
        }
        return availTriggers;
      }
    }

    private UniqueDataDictionaryItemList<DDAlias> aliasList = null;
    /// <summary>
    /// Lazily created, and filled by InitAliases.
    /// </summary>
    public UniqueDataDictionaryItemList<DDAlias> Aliases
    {
      get
      {
        if (aliasList == null)
        {
          aliasList = new UniqueDataDictionaryItemList<DDAlias>(this);
          aliasList.InitCallBack = new BaseDataDictionaryItemList<DDAlias>.InitListCallBackHandler(InitAliases);
        }
        return aliasList;
      }
    }

    /// <summary>
    /// One-based position of this table within the parent dictionary's Tables list. The parent must
    /// be a DDDataDictionary or the cast throws.
    /// </summary>
    public override int Order
    {
      get
      {
        return ((DDDataDictionary)Parent).Tables.IndexOf(this) + 1;
      }
    }

    /// <summary>
    /// Dry run of ChangeDriver: it mirrors each step but only records the messages that would
    /// result, and changes nothing itself. Returns null when nothing would be affected, otherwise
    /// the message list per item.
    /// </summary>
    public Dictionary<DataDictionaryItem, List<string>> DriverChangeList(FileDriver newDriver)
    {
      ItemDeleteSideEffectsEventArgs deleteSideEffects = new ItemDeleteSideEffectsEventArgs(this);

      if (Encrypt == true && !newDriver.CanHaveEncryptAttribute)
      {
        deleteSideEffects.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.File.DriverChange.Encrypt"));
      }
      if (OEM == true && !newDriver.CanHaveOEMAttribute)
      {
        deleteSideEffects.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.File.DriverChange.OEM"));
      }
      if (!string.IsNullOrEmpty(OwnerName) && !newDriver.CanHaveOwnerAttribute)
      {
        deleteSideEffects.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.File.DriverChange.Owner"));
      }
      if (Reclaim == true && !newDriver.CanHaveReclaimAttribute)
      {
        deleteSideEffects.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.File.DriverChange.Reclaim"));
      }
      foreach (DDField field in Fields)
      {
        field.DriverChangeEffects(deleteSideEffects, newDriver);
      }
      // Example: with 3 blobs and 2 memos and a driver allowing 3, the count starts at 2. The loop
      // walks fields from the end and reports the last two BLOB or MEMO fields.
      if (Blobs + Memos > newDriver.Base.MaxMemos)
      {
        UniqueDataDictionaryItemList<DDField> ff = Fields;
        for (int blobalizeFieldsCount = Blobs + Memos - newDriver.Base.MaxMemos, i = ff.Count - 1; i >= 0 && blobalizeFieldsCount > 0; --i)
        {
          DDField field = ff[i];
          if (field.IsBLOBorMEMO)
          {
            field.ChangingMemoToString(deleteSideEffects, newDriver);
            --blobalizeFieldsCount;
          }
        }
      }
      // Example: record size 6000 and a limit of 4000 gives dif 2000. Going backwards, a 1500-byte
      // field leaves 500, then an 800-byte field brings dif to 0 and stops the loop. The
      // comparison before subtracting keeps the unsigned value from wrapping.
      if (FC.Size > newDriver.Base.MaxRecordLength)
      {
        ulong dif = FC.Size - newDriver.Base.MaxRecordLength;
        for (int i = Fields.Count - 1; i >= 0 && dif > 0; --i)
        {
          DDField field = Fields[i];
          if (!field.IsBLOBorMEMO)
          {
            deleteSideEffects.Add(this, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.Field.Deleted"), newDriver.Base.MaxRecordLength));
            dif = field.FieldSize >= dif ? 0 : dif - field.FieldSize;
            field.DoRemoveSideEffects(deleteSideEffects);
          }
        }
      }
      foreach (DDKey key in Keys)
      {
        key.DriverChangeEffects(deleteSideEffects, newDriver);
      }
      // Keys from position newDriver.Keys onward are reported as removed. For example, 10 keys
      // under a 8-key driver report keys 8 and 9.
      if (Keys.Count > newDriver.Keys)
      {
        for (int i = newDriver.Keys; i < Keys.Count; ++i)
        {
          DDKey key = Keys[i];
          deleteSideEffects.Add(key, ResourceService.GetString("DorbeVo.DataDictionary.KeyComponent.Key.Delete"));
          key.DoRemoveSideEffects(deleteSideEffects);
        }
      }
      return deleteSideEffects.MessageList.Count == 0 ? null : deleteSideEffects.MessageList;
    }

    /// <summary>
    /// Applies the changes that DriverChangeList predicts. It clears attributes the driver cannot
    /// hold, converts surplus BLOB/MEMO fields to strings, deletes trailing fields until the record
    /// fits, and deletes surplus keys. The new driver is then stored and the table saved. Failures
    /// of the two caught exception types during that save are ignored.
    /// </summary>
    private void ChangeDriver(FileDriver newDriver)
    {
      if (Encrypt == true && !newDriver.CanHaveEncryptAttribute)
      {
        Encrypt = false;
      }
      if (OEM == true && !newDriver.CanHaveOEMAttribute)
      {
        OEM = false;
      }
      if (!string.IsNullOrEmpty(OwnerName) && !newDriver.CanHaveOwnerAttribute)
      {
        OwnerName = string.Empty;
      }
      if (Reclaim == true && !newDriver.CanHaveReclaimAttribute)
      {
        Reclaim = false;
      }
      foreach (DDField field in Fields)
      {
        field.DriverChangedTo(newDriver);
      }
      if (Blobs + Memos > newDriver.Base.MaxMemos)
      {
        UniqueDataDictionaryItemList<DDField> ff = Fields;
        // Surplus BLOB/MEMO fields are taken from the end. A MEMO keeps its character count as a
        // STRING, and a BLOB becomes a 255-character STRING. Each field is saved straight away.
        for (int blobalizeFieldsCount = Blobs + Memos - newDriver.Base.MaxMemos, i = ff.Count - 1; i >= 0 && blobalizeFieldsCount > 0; --i)
        {
          DDField field = ff[i];
          if (field.IsBLOBorMEMO)
          {
            field.ChangeDataType(FieldType.STRING, field.ActualDataType == FieldType.MEMO ? field.ActualCharacters : 255, newDriver);
            field.Update();
            --blobalizeFieldsCount;
          }
        }
      }
      if (FC.Size > newDriver.Base.MaxRecordLength)
      {
        // Uses the same size walk as DriverChangeList, but deletes the non-BLOB/MEMO fields it
        // passes over.
        ulong dif = FC.Size - newDriver.Base.MaxRecordLength;
        for (int i = Fields.Count - 1; i >= 0 && dif > 0; --i)
        {
          DDField field = Fields[i];
          if (!field.IsBLOBorMEMO)
          {
            dif = field.FieldSize >= dif ? 0 : dif - field.FieldSize;
            field.Delete();
          }
        }
      }
      foreach (DDKey key in Keys)
      {
        key.DriverChangedTo(newDriver);
      }
      if (Keys.Count > newDriver.Keys)
      {
        // Deletion runs from the last key down to index newDriver.Keys, so removing a key never
        // shifts a key still waiting to be deleted.
        for (int i = Keys.Count - 1; i >= newDriver.Keys; --i)
        {
          DDKey key = Keys[i];
          key.Delete();
        }
      }
      driver = newDriver;
      try
      {
        Update();
      }
      catch (Clarion.RTL.InvalidClarionFileOperationException) 
      {
      }
      catch (InvalidOperationException) 
      {
      }
   }

    /// <summary>
    /// Setting null or the same instance does nothing. When no driver is stored yet, as during
    /// FromRecord loading, the new driver is stored without conversion. Otherwise ChangeDriver
    /// converts the table first. Either way the change is recorded through Touch.
    /// </summary>
    public virtual FileDriver FileDriver
    {
      get { return driver; }
      set
      {
        if (value != null && !ReferenceEquals(driver, value))
        {
          bool quiet = driver == null;
          DataDictionaryItem copy = GetTouchCopy();
          if (!quiet)
          {
            // The conversion runs while the old driver is still set; the new one is stored
            // before the table is written.
            ChangeDriver(value);
          }
          driver = value;
          Touch(copy);
        }
      }
    }

    /// <summary>
    /// Returns false without changing anything when the driver registry does not know the name.
    /// </summary>
    public bool SetFileDriver(string driverName)
    {
      // Verify driver name entered is in the ASL
      Clarion.ASL.IASLFileDriver tempDriver = Clarion.ASL.FileDriverRegistry.GetFileDriver(driverName);
      // If driverName found, then set File driver for table entry
      if (tempDriver != null)
      {
        FileDriver = DorbeVo.DataDictionary.FileDriver.Instance(driverName, true);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Throws if no driver has been set.
    /// </summary>
    public string FileDriverName { get { return FileDriver.Name; } }

    private FileDriver driver;
    private string driverString = null;
    /// <summary>
    /// Every attribute setter below follows the same pattern: only a real change is applied, and
    /// the snapshot from GetTouchCopy is taken before assignment so Touch can compare old and new.
    /// </summary>
    public virtual string DriverOptions
    {
      get { return driverString; }
      set
      {
        if (driverString != value)
        {
          DataDictionaryItem copy = GetTouchCopy();
          driverString = value;
          Touch(copy);
        }
      }
    }

    private string owner = null;
    public virtual string OwnerName
    {
      get { return owner; }
      set
      {
        if (owner != value)
        {
          DataDictionaryItem copy = GetTouchCopy();
          owner = value;
          Touch(copy);
        }
      }
    }

    private string name = null;
    /// <summary>
    /// An empty name is refused while aliases exist, raising InvalidItemException. FromRecord
    /// relies on this exception to repair stored data.
    /// </summary>
    public string FullPathName
    {
      get { return name; }
      set
      {
        if (name != value)
        {
          if (string.IsNullOrEmpty(value) && Aliases.Count > 0)
          {
            throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Exception.Table.AliasesExist"), "FullPathName");
          }

          DataDictionaryItem copy = GetTouchCopy();
          name = value;
          Touch(copy);
        }
        name = value;
      }
    }

    private bool createAttribute = true;
    public virtual bool Create
    {
      get { return createAttribute; }
      set
      {
        if (createAttribute != value)
        {
          DataDictionaryItem copy = GetTouchCopy();
          createAttribute = value;
          Touch(copy);
        }
      }
    }

    private bool reclaimAttribute = false;
    public virtual bool Reclaim
    {
      get { return reclaimAttribute; }
      set
      {
        if (reclaimAttribute != value)
        {
          DataDictionaryItem copy = GetTouchCopy();
          reclaimAttribute = value;
          Touch(copy);
        }
      }
    }

    private bool encryptAttribute = false;
    public virtual bool Encrypt
    {
      get { return encryptAttribute; }
      set
      {
        if (encryptAttribute != value)
        {
          DataDictionaryItem copy = GetTouchCopy();
          encryptAttribute = value;
          Touch(copy);
        }
      }
    }

    /// <summary>
    /// Public delegate fields: handlers are invoked after the new value is stored and before Touch,
    /// so they see the new value.
    /// </summary>
    public EventHandler OEMChanged = null;

    private bool oemAttribute = false;
    public virtual bool OEM
    {
      get { return oemAttribute; }
      set
      {
        if (oemAttribute != value)
        {
          DataDictionaryItem copy = GetTouchCopy();
          oemAttribute = value;
          if (OEMChanged != null) OEMChanged(this, null);
          Touch(copy);
        }
      }
    }

    public EventHandler LocaleChanged = null;

    private int localeAttribute = 0;
    public virtual int Locale
    {
      get { return localeAttribute; }
      set
      {
        if (localeAttribute != value)
        {
          DataDictionaryItem copy = GetTouchCopy();
          localeAttribute = value;
          if (LocaleChanged != null) LocaleChanged(this, null);
          Touch(copy);
        }
      }
    }

    public EventHandler CodePageChanged = null;

    private int codePageAttribute = 0;
    public virtual int CodePage
    {
      get { return codePageAttribute; }
      set
      {
        if (codePageAttribute != value)
        {
          DataDictionaryItem copy = GetTouchCopy();
          codePageAttribute = value;
          if (CodePageChanged != null) CodePageChanged(this, null);
          Touch(copy);
        }
      }
    }
    
    public EventHandler ThreadedChanged = null;

    private bool threadedAttribute = false;
    public bool Threaded
    {
      get { return threadedAttribute; }
      set
      {
        if (threadedAttribute != value)
        {
          DataDictionaryItem copy = GetTouchCopy();
          threadedAttribute = value;
          if (ThreadedChanged != null) ThreadedChanged(this, null);
          Touch(copy);
        }
      }
    }

    private bool bindAttribute = false;
    public virtual bool IsBindable
    {
      get { return bindAttribute; }
      set
      {
        if (bindAttribute != value)
        {
          DataDictionaryItem copy = GetTouchCopy();
          bindAttribute = value;
          Touch(copy);
        }
      }
    }

    /// <summary>
    /// Loader for the key list, passed in through InitKeysCallBack. It does nothing without a
    /// DataDictionary. Records are fetched by this table's id, and each key is wired to
    /// ChildChanged. Tracking is off for these adds and restored by PopKeepTrack.
    /// </summary>
    private void InitKeys()
    {
      Keys.Record[] records = null;
      if (DataDictionary != null)
      {
        DataDictionary.PhysicalFile.Keys.Fetch(ref records, Id.ToClaString());

        using (new Tracer(this, "Loading keys for ", false)) 
        {
          keyList.PushKeepTrack(false);
          foreach (Keys.Record keyRecord in records)
          {
            DDKey keyObj = new DDKey(this, keyRecord);
            keyList.Add(keyObj);
            keyObj.ItemChanged += ChildChanged;
          }
          keyList.PopKeepTrack();
        }
      }
    }

    /// <summary>
    /// A record whose type is above GlobalData goes into the trigger list. A record of GlobalData
    /// type or lower becomes globalDataTrigger, and if several such records exist the last one read
    /// wins.
    /// </summary>
    private void InitTriggers()
    {
      Triggers.Record[] records = null;
      if (DataDictionary != null)
      {
        DataDictionary.PhysicalFile.Triggers.Fetch(ref records, Id.ToClaString());

        using (new Tracer(this, "Loading triggers for ", false))
        {
          triggerList.PushKeepTrack(false);
          DDTrigger childObj;
          foreach (Triggers.Record childRecord in records)
          {
            childObj = new DDTrigger(this, childRecord);
            childObj.ItemChanged += ChildChanged;
            if (childRecord.Type > (byte)TriggerType.GlobalData)
            {
              triggerList.Add(childObj);
            }
            else
            {
              globalDataTrigger = childObj;
            }
          }
          triggerList.PopKeepTrack();
        }
      }
    }

    /// <summary>
    /// Loads aliases and repairs duplicate labels. A clashing label gets "_Copy" appended until the
    /// Label setter stops throwing NotUniqueException, for example "Cust" → "Cust_Copy" →
    /// "Cust_Copy_Copy". The rename is reported as an upgrade change, and the renamed alias is
    /// saved unless the dictionary is read-only.
    /// </summary>
    private void InitAliases()
    {
      if (DataDictionary == null)
      {
        return;
      }
      Aliases.Record[] records = null;
      DataDictionary.PhysicalFile.Aliases.Fetch(ref records, Id.ToClaString());
      using (new Tracer(this, "Loading " + records.Length.ToString() + " Aliases for ", false))
      {
        DDAlias childObj;
        aliasList.PushKeepTrack(false);        
        foreach (Aliases.Record childRecord in records)
        {
          childObj = new DDAlias(this, childRecord);
          childObj.ItemChanged += ChildChanged;
          bool duplicate = aliasList.Contains(childObj.Label, childObj);
          if (duplicate)
          {
            string baseLabel = childObj.Label;
            string tmpLabel = baseLabel;
            bool resolvedLabel = false;
            while (!resolvedLabel)
            {
              tmpLabel += "_Copy";
              try
              {
                childObj.Label = tmpLabel;
                resolvedLabel = true;
              }
              catch (NotUniqueException)
              {
              }
            }
            DataDictionary.UpgradeCausedChange(this,
              string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Change.LabelChanged"), childObj.Label),
              ResourceService.GetString("DorbeVo.DataDictionary.Change.AliasDuplicated"));
          }
          aliasList.Add(childObj);
          if (duplicate && !DataDictionary.ReadOnly)
          {
            childObj.Update();
          }
        }
        aliasList.PopKeepTrack();
      }
    }

    /// <summary>
    /// Called after relations load so every field runs its own SetInFile step.
    /// </summary>
    internal void SetInFile()
    {
      foreach (DDField field in Fields)
      {
        field.SetInFile();
      }
    }

    /// <summary>
    /// Assigning through the FileDriver property means a driver copied onto an existing file runs
    /// the full conversion.
    /// </summary>
    protected override void AssignFrom(DataDictionaryItem itemCopied)
    {
      base.AssignFrom(itemCopied);
      DDFile _from = (DDFile)itemCopied;
      FileDriver = _from.FileDriver;
    }

    /// <summary>
    /// The clone shares the source's key list object rather than a copy of it.
    /// </summary>
    public override DataDictionaryItem Clone()
    {
      DDFile clone = (DDFile)base.Clone();
      clone.keyList = this.keyList;
      return clone;
    }

    /// <summary>
    /// Forces the source's triggers to load so its global data trigger exists before the reference
    /// is taken, and takes the driver without going through the setter.
    /// </summary>
    protected override void CopyReferences(DataDictionaryItem itemCopied)
    {
      base.CopyReferences(itemCopied);
      DDFile _from = (DDFile)itemCopied;
      driver = _from.driver;
      _from.Triggers.ForceInit();
      globalDataTrigger = _from.globalDataTrigger;
    }

    protected override void SetupForCopy()
    {
      Init();
    }

    /// <summary>
    /// Copies keys into a new list owned by the copy. With withAliases, aliases, triggers and the
    /// global data trigger are copied as well. Otherwise the copy gets an empty trigger list.
    /// Touching is suspended for the whole assembly so the copy's setup is not recorded as edits.
    /// </summary>
    DataDictionaryItem Copy(DataDictionaryItem parent, bool withAliases, bool quiet)
    {
      DDFile copy = (DDFile)base.Copy(parent, quiet);
      copy.SuspendTouching();
      copy.keyList = new UniqueDataDictionaryItemList<DDKey>(copy, this.Keys, true);
      if (withAliases)
      {
        foreach (DDAlias alias in Aliases)
        {
          alias.Copy(copy, quiet);
        }
        copy.triggerList = new UniqueDataDictionaryItemList<DDTrigger>(copy, this.Triggers, true);
        if (globalDataTrigger != null)
        {
          copy.globalDataTrigger = (DDTrigger)globalDataTrigger.Copy(this, quiet);
        }
      }
      else
      {
        copy.triggerList = new UniqueDataDictionaryItemList<DDTrigger>(this);
      }
      copy.EnableTouching();
      return copy;
    }
    
    /// <summary>
    /// Returns GUID that has been set.  If not set returns Guid.Empty.
    /// This value is set when copying the FILE so the FIELDs and KEYs in
    /// the  new Table can reference it.
    /// </summary>
    public Guid CopiedFromId { get { return wasCopiedFrom; } }

    /// <summary>
    /// Set only by Copy(Guid, string, string). InitRelationsPart and Equals read it so a copy
    /// shares, and compares equal to, its source.
    /// </summary>
    private Guid wasCopiedFrom = Guid.Empty;

    /// <summary>
    /// Makes a quiet copy without aliases or triggers, gives it a fresh empty alias list, and sets
    /// its label and prefix without uniqueness checks. Its RealFile points at this file's RealFile,
    /// so copies of copies still lead to the first table. clearEvents is held true only around the
    /// copy call.
    /// </summary>
    public DDFile Copy(Guid copiedFromId, string newPrefix, string newLabel)
    {
      clearEvents = true;
      DDFile copy = (DDFile)Copy(Parent, false, true);
      clearEvents = false;
      copy.wasCopiedFrom = copiedFromId;
      copy.SuspendTouching();
      copy.aliasList = new UniqueDataDictionaryItemList<DDAlias>(copy);
      copy.SetLabelNoCheck(newLabel);
      copy.SetPrefixNoCheck(newPrefix);
      copy.actualFile = RealFile;
      copy.EnableTouching();
      return copy;
    }

    public override DataDictionaryItem Copy(DataDictionaryItem parent, bool quiet)
    {
      return Copy(parent, false, quiet);
    }

    /// <summary>
    /// Adds the side effects of removing each trigger, including the global data trigger when one
    /// is loaded, to those the base class reports.
    /// </summary>
    internal override void DoRemoveSideEffects(ItemDeleteSideEffectsEventArgs deleteArgs)
    {
      base.DoRemoveSideEffects(deleteArgs);
      foreach (DDTrigger trig in Triggers)
      {
        trig.DoRemoveSideEffects(deleteArgs);
      }
      if (globalDataTrigger != null)
      {
        globalDataTrigger.DoRemoveSideEffects(deleteArgs);
      }
    }

    public override string TypeName
    {
      get
      {
        return "File";
      }
    }

    /// <summary>
    /// Default column for the FILE keyword in generated structures, exposed as FileOutPosition.
    /// </summary>
    private int filePos = 20;
    /// <summary>
    /// Fills the file from a stored record. Record strings are right-trimmed because they arrive
    /// space-padded. Setting FileDriver here is quiet because no driver is set yet.
    /// </summary>
    protected override bool FromRecord(Tables.Record record, bool doSave)
    {
      using (new Tracer("Loading file " + ((string)record.Name).TrimEnd(), false))
      {
        bool needsUpgrade = base.FromRecord(record, false);

        string drv = ((string)record.IdDriver).TrimEnd();
        FileDriver = FileDriver.Instance(drv, DataDictionary.ReadOnly);
        DriverOptions = ((string)record.DriverOptions).TrimEnd();
        OwnerName = ((string)record.OwnerName).TrimEnd();
        // If the stored name is refused while the current name is empty, the name is reset to the
        // label and the change is reported. needsUpgrade is then set so the table gets saved. Any
        // other refusal is rethrown.
        try
        {
          FullPathName = ((string)record.FullPathName).TrimEnd();
        }
        catch (InvalidItemException e)
        {
          if (string.IsNullOrEmpty(FullPathName))
          {
            FullPathName = Label; // restore to default which is label without the prefix.
            DataDictionary.UpgradeCausedChange(this,
              string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Change.NameSet"), FullPathName),
              e.Message);
          }
          else
          {
            throw;
          }
          //Need to save this table therefore we need to run QA on it
          needsUpgrade = true;
        }
        Create = Convert.ToBool(record.TableAttributes.Create);
        Reclaim = Convert.ToBool(record.TableAttributes.Reclaim);
        Encrypt = Convert.ToBool(record.TableAttributes.Encrypt);
        OEM = Convert.ToBool(record.TableAttributes.OEM);
        Threaded = Convert.ToBool(record.TableAttributes.Threaded);
        IsBindable = Convert.ToBool(record.TableAttributes.IsBindable);
        // Only checks whether triggers exist, so HasTriggers works without loading them.
        offlineHasTriggers = DataDictionary.PhysicalFile.Triggers.TriggersExist(record.IdTable);
        // The record is saved back only when an upgrade was needed, the caller asked for saving
        // and the dictionary is writable.
        if (needsUpgrade)
        {
          if (doSave && !DataDictionary.ReadOnly)
          {
            Update();
          }
        }

        return needsUpgrade;
      }
    }

    /// <summary>
    /// Writes the backing fields directly, so no getter logic or change tracking runs.
    /// </summary>
    protected override Tables.Record ToRecord()
    {
      Tables.Record returnRecord = base.ToRecord();

      returnRecord.IdDriver = FileDriver.Name.ToClaString();
      returnRecord.DriverOptions = driverString.ToClaString();
      returnRecord.OwnerName = owner.ToClaString();
      returnRecord.FullPathName = name.ToClaString();
      returnRecord.TableAttributes.Create = Convert.ToByte(createAttribute);
      returnRecord.TableAttributes.Reclaim = Convert.ToByte(reclaimAttribute);
      returnRecord.TableAttributes.Encrypt = Convert.ToByte(encryptAttribute);
      returnRecord.TableAttributes.OEM = Convert.ToByte(oemAttribute);
      returnRecord.TableAttributes.Threaded = Convert.ToByte(threadedAttribute);
      returnRecord.TableAttributes.IsBindable = Convert.ToByte(bindAttribute);

      return returnRecord;
    }

    /// <summary>
    /// Triggers are deleted from the end until the list is empty, then the global data trigger, and
    /// only then the table itself.
    /// </summary>
    protected override void DoDelete()
    {
      while (Triggers.Count > 0)
      {
        Triggers[Triggers.Count - 1].Delete();
      }
      if (globalDataTrigger != null)
      {
        globalDataTrigger.Delete();
      }
      base.DoDelete();
    }

    /// <summary>
    /// The table's own record is written first, then its keys, aliases and triggers.
    /// </summary>
    protected override void DoInsert()
    {
      base.DoInsert();
      Keys.ToDisk();
      Aliases.ToDisk();
      Triggers.ToDisk();//will write FILE TRIGGERS
    }

    /// <summary>
    /// Routes a reorder to the list that owns the item. A key component is moved within the key
    /// passed as parent, and an InvalidOperationException from that move is ignored.
    /// </summary>
    public override void MoveTo(DataDictionaryItem item, DataDictionaryItem parent, int pos)
    {
      if (item is DDField || item is DDOption)
      {
        base.MoveTo(item, parent, pos);
      }
      else if (item is DDKey)
      {
        Keys.MoveTo(pos, (DDKey)item);
      }
      else if (item is DDKeyComponent)
      {
        try
        {
          ((DDKey)parent).KeyComponents.MoveTo(pos, (DDKeyComponent)item);
        }
        catch (InvalidOperationException)
        { }
      }
      else if (item is DDAlias)
      {
        Aliases.MoveTo(pos, (DDAlias)item);
      }
      else if (item is DDOption)
      {
        ((CommentedItem)parent).MoveOption((DDOption)item, pos);
      }
      else
      {
        System.Windows.Forms.MessageBox.Show("ToDo:  Reorder " + item.ItemType.ToString());
      }
    }

    /// <summary>
    /// Fields are handled by the base class. Other items are moved in their own ordered table,
    /// whose positions are one-based, hence newIndex + 1.
    /// </summary>
    internal override void SaveMoveTo(DataDictionaryItem item, int oldIndex, int newIndex)
    {
      if (item is DDField)
      {
        base.SaveMoveTo(item, oldIndex, newIndex);
      }
      else
      {
        OrderedDataDictionaryTable dt = (OrderedDataDictionaryTable)item.Table;
        dt.MoveTo(item.Id.ToClaString(), newIndex + 1);
      }  
    }

    /// <summary>
    /// Scope depends on the item. A trigger must be unique among this file's triggers. An alias
    /// must be unique across the dictionary's pools, globals and tables. Any other item must pass
    /// the base check, where only a field is passed as itself, and must not clash with a key label.
    /// </summary>
    public override bool LabelUnique(DDLabeledItem currentItem, string label)
    {
      if (currentItem is DDTrigger)
      {
        return !Triggers.Contains(label, (DDTrigger)currentItem);
      }
      else if (currentItem is DDAlias)
      {
        if (DataDictionary.Pools.Contains(label, (DDAlias)currentItem) || DataDictionary.Globals.Contains(label, (DDAlias)currentItem))
        {
          return false;
        }
        return !DataDictionary.ContainsTable(label, (DDAlias)currentItem);
      }
      else if (!base.LabelUnique((currentItem is DDField ? currentItem : null), label))
      {
        return false;
      }
      return !Keys.Contains(label, (currentItem is DDKey ? (DDKey)currentItem : null));
    }

    DDFile actualFile = null;
    /// <summary>
    /// This file itself unless a copy has pointed it at its source.
    /// </summary>
    public virtual DDFile RealFile
    {
      get
      {
        if (actualFile == null)
        {
          actualFile = this;
        }
        return actualFile;
      }
    }

    /// <summary>
    /// Keys match by either generated name or label. When a match lies inside an alias, the search
    /// is repeated on the alias's CopyForDataPad result, and that item is returned.
    /// </summary>
    public override DDLabeledItem DeepFind(string label, DictionaryItemType t)
    {
      if (t == DictionaryItemType.Key)
      {
        foreach (DDKey Key in Keys)
        {
          if (Key.GetName(this) == label || Key.Label == label)
          {
            return Key;
          }
        }
      }

      foreach (DDAlias alias in Aliases)
      {
        DDLabeledItem item = alias.DeepFind(label, t);
        if (item != null)
        {
          return alias.CopyForDataPad().DeepFind(label, t);
        }
      }

      return base.DeepFind(label, t);
    }

    /// <summary>
    /// Returns the file, this one or an alias, whose key or field has the given generated name.
    /// Returns null if none.
    /// </summary>
    internal DDFile IsParent(string label, DictionaryItemType t)
    {
      if (t == DictionaryItemType.Key)
      {
        foreach (DDKey Key in Keys)
        {
          if (Key.GetName(this) == label)
          {
            return this;
          }
        }
      }
      else if (t == DictionaryItemType.Field)
      {
        foreach (DDField field in FC.AllFields)
        {
          if (field.GetName(this) == label)
          {
            return this;
          }
        }
      }

      foreach (DDAlias alias in Aliases)
      {
        DDFile item = alias.IsParent(label, t);
        if (item != null)
        {
          return item;
        }
      }

      return null;
    }

    /// <summary>
    /// The base search runs first. A Field id is also looked for inside triggers, because the cases
    /// fall through to the trigger lookups. Option, Comment and Unknown search keys, then aliases
    /// (only when checkAliases), then triggers, then the global data trigger. Reaching
    /// DataOnlyTrigger creates an empty one if none exists.
    /// </summary>
    internal DataDictionaryItem DeepFind(Guid id, DictionaryItemType t, bool checkAliases)
    {
      DataDictionaryItem foundItem = base.DeepFind(id, t);
      if (foundItem != null)
      {
        return foundItem;
      }
        
      switch (t)
      {
        case DictionaryItemType.Field:
        case DictionaryItemType.Trigger:
          foundItem = Triggers.DeepFind(id, t);
          if (foundItem != null)
          {
            return foundItem;
          }
          return DataOnlyTrigger.DeepFind(id, t);
        case DictionaryItemType.Alias:
          return Aliases.DeepFind(id, t);
        case DictionaryItemType.Key:
        case DictionaryItemType.KeyComponent:
          return Keys.DeepFind(id, t);

        case DictionaryItemType.Option:
        case DictionaryItemType.Comment:
        case DictionaryItemType.Unknown:

          foundItem = Keys.DeepFind(id, t);
          if (foundItem == null)
          {
            if (checkAliases)
            {
              foundItem = Aliases.DeepFind(id, t);
            }
            if (foundItem == null)
            {
              foundItem = Triggers.DeepFind(id, t);
            }
            if (foundItem == null)
            {
              foundItem = DataOnlyTrigger.DeepFind(id, t);
            }
          }
          return foundItem;
      }
      return null;
    }

    public override DataDictionaryItem DeepFind(Guid id, DictionaryItemType t)
    {
      return DeepFind(id, t, true);
    }

    /// <summary>
    /// A relation is visited only from its parent table, or when it has no parent, so a walk over
    /// all tables visits each relation once.
    /// </summary>
    internal override void Visit(DataDictionaryItem.Visitor visitor, object info)
    {
      base.Visit(visitor, info);
      foreach (DDKey key in Keys)
      {
        key.Visit(visitor, info);
      }
      foreach (DDRelation rel in Relations)
      {
        if (rel.ParentFile == null || rel.ParentFile.Id == Id)
        {
          rel.Visit(visitor, info);
        }
      }
      foreach (DDTrigger Item in Triggers)
      {
        Item.Visit(visitor, info);
      }
      DataOnlyTrigger.Visit(visitor, info);
      foreach (DDAlias alias in Aliases)
      {
        alias.Visit(visitor, info);
      }
    }

    /// <summary>
    /// True while the driver's key limit is above the current key count, for example a limit of 8
    /// with 7 keys.
    /// </summary>
    public bool IsKeysNumberLessThanMaxKeys()
    {
      if (FileDriver == null)
        throw new Exception("No file drivers found");

      if (FileDriver.Keys > Keys.Count)
        return true;

      return false;
    }

    /// <summary>
    /// Strictly less, so a record exactly at the driver's maximum length cannot take more fields.
    /// </summary>
    public bool CanHaveMoreFields { get { return Size < FileDriver.Base.MaxRecordLength; } }

    /// <summary>
    /// An encrypted file must have an owner. This is checked before the base validation.
    /// </summary>
    public override void CheckState(bool recordValid)
    {
      if (Encrypt == true && string.IsNullOrEmpty(OwnerName))
      {
        throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.File.Exception.NoOwner"), "Owner");
      }
      base.CheckState(recordValid);
    }

    /// <summary>
    /// Column where the FILE keyword starts. Struct and ToClipBoard use it when called with indent
    /// 0.
    /// </summary>
    public int FileOutPosition
    {
      get { return filePos; }
      set { filePos = value; }
    }

    //label FILE( [, template parameter] , attribute list )
    private string ToXML(string label, bool withCreate, string name)
    {
      // Writes the FILE element with its attributes, then keys, then MEMO fields, then BLOB
      // fields, then all remaining fields. A non-null name argument replaces FullPathName in the
      // name attribute.
      StringBuilder s = new StringBuilder();
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Indent = true;
      settings.IndentChars = "  ";
      settings.OmitXmlDeclaration = true;

      XmlWriter w = XmlWriter.Create(s, settings);

      w.WriteStartElement("File");
      w.WriteAttributeString("label", label);
      w.WriteAttributeString("version", "1");
      w.WriteAttributeString("compatible", "1");
      w.WriteAttributeString("driver", this.FileDriver.Name);
      //write the driver string in here
      if (!string.IsNullOrEmpty(driverString))
      {
        w.WriteAttributeString("driverString", driverString);
      }

      if (Reclaim == true)
        w.WriteAttributeString("reclaim", "true");
      if (OEM == true)
        w.WriteAttributeString("oem", "true");

      if (!string.IsNullOrEmpty(OwnerName))
      {
        w.WriteAttributeString("owner", OwnerName);
      }
      if (Encrypt == true)
        w.WriteAttributeString("encrypt", "true");

      if (!string.IsNullOrEmpty(FullPathName) || name != null)
        w.WriteAttributeString("name", name != null ? name : FullPathName);

      if (!string.IsNullOrEmpty(Prefix))
        w.WriteAttributeString("prefix", Prefix);
      if (IsBindable == true)
        w.WriteAttributeString("bindabe", "true");

      if (Create == true || withCreate)
        w.WriteAttributeString("create", "true");

      if (Threaded == true)
        w.WriteAttributeString("thread", "true");

      foreach (DDKey key in Keys)
      {
        key.ToXML(w);
      }

      foreach (DDField field in Fields)
      {
        if (field.DataType == FieldType.MEMO)
          field.ToXML(w);
      }

      foreach (DDField field in Fields)
      {
        if (field.DataType == FieldType.BLOB)
          field.ToXML(w);
      }

      foreach (DDField field in Fields)
      {
        if (!field.IsBLOBorMEMO)
          field.ToXML(w);
      }

      w.WriteEndElement();

      w.Close();

      return s.ToString();
    }

    /// <summary>
    /// A value starting with '!' is emitted without its '!' and unquoted. For example "!Path"
    /// becomes Path. Any other value is quoted through AsQuotedString.
    /// </summary>
    private string QuoteOrVarString(string inString)
    {
      if (inString.StartsWith("!"))
      {
        return inString.Substring(1);
      }
      else
      {
        return AsQuotedString(inString);
      }
    }

    /// <summary>
    /// Builds the FILE statement line without its body. The label is padded so FILE starts at the
    /// indent column. For example "Customer" (8 characters) with indent 0 uses column 20, giving 12
    /// spaces. A label of 25 characters pushes the indent to 26, leaving one space. OEM, BINDABLE
    /// and THREAD appear only in the Win32 format, and PRE is left out of the Template format.
    /// </summary>
    protected StringBuilder Struct(string label, int indent, DictionaryItemClipboardFormat format, bool withCreate)
    {
      StringBuilder s = null;
      if (string.IsNullOrEmpty(label))
      {
        s = new StringBuilder();
      }
      else
      {
        s = new StringBuilder(label);
        if (indent == 0)
        {
          indent = FileOutPosition;
        }

        if (indent < s.Length + 1) //at least 1
        {
          indent = s.Length + 1;
        }

        s.Append(' ', indent - s.Length);
      }

      s.Append("FILE,DRIVER('");
      s.Append(this.FileDriver.Name);
      if (!string.IsNullOrEmpty(driverString))
      {
        s.Append("',");
        s.Append(QuoteOrVarString(driverString));
      }
      else
        s.Append('\'');
      s.Append(')');
      if (Reclaim == true)
        s.Append(",RECLAIM");
      if (OEM == true && format == DictionaryItemClipboardFormat.Win32FileStructure)
        s.Append(",OEM");
      if (!string.IsNullOrEmpty(OwnerName))
      {
        s.Append(",OWNER(");
        s.Append(QuoteOrVarString(OwnerName));
        s.Append(')');
      }
      if (Encrypt == true)
        s.Append(",ENCRYPT");
      if (!string.IsNullOrEmpty(FullPathName))
      {
        s.Append(",NAME(");
        s.Append(QuoteOrVarString(FullPathName));
        s.Append(')');
      }
      if (!string.IsNullOrEmpty(Prefix) && format != DictionaryItemClipboardFormat.Template)
      {
        s.Append(",PRE(");
        s.Append(Prefix);
        s.Append(')');
      }
      if (IsBindable == true && format == DictionaryItemClipboardFormat.Win32FileStructure)
        s.Append(",BINDABLE");
      if (Create == true || withCreate)
        s.Append(",CREATE");
      if (Threaded == true && format == DictionaryItemClipboardFormat.Win32FileStructure)
        s.Append(",THREAD");
      return s;
    }

    /// <summary>
    /// XML goes to ToXML. Otherwise it writes the FILE line with an optional "!" description, keys
    /// and BLOB/MEMO fields at indent+2, a RECORD line, other fields at indent+4, then END lines
    /// for RECORD and FILE.
    /// </summary>
    public string ToClipBoard(string label, int indent, DictionaryItemClipboardFormat format, bool withCreate, string name)
    {
      if (format == DictionaryItemClipboardFormat.Xml)
      {
        return ToXML(label, withCreate, name);
      }

      if (indent == 0)
      {
        indent = FileOutPosition;
      }
      StringBuilder s = Struct(label, indent, format, withCreate);

      if (!string.IsNullOrEmpty(Description))
      {
        s.Append(" !");
        s.Append(Description);
      }
      s.AppendLine();

      foreach (DDKey key in Keys)
      {
        s.Append(key.ToDetailedString(indent + 2, format, false));
      }

      foreach (DDField field in AllFields)
      {
        if (field.IsBLOBorMEMO)
        {
          s.Append(field.ToDetailedString(indent + 2, format, false));
        }
      }

      s.Append("record");
      // "record" is six characters, so padding of indent-4 puts RECORD at indent+2. With indent
      // 20, RECORD starts at column 22, aligned with its END.
      s.Append(' ', indent - 4); //4 is RECORD's length
      s.AppendLine("RECORD");

      bool skipNext = false;
      foreach (DDField field in Fields)
      {
        if (skipNext)
        {
          skipNext = false;
          continue;
        }
        if (!field.IsBLOBorMEMO)
        {
          s.Append(field.ToDetailedString(indent + 4, format, false));
          // In the two template formats, the field right after a timestamp field is not written.
          skipNext = field.IsTimeStamp && (format == DictionaryItemClipboardFormat.Template || format == DictionaryItemClipboardFormat.CompatibleTemplate);
        }
      }
      s.Append(' ', indent + 2);
      s.AppendLine("END");
      s.Append(' ', indent);
      s.AppendLine("END");

      return s.ToString();
    }

    public string ToClipBoard(int indent, DictionaryItemClipboardFormat format, bool withCreate, string name)
    {
      return ToClipBoard(Label, indent, format, withCreate, name);
    }

    public override string ToDetailedString(int indent, DictionaryItemClipboardFormat format, bool withId)
    {
      return ToClipBoard(indent, format, false, null);
    }

    /// <summary>
    /// Two files are equal if the base says so or if either was copied from the other, so a copy
    /// matches its source in relation filters and list lookups.
    /// </summary>
    public override bool Equals(object obj)
    {
      DDFile obj2 = obj as DDFile;
      if (obj2 == null)
        return false;

      return base.Equals(obj) || CopiedFromId == obj2.Id  || Id == obj2.CopiedFromId;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// A FileDriver replacement is accepted only for names the driver registry knows, and it marks
    /// the dictionary dirty. Other properties go to the base class.
    /// </summary>
    protected override bool DoReplace(string propertyName, string findWhat, string newValue, SearchCancelEventArgs e)
    {
      if (propertyName.Equals("FileDriver", StringComparison.CurrentCultureIgnoreCase) == true)
      {
        Clarion.ASL.IASLFileDriver driver = Clarion.ASL.FileDriverRegistry.GetFileDriver(newValue);
        if (driver == null)
          return false;
        FileDriver = DorbeVo.DataDictionary.FileDriver.Instance(newValue, true);
        DataDictionary.IsDirty = true;
        return true;
      }

      return base.DoReplace(propertyName, findWhat, newValue, e);
    }
    #region ITable Implementation

    //Some of the implementation is in the Containers or Sub-classes;
    //   - DDAlias
    //   - DDTable

    string INamedEntity.Name
    {
      get { return Label; }
    }

    #region Table

    string ITable.Prefix
    {
      get { return Prefix; }
    }

    IColumn ITable.this[string columnName]
    {
      get { return Column(columnName); }
    }

    bool ITable.Contains(string columnName)
    {
      if (Column(columnName) == null)
        return false;

      return true;
    }

    bool ITable.Contains(Guid columnId)
    {
      if (Fields.Contains(columnId))
        return true;

      return false;
    }

    bool ITable.Contains(IColumn column)
    {
      if (Fields.Contains(column.Id))
        return true;

      return false;
    }

    IColumn ITable.Column(string columnName)
    {
      return Column(columnName);
    }

    /// <summary>
    /// Looks the name up directly first. If that fails, a "PREFIX:Name" form is accepted only when
    /// PREFIX matches this table's Prefix without regard to case. For example "CUS:Name" with
    /// Prefix "CUS" finds Name.
    /// </summary>
    private DDField Column(string columnName)
    {
      if (string.IsNullOrEmpty(columnName))
        return null;

      DDField col = Fields.Find(columnName);
      if (col == null && columnName.Contains(":"))
      {
        string[] array = columnName.Split(new char[] { ':' }, 2);

        if (!string.IsNullOrEmpty(array[0]) && Prefix.Equals(array[0], StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(array[1]))
        {
          col = Fields.Find(array[1]);
        }
      }

      return col;
    }

    /// <summary>
    /// Lookup is among Fields. Returns null for an id that is not there.
    /// </summary>
    IColumn ITable.Column(Guid columnId)
    {
      if (Fields.Contains(columnId))
        return Fields[columnId];

      return null;
    }

    IEnumerable<IColumn> ITable.Columns
    {
      get
      {
        foreach (DDField col in Fields)
          yield return col;
      }
    }

    /// <summary>
    /// Returns FC.NetFields rather than Fields.
    /// </summary>
    IEnumerable<IColumn> ITable.ColumnsNotOver
    {
      get { return FC.NetFields; }
    }

    /// <summary>
    /// The position is counted over AllFields, not Fields, and is -1 when the id is absent.
    /// </summary>
    int ITable.IndexOf(Guid columnId)
    {
      int retVal = -1;
      int index = -1;
      foreach (DDField col in AllFields)
      {
        ++index;
        if (col.Id == columnId)
        {
          retVal = index;
          break;
        }
      }
      return retVal;
    }

    int ITable.IndexOf(string columnName)
    {
      DDField column = Column(columnName);
      if (column != null)
        return ((ITable)this).IndexOf(column.Id);

      return -1;
    }

    int ITable.IndexOf(IColumn column)
    {
      return ((ITable)this).IndexOf(column.Id);
    }

    /// <summary>
    /// Splits on commas, trims each name, drops names that do not resolve and removes duplicates,
    /// keeping first-seen order.
    /// </summary>
    IEnumerable<IColumn> ITable.ColumnsFromString(string columnsStream)
    {
      List<IColumn> columnsCollection = new List<IColumn>();

      string[] array = columnsStream.Split(new char[] { ',' });

      foreach (string columnName in array)
      {
        string pcol = columnName.Trim();
        if (!string.IsNullOrEmpty(pcol))
        {
          IColumn column = Column(pcol);

          if (column != null && !columnsCollection.Contains(column))
            columnsCollection.Add(column);
        }
      }

      return columnsCollection;
    }

    /// <summary>
    /// Round-trips through the dictionary's string form and back, so only columns this table can
    /// resolve by name survive.
    /// </summary>
    string ITable.ColumnsToString(IEnumerable<IColumn> columnsCollection)
    {
      return ((IDataDictionary)DataDictionary).ColumnsToString(((ITable)this).ColumnsFromString(((IDataDictionary)DataDictionary).ColumnsToString(columnsCollection)));
    }

    string ITable.ColumnsToString()
    {
      return ((ITable)this).ColumnsToString(((ITable)this).Columns);
    }

    IKey ITable.Key(string keyName)
    {
      return Key(keyName);
    } 

    IKey ITable.Key(Guid keyId)
    {
      if (Keys.Contains(keyId))
        return Keys[keyId];

      return null;
    }

    IEnumerable<IKey> ITable.Keys
    {
      get
      {
        foreach (DDKey Key in Keys)
        {
          yield return Key;
        }
      }
    }

    IEnumerable<IKey> ITable.KeysFromString(string keysStream)
    {
      List<IKey> keysCollection = new List<IKey>();

      string[] array = keysStream.Split(new char[] { ',' });

      foreach (string keyName in array)
      {
        string pkey = keyName.Trim();
        if (!string.IsNullOrEmpty(pkey))
        {
          IKey key = Key(pkey);

          if (key != null && !keysCollection.Contains(key))
            keysCollection.Add(key);
        }
      }

      return keysCollection;
    }

    /// <summary>
    /// Tries the exact name first. Then, for "X:Key", it retries with the text after the first
    /// colon. Then, for "Table.Key" where Table equals this table's Name, it retries with the text
    /// after the first dot. The dot step works on whatever the colon step left in keyName.
    /// </summary>
    private DDKey Key(string keyName)
    {
      DDKey key = Keys.Find(keyName);
      if(key == null && keyName.Contains(":"))
      {
        // Split on : to get just the KEY name.
        keyName = keyName.Split(new char[] { ':' }, 2)[1]; // Get right part of  split
        if(!string.IsNullOrEmpty(keyName))
        {
          key = Keys.Find(keyName);
        }
      }
      
      if (key == null && keyName.Contains("."))
      {
        // See if the keyName has a table prefix attached i.e. TABLEALIAS.KEY.  If yes, KEY name is taken from right of the '.'
        string[] arry = keyName.Split(new char[] { '.' }, 2);
        if (arry[0].Trim() == this.Name)
        {
          keyName = arry[1];
          if (!string.IsNullOrEmpty(keyName))
          {
            key = Keys.Find(keyName);
          }
        }
      }

      return key;
    }

    public virtual string KeysToString(IEnumerable<IKey> keysCollection)
    {
      IDataDictionary dd = DataDictionary;
      // As with columns, the round trip keeps only keys this table can resolve.
      return dd.KeysToString(((ITable)this).KeysFromString(dd.KeysToString(keysCollection)));
    }

    public virtual string KeysToString()
    {
      return ((ITable)this).KeysToString(((ITable)this).Keys);
    }

    /// <summary>
    /// The first primary key fills both caches and ends the scan. Before that, the first unique key
    /// seen fills only the primary-or-unique cache. For example unique U then primary P gives
    /// PrimaryKey P and PrimaryOrUniqueKey P.
    /// </summary>
    private void SetPrimaryOrUniqueKey()
    {
      foreach (DDKey key in Keys)
      {
        if (key.AttributePrimary)
        {
          _PrimaryKey = key;
          _PrimaryOrUniqueKey = key;
          break;
        }
        else if (_PrimaryOrUniqueKey == null && key.AttributeUnique)
        {
          _PrimaryOrUniqueKey = key;
        }
      }
    }

    private DDKey _PrimaryKey = null;
    /// <summary>
    /// With no primary key the cache stays null, so every read rescans Keys.
    /// </summary>
    public IKey PrimaryKey
    {
      get
      {
        if (_PrimaryKey == null)
          SetPrimaryOrUniqueKey();
        return _PrimaryKey;
      }
    }

    IKey ITable.PrimaryKey
    {
      get { return PrimaryKey; }
    }

    Guid ITable.PrimaryKeyId
    {
      get
      {
        if (PrimaryKey != null)
          return PrimaryKey.Id;

        return Guid.Empty;
      }
    }

    private DDKey _PrimaryOrUniqueKey = null;
    public IKey PrimaryOrUniqueKey
    {
      get
      {
        if (_PrimaryOrUniqueKey == null)
          SetPrimaryOrUniqueKey();
        return _PrimaryOrUniqueKey;
      }
    }

    IKey ITable.PrimaryOrUniqueKey
    {
      get { return PrimaryOrUniqueKey; }
    }

    Guid ITable.PrimaryOrUniqueKeyId
    {
      get
      {
        IKey pk = PrimaryOrUniqueKey;
        if (pk != null)
          return pk.Id;

        return Guid.Empty;
      }
    }

    bool ITable.HasPrimaryKey
    {
      get
      {
        if (PrimaryKey != null)
          return true;

        return false;
      }
    }

    bool ITable.HasPrimaryOrUniqueKey
    {
      get
      {
        if (PrimaryOrUniqueKey != null)
          return true;

        return false;
      }
    }

    IEnumerable<IRelation> ITable.Relations
    {
      get
      {
        foreach (IRelation rel in Relations)
          yield return rel;
      }
    }

    /// <summary>
    /// Returns null without a DataDictionary, since Relations then yields nothing.
    /// </summary>
    IRelation ITable.Relation(Guid relatedTableId)
    {
      if (DataDictionary == null)
        return null;

      return Relation(relatedTableId);
    }

    IRelation ITable.Relation(ITable relatedTable)
    {
      return Relation(relatedTable.Id);
    }

    IRelation ITable.Relation(string relatedTableName)
    {
      if (DataDictionary == null)
        return null;

      return Relation(relatedTableName);
    }

    /// <summary>
    /// Matches the related table's name without regard to case and returns the table on the other
    /// side of the first matching relation.
    /// </summary>
    ITable ITable.Related(string relatedTableName)
    {
      foreach (DDRelation rel in Relations)
      {
        if (rel.ParentFile.Id == Id && rel.ChildFile.Name.Equals(relatedTableName, StringComparison.OrdinalIgnoreCase))
        {
          return rel.ChildFile;
        }
        else if (rel.ChildFile.Id == Id && rel.ParentFile.Name.Equals(relatedTableName, StringComparison.OrdinalIgnoreCase))
        {
          return rel.ParentFile;
        }
      }
      return null;
    }

    string ITable.DefaultFileName
    {
      get
      {
        // Uses the first entry of the driver's extension list. For example "*.tps;*.dat" gives
        // Name.tps. An empty list or "*.*" leaves the bare name.
        if (!string.IsNullOrEmpty(this.FileDriver.Extensions) && this.FileDriver.Extensions != "*.*")
        {
          string[] arExtensions = this.FileDriver.Extensions.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
          if (arExtensions.Length > 0)
          {
            string strExtension = arExtensions[0].Split(".".ToCharArray())[1];
            return this.Name + "." + strExtension;
          }
        }
        return this.Name;  
      }
    }

    string ITable.FullPathName
    {
      get { return FullPathName; }
    }

    IFileDriver ITable.FileDriver
    {
      get { return FileDriver; }
    }

    string ITable.FileDriverParameter
    {
      get { return DriverOptions; }
    }

    bool ITable.Create
    {
      get { return createAttribute; }
    }

    bool ITable.Encrypt
    {
      get { return encryptAttribute; }
    }

    bool ITable.Oem
    {
      get { return oemAttribute; }
    }

    string ITable.Owner
    {
      get { return OwnerName; }
    }

    /// <summary>
    /// A plain file returns false. Its ItemType is checked so subclasses reporting Alias answer
    /// true.
    /// </summary>
    bool ITable.IsAlias
    {
      get { return ItemType == DictionaryItemType.Alias; }
    }

    ITable ITable.AliasedTable
    {
      // Always throws here, since a plain file is not an alias.
      get { throw new InvalidOperationException("Not valid unless IsAlias returns true"); }
    }

    /// <summary>
    /// Uses Template format and forces CREATE. FileStatement below is the same without the label.
    /// </summary>
    string ITable.FileStruct
    {
      get
      {
        StringBuilder s = Struct(Label, 0, DictionaryItemClipboardFormat.Template, true);
        return s.ToString();
      }
    }

    string ITable.FileStatement
    {
      get
      {
        StringBuilder s = Struct(null, 0, DictionaryItemClipboardFormat.Template, true);
        return s.ToString();
      }
    }

    string ITable.FormatedFileStruct(DictionaryItemClipboardFormat format)
    {
      StringBuilder s = Struct(Label, 0, format, true);
      return s.ToString();
    }

    string ITable.FormatedStruct(string label, int indent, DictionaryItemClipboardFormat format)
    {
      StringBuilder s = Struct(label, indent, format, true);
      return s.ToString(); ;
    }

    /// <summary>
    /// Reading DataOnlyTrigger may create an empty global data trigger if none was loaded.
    /// </summary>
    bool ITable.HasGlobalTriggerData
    {
      get { return DataOnlyTrigger.Fields.Count > 0; }
    }

    IEnumerable<IDataField> ITable.GlobalTriggerData
    {
      get { return DataOnlyTrigger.Fields; }
    }

    bool ITable.HasTriggers
    {
      get { return HasTriggers; }
    }

    IEnumerable<ITrigger> ITable.Triggers
    {
      get { return Triggers; }
    }

    #endregion

    #region Entity

    string IIdEntity.Description
    {
      get { return Description; }
    }

    #endregion

    #endregion
  }
}
