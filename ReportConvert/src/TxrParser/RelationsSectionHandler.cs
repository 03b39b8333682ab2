/*
 * Parses RELATION blocks, each with an optional label and a ONEMANY or MANYONE kind. The body
 * names the file and the related file, each optionally labeled, plus up to two field mapping
 * lists, and each block is reported to the listener after its END. ParseMappings turns FIELD(a,b)
 * lines into RelationFieldMap pairs. All per-relation values are reset at the top of each pass, so
 * nothing carries over from the previous block. Blank lines are skipped, and any other token ends
 * the section.
 */
using System.Collections.Generic;

namespace ReportConvert.TxrParser {
	public class RelationsSectionHandler : SectionHandlerBase {
		public override void Parse(LexAnalyzer analyzer, IParseListener listener) {
			string label = null;
			RelationKind kind = RelationKind.OneToMany;
			string fileA = null;
			string fileB = null;
			IList<RelationFieldMap> mappings = null;
			string fileARelLabel = null;
			string fileBRelLabel = null;
			IList<RelationFieldMap> mappingsFromARel = null;

			while (true) {
				label = null;
				kind = RelationKind.OneToMany;
				fileA = null;
				fileB = null;
				mappings = null;
				fileARelLabel = null;
				fileBRelLabel = null;
				mappingsFromARel = null;

				if (analyzer.MatchToken(Tokens.Label)) {
					label = analyzer.LastMatchedToken.Text;
				}
				if (analyzer.MatchIdentToken(StandardTokenId.TK_RELATION)) {
					// A RELATION that is not followed by a comma reports nothing, and the loop
					// moves on.
					if (analyzer.MatchToken(Tokens.Comma)) {

						if (analyzer.MatchIdentToken(StandardTokenId.TK_ONEMANY)) {
							kind = RelationKind.OneToMany;
						}
						else if (analyzer.MatchIdentToken(StandardTokenId.TK_MANYONE)) {
							kind = RelationKind.ManyToOne;
						}
						else {
							analyzer.ReportError();
						}

						analyzer.MatchToken(Tokens.EndOfLine);

						// Body lines may come in any order; a later FILE or RELATED_FILE line
						// overwrites the earlier one, and the label in front of it becomes that
						// file's relation label.
						while (true) {
							string fileLabel = null;
							if (analyzer.MatchToken(Tokens.Label)) {
								fileLabel = analyzer.LastMatchedToken.Text;
							}
							
							if (analyzer.MatchIdentToken(StandardTokenId.TK_FILE)) {
								if (analyzer.MatchToken(Tokens.OpenRnd)) {
									if (analyzer.MatchToken(Tokens.Ident)) {
										fileA = analyzer.LastMatchedToken.Text;
									}

									analyzer.AssertToken(Tokens.CloseRnd);
								}

								analyzer.MatchToken(Tokens.EndOfLine);

								fileARelLabel = fileLabel;
								continue;
							}

							if (analyzer.MatchIdentToken(StandardTokenId.TK_RELATED_FILE)) {
								if (analyzer.MatchToken(Tokens.OpenRnd)) {
									if (analyzer.MatchToken(Tokens.Ident)) {
										fileB = analyzer.LastMatchedToken.Text;
									}

									analyzer.AssertToken(Tokens.CloseRnd);
								}

								analyzer.MatchToken(Tokens.EndOfLine);

								fileBRelLabel = fileLabel;
								continue;
							}

							// FILE_TO_RELATED_KEY fills mappings and RELATED_FILE_TO_KEY fills
							// mappingsFromARel, and each list runs to its own END.
							if (analyzer.MatchIdentToken(StandardTokenId.TK_FILE_TO_RELATED_KEY)) {
								analyzer.MatchToken(Tokens.EndOfLine);
								mappings = ParseMappings(analyzer);
								analyzer.AssertIdentToken(StandardTokenId.TK_END);
								analyzer.MatchToken(Tokens.EndOfLine);
								continue;
							}

							if (analyzer.MatchIdentToken(StandardTokenId.TK_RELATED_FILE_TO_KEY)) {
								analyzer.MatchToken(Tokens.EndOfLine);
								mappingsFromARel = ParseMappings(analyzer);
								analyzer.AssertIdentToken(StandardTokenId.TK_END);
								analyzer.MatchToken(Tokens.EndOfLine);
								continue;
							}

							if (analyzer.MatchToken(Tokens.EndOfLine)) {
								continue;
							}

							break;
						}

						// The first unrecognized body token must be the relation's END.
						analyzer.AssertIdentToken(StandardTokenId.TK_END);
						analyzer.MatchToken(Tokens.EndOfLine);

						listener.OnRelationParsed(label, kind, fileARelLabel, fileA, mappings, fileBRelLabel, 
							fileB, mappingsFromARel);
					}

					continue;
				}
				if (analyzer.MatchToken(Tokens.EndOfLine)) {
					continue;
				}

				break;
			}
		}


		/// <summary>
		/// Reads FIELD(a,b) lines until a token that is neither FIELD nor an end of line. NOLINK or
		/// a missing identifier on either side gives null, e.g. FIELD(NOLINK,CustNo) yields (null,
		/// CustNo). A FIELD without parentheses adds nothing.
		/// </summary>
		private IList<RelationFieldMap> ParseMappings(LexAnalyzer analyzer) {
			string fieldA = null;
			string fieldB = null;

			List<RelationFieldMap> mappings = new List<RelationFieldMap>();

			while (true) {
				if (analyzer.MatchIdentToken(StandardTokenId.TK_FIELD)) {
					if (analyzer.MatchToken(Tokens.OpenRnd)) {
						fieldA = null;
						fieldB = null;

						if (!analyzer.MatchIdentToken(StandardTokenId.TK_NOLINK)) {
							if (analyzer.MatchToken(Tokens.Ident)) {
								fieldA = analyzer.LastMatchedToken.Text;
							}
						}
						
						analyzer.AssertToken(Tokens.Comma);

						if (!analyzer.MatchIdentToken(StandardTokenId.TK_NOLINK)) {
							if (analyzer.MatchToken(Tokens.Ident)) {
								fieldB = analyzer.LastMatchedToken.Text;
							}
						}

						analyzer.AssertToken(Tokens.CloseRnd);

						mappings.Add(new RelationFieldMap(fieldA, fieldB));
					}
					
					continue;
				}
				if (analyzer.MatchToken(Tokens.EndOfLine)) {
					continue;
				}
				break;
			}

			return mappings;
		}
		
		
		public override string SectionName {
			get { return "RELATIONS"; }
		}
	}
}
