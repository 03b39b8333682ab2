/*
 * Parses lines of the form label EXTERNAL(arity), DLL('name') with an optional trailing comment
 * and reports each one to the listener; blank lines are skipped and any other token ends the
 * section.
 */
using System;

namespace ReportConvert.TxrParser {
	public class ExternalsSectionHandler : SectionHandlerBase {
		public override void Parse(LexAnalyzer analyzer, IParseListener listener) {
			while (true) {
				if (analyzer.MatchToken(Tokens.Label)) {
					string procLabel = analyzer.LastMatchedToken.Text;
					analyzer.AssertIdentToken(StandardTokenId.TK_EXTERNAL);

					int arity = 0;
					string dllName = null;
					string additionalSetting = null;

					// Arity defaults to 0 when the parentheses or the number are absent; the DLL
					// name stays null unless a comma, DLL and an opening parenthesis all match.
					if (analyzer.MatchToken(Tokens.OpenRnd)) {
						if (analyzer.MatchToken(Tokens.LongNumber)) {
							arity = analyzer.LastMatchedToken.IntValue;
						}
						analyzer.AssertToken(Tokens.CloseRnd);
					}

					if (analyzer.MatchToken(Tokens.Comma) &&
						analyzer.MatchIdentToken(StandardTokenId.TK_DLL) &&
						analyzer.MatchToken(Tokens.OpenRnd)) {
							if (analyzer.MatchToken(Tokens.String)) {
								dllName = analyzer.LastMatchedToken.Text;
							}
							analyzer.AssertToken(Tokens.CloseRnd);
					}

					// The trailing comment text is passed through as the additional setting.
					if (analyzer.MatchToken(Tokens.Comment)) {
						additionalSetting = analyzer.LastMatchedToken.Text;
					}

					listener.OnExternalParsed(procLabel, arity, dllName, additionalSetting);
					analyzer.MatchToken(Tokens.EndOfLine);

					continue;
				}
				if (analyzer.MatchToken(Tokens.EndOfLine)) {
					continue;
				}
				
				break;
			}
		}


		public override string SectionName {
			get { return "EXTERNALS"; }
		}
	}
}
