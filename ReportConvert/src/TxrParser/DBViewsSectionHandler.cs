/*
 * Parses view definitions: each labeled VIEW line, with its single identifier parameter and
 * optional attributes, is followed by nested JOIN blocks and is reported to the listener once its
 * closing END is read. ParseJoins recurses for each JOIN, so joins nest inside joins. It calls
 * OnJoinParsing before a join's nested joins and OnJoinParsed after that join's END, so the
 * listener sees a bracketed sequence. Blank lines between views are skipped, and any other token
 * ends the section without being consumed.
 */
using System;
using System.Collections.Generic;

namespace ReportConvert.TxrParser {
	public class DBViewsSectionHandler : SectionHandlerBase {
		public override void Parse(LexAnalyzer analyzer, IParseListener listener) {
			while (true) {
				if (analyzer.MatchToken(Tokens.Label)) {
					string viewLabel = analyzer.LastMatchedToken.Text;
					analyzer.AssertIdentToken(StandardTokenId.TK_VIEW);

					// The view's only parameter must be a single identifier, which becomes the
					// preload value; anything else is reported as an error.
					IList<Token> tokens = ParseAttribParams(analyzer);
					if (tokens == null || tokens.Count != 1 || 
						tokens[0].Type != Tokens.Ident) {
						analyzer.ReportError();
					}

					string preload = tokens[0].Text;
					string filterAttrib = null;
					string rangeAttrib = null;
					string orderAttrib = null;
					string keyAttrib = null;
					bool opt = false;

					// Attributes may come in any order and a repeat overwrites the earlier value;
					// a comma followed by an unrecognized word simply lets the loop test for
					// another comma.
					while (analyzer.MatchToken(Tokens.Comma)) {
						if (analyzer.MatchIdentToken(StandardTokenId.TK_FILTER)) {
							filterAttrib = ParseStringParam(analyzer);
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_RANGE)) {
							rangeAttrib = ParseStringParam(analyzer);
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_ORDER)) {
							orderAttrib = ParseStringParam(analyzer);
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_KEY)) {
							keyAttrib = ParseIdentParam(analyzer);
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_OPT)) {
							opt = true;
							continue;
						}
					}

					analyzer.MatchToken(Tokens.Comment);
					analyzer.MatchToken(Tokens.EndOfLine);

					ParseJoins(analyzer, listener);
					
					analyzer.AssertIdentToken(StandardTokenId.TK_END);
					analyzer.MatchToken(Tokens.EndOfLine);

					// The view is reported only after all its joins, so OnViewParsed follows the
					// join callbacks for that view.
					listener.OnViewParsed(viewLabel, preload, filterAttrib, 
						rangeAttrib, orderAttrib, keyAttrib, opt);

					continue;
				}
				if (analyzer.MatchToken(Tokens.EndOfLine)) {
					continue;
				}
				break;
			}
		}


		private void BeginParseJoin(LexAnalyzer analyzer, IParseListener listener) {
			// do nothing
		}


		private void ParseJoins(LexAnalyzer analyzer, IParseListener listener) {
			while (true) {
				if (analyzer.MatchIdentToken(StandardTokenId.TK_JOIN)) {
					analyzer.AssertToken(Tokens.OpenRnd);
					analyzer.AssertToken(Tokens.Ident);
					string filenameA = analyzer.LastMatchedToken.Text;
					string filenameB = null;
					string relationName = null;
					string indexName = null;
					string[] fileKeys = null;
					JoinKind? kind = null;
					bool child = false;

					analyzer.AssertToken(Tokens.Comma);
					// A string second argument means JOIN(file,'relation'), so the first
					// identifier is the file; an identifier means JOIN(index,key,...), so the
					// first identifier is the index and the rest are key fields, e.g.
					// JOIN(IDX,A,B) gives indexName IDX and keys [A,B].
					if (analyzer.MatchToken(Tokens.String)) {
						filenameB = filenameA;
						relationName = analyzer.LastMatchedToken.Text;
					}
					else if (analyzer.MatchToken(Tokens.Ident)) {
						List<string> keys = new List<string>();
						keys.Add(analyzer.LastMatchedToken.Text);
						// A comma that is not followed by an identifier ends the key list, and
						// that comma stays consumed.
						while (analyzer.MatchToken(Tokens.Comma)) {
							if (!analyzer.MatchToken(Tokens.Ident)) {
								break;
							}

							keys.Add(analyzer.LastMatchedToken.Text);
						}
						indexName = filenameA;
						fileKeys = keys.ToArray();
					}
					else {
						analyzer.ReportError();
					}
					analyzer.AssertToken(Tokens.CloseRnd);

					// Optional flags; a later RIGHT or LEFT replaces an earlier one, and an
					// unknown word stops the loop.
					while (analyzer.MatchToken(Tokens.Comma)) {
						if (analyzer.MatchIdentToken(StandardTokenId.TK_RIGHT)) {
							kind = JoinKind.Right;
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_LEFT)) {
							kind = JoinKind.Left;
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_CHILD)) {
							child = true;
							continue;
						}

						break;
					}

					// consume end of line
					analyzer.MatchToken(Tokens.EndOfLine);

					listener.OnJoinParsing(filenameB, relationName, indexName, fileKeys, kind, child);
					
					ParseJoins(analyzer, listener);

					analyzer.AssertIdentToken(StandardTokenId.TK_END);
					analyzer.MatchToken(Tokens.EndOfLine);
					
					listener.OnJoinParsed();
					
					continue;
				}
				if (analyzer.MatchToken(Tokens.EndOfLine)) {
					continue;
				}
				break;
			}
		}


		public override string SectionName {
			get { return "REPORTVIEWS"; }
		}
	}
}
