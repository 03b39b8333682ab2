using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using ICSharpCode.Core;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary
{
	public abstract class DDLabeledItem : CommentedItem {
		private EventHandler labelChanged;
		private string itemLabel = string.Empty;

		public DDLabeledItem(DataDictionaryItem parent) : base(parent) {}

		protected DDLabeledItem(DataDictionaryItem parent, Guid id, Audit auditDetails) : base(parent, id, auditDetails)	{}
		public DDLabeledItem(DataDictionaryItem parent, Guid id, AuditGroup auditGroup) : base(parent, id, auditGroup) {}
		protected DDLabeledItem(DataDictionaryItem parent, Guid id) : base(parent, id) {}

		public event EventHandler LabelChanged {
			add { labelChanged = (EventHandler) Delegate.Combine(labelChanged, value); }
			remove { labelChanged = (EventHandler) Delegate.Remove(labelChanged, value); }
		}

		/// <summary>
		/// This matches to the Clarion .NET Code Generator - 
		/// It will error if it does not match this pattern.
		/// </summary>
		private static Regex validLabel = new Regex(@"^\??(?<label>([\p{Ll}\p{Lu}\p{Lt}\p{Lo}\p{Pc}\p{Lm}_](\w|:|_|\.)*))",
		    RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
		    
		/// <summary>
		/// The keyword tables and the property listener are set up once, on the first check that
		/// asks for reserved words.
		/// </summary>
		private static bool validationSetup = false;

		//
		// The following are used for checking the validity of variable names.
		// The hard keywords may not be used whatsoever.
		//
		private static string[]	hardKeywords = {"ACCEPT","AND","BEGIN","BREAK","BY","CASE","CATCH","COMPILE","CONST","CYCLE",
												"DO","ELSE","ELSIF","END","EXECUTE","EXIT","FINALLY","FUNCTION","GOTO",
												"IF","INCLUDE","LOOP","MEMBER","NEW","NOT","OF","OMIT","OR","OROF","PRAGMA",
												"PROCEDURE","PROGRAM","RAISE","RETURN","ROUTINE","SECTION","THEN","TIMES",
												"TO","TRY","UNTIL","WHILE","XOR"};

		private static string[]	dotNetHardKeywords = {"AS","CHECKED","FALSE","DEFAULTOF","FOREACH","FROM","GETTER","IN","INLINE","IS",
												"NAMESPACE","OUT","SETTER","SYNCLOCK","THROW","TRUE","TRYAS","TYPEOF","UNCHECKED","USING","WHERE","YIELD"};

		private static bool enforceDotNetNames;
		private static Dictionary<string, string> hardKeywordsHash;
		private static Dictionary<string, string> dotNetHardKeywordsHash;

		private static void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.Key == "EnforceDotNetNames")
				enforceDotNetNames = (bool)e.NewValue;
		}

		protected void CheckValidClarionLabel(string value, bool checkReservedWords) {
			// must make sure the value does not violate rules of correct structure naming
			Match m = validLabel.Match(value);
			if (!m.Success)
				throw new InvalidClarionLabelException(this);
				
			Group g = m.Groups["label"];
			if (g == null)
				throw new InvalidClarionLabelException(this);

			string labelValue = g.Value;
			if (labelValue != value) {
				// The name contains more than just the name part
				throw new InvalidClarionLabelException(this);
			}

			if (checkReservedWords) {
				if (!validationSetup) {
					hardKeywordsHash = new Dictionary<string, string>();
					int i;
					for (i = 0; i < hardKeywords.Length; i++)
						hardKeywordsHash[hardKeywords[i]] = string.Empty;

					dotNetHardKeywordsHash = new Dictionary<string, string>();
					for (i = 0; i < dotNetHardKeywords.Length; i++)
						dotNetHardKeywordsHash[dotNetHardKeywords[i]] = string.Empty;

					Properties properties = PropertyService.Get("Clarion.Dictionary", new Properties());
					properties.PropertyChanged += OnPropertyChanged;
					// The setting defaults to whether .NET support is present.
					enforceDotNetNames = properties.Get("EnforceDotNetNames", ClarionAddins.DotNetPresent);
					
					validationSetup = true;
				}

				// Keywords are stored in upper case, so the match ignores case.
				if (hardKeywordsHash.ContainsKey(labelValue.ToUpperInvariant()))
					throw new ClarionReservedWordException(this, labelValue);

				if (enforceDotNetNames && dotNetHardKeywordsHash.ContainsKey(labelValue.ToUpperInvariant()))
					throw new ClarionReservedWordException(this, labelValue);
			}
		}

		/// <summary> Determines whether the prospective label is unique somewhere </summary>
		protected virtual bool LabelUnique(string label) {
			// A label counts as unique when there is no base file, or when the base file's
			// children can have a prefix, which keeps their names apart.
			return BaseFile == null || BaseFile.ChildCanHavePrefix || BaseFile.LabelUnique(this, label);
		}

		/// <summary> Makes sure the label is unique by appending _Copy onto the end until it is </summary>
		public string EnsureLabelIsUnique() {
			// make this label unique
			string prospectiveLabel = Label;
			// Each failing attempt adds another "_Copy", for example "Name", then "Name_Copy",
			// then "Name_Copy_Copy".
			while (!LabelUnique(prospectiveLabel))
				prospectiveLabel += "_Copy";
				
			// SetLabel still checks the label's structure and reserved words, so it can throw even
			// after a unique name has been found.
			SetLabel(prospectiveLabel);
			return prospectiveLabel;
		}

		/// <summary> Checks the label is a valid, non-reserved label and then updates it </summary>
		protected virtual void SetLabel(string value) {
			// Strip any trailing spaces off it, just in case
		   value = value.TrimEnd();
			CheckValidClarionLabel(value, true);
			
			SetLabelNoCheck(value);
		}

		protected void SetLabelNoCheck(string value) {
			// Strip any trailing spaces off it, just in case
		   value = value.TrimEnd();

		    DataDictionaryItem copy = GetTouchCopy();
		    itemLabel = value;
		    Touch(copy);
			// Listeners are told after the change has been recorded with Touch.
			if (labelChanged != null)
				labelChanged(this, null);
		}
		
		public virtual string Label {
			get { return itemLabel; }
			set { 
			   // Strip any trailing spaces off it, just in case
			   value = value.TrimEnd();
				// Check its not the same, then compares uniqueness making sure it doesnt 
                // return itself as a possibility -->
				if (itemLabel != value && !LabelUnique(value))
                    throw new NotUniqueException(this, "label");
			    if (string.IsNullOrEmpty(value))
                    throw new NoNullAllowedException(ResourceService.GetString("DorbeVo.DataDictionary.Exception.BlankLabel"));
				if (itemLabel != value)
				    SetLabel(value);
				
			}
		}

		internal void SetLabelUnchecked(string value) {
			// Sets the field directly, with no checks, no Touch and no LabelChanged event.
			itemLabel = value;
		}

		private string GetParentPrefix(IFieldContainer parent) {
			if (parent != null) {
				if (parent.HasPrefix)
					return parent.FieldPrefix;
				// Assumes the parent is also a DDLabeledItem; the cast fails otherwise.
				if (((DDLabeledItem)parent).ParentPrefix != string.Empty)
					return ((DDLabeledItem)parent).ParentPrefix;
			}
			return string.Empty;
		}
		
		public virtual string ParentPrefix {
			get {
				// Only a prefix inherited from further up the chain is returned here; the parent's
				// own FieldPrefix is not part of it.
				if (Parent != null && ((DDLabeledItem)Parent).ParentPrefix != string.Empty)
					return ((DDLabeledItem)Parent).ParentPrefix;
				return string.Empty;
			}
		}
		
		public string GetName(IFieldContainer parent) {
			return GetParentPrefix(parent) + Label;
		}
		
		public virtual string CodeName {
			get { return Name; }
		}
		
		public virtual string Name {
			get {
				if (ParentPrefix != string.Empty)
					return ParentPrefix + Label;
				return Label;
			}
		}
		
		public override string GetTypedString() {
			return string.Format(ResourceService.GetString("DorbeVo.DataDictionary." + TypeName + ".ToString.Format")
				, ResourceService.GetString("DorbeVo.DataDictionary." + TypeName + ".ToString.Name"), Label);
		}
		
		public override string ToString() {
			return ParentPrefix + Label;
		}
		
		internal override string UniqueName {
			get { return ToString(); }
		}
		
		protected override void CopyReferences(DataDictionaryItem itemCopied) {
			// This goes through the Label setter, so uniqueness, blank and reserved-word checks
			// all apply and can throw during a copy.
			Label = ((DDLabeledItem)itemCopied).Label;
			base.CopyReferences(itemCopied);
		}

		public virtual DDLabeledItem DeepFind(string label, DictionaryItemType t)
		{
			if (t == ItemType)
			{
				// Matches either the bare label or the label with its inherited prefix.
				if (Label == label || Name == label)
					return this;
			}
			return null;
		}

		public override void CheckState(bool recordValid)
		{
			if (string.IsNullOrEmpty(Label))
				throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Exception.BlankLabel"), "Label");

			base.CheckState(recordValid);
		}
			
	}
}
