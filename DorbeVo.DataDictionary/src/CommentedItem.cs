/*
 * Gives a dictionary item a list of comments and a list of options. Each list is built on first
 * access and gets a callback that fetches its records from the physical file by this item's Id.
 * Options can also be filled by parsing an options string, and written back to one. The database
 * methods write or update both lists together, while Clone and Copy rebuild both lists for the
 * copy with touching suspended. The explicit interface members expose the options, comments, audit
 * dates and Id through the lists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop.Gui;
using DorbeVo.DataDictionary;
using DorbeVo.DataDictionary.Design;


namespace DorbeVo.DataDictionary
{
	public abstract class CommentedItem : DataDictionaryItem, IDataDictionaryEntity, IIdEntity, IDataDictionaryAudit, IEquatable<IDataDictionaryEntity>
	{
		
		private DataDictionaryItemList<DDComment> commentsList;
		private string toolOption = null;
		private DataDictionaryItemList<DDOption> optionsList;
		
		#region  Construction

		protected CommentedItem() {}

		protected CommentedItem(DataDictionaryItem parent) : base(parent) { }

		protected CommentedItem(DataDictionaryItem parent, Guid id) : base(parent, id) { }

		protected CommentedItem(DataDictionaryItem parent, Guid id, Audit auditDetails) : base(parent, id, auditDetails) { }

		protected CommentedItem(DataDictionaryItem parent, Guid id, AuditGroup auditGroup) : base(parent, id, auditGroup) { }

		#endregion
		
		#region  Comments

		public DataDictionaryItemList<DDComment> Comments {
			get {
				if (commentsList == null) {
					commentsList = new DataDictionaryItemList<DDComment>(this);
					commentsList.InitCallBack = InitComments;
				}
				return commentsList;
			}
		}

		private void InitComments() {
			// The records are fetched by this item's Id, converted with Convert.ToClaString;
			// nothing loads when the item has no DataDictionary.
			Comments.Record[] records = null;
			if (DataDictionary != null) {
				DataDictionary.PhysicalFile.Comments.Fetch(ref records, Convert.ToClaString(Id));
				// The PushKeepTrack(false)/PopKeepTrack pair brackets the adds of the loaded
				// records.
				commentsList.PushKeepTrack(false);
				foreach (Comments.Record r in records) {
					DDComment ddComment = new DDComment(this, r);
					commentsList.Add(ddComment);
					// Subscribing ChildChanged lets later edits to a loaded comment reach this
					// item.
					ddComment.ItemChanged += ChildChanged;
				}
				commentsList.PopKeepTrack();
			}
		}

		#endregion

		#region  Options
		
		public string ToolOptions {
			get { return toolOption; }
			set {
				if (value != toolOption) {
					// The touch copy is taken before the assignment, so Touch gets the state from
					// before the change. Setting an equal value does nothing.
					DataDictionaryItem copy = GetTouchCopy();
					toolOption = value;
					Touch(copy);
				}
			}
		}
		
		/// <summary> Returns the collection of Options, on demand it will load them from the DB </summary>
		public DataDictionaryItemList<DDOption> Options {
			get {
				if (optionsList == null) {
					optionsList = new DataDictionaryItemList<DDOption>(this);
					optionsList.InitCallBack = InitOptions;
				}
				return optionsList;
			}
		}

		private void InitOptions() {
			Options.Record[] records = null;
			if (DataDictionary != null) {
				DataDictionary.PhysicalFile.Options.Fetch(ref records, Convert.ToClaString(Id));
				optionsList.PushKeepTrack(false);
				foreach (Options.Record r in records) {
					DDOption ddOption = new DDOption(this, r);
					// A Tool option goes into ToolOptions instead of the list. It is therefore
					// never visited, exposed as a user option, or written by GetOptionsString. If
					// there are several, the last one wins.
					if (ddOption.EIPType == OptionType.Tool)
						toolOption = (String)ddOption.Value;
					else {
						optionsList.Add(ddOption);
						ddOption.ItemChanged += ChildChanged;
					}
				}
				optionsList.PopKeepTrack();
			}
		}
		
		// This will strip the options out of a string and load them into the collection
		public void SetOptionsString(string optionsString) {
			// The string is parsed only if the list does not exist yet, so it is ignored once
			// Options has been read. The list made here has no InitCallBack, so it never loads
			// from the database later, even when the string is empty.
			if (optionsList == null) {
				optionsList = new DataDictionaryItemList<DDOption>(this);
				if (string.IsNullOrEmpty(optionsString))
				    return;
			    // Try to parse the string
				// Clarion.Dictionary!BREAK(op1,op2,op3:String,op4(TRUE):Integer,OP5(FALSE):Boolean,Op6(This,has,commas,,,):Ini,op7(a(b,c(d)e)f),op8(A:B))

				try {
				int len = optionsString.Length;
				int r = 0;
				string op;
				bool hasChars;
				char ch;
				int i;
				int ix;
				DDOption ddOpt;
				String str;
				int open;

				while (r < len) {
					ix = r + 1;
					// Find the first ( or ,
					while (ix < len && optionsString[ix] != '(' && optionsString[ix] != ',')
					    ix++;
					// A name runs up to the next '(' or ','; an option with no parentheses then
					// leaves i at that comma.
					op = optionsString.Substring(r, ix - r);
					ddOpt = new DDOption(this);
					ddOpt.Property = op;
					optionsList.Add(ddOpt);
					// Are they all options?
					if (ix >= len)
					    break;
					// This is the index into the optionsString after the options parsing
					i = ix;
					// Do they have values?
					if (optionsString[ix] == '(') {
						hasChars = false;
						open = 0;
						while (i < len) {
							ch = optionsString[i];
							if (ch == '(')
								open++;
							else if (ch == ')') {
								if (open > 0)
									open--;
								// A ')' ends the value when nesting returns to zero, at the end of
								// the string, or just before ',' or ':'. For op7(a(b,c(d)e)f) the
								// value is a(b,c(d)e)f.
								if (open == 0 || i == (len-1)|| optionsString[i+1] == ',' || optionsString[i+1] == ':') {
									if (i == (len-1) || optionsString[i+1] == ',')
									{
										hasChars = false;
										break;								
									}
									else if (optionsString[i+1] == ':')
									{
										hasChars = true;
										break;
									}
									break;
								} 
							}
							i++;
						}
						if (i <= len) {
							// If no type is specified it is a string
							ddOpt.EIPType = OptionType.String;
							// The value is the text between the opening '(' and the closing ')' at
							// i.
							str = optionsString.Substring(ix+1, i-ix-1);
							if (hasChars) {
								// Move i to the start of the type
								i++;
								// There is a type
								if (optionsString[i+1] == 'B' || optionsString[i+1] == 'b') {
									ddOpt.EIPType = OptionType.Boolean;
									// Only the exact text "1" gives true, which matches the 1/0
									// that GetOptionsString writes.
									ddOpt.Value = str == "1";
									// The skip lengths match "Boolean" (7), "Integer" (7) and
									// "Ini" (3). Together with the i++ below, they leave i on the
									// comma that follows, so r lands on the next name.
									i += 7;
								} else if (optionsString[i+1+2] == 'i' || optionsString[i+1+2] == 'I') {
									ddOpt.EIPType = OptionType.List;
									ddOpt.Value = str;
									i += 3;
								} else {
									ddOpt.EIPType = OptionType.Number;
									decimal outValue = 0;
									if (decimal.TryParse(str, out outValue))
										ddOpt.Value = outValue;
									else
										ddOpt.Value = 0; // in case there is invalid characters
									i += 7;
								}
								i++;
							} else {
								ddOpt.Value = str;
								i++;
							}
						}
					}
					r = i+1;
				}
				
				} catch {
					// Any exception, such as an index running past a malformed string, ends the
					// parse with a message box. The options added before the exception stay in the
					// list.
					MessageBox.Show(WorkbenchSingleton.MainForm, "Error in entity " + UniqueName + " with options:" + optionsString, ResourceService.GetString("DorbeVo.DataDictionary.Title"), MessageBoxButtons.OK);
				}

				
			}
		}
		
		public string GetOptionsString() {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (optionsList != null) {
				// notFirst becomes true after the first option is written, and from
				// then on a ',' goes before each option.
				bool notFirst = false;
				foreach (DDOption opt in optionsList) {
					if (notFirst)
						sb.Append(",");
					else
						notFirst = true;
					sb.Append(opt.Property);
					sb.Append("(");
					// Every option is written with parentheses. String options get no type suffix,
					// and Number options are labelled Integer.
					if (opt.EIPType == OptionType.Boolean) { // Windows puts 1 and 0 instead of TRUE and FALSE
						if ((bool)opt.Value)
							sb.Append("1");
						else
							sb.Append("0");
					}
					else
						sb.Append(opt.Value);
					sb.Append(")");
					if (opt.EIPType != OptionType.String) {
						sb.Append(":");
						if (opt.EIPType == OptionType.Boolean)
							sb.Append("Boolean");
						else if (opt.EIPType == OptionType.List)
							sb.Append("Ini");
						else
							sb.Append("Integer");
					}
				}
			}
			return sb.ToString();
		}

		#endregion

		#region  Database calls
		
		protected internal void InsertCommentsAndOptions() {
			Comments.ToDisk();
			Options.ToDisk();
		}

		/// <summary>
		/// Returns true is the options collection or the comment collection is
		/// different from the disk record
		/// </summary>
		public bool CommentsOrOptionsChanged {
			get {
				// Reading Options or Comments here creates the list if it does not exist yet.
				if (this.Options.ListChanged)
					return true;
				return this.Comments.ListChanged;
			}
		}

		protected internal bool UpdateCommentsAndOptions() {
			// Both lists are always updated, because the options call is not short-circuited by
			// the comments result. The method returns true if either update returned true.
			bool r = this.Comments.UpateListToDisk();
			if (this.Options.UpateListToDisk())
				r = true;
			return r;
		}
		
		internal void MoveOption(DDOption option,int pos) {
			this.Options.MoveTo(pos, option);
		}

		#endregion

		#region  Overrides
		
		protected override void DoDispose() {
                if (optionsList != null)
                    optionsList.Dispose();

                base.DoDispose();
            }

		public override DataDictionaryItem DeepFind(Guid id, DictionaryItemType t) {
			// A matching Id returns this item whatever t is. Otherwise only the direct comments
			// and options are searched, with no deeper recursion.
			if (id == Id)
				return this;
			if (t == DictionaryItemType.Comment || t == DictionaryItemType.Any) {
				if (this.Comments.Contains(id))
					return this.Comments[id];
			}
			if (t == DictionaryItemType.Option || t == DictionaryItemType.Any) {
				if (this.Options.Contains(id))
					return this.Options[id];
			}
		    return null;
		}
		
		/// <summary> Used to visit this object and all sub objects </summary>
		internal override void Visit(Visitor visitor,object info) {
			base.Visit(visitor, info);
			foreach (DDComment i in this.Comments) {
				i.Visit(visitor, info);
			}
			foreach (DDOption i in this.Options) {
				i.Visit(visitor, info);
			}
		}
		
		public override DataDictionaryItem Clone()
		{
			CommentedItem copy = (CommentedItem)base.Clone();
			// Touching is suspended while the copy's lists are replaced, so the replacement is not
			// touched as a change to the copy.
			copy.SuspendTouching();
			copy.optionsList = new DataDictionaryItemList<DDOption>(copy, this.Options);
			copy.commentsList = new DataDictionaryItemList<DDComment>(copy, this.Comments);
			copy.EnableTouching();
			return copy;
		}
		
		public override DataDictionaryItem Copy(DataDictionaryItem parent, bool quiet) {
			CommentedItem copy = (CommentedItem)base.Copy(parent, quiet);
			copy.SuspendTouching();
			// This differs from Clone only in the extra true argument to the list constructors.
			copy.optionsList = new DataDictionaryItemList<DDOption>(copy, this.Options, true);
			copy.commentsList = new DataDictionaryItemList<DDComment>(copy, this.Comments, true);
			copy.EnableTouching();
			return copy;
		}

		protected override void CopyReferences(DataDictionaryItem itemCopied) {
			// The copied item's list instances are shared rather than rebuilt.
			this.commentsList = ((CommentedItem)itemCopied).commentsList;
			this.optionsList = ((CommentedItem)itemCopied).optionsList;
		}
		#endregion
		
		IEnumerable<KeyValuePair<string, string>> IDataDictionaryEntity.UserOptions
		{
			get
			{
				foreach (DDOption option in Options)
				{
					// The Tool option never appears here because it is not in the list.
					yield return new KeyValuePair<string, string>(option.Property, option.Value.ToString());
				}
			}
		}

		string IDataDictionaryEntity.UserOption(string optionName)
		{
			foreach (DDOption option in Options)
			{
				// The names match case-insensitively, and the first matching option wins; a
				// missing name gives null.
				if (option.Property.Equals(optionName, StringComparison.OrdinalIgnoreCase))
				{
					return option.Value.ToString();
				}
			}
			return null;
		}

		bool IDataDictionaryEntity.UserOptionExist(string optionName)
		{
			foreach (DDOption option in Options)
			{
				if (option.Property.Equals(optionName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		IEnumerable<IDataDictionaryComment> IDataDictionaryEntity.Comments
		{
			get
			{
				foreach (DDComment comment in Comments)
				{
					yield return comment;
				}
			}
		}

		string IDataDictionaryEntity.Statistics
		{
			get { return StatisticsInformation; }
		}

		DateTime IDataDictionaryAudit.DateCreated
		{
			get { return this.Audit.Created; }
		}

		DateTime IDataDictionaryAudit.DateChanged
		{
			get { return this.Audit.Modified; }
		}

		bool IEquatable<IDataDictionaryEntity>.Equals(IDataDictionaryEntity other)
		{
			// Equality depends only on the Id.
			return ((IIdEntity)this).Id == ((IIdEntity)other).Id;
		}

		Guid IIdEntity.Id
		{
			get { return Id; }
		}

		string IIdEntity.Description
		{
			get
			{
				// The description is the first comment's Details, or empty when there are no
				// comments.
				if (this.Comments.Count > 0)
					return this.Comments[0].Details;
				return string.Empty;
			}
		}
	}
}
