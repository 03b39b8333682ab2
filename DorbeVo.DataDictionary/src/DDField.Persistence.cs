/*
 * Converts a data dictionary field to and from its stored form, and answers questions about where
 * it sits and what it is. ToRecord copies every property into a Fields.Record row, and DoInsert,
 * DoUpdate and DoDelete move that row through the base file while raising FieldUpdating (which can
 * cancel) and FieldUpdated. The field listens for PrefixChanged on either its topmost container or
 * its base file, and NewControls rewrites the USE labels in its window and report control text
 * whenever that prefix changes. Default sizes and pictures for each FieldType, validation in
 * CheckState, and helpers for reading text lines complete the file.
 */
#region using statements

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Clarion;
using DorbeVo.DataDictionary.Design;
using ICSharpCode.Core;
using System.Text;
using DorbeVo.DataDictionary.Schema;

#endregion

namespace DorbeVo.DataDictionary
{
    public partial class DDField : DDLabeledItem, DorbeVo.DataDictionary.Design.IColumn, DorbeVo.DataDictionary.Design.INamedDataDictionaryEntity, DorbeVo.DataDictionary.Design.IVariable, DorbeVo.DataDictionary.Design.IDataField, DorbeVo.DataDictionary.Design.IField, DorbeVo.DataDictionary.Design.INamedEntity, DorbeVo.DataDictionary.Design.IDataDictionaryEntity, DorbeVo.DataDictionary.Design.IIdEntity, DorbeVo.DataDictionary.Design.IDataDictionaryAudit, IEquatable<DorbeVo.DataDictionary.Design.IDataDictionaryEntity>
    {
        /// <summary>
        /// Builds a fresh row from the current property values. Booleans become bytes, enums become
        /// byte or short casts, and strings and Guids go through Convert.ToClaString. It also has a
        /// side effect: empty WindowControls or ReportControls are filled with the defaults on the
        /// field itself, not only in the row.
        /// </summary>
        internal Fields.Record ToRecord()
        {
            Fields.Record rec = new Fields.Record();
            rec.IdField = Convert.ToClaString(Id);
            // The owning row is always the base file, even when the field sits inside a group; the
            // group link is stored separately in IdContainer below.
            rec.IdParent = Convert.ToClaString(BaseFile.Id);
            rec.IsTriggerData = Convert.ToByte(IsTriggerData);
            rec.C6Ident = C6Ident;
            rec.Order = Order;
            // A field placed directly in the file stores Convert.nullGuid as its container, so
            // only fields nested in a DDContainerField point at a parent field.
            rec.IdContainer = Parent is DDContainerField ? Convert.ToClaString(Parent.Id) : Convert.nullGuid;
            rec.ColumnName = Convert.ToClaString(Label);
            // The upper-case copy of the label is stored beside the label itself, using invariant
            // culture so the result does not depend on the machine's locale.
            rec.ShadowColumnName = Convert.ToClaString(Label.ToUpperInvariant());
            rec.DerivedFromIdField = Convert.ToClaString(DerivedFromFieldId);
            rec.Description = Convert.ToClaString(Description);
            rec.DataType = (byte)DataType;
            rec.BaseType = Convert.ToClaString(BaseType);
            rec.DataTypePrefix = Convert.ToClaString(DataTypePrefix);
            rec.CreateAsType = Convert.ToByte(CreateAsType);
            rec.Threaded = Convert.ToByte(Threaded);
            rec.Scope = (byte)Scope;
            rec.Auto = Convert.ToByte(Auto);
            rec.Static = Convert.ToByte(Static);
            rec.Dll = Convert.ToByte(Dll);
            rec.External = Convert.ToByte(External);
            rec.Reference = Convert.ToByte(Reference);
            rec.Binary = Convert.ToByte(Binary);
            rec.Characters = Characters;
            rec.Places = Places;
            rec.Dimension1 = Dimension1;
            rec.Dimension2 = Dimension2;
            rec.Dimension3 = Dimension3;
            rec.Dimension4 = Dimension4;
            rec.RowPicture = Convert.ToClaString(RowPicture);
            rec.ScreenPicture = Convert.ToClaString(ScreenPicture);
            rec.PromptText = Convert.ToClaString(PromptText);
            rec.ColumnHeading = Convert.ToClaString(ColumnHeading);
            rec.PictureLocked = Convert.ToByte(PictureLocked);
            rec.FieldFreeze = Convert.ToByte(Freeze);
            rec.CaseAttribute = (byte)CaseAttribute;
            rec.TypingMode = (byte)TypingMode;
            rec.Justification = (byte)Justification;
            rec.Immediate = Convert.ToByte(FlagImmediate);
            rec.Password = Convert.ToByte(FlagPassword);
            rec.ReadOnly = Convert.ToByte(FlagReadOnly);
            rec.Offset = Offset;
            // With no OVER target, the Guid.Empty value is stored rather than a null.
            rec.IdOver = Convert.ToClaString(OverField == null ? Guid.Empty : OverField.Id);
            rec.ExternalName = Convert.ToClaString(ExternalName);
            rec.initialValue.type = (short)InitialValueType;
            rec.initialValue.details = Convert.ToClaString(InitialValue);
            rec.initialValue.seed = Seed;
            rec.initialValue.increment = Increment;
            rec.DoNotAutoPopulate = Convert.ToByte(DoNotAutoPopulate);
            rec.PopulationOrder = (byte)PopulationOrder;
            rec.FormTab = Convert.ToClaString(FormTab);
            rec.AddVerticalSpace = Convert.ToByte(AddVerticalSpace);
            rec.HelpID = Convert.ToClaString(HelpID);
            rec.Message = Convert.ToClaString(Message);
            rec.ToolTip = Convert.ToClaString(ToolTip);
            rec.Validity.ValidityChecks = (byte)ValidityChecks;
            rec.Validity.Choices = Convert.ToClaString(ValidationChoices);
            rec.Validity.Values = Convert.ToClaString(ValidationValues);
            rec.Validity.HasLow = Convert.ToByte(ValidationHasLow);
            rec.Validity.LowestValue = ValidationLowestValue;
            rec.Validity.HasHigh = Convert.ToByte(ValidationHasHigh);
            rec.Validity.HighestValue = ValidationHighestValue;
            rec.Validity.TrueValue = Convert.ToClaString(ValidationTrueValue);
            rec.Validity.FalseValue = Convert.ToClaString(ValidationFalseValue);
            rec.Validity.IdLookupTable = Convert.ToClaString(ValidationLookupTableId);
            // The default controls are written back to the property, so after saving the in-memory
            // field and the row hold the same text.
            if (String.IsNullOrEmpty(WindowControls))
                WindowControls = DefaultWindowControls;
            rec.WindowControls = Convert.ToClaString(TerminateString(WindowControls));
            if (String.IsNullOrEmpty(ReportControls))
                ReportControls = DefaultReportControls;
            rec.ReportControls = Convert.ToClaString(TerminateString(ReportControls));
            // The audit details are written into the row's own audit group, after all other
            // columns.
            Audit.ToAuditGroup(rec.Audit);
            return rec;
        }

