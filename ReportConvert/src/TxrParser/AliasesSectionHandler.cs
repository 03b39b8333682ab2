namespace ReportConvert.TxrParser {
	public class AliasesSectionHandler : SectionHandlerBase {
		public override void Parse(LexAnalyzer analyzer, IParseListener listener) {
			// no ALIASES present in report dictionaries
			return;
		}

		public override string SectionName { 
			get { return "ALIASES"; }
		}
	}
}
