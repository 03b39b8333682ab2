// Token kinds of the lexer and the keyword marks of identifiers.
// The grammar tables (CGrammarTables) index their operation rows by (int)LexemEnum, so the
// tables and this order go together. The lexer and the analyzer compare kinds by range:
//  - ACCEPT .. before SLAB are reserved words; CLexAnalyzer.InitIDs registers each by its name;
//  - ACCEPT .. XOR: statement words, reserved everywhere;
//  - after XOR, before PROGRAM: other words of the code section (may name a procedure);
//  - PROGRAM .. before ACTION: words of the data sections and of queries (in code only in a query);
//  - ACTION .. DATA: structure words; after DATA, before PUBLIC: words a dot or the C7 mode demotes;
//  - PUBLIC .. before SLAB: attribute words (kept only right after a comma in an attribute list);
//  - in a PRAGMA string every word up to RLAB is an identifier (LINE, after it, stays a word);
//  - CAnalyzer.ParseLoop.cs: kinds _GT_ .. FORM (less the gap XOR .. EQUALS) may restart the parse after
//    an error, RECORD .. INSTANCE are reported as reserved keywords, kinds from MAX_ID on only
//    after 3 tokens;
//  - MIN_STMTS .. MAX_ID bound the words an EQUATE may not alias; OR .. QSTNG the words an
//    equate value may not name; the preprocessor reads an expression up to _AMPERSAND_.
namespace ClarionCompiler
{
    public enum LexemEnum
    {
        // Tokens that are no words
        EOF = 0,
        ID,
        LABEL,
        SLABEL,
        RLABEL,
        INT,
        REAL,
        DECIMAL,
        STR,
        PICT,
        LINEBREAK,
        SEMICOLON,
        LPAR,
        RPAR,
        LBRA,
        RBRA,
        LCURL,
        RCURL,
        COMMA,
        COLON,
        DOT,
        PSEP,
        PLUS,
        MINUS,
        MUL,
        DIV,
        MOD,
        POW,
        CAT,
        EQ,
        AEQ,
        DAS,
        LT,
        GT,
        LE,
        GE,
        NE,
        _LT_,
        _GT_,
        LAMBDA,
        _AMPERSAND_,
        MIN_STMTS,

        // Statement words (reserved everywhere)
        ACCEPT,
        AND,
        BEGIN,
        BREAK,
        BY,
        CASE,
        CATCH,
        CHECKED,
        CYCLE,
        DO,
        ELSE,
        ELSIF,
        END,
        EXECUTE,
        EXIT,
        FINALLY,
        FOREACH,
        FUNCTION,
        GOTO,
        IF,
        INCLUDE,
        LOCK,
        LOOP,
        OF,
        OMIT,
        COMPILE,
        OROF,
        PRAGMA,
        PROCEDURE,
        RETURN,
        ROUTINE,
        THEN,
        THROW,
        TIMES,
        TO,
        TRY,
        UNCHECKED,
        UNTIL,
        WHILE,
        YIELD,
        GETTER,
        SETTER,
        NOT,
        OR,
        XOR,

        // Other words of the code section
        AS,
        IS,
        TRYAS,
        DEFAULTOF,
        NEW,
        TRUE,
        FALSE,
        CONST,
        PARAMS,
        OUT,
        REF,
        IN,
        TYPEOF,
        FROM,

        // Words of the data sections and of queries
        PROGRAM,
        MEMBER,
        MAP,
        SECTION,
        EQUATE,
        PROPERTY,
        INLINE,
        EVENT,
        INDEXER,
        WHERE,
        SELECT,
        LET,
        INTO,
        ON,
        EQUALS,
        ORDERBY,
        ASCENDING,
        DESCENDING,