        /// <summary>
        /// Clears the lookup table, derived-from field and over field references, then stops
        /// listening for prefix changes. It runs before a delete so the removed field no longer
        /// reacts to the items it referred to.
        /// </summary>
        private void RemoveEventHandlers()
        {
            ValidationLookupTable = null;
            DerivedFromField = null;
            OverField = null;

            ClearParentEventHandlers();
        }

        /// <summary>
        /// The order matters: references and handlers are dropped first, then the base file removes
        /// the field, and only then are listeners told it was removed.
        /// </summary>
        protected override void DoDelete()
        {
            RemoveEventHandlers();
            BaseFile.DeleteField(this);
            OnRemoved();
        }

        /// <summary>
        /// Turns reordering off for this one delete and back on afterwards, so the other fields'
        /// Order values are left as they are while the field goes.
        /// </summary>
        internal void DeleteNoReorder()
        {
            reorder = false;
            Delete();
            reorder = true;
        }

        /// <summary>
        /// A FieldUpdating handler can cancel the insert. Otherwise the base file inserts the
        /// field, FieldUpdated fires, and OnDisk is set so that later calls to DoUpdate take
        /// effect.
        /// </summary>
        protected override void DoInsert()
        {
            if (!OnUpdating())
                return;

            BaseFile.InsertField(this);

            if (FieldUpdated != null)
                FieldUpdated(this, null);
            OnDisk = true;
        }

        /// <summary>
        /// Every FieldUpdating handler receives the same CancelEventArgs, so the result depends on
        /// Cancel once the last handler has run. With no handlers the update always goes ahead.
        /// </summary>
        private bool OnUpdating()
        {
            if (FieldUpdating != null)
            {
                System.ComponentModel.CancelEventArgs args = new System.ComponentModel.CancelEventArgs();
                FieldUpdating(this, args);
                if (args.Cancel)
                    return false;
            }

            return true;
        }

