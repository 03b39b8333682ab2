/*
 * Keeps a data dictionary field's validation settings and its window and report control text, and
 * handles copying, updating and loading the field from a stored record. Each property setter that
 * changes a value takes a copy with GetTouchCopy, changes the value, passes the copy to Touch, and
 * then raises the matching Changed event if one is hooked. The lookup table is stored first as an
 * id and resolved to a DDFile on first read. The control text falls back to text built from the
 * prompt, name, picture, justification and validation settings whenever nothing is stored.
 * FromRecord fills every property with touching suspended and saves the field again only when a
 * loaded value had to be repaired during an upgrade.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Gui;

using Clarion.Driver;
using DorbeVo.DataDictionary.Design;
using System.Drawing.Design;
using System.Data;
using ICSharpCode.Core;

namespace DorbeVo.DataDictionary {
	public partial class DDField : DDLabeledItem, IColumn
	{
            /// <summary>
            /// Lower bound for range validation; the event fires only when the stored value
            /// actually changes, so assigning the same number is silent.
            /// </summary>
            public double ValidationLowestValue {
                get { return lowestValue; }
                set {
                    if (lowestValue != value) {
                        DataDictionaryItem copy = GetTouchCopy();
                        lowestValue = value;
                        Touch(copy);
                        if (ValidationLowestValueChanged != null)
                            ValidationLowestValueChanged(this, EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// Turning the flag off resets the highest value to 0 first; touching is suspended
            /// around that reset, and one Touch with the copy taken before it covers the whole
            /// change.
            /// </summary>
            public bool ValidationHasHigh {
                get { return validationCanBeHigh; }
                set {
                    if (validationCanBeHigh != value) {
                        DataDictionaryItem copy = GetTouchCopy();
                        SuspendTouching();
                        if (validationCanBeHigh)
                            ValidationHighestValue = 0;
                        validationCanBeHigh = value;
                        EnableTouching();
                        Touch(copy);
                    }
                }
            }

            /// <summary>
            /// Upper bound for range validation, kept even while ValidationHasHigh is false; only a
            /// changed value touches the item and raises ValidationHighestValueChanged.
            /// </summary>
            public double ValidationHighestValue {
                get { return highValue; }
                set {
                    if (highValue != value) {
                        DataDictionaryItem copy = GetTouchCopy();
                        highValue = value;
                        Touch(copy);
                        if (ValidationHighestValueChanged != null)
                            ValidationHighestValueChanged(this, EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// Compared through IsDifferentString rather than !=, so the string comparison rule
            /// lives in one place for both the true and false values.
            /// </summary>
            public string ValidationTrueValue {
                get { return trueValue; }
                set {
                    if (IsDifferentString( trueValue, value ) ) {
                        DataDictionaryItem copy = GetTouchCopy();
                        trueValue = value;
                        Touch(copy);
                        if (ValidationTrueValueChanged != null)
                            ValidationTrueValueChanged(this, EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// Paired with ValidationTrueValue; WriteTrueFalse emits both only when validity checks
            /// are Boolean and at least one of the two is non-empty.
            /// </summary>
            public string ValidationFalseValue {
                get { return falseValue; }
                set {
                    if (IsDifferentString(falseValue, value)) {
                        DataDictionaryItem copy = GetTouchCopy();
                        falseValue = value;
                        Touch(copy);
                        if (ValidationFalseValueChanged != null)
                            ValidationFalseValueChanged(this, EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// Gives the id even before the table is resolved: the stored lookupTableId while
            /// lookupTable is null, otherwise the resolved table's own Id.
            /// </summary>
            Guid ValidationLookupTableId { get { return lookupTable == null ? lookupTableId : lookupTable.Id; } }

            /// <summary>
            /// The getter resolves lazily: a null table with a non-empty id is looked up through
            /// FindTable and assigned through this same setter, so the relationship events get
            /// hooked as part of the first read.
            /// </summary>
            public DDFile ValidationLookupTable {
                get {
                    // Touching is suspended so that resolving a stored id on read does not count
                    // as an edit of the field.
                    if (lookupTable == null && lookupTableId != Guid.Empty) {
                        SuspendTouching();
                        ValidationLookupTable = SchemaDataDictionary.FindTable(lookupTableId);
                        EnableTouching();
                    }
                    return lookupTable;
                }
                // The setter clears the stored id, moves the removal handlers from the old
                // relationship to the new one, and drops the lookup entirely when the new table
                // has no lookup relation to this field.
                set {
                    if (lookupTable != value) {
                        DataDictionaryItem copy = GetTouchCopy();
                        // Once a table is assigned or cleared, the object reference is the source
                        // of truth, so the id must not trigger another lazy lookup.
                        lookupTableId = Guid.Empty;
                        // Handlers are removed from the old relationship before it is replaced;
                        // otherwise removing that relationship later would still reset this
                        // field's validation.
                        if (lookupTable != null) {
                            lookupRelationship.ItemRemoved -= ValidationLookupTable_ItemRemoved;
                            lookupRelationship.ItemRemovedSideEffectsEvent -= ValidationLookupTable_ItemRemovedSideEffects;
                        }
                        lookupTable = value;
                        if (value != null) {
                            // A lookup is only valid through an existing relation between the
                            // table and this field; GetLookupRelation returning null means no such
                            // relation exists.
                            lookupRelationship = SchemaDataDictionary.GetLookupRelation(lookupTable, this);
                            // With no relation, the change is reported through
                            // UpgradeCausedChange, the lookup and its validity check are cleared
                            // with touching suspended, and Update writes the result.
                            if (lookupRelationship == null) {
                                SuspendTouching();
                                SchemaDataDictionary.UpgradeCausedChange(this, ResourceService.GetString("DorbeVo.DataDictionary.Conversion.Lookup.Removed"), 
                                    string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Conversion.Lookup.Removed.Cause"), File, value));
                                lookupTable = null;
                                ValidityChecks = FieldValidationType.None;
                                EnableTouching();
                                Update();
                            }
                            else {
                                lookupRelationship.ItemRemoved += ValidationLookupTable_ItemRemoved;
                                lookupRelationship.ItemRemovedSideEffectsEvent += ValidationLookupTable_ItemRemovedSideEffects;
                            }
                        }
                        Touch(copy);
                    }
                }
            }

            /// <summary>
            /// Lists the parent files of every relation in which this field's file is the child and
            /// one of the parent mappings uses this field's Id; each parent appears once. Returns
            /// null when the field has no file.
            /// </summary>
            public DDFile[] ValidLookupTables {
                get {
                    if (File != null) {
                        List<DDFile> retVal = new List<DDFile>();
                        // Relations are read from RealFile, and the child test also compares
                        // against the real file, so the same relations are found from either side
                        // of File.
                        foreach (DDRelation rel in File.RealFile.AllRelations) {
                            if (rel.ChildFile.RealFile == File
                                && rel.ParentMappings != null && rel.ParentMappings.Count > 0 
                                && !retVal.Contains(rel.ParentFile)) {
                                foreach (DDRelationMapping map in rel.ParentMappings) {
                                    if (map.Field != null
                                        && map.Field.Id == Id) {
                                        retVal.Add(rel.ParentFile);
                                        break;
                                    }
                                }
                                }
                            }
                        return retVal.ToArray();
                        }
                    return null;
                    }
                }

            /// <summary>
            /// Reassigning the property to itself forces the lazy lookup to run now; if the table
            /// is already resolved the setter sees no change and does nothing.
            /// </summary>
            internal virtual void SetInFile()
                {
                ValidationLookupTable = ValidationLookupTable;
                }

            /// <summary>
            /// Called when the lookup relationship is removed: the field no longer has a table to
            /// check against, so its validity check is reset to None and saved.
            /// </summary>
            void ValidationLookupTable_ItemRemoved(object sender, DataDictionaryEventArgs e) {
                ValidityChecks = FieldValidationType.None;
                Update();
            }

            /// <summary>
            /// Adds this field to the deletion side-effects list unless the item being removed is
            /// the field's own base file, in which case the field goes with it anyway.
            /// </summary>
            void ValidationLookupTable_ItemRemovedSideEffects(object sender, ItemDeleteSideEffectsEventArgs e) {
                if (e.Item != BaseFile) {
                    e.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.Field.Delete.FieldLookup"));
                }
            }
            #region Window and Report Controls
            /// <summary>
            /// Returns null or empty input unchanged and adds CRLF only when missing, so "A"
            /// becomes "A\r\n" and "A\r\n" stays as is.
            /// </summary>
            static string CRLFTeminatedString(string value) {
                if ((string.IsNullOrEmpty(value) || value.EndsWith("\r\n")))
                    return value;
                return value + "\r\n";
            }

            /// <summary>
            /// Same result as CRLFTeminatedString; Copy uses this one on the controls produced by
            /// NewControls.
            /// </summary>
            static string TerminateString(string inString) {
                if (string.IsNullOrEmpty(inString))
                    return inString;
                if (inString.EndsWith("\r\n"))
                    return inString;
                return inString + "\r\n";
            }

            /// <summary>
            /// Appends HLP, MSG and TIP attributes in that order, each only when its text is
            /// non-empty, with the text passed through AsQuotedString.
            /// </summary>
            void AddHelpDetails(StringBuilder sb) {
                if (!string.IsNullOrEmpty(HelpID)) {
                    sb.Append(",HLP(");
                    sb.Append(AsQuotedString(HelpID));
                    sb.Append(")");
                }
                if (!string.IsNullOrEmpty(Message)) {
                    sb.Append(",MSG(");
                    sb.Append(AsQuotedString(Message));
                    sb.Append(")");
                }
                if (!string.IsNullOrEmpty(ToolTip)) {
                    sb.Append(",TIP(");
                    sb.Append(AsQuotedString(ToolTip));
                    sb.Append(")");
                }
            }

            /// <summary>
            /// Drops one trailing colon so a prompt such as "Paid:" is written as "Paid" inside a
            /// CHECK or OPTION caption.
            /// </summary>
            void WriteNoColonPrompt(StringBuilder sb) {
                if (PromptText.EndsWith(":"))
                    sb.Append(PromptText.Substring(0,PromptText.Length-1));
                else
                    sb.Append(PromptText);
            }

            /// <summary>
            /// Writes one justification keyword and, when Offset is non-zero, the offset in
            /// parentheses directly after it, so Right with Offset 2 gives ",RIGHT(2)".
            /// </summary>
            void WriteJustificationAttributes(StringBuilder sb) {
                switch (Justification) {
                    case FieldJustificationType.Center:
                        sb.Append(",CENTER");
                        break;
                    case FieldJustificationType.Decimal:
                        sb.Append(",DECIMAL");
                        break;
                    case FieldJustificationType.Left:
                        sb.Append(",LEFT");
                        break;
                    case FieldJustificationType.Right:
                        sb.Append(",RIGHT");
                        break;
                }
                // An Offset of 0 writes nothing, leaving the keyword bare.
                if (Offset != 0) {
                    sb.Append("(");
                    sb.Append(Offset);
                    sb.Append(")");
                }
            }

            /// <summary>
            /// Attribute order is fixed: IMM, justification, typing mode, case, PASSWORD, READONLY;
            /// typing modes and cases other than the listed ones add nothing.
            /// </summary>
            void WriteOtherAttributes(StringBuilder sb) {
                if (FlagImmediate) {
                    sb.Append(",IMM");
                }
                WriteJustificationAttributes(sb);
                switch (TypingMode) {
                    case FieldTypingModeType.Insert:
                        sb.Append(",INS");
                        break;
                    case FieldTypingModeType.Overwrite:
                        sb.Append(",OVR");
                        break;
                }
                switch (CaseAttribute) {
                    case FieldCaseType.Uppercase:
                        sb.Append(",UPR");
                        break;
                    case FieldCaseType.WordCapitalize:
                        sb.Append(",CAP");
                        break;
                }
                if (FlagPassword) {
                    sb.Append(",PASSWORD");
                }
                if (FlagReadOnly) {
                    sb.Append(",READONLY");
                }
            }

            /// <summary>
            /// Writes one RADIO line per choice, named ?Name:Radio1, ?Name:Radio2 and so on, then
            /// the END that closes the OPTION opened in DefaultWindowControls. Choices "Yes|No"
            /// with values "Y|N" give VALUE('Y') on the first radio and VALUE('N') on the second.
            /// </summary>
            void FinishInList(StringBuilder sb) {
                string[] choices = ValidationChoices.Split('|');
                // With no values, radios are written without VALUE; with values, index inx is read
                // for every choice, so the values need at least as many entries as the choices,
                // which FromRecord enforces by padding.
                string[] values = string.IsNullOrEmpty(ValidationValues) ? null : ValidationValues.Split('|');
                for (int inx = 0; inx < choices.Length; inx++) {
                    sb.Append(" RADIO('");
                    sb.Append(choices[inx]);
                    sb.Append("'),AT(,),USE(?");
                    sb.Append(Name);
                    sb.Append(":Radio");
                    sb.Append(inx+1);
                    if (values != null) {
                        sb.Append("),VALUE('");
                        sb.Append(values[inx]);
                        sb.Append("'");
                    }
                    sb.AppendLine(")");
                }
                sb.AppendLine("END");
            }

            /// <summary>
            /// Emits VALUE(true,false) for Boolean fields; an empty one of the pair is still
            /// written through AsQuotedString so the positions stay fixed.
            /// </summary>
            void WriteTrueFalse( StringBuilder sb ) {
                if ( ValidityChecks == FieldValidationType.Boolean
                    && (!String.IsNullOrEmpty( ValidationTrueValue ) || !String.IsNullOrEmpty( ValidationFalseValue ))) {
                    sb.Append( ",VALUE(" );
                    sb.Append( AsQuotedString( ValidationTrueValue ) );
                    sb.Append( "," );
                    sb.Append( AsQuotedString( ValidationFalseValue ) );
                    sb.Append( ")" );
                    }
                }

            /// <summary>
            /// Looks at the line with index line in the CRLF-split controls; when that line starts
            /// with " TEXT," and contains ",LEFT(", the first ",LEFT(...)" run up to its closing
            /// parenthesis is cut from the controls and the change is reported. Returns the new
            /// text, or null when nothing matched.
            /// </summary>
            string FixControls(string controls, int line, string msgFormat, string warningMsg) {
                string[] lines = controls.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                if (lines.Length > line && lines[line].StartsWith(" TEXT,") && lines[line].Contains(",LEFT(")) {
                    string oldControl = controls;
                    int startIndex = oldControl.IndexOf(",LEFT(");
                    int endIndex = oldControl.IndexOf(')', startIndex);
                    // For example " TEXT,USE(X),LEFT(2)\r\n" becomes " TEXT,USE(X)\r\n": the cut
                    // runs from the comma through the first ')' after it.
                    string newControl = oldControl.Substring(0, startIndex) + oldControl.Substring(endIndex + 1);
                    this.DataDictionary.UpgradeCausedChange(this, 
                        string.Format(ResourceService.GetString(msgFormat), oldControl, newControl), 
                        string.Format(ResourceService.GetString(warningMsg), this));
                    return newControl;
                }
                return null;
            }

            /// <summary>
            /// Builds the controls used when none are stored: a CHECK for Boolean fields, a boxed
            /// OPTION followed by RADIO lines for InList fields, and otherwise a PROMPT line plus
            /// an ENTRY, or a TEXT for GROUP fields.
            /// </summary>
            public string DefaultWindowControls {
                get {
                    bool addJustification = false;
                    StringBuilder sb = new StringBuilder();
                    switch (ValidityChecks) {
                        case FieldValidationType.Boolean:
                            sb.Append(" CHECK('");
                            WriteNoColonPrompt(sb);
                            sb.Append("')");
                            break;
                        case FieldValidationType.InList:
                            sb.Append(" OPTION('");
                            WriteNoColonPrompt(sb);
                            sb.Append("'),AT(,,50,48)");
                            break;
                        default:
                            // Only this branch writes two lines, the prompt with its own
                            // USE(?Name:Prompt) and then the data control.
                            sb.Append(" PROMPT(");
                            sb.Append(AsQuotedString(PromptText));
                            sb.Append("),USE(?");
                            sb.Append(Name);
                            sb.AppendLine(":Prompt)");
                            // A GROUP has no single value to edit with a picture, so it gets TEXT
                            // and none of the entry attributes.
                            if (DataType == FieldType.GROUP)
                                sb.Append(" TEXT");
                            else {
                                sb.Append(" ENTRY(");
                                sb.Append(ScreenPicture);
                                sb.Append(")");
                                addJustification = true;
                            }
                            break;
                    }
                    // Every shape ends up bound to the field through USE(Name), written after the
                    // control keyword and before any other attributes.
                    sb.Append(",USE(");
                    sb.Append(Name);
                    sb.Append(")");
                    // Justification, typing mode, case and the flags are written only for ENTRY
                    // controls.
                    if (addJustification) {
                        WriteOtherAttributes(sb);
                    }
                    // BOXED must follow USE but come before the help details, so it is written
                    // here rather than in the OPTION branch.
                    if (ValidityChecks == FieldValidationType.InList)
                        sb.Append(",BOXED"); 
                    AddHelpDetails(sb);
                    WriteTrueFalse(sb);
                    sb.AppendLine();
                    // The RADIO lines come after the line break that ends the OPTION line, and
                    // FinishInList closes the OPTION with END.
                    if (ValidityChecks == FieldValidationType.InList)
                        FinishInList(sb);
                    return sb.ToString();
                }
            }

            /// <summary>
            /// Runs FixControls on the window controls with line index 1, past the prompt line, and
            /// stores the result; returns true only when a change was made.
            /// </summary>
            internal bool FixWindowControls() {
                string fix = FixControls(WindowControls, 1, "DorbeVo.DataDictionary.Change.NewWindowControl", "DorbeVo.DataDictionary.Change.NewWindowControl.Warning");
                if (fix != null) {
                    WindowControls = fix;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The getter returns the default controls while nothing is stored, so readers always
            /// see control text.
            /// </summary>
            public string WindowControls {
                get {
                    if (string.IsNullOrEmpty(windowControls))
                        return DefaultWindowControls;
                    return windowControls;
                }
                set {
                    // The incoming value is CRLF-terminated before comparing, so assigning text
                    // that differs only by the final line break changes nothing.
                    if (IsDifferentString(windowControls, CRLFTeminatedString(value))) {
                        DataDictionaryItem copy = GetTouchCopy();
                        // An empty assignment stores the current default controls rather than an
                        // empty string, freezing the default at that moment.
                        windowControls = CRLFTeminatedString(string.IsNullOrEmpty(value) ? DefaultWindowControls : value);
                        Touch(copy);
                        if (WindowControlsChanged != null)
                            WindowControlsChanged(this, EventArgs.Empty);
                    }
                }
            }

            /// <summary>
            /// Report version of the default controls: CHECK for Boolean, TEXT for GROUP and STRING
            /// with the screen picture for anything else, then USE(Name).
            /// </summary>
            public string DefaultReportControls {
                get {
                    {
                        StringBuilder sb = new StringBuilder();
                        if (ValidityChecks == FieldValidationType.Boolean) {
                            sb.Append(" CHECK('");
                            WriteNoColonPrompt(sb);
                            sb.Append("')");
                        }
                        else {
                            if (DataType == FieldType.GROUP)
                                sb.Append(" TEXT");
                            else {
                                sb.Append(" STRING(");
                                sb.Append(ScreenPicture);
                                sb.Append(")");
                            }
                        }
                        sb.Append(",USE(");
                        sb.Append(Name);
                        sb.Append(")");
                        // Boolean checks get no justification; other report controls get
                        // justification and offset but none of the entry-only attributes.
                        if (ValidityChecks != FieldValidationType.Boolean)
                            WriteJustificationAttributes(sb);
                        WriteTrueFalse(sb);
                        sb.AppendLine();
                        return sb.ToString();
                        }
                    }
                }

            /// <summary>
            /// Report controls have no prompt line, so FixControls checks line index 0.
            /// </summary>
            internal bool FixReportControls() {
                string fix = FixControls(ReportControls, 0, "DorbeVo.DataDictionary.Change.NewReportControl", "DorbeVo.DataDictionary.Change.NewReportControl.Warning");
                if (fix != null) {
                    ReportControls = fix;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Same fallback and CRLF rules as WindowControls, applied to the report text and
            /// ReportControlsChanged.
            /// </summary>
            public string ReportControls {
                get {
                    if (string.IsNullOrEmpty(reportControls)) 
                        return DefaultReportControls;
                    return reportControls;
                }
                set {
                    if (IsDifferentString(reportControls, CRLFTeminatedString(value))) {
                        DataDictionaryItem copy = GetTouchCopy();
                        reportControls = CRLFTeminatedString(string.IsNullOrEmpty(value) ? DefaultReportControls : value);
                        Touch(copy);
                        if (ReportControlsChanged != null)
                            ReportControlsChanged(this, EventArgs.Empty);
                    }
                }
            }
            #endregion Window and Report Controls
            #region CopyFrom and Copy
            /// <summary>
            /// Applies the copied values only when the copy's OnUpdating returns true; if that
            /// changes whether the field is a container, a new DDField or DDContainerField built
            /// from this field replaces it at the same position, and the caller gets the
            /// replacement.
            /// </summary>
            public override DataDictionaryItem UpdateFrom(DataDictionaryItem itemCopied) {
                bool wasContainer = IsContainer ;
                if (((DDField)itemCopied).OnUpdating()) {
                    base.UpdateFrom( itemCopied );
                    DDField copiedField = this;
                    // IsContainer is read again after base.UpdateFrom, so comparing with
                    // wasContainer detects a switch caused by the copied values.
                    if (wasContainer && !IsContainer) {
                        copiedField = new DDField(this);
                    }
                    else if (!wasContainer && IsContainer) {
                        copiedField = new DDContainerField(this);
                    }
                    // Order is read before Remove, so the replacement goes back to the index the
                    // old field held, e.g. order 3 stays at index 3.
                    if (copiedField != this) {
                        int order = Order;
                        UniqueDataDictionaryItemList<DDField> fields = Container.Fields;
                        fields.Remove(this);
                        fields.Insert(order, copiedField);
                    }
                    return copiedField;
                }
                return this;
            }

            /// <summary>
            /// Copies the references to other dictionary items: derived-from field, over field and
            /// lookup table, the last through its setter so the relationship events are hooked.
            /// </summary>
            protected override void CopyReferences( DataDictionaryItem itemCopied ) {
                base.CopyReferences( itemCopied );
                DDField copiedField = (DDField)itemCopied;
                DerivedFromField = copiedField.DerivedFromField;
                OverField = copiedField.OverField;
                ValidationLookupTable = copiedField.ValidationLookupTable;
                }

            /// <summary>
            /// Label, freeze state, derived-from field and identifier come straight from the copied
            /// field; AssignDerivedFrom then applies the inherited values.
            /// </summary>
            protected override void AssignFrom(DataDictionaryItem itemCopied) {
                DDField copiedField = (DDField)itemCopied;
                Label = copiedField.Label;
                Freeze = copiedField.freezeProperties;
                DerivedFromField = copiedField.DerivedFromField;
                _C6Ident = copiedField._C6Ident; 
                AssignDerivedFrom(copiedField, true);
            }

            /// <summary>
            /// Post-processes the base copy: adapts it to the target file's driver, remaps
            /// derived-from and over fields to the target dictionary, drops a lookup table that
            /// belongs to another file, and regenerates the control text, all with touching
            /// suspended until the end.
            /// </summary>
            public override DataDictionaryItem Copy(DataDictionaryItem parent, bool quiet) {
                DDField field = (DDField)base.Copy(parent, quiet);
                field.SuspendTouching();
                // The copy starts with no list of fields derived from it; that list belongs to the
                // original.
                field.derivedFieldsList = null;
                // DriverChangedTo can change the data type to one the target driver supports;
                // unless quiet, the user is told the new type.
                if (field.File != null && field.File.FileDriver != null) {
                    field.DriverChangedTo(field.File.FileDriver);
                    if (!quiet && DataType != field.DataType) {
                        MessageBox.Show("Data type changed to " + field.DataType, "Data Dictionary");
                    }
                }
                // Only when copying into a different schema dictionary does the derived-from field
                // have to be found again by name.
                if (DerivedFromField != null && field.SchemaDataDictionary != null 
                    && SchemaDataDictionary.Id != field.SchemaDataDictionary.Id) {
                    DDField derivedField; 
                    // A source in the same base file is searched by label within the copy's base
                    // file; other sources are searched by name in the whole target dictionary.
                    if (DerivedFromField.BaseFile == BaseFile) {
                        derivedField = (DDField)field.BaseFile.DeepFind(DerivedFromField.Label, DictionaryItemType.Field);
                    }
                    else {
                        derivedField = (DDField)field.SchemaDataDictionary.Find(DerivedFromField.Name); 
                    }
                    if (derivedField == null ) {
                        field.ClearDerivedFrom(string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Exception.DerivedNotPreserved"), DerivedFromField.Name));
                    }
                    else {
                        field.DerivedFromField = derivedField;
                    }
                }
                if (OverField != null && Parent != field.Parent) { //If the parent is the same, we are copying within a single dictionary and want to preserve the over relation)
                    field.fieldThatThisFieldIsOver =
                        ((DDLabeledItem)field.Parent).DeepFind(OverField.Label, DictionaryItemType.Field) as DDField;
                }
                // A lookup table only makes sense in the field's own file; copying to another base
                // file clears it after the user agrees.
                if (ValidationLookupTable != null && field.BaseFile != BaseFile) {
                    // Answering anything but Yes throws, which ends the copy before the field is
                    // finished.
                    if (!quiet && MessageBox.Show(WorkbenchSingleton.MainForm, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Field.InFileCleared"), Name), ResourceService.GetString("DorbeVo.DataDictionary.Title"), MessageBoxButtons.YesNo) != DialogResult.Yes) {
                        throw new Exception();
                    }
                    field.lookupTable = null;
                    field.lookupTableId = Guid.Empty;
                    field.ValidityChecks = FieldValidationType.None;
                }

                // NewControls rebuilds the control text for the copied field, and the result is
                // CRLF-terminated before it is stored.
                field.ReportControls = TerminateString(field.NewControls(ReportControls));
                field.WindowControls = TerminateString(field.NewControls(WindowControls));
                // Runs after the copy is placed and all references are remapped, so the uniqueness
                // check sees the final parent.
                field.EnsureLabelIsUnique();
                field.EnableTouching();
                return field;
                }
            #endregion CopyFrom and Copy
            /// <summary>
            /// Turns a row picture that failed to load into a date picture; rowPicture must hold at
            /// least three characters, or four when the third is '1'. A '7' or '8' in the fourth
            /// position takes the culture's short or long date pattern.
            /// </summary>
            static string GetDatePicture(string rowPicture) {
                    // Only pictures whose third character is '1' can reach the culture-based
                    // branch; all others use the mapping at the end.
                    if (rowPicture[2] == '1') {
                        if (rowPicture[3] == '7' || rowPicture[3] == '8') {
                            bool useShort = rowPicture[3] == '7';
                            System.Globalization.DateTimeFormatInfo dateTimeInfo = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
                            string pat = useShort ? dateTimeInfo.ShortDatePattern : dateTimeInfo.LongDatePattern;
                            int i = 0;
                            // i counts the leading run of one letter, e.g. 2 for "dd.MM.yyyy" and
                            // 1 for "M/d/yyyy".
                            while (pat[i] == pat[0]) { i++; }
                            // The character after the run is taken as the separator and i moves
                            // past it, so for "dd.MM.yyyy" sep is '.' and i is 3.
                            char sep = pat[i++];
                            // When that character is 'm', a run of length 1 (i now 2) gives "@D11"
                            // and a longer run gives "@D12", with no separator suffix.
                            if (sep == 'm') {
                                if (i == 2)
                                    return "@D11";
                                else
                                    return "@D12";
                                }
                            string derivedPic;
                            // The first letter of the pattern chooses the group; for "dd.MM.yyyy"
                            // the 'd' case finds two 'M' and four 'y', giving "@D06", and the
                            // separator then makes it "@D06.".
                            switch (pat[0]) {
                                case 'M':
                                    // i equal to 3 means the month run was two letters long;
                                    // "MM/dd/yyyy" thus gives "@D03", while "M/d/yyyy" goes on to
                                    // count the year.
                                    if (i == 3)
                                        derivedPic = "@D03";
                                    else {
                                        // Skips to the first 'y', then j counts the year run; four
                                        // letters give "@D02" and any other length "@D01".
                                        while (pat[i] != 'y')
                                            i++;
                                        int j = i;
                                        while (j < pat.Length && pat[j] == 'y') j++;
                                        if (j - i == 4)
                                            derivedPic = "@D02";
                                        else
                                            derivedPic = "@D01";
                                    }
                                    break;
                                case 'd':
                                    // For day-first patterns, m scans the month's 'M' run from
                                    // the separator onward, and n skips a second separator and
                                    // then the 'y' run, up to the pattern's end. The values of
                                    // m and n choose among @D05 through @D08: a month of one or
                                    // two letters is numeric (@D05, @D06), a longer one a name.
                                    int m = i;
                                    while (pat[m] == 'M')
                                        m++;
                                    int n = m + 1;
                                    while (n < pat.Length && pat[n] == 'y')
                                        n++;
                                    if (m - i < 3) {
                                        if (n - m == 5)
                                            derivedPic = "@D06";
                                        else
                                            derivedPic = "@D05";
                                        }
                                    else {
                                        if (n - m == 5)
                                            derivedPic = "@D08";
                                        else
                                            derivedPic = "@D07";
                                        }
                                    break;
                                // Any other first letter: i equal to 5 means a four-letter run
                                // plus separator, so "yyyy-MM-dd" gives "@D010" and then "@D010-";
                                // other lengths give "@D09".
                                default:
                                    if (i == 5) {
                                        derivedPic = "@D010";
                                    }
                                    else
                                        derivedPic = "@D09";
                                    break;
                                }
                            // Space becomes '_', while '-' and '.' are kept; any other separator,
                            // such as '/', adds nothing.
                            switch (sep) {
                                case ' ':
                                    derivedPic += "_";
                                    break;
                                case '-':
                                    derivedPic += "-";
                                    break;
                                case '.':
                                    derivedPic += ".";
                                    break;
                                }
                            return derivedPic;
                            }
                        }
                    // A third character of '4' always maps to "@D03"; otherwise "@D0" is put
                    // before the rest, so "@D6" becomes "@D06" and "@D10" becomes "@D010".
                    if (rowPicture[2] == '4')
                        return "@D03";
                    // Pictures with '1' as third character but no '7' or '8' after it also land
                    // here.
                    return "@D0" + rowPicture.Substring(2);
            }
            static string GetTimePicture(string rowPicture) {
                if (rowPicture[2] == '7')
                    return "@T01";
                if (rowPicture[2] == '8')
                    return "@T03";
                return "@T0" + rowPicture.Substring(2);
            }
            /// <summary>
            /// Loads every stored property of the field from a record with touching suspended;
            /// whenever a value has to be repaired, shouldWrite is set and the field is saved once
            /// at the end unless the dictionary is read-only.
            /// </summary>
            void FromRecord(Fields.Record record) {
                using (Tracer tracer = new Tracer(this, "Loading field " + BaseFile.Prefix + ":" + record.ColumnName)) {
                    bool shouldWrite = false;
                    // Setters run while loading must not count as edits; EnableTouching is called
                    // before the optional save.
                    SuspendTouching();
                    recordOrder = record.Order;
                    ExternalName = record.ExternalName.ToString().TrimEnd(new char[0]);
                    // Only during an upgrade is the label checked; a normal load trusts the stored
                    // label and uses SetLabelNoCheck.
                    if (DataDictionary.DoingUpgrade) {
                        try {
                            SetLabel(record.ColumnName);
                            }
                        catch (InvalidClarionLabelException e) {
                            if (string.IsNullOrEmpty(ExternalName)) {
                                ExternalName = record.ColumnName.ToString().TrimEnd(new char[0]);
                                this.DataDictionary.UpgradeCausedChange(this, 
                                    string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Change.NameChanged"), ExternalName), e.Message);
                                }
                            Label = "Column_" + record.ColumnName.ToString();
                            this.DataDictionary.UpgradeCausedChange(this, 
                                string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Change.LabelChanged"), Label), e.Message);
                            shouldWrite = true;
                            }
                        }
                    else {
                        SetLabelNoCheck(record.ColumnName.ToString());
                        }
                    AddVerticalSpace = Convert.ToBool(record.AddVerticalSpace);
                    Auto = Convert.ToBool(record.Auto);
                    fileNameOfBaseType = record.BaseType.ToString().TrimEnd(new char[0]);
                    Binary = Convert.ToBool(record.Binary);
                    _C6Ident = record.C6Ident;
                    CaseAttribute = (FieldCaseType)record.CaseAttribute;
                    ColumnHeading = record.ColumnHeading.ToString().TrimEnd(new char[0]);
                    CreateAsType = Convert.ToBool(record.CreateAsType);
                    DataType = (FieldType)record.DataType;
                    DataTypePrefix = record.DataTypePrefix.ToString().TrimEnd(new char[0]);
                    Characters = record.Characters;
                    derivedFromFieldId = Convert.ToGuid(record.DerivedFromIdField);
                    Description = record.Description.ToString().TrimEnd(new char[0]);
                    Dimension1 = record.Dimension1;
                    Dimension2 = record.Dimension2;
                    Dimension3 = record.Dimension3;
                    Dimension4 = record.Dimension4;
                    Dll = Convert.ToBool(record.Dll);
                    DoNotAutoPopulate = Convert.ToBool(record.DoNotAutoPopulate);
                    External = Convert.ToBool(record.External);
                    Freeze = Convert.ToBool(record.FieldFreeze);
                    // A frozen field without a derived-from id has nothing to freeze against, so
                    // the flag is cleared and the record marked for rewrite.
                    if (Freeze && derivedFromFieldId == Guid.Empty) {
                        Freeze = false;
                        shouldWrite = true;
                    }
                    FlagImmediate = Convert.ToBool(record.Immediate);
                    FlagPassword = Convert.ToBool(record.Password);
                    FlagReadOnly = Convert.ToBool(record.ReadOnly);
                    FormTab = record.FormTab.ToString().TrimEnd(new char[0]);
                    HelpID = record.HelpID.ToString().TrimEnd(new char[0]);
                    // The over field is found by id among the container's fields; an id that no
                    // longer exists leaves OverField unset and is reported.
                    if (!Convert.IsNullGuid(record.IdOver)) {
                        try {
                            OverField = Container.Fields[Convert.ToGuid(record.IdOver)];
                            }
                        catch (IdNotFoundException) {
                            this.DataDictionary.UpgradeCausedChange(this, ResourceService.GetString("DorbeVo.DataDictionary.Change.OverRemoved"), ResourceService.GetString("DorbeVo.DataDictionary.Change.OverNotFound"));
                            shouldWrite = true;
                            }
                        }
                    InitialValueType = (FieldInitialValueType)record.initialValue.type;
                    initialValueValue = record.initialValue.details.ToString().TrimEnd(new char[0]);
                    initialSeed = record.initialValue.seed;
                    initialIncrement = record.initialValue.increment;
                    Justification = (FieldJustificationType)record.Justification;
                    Message = record.Message.ToString().TrimEnd(new char[0]);
                    Offset = record.Offset;
                    PictureLocked = Convert.ToBool(record.PictureLocked);
                    Places = record.Places;
                    PopulationOrder = (PopulationOrderType)record.PopulationOrder;
                    PromptText = record.PromptText.ToString().TrimEnd(new char[0]);
                    Reference = Convert.ToBool(record.Reference);
                    ReportControls = record.ReportControls.ToString().TrimEnd(new char[0]);
                    string rowPicture = record.RowPicture.ToString().TrimEnd(new char[0]);
                    string derivedPic;
                    // RowPicture rejects some stored pictures; the catch derives a replacement,
                    // reports the change and marks the record for rewrite.
                    try {
                        RowPicture = rowPicture;
                    }
                    catch (Exception e) {
                        // Only the "NotFixedLengthRowPicture" failure is mapped to a date or time
                        // picture from the second character; every other failure, and any other
                        // picture type, falls back to "@s10".
                        if (e is InvalidOperationException && e.Data.Contains("NotFixedLengthRowPicture")) {
                            if (rowPicture[1] == 'D' || rowPicture[1] == 'd') {
                                derivedPic = GetDatePicture(rowPicture);
                            }
                            else if (rowPicture[1] == 'T' || rowPicture[1] == 't') {
                                derivedPic = GetTimePicture(rowPicture);
                            }
                            else
                                derivedPic = "@s10";
                        }
                        else {
                            derivedPic = "@s10";
                        }
                        // If even the derived picture is refused, "@s10" is used and the report
                        // shows "@s10" as the new picture.
                        try { RowPicture = derivedPic; }
                        catch {
                            derivedPic = "@s10";
                            RowPicture = derivedPic;
                        }
                        this.DataDictionary.UpgradeCausedChange(this, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Change.NewPic"), rowPicture, derivedPic), ResourceService.GetString("DorbeVo.DataDictionary.Change.NewPic.Warning"));
                        shouldWrite = true;
                        ShowWarning();
                    }
                    Scope = (FieldScopeType)record.Scope;
                    // An empty stored screen picture is replaced by the default for the type,
                    // length and decimal places just loaded.
                    string screenPicture = record.ScreenPicture.ToString().TrimEnd(new char[0]);
                    if (string.IsNullOrEmpty(screenPicture)) {
                        screenPicture = DefaultPicture(fieldType, Characters, Places);
                        }
                    ScreenPicture = screenPicture;
                    Static = Convert.ToBool(record.Static);
                    Threaded = Convert.ToBool(record.Threaded);
                    ToolTip = record.ToolTip.ToString().TrimEnd(new char[0]);
                    TypingMode = (FieldTypingModeType)record.TypingMode;
                    ValidationChoices = record.Validity.Choices.ToString().TrimEnd(new char[0]);
                    ValidationFalseValue = record.Validity.FalseValue.ToString().TrimEnd(new char[0]);
                    ValidationHasHigh = Convert.ToBool(record.Validity.HasHigh);
                    ValidationHasLow = Convert.ToBool(record.Validity.HasLow);
                    ValidationHighestValue = record.Validity.HighestValue;
                    lookupTableId = Convert.ToGuid(record.Validity.IdLookupTable);
                    ValidationLowestValue = record.Validity.LowestValue;
                    ValidationTrueValue = record.Validity.TrueValue.ToString().TrimEnd(new char[0]); ;
                    ValidationValues = record.Validity.Values.ToString().TrimEnd(new char[0]);
                    ValidityChecks = (FieldValidationType)record.Validity.ValidityChecks;
                    WindowControls = record.WindowControls.ToString().TrimEnd(new char[0]);

                    // During an upgrade the control text is rebuilt with NewControls against the
                    // prefix of the base file and then passed through the LEFT repairs; any change
                    // marks the record for rewrite.
                    if (DataDictionary.DoingUpgrade) {
                        SetPrefixParent(BaseFile);

                        string replace = NewControls(WindowControls); 
                        if (replace != WindowControls) {
                            WindowControls = replace;
                            shouldWrite = true;
                            }
                        replace = NewControls(ReportControls);
                        if (ReportControls != replace) {
                            ReportControls = replace;
                            shouldWrite = true;
                            }
                        // FixWindowControls and FixReportControls run after NewControls, so they
                        // see the rebuilt text.
                        if (FixWindowControls()) {
                            shouldWrite = true;
                            ShowWarning();
                            }
                        if (FixReportControls()) {
                            shouldWrite = true;
                            ShowWarning();
                            }
                        }
                    // An InList field needs one value per choice; when both lists are present and
                    // their counts differ, the shorter list is padded with "xx" entries.
                    if (ValidityChecks == FieldValidationType.InList 
                        && !string.IsNullOrEmpty(ValidationChoices) && !string.IsNullOrEmpty(ValidationValues)) {
                        string[] choices = ValidationChoices.Split('|');
                        string[] values = ValidationValues.Split('|');
                        if (choices.Length != values.Length) {
                            string fixThis;
                            bool changeValues;
                            string source, fix, fixName;
                            // For choices "A|B|C" and values "1", values become "1|xx|xx"; with
                            // the counts the other way round, the choices are padded instead.
                            changeValues = choices.Length > values.Length;
                            if (changeValues) {
                                fixThis = ValidationValues;
                                source = "Choices";
                                fixName = "Values";
                            }
                            else {
                                fixThis = ValidationChoices;
                                fixName = "Choices";
                                source = "Values";
                            }
                            fix = fixThis;
                            // The loop runs once per missing entry, the difference between the two
                            // counts.
                            for (int x = Math.Abs(choices.Length - values.Length); x > 0; x--) {
                                fixThis += "|xx";
                            }

                            fixName = ResourceService.GetString("DorbeVo.DataDictionary.Field." + fixName);
                            source = ResourceService.GetString("DorbeVo.DataDictionary.Field." + source);
                            this.DataDictionary.UpgradeCausedChange(this, fixName, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Change.ChoicesOrValues"), fixName, fix, fixThis, source));
                            if (changeValues)
                                ValidationValues = fixThis;
                            else
                                ValidationChoices = fixThis;
                            shouldWrite = true;
                            ShowWarning();
                        }
                    }
                    EnableTouching();
                    // The field is written back only when a repair happened and the dictionary can
                    // be written.
                    if (shouldWrite && !DataDictionary.ReadOnly) {
                        Update(false);
                    }
                    tracer.Probe();
                }
                // Set after loading, whether or not the field was written back.
                OnDisk = true;
            }
        }
    }
