/*
 * Handles the DICTIONARY section by consuming no tokens and reporting nothing to the listener.
 */
namespace ReportConvert.TxrParser {
	public class DictionarySectionHandler : SectionHandlerBase {
		public override void Parse(LexAnalyzer analyzer, IParseListener listener) {
			// not present in report dictionaries
			return;
		}


		public override string SectionName {
			get { return "DICTIONARY"; }
		}
	}
}
