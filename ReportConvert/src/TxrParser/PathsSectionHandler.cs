/*
 * Reads PATH lines, written as an identifier or a label, each with an optional global path string
 * and an optional local path string, and reports each pair to the listener; blank lines are
 * skipped and any other token ends the section.
 */
using System;

namespace ReportConvert.TxrParser {
	public class PathsSectionHandler : SectionHandlerBase {
		public override void Parse(LexAnalyzer analyzer, IParseListener listener) {
			while (true) {
				if (analyzer.MatchIdentToken(StandardTokenId.TK_PATH) ||
					analyzer.MatchLabelToken(StandardTokenId.TK_PATH)) {
					string globalPath = null;
					string localPath = null;
					// Without parentheses, both paths are reported as null.
					if (analyzer.MatchToken(Tokens.OpenRnd)) {
						if (analyzer.MatchToken(Tokens.String)) {
							globalPath = analyzer.LastMatchedToken.Text;

							if (analyzer.MatchToken(Tokens.Comma)) {
								if (analyzer.MatchToken(Tokens.String)) {
									localPath = analyzer.LastMatchedToken.Text;
								}
							}
						}

						analyzer.AssertToken(Tokens.CloseRnd);
						analyzer.MatchToken(Tokens.EndOfFile);
					}

					listener.OnPathParsed(globalPath, localPath);
					continue;
				}
				if (analyzer.MatchToken(Tokens.EndOfLine)) {
					continue;
				}

				break;
			}
		}


		public override string SectionName { 
			get { return "SEARCHPATHS"; }
		}
	}
}
