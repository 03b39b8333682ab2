/*
 * Parses the FILES section: each labeled FILE line with its attributes, then the KEY, INDEX, MEMO,
 * BLOB and RECORD lines inside it, up to the file's END. The listener is called in order:
 * OnFileParsing with the file attributes, one callback per key, index, memo and field,
 * Parsing/Parsed pairs around nested records and groups, and then OnFileParsed. ParseRecord
 * recurses for nested RECORD and GROUP blocks and relies on each item leaving its end of line
 * unconsumed, because every pass of its loop starts by matching one. A failure in OnFileParsed is
 * shown as a warning and skipped; any other failure is rethrown with the analyzer's position.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ReportConvert.TxrParser {
	public class FilesSectionHandler : SectionHandlerBase {
		public override void Parse(LexAnalyzer analyzer, IParseListener listener) {
			try {
				while (true) {
					// is it a file definition?
					if (!analyzer.MatchToken(Tokens.Label)) {
						break;
					}
					
					// col receives the line and row the column, so both messages below print the
					// line first.
					int col = analyzer.Line;
					int row = analyzer.Column;
					string fileName = analyzer.LastMatchedToken.Text;
					// The label in front of FILE is the file's name.
					analyzer.AssertIdentToken(StandardTokenId.TK_FILE);

					bool create = false;
					bool hide = false;
					bool reclaim = false;
					bool encrypt = false;
					bool oem = false;
					bool bindable = false;
					bool thread = false;
					string prefix = null;
					string driver = null;
					string owner = null;
					string logicalName = null;
					string driverOptions = null;
					string driverParam = null;
					string driverFileName = null;
					string description = null;

					// parse attribs...
					while (analyzer.MatchToken(Tokens.Comma)) {
						// DRIVER attrib has up to 4 string components
						if (analyzer.MatchIdentToken(StandardTokenId.TK_DRIVER)) {
							// DRIVER components are taken by position as driver, parameter,
							// options and file name; a component that is missing or not a string
							// leaves its value null, e.g. DRIVER('X','Y') sets only driver and
							// driverParam.
							IList<Token> attribs = ParseAttribParams(analyzer);
							if (attribs != null) {
								if (attribs.Count > 0 && attribs[0] != null && attribs[0].Type == Tokens.String) {
									driver = attribs[0].Text;
								}

								if (attribs.Count > 1 && attribs[1] != null && attribs[1].Type == Tokens.String) {
									driverParam = attribs[1].Text;
								}

								if (attribs.Count > 2 && attribs[2] != null && attribs[2].Type == Tokens.String) {
									driverOptions = attribs[2].Text;
								}

								if (attribs.Count > 3 && attribs[3] != null && attribs[3].Type == Tokens.String) {
									driverFileName = attribs[3].Text;
								}
							}
						}
						else if (analyzer.MatchIdentToken(StandardTokenId.TK_CREATE)) {
							create = true;
						}
						else if (analyzer.MatchIdentToken(StandardTokenId.TK_HIDE)) {
							hide = true;
						}
						else if (analyzer.MatchIdentToken(StandardTokenId.TK_RECLAIM)) {
							reclaim = true;
						}
						else if (analyzer.MatchIdentToken(StandardTokenId.TK_ENCRYPT)) {
							encrypt = true;
						}
						else if (analyzer.MatchIdentToken(StandardTokenId.TK_OEM)) {
							oem = true;
						}
						else if (analyzer.MatchIdentToken(StandardTokenId.TK_OWNER)) {
							// OWNER and NAME accept a string or an identifier; without parentheses
							// the attribute is skipped and the value stays null.
							if (analyzer.MatchToken(Tokens.OpenRnd)) {
								if (analyzer.MatchToken(Tokens.String)) {
									owner = analyzer.LastMatchedToken.Text;
								}
								else if (analyzer.MatchToken(Tokens.Ident)) {
									owner = analyzer.LastMatchedToken.Text;
								}
								
								analyzer.AssertToken(Tokens.CloseRnd);
							}
						}
						else if (analyzer.MatchIdentToken(StandardTokenId.TK_NAME)) {
							if (analyzer.MatchToken(Tokens.OpenRnd)) {
								if (analyzer.MatchToken(Tokens.String)) {
									logicalName = analyzer.LastMatchedToken.Text;
								}
								else if (analyzer.MatchToken(Tokens.Ident)) {
									logicalName = analyzer.LastMatchedToken.Text;
								}

								analyzer.AssertToken(Tokens.CloseRnd);
							}
						}
						else if (analyzer.MatchIdentToken(StandardTokenId.TK_PRE)) {
							// PRE must have exactly one parameter; otherwise an error is reported.
							IList<Token> attribs = ParseAttribParams(analyzer);
							if (attribs != null && attribs.Count == 1) {
								prefix = attribs[0].Text;
							}
							else {
								analyzer.ReportError();
							}
						}
						else if (analyzer.MatchIdentToken(StandardTokenId.TK_BINDABLE)) {
							bindable = true;
						}
						else if (analyzer.MatchIdentToken(StandardTokenId.TK_THREAD)) {
							thread = true;
						}
					}
					
					if (analyzer.MatchToken(Tokens.Comment)) {
						description = analyzer.LastMatchedToken.Text;
					}
					
					analyzer.MatchToken(Tokens.EndOfLine);

					// The file is announced before its keys and fields so that the listener can
					// attach the callbacks that follow to it.
					listener.OnFileParsing(fileName, prefix, create, hide, reclaim, encrypt, oem, bindable, 
						thread, owner, driver, driverParam, driverOptions, driverFileName, logicalName, description);

					// parse keys and fields
					while (true) {
						// A label, if present, names the key, index or memo that follows; a label
						// in front of RECORD is read but not passed on.
						string recordLabel = null;
						if (analyzer.MatchToken(Tokens.Label)) {
							recordLabel = analyzer.LastMatchedToken.Text;
						}

						// KEY and INDEX share one parser and differ only in the flag that chooses
						// OnIndexParsed or OnKeyParsed.
						if (analyzer.MatchIdentToken(StandardTokenId.TK_KEY)) {
							ParseKeyAttributes(analyzer, listener, recordLabel, false);
							continue;
						}

						if (analyzer.MatchIdentToken(StandardTokenId.TK_INDEX)) {
							ParseKeyAttributes(analyzer, listener, recordLabel, true);
							continue;
						}

						if (analyzer.MatchIdentToken(StandardTokenId.TK_MEMO)) {
							ParseMemoAttributes(analyzer, listener, recordLabel, "MEMO");
							continue;
						}

						if (analyzer.MatchIdentToken(StandardTokenId.TK_BLOB)) {
							ParseMemoAttributes(analyzer, listener, recordLabel, "BLOB");
							continue;
						}

						// RECORD block
						if (analyzer.MatchIdentToken(StandardTokenId.TK_RECORD)) {
							// ParseRecord returns at the first token that is not an end of line,
							// which must be the RECORD's END.
							ParseRecord(analyzer, listener);
							analyzer.AssertIdentToken(StandardTokenId.TK_END);
							analyzer.MatchToken(Tokens.EndOfLine);
							continue;
						}

						if (analyzer.MatchToken(Tokens.EndOfLine)) {
							continue;
						}

						// Any other token ends the file body, and it must be the file's END.
						break;
					}

					analyzer.AssertIdentToken(StandardTokenId.TK_END);
					analyzer.MatchToken(Tokens.EndOfLine);
					
					// Only OnFileParsed is guarded here: its exception is shown as a warning with
					// the position at which the FILE label was read, and parsing moves on to the
					// next file.
					try {
						listener.OnFileParsed();
					}
					catch (Exception e) {
						MessageBox.Show("Error on parsing component on position(" + col + "," + row + "). The component is just ignored. " +
							e.Message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
			catch (Exception e) {
				// Any other exception is wrapped with the analyzer's current line and column, and
				// the original is kept as the inner exception.
				int col = analyzer.Line;
				int row = analyzer.Column;
				Exception newException = new Exception(e.Message + ". At position (" + col + "," +
					row + ")", e);
				throw newException;
			}
		}


		// parse KEYS and INDICE
		private void ParseKeyAttributes(LexAnalyzer analyzer, IParseListener listener, string label, 
			bool index) {
			
			// Builds each component from an optional + or - sign followed by an identifier, e.g.
			// KEY(+Name,-Date) gives ["+Name","-Date"]. A component is added at each comma even if
			// empty, but a trailing empty one is dropped, so KEY() gives an empty list.
			List<string> keyComponents = new List<string>();
			string componentName;

			if (analyzer.MatchToken(Tokens.OpenRnd)) {
				componentName = string.Empty;

				while (true) {
					if (analyzer.MatchToken(Tokens.Plus)) {
						componentName += '+';
					}
					else if (analyzer.MatchToken(Tokens.Minus)) {
						componentName += '-';
					}

					if (analyzer.MatchToken(Tokens.Ident)) {
						componentName += analyzer.LastMatchedToken.Text;
					}

					if (!analyzer.MatchToken(Tokens.Comma)) {
						break;
					}

					keyComponents.Add(componentName);
					componentName = string.Empty;
				}
				
				if (!string.IsNullOrEmpty(componentName)) {
					keyComponents.Add(componentName);
				}

				analyzer.AssertToken(Tokens.CloseRnd);
			}

			// extended attributes
			bool dup = false;
			bool hide = false;
			bool nocase = false;
			bool opt = false;
			bool primary = false;
			string description = null;

			// A comma followed by an unknown word is consumed without effect, and the loop tests
			// for the next comma.
			while (analyzer.MatchToken(Tokens.Comma)) {
				if (analyzer.MatchIdentToken(StandardTokenId.TK_DUP)) {
					dup = true;
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_HIDE)) {
					hide = true;
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_NAME)) {
					description = ParseStringParam(analyzer);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_NOCASE)) {
					nocase = true;
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_OPT)) {
					opt = true;
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_PRIMARY)) {
					primary = true;
					continue;
				}
			}

			// A trailing comment is consumed and discarded.
			analyzer.MatchToken(Tokens.Comment);
			analyzer.MatchToken(Tokens.EndOfLine);

			// call corresponding listener method
			if (index) {
				// Both listener methods receive the same arguments, and the description comes from
				// the NAME attribute.
				listener.OnIndexParsed(label, description, dup, hide, nocase, 
					opt, primary, keyComponents);
			}
			else {
				listener.OnKeyParsed(label, description, dup, hide, nocase, 
					opt, primary, keyComponents);
			}
		}


		// parse MEMO / BLOB
		private void ParseMemoAttributes(LexAnalyzer analyzer, IParseListener listener, string label,
			string type) {
			
			// The size comes from ParseNumberParam and is passed on as a nullable value.
			int? size = ParseNumberParam(analyzer);
			string prompt = null, header = null;
			bool binary = false;

			while (analyzer.MatchToken(Tokens.Comma)) {
				if (analyzer.MatchIdentToken(StandardTokenId.TK_PROMPT)) {
					prompt = ParseStringParam(analyzer);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_HEADER)) {
					header = ParseStringParam(analyzer);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_BINARY)) {
					binary = true;
					continue;
				}

				// Unlike the key attributes, an unknown word after a comma stops the loop here.
				break;
			}

			analyzer.MatchToken(Tokens.Comment);
			analyzer.MatchToken(Tokens.EndOfLine);

			// notify the listener
			listener.OnMemoParsed(label, size, prompt, header, binary, type);

			return;
		}


		// parse field
		private void ParseFieldAttributes(LexAnalyzer analyzer, IParseListener listener, 
			string label, FieldType fieldType) {

			// Fields leave their end of line unconsumed, and ParseRecord's loop consumes it before
			// the next item.
			string picture = null;
			string pictureDescription = null;
			int? fieldSize = null;
			int? fieldDecimals = null;
			string description = null;
			bool binary = false;
			bool hide = false;
			string prefix = null;
			int? dimension = null;
			string over = null;
			string primaryForeignKey = null;
			string prompt = null;
			string header = null;
			string comment = null;

			// parse size and decimals
			if (analyzer.MatchToken(Tokens.OpenRnd)) {
				// The parenthesised part is a picture, a literal string that is consumed and
				// ignored, or a size with optional decimals, e.g. DECIMAL(7,2) gives size 7 and
				// decimals 2, and STRING(20) gives size 20 with decimals null.
				if (analyzer.MatchToken(Tokens.Picture)) {
					picture = analyzer.LastMatchedToken.Text;
				}
				else if (analyzer.MatchToken(Tokens.String)) {
					// something like STRING('hello')
				}
				else if (analyzer.MatchToken(Tokens.LongNumber)) {
					fieldSize = analyzer.LastMatchedToken.IntValue;

					if (analyzer.MatchToken(Tokens.Comma)) {
						if (analyzer.MatchToken(Tokens.LongNumber)) {
							fieldDecimals = analyzer.LastMatchedToken.IntValue;
						}
					}
				}

				analyzer.AssertToken(Tokens.CloseRnd);
			}

			// parse attributes
			while (analyzer.MatchToken(Tokens.Comma)) {
				if (analyzer.MatchIdentToken(StandardTokenId.TK_BINARY)) {
					binary = true;
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_HIDE)) {
					hide = true;
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_NAME)) {
					description = ParseStringParam(analyzer);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_PRE)) {
					prefix = ParseIdentParam(analyzer);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_PICTURE)) {
					pictureDescription = ParsePictureParam(analyzer);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_PROMPT)) {
					prompt = ParseStringParam(analyzer);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_HEADER)) {
					header = ParseStringParam(analyzer);
					continue;
				}
				// The LINK string is passed on as primaryForeignKey.
				if (analyzer.MatchIdentToken(StandardTokenId.TK_LINK)) {
					primaryForeignKey = ParseStringParam(analyzer);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_DIM)) {
					dimension = ParseNumberParam(analyzer);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_OVER)) {
					over = ParseIdentParam(analyzer);
					continue;
				}
			}

			// A trailing comment becomes the field's comment.
			if (analyzer.MatchToken(Tokens.Comment)) {
				comment = analyzer.LastMatchedToken.Text;
			}

			analyzer.MatchToken(Tokens.Comment);

			// The picture from the parentheses and the pictureDescription from the PICTURE
			// attribute are passed separately.
			listener.OnFieldParsed(label, fieldType, fieldSize, fieldDecimals,
				description, picture, pictureDescription, binary, hide, prefix, primaryForeignKey,
				over, prompt, header, dimension, comment);
		}


		// parse RECORD .. END
		private void ParseRecord(LexAnalyzer analyzer, IParseListener listener) {
			// Each pass begins by consuming the previous line's end of line, so blank lines are
			// skipped and the block ends at the first token that is neither an end of line nor a
			// known item, normally END, which the caller asserts.
			while (analyzer.MatchToken(Tokens.EndOfLine)) {
				string label = null;
				if (analyzer.MatchToken(Tokens.Label)) {
					label = analyzer.LastMatchedToken.Text;
				}

				// RECORD subrecord
				if (analyzer.MatchIdentToken(StandardTokenId.TK_RECORD)) {
					// Nested records are bracketed by OnRecordParsing and OnRecordParsed, and a
					// nested RECORD's label is not passed on; the end of line after its END is
					// left for this loop.
					listener.OnRecordParsing();
					ParseRecord(analyzer, listener);
					analyzer.AssertIdentToken(StandardTokenId.TK_END);
					listener.OnRecordParsed();
					continue;
				}

				// GROUP
				if (analyzer.MatchIdentToken(StandardTokenId.TK_GROUP)) {
					// GROUP takes PROMPT, HEADER and OVER in any order; an unknown word after a
					// comma stops the attribute loop.
					string prompt = null, header = null, overClause = null;
					while (analyzer.MatchToken(Tokens.Comma)) {
						if (analyzer.MatchIdentToken(StandardTokenId.TK_PROMPT)) {
							prompt = ParseStringParam(analyzer);
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_HEADER)) {
							header = ParseStringParam(analyzer);
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_OVER)) {
							overClause = ParseIdentParam(analyzer);
							continue;
						}

						break;
					}

					analyzer.MatchToken(Tokens.Comment);

					// The group's label and attributes are reported before its members, and
					// OnGroupParsed is called after its END.
					listener.OnGroupParsing(label, prompt, header, overClause);
					ParseRecord(analyzer, listener);
					// As after a nested RECORD, the end of line after a group END is not consumed
					// here; the outer loop needs it to continue.
					analyzer.AssertIdentToken(StandardTokenId.TK_END);
					listener.OnGroupParsed();
					continue;
				}

				// field definition
				if (analyzer.MatchIdentToken(StandardTokenId.TK_BLOB)) {
					// Each field keyword maps to its FieldType and shares ParseFieldAttributes; a
					// keyword not listed here ends the block.
					ParseFieldAttributes(analyzer, listener, label, FieldType.Blob);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_MEMO)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Memo);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_BFLOAT4)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Bfloat4);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_BFLOAT8)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Bfloat8);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_BYTE)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Byte);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_CSTRING)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Cstring);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_DATE)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Date);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_DECIMAL)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Decimal);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_LONG)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Long);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_PDECIMAL)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Pdecimal);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_PSTRING)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Pstring);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_REAL)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Real);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_SHORT)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Short);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_SREAL)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Sreal);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_STRING)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.String);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_TIME)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Time);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_ULONG)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Ulong);
					continue;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_USHORT)) {
					ParseFieldAttributes(analyzer, listener, label, FieldType.Ushort);
					continue;
				}
			}
		}



		public override string SectionName { 
			get { return "FILES"; }
		}
	}
}
