// The enumerations the AST, the analyzer and the code generator name. Their members are the ones
// the callers use; where the code compares members by order (EClarType, EAccessModifier) the
// declaration order follows those comparisons.
using System;

namespace ClarionCompiler.AST
{
    /// <summary>
    /// The compiler's own type kinds. The numeric kinds from BYTE to PDECIMAL are ordered from the
    /// narrowest to the widest, and LambdaTypeConverter.TypeEqualizing relies on their positions
    /// (REAL..BFLOAT8 = 13..15, DECIMAL = 16, CLADECIMAL..PDECIMAL = 17..18). Every member name is
    /// also registered as a type name by CASTType.
    /// </summary>
    public enum EClarType
    {
        NA = 0,
        MIN,
        BOOL,
        BYTE,           // 3
        SBYTE,
        CHAR,
        SHORT,
        USHORT,
        SIGNED,
        UNSIGNED,
        LONG,
        ULONG,
        SREAL,          // 12
        REAL,           // 13
        BFLOAT4,
        BFLOAT8,        // 15
        DECIMAL,        // 16
        CLADECIMAL,     // 17
        PDECIMAL,       // 18
        STRING,
        CLASTRING,
        ASTRING,
        CSTRING,
        PSTRING,
        DATE,
        TIME,
        DATE_TIME,
        PICTURE,
        ANY,
        QUEST,
        OBJECT,
        VOID,
        NULL,
        UNKNOWN,
        VAR,
        INFER_TYPE,
        GENERIC_PARAM,
        ARRAY,
        PROCEDURE,
        DELEGATE,
        LAMBDAEXP,
        CLASS,
        INTERFACE,
        ENUM,
        GROUP,
        RECORD,
        QUEUE,
        FILE,
        KEY,
        BLOB,
        MEMO,
        VIEW,
        LIKE,
        REPORT,
        DETAIL,
        APPLICATION,
        WINDOW,
        MENUBAR,
        TOOLBAR,
    }

    /// <summary>
    /// Binary operators. The short names (Sub, Mult, ...) are the spellings the report writer's
    /// expression parser uses; they stand for the same operators.
    /// </summary>
    public enum EASTBinaryOperatorType
    {
        None = 0,
        Add,
        Subtract,
        Multiply,
        Divide,
        Modulus,
        Power,
        Concat,
        Equality,
        InEquality,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LogicalAnd,
        LogicalOr,
        ExclusiveOr,
        ReferenceEquality,
        REF_NOT_EQUAL,
        Null = None,

        Sub = Subtract,
        Mult = Multiply,
        Div = Divide,
        Mod = Modulus,
        Pow = Power,
        Eq = Equality,
        Ne = InEquality,
        Lt = LessThan,
        Le = LessThanOrEqual,
        Gt = GreaterThan,
        Ge = GreaterThanOrEqual,
        And = LogicalAnd,
        Or = LogicalOr,
    }

    public enum EASTUnaryOperatorType
    {
        None = 0,
        Plus,
        Minus,
        Not,
    }

    /// <summary>Attribute kinds of declarations (PRE, DIM, NAME, STATIC...).</summary>
    public enum EASTAttributeType
    {
        UNKNOWN = 0,
        ABSTRACT, AUTO, AUTODISPOSE, BINARY, BINDABLE, C, COM, CREATE, DELEGATE, DERIVED, DIM, DLL,
        DRIVER, DUP, DYNAMIC, ENCRYPT, EXTERNAL, FILTER, FORMAT, GETONLY, GLOBALCLASS, HIDDEN,
        IMPLEMENTS, INLINE, INNER, INTERNAL, LINK, MODULE, NAME, NETCLASS, NEW, NOCASE, OEM, OPT,
        ORDER, OVER, OVERRIDE, OWNER, PARTIAL, PASCAL, PRE, PRIMARY, PRIVATE, PROC, PROTECTED,
        PUBLIC, RAW, RECLAIM, REPLACE, SEALED, SETONLY, STATIC, THREAD, TYPE, USE, VIRTUAL,
    }

    public enum EExprKind
    {
        Empty = 0,
        Primitive,
        SimpleReference,
        MemberReference,
        WithArguments,
        WithIndices,
        Slice,
        BinaryOperator,
        UnaryOperator,
        Convert,
        New,
        TypeOf,
        Default,
        Is,
        Self,
        Parent,
        Lambda,
        Query,
        FROM,
        WHERE,
        SELECT,
        GROUP,
        JOIN,
        LET,
        ORDERBY,
        ORDERING,
        BODY,
        TYPE,
    }

    public enum EStmtKind
    {
        Expression = 0,
        Assign,
        BeginEnd,
        Break,
        Case,
        Of,
        OrOf,
        Catch,
        Checked,
        Unchecked,
        Cycle,
        Do,
        Execute,
        Exit,
        Finish,
        ForEach,
        Goto,
        If,
        Labeled,
        Lock,
        Loop,
        Return,
        Throw,
        TryCatchFinally,
        Yield,
    }

    public enum EDeclKind
    {
        Variable = 0,
        Param,
        ProcDecl,
        ProcDef,
        Routine,
        Class,
        Struct,
        Interface,
        Enum,
        Item,
        Itemize,
        Event,
        Property,
        Indexer,
        GenericParam,
        InferType,
        Group,
        Queue,
        File,
        Join,
        Project,
        Namespace,
    }

    /// <summary>What a name lookup is looking for.</summary>
    public enum EASTElementKind
    {
        VAR = 0,
        TYPE,
        PROCEDURE,
        PROCDEF,
        METHODDEF,
        MEMBERDATA,
        MEMBERREF,
        REFERENCE,
        LOCAL_ID,
        INTERFACE,
        ROUTINE,
        LABEL,
        CYCLE,
        SELF,
        PARENT,
    }

    /// <summary>
    /// Access modifiers. From PUBLIC on, a larger value is more restricted
    /// (CASTPropertyDecl.IsLessAccessMod); INTERNAL is compared apart. The values also answer the
    /// bit tests of the class checks: bit 0 or bit 2 set is not public enough to realize an
    /// interface method, bit 2 alone marks PRIVATE; DOTNETASSEMBLY is a flag of its own, masked
    /// out of imported members.
    /// </summary>
    public enum EAccessModifier
    {
        NA = 0,
        NONE = 1,
        PUBLIC = 2,
        PROTINTERNAL = 3,
        DEFAULT = 8,
        PROTECTED = 9,
        INTERNAL = 11,
        PRIVATE = 12,
        DOTNETASSEMBLY = 16,
    }

    public enum EASTAssignType
    {
        Assign = 0,
        Deep,
        Reference,
        Compatibility,
        Prefix,
        RefPrefix,
        AddDelegate,
        RemoveDelegate,
    }

    /// <summary>Constraints of a generic parameter (bits).</summary>
    [Flags]
    public enum EConstraints
    {
        None = 0,
        DEFAULTCTOR = 0x1,
        CLASSTYPE = 0x2,
        ISVALTYPE = 0x4,
    }

    /// <summary>Where a declaration stands, for the code generator.</summary>
    public enum EDeclType
    {
        NONE = 0,
        DT_GLOBAL,
        DT_LOCAL,
        DT_CLASS,
        DT_INTERFACE,
        // File-level (global) declarations: the code generator creates them as DT_GLOBAL and
        // tests for DT_FILE when it makes them static.
        DT_FILE = DT_GLOBAL,
    }

    public enum ERWAccess
    {
        NONE = 0,
        NOACCESS,
        READONLY,
        WRITEONLY,
        READWRITE,
    }
}
