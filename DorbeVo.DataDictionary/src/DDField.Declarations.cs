/*
 * Reads and writes the text declarations of dictionary fields. Parsing enters through the
 * GetFields overloads, which loop over lines and call AddToList. AddToList joins continued lines,
 * reads an optional bracketed details block, hands each declaration to ProcessFieldDescription and
 * recurses into containers until a matching END. ProcessFieldDescription cuts off the trailing '!'
 * comment with FindCommentStart and takes a GUID from that comment or from a following '!!>' line.
 * It then builds a field from the label, type, detail and attributes. Writing goes the other way:
 * Struct builds the declaration line, ToDetailedString picks a clipboard format, ToTxa emits a
 * region ending in a '!!>' property line, and ToXML writes an element.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using System;
using System.Xml;
using Clarion.Windows.Forms;
using DorbeVo.DataDictionary.Design;
using DorbeVo.DataDictionary.Schema;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// A field in a database.
    /// </summary>
    public partial class DDField : DDLabeledItem, IColumn
    {
        /// <summary>
        /// Returns the index of the first '!' that is outside single quotes and not inside
        /// parentheses, or -1 when there is none. For "Name STRING('a!b') !note" the '!' inside the
        /// literal is skipped and the index of the later '!' is returned.
        /// </summary>
        private static int FindCommentStart(string line)
        {
            bool inQuote = false;
            int depth = 0;
            for (int k = 0; k < line.Length; ++k) {
                char c = line[k];
                // Each quote flips inQuote, so a doubled quote inside a literal flips the state
                // twice and leaves it unchanged.
                if (c == '\'') {
                    inQuote = !inQuote;
                } else if (!inQuote) {
                    // Parentheses are counted only outside quotes, so a ')' inside a literal does
                    // not close a detail; a '!' counts whenever depth is zero or below.
                    if (c == '(') {
                        ++depth;
                    } else if (c == ')') {
                        --depth;
                    } else if (c == '!' && depth <= 0) {
                        return k;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Parses one joined declaration line into a field. Returns null for END, for a label with
        /// only whitespace after it, and for DATETIME, which adds its own fields to parent
        /// directly. Otherwise it returns a new field that the caller still has to add to parent.
        /// pos is the line number reported in a ParsingException, and nextLine is the following
        /// line, read only for a '!!&gt;' GUID.
        /// </summary>
        private static DDField ProcessFieldDescription(string line, IFieldContainer parent, int pos, string nextLine)
        {
            DataDictionaryItem parentItem = (DataDictionaryItem)parent;
            string origLine = line;
            // Look for description at the end
            int excl = FindCommentStart(line);
            int rightparentheses = line.LastIndexOf(')');
            Guid id = Guid.Empty;
            string desc = null;

            // Only the first '!' outside quotes and parentheses counts, so a '!' inside a quoted
            // argument or a detail does not start a description.
            if (excl != -1) {
                string description = line.Substring(excl + 1);
                line = line.Substring(0, excl);
                // A comment starting with " ID:" holds a 36-character GUID right after those four
                // characters, in the form ToDetailedString writes with withId. The description
                // then starts at 54: 4 for " ID:", 36 for the GUID and 14 for " Description: ". A
                // short or malformed GUID becomes a ParsingException at excl + 5, where the GUID
                // starts.
                if (description.StartsWith(" ID:")) {
                    // Highest precidence to the attribute
                    try {
                        string desc_id = description.Substring(4, 36);
                        id = new Guid(desc_id);
                    } catch (ArgumentOutOfRangeException) {
                        throw new ParsingException("Invalid Id", pos, excl + 5);
                    } catch (FormatException) {
                        throw new ParsingException("Invalid Id", pos, excl + 5);
                    }
                    if (description.Contains(" Description:")) {
                        desc = description.Substring(54);
                    }
                } else {
                    // Any other comment is taken whole as the description, which is the form
                    // ToDetailedString writes without an id.
                    desc = description;
                }
            }

            // END is checked only after the comment has been cut, so "END ! note" still ends a
            // container here.
            if (line.Trim().Equals("END", StringComparison.InvariantCultureIgnoreCase)) {
                // End of a container
                return null;
            }
            // A GUID from the comment wins. Otherwise the following '!!>' line, which ToTxa writes
            // after the declaration, may carry GUID(...); errors there are reported on pos + 1.
            if (id == Guid.Empty && !string.IsNullOrEmpty(nextLine)) {
                // Look at next line for GUID
                // Stored like normal structure property
                if (nextLine.StartsWith("!!>")) {
                    int guid_pos = nextLine.IndexOf("GUID(");
                    if (guid_pos != -1) {
                        string s_id;
                        try {
                            s_id = nextLine.Substring(guid_pos + 5, 36);
                            id = new Guid(s_id);
                        } catch (ArgumentOutOfRangeException) {
                            throw new ParsingException("Invalid Id", pos + 1, guid_pos + 5);
                        } catch (FormatException) {
                            throw new ParsingException("Invalid Id", pos + 1, guid_pos + 5);
                        }
                    }
                }
            }
            int i = 0, ds;
            DDField f1;

            // Find end of label
            while (i < line.Length && !char.IsWhiteSpace(line, i)) {
                ++i;
            }
            if (i >= line.Length) {
                throw new ParsingException("Data Type not specified", pos, line.Length);
            }
            string label = line.Substring(0, i);
            // Find start of datatype
            while (i < line.Length && char.IsWhiteSpace(line, i)) {
                ++i;
            }
            if (i >= line.Length) {
                return null;
            }
            line = line.Substring(i);
            i = 0;
            // The type name runs to the first '(' or ','. For "STRING(20),NAME('x')" the type is
            // STRING and i stops at the '('; for "LONG,AUTO" i stops at the ','.
            while (i < line.Length && line[i] != '(' && line[i] != ',') {
                ++i;
            }
            string type = line.Substring(0, i);

            // Any type containing DATETIME becomes an 8-byte STRING with the label, a GROUP named
            // label_GROUP laid OVER it, and DATE and TIME members named label_DATE and label_TIME.
            // All four are added to parent here and null is returned, so attributes and
            // description on the line are not used.
            if (type.ToUpperInvariant().Contains("DATETIME")) {
                // DateTime() is treated as a Group with a Date and a Time member
                f1 = new DDField(parentItem, FieldType.STRING);
                f1.Characters = 8; // Bytes
                f1.Label = label;
                parent.AddField(f1);
                // To prevent field being created as child of Group instead of file
                DDField grp = new DDField(parentItem, FieldType.GROUP);
                grp = new DDContainerField(grp);
                grp.Label = label + "_GROUP";
                grp.OverField = f1;
                parent.AddField(grp);
                f1 = new DDField(grp, FieldType.DATE);
                f1.Label = label + "_DATE";
                parent.AddField(f1);
                f1 = new DDField(grp, FieldType.TIME);
                f1.Label = label + "_TIME";
                parent.AddField(f1);
                return null;
            }

            string s1 = null;
            string picture = null;
            string baseType = null;

            // components stays 0 when no numeric size is given; int.TryParse also sets it to 0
            // when the first argument is not a number.
            int components = 0; // 0 = not specified;
            ushort places = 0;
            char ch;
            int index, j;
            string arg;
            string[] components_str;

            // From here i points at the '(' of the detail, and each branch leaves it on the
            // detail's closing ')'.
            if (i < line.Length && line[i] == '(') {
                // The data type has a detail

                if (line.Substring(i + 1).IndexOf(')') == -1) {
                    throw new ParsingException("( not terminated", pos, i + origLine.IndexOf(line));
                }
                // The detail is a picture
                if (line[i + 1] == '@') {
                    ch = line[i + 2];
                    index = i + 3;
                    if (ch == 'k' || ch == 'K' || ch == 'p' || ch == 'P') {
                        for (; index < line.Length && line[index] != ch; ++index) {
                        }
                        if (index == line.Length) {
                            throw new ParsingException("Invalid Picture", pos, i + origLine.IndexOf(line));
                        } else {
                            ++index;
                        }
                    }
                    while (index < line.Length && line[index] != ')') {
                        ++index;
                    }
                    if (index == line.Length) {
                        throw new ParsingException("Invalid Picture", pos, i + origLine.IndexOf(line));
                    }
                    picture = line.Substring(i + 1, index - i - 1);
                    i = index;
                } else if (line[i + 1] == '\'') {
                    // The arg is a string
                    for (j = i + 2; j < line.Length; ++j) {
                        if (line[j] == '\'') {
                            if (j < line.Length - 1 && line[j + 1] == '\'') {
                                ++j; // Quotes are options
                            } else {
                                break;
                            }
                        }
                    }
                    s1 = line.Substring(i + 2, j - i - 2);
                    for (; j < line.Length && line[j] != ')'; ++j) {
                    }
                    if (j == line.Length) {
                        throw new ParsingException("string not terminated", pos, i + origLine.IndexOf(line));
                    }
                    i = j;
                } else {
                    // The arg is numeric;
                    arg = line.Substring(i + 1);
                    arg = arg.Substring(0, arg.IndexOf(')'));
                    components_str = arg.Split(',');
                    if (!int.TryParse(components_str[0], out components)) {
                        baseType = components_str[0];
                    } else if (components_str.Length > 1 && !ushort.TryParse(components_str[1], out places)) {
                        throw new ParsingException("Numeric value not well defined", pos, i + origLine.IndexOf(line));
                    }
                    i = line.IndexOf(')');
                }
            }

            FieldType fieldType = FieldType.STRING;
            bool reference = false;
            string tempType;
            // A leading '&' marks a reference; the rest is the type name.
            if (type[0] == '&') {
                reference = true;
                tempType = type.Substring(1);
            } else {
                tempType = type;
            }
            // The name is matched against FieldType ignoring case, then once more without a
            // leading "CLA". A name that matches neither is kept as baseType with type FROMBASE,
            // replacing any base type taken from the detail.
            try {
                fieldType = (FieldType)FieldType.Parse(typeof(FieldType), tempType, /*ignoreCase*/ true);
            } catch (ArgumentException) {
                bool found = false;
                if (tempType.StartsWith("CLA", StringComparison.InvariantCultureIgnoreCase)) {
                    try {
                        fieldType = (FieldType)FieldType.Parse(typeof(FieldType), tempType.Substring(3), /*ignoreCase*/ true);
                        found = true;
                    } catch (ArgumentException) {
                        //ignore exception
                    }
                }
                if (!found) {
                    baseType = tempType;
                    fieldType = FieldType.FROMBASE;
                }
            }

            // A picture specifies a grid.
            if (picture != null) {
                fieldType = FieldType.GRID;
            }
            // A GUID read from the comment or the '!!>' line is passed to the constructor so the
            // field keeps that id.
            if (id != Guid.Empty) {
                f1 = new DDField(parentItem, fieldType, id);
            } else {
                f1 = new DDField(parentItem, fieldType);
            }
            // A label clash raised by the Label setter is reported as a ParsingException on this
            // line.
            try {
                f1.Label = label;
            } catch (NotUniqueException) {
                throw new ParsingException(label + " already exists", pos);
            }
            DDContainerField groupield = null;
            // Container types are wrapped in DDContainerField, which makes AddToList read the
            // following lines as children and lets PRE set a prefix; a reference to a container
            // type stays a plain field.
            if (DDContainerField.IsValidContainerType(fieldType) && reference == false) {
                groupield = new DDContainerField(f1);
                f1 = groupield;
            }
            if (reference) {
                f1.Reference = true;
            }
            // Only one detail kind applies, checked in this order: picture, base type, string
            // literal, number.
            if (picture != null) {
                try {
                    f1.RowPicture = picture;
                } catch (InvalidOperationException e) {
                    throw new ParsingException(e.Message, pos, origLine.IndexOf(picture));
                }
            } else if (baseType != null) {
                f1.BaseType = baseType;
            } else if (s1 != null) {
                string stringVal = ClaStringToString(s1, false, true);
                string length = ClaStringToString(s1, true, false);
                if (fieldType == FieldType.CSTRING || fieldType == FieldType.PSTRING) {
                    f1.Characters = (uint)length.Length + 1;
                } else {
                    f1.Characters = (uint)length.Length;
                }
                f1.InitialValue = stringVal;
            } else if (components > 0) {
                if (f1.CanHaveCharacters == false) {
                    f1.InitialValue = components.ToString();
                } else {
                    f1.Characters = (uint)components;
                    if (places > 0) {
                        f1.Places = places;
                    }
                }
            }
            // Attributes follow the detail's ')' or the type's ','. They are split on ',' with
            // empty entries dropped, so an argument list containing commas spans several entries,
            // and each entry is split on parentheses, so "NAME('x')" yields NAME and 'x'.
            if (i < line.Length) {
                // Some attributes were defined
                line = line.Substring(i + 1);
                string[] properties = line.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int ip = 0; ip < properties.Length; ++ip) {
                    string prop = properties[ip];

                    string[] argprop = prop.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
                    switch (argprop[0].Trim().ToUpperInvariant()) {
                        case "":
                            break;
                        case "AUTO":
                            f1.Auto = true;
                            break;
                        case "BINARY":
                            f1.Binary = true;
                            break;
                        // Because of the comma split, DIM(2,3) arrives as "DIM(2" and "3)". The
                        // first number sets Dimension1. When that entry has no ')', the following
                        // entries set dimensions 2, 3 and on until one holds ')', so here 3 goes
                        // to dimension 2.
                        case "DIM":
                            if (argprop.Length > 1) {
                                f1.Dimension1 = ushort.Parse(argprop[1]);
                                if (prop.IndexOf(')') == -1) {
                                    ++ip;
                                    for (ds = 2; ip < properties.Length; ++ip, ds++) {
                                        prop = properties[ip].Trim();
                                        index = prop.IndexOf(')');
                                        if (index != -1) {
                                            f1.SetDimension(ds, ushort.Parse(prop.Substring(0, index)));
                                            break;
                                        } else {
                                            f1.SetDimension(ds, ushort.Parse(prop));
                                        }
                                    }
                                }
                            }
                            break;
                        case "DLL":
                            f1.Dll = true;
                            break;
                        case "EXTERNAL":
                            f1.External = true;
                            break;
                        case "NAME":
                            if (argprop.Length > 1) {
                                f1.ExternalName = StripQuotes(argprop[1]);
                            } else {
                                throw new ParsingException("NAME attribute must supply name",
                                    pos, origLine.IndexOf("NAME") + 5);
                            }
                            break;
                        // The OVER target is searched by the given name from the root of the
                        // parent chain, which is cast to DDBaseFile. A missing argument or a name
                        // that is not found throws at the column after "OVER".
                        case "OVER":
                            if (argprop.Length > 1) {
                                DataDictionaryItem current = parentItem;
                                while (current.Parent != null) {
                                    current = current.Parent;
                                }
                                f1.OverField = (DDField)((DDBaseFile)current).DeepFind(argprop[1],
                                    DictionaryItemType.Field);
                                if (f1.OverField == null) {
                                    throw new ParsingException("OVER field could not be found",
                                      pos, origLine.IndexOf("OVER") + 5);
                                }
                            } else {
                                throw new ParsingException("OVER attribute must supply a field",
                                    pos, origLine.IndexOf("OVER") + 5);
                            }
                            break;
                        // PRE applies only to container fields and is ignored otherwise; PRE with
                        // no argument sets an empty prefix.
                        case "PRE":
                            if (groupield != null) {
                                if (argprop.Length > 1) {
                                    groupield.Prefix = argprop[1];
                                } else {
                                    groupield.Prefix = string.Empty;
                                }
                            }
                            break;
                        // The keyword itself is parsed as FieldScopeType, ignoring case.
                        case "PRIVATE":
                        case "PUBLIC":
                        case "INTERNAL":
                        case "PROTECTED":
                            FieldScopeType var = (FieldScopeType)Enum.Parse(typeof(FieldScopeType),
                                    argprop[0].Trim(), /*ignoreCase*/ true);
                            f1.Scope = var;
                            break;
                        case "STATIC":
                            f1.Static = true;
                            break;
                        case "THREAD":
                            f1.Threaded = true;
                            break;
                        case "TYPE":
                            f1.CreateAsType = true;
                            break;
                        // Any other keyword throws, pointing at where that text first appears in
                        // the original line.
                        default:
                            throw new ParsingException("Unknown property " + argprop[0],
                                pos, origLine.IndexOf(argprop[0]));
                    }
                }
            }
            // A non-empty description from the comment is stored as a comment on the field.
            if (!string.IsNullOrEmpty(desc)) {
                DDComment c = new DDComment(f1);
                c.Details = desc;
                f1.Comments.Add(c);
            }
            return f1;
        }

        /// <summary>
        /// Reads one field starting at lines[pos], adds it to parent and leaves pos on the last
        /// line it used. Returns true only when the line is END, which the caller takes as the end
        /// of its container; blank input, DATETIME and label-only lines return false. lineOffset is
        /// added to pos in error positions so they refer to the whole source.
        /// </summary>
        static bool AddToList(DDDataDictionary dict, string[] lines, IFieldContainer parent, ref int pos, int lineOffset)
        {
            try {
                string line = SkipBlankLines(lines, ref pos);
                if (DDField.IsEmpty(line)) { // Look for last blank line
                    return false;
                }
                TxaDetails details = null;
                // A '[' starts a details block that comes before the field; after it a field line
                // must follow or parsing fails.
                if (line[0] == '[') {
                    details = TxaDetails.ProcessTxaDetails(dict, lines, ref pos, lineOffset);
                    line = SkipBlankLines(lines, ref pos);
                    if (DDField.IsEmpty(line)) {
                        throw new ParsingException("Field description expected", pos);
                    }
                }
                // A trailing '|' continues the declaration on the next line, joined with one space
                // after trimming that line's trailing spaces and tabs. pos advances, so nextLine
                // below is the line after the joined text.
                while (line[line.Length - 1] == '|') {
                    line = line.Substring(0, line.Length - 1) + ' ' + lines[++pos].TrimEnd(' ', '\t');
                }
                DDField value = ProcessFieldDescription(line, parent, pos + lineOffset,
                        (pos < lines.Length - 1) ? lines[pos + 1] : null);
                // null is either END or a line that produced no field for the caller. The comment
                // is cut again before the check, so "END ! note" still counts as END.
                if (value == null) {
                    int commentStart = FindCommentStart(line);
                    string code = commentStart == -1 ? line : line.Substring(0, commentStart);
                    return code.Trim().Equals("END", StringComparison.InvariantCultureIgnoreCase);
                }
                // A GUID already present in the same container is replaced with a new one rather
                // than failing; a label already present throws instead.
                if (parent.Fields.Contains(value.Id)) {
                    // guid already exists in this file
                    value.GenerateNewId();
                }
                if (parent.Fields.Contains(value.Label, value)) {
                    throw new ParsingException("Field already exists", pos + lineOffset);
                }
                parent.AddField(value);
                // The details block reads its closing part only when a line remains, then applies
                // its data to the field once the field has been added.
                if (details != null) {
                    if (pos < lines.Length - 1) {
                        details.ProcessEnd(lines, ref pos, lineOffset);
                    }
                    details.UpdateField(value);
                }

                // A container reads the following lines as its children through recursive calls,
                // each starting on the next pos, until one returns true at its END. Running out of
                // lines first throws at the container's opening line.
                if (value is DDContainerField) {
                    int start = pos;
                    for (++pos; pos <= lines.Length; ++pos) {
                        if (AddToList(dict, lines, value as DDContainerField, ref pos, lineOffset)) {
                            break;
                        }
                    }
                    if (pos > lines.Length - 1) {
                        throw new ParsingException("No END found to match " + value.TypeName,
                            start + lineOffset);
                    }
                }
            } catch (Exception ex) {
                // ParsingException passes through unchanged; any other error is wrapped with the
                // current pos, without lineOffset.
                if (ex is ParsingException) {
                    throw;
                } else {
                    throw new ParsingException(ex.Message, pos);
                }
            }
            return false;
        }

        /// <summary>
        /// Get a list of fields.
        /// </summary>
        /// <param name="definitions"></param>
        /// <returns></returns>
        public static List<DataDictionaryItem> GetFields(string definitions)
        {
            // Splits the text on CR and LF with blank lines dropped and parses it into a temporary
            // list. Parsing stops at the first ParsingException and any other error is swallowed,
            // so fields read before the error are still returned. A top-level END is ignored here.
            // The result holds the fields added to the temporary list, or null when there are
            // none.
            string[] defs = definitions.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            FieldList temp = new FieldList(null, null, "temp", false);
            int pos = 0;
            try {
                for (; pos < defs.Length; ++pos) {
                    try {
                        AddToList(null, defs, temp, ref pos, 0);
                    } catch (ParsingException) {
                        // always bad last line
                        break;
                    }
                }
            } catch (Exception) {
                // allow structure to be returned even if there is error
            }

            List<DataDictionaryItem> fields = new List<DataDictionaryItem>(defs.Length);
            foreach (DDField f in temp.Fields) {
                fields.Add(f);
            }
            if (fields.Count == 0) {
                fields = null;
            }
            return fields;
        }


        /// <summary>
        /// Get a list of fields.
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="lines"></param>
        /// <param name="lineOffset"></param>
        /// <returns></returns>
        public static FieldList GetFields(DDDataDictionary dict, string[] lines, int lineOffset)
        {
            // Unlike the string overload, errors propagate here, and an END at top level throws
            // because no container is open. lineOffset shifts the reported positions.
            FieldList temp = new FieldList(null, null, "temp", false);
            for (int pos = 0; pos < lines.Length; ++pos) {
                if (AddToList(dict, lines, temp, ref pos, lineOffset)) {
                    throw new ParsingException("END found with no matching GROUP or QUEUE", pos);
                }
            }
            return temp;
        }

        protected virtual StringBuilder Struct(string label, int indent, DictionaryItemClipboardFormat format)
        {
            // Builds the declaration line without its comment. A label is padded so the type
            // starts at column indent, or 22 when indent is 0, and always with at least one space
            // after the label: "Name" with indent 0 gets 18 spaces, while a 30-character label
            // gets one. With no label there is no padding.
            StringBuilder sb = null;
            if (string.IsNullOrEmpty(label)) {
                sb = new StringBuilder();
            } else {
                sb = new StringBuilder(label);
                if (indent == 0) {
                    indent = 22;
                }
                if (indent < sb.Length + 1) {
                    indent = sb.Length + 1;
                }
                sb.Append(' ', indent - sb.Length);
            }
            // For C# and VB.NET a timestamp field is written as System.DateTime and OVER is left
            // out; the attributes after it are still appended.
            if ((format == DictionaryItemClipboardFormat.CSharp || format == DictionaryItemClipboardFormat.VBNet) && IsTimeStamp) {
                sb.Append("System.DateTime");
            } else {
                sb.Append(DataTypeToString(format));
                if (OverField != null) {
                    sb.Append(",OVER(");
                    sb.Append(OverField.Label);
                    sb.Append(')');
                }
            }
            // Attributes are appended as keywords that ProcessFieldDescription reads back, since
            // it uppercases each keyword before matching.
            if (!string.IsNullOrEmpty(ExternalName)) {
                sb.Append(",NAME('");
                sb.Append(ExternalName);
                sb.Append("')");
            }
            if (External) {
                sb.Append(",EXTERNAL");
            }
            if (Dll) {
                sb.Append(",Dll(dll_mode)");
            }
            if (Threaded) {
                sb.Append(",THREAD");
            }
            if (Static) {
                sb.Append(",STATIC");
            }
            if (Auto) {
                sb.Append(",AUTO");
            }
            if (CreateAsType) {
                sb.Append(",TYPE");
            }
            return sb;
        }

        /// <summary>
        /// Returns the field in the requested format. The five text formats write the Struct line
        /// plus a comment that ProcessFieldDescription reads back: with withId it is " ! ID:" and
        /// the GUID, then " Description: " and the text; without it, " !" and the text. The
        /// remaining formats delegate, and an unknown format throws.
        /// </summary>
        public override string ToDetailedString(int indent, DictionaryItemClipboardFormat format, bool withId)
        {
            switch (format) {
                case DictionaryItemClipboardFormat.Text:
                case DictionaryItemClipboardFormat.Win32FileStructure:
                case DictionaryItemClipboardFormat.Author:
                case DictionaryItemClipboardFormat.CSharp:
                case DictionaryItemClipboardFormat.VBNet:
                    StringBuilder sb = Struct(Label, indent, format);
                    if (withId) {
                        sb.Append(" ! ID:");
                        sb.Append(Id.ToString());
                    }
                    if (!string.IsNullOrEmpty(Description)) {
                        if (withId) {
                            sb.Append(" Description: ");
                        } else {
                            sb.Append(" !");
                        }
                        sb.Append(Description);
                    }
                    sb.AppendLine();
                    return sb.ToString();
                case DictionaryItemClipboardFormat.ReportControl:
                    return ReportControls;
                case DictionaryItemClipboardFormat.ScreenControl:
                    return WindowControls;
                case DictionaryItemClipboardFormat.Xml:
                    // The XML is written as an indented fragment with no declaration; closing the
                    // writer flushes it into the builder before the string is read.
                    StringBuilder xml = new StringBuilder();
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.IndentChars = "  ";
                    settings.OmitXmlDeclaration = true;
                    XmlWriter writer = XmlWriter.Create(xml, settings);
                    ToXML(writer);
                    writer.Close();
                    return xml.ToString();
                case DictionaryItemClipboardFormat.Txa:
                    return ToTxa(indent);
                default:
                    throw new ArgumentException("format");
            }
        }

        /// <summary>
        /// Writes each non-empty line of the text prefixed with '!'; blank lines are dropped by the
        /// split.
        /// </summary>
        private void WriteMultipleLines(StringBuilder sb, string multiLineString)
        {
            foreach (string s in multiLineString.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)) {
                sb.Append("!");
                sb.AppendLine(s);
            }
        }

        /// <summary>
        /// Writes the field as a region: a '!region' header, optional [LONGDESC], [QUICKCODE] and
        /// [USEROPTION] sections, the screen and report controls, the declaration, a '!!&gt;'
        /// property line, '!endregion', and then any children. The '!!&gt;' line comes right after
        /// the declaration so that ProcessFieldDescription finds GUID(...) on the next line when
        /// reading it back.
        /// </summary>
        string ToTxa(int indent)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(' ', indent);
            // The header passes indent 2, so the type always sits one space after a non-empty
            // label.
            sb.AppendLine("!region " + Struct(Label, 2, DictionaryItemClipboardFormat.Author).ToString());

            // Only the first comment is written as the long description.
            if (Comments.Count > 0) {
                sb.AppendLine("[LONGDESC]");
                WriteMultipleLines(sb, Comments[0].Details);
            }
            // The [QUICKCODE] section is written only when a quick-code setting differs from its
            // default. NOPOPULATE is written alone; otherwise a single '!' line lists TAB, ORDER
            // and VERTICALSPACE separated by commas, for example "!TAB(Main),VERTICALSPACE", or
            // "!ORDER(...)" with no comma when there is no tab.
            if (DoNotAutoPopulate || PopulationOrder != PopulationOrderType.NotSet ||
                !string.IsNullOrEmpty(FormTab) || AddVerticalSpace) {
                sb.AppendLine("[QUICKCODE]");
                if (DoNotAutoPopulate) {
                    // No need to write other values
                    sb.AppendLine("!NOPOPULATE");
                } else {
                    bool needPrefix = false;
                    if (string.IsNullOrEmpty(FormTab) == false) {
                        needPrefix = true;
                        sb.Append("!TAB(");
                        sb.Append(FormTab);
                        sb.Append(")");
                    } else {
                        sb.Append("!");
                    }
                    if (PopulationOrder != PopulationOrderType.NotSet) {
                        if (needPrefix) {
                            sb.Append(",");
                        }
                        needPrefix = true;
                        sb.Append("ORDER(");
                        sb.Append(PopulationOrder.ToString());
                        sb.Append(")");
                    }
                    if (AddVerticalSpace) {
                        if (needPrefix) {
                            sb.Append(",");
                        }
                        sb.Append("VERTICALSPACE");
                    }
                    sb.AppendLine();
                }
            }
            if (Options.Count > 0) {
                sb.AppendLine("[USEROPTION]");
                foreach (DDOption option in Options) {
                    string val = option.ToString();
                    // Splitting on CR and LF separately turns each CRLF into an empty entry
                    // between the lines, and hadCMD skips every second entry to drop it. "a\r\nb"
                    // splits into "a", "", "b" and is written as "!!a", a newline, then "!!b".
                    // Single-line options get one '!'.
                    if (val.Contains("\r") || val.Contains("\n")) {
                        string[] arr = val.Split(new char[] { '\r', '\n' });
                        bool hadTxtLine = false;
                        bool hadCMD = false;
                        foreach (string item in arr) {
                            if (hadCMD) {
                                // '\n' followed with '\r', skip last one
                                hadCMD = false;
                            } else {
                                hadCMD = true;
                                if (hadTxtLine) {
                                    sb.AppendLine();
                                } else {
                                    hadTxtLine = true;
                                }
                                sb.Append("!!");
                                sb.Append(item);
                            }
                        }
                    } else {
                        sb.Append("!");
                        sb.Append(val);
                    }
                    sb.AppendLine();
                }
            }
            // The control sections are always written, even when their text is empty.
            sb.AppendLine("[SCREENCONTROLS]");
            WriteMultipleLines(sb, WindowControls);
            sb.AppendLine("[REPORTCONTROLS]");
            WriteMultipleLines(sb, ReportControls);
            sb.AppendLine(Struct(Label, indent, DictionaryItemClipboardFormat.Author).ToString());
            // Each value opens its own parentheses and quotes and leaves the closing for the next
            // append, so every later part begins with ")" or "')":
            // GUID(id),VALID(...),INITIAL('x'),PROMPT('p'),HEADER('h'), then HELP, MESSAGE and
            // TOOLTIP when set, and finally PICTURE(...).
            sb.Append("!!> GUID(");
            sb.Append(this.Id.ToString());
            // None with choices is written as NOCHECKS and keeps the choices. INRANGE leaves an
            // absent bound empty, as in INRANGE(,10).
            if (ValidityChecks != FieldValidationType.None || !string.IsNullOrEmpty(ValidationChoices)) {
                sb.Append("),VALID(");
                switch (ValidityChecks) {
                    case FieldValidationType.None:
                        sb.Append("NOCHECKS('");
                        sb.Append(ValidationChoices);
                        sb.Append("')");
                        break;
                    case FieldValidationType.InList:
                        sb.Append("INLIST('");
                        sb.Append(ValidationChoices);
                        sb.Append("')");
                        break;
                    case FieldValidationType.NonZero:
                        sb.Append("NONZERO");
                        break;
                    case FieldValidationType.InRange:
                        sb.Append("INRANGE(");
                        if (ValidationHasLow) {
                            sb.Append(ValidationLowestValue);
                        }
                        sb.Append(",");
                        if (ValidationHasHigh) {
                            sb.Append(ValidationHighestValue);
                        }
                        sb.Append(")");
                        break;
                    case FieldValidationType.Boolean:
                        sb.Append("BOOLEAN");
                        break;
                }
            }
            if (!string.IsNullOrEmpty(InitialValue)) {
                sb.Append("),INITIAL('");
                sb.Append(InitialValue);
                sb.Append("'");
            }
            sb.Append("),PROMPT('");
            // Write Prompt Properties
            sb.Append(PromptText);
            sb.Append("'),HEADER('");
            sb.Append(ColumnHeading);
            if (!string.IsNullOrEmpty(HelpID)) {
                sb.Append("'),HELP('");
                sb.Append(HelpID);
            }
            if (!string.IsNullOrEmpty(Message)) {
                sb.Append("'),MESSAGE('");
                sb.Append(Message);
            }
            if (!string.IsNullOrEmpty(ToolTip)) {
                sb.Append("'),TOOLTIP('");
                sb.Append(ToolTip);
            }
            sb.Append("'),PICTURE(");
            sb.Append(ScreenPicture);
            sb.Append(")");
            // Any case other than Normal and WordCapitalize is written as UPPER.
            if (CaseAttribute != FieldCaseType.Normal) {
                sb.Append(",CASE(");
                if (CaseAttribute == FieldCaseType.WordCapitalize) {
                    sb.Append("CAPS");
                } else {
                    sb.Append("UPPER");
                }
                sb.Append(")");
            }
            // Any typing mode other than None and Insert is written as OVR.
            if (TypingMode != FieldTypingModeType.None) {
                sb.Append(",TYPEMODE(");
                if (TypingMode == FieldTypingModeType.Insert) {
                    sb.Append("INS");
                } else {
                    sb.Append("OVR");
                }
                sb.Append(")");
            }
            if (Justification != FieldJustificationType.None) {
                sb.Append(",JUSTIFY(");
                switch (Justification) {
                    case FieldJustificationType.Center:
                        sb.Append("CENTRE");
                        break;
                    case FieldJustificationType.Decimal:
                        sb.Append("DECIMAL");
                        break;
                    case FieldJustificationType.Left:
                        sb.Append("LEFT");
                        break;
                    case FieldJustificationType.Right:
                        sb.Append("RIGHT");
                        break;
                }
                // A nonzero offset follows the keyword, as in JUSTIFY(RIGHT,2).
                if (justificationOffset != 0) {
                    sb.Append(",");
                    sb.Append(justificationOffset);
                }
                sb.Append(")");
            }
            if (FlagPassword) {
                sb.Append(",PASSWORD");
            }
            if (FlagReadOnly) {
                sb.Append(",READONLY");
            }
            if (FlagImmediate) {
                sb.Append(",IMM");
            }
            // Boolean validation writes its true and false values; any other check writes VALUES
            // when that value is set.
            if (ValidityChecks == FieldValidationType.Boolean) {
                if (!string.IsNullOrEmpty(ValidationTrueValue)) {
                    sb.Append(",TRUEVALUE('");
                    sb.Append(ValidationTrueValue);
                    sb.Append("')");
                }
                if (!string.IsNullOrEmpty(ValidationFalseValue)) {
                    sb.Append(",FALSEVALUE('");
                    sb.Append(ValidationFalseValue);
                    sb.Append("')");
                }
            } else if (!string.IsNullOrEmpty(ValidationValues)) {
                sb.Append(",VALUES('");
                sb.Append(ValidationValues);
                sb.Append("')");
            }
            // The derived-from field is written by its Name.
            DDField df = DerivedFromField;
            if (df != null) {
                sb.Append(",DERIVEDFROM('");
                sb.Append(df.Name);
                sb.Append("')");
            }
            // The children come after '!endregion', at the same indent that was passed in.
            sb.AppendLine();
            sb.Append(' ', indent);
            sb.AppendLine("!endregion");
            sb.Append(ChildrenToTxa(indent));
            return sb.ToString();
        }

        /// <summary>
        /// A plain field has no children, so nothing is added; an override can return child text.
        /// </summary>
        protected virtual string ChildrenToTxa(int indent)
        {
            return string.Empty;
        }

        /// <summary>
        /// A plain field writes no child elements; an override can add them inside this field's
        /// element.
        /// </summary>
        protected virtual void ChildrenToXml(XmlWriter writer)
        {
        }

        /// <summary>
        /// Write the field as an XML element.
        /// </summary>
        /// <param name="writer"></param>
        internal void ToXML(XmlWriter writer)
        {
            // MEMO and BLOB become a "Memo" element and everything else becomes a "Field" element;
            // both carry the label and fixed version and compatible attributes.
            switch (DataType) {
                case FieldType.MEMO:
                case FieldType.BLOB:
                    writer.WriteStartElement("Memo");
                    break;
                default:
                    writer.WriteStartElement("Field");
                    break;
            }
            writer.WriteAttributeString("label", Label);
            writer.WriteAttributeString("version", "1");
            writer.WriteAttributeString("compatible", "1");
            switch (DataType) {
                case FieldType.MEMO:
                case FieldType.BLOB:
                    // A MEMO writes its size, while a BLOB writes only blob="true".
                    if (DataType == FieldType.MEMO) {
                        writer.WriteAttributeString("size", Characters.ToString());
                    } else {
                        writer.WriteAttributeString("blob", "true");
                    }
                    if (isBinary) {
                        writer.WriteAttributeString("binary", "true");
                    }
                    break;
                default:
                    // GRID is written with type STRING; its size and picture are added below.
                    writer.WriteAttributeString("type", DataType == FieldType.GRID
                        ? "STRING" : DataType.ToString());
                    if (Reference) {
                        writer.WriteAttributeString("reference", "true");
                    }
                    if (!string.IsNullOrEmpty(BaseType)) {
                        writer.WriteAttributeString("baseType", BaseType);
                    }
                    if (DataType == FieldType.LIKE) {
                        writer.WriteAttributeString("actualType", ActualDataType.ToString());
                    }
                    // Size, places and picture are taken from LikedField according to
                    // ActualDataType, and a LIKE field also records actualType above.
                    switch (ActualDataType) {
                        case FieldType.DECIMAL:
                        case FieldType.PDECIMAL:
                        case FieldType.STRING:
                        case FieldType.CSTRING:
                        case FieldType.PSTRING:
                            writer.WriteAttributeString("size", LikedField.Characters.ToString());
                            if (ActualDataType == FieldType.DECIMAL ||
                                ActualDataType == FieldType.PDECIMAL) {
                                writer.WriteAttributeString("places", LikedField.Places.ToString());
                            }
                            break;
                        case FieldType.GRID:
                            // A grid's size is computed from its row picture by
                            // PictureEditor.FieldSize.
                            writer.WriteAttributeString("size", PictureEditor.FieldSize(LikedField.RowPicture).ToString());
                            writer.WriteAttributeString("picture", LikedField.RowPicture);
                            break;
                    }

                    if (OverField != null) {
                        writer.WriteAttributeString("over", OverField.Label);
                    }
                    if (!string.IsNullOrEmpty(ExternalName)) {
                        writer.WriteAttributeString("name", ExternalName);
                    }
                    // Dimensions are nested: dim2 is written only with dim1, dim3 only with dim2
                    // and dim4 only with dim3, so the first zero stops the rest.
                    if (Dimension1 > 0) {
                        writer.WriteAttributeString("dim1", Dimension1.ToString());
                        if (Dimension2 > 0) {
                            writer.WriteAttributeString("dim2", Dimension2.ToString());
                            if (Dimension3 > 0) {
                                writer.WriteAttributeString("dim3", Dimension3.ToString());
                                if (Dimension4 > 0) {
                                    writer.WriteAttributeString("dim4", Dimension4.ToString());
                                }
                            }
                        }
                    }
                    // Children are written inside this element before it is closed; MEMO and BLOB
                    // elements get none.
                    ChildrenToXml(writer);
                    break;
            }
            writer.WriteEndElement();
        }
    }
}
