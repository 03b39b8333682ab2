/*
 * Reads DICTIONARY lines, written as an identifier or a label, and reports each one's NAME to the
 * listener; blank lines are skipped and any other token ends the section.
 */
namespace ReportConvert.TxrParser {
	public class SourcesSectionHandler : SectionHandlerBase {
		public override void Parse(LexAnalyzer analyzer, IParseListener listener) {
			while (true) {
				// is it a source definition?
				if (analyzer.MatchIdentToken(StandardTokenId.TK_DICTIONARY) ||
					analyzer.MatchLabelToken(StandardTokenId.TK_DICTIONARY)) {
					// it is
					string filename = null;
					// VERSION, DATE, TIME and PASSWORD parameters are parsed only to consume them,
					// and a repeated NAME overwrites the earlier one.
					while (analyzer.MatchToken(Tokens.Comma)) {
						if (analyzer.MatchIdentToken(StandardTokenId.TK_VERSION)) {
							ParseAttribParams(analyzer);
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_DATE)) {
							ParseNumberParam(analyzer);
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_TIME)) {
							ParseNumberParam(analyzer);
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_PASSWORD)) {
							ParseAttribParams(analyzer);
							continue;
						}
						if (analyzer.MatchIdentToken(StandardTokenId.TK_NAME)) {
							filename = ParseStringParam(analyzer);
							continue;
						}
					}
					// The filename is null when no NAME attribute was given.
					listener.OnSourceParsed(filename);

					continue;
				}
				if (analyzer.MatchToken(Tokens.EndOfLine)) {
					continue;
				}
				break;
			}
		}


		public override string SectionName { 
			get { return "SOURCES"; }
		}
	}
}
