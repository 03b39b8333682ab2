/*
 * Parses the text that accompanies a field definition into a TxaDetails holder, then copies it
 * onto a DDField. ProcessTxaDetails walks an array of lines through a shared ref position, reading
 * optional bracketed sections in a fixed order. ProcessEnd reads one "!!>" attribute line with
 * EndLineParser, a cursor over a single line, and dispatches each attribute to ParseAttribute.
 * UpdateField applies the gathered state, so it belongs after the parsing calls. Errors are
 * ParsingException values whose line is the array index plus lineOffset, often with a column.
 */
using System;
using System.Text;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary
{
	public partial class DDField : DDLabeledItem, IColumn, INamedDataDictionaryEntity, IVariable, IDataField, IField, INamedEntity, IDataDictionaryEntity, IIdEntity, IDataDictionaryAudit, IEquatable<IDataDictionaryEntity>
	{
		private partial class TxaDetails
		{
			/// <summary>
			/// Reads consecutive "!" option lines into options and leaves pos on the first line
			/// after them. A line starting "!!" is a string option whose value may span several
			/// "!!" lines; "!Width(10):integer" gives option Width, value "10", type Number.
			/// </summary>
			private void ProcessOptions(string[] lines, ref int pos, int lineOffset)
			{
				int end = lines.Length;
				while (pos < end && lines[pos].Length == 0)
				{
					pos++;
				}
				// Stops at the first line not starting with '!', which must exist: reaching the
				// end throws "Field Definition Expected" below.
				while (pos < end && lines[pos][0] == '!')
				{
					string line = lines[pos];
					int start = 1;
					bool string_option = line[1] == '!';
					if (string_option)
						start++;

					int opencount = line.IndexOf('(');
					if (opencount == -1)
					{
						throw new ParsingException("Poorly defined User Option.  Option must be in the format option(value)", pos + lineOffset);
					} 
                    else 
                    {
                        // The option name is everything between the one or two leading '!'
                        // characters and the first '('.
                        OptionDetails details = new OptionDetails(line.Substring(start, opencount - start));
                        options.Add(details);
						if (string_option)
						{
							StringBuilder builder = new StringBuilder();
							builder.AppendLine(line.Substring(opencount + 1));
							pos++;
							// The look-ahead at pos+1 treats the current line as the last one once
							// the following line no longer starts with "!!". For "!!Note(abc",
							// "!!def", "!!ghi)" the value becomes "abc\ndef\nghi".
							while (lines[pos + 1].StartsWith("!!"))
							{
								if (pos == end - 1)
									throw new ParsingException("Field definition missing", pos + 1 + lineOffset);

								builder.AppendLine(lines[pos++].Substring(2));
							}
							line = lines[pos];
							// The final line of a string option must end in ')', which is dropped
							// along with its "!!" prefix.
							char last = line[line.Length - 1];
							if (last == ')')
							{
								builder.Append(line.Substring(2, line.Length - 3));
							}
							else
								throw new ParsingException("Option not terminated.", pos + lineOffset, line.Length - 1);

							details.Value = builder.ToString();
						}
						else
						{
							// For single-line options the value runs from the first '(' to the
							// last ')', so ')' may appear inside the value.
							int openclose = line.LastIndexOf(')');
							if (openclose == -1)
								throw new ParsingException("Poorly defined User Option.  Option must be in the format option(value)", pos + lineOffset, opencount);

							details.Value = line.Substring(opencount + 1, openclose - opencount - 1);
							// Any text after the closing ')' is a type suffix, matched
							// case-insensitively. An option without a suffix keeps whatever Type
							// OptionDetails starts with.
							if (openclose != line.Length - 1)
							{
								string type = line.Substring(openclose+1);
								switch (type.ToUpperInvariant())
								{
									case ":INTEGER":
										details.Type = OptionType.Number;
										break;
									case ":BOOLEAN":
										details.Type = OptionType.Boolean;
										break;
									default:
										throw new ParsingException("Unknown option type", pos + lineOffset, openclose + 1);
								}
							}
						}
						// Moves past the option's last line; a string option's pos is already on
						// its closing line.
						pos++;
					}
                }

				if (pos == end)
					throw new ParsingException("Field Definition Expected", pos + lineOffset);
			}

			/// <summary>
			/// Collects the '!' lines of a controls section with the '!' removed and each line
			/// ended by a newline. At least one line must remain after them, or it throws.
			/// </summary>
			private string ReadStructure(string[] lines, ref int pos, int lineOffset)
			{
				int end = lines.Length;
				StringBuilder builder = new StringBuilder();
				while (pos < end && lines[pos].Length == 0)
				{
					pos++;
				}
				if (pos == end)
					throw new ParsingException("Field Definition Expected", pos + lineOffset);
				while (pos < end && lines[pos][0] == '!')
				{
					builder.AppendLine(lines[pos++].Substring(1));
				}
				if (pos == end)
					throw new ParsingException("Field Definition Expected", pos + lineOffset);
				return builder.ToString();
			}

			/// <summary>
			/// Sections are optional but must appear in this order, and at least one must be
			/// present, or "Unrecognised Section" is thrown. Each block updates start from
			/// lines[pos], so the next check sees the header that follows.
			/// </summary>
			internal static TxaDetails ProcessTxaDetails(DDDataDictionary dictionary, string[] lines, ref int pos, int lineOffset)
			{
				TxaDetails details = new TxaDetails(dictionary);
				string start = lines[pos];
				bool found = false; 
				// Using the last index as the bound keeps the lines[pos + 1] look-ahead inside the
				// array.
				int end = lines.Length - 1;
				if (start == "[LONGDESC]")
				{
					found = true;
					pos++;
					StringBuilder builder = new StringBuilder();
					while (pos < end && lines[pos].Length == 0)
					{
						pos++;
					}
					// A newline is added only between consecutive '!' lines, so "!a", "!b" yields
					// "a\nb" with no trailing newline.
					while (pos < end && lines[pos].Length != 0 && lines[pos][0] == '!')
					{
						string next = lines[pos + 1];
						builder.Append(lines[pos++].Substring(1));
						if (next.Length > 0 && next[0] == '!')
						{
							builder.AppendLine();
						}
					}
					details.longDescription = builder.ToString();
					start = lines[pos];
				}
				if (start == "[QUICKCODE]")
				{
					found = true;
					pos++;
					// The quick-code section is exactly one line, handed on with its absolute line
					// number.
					details.ProcessQuickCodes(lines[pos], pos + lineOffset);
					pos++;
					start = lines[pos];
				}
				if (start == "[USEROPTION]")
				{
					found = true;
					pos++;
					details.ProcessOptions(lines, ref pos, lineOffset);
					start = lines[pos];
				}
				if (start == "[SCREENCONTROLS]")
				{
					found = true;
					pos++;
					details.screenStructure = details.ReadStructure(lines, ref pos, lineOffset);
					start = lines[pos];
				}
				if (start == "[REPORTCONTROLS]")
				{
					found = true;
					pos++;
					details.reportStructure = details.ReadStructure(lines, ref pos, lineOffset);
					start = lines[pos];
				}
				if (!found)
				{
					throw new ParsingException("Unrecognised Section " + start, pos + lineOffset);
				}
				return details;
			}

			/// <summary>
			/// Cursor over one "!!&gt;" attribute line: the position starts at 3 to skip that
			/// prefix. lineNumber is kept only so errors can report where they occurred.
			/// </summary>
			private class EndLineParser
			{
				private string line;
				private int pos;
				private int lineNumber;
				internal EndLineParser(string line, int pos)
				{
					this.line = line;
					lineNumber = pos;
					this.pos = 3;
				}
				private void SkipSpaces()
				{
					while (pos < line.Length && Char.IsWhiteSpace(line, pos))
						pos++;
				}
				internal string NextId(string endOfTokMarkers)
				{
					return NextId(endOfTokMarkers, false);
				}

				private ParsingException Exception(string message)
				{
					return new ParsingException(message, lineNumber, pos);
				}
				/// <summary>
				/// Returns the text from the current position up to, but not including, the first
				/// marker character, leaving pos on that marker for the caller's SkipChar. At end
				/// of line it returns an empty string, which ends the attribute loop in ProcessEnd.
				/// </summary>
				internal string NextId(string endOfTokMarkers, bool mustBeTerminated)
				{
					SkipSpaces();
					if (pos == line.Length)
						return String.Empty;

					int start = pos;
					while (pos < line.Length && endOfTokMarkers.IndexOf(line[pos]) == -1)
					{
						pos++;
					}
					if (pos < line.Length && endOfTokMarkers.IndexOf(line[pos]) == -1)
						pos++;
					else if (mustBeTerminated)
						throw Exception("Identifier not terminated.  Expected: " + endOfTokMarkers);

					return line.Substring(start, pos - start);
				}

				internal string ParsePicture()
				{
					SkipChar('(');
					int start = pos;
					SkipChar('@');
					if (pos == line.Length)
						throw Exception("Invalid Picture");

					switch (line[pos++])
					{
						// For @K and @P the scan jumps to the next occurrence of the same letter,
						// so a ')' inside the pattern does not end the attribute.
						case 'K':
						case 'k':
						case 'p':
						case 'P':
							{
								char closeToken = line[pos - 1];
								while (pos < line.Length && line[pos] != closeToken)
								{
									pos++;
								}
								if (pos == line.Length)
									throw Exception("Invalid Picture");

								pos++;
								break;
							}
						case 'N':
						case 'n':
							{
								// For @N a '(' before the first ')' means that ')' belongs to the
								// picture, so it is stepped over.
								bool foundParan = false;
								while (pos < line.Length && line[pos] != ')')
								{
									if (line[pos++] == '(')
										foundParan = true;
								}
								if (foundParan)
									pos++;
								break;
							}
						default:
							break;
					}

					while (pos < line.Length && line[pos] != ')')
					{
						pos++;
					}

					if (pos == line.Length)
						throw Exception("Invalid Picture");

					SkipChar(')');
					// SkipChar has moved past ')', so one is subtracted to leave it out. The
					// result assumes no spaces followed the ')'.
					string picture = line.Substring(start, pos - start - 1);
					if (!(DDValidate.Field.Picture(picture)))
						throw Exception("Invalid Picture");

					return picture;
				}

				/// <summary>
				/// Expects pos on the '(' with the quote immediately after it, since ++pos checks
				/// the next character without skipping spaces. A doubled quote stands for one
				/// quote: "('It''s')" gives "It's". The closing ')' is consumed too.
				/// </summary>
				internal string GetString()
				{
					if (line[++pos] != '\'')
						throw Exception("String expected");

					var builder = new StringBuilder();
					pos++;
					while (pos < line.Length)
					{
						if (line[pos] == '\'')
						{
							if (pos == line.Length - 1 || line[pos + 1] != '\'')
							{
								pos++;
								SkipChar(')');
								return builder.ToString();
							}
							pos++;
						}
						builder.Append(line[pos++]);
					}
					throw Exception("String not terminated");
				}

				/// <summary>
				/// Skips whitespace on both sides of the character. At end of line it returns
				/// without complaint, so a missing closing ')' there is accepted.
				/// </summary>
				internal void SkipChar(char charToSkip)
				{
					SkipSpaces();
					if (pos == line.Length)
						return;
					
					if (line[pos] == charToSkip)
					{
						pos++;
						SkipSpaces();
					}
					else
						throw Exception(charToSkip + " expected");
				}
				internal int Position
				{
					get { return pos; }
				}
				internal char CurrentChar
				{
					get { return line[pos]; }
				}
				internal bool AtEndOfLine
				{
					get { return pos == line.Length; }
				}
			}

			/// <summary>
			/// Parses VALID(...), such as VALID(INRANGE(1,10)) or VALID(INLIST('a|b')). The final
			/// SkipChar closes the outer parenthesis.
			/// </summary>
			private void ParseValid(EndLineParser parser, int pos)
			{
				parser.SkipChar('(');
				string tok = parser.NextId("()");
				switch (tok)
				{
					case "NOCHECKS":
						// NOCHECKS stores the choices string but leaves validityType unchanged.
						choices = parser.GetString();
						break;
					case "INLIST":
						validityType = FieldValidationType.InList;
						choices = parser.GetString();
						break;
					case "NONZERO":
						validityType = FieldValidationType.NonZero;
						break;
					case "INRANGE":
						{
							validityType = FieldValidationType.InRange;
							parser.SkipChar('(');
							string nextTok = parser.NextId(",");
							try
							{
								// An empty bound is allowed, as in INRANGE(,10); its has-flag then
								// stays false and UpdateField leaves that side alone. Double.Parse
								// uses the current culture.
								if (!String.IsNullOrEmpty(nextTok))
								{
									hasLow = true;
									low = Double.Parse(nextTok);
								}
								parser.SkipChar(',');
								nextTok = parser.NextId(")");
								if (!String.IsNullOrEmpty(nextTok))
								{
									hasHigh = true;
									high = Double.Parse(nextTok);
								}
							}
							catch (Exception ex)
							{
								// Only format and overflow failures become a "number expected"
								// ParsingException; other exceptions propagate unchanged.
								if (ex is FormatException || ex is OverflowException)
									throw new ParsingException("number expected", pos, parser.Position);
								throw;
							}
							parser.SkipChar(')');
							break;
						}
					case "BOOLEAN":
						validityType = FieldValidationType.Boolean;
						break;
					default:
						throw new ParsingException("Unknown Validation Type " + tok, pos, parser.Position);
				}
				parser.SkipChar(')');
			}

			/// <summary>
			/// Handles one attribute whose name has been read already. The parser stands on the '('
			/// or ',' after the name, and each case consumes its own parenthesised argument.
			/// PASSWORD, READONLY and IMM take no argument.
			/// </summary>
			private void ParseAttribute(string id, EndLineParser parser, int pos)
			{
				switch (id)
				{
					case "GUID":
						{
							// The GUID value is read only to move past it and is not stored.
							parser.SkipChar('(');
							parser.NextId(")");
							parser.SkipChar(')');
						}
						break;
					case "VALID":
						ParseValid(parser, pos);
						break;
					case "INITIAL":
						initialValue = parser.GetString();
						break;
					case "PROMPT":
						prompt = parser.GetString();
						break;
					case "HEADER":
						header = parser.GetString();
						break;
					case "HELP":
						helpId = parser.GetString();
						break;
					case "MESSAGE":
						message = parser.GetString();
						break;
					case "TOOLTIP":
						toolTip = parser.GetString();
						break;
					case "PICTURE":
						picture = parser.ParsePicture();
						break;
					case "CASE":
						parser.SkipChar('(');
						string case_attribute = parser.NextId(")");
						switch (case_attribute)
						{
							case "CAPS":
								caseType = FieldCaseType.WordCapitalize;
								break;
							case "UPPER":
								caseType = FieldCaseType.Uppercase;
								break;
							default:
								throw new ParsingException("Unknown Case.  Valid values: UPPER, CAPS", pos, parser.Position);
						}
						parser.SkipChar(')');
						break;

					case "TYPEMODE":
						parser.SkipChar('(');
						switch (parser.NextId(")"))
						{
							case "INS":
								typeMode = FieldTypingModeType.Insert;
								break;
							case "OVR":
								typeMode = FieldTypingModeType.Overwrite;
								break;
							default:
								throw new ParsingException("Unknown Type Mode.  Valid values: INS, OVR", pos, parser.Position);
						}
						parser.SkipChar(')');
						break;
					case "JUSTIFY":
						parser.SkipChar('(');
						string justtype = parser.NextId(",)");
						switch (justtype)
						{
							case "CENTRE":
								justification = FieldJustificationType.Center;
								break;
							case "DECIMAL":
								justification = FieldJustificationType.Decimal;
								break;
							case "LEFT":
								justification = FieldJustificationType.Left;
								break;
							case "RIGHT":
								justification = FieldJustificationType.Right;
								break;
							default:
								throw new ParsingException("Unknown Justification.  Valid values: CENTER, DECIMAL, LEFT, RIGHT", pos, parser.Position);
						}
						// An optional second argument gives an Int16 offset, as in
						// JUSTIFY(RIGHT,2).
						if (parser.CurrentChar == ',')
						{
							parser.SkipChar(',');
							string offsetTok = parser.NextId(")");
							try
							{
								offset = Int16.Parse(offsetTok);
							}
							catch (Exception ex)
							{
								if (ex is ArgumentException || ex is FormatException || ex is OverflowException)
									throw new ParsingException("Invalid Offset", pos, parser.Position);
							}
						}
						parser.SkipChar(')');
						break;
					case "PASSWORD":
						password = true;
						break;
					case "READONLY":
						readOnly = true;
						break;
					case "IMM":
						immediate = true;
						break;
					case "TRUEVALUE":
						trueValue = parser.GetString();
						break;
					case "FALSEVALUE":
						falseValue = parser.GetString();
						break;
					case "VALUES":
						valuesString = parser.GetString();
						break;
					case "DERIVEDFROM":
					{
						// The referenced field is resolved now, so it must already be in the
						// dictionary that DeepFind searches.
						if (dictionary == null)
							throw new ParsingException("No Dictionary found to find Derived From field", pos, parser.Position);

						string qualifiedFieldName = parser.GetString();
						derivedField = (DDField)dictionary.DeepFind(qualifiedFieldName, DictionaryItemType.Field);
						if (derivedField == null)
							throw new ParsingException("Could not find field " + qualifiedFieldName, pos, parser.Position);

						break;
					}
					default:
						throw new ParsingException("Unknown Attribute " + id, pos, parser.Position);
				}
			}

			/// <summary>
			/// Acts only when the next line starts with "!!&gt;", and consumes just that one line.
			/// Attributes are comma-separated, as in
			/// "!!&gt;PROMPT('Name:'),READONLY,JUSTIFY(LEFT)". Reading stops when NextId finds the
			/// end of the line.
			/// </summary>
			internal void ProcessEnd(string[] lines, ref int pos, int lineOffset)
			{
				if (!lines[pos + 1].StartsWith("!!>"))
					return;

				string line = lines[++pos];
				EndLineParser parser = new EndLineParser(line, pos + lineOffset);
				string attribute = parser.NextId("(,");
				while (!String.IsNullOrEmpty(attribute))
				{
					ParseAttribute(attribute, parser, pos + lineOffset);
					if (!parser.AtEndOfLine)
						parser.SkipChar(',');

					attribute = parser.NextId("(,");
				}
			}

			/// <summary>
			/// Replaces the field's options wholesale with those parsed. The long description lives
			/// in the first comment: it is updated, removed when the description is empty, or
			/// created when no comment exists.
			/// </summary>
			internal void UpdateField(DDField field)
			{
				field.Options.Clear();
				foreach (OptionDetails details in options)
				{
                    DDOption option = new DDOption(field);
					option.EIPType = details.Type;
					option.Property = details.Option;
					option.Value = details.Value;
					field.Options.Add(option);
				}
				if (field.Comments.Count > 0)
				{
					if (String.IsNullOrEmpty(longDescription))
						field.Comments.RemoveAt(0);
					else
						field.Comments[0].Details = longDescription;
				}
				else if (!String.IsNullOrEmpty(longDescription))
				{
                    DDComment comment = new DDComment(field);
					comment.Details = longDescription;
					field.Comments.Add(comment);
				}

				field.DoNotAutoPopulate = doNotPopulate;
				field.FormTab = tabPage;
				field.PopulationOrder = order;
				field.AddVerticalSpace = verticalSpace;
				field.WindowControls = screenStructure;
				field.ReportControls = reportStructure;
				field.ValidityChecks = validityType;
				field.ValidationChoices = choices;
				// Range bounds are written only when present, so a field's existing bound survives
				// when the text omitted that side.
				if (hasLow)
				{
					field.ValidationHasLow = true;
					field.ValidationLowestValue = low;
				}
				if (hasHigh)
				{
					field.ValidationHasHigh = true;
					field.ValidationHighestValue = high;
				}
				field.InitialValue = initialValue;
				field.PromptText = prompt;
				field.ColumnHeading = header;
				field.HelpID = helpId;
				field.Message = message;
				field.ToolTip = toolTip;
				field.ScreenPicture = picture;
				field.CaseAttribute = caseType;
				field.TypingMode = typeMode;
				field.Justification = justification;
				field.justificationOffset = offset;
				field.FlagPassword = password;
				field.FlagReadOnly = readOnly;
				field.FlagImmediate = immediate;
				field.ValidationTrueValue = trueValue;
				field.ValidationFalseValue = falseValue;
				field.ValidationValues = valuesString;
				// Passes the field resolved by DERIVEDFROM, which is null when that attribute was
				// absent.
				field.SetDerivedFromField(derivedField, false);
			}
		}

		/// <summary>
		/// Plain mutable holder pairing a field type with its character count, decimal places and
		/// picture.
		/// </summary>
		private struct FieldDetails
		{
			internal FieldType type;
			internal uint characters;
			internal ushort places;
			internal string picture;
		}

		private enum stype
		{
			space = 0,
			lower = 1,
			upper = 2,
			digit = 3,
			punct = 4,
			uppers = 5
		}
	}
}