        // Structure words
        ACTION,
        RECORD,
        GROUP,
        JOIN,
        QUEUE,
        FILE,
        KEY,
        INDEX,
        BLOB,
        MEMO,
        VIEW,
        CLASS,
        INTERFACE,
        STRUCT,
        ENUM,
        ITEMIZE,
        NAMESPACE,
        APPLICATION,
        WINDOW,
        REPORT,
        MENUBAR,
        MENU,
        ITEM,
        TOOLBAR,
        SHEET,
        TAB,
        OPTION,
        HEADER,
        FOOTER,
        DETAIL,
        FORM,
        DATA,

        // Words a dot or the C7 mode demotes
        CODE,
        MODULE,
        USING,
        PROJECT,

        // Attribute words
        PUBLIC,
        PRIVATE,
        PROTECTED,
        INTERNAL,
        STATIC,
        THREAD,
        VIRTUAL,
        DERIVED,
        ABSTRACT,
        SEALED,
        PARTIAL,
        OVERRIDE,
        REPLACE,
        IMPLEMENTS,
        TYPE,
        PRE,
        DIM,
        OVER,
        NAME,
        EXTERNAL,
        DLL,
        LINK,
        C,
        PASCAL,
        RAW,
        PROC,
        DELEGATE,
        AUTO,
        AUTODISPOSE,
        BINARY,
        BINDABLE,
        COM,
        CREATE,
        DRIVER,
        DUP,
        DYNAMIC,
        ENCRYPT,
        FILTER,
        GETONLY,
        SETONLY,
        GLOBALCLASS,
        INNER,
        NETCLASS,
        NOCASE,
        OEM,
        OPT,
        ORDER,
        OWNER,
        PRIMARY,
        RECLAIM,
        USE,
        ONCE,
        INSTANCE,
        RLAB,
        // Kept as a word only inside a PRAGMA string: PRAGMA('line(n[, file])')
        LINE,

        // End of the reserved words; kinds the lexer never gives a word
        SLAB,
        MAX_ID,
        QSTNG,
        COMMENT,
        UNKNOWN,
        NoToken,
    }

    /// <summary>
    /// Keyword marks of identifiers: the names from APPLICATION to UNSIGNED are registered by
    /// CLexAnalyzer.InitIDs (QUEST as "?"); ASSEMBLY and RETURN stand for "ASSEMBLY:" and "RETURN:".
    /// </summary>
    public enum KeywordEnum
    {
        nil = 0,
        APPLICATION,
        BLOB,
        CLASS,
        CONSTRUCT,
        DECIMAL,
        DEFAULT,
        DESTRUCT,
        EQUATE,
        HIDDEN,
        INDEX,
        KEY,
        LIKE,
        LONG,
        MEMO,
        ONCE,
        PARENT,
        PROJECT,
        QUEST,
        SELF,
        STRING,
        STRUCT,
        ULONG,
        UNSIGNED,
        ASSEMBLY,
        RETURN,
        AT_CONSTRUCT,
        AT_DESTRUCT,
        AT_PARENT,
        AT_SELF,
    }

    /// <summary>Kinds of source the analyzer is reading.</summary>
    public enum ECompileMode
    {
        NONE = 0,
        // The command-line compile: the analyzer names it NORMAL, COMPILE and NONE in different
        // places (main code kept by _body, OMIT/COMPILE conditions evaluated, MAP prototypes
        // and window/report declarations attached), so the three are one mode.
        NORMAL = NONE,
        COMPILE = NONE,
        CLARION = 2,
        CLASS,
        APPLICATION,
        PRAGMA = 6,
        QUERY,
        REPORT,
    }
}

namespace ClarionCompiler.SyntaxAnalyzer
{
    /// <summary>Actions of the parser tables.</summary>
    public enum ActionType
    {
        SHIFT = 0,
        REDUCE,
        ACCEPT,
        ERROR,
    }

    /// <summary>Results of CAnalyzer.FindClass.</summary>
    public enum FindClassState
    {
        OK = 0,
        Conditional,
        NoNamespace,
        Error,
    }
}
