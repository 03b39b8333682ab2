/*
 * Declares a predicate over one character, returning true when it matches.
 */
namespace ReportConvert.TxrParser
{
    public delegate bool Match (char c);
}
