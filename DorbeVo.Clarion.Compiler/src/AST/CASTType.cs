/*
 * Models a type reference in the compiler's syntax tree and turns written Clarion type names,
 * reflection types and Cecil type references into resolved declarations with an EClarType kind.
 * Static tables built once link Clarion kind names, EClarType kinds and runtime class names. A
 * per-thread cache of resolved declarations is filled on the first ResolveNames call of a thread
 * and emptied by Initialize. Once resolved, a type answers the checker's questions: equality,
 * inheritance, assignment by value or by reference, generic inference and construction of generic
 * instances. Array shape is kept as a rank in Dimensions plus one ExtDims entry for each nested
 * level, and most Boolean properties are bits of the m_iFlags word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clarion;
using Mono.Cecil;

namespace ClarionCompiler.AST
{
  /// <summary>
  /// Compiler-side view of one use of a type: a name, a resolved declaration reached through
  /// ResolvedElement, an EClarType kind, array rank and nested ranks, read/write access and
  /// reference flags. Clone copies the state needed for substitution and inference, so
  /// GetConstructed, GetElemType and FixInfer can reshape a copy without changing the type they
  /// start from.
  /// </summary>
  public class CASTType : CASTElement, ICloneable
  {
    /// <summary>
    /// Runtime class names of the Clarion built-in kinds. They are the values of
    /// m_htETypesToSysTypes and, once resolved and upper-cased, the keys of the per-thread cache.
    /// </summary>
    public static string m_strTYPE_FILE = "Clarion.CFile";
    public static string m_strTYPE_KEY = "Clarion.CKey";
    public static string m_strTYPE_BLOB = "Clarion.CBlob";
    public static string m_strTYPE_MEMO = "Clarion.CMemo";
    public static string m_strTYPE_VIEW = "Clarion.CView";
    public static string m_strTYPE_ANY = "Clarion.ClaAny";
    public static string m_strTYPE_QUEUE = "Clarion.CQueue";
    public static string m_strTYPE_GROUP = "Clarion.CGroup";
    public static string m_strTYPE_STRING = "Clarion.ClaString";
    public static string m_strTYPE_DECIMAL = "Clarion.ClaDecimal";
    public static string m_strTYPE_DATE = "Clarion.ClaDate";
    public static string m_strTYPE_TIME = "Clarion.ClaTime";
    public static string m_strTYPE_REPORT = "Clarion.Controls.Reports.REPORT";
    public static string m_strTYPE_DETAIL = "Clarion.Controls.Reports.DETAIL";
    public static string m_strTYPE_APPLICATION = "Clarion.Controls.Windows.APPLICATION";
    public static string m_strTYPE_WINDOW = "Clarion.Controls.Windows.WINDOW";
    public static string m_strTYPE_MENUBAR = "Clarion.Controls.Windows.MENUBAR";
    public static string m_strTYPE_TOOLBAR = "Clarion.Controls.Windows.TOOLBAR";
    public static string m_strInternal = "Clarion.Internal";
    /// <summary>
    /// Names of framework and runtime types that ResolveCachedTypes resolves into the thread-static
    /// m_o* fields below.
    /// </summary>
    public static string m_strIDisposable = "System.IDisposable";
    public static string m_strIEnumerable = "System.Collections.IEnumerable";
    public static string m_strCException = "System.Exception";
    public static string m_strCAttribute = "System.Attribute";
    public static string m_strCType = "System.Type";
    public static string m_strIClaControl = "Clarion.Controls.IClaControl";
    public static string m_strIClaControlContainer = "Clarion.Controls.IClaControlContainer";
    public static string m_strObject = "System.Object";
    public static string m_strBoolean = "System.Boolean";

    /// <summary>
    /// Well-known resolved types, one copy per thread because of ThreadStatic, so each compiling
    /// thread resolves them once through ResolveCachedTypes. The null initializers only run on the
    /// thread that runs the static constructor, which matches the default value on every other
    /// thread.
    /// </summary>
    [ThreadStatic]
    public static CASTType m_oIDisposable = null;
    [ThreadStatic]
    public static CASTType m_oIEnumerable = null;
    [ThreadStatic]
    public static CASTType m_oCException = null;
    [ThreadStatic]
    public static CASTType m_oCAttribute = null;
    [ThreadStatic]
    public static CASTType m_oCType = null;
    [ThreadStatic]
    public static CASTType m_oIClaControl = null;
    [ThreadStatic]
    public static CASTType m_oIClaControlContainer = null;
    [ThreadStatic]
    public static System.Collections.Hashtable m_htCachedResolvedTypes = null; // Hashtable of frequently used types

    /// <summary>
    /// In this class only the static constructor fills these maps, and they are shared by all
    /// threads, unlike the cache above.
    /// </summary>
    public static System.Collections.Hashtable m_htSysTypesToETypes;         // .Net -> EClarType
    /// <summary>
    /// Keyed by upper-cased kind names such as CSTRING, plus "?" for QUEST. ResolveNames uses it to
    /// turn a written keyword into a kind, and GetResolvedBasicType to go from a keyword to its
    /// cached class.
    /// </summary>
    static private System.Collections.Hashtable m_htENamesToETypes;            // Clarion -> EClarType
    /// <summary>
    /// Kinds without a fixed runtime class, such as PROCEDURE, CLASS, RECORD and LIKE, are stored
    /// with a null value. A Hashtable read of a missing key also gives null, so every null test on
    /// this map treats both cases alike.
    /// </summary>
    static private System.Collections.Hashtable m_htETypesToSysTypes;        // EClarType -> .Net
    /// <summary>
    /// Used only as a set: ContainsKey is the only query, and the stored empty strings carry
    /// nothing. CanReceiveRef and CanReceiveNonRef use it to tell Clarion value kinds apart from
    /// other value types.
    /// </summary>
    static private System.Collections.Hashtable m_htClaValueTypes;
    /// <summary>
    /// Set of the integer, floating and CHAR kinds answered by IsLegacyInitType; as with
    /// m_htClaValueTypes only key presence matters.
    /// </summary>
    static private System.Collections.Hashtable m_htClaLegacyInitTypes;

    /// <summary>
    /// Drops this thread's cache so the next ResolveNames rebuilds it against the current
    /// declarations. The m_o* well-known types are kept and re-resolved only when they are null or
    /// lost their declaration.
    /// </summary>
    public static void             Initialize()
    {
      if ( m_htCachedResolvedTypes != null ) m_htCachedResolvedTypes.Clear();
      m_htCachedResolvedTypes = null;
    }

    /// <summary>
    /// Fills the shared tables. The reverse map is built by walking m_htETypesToSysTypes, so that
    /// map must be complete before the loop that follows it.
    /// </summary>
    static CASTType()
    {
      m_htENamesToETypes = new System.Collections.Hashtable();
      foreach ( EClarType eType in System.Enum.GetValues( typeof( EClarType ) ) )
      {
        // Keys go through CLexAnalyzer.GetID(...).NameUp, the same normalization used for the
        // queries in ResolveNames, GetResolvedBasicType and GetInternalTypeByName, so keys and
        // queries compare alike.
        m_htENamesToETypes[CLexAnalyzer.GetID( System.Enum.GetName( typeof( EClarType ), eType ) ).NameUp] = eType;
        // QUEST can also be written as the symbol "?", so that kind has two keys.
        if ( eType == EClarType.QUEST ) m_htENamesToETypes["?"] = eType;
      }

      m_htETypesToSysTypes                    = new System.Collections.Hashtable();
      m_htETypesToSysTypes[EClarType.BOOL]    = m_strBoolean;
      m_htETypesToSysTypes[EClarType.SBYTE]   = "System.SByte";
      m_htETypesToSysTypes[EClarType.BYTE]    = "System.Byte";
      m_htETypesToSysTypes[EClarType.SHORT]   = "System.Int16";
      m_htETypesToSysTypes[EClarType.USHORT]  = "System.UInt16";
      m_htETypesToSysTypes[EClarType.SIGNED]  = "System.Int32";
      m_htETypesToSysTypes[EClarType.UNSIGNED]= "System.UInt32";
      m_htETypesToSysTypes[EClarType.LONG]    = "System.Int64";
      m_htETypesToSysTypes[EClarType.ULONG]   = "System.UInt64";
      m_htETypesToSysTypes[EClarType.SREAL]   = "System.Single";
      m_htETypesToSysTypes[EClarType.REAL]    = "System.Double";
      m_htETypesToSysTypes[EClarType.BFLOAT4] = "System.Double";
      m_htETypesToSysTypes[EClarType.BFLOAT8] = "System.Double";
      m_htETypesToSysTypes[EClarType.DECIMAL] = "System.Decimal";
      m_htETypesToSysTypes[EClarType.CLADECIMAL] = m_strTYPE_DECIMAL;
      m_htETypesToSysTypes[EClarType.PDECIMAL]   = m_strTYPE_DECIMAL;
      m_htETypesToSysTypes[EClarType.CHAR]    = "System.Char";
      m_htETypesToSysTypes[EClarType.STRING]  = "System.String";
      m_htETypesToSysTypes[EClarType.CLASTRING]= m_strTYPE_STRING;
      m_htETypesToSysTypes[EClarType.ASTRING]  = m_strTYPE_STRING;
      m_htETypesToSysTypes[EClarType.CSTRING]  = m_strTYPE_STRING;
      m_htETypesToSysTypes[EClarType.PSTRING]  = m_strTYPE_STRING;
      m_htETypesToSysTypes[EClarType.DATE_TIME]=      "System.DateTime";
      m_htETypesToSysTypes[EClarType.DATE]     = m_strTYPE_DATE;
      m_htETypesToSysTypes[EClarType.TIME]     = m_strTYPE_TIME;
      m_htETypesToSysTypes[EClarType.REPORT]   = m_strTYPE_REPORT;
      m_htETypesToSysTypes[EClarType.DETAIL]   = m_strTYPE_DETAIL;
      m_htETypesToSysTypes[EClarType.APPLICATION]= m_strTYPE_APPLICATION;
      m_htETypesToSysTypes[EClarType.WINDOW]   = m_strTYPE_WINDOW;
      m_htETypesToSysTypes[EClarType.MENUBAR]  = m_strTYPE_MENUBAR;
      m_htETypesToSysTypes[EClarType.TOOLBAR]  = m_strTYPE_TOOLBAR;
      m_htETypesToSysTypes[EClarType.PICTURE]  = m_strTYPE_STRING;
      // A null value keeps the kind present as a key while marking it as having no runtime class;
      // DotNetName returns this null for a built-in PROCEDURE, RECORD, LIKE, NA or NULL kind.
      m_htETypesToSysTypes[EClarType.PROCEDURE]= null;
      m_htETypesToSysTypes[EClarType.ARRAY]    = "System.Array";
      m_htETypesToSysTypes[EClarType.ANY]      = m_strTYPE_ANY;
      m_htETypesToSysTypes[EClarType.OBJECT]   = m_strObject;
      m_htETypesToSysTypes[EClarType.QUEST]    = m_strObject;
      m_htETypesToSysTypes[EClarType.GROUP]    = m_strTYPE_GROUP;
      m_htETypesToSysTypes[EClarType.ENUM]     = "System.Enum";
      m_htETypesToSysTypes[EClarType.CLASS]    = null;
      m_htETypesToSysTypes[EClarType.INTERFACE]= null;
      m_htETypesToSysTypes[EClarType.FILE]     = m_strTYPE_FILE;
      m_htETypesToSysTypes[EClarType.KEY]      = m_strTYPE_KEY;
      m_htETypesToSysTypes[EClarType.BLOB]     = m_strTYPE_BLOB;
      m_htETypesToSysTypes[EClarType.MEMO]     = m_strTYPE_MEMO;
      m_htETypesToSysTypes[EClarType.VIEW]     = m_strTYPE_VIEW;
      m_htETypesToSysTypes[EClarType.RECORD]   = null;
      m_htETypesToSysTypes[EClarType.QUEUE]    = m_strTYPE_QUEUE;
      m_htETypesToSysTypes[EClarType.LIKE]     = null;
      m_htETypesToSysTypes[EClarType.VOID]     = "System.Void";
      m_htETypesToSysTypes[EClarType.NA]       = null;
      m_htETypesToSysTypes[EClarType.DELEGATE] = null;
      m_htETypesToSysTypes[EClarType.NULL]     = null;

      // Reverse map keyed by upper-cased runtime names. Several kinds share a runtime class: REAL,
      // BFLOAT4 and BFLOAT8 all map to System.Double, and the Clarion string kinds and PICTURE to
      // Clarion.ClaString. Only one kind survives per name, and which one depends on Hashtable
      // enumeration order. Null entries are skipped, and so is QUEST: System.Object gives OBJECT.
      m_htSysTypesToETypes = new System.Collections.Hashtable();
      foreach ( EClarType eType in m_htETypesToSysTypes.Keys )
      {
        if ( ( string ) m_htETypesToSysTypes[eType] != null && eType != EClarType.QUEST )
          m_htSysTypesToETypes[CLexAnalyzer.GetID( ( string ) m_htETypesToSysTypes[eType] ).NameUp] = eType;
      }

      // Integer, floating and CHAR kinds only; the DECIMAL kinds, strings and date kinds are not
      // in this set.
      m_htClaLegacyInitTypes = new System.Collections.Hashtable();
      m_htClaLegacyInitTypes[EClarType.BOOL]    = string.Empty;
      m_htClaLegacyInitTypes[EClarType.SBYTE]   = string.Empty;
      m_htClaLegacyInitTypes[EClarType.BYTE]    = string.Empty;
      m_htClaLegacyInitTypes[EClarType.SHORT]   = string.Empty;
      m_htClaLegacyInitTypes[EClarType.USHORT]  = string.Empty;
      m_htClaLegacyInitTypes[EClarType.SIGNED]  = string.Empty;
      m_htClaLegacyInitTypes[EClarType.UNSIGNED]= string.Empty;
      m_htClaLegacyInitTypes[EClarType.LONG]    = string.Empty;
      m_htClaLegacyInitTypes[EClarType.ULONG]    = string.Empty;
      m_htClaLegacyInitTypes[EClarType.SREAL]   = string.Empty;
      m_htClaLegacyInitTypes[EClarType.REAL]    = string.Empty;
      m_htClaLegacyInitTypes[EClarType.BFLOAT4] = string.Empty;
      m_htClaLegacyInitTypes[EClarType.BFLOAT8] = string.Empty;
      m_htClaLegacyInitTypes[EClarType.CHAR]    = string.Empty;

      // Scalar, decimal, string, date and time, ANY, OBJECT, QUEST, MEMO, GROUP, QUEUE and NULL
      // kinds. FILE, VIEW, KEY, BLOB, ENUM, CLASS and the window and report kinds are not in it.
      m_htClaValueTypes = new System.Collections.Hashtable();
      m_htClaValueTypes[EClarType.BOOL]    = string.Empty;
      m_htClaValueTypes[EClarType.SBYTE]   = string.Empty;
      m_htClaValueTypes[EClarType.BYTE]    = string.Empty;
      m_htClaValueTypes[EClarType.SHORT]   = string.Empty;
      m_htClaValueTypes[EClarType.USHORT]  = string.Empty;
      m_htClaValueTypes[EClarType.SIGNED]  = string.Empty;
      m_htClaValueTypes[EClarType.UNSIGNED]= string.Empty;
      m_htClaValueTypes[EClarType.LONG]    = string.Empty;
      m_htClaValueTypes[EClarType.ULONG]    = string.Empty;
      m_htClaValueTypes[EClarType.SREAL]   = string.Empty;
      m_htClaValueTypes[EClarType.REAL]    = string.Empty;
      m_htClaValueTypes[EClarType.BFLOAT4] = string.Empty;
      m_htClaValueTypes[EClarType.BFLOAT8] = string.Empty;
      m_htClaValueTypes[EClarType.DECIMAL] = string.Empty;
      m_htClaValueTypes[EClarType.PDECIMAL] = string.Empty;
      m_htClaValueTypes[EClarType.CLADECIMAL] = string.Empty;
      m_htClaValueTypes[EClarType.CHAR]    = string.Empty;
      m_htClaValueTypes[EClarType.STRING]  = string.Empty;
      m_htClaValueTypes[EClarType.CLASTRING]= string.Empty;
      m_htClaValueTypes[EClarType.ASTRING]  = string.Empty;
      m_htClaValueTypes[EClarType.CSTRING]  = string.Empty;
      m_htClaValueTypes[EClarType.PSTRING]  = string.Empty;
      m_htClaValueTypes[EClarType.DATE]    = string.Empty;
      m_htClaValueTypes[EClarType.TIME]    = string.Empty;
      m_htClaValueTypes[EClarType.PICTURE] = string.Empty;
      m_htClaValueTypes[EClarType.ANY]     = string.Empty;
      m_htClaValueTypes[EClarType.OBJECT]  = string.Empty;
      m_htClaValueTypes[EClarType.QUEST]   = string.Empty;
      m_htClaValueTypes[EClarType.MEMO]    = string.Empty;
      m_htClaValueTypes[EClarType.GROUP]   = string.Empty;
      m_htClaValueTypes[EClarType.QUEUE]   = string.Empty;
      m_htClaValueTypes[EClarType.NULL]    = string.Empty;
    }

    /// <summary>
    /// Current name. ResolveNames replaces a Clarion keyword such as STRING with its runtime class
    /// name here, and the Name setter keeps the first replaced name.
    /// </summary>
    private String          m_strName;
    /// <summary>
    /// First name replaced through the Name setter, so OriginalName can report what the source
    /// wrote after resolution renamed the type.
    /// </summary>
    private String          m_strOriginalName;
    /// <summary>
    /// Cached answer of IsConstructed; null until first asked. Clone does not copy it, so a clone
    /// works its answer out again.
    /// </summary>
    private bool? m_oConstructed;

    private String          m_strPicture;

    /// <summary>
    /// Assembly-qualified name taken from a Cecil reference; only the Cecil constructor sets it,
    /// and Clone does not copy it.
    /// </summary>
    private string          m_AssemblyQName;

    /// <summary>
    /// Kind of the type. The constructors and Init start it at NA or at a given kind; ResolveNames,
    /// ResolveInternalType and ResolveDelegate refine it.
    /// </summary>
    private EClarType       m_eInternalType;

    /// <summary>
    /// Builds an unresolved type from a parsed identifier. Array dimensions are not parsed from the
    /// name here, a leading @ sets IsAtAt, and the EQUATE or LIKE keyword sets the matching flag. A
    /// null oID leaves the name unset, which the Name getter reads as an empty string.
    /// </summary>
    public CASTType( CTokenInfo oID, CASTPosition oPos ) :
      base()
    {
      // Marks the type as declared locally by setting the LocalAssembly bit.
      Imported = false;
      if ( oID != null ) 
      {
        // Setting Name while m_strName is still null records no OriginalName.
        IsAtAt = oID.AtAt;
        Name   = oID.ID.Name;
        if ( oID.ID.Keyword == KeywordEnum.EQUATE )
          IsEquate = true;
        else if ( oID.ID.Keyword == KeywordEnum.LIKE )
          IsLike = true;
      }

      Pos              = oPos;
      // Starts writable; the string and imported constructors instead derive access from whether
      // the type is an array.
      m_eInternalType  = EClarType.NA;
      m_eAccess        = ERWAccess.READWRITE;
    }

    /// <summary>
    /// Builds a type from a written name, letting Init drop a trailing &amp; and parse a trailing
    /// [..] suffix into Dimensions and ExtDims.
    /// </summary>
    public CASTType( String strName, CASTPosition oPos ) :
      base()
    {
      Imported = false;
      // bNoDims false lets a name such as "BYTE[,]" set Dimensions 2 and writable access.
      Init( strName, false );
      Pos = oPos;
    }

    /// <summary>
    /// Strips every array layer from a reflection type, storing the outermost rank in m_iDimensions
    /// and the ranks of inner layers, outermost first, in ExtDims. Example: a rank-1 array whose
    /// elements are rank-2 arrays of int gives ranks [1, 2], so Dimensions 1, ExtDims [2], and int
    /// is returned. Arrays become writable and plain types read-only.
    /// </summary>
    private System.Type GetElemAndDims( System.Type tp )
    {
      if( !tp.IsArray )
      {
        m_iDimensions = 0;
        m_eAccess = ERWAccess.READONLY;
        return tp;
      }
      m_eAccess = ERWAccess.READWRITE;
      List<int> ii = new List<int>();
      while ( tp.IsArray ) 
      {
        ii.Add( tp.GetArrayRank() );
        tp = tp.GetElementType();
      }
      // ExtDims is assigned only when there are nested layers; with a single layer it keeps
      // whatever it held before.
      if ( ii.Count > 1 ) 
        ExtDims = new int[ii.Count - 1];
      m_iDimensions = ii[0];
      for( int i = 0; i < ii.Count - 1; i++ ) 
          ExtDims[i] = ii[i + 1];
      return tp;
    }

    /// <summary>
    /// Cecil counterpart of the reflection overload, reading ArrayType.Rank and ElementType layer
    /// by layer with the same results and the same access rule.
    /// </summary>
    private Mono.Cecil.TypeReference GetElemAndDims( Mono.Cecil.TypeReference tp )
    {
      if( !( tp is Mono.Cecil.ArrayType ) )
      {
        m_iDimensions = 0;
        m_eAccess = ERWAccess.READONLY;
        return tp;
      }
      m_eAccess = ERWAccess.READWRITE;
      List<int> ii = new List<int>();
      while ( tp is Mono.Cecil.ArrayType )
      {
        Mono.Cecil.ArrayType aa = ( Mono.Cecil.ArrayType ) tp;
        ii.Add( aa.Rank );
        tp = aa.ElementType;
      }
      if ( ii.Count > 1 )
        ExtDims = new int[ii.Count - 1];
      m_iDimensions = ii[0];
      for ( int i = 0; i < ii.Count - 1; i++ )
        ExtDims[i] = ii[i + 1];
      return tp;
    }

    /// <summary>
    /// Builds an imported type from a reflection type. Generic parameters keep their short name;
    /// other types lose their array layers first and, when generic, are named by their open
    /// definition such as System.Collections.Generic.Dictionary`2, with their arguments added as
    /// child types.
    /// </summary>
    public CASTType( System.Type tp ) :
      base()
    {       
      string name = string.Empty;
      Imported = true;
    //type GenericTypeDefinition
      System.Type tp0 = null;
      // A generic parameter keeps no dimensions and is only made read-only; tp0 stays null for it.
      if ( tp.IsGenericParameter ) 
      {
        name = tp.Name;
        m_eAccess        = ERWAccess.READONLY;
      }
      else
      {
        tp = GetElemAndDims( tp );
        tp0 = tp;
        // A constructed generic is named through its definition, so the name carries the backtick
        // count that StripArgCount reads below.
        if ( tp.IsGenericType ) 
          tp0 = tp.GetGenericTypeDefinition();
        name = tp0.FullName;
      }

      // Type.FullName can be null, for example for a type built over open generic parameters, so
      // the short name is the fallback.
      if ( name == null ) 
        name = tp.Name;

      // bNoDims is true because GetElemAndDims already took the array layers off and set the
      // shape.
      Init( name, true );
      // The count comes from the last backtick of the name, so it is the number of arguments the
      // innermost nested type declares itself.
      int n = StripArgCount( name );

    //generic
      if ( !tp.IsGenericParameter && tp.IsGenericType ) 
      {
        System.Type[] ta = tp.GetGenericArguments();
        // Takes only the last n arguments, since GetGenericArguments on a nested generic lists the
        // enclosing type's arguments first. Example: Outer`1+Inner`2 over A, B, C has n 2, so B
        // and C become GenericArgs and A is left out.
        for ( int i = ta.Length - n; i < ta.Length; i++ ) 
        {
          CASTType gta = new CASTType( ta[i] );
          // Arguments are marked IsRefCompatible, which ResolveNames later uses to turn non-value
          // arguments into references.
          gta.IsRefCompatible = true;
          if ( GenericArgs == null ) 
            GenericArgs = new CASTGenericArgCollection();
          GenericArgs.Add( gta );
        }
      }
    }
    
    /// <summary>
    /// Finds the assembly-qualified name of the type a Cecil reference names, looking through
    /// arrays and generic instances to their element type. Generic parameters give null.
    /// </summary>
    string GetAssemblyQNameCecil( TypeReference tp )
    {
      if ( tp is Mono.Cecil.GenericParameter )
        return null;
      if ( tp is Mono.Cecil.ArrayType )
        return GetAssemblyQNameCecil( tp.GetElementType() );
      if ( tp is Mono.Cecil.GenericInstanceType )
        return GetAssemblyQNameCecil( tp.GetElementType() );
      return GetAQNameRef( tp );
    }

    /// <summary>
    /// Strips the required/optional modifiers (modreq/modopt) Cecil wraps around a type.
    /// </summary>
    static TypeReference UnMod( TypeReference tp )
    {
      // Loops because modifiers can wrap each other, each layer needing one step.
      while ( tp is IModifierType )
        tp = ( ( IModifierType ) tp ).ElementType;
      return tp;
    }

    /// <summary>
    /// Builds "FullName, AssemblyFullName" only when the reference's scope is an assembly
    /// reference, that is, when the type lives in another assembly; any other scope gives null.
    /// </summary>
    string GetAQNameRef( TypeReference tp )
    {
      AssemblyNameReference asr = tp.Scope as AssemblyNameReference;
      if ( asr == null )
        return null;
      string res = tp.FullName + ", " + asr.FullName;
      return res;
    }

    /// <summary>
    /// Cecil counterpart of the reflection constructor, first removing modreq/modopt wrappers. It
    /// also records m_AssemblyQName from the open element type, so a generic parameter, which
    /// leaves tp0 null, gets none.
    /// </summary>
    public CASTType( TypeReference tp ) :
      base()
    {
      string name = string.Empty;
      Imported = true;
      //type GenericTypeDefinition
      TypeReference tp0 = null;

      tp = UnMod( tp );

      // A generic parameter keeps its short name and is only made read-only.
      if ( tp is GenericParameter )
      {
        name = tp.Name;
        m_eAccess = ERWAccess.READONLY;
      }
      else
      {
        tp = GetElemAndDims( tp );
        tp0 = tp;
        // For a generic instance, GetElementType gives the open definition, matching
        // GetGenericTypeDefinition in the reflection path.
        if ( tp is GenericInstanceType )
          tp0 = tp.GetElementType();
        name = tp0.FullName;
      }

      if ( tp0 != null )
      {
        m_AssemblyQName = GetAssemblyQNameCecil( tp0 );
      }

      // Falls back to the short name when Cecil gives no full name.
      if ( name == null )
        name = tp.Name;

      // Init also turns Cecil's '/' nested separator into '+', so names match the reflection form.
      Init( name, true );

      int n = StripArgCount( name );

      //generic
      if ( tp is GenericInstanceType )
      {
        Mono.Collections.Generic.Collection<Mono.Cecil.TypeReference> ta = ( tp as GenericInstanceType ).GenericArguments;
        // As in the reflection constructor, only the last n arguments are taken, because a nested
        // generic instance lists the enclosing type's arguments first.
        for ( int i = ta.Count - n; i < ta.Count; i++ )
        {
          CASTType gta = new CASTType( ta[i] );
          gta.IsRefCompatible = true;
          if ( GenericArgs == null )
            GenericArgs = new CASTGenericArgCollection();
          GenericArgs.Add( gta );
        }
      }
    }

    /// <summary>
    /// Reflection counterpart of GetAssemblyQNameCecil: arrays go to their element type,
    /// constructed generics to their definition, and generic parameters give null.
    /// </summary>
    string GetAssemblyQName( System.Type tp )
    {
      if ( tp.IsGenericParameter )
        return null;
      if ( tp.IsArray )
        return GetAssemblyQName( tp.GetElementType() );
      if ( tp.IsGenericType && !tp.IsGenericTypeDefinition )
        return GetAssemblyQName( tp.GetGenericTypeDefinition() );
      return tp.AssemblyQualifiedName;
    }

    /// <summary>
    /// True when the LocalAssembly flag is clear. Setting false sets that flag; setting true clears
    /// it by masking m_iFlags with the union of every other listed EState flag, so only flags named
    /// in the mask survive.
    /// </summary>
    public bool    Imported
    {
      get
      { 
        if ( ( m_iFlags & EState.LocalAssembly ) == 0 )
          return true;
        return false;
      }
      set
      {
        if ( !value )
          m_iFlags = m_iFlags | EState.LocalAssembly;
        else
          m_iFlags = m_iFlags & (EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsProcClass | EState.IsRefCompatible | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    /// <summary>
    /// Sums the argument counts of all name segments split at '.' and '+'. Example:
    /// "NS.Outer`1+Inner`2" gives 0 + 1 + 2 = 3. FixGenericArgs compares this total with the number
    /// of arguments written.
    /// </summary>
    public static int StripTotalArgCount( string name ) {
      string[] ss = name.Split( new char[] { '.', '+' } );
      int n = 0;
      foreach ( string s in ss ) 
        n += StripArgCount( s );
      return n;
    }

    /// <summary>
    /// Reads the number after the last backtick of a name. Example: "Dictionary`2" gives 2. No
    /// backtick gives 0, and so does a tail that is not a number: "Outer`1+Inner" has the tail
    /// "1+Inner", int.Parse throws and the catch returns 0.
    /// </summary>
    public static int StripArgCount( string name ) 
    {
      int i = name.LastIndexOf( '`' );
      if ( i == -1 ) 
        return 0;
      // Trim lets spaces around the number pass.
      string s1 = name.Substring( i + 1 ).Trim();
      int n;
      try 
      {
        n = int.Parse( s1 );
      }
      catch ( Exception )
      {
        return 0;
      }
      return n;
    }

    /// <summary>
    /// Parses the trailing array suffix of m_strName into Dimensions and ExtDims and cuts the name
    /// at the first '['. The first bracket group's rank is the position of ']' plus one, so "X[,]"
    /// gives 2; each later group adds one ExtDims entry the same way. Example: "X[,][]" gives name
    /// "X", Dimensions 2, ExtDims [1].
    /// </summary>
    private void FixDim()
    {
      string[] ss = m_strName.Split( new char[]{'['});
      m_strName = ss[0];
      int i = ss[1].IndexOf( "]" ) + 1;
      m_iDimensions = i;
      int ll = ss.Length;
      if ( ll > 2 ) 
      {
        ExtDims = new int[ll - 2];
        for ( int j = 2; j < ll; j++ ) 
        {
          int k = ss[j].IndexOf( "]" ) + 1;
          ExtDims[j - 2] = k;
        }
      }
    }

    /// <summary>
    /// Normalizes a name: '/' becomes '+', a trailing '&amp;' is dropped and, unless bNoDims is
    /// set, a trailing array suffix is parsed, which also sets access: arrays writable, plain names
    /// read-only. The kind is reset to NA so ResolveNames works it out afresh.
    /// </summary>
    public void Init( String strName, bool bNoDims)
    {
      m_strName        = strName.Replace( "/", "+" );
      // Only the mark is removed; IsReference is not set by it.
      if ( m_strName.EndsWith( "&" ) ) 
        m_strName = m_strName.Substring( 0, m_strName.Length - 1 );
      if ( !bNoDims ) 
      {
        if ( m_strName.EndsWith( "]" ) ) 
        {
          FixDim();
          m_eAccess = ERWAccess.READWRITE;
        }
        else 
        {
          m_iDimensions = 0;
          m_eAccess     = ERWAccess.READONLY;
        }
      }

      m_eInternalType   = EClarType.NA;

      // LibsiteClasses\Clarion.RefWraps._DATE_-<nullable on>
      if ( m_strName.StartsWith( "Clarion.RefWraps.", StringComparison.CurrentCultureIgnoreCase ) )
      {
        // Names of reference wrapper classes under Clarion.RefWraps are mapped back to the type
        // they wrap and flagged IsReference. Names containing BFLOAT4 or BFLOAT8 become that kind
        // name; other names need an underscore to be treated as wrappers.
        if ( m_strName.IndexOf( '_' ) > 0 || m_strName.IndexOf( "BFLOAT4", StringComparison.CurrentCultureIgnoreCase ) > 0 || m_strName.IndexOf( "BFLOAT8", StringComparison.CurrentCultureIgnoreCase ) > 0 ) 
        {
          IsReference       = true;  
          if      ( m_strName.IndexOf( "BFLOAT4", StringComparison.CurrentCultureIgnoreCase ) > 0 ) 
            m_strName       = "BFLOAT4";
          else if ( m_strName.IndexOf( "BFLOAT8", StringComparison.CurrentCultureIgnoreCase ) > 0 )
            m_strName = "BFLOAT8";
          else
          {
            // Drops the prefix and the last three characters, then turns underscores into dots.
            // Example: "Clarion.RefWraps.Foo_BarRef" becomes "Foo_BarRef", then "Foo_Bar", then
            // "Foo.Bar".
            m_strName         = m_strName.Substring("Clarion.RefWraps.".Length);
            m_strName         = m_strName.Substring( 0, m_strName.Length - 3 );
            m_strName         = m_strName.Replace( '_', '.' );
          }
        }            
      }
    }

    /// <summary>
    /// Builds a type for a kind alone, named by the enum name. When this thread's cache exists it
    /// is resolved at once to the kind's cached runtime class; otherwise ResolvedElement stays
    /// unset until ResolveNames.
    /// </summary>
    public CASTType( EClarType eType ) :
      base()
    {
      Imported         = false;
      m_eInternalType  = eType;
      m_strName        = System.Enum.GetName( typeof( EClarType ), eType );
      m_eAccess        = ERWAccess.READONLY;

      if ( m_htCachedResolvedTypes != null ) ResolvedElement = GetResolvedCachedType( m_eInternalType );
      IsBuiltIn        = false;
      // IsBuiltIn is set only when the cached declaration's exact runtime type is CASTClassDecl or
      // CASTStructDecl; declarations of derived classes do not count, because GetType() is
      // compared rather than tested with is.
      if ( eType != 0 &&  ResolvedElement != null && ( ResolvedElement.GetType() == typeof( CASTClassDecl ) || ResolvedElement.GetType() == typeof( CASTStructDecl ) ) ) IsBuiltIn = true;

      // VAR is marked resolved at once, so ResolveNames returns it unchanged.
      if ( eType == EClarType.VAR ) Resolved = true;
    }

    /// <summary>
    /// Builds a type for a known declaration with the given access, reference mark and rank. The
    /// name comes from oDecl when given, else from the kind; a zero kind is derived from the
    /// declaration's full name through the reverse runtime-name map, and ResolveInternalType then
    /// refines kind and IsBuiltIn from the declaration's class.
    /// </summary>
    public CASTType( EClarType eType, CASTDeclaration oDecl, ERWAccess eAccess, bool bReference, int iDimensions ) :
      base()
    {
      Imported = false;
      // Name is set while m_strName is still null, so no OriginalName is recorded.
      if ( oDecl != null ) Name = oDecl.Name;
      if ( m_strName == null ) m_strName = System.Enum.GetName( typeof( EClarType ), eType );
      m_eInternalType  = eType;
      // Without oDecl the kind's cached class is used, which is null while this thread has no
      // cache.
      ResolvedElement  = ( oDecl != null ) ? oDecl : GetResolvedCachedType( eType ); 
      if ( m_eInternalType == 0 && oDecl != null ) m_eInternalType = GetInternalTypeByName( ( ( CASTDeclaration ) ResolvedElement ).FullName );
      m_eAccess        = eAccess;
      IsReference        = bReference;
      m_iDimensions    = iDimensions;

      ResolveInternalType();
    }

    public override bool IsTypeDecl
    {
      get { return true; }
    }

    /// <summary>
    /// Type arguments in declaration order, those of enclosing types first for nested generics;
    /// null means none, which GenericArgsExists tests.
    /// </summary>
    private CASTGenericArgCollection m_GenericArgs;
    public  CASTGenericArgCollection GenericArgs
    {
      get {
        return m_GenericArgs;
      }
      set { m_GenericArgs = value; }
    }

    public bool                     GenericArgsExists
    {
      get { return m_GenericArgs!=null; }
    }

    /// <summary>
    /// Only a non-array type whose class is System.Nullable`1 counts; the name is compared ignoring
    /// case.
    /// </summary>
    public bool                     IsNullable()
    {
      if ( Dimensions != 0 ) return false;
      if ( ClassDecl != null && "System.Nullable`1".Equals( ClassDecl.FullName, StringComparison.InvariantCultureIgnoreCase ) )
        return true;
      return false;
    }

    /// <summary>
    /// Returns the wrapped argument object itself, not a copy, after ForceResolve; a non-nullable
    /// type returns this.
    /// </summary>
    public CASTType                 StripNullable()
    {
      if ( IsNullable() )
      {
        CASTType ct = ( CASTType ) GenericArgs[0];
        ct.ForceResolve();
        return ct;
      }
      return this;
    }

    /// <summary>
    /// Wraps a value type in System.Nullable`1 with this type object as its single argument,
    /// keeping position and access, and resolves the wrapper. Other types are returned unchanged.
    /// </summary>
    public CASTType                 MakeNullable()
    {
      if ( IsValueType() )
      {
        CASTType ct = new CASTType( "SYSTEM.NULLABLE`1", Pos );
        ct.InitParent = this;
        ct.GenericArgs = new CASTGenericArgCollection();
        ct.GenericArgs.Add( this );
        ct.Pos = Pos;
        ct.ForceResolve();
        ct.Access = Access;
        return ct;
      }
      return this;
    }

    /// <summary>
    /// Checks generic constraints only for local types, through the class or procedure declaration
    /// with the context built from this type's arguments; imported types are skipped.
    /// </summary>
    public void                     CheckConstraints()
    {
      if ( Imported ) return;
      if ( ClassDecl != null )
        ClassDecl.CheckConstraints( MakeGenericContext() );
      else if ( ResolvedDecl is CASTProcedureDecl )
        ( ( CASTProcedureDecl ) ResolvedDecl ).CheckConstraints( MakeGenericContext() );
    }

    /// <summary>
    /// Returns the single base of this type that is built over cls, or null when no candidate or
    /// more than one is found, so an ambiguous base gives no inference.
    /// </summary>
    public CASTType                 GetBaseForInfer( CASTClassDecl cls )
    {
      System.Collections.ArrayList ar = new System.Collections.ArrayList();
      GetBaseForInfer( cls, ar );
      if ( ar.Count == 0 || ar.Count > 1 ) return null;
      return ( CASTType ) ar[0];
    }

    /// <summary>
    /// Gathers candidates into res; generic parameters and types without a class declaration add
    /// none.
    /// </summary>
    public void                     GetBaseForInfer( CASTClassDecl cls, System.Collections.ArrayList res )
    {
      if ( InternalType == EClarType.GENERIC_PARAM ) return;
      if ( ClassDecl == null ) return;
      ClassDecl.GetBaseForInfer( cls, MakeGenericContext(), res );
    }

    /// <summary>
    /// Strips one array level. A non-array returns this; otherwise a clone takes the first ExtDims
    /// entry as its rank. Example: Dimensions 1 with ExtDims [2, 1] gives Dimensions 2, ExtDims
    /// [1]; ExtDims [2] gives Dimensions 2 and null ExtDims. The clone gets a new ExtDims array, so
    /// this type's array is not changed.
    /// </summary>
    public CASTType                 GetElemType()
    {
      if ( Dimensions == 0 ) return this;
      CASTType res = ( CASTType ) this.Clone();
      if ( ExtDims == null )
      {
        res.Dimensions = 0;
        return res;
      }
      res.Dimensions = ExtDims[0];
      int l = ExtDims.Length;
      if ( l <= 1 ) res.ExtDims = null; else
      {
        res.ExtDims = new int[l - 1];
        Array.Copy( ExtDims, 1, res.ExtDims, 0, l - 1 );
      }
      return res;
    }

    /// <summary>
    /// Infers the open parts of this generic-dependent type from the actual type tp, returning
    /// false on a clash. Arrays are matched element to element, a generic IEnumerable, ICollection
    /// or IList takes tp's element type, and when kinds match but declarations differ the inference
    /// is retried on the one base of tp built over this class.
    /// </summary>
    public bool                     InferFrom( CASTType tp )
    {
      if ( tp.Dimensions > 0 )
      {
        CASTType stp = tp.GetElemType();
        // Example: target IList`1 over T and source an array of int: stp is int, so T is inferred
        // from int.
        if ( ClassDecl != null && ( ClassDecl.FullNameUp == "SYSTEM.COLLECTIONS.GENERIC.IENUMERABLE`1" 
          || ClassDecl.FullNameUp == "SYSTEM.COLLECTIONS.GENERIC.ICOLLECTION`1"
          || ClassDecl.FullNameUp == "SYSTEM.COLLECTIONS.GENERIC.ILIST`1" ) 
          )
        {
          return ( ( CASTType ) GenericArgs[0] ).InferFrom( stp );
        }
        // Only equal ranks are stripped; a rank mismatch falls through and the array tp is
        // compared as a whole by SetInferFrom.
        if ( Dimensions == tp.Dimensions )
        {
          CASTType ttp = GetElemType();
          return ttp.InferFrom( stp );
        }
      }

      bool btb;
      bool bres = SetInferFrom( tp, out btb );

      // bTryBase means tp may still reach this class through inheritance, for example a class that
      // implements IEnumerable`1 given to a parameter of that interface.
      if ( btb )
      {
        if ( ClassDecl == null ) return false;
        // A null result, from no base or several matching bases, leaves bres false.
        CASTType atp = tp.GetBaseForInfer( ClassDecl );
        if ( atp != null )
          bres = SetInferFrom( atp );
      }

      return bres;
    }

    public bool                     SetInferFrom( CASTType tp )
    {
      bool btb   = false;
      return     SetInferFrom( tp, out btb );
    }

    /// <summary>
    /// Core inference step. bTryBase is set only when kinds are compatible but the resolved
    /// declarations differ; InferFrom then tries the base types.
    /// </summary>
    public bool                     SetInferFrom( CASTType tp, out bool bTryBase )
    {
      bTryBase = false;

      // A VOID source can never bind an inference variable.
      if ( tp.InternalType == EClarType.VOID ) return false;

      if ( InternalType == EClarType.INFER_TYPE ) // see TypeOf, Type.IsGenericType
      {
        // The first binding wins. A later source only fills in what the bound type still leaves
        // open, and once that type is fully inferred further sources are accepted without
        // comparison.
        if ( ( ( CASTInferType ) ResolvedElement ).Type == null )
          ( ( CASTInferType ) ResolvedElement ).Type = tp;
        else
        {
          CASTType tt = ( ( CASTInferType ) ResolvedElement ).Type;
          if ( !tt.IsInferred )
          {
            bool ok = tt.InferFrom( tp );
            return ok;
          }
        }
        return true;
      }

      if ( InternalType == EClarType.DELEGATE )
      {
        // For the same delegate declaration, arguments not yet inferred are inferred pairwise. A
        // source with exactly one candidate procedure infers from that procedure's parameters and
        // return type (a lambda's type is such a candidate).
        if ( tp.InternalType == EClarType.DELEGATE && tp.DelegateCandidates == null )
        {
          // Compared by full name, so two uses of the same delegate declaration match even when
          // the declaration objects differ.
          if ( ( ( CASTDeclaration ) ResolvedElement ).FullName == ( ( CASTDeclaration ) tp.ResolvedElement ).FullName )
          {
            if ( GenericArgsExists )
            {
              int i = 0;
              foreach ( CASTType gtp in GenericArgs )
              {
                if ( !gtp.IsInferred )
                {
                  // Arguments are paired by position, index i of this with index i of tp, and only
                  // still-open arguments are inferred.
                  bool bb = gtp.SetInferFrom( ( CASTType ) tp.GenericArgs[i] );
                  if ( !bb )
                  {
                    return false;
                  }
                }
                i++;
              }
            }
            return true;
          }
          return false;
        }
        else if ( tp.DelegateCandidates != null && tp.DelegateCandidates.Count == 1 )
        {
          // The single candidate's parameters and return type are handed to SetInfer on this
          // delegate's declaration.
          CASTProcedureDecl tpd = ( CASTProcedureDecl ) tp.DelegateCandidates[0];
          CASTProcedureDecl tppd = ( CASTProcedureDecl ) ResolvedElement;
          bool btpd = tppd.SetInfer( tpd.Parameters, tpd.ReturnType );
          return btpd;
        }
        return false;
      }

      // An Expression`1 target infers from a lambda through its delegate argument, the same way
      // the delegate type alone would.
      if ( ClassDecl != null && ClassDecl.FullNameUp == "SYSTEM.LINQ.EXPRESSIONS.EXPRESSION`1" && tp.InternalType == EClarType.LAMBDAEXP )
      {
        return ( ( CASTType ) GenericArgs[0] ).SetInferFrom( tp );
      }

      // Kinds must match, except that a CLASS target also accepts STRING, QUEUE and FILE sources.
      if ( InternalType != tp.InternalType && ( InternalType != EClarType.CLASS || ( tp.InternalType != EClarType.STRING && tp.InternalType != EClarType.QUEUE && tp.InternalType != EClarType.FILE ) ) ) return false;

      // Same declaration: infer argument by argument into arguments not yet inferred; different
      // declarations return false with bTryBase set.
      if ( ResolvedElement == tp.ResolvedElement )
      {
        if ( GenericArgsExists )
        {
          int i = 0;
          foreach ( CASTType gtp in GenericArgs )
          {
            if ( !gtp.IsInferred )
            {
              bool bb = gtp.SetInferFrom( ( CASTType ) tp.GenericArgs[i] );
              if ( !bb )
              {
                return false;
              }
            }
            i++;
          }
        }
      }
      else
      {
        bTryBase = true;
        return false;
      }

      return true;
    }

    /// <summary>
    /// True when no inference variable remains open: an INFER_TYPE needs a bound type that is
    /// itself inferred, and every generic argument must be inferred. Any other type without
    /// arguments counts as inferred.
    /// </summary>
    public bool                     IsInferred
    {
      get
      {
        if ( InternalType == EClarType.INFER_TYPE )
        {
          CASTInferType itp = ( CASTInferType ) ResolvedElement;
          return itp.Type != null && itp.Type.IsInferred;
        }
        if ( GenericArgsExists )
        {
          foreach ( CASTType gtp in GenericArgs ) if ( !gtp.IsInferred ) return false;
        }
        return true;
      }
    }

    /// <summary>
    /// A type is constructed when it resolves, is not itself a generic parameter, and every
    /// argument is constructed. The first answer is cached in m_oConstructed for the life of the
    /// object, even if arguments are changed later.
    /// </summary>
    public bool                     IsConstructed
    {
      get
      {
        if ( m_oConstructed.HasValue ) return m_oConstructed.Value;
        ForceResolve();
        if ( ResolvedElement == null || ( ResolvedElement is CASTGenericParam && InternalType == EClarType.GENERIC_PARAM ) )
        {
          m_oConstructed = false;
          return false;
        }
        if ( GenericArgsExists )
        {
          foreach ( CASTType gtp in GenericArgs ) if ( !gtp.IsConstructed )
            {
              m_oConstructed = false;
              return false;
            }
        }
        m_oConstructed = true;

        return true;
      }
    }

    /// <summary>
    /// Appends the shape dim/extdims inside this type's current shape. Example: Dimensions 1,
    /// ExtDims [3], then AddDims(2, [1]) gives Dimensions 1, ExtDims [3, 2, 1]; with ExtDims null
    /// and AddDims(2, null) the result is ExtDims [2]. On a non-array the given shape is taken
    /// over, sharing the extdims array, and dim 0 does nothing.
    /// </summary>
    public void                     AddDims( int dim, int[] extdims )
    {
      if ( dim == 0 ) return;
      if ( Dimensions == 0 )
      {
        Dimensions = dim;
        ExtDims    = extdims;
      }
      else
      {
        int[] edims = ExtDims;
        if ( edims == null ) 
        {
          if ( extdims == null )
          {
            ExtDims = new int[1] { dim };
          }
          else
          {
            ExtDims = new int[extdims.Length + 1];
            ExtDims[0] = dim;
            Array.Copy( extdims, 0, ExtDims, 1, extdims.Length );
          }
        }
        else
        {
          if ( extdims == null )
          {
            ExtDims = new int[edims.Length + 1];
            Array.Copy( edims, ExtDims, edims.Length );
            ExtDims[edims.Length] = dim;
            return;
          }
          ExtDims = new int[extdims.Length + edims.Length + 1];
          Array.Copy( edims, ExtDims, edims.Length );
          ExtDims[edims.Length] = dim;
          Array.Copy( extdims, 0, ExtDims, edims.Length + 1, extdims.Length );
        }
      }
    }

    /// <summary>
    /// Returns this type with generic parameters replaced from context. A parameter is swapped for
    /// its mapped type, re-wrapped in this use's array shape and access; other types are cloned
    /// with each argument constructed in turn and a procedure declaration constructed too.
    /// Constructed types, unresolved types and a null context return this.
    /// </summary>
    public CASTType                 GetConstructed( CASTGenericContext context )
    {
      ForceResolve();
      if ( IsConstructed ) return this;
      if ( ResolvedElement == null || context == null ) return this;
      if ( ResolvedElement is CASTGenericParam )
      {
        // The context maps parameter declarations to types; an unmapped parameter is returned
        // unchanged.
        CASTType tr = ( CASTType ) context[ResolvedElement];
        if ( tr == null ) return this;
        // Keeps both shapes: this use's dims stay outermost and the argument's are appended
        // inside. Example: T[] with T mapped to a rank-2 array gives Dimensions 1, ExtDims [2],
        // marked IsArrayReference.
        if ( tr.Dimensions != 0 || Dimensions != 0 )
        {
          CASTType r = ( CASTType ) tr.Clone();
          r.Dimensions = Dimensions;
          r.ExtDims = ExtDims;
          r.Access = Access;
          r.AddDims( tr.Dimensions, tr.ExtDims );
          r.IsArrayReference = IsArrayReference || tr.Dimensions != 0;
          return r;
        }
        // The access of the use wins over the argument's, so a read-only parameter use stays
        // read-only after substitution.
        if ( tr.Access != Access )
        {
          CASTType r = ( CASTType ) tr.Clone();
          r.Access = Access;
          return r;
        }
        return tr;
      }

      CASTType res = ( CASTType ) Clone();

      // Arguments are rebuilt into a new collection instead of being edited in the cloned one.
      res.GenericArgs = null;

      if ( GenericArgsExists )
      {
        foreach ( CASTType gtp in GenericArgs )
        {
          if ( !res.GenericArgsExists ) res.GenericArgs = new CASTGenericArgCollection();
          res.GenericArgs.Add( gtp.GetConstructed( context ) );
        }
      }

      // A delegate type's procedure declaration is replaced by its instance over the same context.
      if ( res.ResolvedElement is CASTProcedureDecl )
        res.ResolvedElement = ( ( CASTProcedureDecl ) res.ResolvedElement ).GetConstructed( context, null );
      return res;
    }

    /// <summary>
    /// Maps the generic parameters of the resolved declaration and its enclosing declarations to
    /// this type's arguments, consuming arguments from the last backward: first the innermost
    /// declaration's parameters, then each parent's until all are used. Example:
    /// Outer&lt;A&gt;.Inner&lt;B&gt; with arguments [X, Y] maps B to Y, then A to X. Returns null
    /// without arguments or without a declaration that has generic parameters.
    /// </summary>
    public CASTGenericContext       MakeGenericContext()
    {
      if ( !GenericArgsExists ) return null;
      ForceResolve();
      if ( ResolvedElement == null ) return null;
      if ( !( ResolvedDecl is IASTWithGenericParams ) ) return null;
      int ii = GenericArgs.Count - 1;
      IASTWithGenericParams parms = ( IASTWithGenericParams ) ResolvedDecl;
      CASTGenericContext res = new CASTGenericContext();
      while ( ii >= 0 ) 
      {
        ii = UpdateContext( res, ii, parms.GenericParams );
        // Moves outward only while arguments remain.
        if ( ii >= 0 )
          parms = ( IASTWithGenericParams ) parms.ParentObject;
      }
      return res;
    }

    /// <summary>
    /// Assigns the declaration's parameters, last first, to the arguments ending at lastcou and
    /// returns the next unused index, -1 when all are used. A declaration with no parameters leaves
    /// the index unchanged so the walk goes on to its parent.
    /// </summary>
    int UpdateContext( CASTGenericContext context, int lastcou, CASTGenericParamCollection parms )
    {
      if ( parms == null || parms.Items.Count == 0 ) return lastcou;
      int cou = parms.Items.Count;
      for ( int i = cou - 1; i >= 0; i-- ) 
      {
        context[parms.Items[i]] = GenericArgs[lastcou];
        lastcou--;
      }
      return lastcou;
    }

    /// <summary>
    /// Builds a comparison key: the full declared name followed by argument signatures in brackets,
    /// such as "System.Collections.Generic.List`1[System.Int32]". A generic parameter is written as
    /// "Owner : T", so same-named parameters of different owners differ. CanReceive compares these
    /// strings ignoring case.
    /// </summary>
    public string                 GetSignature()
    {
      string res = ResolvedDecl != null ? ResolvedDecl.FullName : Name;
      if ( ResolvedDecl != null && ResolvedDecl is CASTGenericParam )
      {
        CASTGenericParam gp = ( ( CASTGenericParam ) ResolvedDecl );
        CASTDeclaration parent = gp.ParentObject as CASTDeclaration;
        res = parent.FullName + " : " + gp.Name;
      }

      if ( !GenericArgsExists ) return res;
      res += "[";

      bool firstformat = true;

      foreach ( CASTType ct in GenericArgs ) 
      {
        if ( firstformat ) firstformat = false;
        else res += ",";
        res += ct.GetSignature();
      }
      res += "]";

      return res;
    }

    /// <summary>
    /// Renders one name segment "Name`n" as the stripped name followed by n argument report names
    /// in angle brackets. argcou enters as the index of the last argument and leaves moved back to
    /// the first argument used here. Example: segment "List`1" with argcou 0 uses argument 0 alone.
    /// </summary>
    public string GetSig1( string name, ref int argcou )
    {
      string res = CASTElement.GetStripName( name );
      int n = StripArgCount( name );
      if ( n == 0 ) return res;
      res += "<";
      argcou = argcou - n + 1;
      for ( int i = 0; i < n; i++ )
      {
        if ( i != 0 ) res += ",";
        CASTType gta = ( CASTType ) GenericArgs[argcou + i];
        res += gta.GetReportName();
      }
      res += ">";
      return res;
    }

    /// <summary>
    /// Form for an unbound name: only commas mark the arguments. Example: "Dictionary`2" gives the
    /// stripped name plus "&lt;,&gt;", and a name without a backtick gives the stripped name alone.
    /// </summary>
    public static string GetReportName( string name ) 
    {
      string res = CASTElement.GetStripName( name );
      int n = StripArgCount( name );
      if ( n == 0 ) return res;
      res += "<";
      if ( n > 1 ) 
      {
        for ( int i = 0; i < n - 1; i++ )
        {
          res += ",";
        }
      }
      res += ">";
      return res;
    }

    /// <summary>
    /// Name used in error messages. Clarion kinds that share runtime classes, such as CSTRING or
    /// PDECIMAL, are shown by kind name, and generic parameters by short name. Generic names are
    /// rebuilt segment by segment from right to left with their arguments in angle brackets, and
    /// every '+' or '.' separator comes out as '.'.
    /// </summary>
    public string GetReportName()
    {
      string res = ResolvedDecl != null ? ResolvedDecl is CASTGenericParam ? ResolvedDecl.Name : ResolvedDecl.FullName : Name;
      if ( InternalType == EClarType.CLASTRING || InternalType == EClarType.PSTRING
        || InternalType == EClarType.ASTRING || InternalType == EClarType.CSTRING
        || InternalType == EClarType.CLADECIMAL || InternalType == EClarType.PDECIMAL
        || InternalType == EClarType.BFLOAT4 || InternalType == EClarType.BFLOAT8
        || InternalType == EClarType.DATE || InternalType == EClarType.TIME
        || InternalType == EClarType.BLOB || InternalType == EClarType.MEMO
        ) res = InternalType.ToString();
      if ( !GenericArgsExists || GenericArgs.Count == 0 ) return res;
      string[] ss = res.Split( new char[] { '+', '.' } );
      int cou = GenericArgs.Count - 1;
      string out1 = "";
      for ( int i = ss.Length - 1; i >= 0; i-- ) 
      {
        // cou starts at the last argument index, and GetSig1 moves it back for each generic
        // segment met.
        string cur = GetSig1( ss[i], ref cou );
        out1 = cur + out1;
        if ( i != 0 ) out1 = "." + out1;
      }
      return out1;
    }

    /// <summary>
    /// Maps integer runtime type codes to the matching integer kind; every other code gives null.
    /// </summary>
    public static CASTType GenType( Clarion.EClaType eParam )
    {
      if ( eParam == Clarion.EClaType.Byte )
        return new CASTType( EClarType.BYTE );
      if ( eParam == Clarion.EClaType.SByte )
        return new CASTType( EClarType.SBYTE );
      if ( eParam == Clarion.EClaType.Int16 )
        return new CASTType( EClarType.SHORT );
      if ( eParam == Clarion.EClaType.UInt16 )
        return new CASTType( EClarType.USHORT );
      if ( eParam == Clarion.EClaType.Int32 )
        return new CASTType( EClarType.SIGNED );
      if ( eParam == Clarion.EClaType.UInt32 )
        return new CASTType( EClarType.UNSIGNED );
      if ( eParam == Clarion.EClaType.Int64 )
        return new CASTType( EClarType.LONG );
      if ( eParam == Clarion.EClaType.UInt64 )
        return new CASTType( EClarType.ULONG );
      return null;
    }

    /// <summary>
    /// Copies through the name constructor, so the copy starts local (LocalAssembly set) whatever
    /// this one's Imported was, and Init runs again on the current name. Only the fields set below
    /// carry over; IsLike, IsEquate, IsAtAt, IsRefCompatible, AsDelegate, m_AssemblyQName and the
    /// cached m_oConstructed are not copied.
    /// </summary>
    public virtual Object Clone()
    {
      CASTType oObj = new CASTType( m_strName, m_oPos );

      oObj.Cloned             = true;
      oObj.m_strOriginalName  = m_strOriginalName;
      oObj.InitParent         = this.ParentObject;
      oObj.m_oResolvedName    = m_oResolvedName;
      oObj.Resolved           = this.Resolved;
      oObj.m_eInternalType    = m_eInternalType;
      oObj.IsGeneric          = this.IsGeneric;

      oObj.IsReference        = this.IsReference;
      oObj.IsGenericArg       = this.IsGenericArg;
      oObj.IsArrayReference   = this.IsArrayReference;

      oObj.m_iDimensions      = m_iDimensions;
      oObj.m_eAccess          = m_eAccess;
      oObj.m_strPicture       = this.m_strPicture;
      oObj.IsBuiltIn          = this.IsBuiltIn;

      oObj.DelegateCandidates = this.DelegateCandidates;

      // The argument collection is cloned, while ExtDims below and DelegateCandidates are shared
      // by reference: assigning a new ExtDims array to one side leaves the other intact, but
      // writing entries of the shared array affects both.
      if ( m_GenericArgs != null ) oObj.m_GenericArgs = ( CASTGenericArgCollection ) m_GenericArgs.Clone();

      if ( m_collDimensionsValues != null ) oObj.m_collDimensionsValues = ( CASTExpressionCollection ) m_collDimensionsValues.Clone();

      oObj.ExtDims = ExtDims;
      return oObj;
    }

    /// If inferred type used as return then 
    /// Replace it with infer result, if inferred 
    /// successfully.
    public CASTType FixInfer()
    {
      // Example: an INFER_TYPE used as T[] bound to int gives an int type with Dimensions 1; bound
      // to a rank-2 array of int it gives Dimensions 1, ExtDims [2]. Arguments are then replaced
      // recursively in the clone's own collection.
      CASTType ttp = ( CASTType ) Clone();
      if ( ttp.InternalType == EClarType.INFER_TYPE && ttp.ResolvedDecl != null && ( ( CASTInferType ) ttp.ResolvedDecl ).Type != null )
      {
        CASTType tp    = ( ( CASTInferType ) ttp.ResolvedDecl ).Type;
        CASTType ddtp  = ( CASTType ) tp.Clone();
        ddtp.Dimensions = Dimensions;
        ddtp.ExtDims = ExtDims;
        ddtp.Access = Access;
        if ( tp.Dimensions != 0 ) 
        { 
          ddtp.AddDims( tp.Dimensions, tp.ExtDims );
        }
        ddtp.IsArrayReference = IsArrayReference || tp.Dimensions != 0;
        ttp           = ddtp;
      }

      if ( ttp.GenericArgsExists )
      {
        for ( int i = 0; i < ttp.GenericArgs.Count; i++ )
        {
          CASTType ct = ( CASTType ) ttp.GenericArgs[i];
          ttp.GenericArgs[i] = ct.FixInfer();
        }
      }

      return ttp;
    }

    /// <summary>
    /// Getter gives the first name replaced through Name, or the current name when none was
    /// recorded. The setter renames without recording and forgets any recorded name.
    /// </summary>
    public string OriginalName
    {
      get
      {
        if ( m_strOriginalName == null ) return Name;
        return m_strOriginalName;
      }
      set 
      { 
        m_strName         = value;
        m_strOriginalName = null;
      }
    }

    /// <summary>
    /// The setter records the old name only the first time, so later renames keep the source name.
    /// Example: STRING renamed to System.String by ResolveNames leaves OriginalName STRING. The
    /// getter never returns null.
    /// </summary>
    public String Name
    {
      get 
      { 
        return ( m_strName != null ) ? m_strName : string.Empty;
      }
      set 
      {
        if ( m_strName != null && m_strOriginalName == null ) m_strOriginalName = m_strName;
        m_strName = value;
      }
    }

    /// <summary>
    /// Upper-cased through CLexAnalyzer, the same normalization as the keys of the kind tables.
    /// </summary>
    public String         NameUp
    {
      get
      {
        if ( m_strName != null )
          return CLexAnalyzer.GetID( m_strName ).NameUp;
        return string.Empty;
      }
    }

    /// <summary>
    /// Runtime name for code output. Built-in kinds other than QUEST, DELEGATE, ENUM and CLASS use
    /// the fixed kind map, so CSTRING gives Clarion.ClaString; otherwise the resolved declaration's
    /// full name, or the written name when unresolved.
    /// </summary>
    public string DotNetName()
    {
      if ( IsBuiltIn && m_eInternalType != EClarType.QUEST && m_eInternalType != EClarType.DELEGATE && m_eInternalType != EClarType.ENUM && m_eInternalType != EClarType.CLASS )
      {
        return ( string ) m_htETypesToSysTypes[m_eInternalType];
      }
      if ( m_oResolvedName != null && m_oResolvedName is CASTDeclaration ) 
        return ResolvedDecl.FullName;
      return Name;
    }

    /// <summary>
    /// Like DotNetName, but a built-in with a class declaration uses the declaration's full name,
    /// and ':' in full names is written as __CLN__.
    /// </summary>
    public string DotNetNameGen()
    {
      if ( IsBuiltIn && 
        m_eInternalType != EClarType.QUEST && 
        m_eInternalType != EClarType.DELEGATE && 
        m_eInternalType != EClarType.ENUM && 
        ClassDecl == null) 
      {
        return ( string ) m_htETypesToSysTypes[m_eInternalType];
      }
      if ( m_oResolvedName != null && m_oResolvedName is CASTDeclaration ) 
        return ResolvedDecl.FullName.Replace( ":", "__CLN__" );
      return Name;
    }

    /// <summary>
    /// Enums count as value types; delegates, NULL and types without a class declaration do not;
    /// otherwise the class declaration decides.
    /// </summary>
    public bool IsValueType()
    {
      if ( InternalType == EClarType.ENUM ) return true;
      if ( InternalType == EClarType.DELEGATE || ClassDecl == null || InternalType == EClarType.NULL ) return false;
      return ClassDecl.IsValueType;
    }

    /// <summary>
    /// True for NULL, for delegates, and for non-value CLASS, OBJECT or STRING types marked
    /// IsReference.
    /// </summary>
    public bool IsDotNetRef()
    {
      if ( InternalType == EClarType.NULL ) return true;
      if ( IsValueType() ) return false;
      if ( ( InternalType == EClarType.CLASS 
        || InternalType == EClarType.OBJECT 
        || InternalType == EClarType.STRING ) && IsReference ) return true;
      if ( InternalType == EClarType.DELEGATE ) return true;
      return false;
    }

    /// <summary>
    /// Both sides are resolved first and an unresolved side gives false. A generic parameter only
    /// inherits from a parameter it depends on; two classes compare through their generic contexts;
    /// a parameter against a class succeeds when any of its constraints inherits from that class.
    /// </summary>
    public bool IsInheritedFrom( CASTType tp ) 
    {
      ForceResolve();
      tp.ForceResolve();
      if ( ResolvedDecl == null || tp.ResolvedDecl == null ) return false;
      if ( tp.InternalType == EClarType.GENERIC_PARAM )
      {
        if ( InternalType != EClarType.GENERIC_PARAM )
          return false;
        return ( ( CASTGenericParam ) ResolvedElement ).DependOn( ( CASTGenericParam ) tp.ResolvedElement );
      }
 
      if ( ClassDecl != null && tp.ClassDecl != null ) 
        return ClassDecl.IsInheritedFrom( MakeGenericContext(), tp.ClassDecl, tp.MakeGenericContext() );
      if ( InternalType == EClarType.GENERIC_PARAM && tp.ClassDecl != null )
      {
        CASTGenericParam gp = ( CASTGenericParam ) ResolvedDecl;
        if ( gp.ConstraintsExists ) 
        {
          foreach ( CASTType type in gp.Constraints ) 
          {
            type.ForceResolve();
            if ( type.IsInheritedFrom( tp ) ) return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Decides whether a value converts by a plain cast: never for PICTURE or arrays; yes for equal
    /// types after stripping Nullable, for user conversion operators, between numeric or CHAR
    /// kinds, between interfaces, from an interface to a CLASS kind, and from an unsealed class to
    /// an interface.
    /// </summary>
    public bool HasDirectCast( CASTType to )
    {
      if ( InternalType == EClarType.PICTURE ) return false;
      if ( Dimensions > 0 || to.Dimensions > 0 ) return false;
      CASTType tto       = to.StripNullable();
      CASTType tfrom     = StripNullable();
      if ( tfrom.IsEqualTo( tto, true ) ) return true;
      if ( HasOperator( tfrom, tto ) ) return true;
      if ( tfrom.HoldsDecimal( false ) || tfrom.InternalType == EClarType.CHAR )
      {
        if ( tto.HoldsDecimal( false ) || tto.InternalType == EClarType.CHAR )
        {
          // BOOL passes HoldsDecimal, since the Holds chain includes it, so it is ruled out on
          // either side here.
          if ( !tfrom.HoldsBool( false ) && !tto.HoldsBool( false ) ) return true;
        }
      }
      if ( to.ResolvedElement != null && to.ResolvedElement.IsClassDecl && ( ( CASTClassDecl ) to.ResolvedElement ).IsInterface )
      {
        if ( ResolvedElement != null && ResolvedElement.IsClassDecl && ( ( CASTClassDecl ) ResolvedElement ).IsInterface ) return true;
      }
      if ( ResolvedElement != null && ResolvedElement.IsClassDecl && ( ( CASTClassDecl ) ResolvedElement ).IsInterface && to.InternalType == EClarType.CLASS )
        return true;
      if ( ResolvedElement != null && ResolvedElement.IsClassDecl && !( ( CASTClassDecl ) ResolvedElement ).IsSealed )
      {
        if ( to.ResolvedElement != null && to.ResolvedElement.IsClassDecl && ( ( CASTClassDecl ) to.ResolvedElement ).IsInterface )
            return true;
      }
      return false;
    }

    /// <summary>
    /// As IsValueType, but MEMO and classes that count as Clarion strings also pass.
    /// </summary>
    public bool IsValueTypeOrClastring()
    {
      if ( InternalType == EClarType.ENUM ) return true;
      if ( InternalType == EClarType.DELEGATE || ClassDecl == null || InternalType == EClarType.NULL ) return false;
      if ( InternalType == EClarType.MEMO ) return true;
      return ClassDecl.IsValueTypeOrClaString(); 
    }

    /// <summary>
    /// Kinds for which IsEqualTo requires matching IsReference marks: value types, the Clarion
    /// strings, MEMO, QUEST, ANY and NULL.
    /// </summary>
    public bool IsIntegralType()
    {
      return IsValueType() || InternalType == EClarType.MEMO || InternalType == EClarType.CLASTRING || InternalType == EClarType.ASTRING || InternalType == EClarType.PSTRING || InternalType == EClarType.CSTRING || InternalType == EClarType.QUEST || InternalType == EClarType.ANY || InternalType == EClarType.NULL;
    }

    /// <summary>
    /// Stored in the DllImportModule bit of m_iFlags; clearing masks with every other listed flag,
    /// as the Imported setter does.
    /// </summary>
    public bool IsReference
    {
      get
      { 
        if ( ( m_iFlags & EState.DllImportModule ) != 0 ) 
          return true;
        return false;
      }
      set
      {
        if ( value )
          m_iFlags = m_iFlags | EState.DllImportModule;
        else
          m_iFlags = m_iFlags & (EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    /// <summary>
    /// Resolved, or the NULL kind, with every generic argument fully resolved in turn.
    /// </summary>
    public bool IsResolvedFull
    {
      get
      {
        if ( !ResolvedOrNull() ) return false;
        if ( GenericArgsExists )
        {
          foreach ( CASTType gtp in GenericArgs ) if ( !gtp.IsResolvedFull ) return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Stored in the BuiltIn bit of m_iFlags.
    /// </summary>
    public bool IsBuiltIn
    {
      get
      { 
        if ( ( m_iFlags & EState.BuiltIn ) != 0 ) 
          return true;
        return false;
      }
      set
      {
        if ( value )
          m_iFlags = m_iFlags | EState.BuiltIn;
        else
          m_iFlags = m_iFlags & (EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    /// <summary>
    /// Stored in the BuiltInDecl bit of m_iFlags; set by the token constructor for the EQUATE
    /// keyword.
    /// </summary>
    public bool IsEquate
    {
      get
      { 
        if ( ( m_iFlags & EState.BuiltInDecl ) != 0 ) 
          return true;
        return false;
      }
      set
      {
        if ( value )
          m_iFlags = m_iFlags | EState.BuiltInDecl;
        else
          m_iFlags = m_iFlags & (EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltIn | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    /// <summary>
    /// Stored in the ApplyToInst bit of m_iFlags; ResolveNames keeps it in step with the LIKE kind.
    /// </summary>
    public bool IsLike
    {
      get
      { 
        if ( ( m_iFlags & EState.ApplyToInst ) != 0 ) 
          return true;
        return false;
      }
      set
      {
        if ( value )
          m_iFlags = m_iFlags | EState.ApplyToInst;
        else
          m_iFlags = m_iFlags & (EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    /// <summary>
    /// Stored in the IsRefCompatible bit; ResolveNames turns such non-value types into references.
    /// </summary>
    public bool IsRefCompatible
    {
      get
      { 
        if ( ( m_iFlags & EState.IsRefCompatible ) != 0 ) 
          return true;
        return false;
      }
      set
      {
        if ( value )
          m_iFlags = m_iFlags | EState.IsRefCompatible;
        else
          m_iFlags = m_iFlags & (EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsProcClass | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    /// <summary>
    /// Stored in the AutoDispose bit of m_iFlags; CanReceive lets such a type receive only sources
    /// that carry delegate candidates.
    /// </summary>
    public bool AsDelegate
    {
      get
      { 
        if ( ( m_iFlags & EState.AutoDispose ) != 0 ) 
          return true;
        return false;
      }
      set
      {
        if ( value )
          m_iFlags = m_iFlags | EState.AutoDispose;
        else
          m_iFlags = m_iFlags & (EState.AtAt | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    /// <summary>
    /// Stored in the GlobalPrivate bit of m_iFlags; IsRefAssignable reads it instead of IsReference
    /// for arrays.
    /// </summary>
    public bool IsArrayReference
    {
      get
      { 
        if ( ( m_iFlags & EState.GlobalPrivate ) != 0 ) 
          return true;
        return false;
      }
      set
      {
        if ( value )
          m_iFlags = m_iFlags | EState.GlobalPrivate;
        else
          m_iFlags = m_iFlags & (EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    /// <summary>
    /// Stored in the IsGeneric bit of m_iFlags.
    /// </summary>
    public bool IsGeneric
    {
      get
      { 
        if ( ( m_iFlags & EState.IsGeneric ) != 0 ) 
          return true;
        return false;
      }
      set
      {
        if ( value )
          m_iFlags = m_iFlags | EState.IsGeneric;
        else
          m_iFlags = m_iFlags & (EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsOem | EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    /// <summary>
    /// Stored in the IsConstructor bit of m_iFlags; it changes how CanReceive and ResolveNames
    /// treat Clarion strings.
    /// </summary>
    public bool IsGenericArg
    {
      get
      { 
        if ( ( m_iFlags & EState.IsConstructor ) != 0 ) 
          return true;
        return false;
      }
      set
      {
        if ( value )
          m_iFlags = m_iFlags | EState.IsConstructor;
        else
          m_iFlags = m_iFlags & (EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    /// <summary>
    /// Stored in the IsProcClass bit; ResolveNames skips resolving generic arguments for such
    /// types.
    /// </summary>
    public bool IsProcClass
    {
      get
      { 
        if ( ( m_iFlags & EState.IsProcClass ) != 0 ) 
          return true;
        return false;
      }
      set
      {
        if ( value )
          m_iFlags = m_iFlags | EState.IsProcClass;
        else
          m_iFlags = m_iFlags & (EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    public bool IsNonStringReference()
    {
      // References other than to the STRING kind.
      return IsReference && !( InternalType == EClarType.STRING );
    }

    /// <summary>
    /// Arrays use IsArrayReference, non-arrays IsReference; ANY and delegates can always be
    /// assigned by reference.
    /// </summary>
    public bool IsRefAssignable
    {
      get { return ( Dimensions > 0 ? IsArrayReference : IsReference ) || InternalType == EClarType.ANY || InternalType == EClarType.DELEGATE; }
    }

    // If set, type reference is prefixed with @ character
    // and new CType should not be created when resolving name.
    public bool IsAtAt
    {
      get
      { 
        if ( ( m_iFlags & EState.AtAt ) != 0 ) 
          return true;
        return false;
      }
      set
      {
        // Stored in the AtAt bit of m_iFlags; ResolveNames skips the keyword table for such names.
        if ( value )
          m_iFlags = m_iFlags | EState.AtAt;
        else
          m_iFlags = m_iFlags & (EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator | EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred | EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly | EState.Setter );
      }
    }

    public EClarType InternalType
    {
      get
      { 
        return m_eInternalType;
      }
      set
      {
        m_eInternalType = value;
      }
    }

    private int   m_iDimensions;
    public  int Dimensions 
    {
      get { return m_iDimensions; }
      set { m_iDimensions = value; }
    }

    /// <summary>
    /// Size expressions of the array, when written. GetTypeName prints the constant ones and
    /// CanReceiveNonRef needs them equal.
    /// </summary>
    private CASTExpressionCollection m_collDimensionsValues;
    public  CASTExpressionCollection DimensionsValues
    {
      get { return m_collDimensionsValues; }
      set { m_collDimensionsValues = value; }
    }

    /// <summary>
    /// For multidimensional array fields the dims array
    /// represents the extra declaracion level.
    /// </summary>
    private int[] m_arrExtDims = null;
    public int[] ExtDims
    {
      get { return m_arrExtDims; }
      set { m_arrExtDims = value; }
    }

    private ERWAccess m_eAccess;
    public  ERWAccess       Access
    {
      get { return m_eAccess; }
      set { m_eAccess = value; }
    }

    public string Picture
    {
      get { return m_strPicture; }
      set { m_strPicture = value; }
    }

    /// <summary>
    /// Procedures a procedure name could stand for while it is not yet bound to a delegate type;
    /// ResolveDelegate clears it once it binds.
    /// </summary>
    private CASTProcedureList   m_collDelegateCandidates;
    public  CASTProcedureList   DelegateCandidates
    {
      get { return m_collDelegateCandidates; }
      set { m_collDelegateCandidates = value; }
    }

    public override void Cleanup()
    {
    }

    /// <summary>
    /// Writes a backticked name as the text before the backtick with the arguments' own ToString
    /// text in angle brackets, e.g. "List`1" over an argument named Int32 gives
    /// "List&lt;Int32&gt;". A name with a backtick needs GenericArgs to be set.
    /// </summary>
    public override string ToString() 
    {
      if ( !Name.Contains( "`" ) ) return Name;
      string nm = Name.Substring( 0, Name.IndexOf( '`' ) ) + "<";
      for ( int i = 0, n = GenericArgs.Count; i < n; i++ ) {
        if ( i != 0 ) nm += ", ";
        nm += ( ( CASTType ) GenericArgs[i] ).ToString();
      }
      nm += ">";
      return nm;
    }

    public CASTClassDecl  ClassDecl
    {
      get
      {
        return ResolvedElement as CASTClassDecl;
      }
    }

    public CASTDeclaration ResolvedDecl
    {
      get
      {
        if ( ResolvedElement is CASTDeclaration ) return ( CASTDeclaration ) ResolvedElement;
        return null;
      }
    }

    /// <summary>
    /// The NULL kind counts as resolved even without a declaration.
    /// </summary>
    public bool                     ResolvedOrNull()
    {
      return ResolvedElement != null || InternalType == EClarType.NULL;
    }

    // Is used man time in clabuild, memeers protection test.
    public bool TestLessAccessibleThan( CASTDeclaration decl, CASTPosition Ps, bool bOverwrite ) 
    {
      // Reports error 120 at the given position, else this type's, else the declaration's, and
      // stops; generic arguments are checked only when the type itself passes, and the first
      // failing argument ends the walk.
      if ( ResolvedElement != null && ResolvedElement is CASTDeclaration && ( ( CASTDeclaration ) ResolvedElement ).IsLessAccessibleThan( decl ) ) 
      {
        CASTPosition pos = Ps;
        if ( pos == null ) pos = this.Pos;
        if ( pos == null ) pos = decl.Pos;
        CError.Report( ( ErrorCode ) 120, pos, false, bOverwrite, this.GetReportName(), GetReportName( decl.FullName ) );
        return true;
      }
      if ( GenericArgsExists )
      {
        foreach ( CASTType tp in GenericArgs ) 
          if ( tp.TestLessAccessibleThan( decl, Ps, bOverwrite ) ) 
            return true;
      }
      return false;
    }

    /// <summary>
    /// Builds this thread's cache once, resolving from this type's scope: the well-known m_o*
    /// types, every kind's runtime class except PICTURE, and the control interfaces. The table is
    /// created before any resolving, so the ResolveNames calls made here find it non-null and do
    /// not come back into this method.
    /// </summary>
    public void ResolveCachedTypes()
    {
      if ( m_htCachedResolvedTypes == null ) 
      {
        m_htCachedResolvedTypes = new System.Collections.Hashtable();

        if ( m_oIDisposable == null || m_oIDisposable.ResolvedDecl == null )
        {
          m_oIDisposable = new CASTType( m_strIDisposable, null );
          m_oIDisposable.ResolveNames( this, OwnerClass, null );
        }

        if ( m_oIEnumerable == null || m_oIEnumerable.ResolvedDecl == null )
        {
          m_oIEnumerable = new CASTType( m_strIEnumerable, null );
          m_oIEnumerable.ResolveNames( this, OwnerClass, null );
        }

        if ( m_oCException == null || m_oCException.ResolvedDecl == null )
        {
          m_oCException = new CASTType( m_strCException, null );
          m_oCException.ResolveNames( this, OwnerClass, null );
        }

        if ( m_oCAttribute == null || m_oCAttribute.ResolvedDecl == null )
        {
          m_oCAttribute = new CASTType( m_strCAttribute, null );
          m_oCAttribute.ResolveNames( this, OwnerClass, null );
        }

        if ( m_oCType == null || m_oCType.ResolvedDecl == null )
        {
          m_oCType = new CASTType( m_strCType, null );
          m_oCType.ResolveNames( this, OwnerClass, null );
        }

        if ( m_htETypesToSysTypes.Count != m_htCachedResolvedTypes.Count )
        {
          foreach ( EClarType eType in m_htETypesToSysTypes.Keys )
          {
            // PICTURE shares Clarion.ClaString with the string kinds and is skipped; kinds sharing
            // any other runtime name resolve to the same key and write the same entry.
            if ( m_htETypesToSysTypes[eType] != null && eType != EClarType.PICTURE )
            {
              // Each runtime name is resolved as if written at this type's position and in this
              // type's scope.
              CASTType oCT = new CASTType( ( string ) m_htETypesToSysTypes[eType], Pos );
              oCT.ResolveNames( this, OwnerClass, null );
              // Keyed by the resolved class's upper-cased full name, the form
              // GetResolvedCachedType looks up.
              if ( oCT.m_oResolvedName != null ) m_htCachedResolvedTypes[( ( CASTClassDecl ) oCT.m_oResolvedName ).FullNameUp] = oCT.m_oResolvedName; 
            }
          }
        }

        if ( m_oIClaControl == null || m_oIClaControl.ResolvedDecl == null )
        {
          m_oIClaControl = new CASTType( m_strIClaControl, null );
          m_oIClaControl.ResolveNames( this, OwnerClass, null );
        }

        if ( m_oIClaControlContainer == null || m_oIClaControlContainer.ResolvedDecl == null )
        {
          m_oIClaControlContainer = new CASTType( m_strIClaControlContainer, null );
          m_oIClaControlContainer.ResolveNames( this, OwnerClass, null );
        }
      }
    }

    /// <summary>
    /// Resolved types return at once; otherwise the full overload runs without an error position.
    /// </summary>
    public override CASTElement ResolveNames( CASTElement oParent, CASTClassDecl oOwnerClass, Object oParams )
    {
      if ( Resolved ) return this;
      return ResolveNames( oParent, oOwnerClass, oParams, null );
    }

    /// <summary>
    /// Walks up parents until a class: true when a procedure declaration or definition comes first,
    /// that is when the type is written inside a procedure.
    /// </summary>
    private bool IsParentProc()
    {
      for ( CASTElement p = ParentObject; p != null; p = p.ParentObject)
      {
        if ( p is CASTClassDecl ) break;
        if ( p is CASTProcedureDecl || p is CASTProcedureDefinition ) return true;
      }
      return false;
    }

    /// <summary>
    /// Resolves the written name to a declaration and fills in the kind. First come kinds already
    /// set and cached dotted names, then Clarion keywords, the owner's generic parameters and
    /// ordinary lookup, with LIKE copying the type of its one argument. Then the kind is refined
    /// from the declaration, the result cached, reference and generic arguments adjusted and
    /// constraints checked. Errors are reported and the type is still returned.
    /// </summary>
    public CASTElement ResolveNames( CASTElement oParent, CASTClassDecl oOwnerClass, Object oParams, CASTPosition oPos )
    {
      if ( Resolved ) return this;
      base.ResolveNames( oParent, oOwnerClass, oParams );

      // Building the cache here gives every later GetResolvedCachedType call on this thread a
      // table.
      if ( m_htCachedResolvedTypes == null ) 
        ResolveCachedTypes();

      // A type written as LIKE takes the LIKE branch below; IsLike mirrors the kind from here on.
      if ( Name.Equals( "LIKE", StringComparison.CurrentCultureIgnoreCase ) ) m_eInternalType = EClarType.LIKE;
      IsLike = m_eInternalType == EClarType.LIKE;

      // A kind already set, for example by the EClarType constructors, is renamed to its runtime
      // class and taken from the cache.
      if ( m_htETypesToSysTypes[m_eInternalType] != null )
      {
        Name           = ( string ) m_htETypesToSysTypes[m_eInternalType];
        m_oResolvedName = GetResolvedCachedType( m_eInternalType );
      }

      // Dotted names such as System.String may already be in this thread's cache.
      if ( m_oResolvedName == null && Name.IndexOf( "." ) > 0 )
      {
        m_oResolvedName = GetResolvedCachedType( Name );
      }

      // Inside a class with a dotted name, .Construct resolves to that owner class when the owner
      // is cached.
      if ( m_oResolvedName == null && OwnerClass != null && OwnerClass.FullName.IndexOf( "." ) > 0 && Name.Equals( ".Construct", StringComparison.CurrentCultureIgnoreCase ) )
      {
        if ( m_htCachedResolvedTypes.ContainsKey( OwnerClass.FullNameUp ) )
        {
          m_oResolvedName = GetResolvedCachedType( OwnerClass.FullName );
        }
      }

      if ( m_oResolvedName == null )
      {
        {
          // The kind is reset before the name is matched against the Clarion keywords.
          m_eInternalType = EClarType.NA;
          if ( !IsLike )
          {
            if ( m_oResolvedName == null || !( ( CASTDeclaration ) m_oResolvedName ).CanBeUsedAsType() )
            {
              // An @-prefixed name skips the keyword table and is looked up as written.
              if ( !IsAtAt )
              {
                // Example: "cstring" upper-cases to CSTRING, maps to the CSTRING kind, and the
                // type is renamed Clarion.ClaString and taken from the cache.
                m_eInternalType = ( m_htENamesToETypes.Contains( NameUp ) ) ? ( EClarType ) m_htENamesToETypes[NameUp] : EClarType.NA;
                if ( m_htETypesToSysTypes[m_eInternalType] != null )
                {
                  Name = ( string ) m_htETypesToSysTypes[m_eInternalType];// Replacement of intrenal defenitions with fixed Platform classes
                  m_oResolvedName = GetResolvedCachedType( m_eInternalType );
                }
              }
            }
            //HACK some types of prgram types have parent ProcedureDecl with OwnerClass, 
            //  this types must be replaced on target platform when building
            if ( m_oResolvedName == null || !( ( CASTDeclaration ) m_oResolvedName ).CanBeUsedAsType() )
            {
              // A name matching a generic parameter of the owner class binds to it, except when
              // written inside a procedure, which leaves it to the ordinary lookup below.
              if ( OwnerClass != null && OwnerClass.GenericParamsExists )
              {
                if ( !IsParentProc() )
                {
                  m_oResolvedName = ( CASTElement ) OwnerClass.GenericParams[NameUp];
                }
              }
              if ( m_oResolvedName == null )
                m_oResolvedName = ParentObject.Lookup( Name, NameUp, this, EASTElementKind.TYPE, oParams , null, null);
              // A member reference stands for the member it reaches.
              if ( m_oResolvedName is CASTMemberReferenceExpr ) m_oResolvedName = m_oResolvedName.ResolvedElement;
              if ( m_htENamesToETypes.Contains( NameUp ) && m_oResolvedName != null &&  m_oResolvedName.Pos == null && NameUp != "DELEGATE" && !IsAtAt ) m_oResolvedName = null; //can't "redeclare" builtin types like string, blob, etc.
            }

            // Failure: error 32 when this type and its parent have positions, followed by a second
            // lookup whose result the type keeps; otherwise error 385 at the given or own position
            // when either exists.
            if ( m_oResolvedName == null || !( m_oResolvedName is CASTDeclaration ) || !( ( CASTDeclaration ) m_oResolvedName ).CanBeUsedAsType() )
            {
              if ( m_oPos != null && ParentObject.Pos != null )
              {
                CError.Report( ( ErrorCode ) 32, m_oPos, GetReportName() );
                m_oResolvedName = ParentObject.Lookup( Name, NameUp, this, EASTElementKind.TYPE, oParams , null, null);
              }
              else if ( oPos != null || m_oPos != null )
                CError.Report( ( ErrorCode ) 385, oPos != null ? oPos : m_oPos, false, true, GetReportName() );

            }
            else
            {

              //if declared but not defined
              if ( Pos != null && m_oResolvedName.IsClassDecl && ClassDecl.Pos == null && ClassDecl.Parent != null && ClassDecl.Parent.ResolvedElement == null )
                CError.Report( ( ErrorCode ) 33, Pos, GetReportName(), ClassDecl.Parent.GetReportName() );

              // A BLOB declaration used as a type is replaced by the cached CLASTRING runtime
              // class.
              if ( m_oResolvedName is CASTBlobDecl ) //Blob
              {
                m_oResolvedName = GetResolvedCachedType( EClarType.CLASTRING );
              }

              // A reference type may not take constructor arguments, reported as error 34.
              if ( IsReference && oParams is CASTExpressionCollection && ( ( CASTExpressionCollection ) oParams ).Count > 0 )
                CError.Report( ( ErrorCode ) 34, Pos );
            }
          }
          else //Like
          {
            // LIKE needs an argument list with exactly one expression: error 35 without a list,
            // which also clears the LIKE state and the name, and error 36 for any other count.
            if ( !( oParams is CASTExpressionCollection ) )
            {
              CError.Report( ( ErrorCode ) 35, Pos );
              m_eInternalType = EClarType.NA;
              IsLike = false;
              Name = string.Empty;
            }
            else if ( ( ( CASTExpressionCollection ) oParams ).Count != 1 )
            {
              CError.Report( ( ErrorCode ) 36, Pos );
            }
            else
            {
              CASTExpressionCollection oArgs = ( CASTExpressionCollection ) oParams;
              CASTExpression oArg = ( CASTExpression ) oArgs[0];
              // The argument is taken out of the list before it is resolved, so the list can be
              // refilled with the template variable's own arguments below.
              oArgs.Clear();
              // Resolved with this type as both the parent and the substitution context.
              oArg = oArg.ResolveNamesAndSubst( this, OwnerClass, this ) as CASTExpression;
              if ( oArg != null )
              {
                m_oResolvedName = oArg.ResolvedElement;
                if ( m_oResolvedName is CASTMemberReferenceExpr ) m_oResolvedName = m_oResolvedName.ResolvedElement;
                string strErrLogName = oArg.GetErrorLogName();
                if ( strErrLogName != null ) strErrLogName = "'" + strErrLogName + "'";
                if ( m_oResolvedName == null )
                {
                  CError.Report( ( ErrorCode ) 37, oArg.Pos, strErrLogName );
                }
                else if ( ( !( m_oResolvedName is CASTVariableDecl ) && !m_oResolvedName.IsClassDecl ) || m_oResolvedName is CASTFileDecl || m_oResolvedName is CASTControlContainerDecl )
                {
                  CError.Report( ( ErrorCode ) 37, oArg.Pos, strErrLogName );
                }
                else if ( m_oResolvedName is CASTBlobDecl )
                {
                  CError.Report( ( ErrorCode ) 463, oArg.Pos ); // MEMOs can't be LIKE; they are changed to 'CSTRING'
                  CASTBlobDecl oRes = ( CASTBlobDecl ) m_oResolvedName;
                  m_eInternalType = EClarType.CLASTRING;
                  IsReference     = false;
                  m_oResolvedName    = GetResolvedCachedType( EClarType.CLASTRING );
                  Name            = ( ( CASTClassDecl ) m_oResolvedName ).Name;
                  m_iDimensions      = 0;
                  m_collDimensionsValues = null;
                }
                else if ( m_oResolvedName.GetType().Equals( typeof( CASTVariableDecl ) ) )
                {
                  // The variable's declaration arguments, such as a string size, are copied into
                  // the argument list, so the new declaration receives the same ones.
                  oArgs.Clear();
                  for ( int i = 0; i < ( ( CASTVariableDecl ) m_oResolvedName ).Arguments.Count; i++ ) oArgs.Insert( i, ( ( CASTVariableDecl ) m_oResolvedName ).Arguments[i] );
                  CASTVariableDecl oRes    = ( CASTVariableDecl ) m_oResolvedName;

                  // The declaring variable also takes over whether the template variable had
                  // parameters.
                  if ( ParentObject != null && ParentObject is CASTVariableDecl )
                  {
                    ( ( CASTVariableDecl ) ParentObject ).HasParams = oRes.HasParams;
                  }

                  // Copies kind, reference mark, declaration, name, built-in flag, arguments and
                  // array shape from the template variable's type.
                  m_eInternalType = oRes.Type.m_eInternalType;
                  if ( m_eInternalType == EClarType.VAR )
                    CError.Report( ( ErrorCode ) 484, Pos, "" ); //lambda var declaration can't be "like"
                  IsReference     = IsReference || oRes.Type.IsReference;
                  m_oResolvedName    = oRes.Type.m_oResolvedName;
                  Name            = oRes.Type.Name;
                  IsBuiltIn       = oRes.Type.IsBuiltIn;
                  GenericArgs     = oRes.Type.GenericArgs;
                  m_iDimensions      = oRes.Dimensions;
                  m_collDimensionsValues = oRes.DimensionsValues;
                  // Error 38 when the template variable's type is an array reference.
                  if ( oRes.Type.IsArrayReference ) CError.Report( ( ErrorCode ) 38, Pos );
                }
                else if ( m_oResolvedName is CASTQueueDecl )// Queues must be converted to GROUPS
                {
                  // A QUEUE target becomes its inner group type and loses any dimensions.
                  m_oResolvedName = ( ( CASTQueueDecl ) m_oResolvedName ).GetInnerGroup();
                  Name            = ClassDecl.FullName;
                  m_eInternalType = EClarType.NA;
                  m_iDimensions      = 0;
                  m_collDimensionsValues = null;
                }
                else if ( m_oResolvedName.IsClassDecl && !( m_oResolvedName is CASTControlContainerDecl ) )      //Class
                {
                  Name            = ClassDecl.FullName;
                  // A class target is named by its full name, and the keyword table is tried on
                  // that name; an unknown name leaves NA. Its dimensions, size expressions and the
                  // argument's generic arguments are taken over.
                  m_eInternalType = ( m_htENamesToETypes.Contains( NameUp ) ) ? ( EClarType ) m_htENamesToETypes[NameUp] : EClarType.NA;
                  if ( m_htETypesToSysTypes[m_eInternalType] != null )
                  {
                    Name = ( string ) m_htETypesToSysTypes[m_eInternalType];
                  }
                  m_iDimensions      = ClassDecl.Dimensions;
                  GenericArgs     = oArg.GenericArgs;
                  m_collDimensionsValues = ClassDecl.DimensionsValues;
                }
                else
                {
                  CError.Report( ( ErrorCode ) 37, oArg.Pos, strErrLogName );
                  // Any other target is reported and left unresolved.
                  ResolvedElement = null;
                }
              }

            }
          }
        }
      }
      //If this is a Proc def, need to this as a member of DelegateDecl (Target Platform Resolve for LIKE)
      if ( ResolvedElement is CASTProcedureDecl ) m_eInternalType = EClarType.DELEGATE;
      // Enums and generic parameters get their kinds from the declaration class, overriding
      // earlier choices.
      if ( ResolvedElement is CASTEnumDecl ) m_eInternalType = EClarType.ENUM;
      if ( ResolvedElement is CASTGenericParam ) m_eInternalType = EClarType.GENERIC_PARAM;
      // A class still without a kind gets one from its runtime name, e.g. System.Int16 maps back
      // to SHORT.
      if ( m_eInternalType == 0 && ResolvedDecl != null && ResolvedDecl.IsClassDecl ) m_eInternalType = GetInternalTypeByName( ClassDecl.FullName );

      //cache the type to avoid needing to resolve it the next time we encounter it
      if ( m_oResolvedName != null && Name.IndexOf( "." ) > 0 )
      {
        // The first resolution wins; later types with the same name reuse the entry.
        if ( !m_htCachedResolvedTypes.ContainsKey( NameUp ) )
        {
          m_htCachedResolvedTypes[NameUp] = ResolvedElement;
        }
      }
      else if ( m_oResolvedName != null && m_oResolvedName.IsClassDecl )
      {
        CASTClassDecl oCachedClass = ( CASTClassDecl ) ResolvedElement;
        // Undotted names are cached only for type-only classes, keyed by the upper-cased written
        // name while the presence test uses the class's full name.
        if ( oCachedClass.TypeOnly && !m_htCachedResolvedTypes.ContainsKey( oCachedClass.FullNameUp ) )
        {
          m_htCachedResolvedTypes[NameUp] = ResolvedElement;
        }
      }

      if ( ResolvedDecl != null )
      {
        // ResolveInternalType may change IsBuiltIn; for LIKE the value copied from the template is
        // put back.
        bool bb = IsBuiltIn;
        ResolveInternalType();
        if ( IsLike ) IsBuiltIn = bb;
      }
      else if ( IsLike )
        Resolved = false;

      // Besides the kinds listed, Clarion strings become references here only when they are
      // generic arguments.
      if ( IsRefCompatible && !IsValueType() ) //Target Platform can deal only with REFERENCE Reference and CLASS & STRING types (no byte)
      {
        if ( ( !IsClaString() || IsGenericArg ) && InternalType != EClarType.ANY && InternalType != EClarType.QUEST && InternalType != EClarType.GROUP
          && InternalType != EClarType.QUEUE && InternalType != EClarType.FILE && InternalType != EClarType.VIEW ) IsReference = true;
      }

      // A type whose declaration is nested in a class gets the enclosing class's arguments put
      // first when too few were written.
      if ( ResolvedElement != null && ResolvedElement.ParentObject is CASTClassDecl ) FixGenericArgs();

      // Types marked IsProcClass skip resolving and constraint checking of their arguments here.
      if ( GenericArgsExists && !IsProcClass )
      {
        GenericArgs.ResolveNames( oParent, oOwnerClass, oParams );
        CheckConstraints();
      }

      // A procedure declaration is replaced by its instance over this type's arguments.
      if ( m_oResolvedName != null && m_oResolvedName is CASTProcedureDecl ) m_oResolvedName = ( ( CASTProcedureDecl ) m_oResolvedName ).GetConstructed( MakeGenericContext(), null );

      return this;
    }

    /// <summary>
    /// Full name and assembly name of a Cecil type definition in "Name, Assembly" form.
    /// </summary>
    string GetAQName( TypeDefinition tp )
    {
      string res = tp.FullName + ", " + tp.Module.Assembly.Name.FullName;
      return res;
    }

    /// <summary>
    /// Fills in missing enclosing-type arguments for a nested generic. Example: Outer`1+Inner`1
    /// needs 2 arguments; with only [X] written, one is missing, so the first argument of the
    /// enclosing class's own virtual type is put first, giving that argument then X. Generic
    /// parameters and types with enough arguments are left alone.
    /// </summary>
    void FixGenericArgs()
    {
      if ( InternalType == EClarType.GENERIC_PARAM ) return;
      int ldecl = StripTotalArgCount( ResolvedDecl.FullName );
      CASTClassDecl cls = ( CASTClassDecl ) ResolvedElement.ParentObject;
      CASTType extype = cls.MakeType( cls.MakeVirtualContext() );
      CASTGenericArgCollection args2 = GenericArgs;
      int j = 0;
      if ( GenericArgs != null ) j = GenericArgs.Count;
      int l = ldecl - j;
      if ( l <= 0 ) return;
      if ( !extype.GenericArgsExists || extype.GenericArgs.Count == 0 ) return;
      GenericArgs = new CASTGenericArgCollection();
      for ( int i = 0; i < l; i++ ) 
        GenericArgs.Add( extype.GenericArgs[i] );
      if ( args2 == null ) return;
      foreach ( CASTType gtp in args2 ) 
        GenericArgs.Add( gtp );
    }

    /// <summary>
    /// Store Type internal sBit
    /// </summary>
    public void ResolveInternalType()
    {
      // Exact CASTClassDecl or CASTStructDecl declarations mark the type built-in, but a kind
      // still unset becomes CLASS and not built-in, so only kinds already known stay built-in.
      if ( m_oResolvedName != null )
      {
        if ( m_oResolvedName.GetType().Equals( typeof( CASTClassDecl ) ) || m_oResolvedName.GetType().Equals( typeof( CASTStructDecl ) ) )
        {
          IsBuiltIn    = true;
        }
      }

      if ( m_eInternalType == 0 )
      {
        if ( Name != null ) m_eInternalType = EClarType.CLASS;
        IsBuiltIn    = false;
      }
      // The declaration's class then decides the kind; the checks run in a fixed order, so a
      // declaration matching an earlier test never reaches GROUP or the later tests.
      if ( ResolvedElement is CASTViewDecl ) m_eInternalType  = EClarType.VIEW; else
      if ( ResolvedElement is CASTQueueDecl )    m_eInternalType  = EClarType.QUEUE; else
      if ( ResolvedElement is CASTFileDecl )  m_eInternalType  = EClarType.FILE; else
      if ( ResolvedElement is CASTReportContainerDecl ) //hack for REPORT and DETAIL
     {
       CASTReportContainerDecl decl = ( CASTReportContainerDecl ) ResolvedElement;
       if ( decl.Parent != null && decl.Parent.ResolvedElement is CASTClassDecl )
       {
         if ( decl.Parent.ClassDecl.Name.Equals( "REPORT", StringComparison.CurrentCultureIgnoreCase ) ) 
           m_eInternalType  = EClarType.REPORT;
         if ( decl.Parent.ClassDecl.Name.Equals( "DETAIL", StringComparison.CurrentCultureIgnoreCase ) ) 
           m_eInternalType  = EClarType.DETAIL;
       }
      } else if ( ResolvedElement is CASTWindowContainerDecl ) //hack for APPLICATION, WINDOW, MENUBAR and TOOLBAR
     {
       // Same scheme for window containers, choosing among APPLICATION, WINDOW, MENUBAR and
       // TOOLBAR by the declaring class's name.
       CASTWindowContainerDecl decl = ( CASTWindowContainerDecl ) ResolvedElement;
       if ( decl.Parent != null && decl.Parent.ResolvedElement is CASTClassDecl ) 
       {
         if ( decl.Parent.ClassDecl.Name.Equals( "APPLICATION", StringComparison.CurrentCultureIgnoreCase ) ) 
           m_eInternalType  = EClarType.APPLICATION;
         if ( decl.Parent.ClassDecl.Name.Equals( "WINDOW", StringComparison.CurrentCultureIgnoreCase ) ) 
           m_eInternalType  = EClarType.WINDOW;
         if ( decl.Parent.ClassDecl.Name.Equals( "MENUBAR", StringComparison.CurrentCultureIgnoreCase ) ) 
           m_eInternalType  = EClarType.MENUBAR;
         if ( decl.Parent.ClassDecl.Name.Equals( "TOOLBAR", StringComparison.CurrentCultureIgnoreCase ) ) 
           m_eInternalType  = EClarType.TOOLBAR;
       }
      } else if ( ResolvedElement is CASTGroupDecl )    m_eInternalType  = EClarType.GROUP; else
      if ( ResolvedElement is CASTKeyDecl )    m_eInternalType  = EClarType.KEY; else
      if ( ResolvedElement is CASTBlobDecl && !( ( CASTBlobDecl ) ResolvedElement ).Memo ) m_eInternalType  = EClarType.BLOB; else
      if ( ResolvedElement is CASTBlobDecl && ( ( CASTBlobDecl ) ResolvedElement ).Memo ) m_eInternalType  = EClarType.MEMO;
    }

    /// <summary>
    /// Binds a procedure name to the delegate type oDelType. The delegate is constructed over its
    /// arguments, the candidate overloads are matched to its parameters, and the match is accepted
    /// when it is not partial and its return type equals or derives from the delegate's; this type
    /// then becomes that delegate and the expression is marked a delegate reference. Returns the
    /// chosen procedure, resolved externally when needed, else the procedure held by oCurResolved,
    /// else null.
    /// </summary>
    public CASTElement ResolveDelegate( CASTType oDelType, CASTElement oCurResolved, CASTExpression oToResolve )
    {
      CASTProcedureDecl decl = ( CASTProcedureDecl ) oDelType.ResolvedElement;
      CASTGenericContext context = oDelType.MakeGenericContext();
      decl = decl.GetConstructed( context, null );
      if ( DelegateCandidates == null || DelegateCandidates.Count == 0 ) return null;
      CASTElement oResolved = DelegateCandidates.ResolveOverloaded( decl.Parameters, this, null ); //Lookup Overloaded Procs
      if ( oResolved is CASTProcedureDecl && !( ( CASTProcedureDecl ) oResolved ).IsPartial() && ( ( CASTProcedureDecl ) oResolved ).ReturnType != null && ( ( ( CASTProcedureDecl ) oResolved ).ReturnType.IsEqualTo( decl.ReturnType, true ) || ( ( CASTProcedureDecl ) oResolved ).ReturnType.IsInheritedFrom( decl.ReturnType ) ) )
      {
        m_eInternalType = EClarType.DELEGATE;
        ResolvedElement = oDelType.ResolvedElement;
        GenericArgs = oDelType.GenericArgs;
        DelegateCandidates = null;
        CError.SkipErrorAt( Pos, true ); //tolerate the fact that we tried to look up the identifier in the table first.
      }
      else
        oResolved = null;
      CASTElement oRet = oResolved;
      if ( oResolved != null ) 
      {
        oToResolve.RefToDelegate = true;
        if ( !oResolved.ResolvedExternal ) 
        {
          // A procedure not yet resolved externally is resolved through its compile unit for the
          // current module with the delegate's parameters.
          oRet = oResolved.CompileUnit.ResolveExternal( oResolved, EASTElementKind.REFERENCE, CurrentModule, ( ( CASTProcedureDecl ) oDelType.ResolvedElement ).Parameters );
        }
      }
      else if ( oCurResolved is CASTProcOrDelegate )
        oRet = ( ( CASTProcOrDelegate ) oCurResolved ).Proc;
      return oRet;
    }

    /// <summary>
    /// Binds directly to a known delegate declaration without overload matching and marks the
    /// expression a delegate reference.
    /// </summary>
    public void ResolveDelegate( CASTProcedureDecl oDelegate, CASTExpression oToResolve )
    {
      m_eInternalType = EClarType.DELEGATE;
      ResolvedElement = oDelegate;
      DelegateCandidates = null;
      oToResolve.RefToDelegate = true;
    }

    /// <summary>
    /// Text for messages: '&amp;' for references, kind names for Clarion kinds, otherwise the
    /// report name, kind name or written name, then array brackets and an event prefix. Examples: a
    /// CSTRING reference sized 3 and 4 gives "&amp;CSTRING[3,4]"; a rank-2 array without sizes adds
    /// "[,]", and ExtDims [1] then adds "[]".
    /// </summary>
    public string GetTypeName()
    {
      String typeName = IsReference ? "&" : String.Empty;
      if ( InternalType == EClarType.NULL ) typeName = "NULL"; else
      if ( InternalType == EClarType.QUEST ) typeName = typeName + "?"; else
      if ( InternalType == EClarType.CLASTRING || InternalType == EClarType.PSTRING
        || InternalType == EClarType.ASTRING || InternalType == EClarType.CSTRING
        || InternalType == EClarType.CLADECIMAL || InternalType == EClarType.PDECIMAL
        || InternalType == EClarType.BFLOAT4 || InternalType == EClarType.BFLOAT8 || InternalType == EClarType.VIEW
        || InternalType == EClarType.KEY || InternalType == EClarType.BLOB || InternalType == EClarType.MEMO
        || InternalType == EClarType.GROUP || InternalType == EClarType.RECORD || InternalType == EClarType.FILE || InternalType == EClarType.QUEUE
        ) typeName = typeName + InternalType.ToString();
      else if ( ResolvedElement == null && ParentObject == null ) typeName = null;
      else
      {
        if ( m_oResolvedName == null ) ResolveNames( ParentObject, ParentObject.OwnerClass, null ); //fixes wrong type by type guessing
        // ANY is shown by kind name even when it has a declaration.
        if ( m_oResolvedName != null && m_oResolvedName is CASTDeclaration && InternalType != EClarType.ANY )
          typeName = typeName + GetReportName();
        else if ( m_eInternalType != 0 ) typeName = typeName + System.Enum.GetName( typeof( EClarType ), m_eInternalType );
        else typeName = typeName + Name;
      }

      if ( m_iDimensions != 0 )
      {
        typeName += "[";
        if ( DimensionsValues != null && DimensionsValues.Count > 0 )
        {
          for ( int i = 0; i < DimensionsValues.Count; i++ )
          {
            // Only constant sizes are printed; any other size expression leaves its slot between
            // commas empty.
            if ( DimensionsValues[i] is CASTPrimitiveExpr ) typeName += RTLSupport.CastObjectToLong( ( ( CASTPrimitiveExpr ) DimensionsValues[i] ).Value );
            if ( i != DimensionsValues.Count - 1 ) typeName += ",";
          }
        }
        else if ( m_iDimensions > 1 ) typeName += new string( ',', m_iDimensions - 1 );
        typeName += "]";
        if ( ExtDims != null )
        {
          for ( int i = 0; i < ExtDims.Length; i++ )
          {
            typeName += "[";
            // A nested level of rank r prints r-1 commas, so rank 1 gives "[]".
            typeName += new string( ',', ExtDims[i] - 1 );
            typeName += "]";
          }
        }
      }

      // Types declared under an event get an "event " prefix.
      if ( ParentObject != null && ParentObject is CASTEventDecl )
      {
        typeName = "event " + typeName;
      }

      return typeName;
    }

    /// <summary>
    /// Controls are described by their container's name and type name, other types as "a value of
    /// type '...'".
    /// </summary>
    public string GetValueOfName()
    {
      if ( ResolvedDecl is CASTControlContainerDecl ) return ( ( CASTControlContainerDecl ) ResolvedDecl ).Parent.Name + " '" + GetTypeName() + "'";
      return "a value of type '" + GetTypeName() + "'";
    }

    /// <summary>
    /// Name never returns null, so this always hashes the name.
    /// </summary>
    public override int GetHashCode()
    {
      if ( Name != null ) return Name.GetHashCode();
      return base.GetHashCode();
    }

#region IComparable Members

    /// <summary>
    /// Object equality is IsEqualTo with strict reference marks for Clarion strings.
    /// </summary>
    public override bool Equals( object obj )
    {
      return obj != null && obj is CASTType && IsEqualTo( ( CASTType ) obj, false );
    }

    /// <summary>
    /// Resolves both sides from this type's parent if needed, then compares. Procedure types match
    /// by full name and arguments or by signature; delegates by name and arguments, else by
    /// CanReceive from the delegate side; generic parameters by declaration identity. Others need
    /// the same kind, dims, ExtDims, full name and arguments, and matching IsReference unless the
    /// kind is not integral or bIgnoreRefsForClaString is set for a Clarion string.
    /// </summary>
    public bool IsEqualTo( CASTType oType, bool bIgnoreRefsForClaString )
    {
      if ( oType == null ) return false;
      if ( ResolvedElement == null ) ResolveNames( ParentObject, ParentObject.OwnerClass, null );
      if ( oType.ResolvedElement == null ) oType.ResolveNames( ParentObject, ParentObject.OwnerClass, null );

      if ( ResolvedElement!=null && oType.ResolvedElement!=null &&  ResolvedElement is CASTProcedureDecl && oType.ResolvedElement is CASTProcedureDecl ) 
      {
        if ( ResolvedDecl.FullName.Equals( oType.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase ) ) 
        {
          if ( EqualGenericArgs( oType ) ) 
            return true;
          return false;
        }
        CASTProcedureDecl  oProc1 = (CASTProcedureDecl) ResolvedElement;
        CASTProcedureDecl  oProc2 = (CASTProcedureDecl) oType.ResolvedElement;
        if ( oProc1.IsEqualTo( oProc2 ) ) return true;
        return false;
      }
      else if ( InternalType == EClarType.DELEGATE )
      {
        if ( ( ResolvedElement == null && oType.ResolvedElement == null ) || ( ResolvedElement != null && oType.ResolvedElement != null && ResolvedDecl.FullName.Equals( oType.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase ) ) )
        {
          if ( EqualGenericArgs( oType ) ) return true;
          return false;
        }
        return CanReceive( oType, false );
      }
      else if ( oType.InternalType == EClarType.DELEGATE )
      {
        return oType.CanReceive( this, false );
      }
      if ( InternalType == EClarType.GENERIC_PARAM )
      {
        return ResolvedElement == oType.ResolvedElement;
      }
      else if ( InternalType != oType.InternalType ) 
        return false;
      else if ( m_iDimensions == oType.m_iDimensions && EqualExtDims( oType ) && ( IsReference == oType.IsReference || !IsIntegralType() || ( bIgnoreRefsForClaString && IsClaString() ) )
        && m_eInternalType == oType.m_eInternalType &&
        ( ( ResolvedElement == null && oType.ResolvedElement == null ) || 
          ( ResolvedElement != null && oType.ResolvedElement != null && ResolvedDecl.FullName.Equals( oType.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase ) ) ) )
      {
        return EqualGenericArgs( oType );
      }
      return false;
    }

    public bool EqualDims( CASTType tp )
    {
      if ( Dimensions != tp.Dimensions ) return false;
      return EqualExtDims( tp );
    }

    /// <summary>
    /// Equal when both arrays are the same object, both null, or equal element by element.
    /// </summary>
    public bool EqualExtDims( CASTType tp )
    {
      if ( ExtDims == tp.ExtDims ) return true;
      if ( ExtDims == null && tp.ExtDims != null || ExtDims != null && tp.ExtDims == null )
        return false;
      if ( ExtDims.Length != tp.ExtDims.Length ) return false;
      for ( int i = 0; i < ExtDims.Length; i++ )
      {
        if ( ExtDims[i] != tp.ExtDims[i] ) return false;
      }
      return true;
    }

    /// <summary>
    /// A type without arguments matches any tp; otherwise counts must agree and each pair be equal,
    /// ignoring reference marks on Clarion strings.
    /// </summary>
    private bool EqualGenericArgs( CASTType tp )
    {
      if ( !GenericArgsExists ) return true;
      if ( !tp.GenericArgsExists ) return false;
      if ( GenericArgs.Count != tp.GenericArgs.Count ) return false;
      int i = 0;
      foreach ( CASTType gta in GenericArgs )
      {
        CASTType oType = ( CASTType ) tp.GenericArgs[i];
        if ( !gta.IsEqualTo( oType, true ) ) return false;
        i++;
      }
      return true;
    }

    /// <summary>
    /// Resolves through the parent when unresolved and calls FullLoad on the class declaration
    /// whenever there is one.
    /// </summary>
    public void ForceResolve()
    {
      if ( !ResolvedOrNull() && ParentObject != null ) ResolveNames( ParentObject, ParentObject.OwnerClass, null );
      if ( ClassDecl != null ) ClassDecl.FullLoad();
    }

    /// <summary>
    /// Default form: normal const logic and no const parameter.
    /// </summary>
    public bool CanReceive( CASTType oType, bool bIgnoreReceiverDimentions )
    {
      return CanReceive( oType, bIgnoreReceiverDimentions, false, false );
    }

    /// <summary>
    /// Relaxed check used for generic parameters: shapes must match; the same parameter passes; a
    /// parameter source passes when one of its constraints equals or inherits from this type, or
    /// when its ParentType equals this type or its class inherits from this one.
    /// </summary>
    public bool CanReceiveCompat( CASTType oType, bool bIgnoreReceiverDimentions )
    {
      if ( Dimensions != oType.Dimensions || !EqualExtDims( oType ) ) return false;
      if ( InternalType == EClarType.GENERIC_PARAM && ResolvedElement == oType.ResolvedElement ) return true;
      if ( oType.InternalType == EClarType.GENERIC_PARAM )
      {
        CASTGenericParam g = ( CASTGenericParam ) oType.ResolvedDecl;
        g.ForceResolve();
        if ( g.ConstraintsExists )
        {
          foreach ( CASTType gg in g.Constraints )
          {
            if ( IsEqualTo( gg, true ) ) return true;
            if ( gg.IsInheritedFrom( this ) ) return true;
          }
        }
        CASTType inh = g.ParentType;
        if ( inh != null && IsEqualTo( inh, true ) ) return true;
        if ( ClassDecl != null && inh != null && inh.ClassDecl != null && inh.ClassDecl.IsInheritedFrom( inh.MakeGenericContext(), ClassDecl, MakeGenericContext() ) )
          return true;
      }
      return false;
    }
    //Can Assign function tests for invalid dim (char[] = "",char = "",char[] = "abc")
    //that's why in test 3, I test the receiver array dim against 1 instead of 0
    public bool CanReceive( CASTType oType, bool bIgnoreReceiverDimentions, bool bInverseConstLogic, bool bConstParam )
    {
      // A source without kind and name is unusable, and a NULL receiver receives nothing.
      if ( oType == null || ( oType.InternalType == 0 && oType.Name == null ) ) return false;
      if ( InternalType == EClarType.NULL ) return false;
      bool bRes        = true;

      // Unknown kinds are resolved first, both from this type's parent.
      if ( InternalType == 0 ) ResolveNames( ParentObject, ParentObject.OwnerClass, null );
      if ( oType.InternalType == 0 ) oType.ResolveNames( ParentObject, ParentObject.OwnerClass, null );

      // A type marked AsDelegate accepts exactly the sources that carry delegate candidates.
      if ( AsDelegate ) return oType.DelegateCandidates != null;
      // NULL is accepted by ANY, Clarion strings and delegates that are not generic parameters,
      // and by references, non-value types, arrays and Nullable types.
      if ( oType.InternalType == EClarType.NULL )
        bRes = ( InternalType != EClarType.GENERIC_PARAM && ( InternalType == EClarType.ANY || IsClaString() || InternalType == EClarType.DELEGATE ) ) || IsReference || !IsValueType() || Dimensions > 0 || IsNullable();
      else
      {
        // Delegate receiver: OBJECT, System.Delegate and System.MulticastDelegate sources pass; a
        // bound delegate needs the same runtime name and a compatible procedure; unbound
        // candidates pass when any one fits.
        if ( InternalType == EClarType.DELEGATE && ResolvedElement is CASTProcedureDecl )
        {
          CASTProcedureDecl proc = ( CASTProcedureDecl ) ResolvedElement;
          proc = proc.GetConstructed( MakeGenericContext(), null );
          if ( oType.InternalType == EClarType.OBJECT ) bRes = true; else
          if ( oType.ClassDecl != null && ( oType.ClassDecl.FullNameUp == "SYSTEM.DELEGATE" || oType.ClassDecl.FullNameUp == "SYSTEM.MULTICASTDELEGATE" ) ) bRes = true; else
            if ( oType.InternalType == EClarType.DELEGATE && oType.DelegateCandidates == null )
            {
              bRes = DotNetName() == oType.DotNetName();
              if ( bRes && oType.ResolvedElement != null && oType.ResolvedElement is CASTProcedureDecl )
                bRes = proc.CanReceive( ( CASTProcedureDecl ) oType.ResolvedElement );
            }
            else if ( oType.DelegateCandidates != null && proc != null )
            {
              bRes = false;
              foreach ( CASTProcedureDecl p in oType.DelegateCandidates )
              {
                bRes = proc.CanReceive( p );
                if ( bRes ) break;
              }
            }
            else bRes = false;
        }
        else if ( ClassDecl != null && ClassDecl.FullNameUp == "SYSTEM.LINQ.EXPRESSIONS.EXPRESSION`1" && oType.InternalType == EClarType.LAMBDAEXP )
        {
          bRes = ( ( CASTType ) GenericArgs[0] ).CanReceive( oType, bIgnoreReceiverDimentions, bInverseConstLogic, bConstParam );
        }
        else if ( IsNullable() && Dimensions == 0 && oType.Dimensions == 0 )
        {
          if ( oType.InternalType == EClarType.NULL ) bRes = true;
          else
          {
            CASTType ttt = oType.StripNullable();
            CASTType utt = StripNullable();
            bRes = utt.CanReceive( ttt, bIgnoreReceiverDimentions, bInverseConstLogic, bConstParam );
          }
        }
        else if ( oType.InternalType == EClarType.DELEGATE )
        {
          if ( DotNetName() != "System.Delegate" && DotNetName() != "System.MulticastDelegate" && InternalType != EClarType.OBJECT )
            bRes = false;
        }
        else if ( ResolvedDecl != null && oType.ResolvedDecl != null )
        {
          CASTDeclaration decl2 = oType.ResolvedDecl;

          string sSig1 = GetSignature();
          string sSig2 = oType.GetSignature();

          // In normal logic a read-only receiver cannot receive. With bInverseConstLogic the test
          // is flipped: a const parameter rejects writable receivers other than STRING.
          if ( bRes && !bInverseConstLogic && m_eAccess == ERWAccess.READONLY ) bRes = false;
          if ( bRes )
          {
            if ( bInverseConstLogic )
            {
              if ( bConstParam && m_eAccess != ERWAccess.READONLY && InternalType != EClarType.STRING ) bRes = false;
            }
          }
          // A reference to an integral kind needs the exact same signature, unless it is ANY or
          // QUEST, or a Clarion string used as a generic argument.
          if ( bRes && IsReference && IsIntegralType() )
          {
            if ( !IsClaString() || !IsGenericArg )
            {
              if ( !sSig1.Equals( sSig2, StringComparison.CurrentCultureIgnoreCase ) && InternalType != EClarType.ANY && InternalType != EClarType.QUEST ) bRes = false;
            }
          }

          // A QUEST reference only binds integral sources.
          if ( bRes && IsReference && InternalType == EClarType.QUEST && !oType.IsIntegralType() ) bRes = false;

          if ( bRes ) 
          {
            // A Clarion string and a one-dimensional BYTE array without nested levels convert
            // either way, provided the byte array side is not a reference.
            if ( m_iDimensions == 0 && oType.m_iDimensions == 1 && oType.ExtDims == null && !oType.IsReference && IsClaString() && oType.InternalType == EClarType.BYTE
              || oType.m_iDimensions == 0 && m_iDimensions == 1 && ExtDims == null && !IsReference && oType.IsClaString() && InternalType == EClarType.BYTE ) 
              return true;

            // Shape mismatch; skipped when receiver dimensions are ignored and the source is not
            // an array.
            if ( m_iDimensions != oType.m_iDimensions || !EqualExtDims( oType ) )
            {
              if ( !bIgnoreReceiverDimentions || oType.m_iDimensions != 0 )
              {
                {
                  CASTType atp = oType.GetElemType();
                  // Without nested levels on the receiver, a mismatch passes only for a non-array
                  // Object, Array, ICloneable, the non-generic IList, ICollection or IEnumerable,
                  // or the generic IList, ICollection or IEnumerable over the source's element
                  // type. Example: an int array into IEnumerable`1 over int passes.
                  if ( ExtDims == null && ( oType.ExtDims == null || m_iDimensions == 0 ) )
                  {
                    if ( !( m_iDimensions == 0 && ( sSig1.Equals( "System.Object", StringComparison.CurrentCultureIgnoreCase )
                      || sSig1.Equals( "System.Array", StringComparison.CurrentCultureIgnoreCase )
                      || sSig1.Equals( "System.ICloneable", StringComparison.CurrentCultureIgnoreCase )
                      || sSig1.Equals( "System.Collections.IList", StringComparison.CurrentCultureIgnoreCase )
                      || sSig1.Equals( "System.Collections.ICollection", StringComparison.CurrentCultureIgnoreCase )
                      || sSig1.Equals( "System.Collections.IEnumerable", StringComparison.CurrentCultureIgnoreCase )
                      || ( ( sSig1.StartsWith( "System.Collections.Generic.IList`1" )
                        || sSig1.StartsWith( "System.Collections.Generic.ICollection`1" )  
                        || sSig1.StartsWith( "System.Collections.Generic.IEnumerable`1" ) )
                        && atp.IsEqualTo( ( CASTType ) GenericArgs[0], false ) )
                        ) ) ) bRes = false;
                  }
                  else
                  {

                    // Nested shapes need the same outer rank; then equal element types pass,
                    // value-type elements fail, and other elements are checked recursively.
                    if ( m_iDimensions != oType.Dimensions ) bRes = false; else
                    {
                      CASTType etp = GetElemType();
                      CASTType etp2 = oType.GetElemType();
                      if ( etp.IsEqualTo( etp2, true ) ) return true;
                      if ( etp.IsValueType() || etp2.IsValueType() )
                        return false;
                      return etp.CanReceive( etp2, bIgnoreReceiverDimentions, bInverseConstLogic, bConstParam );
                    }
                  }
                }
              }
            }
          }
          if ( bRes ) 
          {

            // Equal shapes. For arrays the signatures must match or the source inherit from this
            // type, and reference marks must agree when the source is a value-type class.
            if ( m_iDimensions == oType.m_iDimensions && EqualExtDims( oType ) )
            {
              if ( m_iDimensions == oType.m_iDimensions && m_iDimensions > 0 && oType.m_iDimensions > 0 && EqualExtDims( oType ))
              {

                if ( !sSig1.Equals( sSig2, StringComparison.CurrentCultureIgnoreCase ) && !oType.IsInheritedFrom( this )
                  || ( IsReference != oType.IsReference && oType.ResolvedDecl != null && oType.ResolvedDecl.IsClassDecl && oType.ClassDecl.IsValueType ) )
                {
                  bRes = false;
                }
              }

              if ( bRes )
              {
                // A receiver holding any value accepts a non-file group declaration, though ANY
                // still rejects a FILE-kind source.
                if ( HoldsAny( true ) && oType.ResolvedElement is CASTGroupDecl && !( oType.ResolvedElement is CASTFileDecl ) )
                {
                  if ( InternalType == EClarType.ANY && ( oType.InternalType == EClarType.FILE ) ) bRes = false; else bRes = true;
                }
                else if ( oType.HoldsAny( true ) && ResolvedElement is CASTGroupDecl && HoldsIntegral() )
                {
                  bRes = true;
                }
                else if ( oType.InternalType == EClarType.GENERIC_PARAM || InternalType == EClarType.GENERIC_PARAM )  //not resolved types
                {
                  bRes = CanReceiveCompat( oType, bIgnoreReceiverDimentions );
                }
                // order of short circuit conditions is important here !
                // e.g. first check for VOID condition which is a short circuit,
                // representing the case that the unresolved LIKE referring to the LIKE
                // that triggered this call to CanReceive().
                else if ( oType.InternalType == EClarType.VOID || InternalType==EClarType.VOID
                    || ( !HoldsAny( true ) || !oType.HoldsAny( true ) )
                    && !sSig1.Equals( sSig2, StringComparison.CurrentCultureIgnoreCase )
                    && ( !sSig1.Equals( "System.Enum", StringComparison.CurrentCultureIgnoreCase ) || !( decl2 is CASTEnumDecl ) )
                    && ( !sSig1.Equals( "System.Object", StringComparison.CurrentCultureIgnoreCase ) || InternalType == EClarType.QUEST )
                    && ( !sSig2.Equals( "System.Object", StringComparison.CurrentCultureIgnoreCase ) || oType.InternalType == EClarType.QUEST )
                    && ( oType.ResolvedElement == null || !oType.ResolvedElement.IsClassDecl || ResolvedElement == null || !ResolvedElement.IsClassDecl || !oType.ClassDecl.IsInheritedFrom( oType.MakeGenericContext(), ClassDecl, MakeGenericContext() ) )
                    && ( !sSig1.Equals( m_strTYPE_GROUP, StringComparison.CurrentCultureIgnoreCase ) || !sSig2.Equals( m_strTYPE_QUEUE, StringComparison.CurrentCultureIgnoreCase ) )
                    && ( !( oType.ResolvedElement is CASTQueueDecl ) || !( ( CASTQueueDecl ) oType.ClassDecl ).GetInnerGroup().IsInheritedFrom( ClassDecl ) )
                  )
                  bRes = false;
              }
            }
          }
          if ( !bRes )
          {
            // Last chance: Clarion.CObjectPicture accepts a PICTURE value.
            if ( Dimensions == 0 && ResolvedElement is CASTClassDecl &&  ClassDecl.FullNameUp == "CLARION.COBJECTPICTURE" && oType.InternalType == EClarType.PICTURE )
              bRes = true;
          }
        }
      }
        return bRes;
    }

    /// <summary>
    /// Decides whether oType can be passed where this type is taken by reference. ANY takes groups
    /// and arrays. Otherwise the flagged pairs below are refused unless an array is involved, and
    /// what remains must pass CanReceive with inverted const logic, be an array going to an
    /// object-like receiver, or be a class that inherits from the receiver or an interface
    /// receiver.
    /// </summary>
    public bool CanReceiveRef( CASTType oType )
    {
      if ( InternalType == 0 ) ResolveNames( ParentObject, ParentObject.OwnerClass, null );
      if ( oType.InternalType == 0 ) oType.ResolveNames( ParentObject, ParentObject.OwnerClass, null );

      if ( InternalType == EClarType.ANY && oType.InternalType == EClarType.GROUP ) return true;
      if ( InternalType == EClarType.ANY && Dimensions == 0 && oType.Dimensions > 0 ) return true;

      string sSig2 = oType.ResolvedDecl == null ? null : oType.ResolvedDecl.FullName;
      // An array receiver with a non-array Object, Array, ICloneable, IList, ICollection or
      // IEnumerable source.
      bool bArrayToObj = sSig2 != null && m_iDimensions > 0 && oType.m_iDimensions == 0 && ( sSig2.Equals( "System.Object", StringComparison.CurrentCultureIgnoreCase )
                      || sSig2.Equals( "System.Array", StringComparison.CurrentCultureIgnoreCase )
                      || sSig2.Equals( "System.ICloneable", StringComparison.CurrentCultureIgnoreCase )
                      || sSig2.Equals( "System.Collections.IList", StringComparison.CurrentCultureIgnoreCase )
                      || sSig2.Equals( "System.Collections.ICollection", StringComparison.CurrentCultureIgnoreCase )
                      || sSig2.Equals( "System.Collections.IEnumerable", StringComparison.CurrentCultureIgnoreCase )
              );

      // Example: a REAL reference receiver with an SREAL source sets bNumToNumRef, so the pair is
      // refused unless an array is involved.
      bool bValueTypeToObject = IsValueType() && !m_htClaValueTypes.ContainsKey( InternalType );
      bool bValueTypeToAnyOrQuest = InternalType != EClarType.ANY && InternalType != EClarType.OBJECT && oType.InternalType == EClarType.ANY;
      bool bAnyOrQuestToValueType = ( InternalType == EClarType.ANY || InternalType == EClarType.QUEST ) && oType.IsValueType() && !m_htClaValueTypes.ContainsKey( oType.InternalType );
      bool bStringToClaString = InternalType == EClarType.STRING && ( oType.InternalType != EClarType.STRING && !( oType.InternalType == EClarType.OBJECT ) );
      bool bClastringToString = IsClaString() && ( !oType.IsClaString() && !( oType.InternalType == EClarType.OBJECT ) );
      bool bStringToClastring = oType.InternalType == EClarType.STRING && InternalType != EClarType.STRING && InternalType != EClarType.OBJECT || oType.IsClaString() && ( !IsClaString() && InternalType != EClarType.ANY && !( InternalType == EClarType.OBJECT ) );
      bool bClaStrToClaStr = IsReference && IsClaString() && oType.IsClaString() && !( InternalType == oType.InternalType );
      bool bNumToNumRef = IsReference && IsReal() && !( InternalType == oType.InternalType );
      CASTGenericContext ctx = MakeGenericContext();
      // A non-array Clarion string cannot go to an array reference.
      if ( oType.IsClaString() && oType.Dimensions == 0 && m_iDimensions != 0 ) return false;
      bool oRes = oType.InternalType == EClarType.NULL && InternalType != EClarType.NULL ||
         ( ( oType.Dimensions > 0 || Dimensions > 0 || !( bValueTypeToObject || bValueTypeToAnyOrQuest || bAnyOrQuestToValueType || bStringToClaString || bClastringToString || bStringToClastring || bClaStrToClaStr || bNumToNumRef
         ) ) && ( CanReceive( oType, false, true, false ) || bArrayToObj ||
           ( !IsValueType() && Dimensions == 0 && oType.Dimensions == 0 && ResolvedDecl != null && ResolvedElement.IsClassDecl && oType.ResolvedDecl != null && oType.ResolvedElement.IsClassDecl && 
             ( ClassDecl.IsInheritedFrom( ctx, oType.ClassDecl, oType.MakeGenericContext() ) || oType.ClassDecl.IsInterface ) ) ) );

      return oRes;
    }

    /// <summary>
    /// By-value compatibility: equal ranks, and for arrays equal constant sizes. Non-arrays pass
    /// between Clarion value kinds and enums, into OBJECT from a value type, or when runtime names
    /// match for value types, enums or Clarion classes; arrays need one of the name-based tests.
    /// </summary>
    public bool CanReceiveNonRef( CASTType oType )
    {
      if ( InternalType == 0 ) ResolveNames( ParentObject, ParentObject.OwnerClass, null );
      if ( oType.InternalType == 0 ) oType.ResolveNames( ParentObject, ParentObject.OwnerClass, null );

      bool bRes = true;
      if ( m_iDimensions != oType.Dimensions ) bRes = false;
      if ( bRes && m_iDimensions > 0 )
      {
        // Both sides must list sizes, the same number, each a constant of equal value; e.g. [3,4]
        // against [3,5] fails on the second.
        bRes = DimensionsValues != null && oType.DimensionsValues != null && DimensionsValues.Count == oType.DimensionsValues.Count;
        for ( int i = 0; bRes && i < DimensionsValues.Count; i++ ) 
          bRes = DimensionsValues[i] is CASTPrimitiveExpr && oType.DimensionsValues[i] is CASTPrimitiveExpr && RTLSupport.CastObjectToLong( ( ( CASTPrimitiveExpr ) DimensionsValues[i] ).Value ) == RTLSupport.CastObjectToLong( ( ( CASTPrimitiveExpr ) oType.DimensionsValues[i] ).Value );
      }

      // Same runtime name and arguments, for value-type classes or enums.
      bool bEnTestRes = DotNetName() == oType.DotNetName() && EqualGenericArgs( oType ) && ResolvedElement != null && ( ( ResolvedElement.IsClassDecl && ClassDecl.IsValueType ) || ResolvedElement is CASTEnumDecl );
      // Same runtime name for Clarion classes, which includes groups and queues.
      bool bGroupQueueTestRes = DotNetName() == oType.DotNetName() && ResolvedElement is CASTClassDecl && IsClarionClass();
      // Same runtime name and arguments, for two references or a non-value class.
      bool bNonEnGgTestRes = DotNetName() == oType.DotNetName() && EqualGenericArgs( oType ) && ( ( IsReference && oType.IsReference ) || ( ResolvedDecl is CASTClassDecl && !ClassDecl.IsValueType ) );

      // The same string and byte-array exception as in CanReceive.
      if ( m_iDimensions == 0 && oType.m_iDimensions == 1 && !oType.IsReference && IsClaString() && oType.InternalType == EClarType.BYTE
        || oType.m_iDimensions == 0 && m_iDimensions == 1 && !IsReference && oType.IsClaString() && InternalType == EClarType.BYTE
        ) return true;
      if ( m_iDimensions == 0 && oType.Dimensions == 0 )
      {
        // Delegates use CanReceive with receiver dimensions ignored, and Nullable receivers
        // compare their wrapped types.
        if ( InternalType == EClarType.DELEGATE ) bRes = CanReceive( oType, true );
        else if ( IsNullable() )
        {
          CASTType ttt = oType.StripNullable();
          CASTType utt = StripNullable();
          bRes = utt.CanReceiveNonRef( ttt );
        }
        else
          bRes = ( InternalType != EClarType.STRING || IsReference ) && ( InternalType != EClarType.OBJECT || oType.InternalType != EClarType.OBJECT ) && InternalType != EClarType.NULL && ( oType.InternalType != EClarType.NULL || IsClaString() )
            && ( ( m_htClaValueTypes.ContainsKey( InternalType ) || InternalType == EClarType.ENUM ) && ( m_htClaValueTypes.ContainsKey( oType.InternalType ) || oType.InternalType == EClarType.ENUM )
              || ( ( InternalType == EClarType.OBJECT && oType.IsValueType() ) )
              || bEnTestRes
              || bGroupQueueTestRes
              );
      }
      else bRes = bRes && ( bEnTestRes || bGroupQueueTestRes || bNonEnGgTestRes );

      return bRes;
    }

    /// <summary>
    /// A class counts as Clarion when declared in source, having a position, or when it implements
    /// Clarion.IClaClass; structs never count.
    /// </summary>
    public bool             IsClarionClass()
    {
      return ( ResolvedDecl is CASTClassDecl ) && !( ResolvedDecl is CASTStructDecl ) && ( ClassDecl.Pos != null || ClassDecl.GetInterfaces() != null && ClassDecl.GetInterfaces().Contains( ( CLexAnalyzer.GetID( "Clarion.IClaClass" ) ).NameUp ) ); //Queues and GROUPs have pos==null
    }

    /// <summary>
    /// Checks whether a named object may be marked referenced: by-reference parameters, error 39,
    /// and objects already used by reference, error 40, fail. With bTestOnly nothing is reported or
    /// marked; otherwise the object, and a parameter's resolved declaration, become Referenced.
    /// </summary>
    public static bool MarkReferencedObject( CASTElement oElement, Clarion.CASTPosition oPos, bool bTestOnly )
    {
      bool bRes = true;
      if ( oElement is IASTNamedObjectDecl )
      {
        IASTNamedObjectDecl oNamed = (IASTNamedObjectDecl) oElement;
        if ( oElement is CASTParameterDecl && ( ( CASTParameterDecl ) oElement ).ByRef )
        {

          if ( !bTestOnly ) CError.Report( ( ErrorCode ) 39, oPos );
          bRes = false;
        }
        else if ( oNamed.UsedAsByRef )
        {
          if ( !bTestOnly ) CError.Report( ( ErrorCode ) 40, oPos, oNamed.GivenName );
          bRes = false;
        }
        else if ( !bTestOnly )
        {
          oNamed.Referenced = true;
          if ( oElement is CASTParameterDecl && oElement.ResolvedElement != null ) ( ( CASTParameterDecl ) oElement.ResolvedElement ).Referenced = true;
        }
      }
      return bRes;
    }

    /// <summary>
    /// Looks for a user conversion operator from tpFrom to tpTo on either class, each side only
    /// when it is not an array. Finding one on both reports an ambiguous conversion and still
    /// returns true.
    /// </summary>
    public static bool			HasOperator( CASTType tpFrom, CASTType tpTo )
    {
      CASTClassDecl clazz1=tpFrom.ResolvedElement as CASTClassDecl;
      CASTClassDecl clazz2=tpTo.ResolvedElement as CASTClassDecl;
      if ( clazz1==null || clazz2==null ) return false;
      int df = tpFrom.Dimensions;
      int dt = tpTo.Dimensions;
      bool bres=false;
      if ( df == 0 ) 
      {
        bres = clazz1.HasOperatorTo( tpTo, tpFrom.MakeGenericContext() );
      }
      if ( dt == 0 )
      {
        bool bres2 = clazz2.HasOperatorFrom( tpFrom, tpTo.MakeGenericContext() );
        if ( bres2 )
        {
          if ( bres ) {
            CError.Report( Clarion.ErrorCode.AmbigiousConversion, tpFrom.GetReportName(), tpTo.GetReportName() );
          }
          else bres = true;
        }
      }
      return bres;
    }

    /// <summary>
    /// A reference type is checked against itself with CanReceiveRef, and ANY references are always
    /// reported as error 41.
    /// </summary>
    public void TestIfRefAllowed( Clarion.CASTPosition oPos )
    {
      if ( ResolvedElement != null )
        if ( IsReference )
        {
          if ( !CanReceiveRef( this ) || InternalType == EClarType.ANY ) CError.Report( ( ErrorCode ) 41, oPos, GetReportName() );
        }
    }

    /// <summary>
    /// Checks constant constructor arguments: CHAR must not start from an empty string; a Clarion
    /// string size must be 1 to 4190208, or at most 256 for PSTRING; DECIMAL digits must be 0 to 31
    /// and decimals 0 to the digits. Arguments that are not integer constants are not checked.
    /// </summary>
    public void CheckNewObjArguments( CASTExpressionCollection arrArgs )
    {
      if ( InternalType == EClarType.CHAR )
      {
        if ( arrArgs.Count > 0 )
        {
          object oValue = ( ( CASTExpression ) arrArgs[0] ).Evaluate();
          if ( string.Empty.Equals( oValue ) )
          {
            CError.Report( ( ErrorCode ) 42, ( ( CASTExpression ) arrArgs[0] ).Pos );
            return;
          }
        }
      }
      else if ( IsClaString() )
      {
        if ( arrArgs.Count > 0 )
        {
          object oValue = ( ( CASTExpression ) arrArgs[0] ).Evaluate();
          if ( oValue is int || oValue is uint )
          {
            int iStringSize = RTLSupport.CastObjectToInt( oValue );
            if ( iStringSize <= 0 || iStringSize > ( InternalType == EClarType.PSTRING ? 256 : 4190208 ) )
            {
              CError.Report( ( ErrorCode ) 43, ( ( CASTExpression ) arrArgs[0] ).Pos );
              return;
            }
          }
        }
      }
      else if ( InternalType == EClarType.CLADECIMAL || InternalType == EClarType.PDECIMAL )
      {
        if ( arrArgs.Count > 0 )
        {
          int iMaxDigits = 0;
          object oValue = ( ( CASTExpression ) arrArgs[0] ).Evaluate();
          if ( oValue is int || oValue is uint )
          {
            iMaxDigits = RTLSupport.CastObjectToInt( oValue );
            if ( iMaxDigits < 0 || iMaxDigits >= 32 )
            {
              CError.Report( ( ErrorCode ) 44, ( ( CASTExpression ) arrArgs[0] ).Pos );
            }
          }

          // Example: PDECIMAL(10, 12) passes the digits check but fails here with error 45, since
          // 12 exceeds 10. When the digits are not an integer constant iMaxDigits stays 0, so any
          // positive decimals fail.
          if ( arrArgs.Count > 1 )
          {
            oValue = ( ( CASTExpression ) arrArgs[1] ).Evaluate();
            if ( oValue is int || oValue is uint )
            {
              int iMaxDecimals = RTLSupport.CastObjectToInt( oValue );
              if ( iMaxDecimals < 0 || iMaxDecimals > iMaxDigits )
              {
                CError.Report( ( ErrorCode ) 45, ( ( CASTExpression ) arrArgs[1] ).Pos );
                return;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Pointer types are recognized only by a '*' in the name.
    /// </summary>
    public bool IsPointer() { return Name.IndexOf( "*" ) >= 0; }
    
    /// <summary>
    /// The Holds family nests by kind: BOOL within the integer kinds, which also take DATE, TIME
    /// and ENUM; those within the reals; those within the decimals; and the decimals, strings,
    /// OBJECT, QUEST and ANY within HoldsAny. bCanBeArray false also requires a non-array.
    /// </summary>
    public bool HoldsBool( bool bCanBeArray )
    {
      if ( m_oResolvedName == null )
      {
        CASTElement e = ResolvedElement;
      }
      return ( bCanBeArray || m_iDimensions == 0 ) && m_eInternalType == EClarType.BOOL;
    }

    public bool HoldsInt( bool bCanBeArray )
    {
      if ( m_oResolvedName == null )
      {
        CASTElement e = ResolvedElement;
      }
      return ( bCanBeArray || m_iDimensions == 0 ) && ( HoldsBool( true )
        || m_eInternalType == EClarType.SBYTE || m_eInternalType == EClarType.BYTE
        || m_eInternalType == EClarType.SHORT || m_eInternalType == EClarType.USHORT
        || m_eInternalType == EClarType.SIGNED || m_eInternalType == EClarType.UNSIGNED
        || m_eInternalType == EClarType.LONG || m_eInternalType == EClarType.ULONG
        || m_eInternalType == EClarType.DATE || m_eInternalType == EClarType.TIME
        || m_eInternalType == EClarType.ENUM );
    }

    public bool IsReal()
    {
      if ( m_oResolvedName == null )
      {
        CASTElement e = ResolvedElement;
      }
      return m_eInternalType == EClarType.SREAL || m_eInternalType == EClarType.REAL
        || m_eInternalType == EClarType.BFLOAT4 || m_eInternalType == EClarType.BFLOAT8;
    }

    public bool HoldsReal( bool bCanBeArray )
    {
      if ( m_oResolvedName == null )
      {
        CASTElement e = ResolvedElement;
      }
      return ( bCanBeArray || m_iDimensions == 0 ) && ( HoldsInt( true ) || IsReal() );
    }

    public bool HoldsDecimal( bool bCanBeArray )
    {
      if ( m_oResolvedName == null )
      {
        CASTElement e = ResolvedElement;
      }
      return ( bCanBeArray || m_iDimensions == 0 ) && ( HoldsReal( true ) || m_eInternalType == EClarType.DECIMAL
        || m_eInternalType == EClarType.PDECIMAL || m_eInternalType == EClarType.CLADECIMAL );
    }

    /// <summary>
    /// MEMO counts as a Clarion string; BLOB does not.
    /// </summary>
    public bool IsClaString()
    {
      if ( m_oResolvedName == null )
      {
        CASTElement e = ResolvedElement;
      }
      return m_eInternalType == EClarType.CLASTRING || m_eInternalType == EClarType.ASTRING
        || m_eInternalType == EClarType.CSTRING || m_eInternalType == EClarType.PSTRING
        || m_eInternalType == EClarType.MEMO;
    }

    public bool HoldsClaString( bool bCanBeArray )
    {
      if ( m_oResolvedName == null )
      {
        CASTElement e = ResolvedElement;
      }
      // NULL and PICTURE also count as holding a Clarion string.
      return ( bCanBeArray || m_iDimensions == 0 ) && ( IsClaString() || m_eInternalType == EClarType.NULL || m_eInternalType == EClarType.PICTURE || m_eInternalType == EClarType.MEMO );
    }

    public bool HoldsClaStringOrBlob( bool bCanBeArray )
    {
      if ( m_oResolvedName == null )
      {
        CASTElement e = ResolvedElement;
      }
      // Adds BLOB to the Clarion string kinds.
      return ( bCanBeArray || m_iDimensions == 0 ) && ( HoldsClaString( bCanBeArray ) || m_eInternalType == EClarType.BLOB );
    }

    public bool HoldsString( bool bCanBeArray )
    {
      if ( m_oResolvedName == null )
      {
        CASTElement e = ResolvedElement;
      }
      // Adds CHAR and the .NET STRING kind to the Clarion strings.
      return ( bCanBeArray || m_iDimensions == 0 ) && ( HoldsClaString( true ) 
        || m_eInternalType == EClarType.CHAR || m_eInternalType == EClarType.STRING 
        );
    }

    public bool HoldsAny( bool bCanBeArray )
    {
      if ( m_oResolvedName == null )
      {
        CASTElement e = ResolvedElement;
      }
      return ( bCanBeArray || m_iDimensions == 0 ) && ( HoldsDecimal( true ) || HoldsString( true ) || m_eInternalType == EClarType.OBJECT || m_eInternalType == EClarType.QUEST || m_eInternalType == EClarType.ANY );
    }

    /// <summary>
    /// True for non-array types holding any value, for serializable groups that are not files or
    /// control containers, and for types named as the GROUP or QUEUE runtime class.
    /// </summary>
    public bool HoldsIntegral()
    {
      CASTGroupDecl group = ResolvedDecl as CASTGroupDecl;
      bool bRes = HoldsAny( false ) || ( group != null && group.IsSerializable() && !( group is CASTFileDecl ) && !( group is CASTControlContainerDecl ) );
      if ( !bRes && ResolvedDecl != null )
      {
        string s = ResolvedDecl.FullName;
        bRes = s.Equals( m_strTYPE_GROUP, StringComparison.CurrentCultureIgnoreCase ) || s.Equals( m_strTYPE_QUEUE, StringComparison.CurrentCultureIgnoreCase );
      }
      return bRes;
    }

    public bool HoldsNonArray()
    {
      return m_iDimensions == 0;
    }

    /// <summary>
    /// Both lookups are set membership tests on the shared tables.
    /// </summary>
    public static bool IsLegacyInitType( EClarType eType )
    { 
      return m_htClaLegacyInitTypes.ContainsKey( eType );
    }

    public static bool IsClaValueType( EClarType eType )
    {
      return m_htClaValueTypes.ContainsKey( eType );
    }

    /// <summary>
    /// Runtime class of a kind from this thread's cache; null when the kind has no class or the
    /// cache does not hold it.
    /// </summary>
    public static CASTDeclaration GetResolvedCachedType( EClarType eType )
    {
      object oDecl = null;
      object sTypeName = m_htETypesToSysTypes[eType];
      if ( sTypeName != null )
      {
        oDecl = GetResolvedCachedType( ( string )sTypeName );
      }

      if ( oDecl != null ) return ( CASTDeclaration ) oDecl;
      return null;
    }

    /// <summary>
    /// A null name or no cache on this thread gives null.
    /// </summary>
    public static CASTDeclaration GetResolvedCachedType( string strType )
    {
      if ( strType == null || m_htCachedResolvedTypes == null ) return null;
      object oDecl = m_htCachedResolvedTypes[CLexAnalyzer.GetID( strType ).NameUp];
      if ( oDecl != null ) return ( CASTDeclaration ) oDecl;
      return null;
    }

    /// <summary>
    /// Clarion keyword to cached declaration, e.g. "long" to the class cached for LONG; unknown
    /// keywords give null.
    /// </summary>
    public static CASTDeclaration GetResolvedBasicType( string strType )
    {
      object oType = m_htENamesToETypes[CLexAnalyzer.GetID( strType ).NameUp];
      if ( oType != null ) return GetResolvedCachedType( ( EClarType ) oType );
      return null;
    }

    /// <summary>
    /// Runtime name to kind through the reverse map; unknown names give NA. Example: "System.Int16"
    /// gives SHORT.
    /// </summary>
    public static EClarType GetInternalTypeByName( string strType )
    {
      object oType = m_htSysTypesToETypes[CLexAnalyzer.GetID( strType ).NameUp];
      if ( oType == null ) return EClarType.NA;
      return ( EClarType ) oType;
    }

    /// <summary>
    /// Orders by GetTypeName text; a null other returns -1.
    /// </summary>
    public int CompareTo( object obj )
    {
      CASTType other = (CASTType) obj;
      if ( other == null )
        return -1;
      int res = GetTypeName().CompareTo( other.GetTypeName() );
      if ( res != 0 )
        return res;
      return 0;
    }
    #endregion

  }
}
