/*
 * Enumerates the lexical token kinds a tokenizer can report, from literals and identifiers to
 * operators, comment forms and end markers.
 */
using System;

namespace ReportConvert.TxrParser
{
    /// <summary>
    /// Several members share one character in the trailing comments (! for Picture, Comment and
    /// ClaComment; &amp; for Concat and BoolAnd; | for Continue and BoolOr; ~ for LogNot and
    /// BoolNot), so the kind cannot be chosen from the character alone.
    /// </summary>
    public enum Tokens
    {
        String,
        Picture,      // !
        RealNumber,   // 123.456 with point
        LongNumber,   // 123
        Ident,        // PARENT:name
        Label,        // Branch:PARENT
        Plus,         // +
        Minus,        // -
        Times,        // *
        Divide,       // /
        Modulus,      // %
        OpenRnd,      // (
        CloseRnd,     // )
        OpenSq,       // [
        CloseSq,      // ]
        OpenCurl,     // {
        CloseCurl,    // }
        Comment,      // !
        Exponent,     // **
        Concat,       // &
        Continue,     // |
        DblQuote,     // "
        Colon,        // :
        SemiColon,    // ;
        Question,     // ?
        Hash,         // #
        GrThan,       // >
        LessThan,     // <
        Equal,        // =
        NotEqual,     // <>
        GrEqual,      // >=
        LessEqual,    // <=
        Comma,        // ,
        LogNot,       // ~
        BoolNot,      // ~
        BoolAnd,      // &
        BoolOr,       // |
        BoolXor,      // ^
        ClaComment,   // !
        Error,
        Unknown,      // unknown char
        UnknownStmt,  // unknown text
        EndOfLine,
        EndOfFile,
        CaptionComment,
        Dot,          // .
        DotDot,       // ..
    }
}