        protected override void DoUpdate()
        {
            // prevent the record status being changed for a field that is not on disk yet
            if (!OnDisk)
                return;

            // The same cancellable FieldUpdating step as an insert. A cancelled update leaves the
            // base file unchanged and raises no FieldUpdated.
            if (!OnUpdating())
                return;

            BaseFile.UpdateField(this);

            if (FieldUpdated != null)
                FieldUpdated(this, null);
        }

        /// <summary>
        /// Skips the save when the owning dictionary is read-only. A field that has no dictionary
        /// yet still goes through base.Update.
        /// </summary>
        public override void Update()
        {
            if (DerivedFields.Count >= 0 && (DataDictionary == null || !DataDictionary.ReadOnly))
                base.Update();
        }

        /// <summary>
        /// Calls base.Update directly and does not apply the read-only check made in the public
        /// Update.
        /// </summary>
        private void Update(bool doCheck)
        {
            base.Update();
        }

        protected internal override IndexedDataDictionaryTable Table
        {
            // Field rows live in the Fields table of the dictionary's physical file, whatever file
            // or group the field belongs to.
            get { return DataDictionary.PhysicalFile.Fields; }
        }

        internal override void DoRemoveSideEffects(ItemDeleteSideEffectsEventArgs deleteArgs)
        {
            if (DerivedFields.Count >= 0)
            {
                base.DoRemoveSideEffects(deleteArgs);
            }
        }

        public override string TypeName
        {
            get { return "Field"; }
        }

        public override DictionaryItemType ItemType
        {
            get { return DictionaryItemType.Field; }
        }

