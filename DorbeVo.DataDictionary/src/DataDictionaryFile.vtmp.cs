/*
 * Maps a data dictionary's Fields table onto the ordered-table logic of its base class, and
 * declares two global classes that hold revision constants and a GUID string. FieldsFile wraps one
 * Fields file object, and its record buffer is the working record that the properties and methods
 * below read, clear, copy and restore. The fetchingDerived flag switches three things together:
 * the key, the parent value and sequential ordering. In one view it lists fields under an
 * (IdParent, IdContainer) pair, and in the other it lists fields derived from one field.
 * UpgradeFrom stores upgradeVer before calling DoUpgrade, and both OldFile and CopyUpgradeData
 * branch on that value to choose the v10 or v11 record layout. The global classes register empty
 * per-thread start and finish handlers in their static constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace DorbeVo.DataDictionary
{
  using Clarion;
  
  ///////////////
  /// FieldsFile
  ///////////////
  public class FieldsFile : OrderedDataDictionaryTable
  {
    /// <summary>
    /// Property number that FileName's setter uses, cast to PROP, to index the file object.
    /// </summary>
    private const int FileNameProp = 29462;
    /// <summary>
    /// The single Fields file object; its record buffer is shared by every member of this class.
    /// </summary>
    [ClaOffset(1)] private Fields file;
    /// <summary>
    /// Layout version being upgraded from. Only UpgradeFrom sets it, and OldFile and
    /// CopyUpgradeData read it: 10 or below selects the v10 layout and anything higher selects v11.
    /// </summary>
    [ClaOffset(1)] private int upgradeVer = 0;
    [ClaOffset(2)] private Fieldsv10 v10File;
    [ClaOffset(2)] private Fieldsv11 v11File;
    /// <summary>
    /// When true, the table is viewed as fields derived from one field rather than fields under a
    /// parent pair. FetchDerivedFrom sets it and clears it again once the fetch is done.
    /// </summary>
    [ClaOffset(2)] private bool fetchingDerived = false;
    
    public FieldsFile(DataDictionaryFile owner) : base(owner) 
    {
      // Puts upgradeVer and fetchingDerived back to their starting values before the file object
      // is created, so each new instance starts in the parent-pair view.
      __CLA___ClaInit();
      file = new Fields();
    }
    
    static FieldsFile()
    {
    }
    
    /// <summary>
    /// Key used by the base class for ordered walks: ByDerivedFromIdField in the derived view,
    /// otherwise ByOrder.
    /// </summary>
    protected override CKey OrderKey
    {
      get {
        if (fetchingDerived) 
        {
          return file.ByDerivedFromIdField;
        }
        return file.ByOrder;
      }
    }
    /// <summary>
    /// Exposes the record's Order to the base class as a long. The setter casts it back to int, so
    /// any value stored must fit an int.
    /// </summary>
    protected override long OrderField
    {
      get {
        return file.__CLA_CVar_Record.Order;
      }
      set {
        file.__CLA_CVar_Record.Order = (int)value;
      }
    }
    /// <summary>
    /// Only the parent-pair view reports sequential ordering; derived-field lists do not.
    /// </summary>
    protected override bool SequentialOrdering
    {
      get {
        return !fetchingDerived;
      }
    }
    /// <summary>
    /// The parent value comes in two shapes. In the derived view it is the DerivedFromIdField
    /// string; otherwise it is a KeyValuePair of IdParent and IdContainer. In the parent-pair view
    /// the setter casts its value to that pair, so any other object throws InvalidCastException.
    /// </summary>
    protected override object ParentField
    {
      get {
        if (fetchingDerived) 
        {
          return file.__CLA_CVar_Record.DerivedFromIdField;
        }
        KeyValuePair<ClaString, ClaString> parent;
        parent = new KeyValuePair<ClaString, ClaString>(file.__CLA_CVar_Record.IdParent, file.__CLA_CVar_Record.IdContainer);
        return parent;
      }
      set {
        KeyValuePair<ClaString, ClaString> id;
        if (fetchingDerived) 
        {
          file.__CLA_CVar_Record.DerivedFromIdField.AssignString((ClaString) (RTLSupport.AsCLASTRING(value)));
        }
        else 
        {
          id = (KeyValuePair<ClaString, ClaString>) (value);
          file.__CLA_CVar_Record.IdParent.AssignString(id.Key);
          file.__CLA_CVar_Record.IdContainer.AssignString(id.Value);
        }
      }
    }
    protected override CGroup FilesRecord
    {
      get {
        return file.__CLA_CVar_Record;
      }
    }
    internal override CFile DataFile
    {
      get {
        return file;
      }
    }
    protected override CKey IdKey
    {
      get {
        return file.ById;
      }
    }
    protected override AuditGroup Audit
    {
      get {
        return file.__CLA_CVar_Record.Audit;
      }
    }
    /// <summary>
    /// The getter always returns the table name Fields, whatever was set. The setter treats value
    /// as a folder and points the file at value plus \!Fields, so dict becomes dict\!Fields, before
    /// passing value on to the base class.
    /// </summary>
    internal override string FileName
    {
      get {
        return "Fields";
      }
      set {
        file[(PROP)FileNameProp] = (object) (value + "\\" + "!Fields");
        base.FileName = value;
      }
    }
    /// <summary>
    /// Each get creates a new old-layout file object and keeps it in v10File or v11File. For
    /// example, upgradeVer 9 or 10 gives Fieldsv10 and upgradeVer 11 gives Fieldsv11.
    /// </summary>
    protected override CFile OldFile
    {
      get {
        if (upgradeVer <= 10) 
        {
          v10File = new Fieldsv10();
          return v10File;
        }
        v11File = new Fieldsv11();
        return v11File;
      }
    }
    private void __CLA___ClaInit()
    {
      upgradeVer = 0;
      fetchingDerived = false;
    }
    [NonProc]
    protected override void ClearRecord()
    {
      RTLProcs.CLEAR(file);
      // After CLEAR, IdContainer is filled with 16 NUL characters; this is the container half of
      // the parent pair that a cleared record carries.
      file.__CLA_CVar_Record.IdContainer.AssignString(RTLProcs.ALL("\0",16));
    }
    [NonProc]
    protected override object CloneParent()
    {
      KeyValuePair<ClaString, ClaString> parent;
      KeyValuePair<ClaString, ClaString> rec;
      if (fetchingDerived) 
      {
        // Derived view: returns a new heap ClaString built from the bytes of the current parent
        // string, not the field itself.
        return new ClaString(((ClaString) (RTLSupport.AsCLASTRING(this.ParentField))).GetBytes(), ClaString.EStringKind.Heap);
      }
      rec = (KeyValuePair<ClaString, ClaString>) (this.ParentField);
      // Parent-pair view: both halves are rebuilt as new heap ClaStrings from their bytes, so the
      // caller holds new string objects instead of the record's own fields.
      parent = new KeyValuePair<ClaString, ClaString>(new ClaString(rec.Key.GetBytes(), ClaString.EStringKind.Heap), new ClaString(rec.Value.GetBytes(), ClaString.EStringKind.Heap));
      return parent;
    }
    [NonProc]
    protected override object GetParentField(CGroup rec)
    {
      Fields.Record fields;
      // Converts the given group to Fields.Record, then applies the same two-shape rule as
      // ParentField to that record instead of the working buffer.
      fields = (Fields.Record)RTLSupport.AsGROUP(rec, typeof(Fields.Record));
      if (fetchingDerived) 
      {
        return fields.DerivedFromIdField;
      }
      KeyValuePair<ClaString, ClaString> parent;
      parent = new KeyValuePair<ClaString, ClaString>(fields.IdParent, fields.IdContainer);
      return parent;
    }
    [NonProc]
    protected override CGroup NewRecord()
    {
      return new Fields.Record();
    }
    [NonProc]
    protected override CGroup CloneFilesRecord()
    {
      Fields.Record fields;
      // Builds the copy through the typed Assign, so the snapshot's ShadowColumnName is recomputed
      // from ColumnName rather than copied as stored.
      fields = new Fields.Record();
      this.Assign(fields, file.__CLA_CVar_Record);
      return fields;
    }
    [NonProc]
    protected override void SetId(CGroup record, object id)
    {
      Fields.Record rec;
      // A record that AsGROUP cannot turn into a Fields.Record comes back as null, and the method
      // then throws ArgumentException.
      rec = (Fields.Record)RTLSupport.AsGROUP(record, typeof(Fields.Record));
      if (rec == null) 
      {
        throw new ArgumentException("Record must be or type Fields.Record");
      }
      // The id is converted to a ClaString before it is written into IdField.
      rec.IdField.AssignString((ClaString) (RTLSupport.AsCLASTRING(id)));
    }
    [NonProc]
    protected override object GetId(CGroup record)
    {
      Fields.Record rec;
      // Same conversion and null check as SetId; the value returned is the converted record's
      // IdField.
      rec = (Fields.Record)RTLSupport.AsGROUP(record, typeof(Fields.Record));
      if (rec == null) 
      {
        throw new ArgumentException("Record must be or type Fields.Record");
      }
      return rec.IdField;
    }
    [NonProc]
    internal void Assign(Fields.Record outputRec, [ConstParam] Fields.Record inputRec)
    {
      // Id columns (IdField, IdParent, IdContainer, DerivedFromIdField, IdOver and the lookup
      // table id) are copied as raw bytes, while text columns go through AssignString. A new
      // column added to Fields.Record needs a line here and in both upgrade copiers.
      outputRec.IdField.AssignBytes(inputRec.IdField.GetBytes());
      outputRec.IdParent.AssignBytes(inputRec.IdParent.GetBytes());
      outputRec.IsTriggerData = inputRec.IsTriggerData;
      outputRec.C6Ident = inputRec.C6Ident;
      outputRec.Order = inputRec.Order;
      outputRec.IdContainer.AssignBytes(inputRec.IdContainer.GetBytes());
      outputRec.ColumnName.AssignString(inputRec.ColumnName);
      // ShadowColumnName is not copied. It is rebuilt as the upper-case form of ColumnName, so
      // ColumnName CustName gives CUSTNAME, and the two agree after every copy.
      outputRec.ShadowColumnName.AssignString(RTLProcs.UPPER((string)inputRec.ColumnName));
      outputRec.DerivedFromIdField.AssignBytes(inputRec.DerivedFromIdField.GetBytes());
      outputRec.Description.AssignString(inputRec.Description);
      outputRec.DataType = inputRec.DataType;
      outputRec.BaseType.AssignString(inputRec.BaseType);
      outputRec.DataTypePrefix.AssignString(inputRec.DataTypePrefix);
      outputRec.CreateAsType = inputRec.CreateAsType;
      outputRec.Threaded = inputRec.Threaded;
      outputRec.Scope = inputRec.Scope;
      outputRec.Auto = inputRec.Auto;
      outputRec.Static = inputRec.Static;
      outputRec.Dll = inputRec.Dll;
      outputRec.External = inputRec.External;
      outputRec.Reference = inputRec.Reference;
      outputRec.Binary = inputRec.Binary;
      outputRec.Characters = inputRec.Characters;
      outputRec.Places = inputRec.Places;
      outputRec.Dimension1 = inputRec.Dimension1;
      outputRec.Dimension2 = inputRec.Dimension2;
      outputRec.Dimension3 = inputRec.Dimension3;
      outputRec.Dimension4 = inputRec.Dimension4;
      outputRec.RowPicture.AssignString(inputRec.RowPicture);
      outputRec.ScreenPicture.AssignString(inputRec.ScreenPicture);
      outputRec.PromptText.AssignString(inputRec.PromptText);
      outputRec.ColumnHeading.AssignString(inputRec.ColumnHeading);
      outputRec.PictureLocked = inputRec.PictureLocked;
      outputRec.FieldFreeze = inputRec.FieldFreeze;
      outputRec.CaseAttribute = inputRec.CaseAttribute;
      outputRec.TypingMode = inputRec.TypingMode;
      outputRec.Justification = inputRec.Justification;
      outputRec.Immediate = inputRec.Immediate;
      outputRec.Password = inputRec.Password;
      outputRec.ReadOnly = inputRec.ReadOnly;
      outputRec.Offset = inputRec.Offset;
      outputRec.IdOver.AssignBytes(inputRec.IdOver.GetBytes());
      outputRec.ExternalName.AssignString(inputRec.ExternalName);
      // initialValue is copied as a whole group.
      RTLSupport.__CLA_CopyFrom(outputRec.initialValue, inputRec.initialValue);
      outputRec.DoNotAutoPopulate = inputRec.DoNotAutoPopulate;
      outputRec.PopulationOrder = inputRec.PopulationOrder;
      outputRec.FormTab.AssignString(inputRec.FormTab);
      outputRec.AddVerticalSpace = inputRec.AddVerticalSpace;
      outputRec.HelpID.AssignString(inputRec.HelpID);
      outputRec.Message.AssignString(inputRec.Message);
      outputRec.ToolTip.AssignString(inputRec.ToolTip);
      // Validity is copied as a whole group first, and then its IdLookupTable is copied again by
      // bytes, the same way the other id columns are handled.
      RTLSupport.__CLA_CopyFrom(outputRec.Validity, inputRec.Validity);
      outputRec.Validity.IdLookupTable.AssignBytes(inputRec.Validity.IdLookupTable.GetBytes());
      outputRec.WindowControls.AssignString(inputRec.WindowControls);
      outputRec.ReportControls.AssignString(inputRec.ReportControls);
      // The Audit group is copied by the base class's Assign.
      base.Assign(outputRec.Audit, inputRec.Audit);
    }
    [NonProc]
    protected override void Assign(CGroup outRec, [ConstParam] CGroup inRec)
    {
      // Untyped entry point for the base class: both groups are converted to Fields.Record and
      // passed to the typed overload.
      this.Assign((Fields.Record)RTLSupport.AsGROUP(outRec, typeof(Fields.Record)), (Fields.Record)RTLSupport.AsGROUP(inRec, typeof(Fields.Record)));
    }
    [NonProc]
    internal override void UpgradeFrom(int oldVer, string fileName)
    {
      // Only source versions 9, 10 and 11 trigger an upgrade; oldVer 8 or 12 returns without doing
      // anything. upgradeVer has to be set before DoUpgrade runs, because OldFile and
      // CopyUpgradeData read it.
      if (oldVer > 8 && oldVer <= 11) 
      {
        upgradeVer = oldVer;
        DoUpgrade(fileName);
      }
    }
    [NonProc]
    private void Copyv10UpgradeData(CGroup old)
    {
      Fieldsv10.Record fields;
      // The cast requires a Fieldsv10.Record, which OldFile supplies when upgradeVer is 10 or
      // below; any other type throws InvalidCastException.
      fields = (Fieldsv10.Record)old;
      file.__CLA_CVar_Record.IdField.AssignString(fields.IdField);
      file.__CLA_CVar_Record.IdParent.AssignString(fields.IdParent);
      file.__CLA_CVar_Record.IsTriggerData = fields.IsTriggerData;
      file.__CLA_CVar_Record.C6Ident = fields.C6Ident;
      file.__CLA_CVar_Record.Order = fields.Order;
      file.__CLA_CVar_Record.IdContainer.AssignString(fields.IdContainer);
      file.__CLA_CVar_Record.ColumnName.AssignString(fields.ColumnName);
      // Unlike Assign, the upgrade keeps the stored ShadowColumnName instead of recomputing it,
      // and it copies the initialValue, Validity and Audit groups whole with __CLA_CopyFrom.
      file.__CLA_CVar_Record.ShadowColumnName.AssignString(fields.ShadowColumnName);
      file.__CLA_CVar_Record.DerivedFromIdField.AssignString(fields.DerivedFromIdField);
      file.__CLA_CVar_Record.Description.AssignString(fields.Description);
      file.__CLA_CVar_Record.DataType = fields.DataType;
      file.__CLA_CVar_Record.BaseType.AssignString(fields.BaseType);
      file.__CLA_CVar_Record.DataTypePrefix.AssignString(fields.DataTypePrefix);
      file.__CLA_CVar_Record.CreateAsType = fields.CreateAsType;
      file.__CLA_CVar_Record.Threaded = fields.Threaded;
      file.__CLA_CVar_Record.Scope = fields.Scope;
      file.__CLA_CVar_Record.Auto = fields.Auto;
      file.__CLA_CVar_Record.Static = fields.Static;
      file.__CLA_CVar_Record.Dll = fields.Dll;
      file.__CLA_CVar_Record.External = fields.External;
      file.__CLA_CVar_Record.Reference = fields.Reference;
      file.__CLA_CVar_Record.Binary = fields.Binary;
      file.__CLA_CVar_Record.Characters = fields.Characters;
      file.__CLA_CVar_Record.Places = fields.Places;
      file.__CLA_CVar_Record.Dimension1 = fields.Dimension1;
      file.__CLA_CVar_Record.Dimension2 = fields.Dimension2;
      file.__CLA_CVar_Record.Dimension3 = fields.Dimension3;
      file.__CLA_CVar_Record.Dimension4 = fields.Dimension4;
      file.__CLA_CVar_Record.RowPicture.AssignString(fields.RowPicture);
      file.__CLA_CVar_Record.ScreenPicture.AssignString(fields.ScreenPicture);
      file.__CLA_CVar_Record.PromptText.AssignString(fields.PromptText);
      file.__CLA_CVar_Record.ColumnHeading.AssignString(fields.ColumnHeading);
      file.__CLA_CVar_Record.PictureLocked = fields.PictureLocked;
      file.__CLA_CVar_Record.FieldFreeze = fields.FieldFreeze;
      file.__CLA_CVar_Record.CaseAttribute = fields.CaseAttribute;
      file.__CLA_CVar_Record.TypingMode = fields.TypingMode;
      file.__CLA_CVar_Record.Justification = fields.Justification;
      file.__CLA_CVar_Record.Immediate = fields.Immediate;
      file.__CLA_CVar_Record.Password = fields.Password;
      file.__CLA_CVar_Record.ReadOnly = fields.ReadOnly;
      file.__CLA_CVar_Record.Offset = fields.Offset;
      file.__CLA_CVar_Record.IdOver.AssignString(fields.IdOver);
      file.__CLA_CVar_Record.ExternalName.AssignString(fields.ExternalName);
      RTLSupport.__CLA_CopyFrom(file.__CLA_CVar_Record.initialValue, fields.initialValue);
      file.__CLA_CVar_Record.DoNotAutoPopulate = fields.DoNotAutoPopulate;
      file.__CLA_CVar_Record.PopulationOrder = fields.PopulationOrder;
      file.__CLA_CVar_Record.FormTab.AssignString(fields.FormTab);
      file.__CLA_CVar_Record.AddVerticalSpace = fields.AddVerticalSpace;
      file.__CLA_CVar_Record.HelpID.AssignString(fields.HelpID);
      file.__CLA_CVar_Record.Message.AssignString(fields.Message);
      file.__CLA_CVar_Record.ToolTip.AssignString(fields.ToolTip);
      RTLSupport.__CLA_CopyFrom(file.__CLA_CVar_Record.Validity, fields.Validity);
      file.__CLA_CVar_Record.WindowControls.AssignString(fields.WindowControls);
      file.__CLA_CVar_Record.ReportControls.AssignString(fields.ReportControls);
      RTLSupport.__CLA_CopyFrom(file.__CLA_CVar_Record.Audit, fields.Audit);
    }
    [NonProc]
    private void Copyv11UpgradeData(CGroup old)
    {
      Fieldsv11.Record fields;
      // Same field-by-field copy as the v10 copier; only the source type, Fieldsv11.Record, is
      // different.
      fields = (Fieldsv11.Record)old;
      file.__CLA_CVar_Record.IdField.AssignString(fields.IdField);
      file.__CLA_CVar_Record.IdParent.AssignString(fields.IdParent);
      file.__CLA_CVar_Record.IsTriggerData = fields.IsTriggerData;
      file.__CLA_CVar_Record.C6Ident = fields.C6Ident;
      file.__CLA_CVar_Record.Order = fields.Order;
      file.__CLA_CVar_Record.IdContainer.AssignString(fields.IdContainer);
      file.__CLA_CVar_Record.ColumnName.AssignString(fields.ColumnName);
      file.__CLA_CVar_Record.ShadowColumnName.AssignString(fields.ShadowColumnName);
      file.__CLA_CVar_Record.DerivedFromIdField.AssignString(fields.DerivedFromIdField);
      file.__CLA_CVar_Record.Description.AssignString(fields.Description);
      file.__CLA_CVar_Record.DataType = fields.DataType;
      file.__CLA_CVar_Record.BaseType.AssignString(fields.BaseType);
      file.__CLA_CVar_Record.DataTypePrefix.AssignString(fields.DataTypePrefix);
      file.__CLA_CVar_Record.CreateAsType = fields.CreateAsType;
      file.__CLA_CVar_Record.Threaded = fields.Threaded;
      file.__CLA_CVar_Record.Scope = fields.Scope;
      file.__CLA_CVar_Record.Auto = fields.Auto;
      file.__CLA_CVar_Record.Static = fields.Static;
      file.__CLA_CVar_Record.Dll = fields.Dll;
      file.__CLA_CVar_Record.External = fields.External;
      file.__CLA_CVar_Record.Reference = fields.Reference;
      file.__CLA_CVar_Record.Binary = fields.Binary;
      file.__CLA_CVar_Record.Characters = fields.Characters;
      file.__CLA_CVar_Record.Places = fields.Places;
      file.__CLA_CVar_Record.Dimension1 = fields.Dimension1;
      file.__CLA_CVar_Record.Dimension2 = fields.Dimension2;
      file.__CLA_CVar_Record.Dimension3 = fields.Dimension3;
      file.__CLA_CVar_Record.Dimension4 = fields.Dimension4;
      file.__CLA_CVar_Record.RowPicture.AssignString(fields.RowPicture);
      file.__CLA_CVar_Record.ScreenPicture.AssignString(fields.ScreenPicture);
      file.__CLA_CVar_Record.PromptText.AssignString(fields.PromptText);
      file.__CLA_CVar_Record.ColumnHeading.AssignString(fields.ColumnHeading);
      file.__CLA_CVar_Record.PictureLocked = fields.PictureLocked;
      file.__CLA_CVar_Record.FieldFreeze = fields.FieldFreeze;
      file.__CLA_CVar_Record.CaseAttribute = fields.CaseAttribute;
      file.__CLA_CVar_Record.TypingMode = fields.TypingMode;
      file.__CLA_CVar_Record.Justification = fields.Justification;
      file.__CLA_CVar_Record.Immediate = fields.Immediate;
      file.__CLA_CVar_Record.Password = fields.Password;
      file.__CLA_CVar_Record.ReadOnly = fields.ReadOnly;
      file.__CLA_CVar_Record.Offset = fields.Offset;
      file.__CLA_CVar_Record.IdOver.AssignString(fields.IdOver);
      file.__CLA_CVar_Record.ExternalName.AssignString(fields.ExternalName);
      RTLSupport.__CLA_CopyFrom(file.__CLA_CVar_Record.initialValue, fields.initialValue);
      file.__CLA_CVar_Record.DoNotAutoPopulate = fields.DoNotAutoPopulate;
      file.__CLA_CVar_Record.PopulationOrder = fields.PopulationOrder;
      file.__CLA_CVar_Record.FormTab.AssignString(fields.FormTab);
      file.__CLA_CVar_Record.AddVerticalSpace = fields.AddVerticalSpace;
      file.__CLA_CVar_Record.HelpID.AssignString(fields.HelpID);
      file.__CLA_CVar_Record.Message.AssignString(fields.Message);
      file.__CLA_CVar_Record.ToolTip.AssignString(fields.ToolTip);
      RTLSupport.__CLA_CopyFrom(file.__CLA_CVar_Record.Validity, fields.Validity);
      file.__CLA_CVar_Record.WindowControls.AssignString(fields.WindowControls);
      file.__CLA_CVar_Record.ReportControls.AssignString(fields.ReportControls);
      RTLSupport.__CLA_CopyFrom(file.__CLA_CVar_Record.Audit, fields.Audit);
    }
    [NonProc]
    protected override void CopyUpgradeData(CGroup old)
    {
      // Uses the same upgradeVer test as OldFile, so the record passed in matches the cast in the
      // copier that gets chosen.
      if (upgradeVer <= 10) 
      {
        this.Copyv10UpgradeData(old);
      }
      else 
      {
        this.Copyv11UpgradeData(old);
      }
    }
    [NonProc]
    public void Fetch(ref Fields.Record[] records, KeyValuePair<ClaString, ClaString> parentId)
    {
      ArrayList list;
      // Forces the parent-pair view so that the base class's FetchByOrder walks ByOrder and
      // matches parentId against (IdParent, IdContainer).
      fetchingDerived = false;
      list = new ArrayList();
      this.FetchByOrder(list, parentId);
      // The filled list replaces the caller's array. ToArray throws InvalidCastException if the
      // list holds anything that is not a Fields.Record.
      records = (Fields.Record[])RTLSupport.AsGROUP(list.ToArray(typeof(Fields.Record)), typeof(Fields.Record[]));
    }
    [NonProc]
    public void FetchDerivedFrom(ref Fields.Record[] records, [ClaType(EClaType.CSTRING)] ClaString parentField)
    {
      ArrayList list;
      // Switches OrderKey, ParentField and SequentialOrdering to the derived view for the walk
      // that follows.
      fetchingDerived = true;
      list = new ArrayList();
      this.FetchByOrder(list, parentField);
      records = (Fields.Record[])RTLSupport.AsGROUP(list.ToArray(typeof(Fields.Record)), typeof(Fields.Record[]));
      // Clears the flag so that later calls on this instance go back to the parent-pair view.
      fetchingDerived = false;
    }
    [NonProc]
    protected override void DeleteChildren(object id)
    {
      Fields.Record origRecord;
      KeyValuePair<ClaString, ClaString> attParentId;
      origRecord = new Fields.Record();
      // Saves the working record first, so that the caller gets it back once the deletes have run.
      RTLSupport.__CLA_CopyFrom(origRecord, file.__CLA_CVar_Record);
      // The pair is built from the buffer before DeleteAll runs: the current record's IdParent
      // together with id as the container. This selects the fields nested under the record being
      // deleted.
      attParentId = new KeyValuePair<ClaString, ClaString>(file.__CLA_CVar_Record.IdParent, (ClaString) (RTLSupport.AsCLASTRING(id)));
      this.DeleteAll(attParentId);
      // The base class's own child handling runs after the nested fields are removed.
      base.DeleteChildren(id);
      // Restores the saved record into the buffer.
      RTLSupport.__CLA_CopyFrom(file.__CLA_CVar_Record, origRecord);
    }
    [NonProc()]
    public int DerivedFields([ClaType(EClaType.CSTRING)] ClaString fieldId)
    {
      int num;
      num = 0;
      // Counts the records whose DerivedFromIdField equals fieldId. It writes fieldId into the
      // working record as the key value, so afterwards the buffer holds whatever the last NEXT
      // read. For example, if two fields derive from fieldId, two reads match, the third read
      // stops the loop, and the method returns 2.
      file.__CLA_CVar_Record.DerivedFromIdField.AssignString(fieldId);
      // SET with the key as both arguments positions at the key value now in the buffer, so the
      // first NEXT reads the first record at or after fieldId.
      RTLProcs.SET(file.ByDerivedFromIdField, file.ByDerivedFromIdField);
      while (true)
      {
        RTLProcs.NEXT(file);
        // ERRORCODE ends the loop at the end of the file, and the string comparison ends it once
        // the key has moved past fieldId.
        if (RTLProcs.ERRORCODE() != 0 || RTLSupport.StringNotEqual((string) file.__CLA_CVar_Record.DerivedFromIdField, (string) fieldId))
        {
          break;
        }
        num++;
      }
      return (num);
    }
  }
}
namespace Attributes
{
  using Clarion;
  /// <summary>Global area data declarations</summary>
  
  [GlobalClass()]
  public class GlobalSVGlobalAssemblyInfo
  {
    static GlobalSVGlobalAssemblyInfo()
    {
      // Registers the empty thread start and finish handlers with the runtime once, when the class
      // is first used.
      Clarion.RTL.CThreadSupport.AddOnStartHandler(new EventHandler(__OnStartThread));
      Clarion.RTL.CThreadSupport.AddOnFinishHandler(new EventHandler(__OnFinishThread));
    }
    private static void __OnStartThread(object sender, EventArgs args)
    {
    }
    private static void __OnFinishThread(object sender, EventArgs args)
    {
    }
    public static void __InitThreadSupport()
    {
    }
  }
  /// <summary>RevisionClass
  /// Global revision class for routines and data, always called Revision</summary>
  internal abstract class RevisionClass : IClaClass
  {
    /// <summary>
    /// Names of the five static fields in ClaOffset order, Version through SVRevision.
    /// </summary>
    public static string[] __CLA____FldNames;
    /// <summary>
    /// Created empty in the static constructor.
    /// </summary>
    public static System.Collections.Hashtable __CLA____FldExtNames;
    /// <summary>Internal version number (e.g., 4.0, 4.12, etc.)</summary>
    [ClaOffset(1)]
    public static int Version;
    /// <summary>Current internal subversion, usually 0</summary>
    [ClaOffset(2)]
    public static int Subversion;
    /// <summary>Current SVN revision number, if available</summary>
    [ClaOffset(3)]
    public static int Revision;
    /// <summary>SVN copyright notice, if available</summary>
    [FieldValueType(EFieldValueType.BrowseState)]
    [ClaOffset(4)]
    [ClaType(EClaType.CSTRING)]
    public static ClaString SVCopyright;
    /// <summary>SVN author's version string, if available</summary>
    [FieldValueType(EFieldValueType.BrowseState)]
    [ClaOffset(5)]
    [ClaType(EClaType.CSTRING)]
    public static ClaString SVRevision;
    /// <summary>
    /// Fills in the name table and the revision values; the last part of SVRevision repeats the
    /// Revision number.
    /// </summary>
    static RevisionClass()
    {
      string[] __CLA____inlinearray;
      __CLA____inlinearray = new string[5];
      __CLA____inlinearray[0] = "Version";
      __CLA____inlinearray[1] = "Subversion";
      __CLA____inlinearray[2] = "Revision";
      __CLA____inlinearray[3] = "SVCopyright";
      __CLA____inlinearray[4] = "SVRevision";
      __CLA____FldNames = __CLA____inlinearray;
      __CLA____FldExtNames = new System.Collections.Hashtable();
      Version = 10;
      Subversion = 0;
      Revision = 12799;
      SVCopyright = new ClaString("(c) 2001-2016 Example Vendor", true, ClaString.EStringKind.Heap);
      SVRevision = new ClaString("10.0.0.12799", true, ClaString.EStringKind.Heap);
    }
    private void __CLA___ClaInit()
    {
    }
    public void __CLA_CopyFrom(object grpFrom)
    {
      RevisionClass __CLA_localvar = (RevisionClass)grpFrom;
    }
  }
}
namespace DorbeVo.DataDictionary
{
  using Clarion;
  [GlobalClass()]
  public class GlobalDataDictionaryFiles
  {
    /// <summary>
    /// A sixteen-character heap string, allocated in the static constructor.
    /// </summary>
    [FieldValueType(EFieldValueType.BrowseState)][ClaType(EClaType.CSTRING)][ClaOffset(0)]
    public static ClaString GUIDStr;
    static GlobalDataDictionaryFiles()
    {
      // Registers the empty thread handlers, then allocates GUIDStr.
      Clarion.RTL.CThreadSupport.AddOnStartHandler(new EventHandler(__OnStartThread));
      Clarion.RTL.CThreadSupport.AddOnFinishHandler(new EventHandler(__OnFinishThread));
      GUIDStr = new ClaString(16, ClaString.EStringKind.Heap);
    }
    private static void __OnStartThread(object sender, EventArgs args)
    {
    }
    private static void __OnFinishThread(object sender, EventArgs args)
    {
    }
    public static void __InitThreadSupport()
    {
    }
  }
}
