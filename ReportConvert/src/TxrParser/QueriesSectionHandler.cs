/*
 * Claims the section named QUERIES without reading it: its Parse consumes no tokens and calls no
 * listener method.
 */
namespace ReportConvert.TxrParser
{
    // parser of the Queries section
    public class QueriesSectionHandler : SectionHandlerBase
    {
        public override void Parse(LexAnalyzer analyzer, IParseListener listener)
        {
        }

        public override string SectionName
        {
            get { return "QUERIES"; }
        }
    }
}