        /// <summary>
        /// Rewrites the label inside each ",USE(" in the control text so it carries the current
        /// prefix. For each match, k skips "USE(" and an optional '?'. labelStart is set just past
        /// the first run of colons after the match. The text between the two is replaced by the
        /// prefix. Example: ",USE(?OLD:Name)" becomes ",USE(?" + prefix + "Name)". For PROMPT and
        /// RADIO labels such as ",USE(?OLD::Prompt)", the field label and a colon are also put
        /// back: ",USE(?" + prefix + Label + ":Prompt)".
        /// </summary>
        private string NewControls(string oldControls)
        {
            try
            {
                int loc = 0;
                while (loc != -1 && oldControls != null)
                {
                    loc = oldControls.IndexOf(",USE(", loc);
                    if (loc != -1)
                    {
                        // The prefix is read again for each match. prefixParent must be set and
                        // must implement IFieldContainer.
                        string prefix = ((IFieldContainer)prefixParent).FieldPrefix;
                        bool colonsFound = false;
                        int k = oldControls[loc + 5] == '?' ? 6 : 5;
                        int labelStart = oldControls.IndexOf(':', loc);
                        if (labelStart != -1)
                        {
                            while (oldControls[labelStart] == ':')
                                labelStart++;
                            // A colon found after the next line break belongs to a later control.
                            // In that case this USE has no prefixed label, so the prefix is
                            // inserted at the start of the label and nothing is removed.
                            int nextEOL = oldControls.IndexOf("\r\n", loc);
                            if (nextEOL != -1 && nextEOL < labelStart)
                            {
                                // USE inside control that has no prompt
                                labelStart = loc + k;
                            }
                            else
                            {
                                if ((oldControls.Length >= labelStart + 6 && oldControls.Substring(labelStart, 6).ToUpperInvariant() == "PROMPT") ||
                                    (oldControls.Length >= labelStart + 5 && oldControls.Substring(labelStart, 5).ToUpperInvariant() == "RADIO"))
                                    colonsFound = true;
                            }
                        }
                        else
                        {
                            // USE inside control that has no prompt
                            labelStart = loc + k;
                        }

                        if (colonsFound)
                            oldControls = oldControls.Substring(0, loc + k) + prefix + Label + ":" + oldControls.Substring(labelStart);
                        else
                            oldControls = oldControls.Substring(0, loc + k) + prefix + oldControls.Substring(labelStart);
                        // The search resumes one character after the start of the ",USE(" just
                        // handled, so the same match is not found again; the rewritten text after
                        // it is searched normally.
                        loc++;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while parsing is shown to the user together with the label and the
                // text as it stood. The partly rewritten text is still returned.
                MessageBox.Show(ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.MainForm, Label + "\r\n" + oldControls + "\r\n" + e.ToString());
            }
            return oldControls;
        }

        /// <summary>
        /// Handler for PrefixChanged. Both control texts are rewritten and the field is saved.
        /// Invalid-operation failures during that save are swallowed, so a field that cannot be
        /// saved at that moment keeps its new text in memory only.
        /// </summary>
        private void ParentPrefixChanged(object sender, EventArgs args)
        {
            WindowControls = NewControls(WindowControls);
            ReportControls = NewControls(ReportControls);

            try
            {
                Update();
            }
            catch (Clarion.RTL.InvalidClarionOperationException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Chooses whose prefix this field follows and subscribes to it. When the base file allows
        /// child prefixes, it walks up the chain of parents recursively until it reaches the item
        /// directly under the base file; that item is cast to DDContainerField. In every other case
        /// it uses the base file. Example: a field in group B inside group A inside the file
        /// follows A.
        /// </summary>
        private void SetPrefixParent(DataDictionaryItem parent)
        {
            if (parent == null)
            {
                prefixParent = null;
                return;
            }

            if (BaseFile.ChildCanHavePrefix && parent is DDBaseFile == false)
            {
                if (parent.Parent is DDBaseFile)
                {
                    prefixParent = parent;
                    ((DDContainerField)parent).PrefixChanged += ParentPrefixChanged;
                    return;
                }

                SetPrefixParent(parent.Parent);
                return;
            }

            prefixParent = BaseFile;
            BaseFile.PrefixChanged += ParentPrefixChanged;
        }

        /// <summary>
        /// Unsubscribes from whichever kind of object prefixParent is. prefixParent itself is not
        /// changed here; SetPrefixParent overwrites it.
        /// </summary>
        internal void ClearParentEventHandlers()
        {
            if (prefixParent != null)
            {
                if (prefixParent is DDContainerField)
                {
                    ((DDContainerField)prefixParent).PrefixChanged -= ParentPrefixChanged;
                }
                else if (prefixParent is DDBaseFile)
                {
                    ((DDBaseFile)prefixParent).PrefixChanged -= ParentPrefixChanged;
                }
            }
        }

        /// <summary>
        /// Re-parenting has to happen in this order. Old handlers are removed while prefixParent
        /// still names the old owner, and the old prefix is read before the move. After the move
        /// the new prefix source is subscribed, and the control text is rewritten only if the
        /// prefix actually differs.
        /// </summary>
        public override DataDictionaryItem Parent
        {
            protected internal set
            {
                ClearParentEventHandlers();

                string oldPrefix = ParentPrefix;

                base.Parent = value;

                SetPrefixParent(value);

                if (value != null && oldPrefix != ParentPrefix)
                {
                    WindowControls = NewControls(WindowControls);
                    ReportControls = NewControls(ReportControls);
                }
            }
        }

        /// <summary>
        /// Shows the corruption warning at most once per dictionary, because WarningShown is set
        /// before anything is shown. During an upgrade the flag is still set but nothing appears. A
        /// read-only dictionary gets the message saying the problem cannot be fixed.
        /// </summary>
        private void ShowWarning()
        {
            if (!DataDictionary.WarningShown)
            {
                DataDictionary.WarningShown = true;
                if (!DataDictionary.DoingUpgrade)
                    if (DataDictionary.ReadOnly)
                        MessageService.ShowWarning(ResourceService.GetString("DorbeVo.DataDictionary.Change.CorruptionCantFix.Warning"));
                    else
                        MessageBox.Show(ICSharpCode.SharpDevelop.Gui.WorkbenchSingleton.MainForm, ResourceService.GetString("DorbeVo.DataDictionary.Change.Corruption.Warning"), ResourceService.GetString("DorbeVo.DataDictionary.Title"),
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }


        /// <summary>
        /// Returns the parent files of relations in which this field's file is the child, the
        /// relation has a parent key, and this field appears in the parent mappings. The same
        /// collection object is cleared and refilled on every read, so a list kept from an earlier
        /// read changes too.
        /// </summary>
        public GuidKeyedCollection<DDFile> PossibleMustBeInFileList
        {
            get
            {
                if (listOfRelationsUsingThisField == null)
                    listOfRelationsUsingThisField = new GuidKeyedCollection<DDFile>();
                else
                    listOfRelationsUsingThisField.Clear();
                if (File != null)
                    foreach (DDRelation rel in File.Relations)
                    {
                        DDFile parentFile = rel.ParentFile;
                        if (rel.ChildFile == File)
                        {
                            if (rel.ParentKey != null && rel.ParentMappings.HasField(this))
                            {
                                listOfRelationsUsingThisField.Add(parentFile);
                            }
                        }
                    }
                return listOfRelationsUsingThisField;
            }
        }

        /// <summary>
        /// This returns a list of containers that this field is in ordered from the top level down.
        /// </summary>
        public List<DDField> ContainerList
        {
            // Built recursively from the outermost container inward. Example: a field inside group
            // B, which is inside group A, gives [A, B]. A field placed directly in a file gives an
            // empty list.
            get
            {
                List<DDField> list = new List<DDField>();

                if (Parent is DDContainerField)
                {
                    list.AddRange(((DDContainerField)Parent).ContainerList);
                    list.Add((DDContainerField)Parent);
                }

                return list;
            }
        }

        /// <summary>
        /// Used to copy all the derived from attributes from the specifed field to this one.
        /// </summary>
        public void AssignDerivedFrom(DDField itemCopied, bool includingPrompts)
        {
            AddVerticalSpace = itemCopied._AddVerticalSpace;
            Auto = itemCopied.uninitialised;
            fileNameOfBaseType = itemCopied.fileNameOfBaseType;
            Binary = itemCopied.isBinary;
            CaseAttribute = itemCopied.dataEntryCase;
            try
            {
                Characters = itemCopied._Characters;
            }
            catch (OverflowException)
            {
                // Characters is bounded by Places, so set Places first and retry
                Places = itemCopied.decimalPlaces;
                // Places is assigned again later in this method, so the final value matches the
                // source either way.
                Characters = itemCopied._Characters;
            }
            if (includingPrompts || !String.IsNullOrEmpty(itemCopied.ColumnHeading))
                ColumnHeading = itemCopied.heading;
            CreateAsType = itemCopied.isType;
            DataType = itemCopied.fieldType;
            DataTypePrefix = itemCopied._DataTypePrefix;

            Description = itemCopied.fieldDescription;

            Dimension1 = itemCopied._Dimension1;
            Dimension2 = itemCopied._Dimension2;
            Dimension3 = itemCopied._Dimension3;
            Dimension4 = itemCopied._Dimension4;

            Dll = itemCopied.isInADll;
            DoNotAutoPopulate = itemCopied._DoNotAutoPopulate;
            External = itemCopied.isExernal;
            ExternalName = itemCopied.nameAttribute;
            FlagImmediate = itemCopied.immediateFlag;
            FlagPassword = itemCopied.password;
            FlagReadOnly = itemCopied.readOnlyFlag;
            FormTab = itemCopied.theFormThisFieldShouldAppearOn;
            HelpID = itemCopied._HelpID;
            // The OVER relationship is handled by UpdateDerivedOver rather than by copying a
            // value.
            UpdateDerivedOver(itemCopied);
            InitialValueType = itemCopied.InitialValueType;
            initialValueValue = itemCopied.initialValueValue;
            initialSeed = itemCopied.initialSeed;
            initialIncrement = itemCopied.initialIncrement;
            Justification = itemCopied.textJustification;
            if (includingPrompts || !String.IsNullOrEmpty(itemCopied.helpMessage))
                Message = itemCopied.helpMessage;
            Offset = itemCopied.justificationOffset;
            PictureLocked = itemCopied.pictureIsLocked;
            Places = itemCopied.decimalPlaces;
            PopulationOrder = itemCopied._PopulationOrder;
            if (includingPrompts || !String.IsNullOrEmpty(itemCopied.prompt))
                PromptText = itemCopied.prompt;
            Reference = itemCopied.referenceField;
            RowPicture = itemCopied._RowPicture;
            Scope = itemCopied.fieldScope;
            ScreenPicture = itemCopied.screenPictureValue;
            Static = itemCopied.isStatic;
            Threaded = itemCopied.isThreaded;
            if (includingPrompts || !String.IsNullOrEmpty(itemCopied.helpToolTip))
                ToolTip = itemCopied.helpToolTip;
            TypingMode = itemCopied.typingMode;
            ValidityChecks = itemCopied.validityType;
            ValidationChoices = itemCopied.choices;
            ValidationValues = itemCopied.values;
            ValidationHasLow = itemCopied.validationCanBeLow;
            ValidationLowestValue = itemCopied.lowestValue;
            ValidationHasHigh = itemCopied.validationCanBeHigh;
            ValidationHighestValue = itemCopied.highValue;
            ValidationTrueValue = itemCopied.trueValue;
            ValidationFalseValue = itemCopied.falseValue;
            ValidationLookupTable = itemCopied.ValidationLookupTable;
            // Every occurrence of the source's name in its control text is replaced with this
            // field's name. When the source has no control text, the defaults are used.
            ReportControls = itemCopied.reportControls == null ? DefaultReportControls : itemCopied.reportControls.Replace(itemCopied.Name, Name);
            WindowControls = itemCopied.windowControls == null ? DefaultWindowControls : itemCopied.windowControls.Replace(itemCopied.Name, Name);

        }



        public static string DefaultPicture(FieldType fieldType, uint fieldCharacters, ushort fieldPlaces)
        {
            // CSTRING and PSTRING pictures are one character shorter than the declared size.
            // Example: a CSTRING(21) gets "@s20".
            if (fieldType == FieldType.CSTRING || fieldType == FieldType.PSTRING)
                fieldCharacters--;

            uint digits;
            switch (fieldType)
            {
                case FieldType.BYTE:
                case FieldType.SBYTE:
                    return "@n3";
                case FieldType.SHORT:
                    return "@n-7";
                case FieldType.USHORT:
                    return "@n6";
                case FieldType.DATE:
                    return "@d17";
                case FieldType.TIME:
                    return "@t7";
                case FieldType.LONG:
                    return "@n-14";
                case FieldType.ULONG:
                    return "@n13";
                case FieldType.REAL:
                    return "@n10.2";
                case FieldType.SREAL:
                    return "@n10.2";
                case FieldType.DECIMAL:
                case FieldType.PDECIMAL:
                    digits = fieldCharacters + 1;
                    digits += (uint)((int)(fieldCharacters - fieldPlaces - 1) / 3);
                    if (fieldPlaces > 0)
                        digits++;
                    return "@n-" + digits + "." + fieldPlaces;
                case FieldType.Float:
                    return "@n10.2";
                case FieldType.Double:
                    return "@n10.2";
                case FieldType.SIGNED:
                    return "@n-14";
                case FieldType.UNSIGNED:
                    return "@n13";
                case FieldType.STRING:
                case FieldType.CSTRING:
                case FieldType.PSTRING:
                case FieldType.MEMO:
                case FieldType.UString:
                    if (fieldCharacters > 255)
                        return "@s255";
                    else if (fieldCharacters == 0)
                        return "";
                    return "@s" + fieldCharacters;
                default:
                    return "@s20";
            }
        }

        /// <summary>
        /// Decides whether a type change keeps a compatible layout. The two decimal types are
        /// similar to each other, the four string types are similar to one another, and MEMO is
        /// similar only to MEMO. Any other type is similar to a type outside these groups only when
        /// CGroupBuffer.FixedSize reports the same size for both.
        /// </summary>
        private bool SimilarType(FieldType type1, FieldType type2)
        {
            switch (type1)
            {
                case FieldType.DECIMAL: // allow packed to be changed
                case FieldType.PDECIMAL:
                    return type2 == FieldType.DECIMAL || type2 == FieldType.PDECIMAL;

                case FieldType.STRING: // the string types are interchangeable
                case FieldType.CSTRING:
                case FieldType.PSTRING:
                case FieldType.UString:
                    return type2 == FieldType.STRING || type2 == FieldType.CSTRING || type2 == FieldType.PSTRING || type2 == FieldType.UString;

                case FieldType.MEMO:
                    return type2 == FieldType.MEMO;
            }
            switch (type2)
            {
                case FieldType.DECIMAL:
                case FieldType.PDECIMAL:
                case FieldType.STRING:
                case FieldType.CSTRING:
                case FieldType.PSTRING:
                case FieldType.MEMO:
                case FieldType.UString:
                    return false;
            }
            return CGroupBuffer.FixedSize((ClarionCompilerFile.FieldType)type1) == CGroupBuffer.FixedSize((ClarionCompilerFile.FieldType)type2);
        }


        /// <summary>
        /// Sets the default length and decimal places for a type; places are reset to zero first.
        /// Fixed-width types take their size from CGroupBuffer.FixedSize, variable types take
        /// theirs from the dictionary options, and other types get zero characters.
        /// </summary>
        public static void DefaultSize(FieldType fieldType, ref uint fieldCharacters, ref ushort fieldPlaces)
        {
            fieldPlaces = 0;
            switch (fieldType)
            {
                case FieldType.BYTE:
                case FieldType.SBYTE:
                case FieldType.SHORT:
                case FieldType.USHORT:
                case FieldType.LONG:
                case FieldType.ULONG:
                case FieldType.REAL:
                case FieldType.SREAL:
                case FieldType.Float:
                case FieldType.Double:
                case FieldType.DATE:
                case FieldType.TIME:
                case FieldType.SIGNED:
                case FieldType.UNSIGNED:
                    fieldCharacters = CGroupBuffer.FixedSize((ClarionCompilerFile.FieldType)fieldType);
                    break;

                case FieldType.DECIMAL:
                case FieldType.PDECIMAL:
                case FieldType.STRING:
                case FieldType.CSTRING:
                case FieldType.PSTRING:
                case FieldType.MEMO:
                case FieldType.UString:
                    FieldOptions opt = DataDictionaryOptionsService.Instance.GetTypeOptions(fieldType);
                    fieldCharacters = opt.DefaultCharacters;
                    if (fieldType == FieldType.DECIMAL || fieldType == FieldType.PDECIMAL)
                    {
                        // Decimal lengths are capped at 31, and places are then clipped to that
                        // length. Example: options of 40 characters and 35 places give 31 and 31.
                        if (fieldCharacters > 31)
                            fieldCharacters = 31;

                        fieldPlaces = opt.DefaultPlaces;
                        if (fieldPlaces > fieldCharacters)
                            fieldPlaces = (ushort)fieldCharacters;
                    }

                    break;

                default:
                    fieldCharacters = 0;
                    break;
            }
        }

        /// <summary>
        /// True for any parent other than the base file, including a field that has no parent yet.
        /// </summary>
        public bool IsInGroup()
        {
            return Parent is DDBaseFile == false;
        }

        public bool IsInFile
        {
            // A trigger-data field counts as in the file only when its base file is a pool.
            get { return (File != null && IsTriggerData == false) || BaseFile is DDPool; }
        }

        /// <summary>
        /// This indicates whether the field is logged as the Primary key as a component of an autonumber identifier.
        /// </summary>
        public bool IsAutoNumber
        {
            // True when a key with the auto-number attribute ends with this field, compared by Id.
            // Fields that use the RULSet validity type are never reported.
            get
            {
                if (IsInFile && ValidityChecks != FieldValidationType.RULSet)
                    foreach (DDKey key in File.Keys)
                        if (key.AttributeAutoNum && key.KeyComponents.Count > 0 && key.KeyComponents[key.KeyComponents.Count - 1].Field.Id == Id)
                            return true;
                return false;
            }
        }

        /// <summary>
        /// This indicates whether the field is contained in an application (rather than a file).
        /// </summary>
        public bool IsInApp
        {
            // Walks up the parents until it finds a FieldList or runs out of parents.
            get
            {
                DataDictionaryItem parent = Parent;
                while (parent != null && parent is FieldList == false)
                    parent = parent.Parent;
                return parent is FieldList;
            }
        }

        /// <summary>
        /// This indicates whether the field is contained in an application (rather than a file), and returns whether it is a local.
        /// </summary>
        public bool IsParentFieldsList(ref bool isLocalList)
        {
            DataDictionaryItem parent = Parent;
            while (parent != null && parent is FieldList == false)
                parent = parent.Parent;
            FieldList list = parent as FieldList;
            if (list == null)
                return false;

            isLocalList = list.IsLocal;
            return true;
        }

        /// <summary>
        /// This indicates whether the field is a Memo or a BLOB.
        /// </summary>
        public bool IsBLOBorMEMO
        {
            get
            {
                // BLOB is tested on ActualDataType, but MEMO on the declared DataType.
                return (this.ActualDataType == FieldType.BLOB || this.DataType == FieldType.MEMO);
            }
        }

        /// <summary>
        /// This indicates whether the field is in a File with a Many to 1 link.
        /// </summary>
        public bool IsInManyTo1()
        {
            // Searches all relations of the real file for those in which this field's file is the
            // child, and matches the parent mappings against this field by Id.
            if (File == null)
                return false;

            foreach (DDRelation rel in File.RealFile.AllRelations)
                if (rel.ChildFile.RealFile == File)
                    if (rel.ParentMappings != null && rel.ParentMappings.Count > 0)
                        foreach (DDRelationMapping mapping in rel.ParentMappings)
                            if (mapping.Field != null && mapping.Field.Id == Id)
                                return true;

            return false;
        }

        /// <summary>
        /// Checks are made in order and the first failure throws InvalidItemException, naming the
        /// property to focus. For choice validation, the choices and values split on '|' must have
        /// equal counts. Example: "A|B|C" with "1|2" gives 3 against 2 and throws. Base checks run
        /// only if every check here passes.
        /// </summary>
        public override void CheckState(bool recordValid)
        {
            if (ValidityChecks == FieldValidationType.InList)   // List of Choices
            {
                if (String.IsNullOrEmpty(ValidationChoices))
                    throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Fields.Exception.MustHaveChoices"), "ValidationChoices");
                if (!String.IsNullOrEmpty(ValidationValues))
                {
                    string[] choices = ValidationChoices.Split(new char[] { '|' });
                    string[] values = ValidationValues.Split(new char[] { '|' });
                    if (choices.Length != values.Length)
                        throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Fields.Exception.SameNumberOfChoicesAndValues"), "ValidationChoices");
                }
            }

            if (DataType == FieldType.LIKE && String.IsNullOrEmpty(BaseType))
                throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Fields.Exception.LikeMustHaveBase"), "BaseType");
            if (MustBeReference && !Reference)
                throw new InvalidItemException(this, String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Fields.Exception.MustBeReference"), DataType), "DataType");

            // Runs only when the record is not already valid. The figure in the message is how
            // many bytes this field could have. Example: a 4000-byte limit, a 4100-byte record and
            // a 200-byte field give 100.
            if (!recordValid && CanHaveCharacters && File != null && File.Size > File.FileDriver.Base.MaxRecordLength)
                throw new InvalidItemException(this, String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Fields.Exception.TooBig"), File.FileDriver.Base.MaxRecordLength + FieldSize - File.Size), "Characters");
            if (DataType == FieldType.CSTRING || DataType == FieldType.PSTRING)
            {
                // CSTRING and PSTRING need at least two characters, which matches the one
                // character DefaultPicture leaves out of their display length.
                if (Characters < 2)
                    throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Fields.Exception.MustBeGreaterThan1"), "Characters");
            }

            // An empty screen picture fails here as well as one that DDValidate rejects.
            if (String.IsNullOrEmpty(ScreenPicture) || !DDValidate.Field.Picture(ScreenPicture))
                throw new InvalidItemException(this, String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Field.Validation.InvalidPicture"), ResourceService.GetString("DorbeVo.DataDictionary.Field.Screen")), "ScreenPicture");

            base.CheckState(recordValid);
        }

        /// <summary>
        /// This will return true if this field is a Timestamp.
        /// </summary>
        public bool IsTimeStamp
        {
            // True for an 8-character STRING that has no OVER of its own and is followed, in its
            // container, by a group laid OVER it. That group must hold exactly two fields: a DATE
            // first and a TIME second. The last field in a container is never a timestamp.
            get
            {
                if (DataType == FieldType.STRING && Characters == 8 && OverField == null && Container.Fields.IndexOf(this) < Container.Fields.Count - 1)
                {
                    DDContainerField overGroup = Container.Fields[Container.Fields.IndexOf(this) + 1] as DDContainerField;
                    if (overGroup != null && overGroup.OverField == this && overGroup.Fields.Count == 2 && overGroup.Fields[0].DataType == FieldType.DATE && overGroup.Fields[1].DataType == FieldType.TIME)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// This indicates whether the field is a Number (so would be right justified).
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                if (DataType == FieldType.REAL || DataType == FieldType.DECIMAL || DataType == FieldType.BYTE || DataType == FieldType.PDECIMAL || DataType == FieldType.SHORT || DataType == FieldType.SIGNED || DataType == FieldType.SREAL ||
                DataType == FieldType.USHORT || DataType == FieldType.LONG || DataType == FieldType.ULONG || DataType == FieldType.UNSIGNED || DataType == FieldType.Float || DataType == FieldType.Double)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// This indicates whether the field is a String.
        /// </summary>
        public bool IsString
        {
            get
            {
                if (DataType == FieldType.ASTRING || DataType == FieldType.UString || DataType == FieldType.STRING || DataType == FieldType.CSTRING || DataType == FieldType.PSTRING)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// A line counts as empty when it has no characters or starts with '!', which begins a
        /// comment in Clarion source.
        /// </summary>
        private static bool IsEmpty(string line)
        {
            return (line.Length == 0) || (line[0] == '!');
        }

        /// <summary>
        /// Trims spaces and tabs and moves pos forward past empty lines. It stops at the last line
        /// even if that line is empty, so the caller gets back an empty string there. pos must
        /// already be inside the array.
        /// </summary>
        private static string SkipBlankLines(string[] lines, ref int pos)
        {
            string line = lines[pos].Trim(new char[] { ' ', '\x09' });
            while (IsEmpty(line) && pos < lines.Length - 1)
                line = lines[++pos].Trim(new char[] { ' ', '\x09' });

            return line;
        }

        /// <summary>
        /// When the text starts with a single quote, the first and last characters are dropped
        /// without checking that the last one is a quote. A lone "'" is returned unchanged.
        /// </summary>
        private static string StripQuotes(string instr)
        {
            if (instr.Length > 1 && instr[0] == '\'')
                return instr.Substring(1, instr.Length - 2);
            else
                return instr;
        }
    }
}
