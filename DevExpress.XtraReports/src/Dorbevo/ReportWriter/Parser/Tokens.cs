/*
 * Lists the token kinds of an expression parser: operators, brackets, literals, identifiers,
 * aggregate keywords and an end marker.
 */
namespace Dorbevo.ReportWriter.Parser
{
    internal enum Tokens
    {
        /// <summary>
        /// Unknown is 0, so a default Tokens value is Unknown.
        /// </summary>
        Unknown,
        Plus,
        Minus,
        Asterisk,
        Slash,
        Percent,
        Ampersand,
        Caret,
        LeftBracket,
        RightBracket,
        Less,
        Equal,
        Greater,
        LessEqual,
        NotEqual,
        GreaterEqual,
        And,
        Not,
        Or,
        Xor,
        Comma,
        Quote,
        String,
        IntNumber,
        RealNumber,
        Identifier,
        IIF,
        Count,
        Min,
        Max,
        Avg,
        Sum,
        True,
        False,
        Null,
        EndOfFile
    }
}
