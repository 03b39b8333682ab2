/*
 * Maps a file's driver name to the object that runs its file operations, and declares the abstract
 * base for drivers. A static table built from EDrvType turns upper-case names into enum values.
 * GetDriver and RTL then choose the legacy runtime driver or the managed driver, depending on
 * whether a native driver library sits beside the program. Each file, view, key, BLOB, transaction
 * and BIND operation is a virtual method that throws UnsupportedFileDriverFunctionEx here, so a
 * derived driver overrides only what it supports. ParseExpr rewrites a filter expression, turning
 * names bound in the newest BIND scope into call forms.
 */
using System;
using System.Collections;

namespace Clarion.Driver
{
/// <summary>
/// Instances come from derived types; the static members below decide which one serves a given file
/// or a call that names no file.
/// </summary>
public abstract class CDriver : __Cla_Class
{
// ----------------------------------------------------------------------------
// static fields and methods
// ----------------------------------------------------------------------------
// upper-case name of Driver as text to returned enum constant
protected static Hashtable  m_htDrvNames;

//----------------------------------------------------------------------
static CDriver()
{
    // Keys are the enum member names exactly as declared, all upper case, so every lookup
    // upper-cases the caller's name first; values are the boxed EDrvType members.
    m_htDrvNames = new Hashtable();
    // Starting after _BEGIN_ and stopping before _END_ registers only the real driver members, so
    // a member added between the two sentinels becomes a valid name with no other change to this
    // constructor.
    for (EDrvType eDrvType = EDrvType._BEGIN_ + 1; eDrvType < EDrvType._END_; eDrvType++)
        m_htDrvNames[eDrvType.ToString()] = eDrvType;
}

// ----------------------------------------------------------------------------
// if sName is valid Driver name, return true
public static bool IsValidName (string sDrvName)
{
    // Matching ignores case because the argument is upper-cased, e.g. "TopSpeed" finds TOPSPEED; a
    // null argument throws NullReferenceException from ToUpper rather than returning false.
    return(m_htDrvNames.ContainsKey(sDrvName.ToUpper()));
}// IsValidName

// ----------------------------------------------------------------------------
// pick driver instance based on sDrvName of the given CFile instance
public static unsafe CDriver GetDriver (CFile o)
{
    // Stays null when the native library is present, which sends control to the CLegacy.RTL
    // fallback below.
    CDriver Drv = null;
    // Builds a string from the file's DrvName and upper-cases it to match the table keys.
    string sDrvName = new String(o.DrvName).ToUpper();
    // For a name that is not in the table the indexer yields null, and unboxing that null to
    // EDrvType throws NullReferenceException; IsValidName tells beforehand whether this lookup
    // will succeed.
    EDrvType eDrv = (EDrvType) m_htDrvNames[sDrvName];

    // Without the native driver library every file driver name is served by the managed
    // driver; with it, the instance returned is CLegacy.RTL.
    bool bNative = NativeLibraryPresent;
    // The case list names all 18 members between the sentinels, so for any registered name the
    // outcome depends only on bNative; a member added to EDrvType but not listed here would get
    // CLegacy.RTL even without the native library.
    switch (eDrv)
    {
        case EDrvType.ASCII:
        case EDrvType.BASIC:
        case EDrvType.BTRIEVE:
        case EDrvType.CLARION:
        case EDrvType.CLIPPER:
        case EDrvType.DBASE3:
        case EDrvType.DBASE4:
        case EDrvType.DCTFORMAT:
        case EDrvType.DOS:
        case EDrvType.FOXPRO:
        case EDrvType.TOPSPEED:
        case EDrvType.MSSQL:
        case EDrvType.MEMORY:
        case EDrvType.ODBC:
        case EDrvType.ORACLE:
        case EDrvType.SCALABLE:
        case EDrvType.SQLANYWHERE:
        case EDrvType.SQLITE:
            if (!bNative)
                Drv = ClaManagedDriver.Instance;
            break;
    }

    // Reached both when the native library is present and for any enum value the switch does not
    // list.
    if (Drv == null)
        Drv = CLegacy.RTL;

    return Drv;

}// GetDriver

// ----------------------------------------------------------------------------
// true when the native driver library sits beside the program (Windows only)
public static bool NativeLibraryPresent
{
    get
    {
        // Any platform other than Win32NT reports no native library without touching the disk, so
        // GetDriver and RTL pick the managed driver there.
        if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            return false;
        // The check runs again on every read of the property; ApplicationBase is the directory the
        // application domain was set up from, not the current working directory.
        string baseDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        // Finding any one of the three library files is enough to report true.
        return System.IO.File.Exists(System.IO.Path.Combine(baseDir, "ClarionDrv.dll"))
            || System.IO.File.Exists(System.IO.Path.Combine(baseDir, "ClaIde.dll"))
            || System.IO.File.Exists(System.IO.Path.Combine(baseDir, "ClarionDrvRW.dll"));
    }
}// NativeLibraryPresent

// ----------------------------------------------------------------------------
// the driver for the calls that name no file: transactions, BIND and EVALUATE
public static CDriver RTL
{
    get
    {
        // Uses the same test as GetDriver, so calls that name no file go to the same driver family
        // that file calls use.
        if (NativeLibraryPresent)
            return CLegacy.RTL;
        return ClaManagedDriver.Instance;
    }
}// RTL

// ----------------------------------------------------------------------------
// BIND a name to a variable, an array or a procedure
public static void Bind (string sName, object o)
{
    // Forwards with no file; the base Bind(string, object, CFile) throws, so this succeeds only
    // when the driver RTL returns overrides it.
    RTL.Bind(sName, o, null);
}// Bind

// ----------------------------------------------------------------------------
// instance fields and methods
// ----------------------------------------------------------------------------
// associate argument with the actual arguments
protected class BindVal
{
    /// <summary>
    /// The bound object; ParseExpr reads only this field, treating a string as an expression to
    /// substitute, an Array as subscripted, a MethodInfo as callable, and anything else as a plain
    /// variable.
    /// </summary>
    public  object  m_o;
    public  CFile   m_p;
    public  char    m_t;

    //------------------------------------------------------------------
    public BindVal (object o, CFile p, char t)
    {
        m_o  = o;
        m_p  = p;
        m_t  = t;
    }
}// class BindVal


//------------------------------------------------------------------------------
protected enum EDrvType: int
{
    // beginning delimiter (unused)
    _BEGIN_,

    // add all CFileDrivers derivatives in alphabetical order
    ASCII,
    BASIC,
    BTRIEVE,
    CLARION,
    CLIPPER,
    DBASE3,
    DBASE4,
    DCTFORMAT,
    DOS,
    FOXPRO,
    TOPSPEED,
    MSSQL,
    MEMORY,
    ODBC,
    ORACLE,
    SCALABLE,
    SQLANYWHERE,
    SQLITE,

    // end delimiter
    _END_
}// enum EDrvType

// ----------------------------------------------------------------------------
// class CDriver
// ----------------------------------------------------------------------------
// copy a string into a zero-terminated byte buffer
public unsafe void StrCopy (sbyte* p, string s) 
{
    // Each character is narrowed to its low 8 bits, so only single-byte text copies unchanged; the
    // caller's buffer must hold s.Length + 1 bytes, e.g. "AB" writes 0x41, 0x42, 0x00.
    int i = 0;
    int iLen = s.Length;
    for (; i < iLen; i++)
    {
        *p = (sbyte)s[i];
        p++;
    }// for i

    // The terminator goes right after the last character; an empty string writes only the single 0
    // byte.
    sbyte* temp = p;
    p++;
    *temp = 0;

}// StrCopy

// ----------------------------------------------------------------------------
// convert a filter expr to virtual machine statement special cased to Clarion
public string ParseExpr (string e, Hashtable Parsed, ArrayList arrBinds)
{
    // At most one of bIden and bStr is set at a time; j marks the first character not yet copied
    // to sResult, so text between tokens is copied lazily when the next token starts or the input
    // ends.
    bool    bIden = false;    // variable is being formed
    bool    bStr  = false;    // string is being formed
    BindVal pVal;

    object  o;
    string  sIden;
    string  sExpr;
    // Quoted strings and unbound words are copied unchanged, bound names are replaced, and other
    // characters pass through as found; arrBinds must hold at least one scope table, and only its
    // last one is searched, so a name bound only in an earlier scope stays unreplaced.
    string  sResult = string.Empty;

    // get lastmost dictionary
    Hashtable hastVars = (Hashtable) arrBinds[arrBinds.Count - 1];

    // Parsed holds the expression texts being expanded further up the recursion; a fresh set is
    // made for the outermost call and the same set is passed down to each nested call.
    if (Parsed == null)
        Parsed = new Hashtable();

    int i = 0; // i is scanning index of e, j indexes tokens
    int j = 0;
    int n = e.Length;

    for (; i < n; i++)
    {
        if (bStr)
        {
            // A quote while inside a string closes it, and the whole literal from the opening
            // quote through this one is copied, so words inside quotes are never looked up; a
            // doubled quote closes and at once reopens, which still copies the same text.
            if (e[i] == '\'')
            {
                sResult += e.Substring(j, i - j + 1);
                j = i + 1;
                bStr = false;
            }
        } else 
        {
            if (bIden)
            {
                // A colon is allowed inside a name but cannot start one, so a prefixed label such
                // as PRE:FIELD is looked up as a single name.
                if (char.IsLetterOrDigit(e[i]) || e[i] == '_' || e[i] == ':')
                    continue;

                // Upper-casing makes lookup case-insensitive only when the scope table's keys are
                // upper case; an unbound name is copied below in its original case.
                sIden = e.Substring(j, i - j).ToUpper();
                if (hastVars.Contains(sIden))
                {
                    pVal = (BindVal) hastVars[sIden];
                    o    = pVal.m_o;

                    // substitution operator
                    if (o.GetType() == typeof(string))
                    {
                        // A string value is an expression bound to the name; it is parsed
                        // recursively against the same scope and its result replaces the name.
                        sExpr = (string) o;
                        // Keyed by the expression text, this check stops a cycle: if the same text
                        // is already being expanded, nothing is appended for this occurrence;
                        // removing the key after the call lets a later, non-nested use expand
                        // again.
                        if (!Parsed.Contains(sExpr))
                        {
                            Parsed.Add(sExpr, sExpr);
                            sIden = ParseExpr(sExpr, Parsed, arrBinds);
                            Parsed.Remove(sExpr);
                            sResult += sIden;
                        }
                    } else 
                    // instance variable, array, or function
                    {
                        // Non-string values become a call form that repeats the name as a quoted
                        // argument, e.g. X bound to a plain variable yields X('X').
                        sResult = sResult + sIden + "('" + sIden;
                        pVal = (BindVal) hastVars[sIden];
                        // For an Array the subscript becomes the second argument: with A bound to
                        // an array, A[2]>0 gives A('A',2)>0; the subscript text is copied as
                        // written, without looking up names inside it.
                        if (pVal.m_o.GetType().IsSubclassOf(typeof(Array)))
                        {
                            sResult += "',";

                            // process opening square bracket
                            j = i;
                            // Moves i past the '[' when it is the next non-blank character;
                            // otherwise i stops on that character.
                            for (; i < n; i++)
                            {
                                if (!char.IsWhiteSpace(e[i]))
                                {
                                    if (e[i] != '[')
                                        break;
                                    i++;
                                    break;
                                }
                            }// for i

                            // process value
                            j++;
                            // i stops on the closing bracket, or at the end of input when there is
                            // none.
                            for (; i < n; i++)
                            {
                                if (e[i] == ']')
                                    break;
                            }// for i

                            // j is the name's end plus one, which is the first subscript character
                            // when '[' directly follows the name.
                            sResult += e.Substring(j, i - j);
                            sResult += ")";
                            // Steps over ']' so it is not copied again as pending text.
                            i++;
                        } else
                        // user-defined function
                        if (pVal.m_o is System.Reflection.MethodInfo)
                        {
                            // For a MethodInfo only the name and the opening parenthesis are
                            // consumed; the arguments and the closing ')' remain in the input and
                            // are scanned as ordinary text, so bound names inside them are
                            // replaced too, e.g. F(1) becomes F('F',1).
                            sResult += "',";

                            // process opening parenthesis
                            j = i;
                            // The blanks and '(' skipped here are dropped from the output, because
                            // j is reset to i afterwards.
                            for (; i < n; i++)
                            {
                                if (!char.IsWhiteSpace(e[i]))
                                {
                                    if (e[i] != '(')
                                        break;
                                    i++;
                                    break;
                                }
                            }// for i
                        }// if m_o is MethodInfo
                        else
                            sResult += ("')");

                    }// if (o.GetType() == typeof(string))
                } else
                    sResult += e.Substring(j, i - j);

                // Resetting j to i drops what the branches above consumed; the character at i is
                // not consumed yet and is examined by the checks that follow in this same pass.
                j = i;
                bIden = false;
            }// if bIden

            // prev loop may have walked to the end
            if (i >= n)
                break;
            else
            if (e[i] == '\'')
            {
                // Opening quote: pending text is flushed and j points at the quote, so the whole
                // literal is copied when it closes.
                sResult += e.Substring(j, i - j);
                j = i;
                bStr = true;
            } else                
            if (char.IsLetterOrDigit(e[i]) || e[i] == '_')
            {
                // Letters, digits and underscore start a token, so numeric literals also go
                // through lookup and are copied unchanged unless a name with that spelling is
                // bound.
                sResult += e.Substring(j, i - j);
                j = i;
                bIden = true;
            }

        }// if not bStr
    }// for i

    // Input ended inside a name, so no terminating character triggered the handling in the loop;
    // the same substitution is repeated here.
    if (bIden)
    {
        sIden = e.Substring(j, i - j).ToUpper();
        if (hastVars.Contains(sIden))
        {
            pVal = (BindVal) hastVars[sIden];
            o    = pVal.m_o;
            if (o.GetType() == typeof(string))
            {
                sExpr = (string) o;
                // Same cycle guard as in the loop: an expression already being expanded
                // contributes nothing.
                if (!Parsed.Contains(sExpr))
                {
                    Parsed.Add(sExpr, sExpr);
                    sIden = ParseExpr(sExpr, Parsed, arrBinds);
                    Parsed.Remove(sExpr);
                    sResult += sIden;
                }
            } else 
            // instance variable, array, or function
            {
                sResult = sResult + sIden + "('" + sIden;
                pVal = (BindVal) hastVars[sIden];
                if (pVal.m_o.GetType().IsSubclassOf(typeof(Array)))
                {
                    sResult += "',";
                    j = i;

                    // process opening square bracket
                    for (; i < n; i++)
                    {
                        if (!char.IsWhiteSpace(e[i]))
                        {
                            if (e[i] != '[')
                                break;
                            i++;
                            break;
                        }
                    }// for i

                    // process value
                    j++;
                    for (; i < n; i++)
                    {
                        if (e[i] == ']')
                            break;
                    }// for i

                    sResult += e.Substring(j, i - j);
                    sResult += ")";
                    i++;
                } else        
                // user-defined function
                if (pVal.m_o is System.Reflection.MethodInfo)
                {
                    sResult += "',";
                    j = i;

                    // process opening parenthesis
                    for (; i < n; i++)
                    {
                        if (!char.IsWhiteSpace(e[i]))
                        {
                            if (e[i] != '(')
                                break;
                            i++;
                            break;
                        }
                    }// for i
                }// if m_o is MethodInfo
                else
                    sResult += ("')");

            }// if (o.GetType() == typeof(string))
        } else
            sResult += e.Substring(j, i - j);
    } else
        sResult += e.Substring(j, i - j);

    // By here the text after the last token has been appended, including an unterminated quoted
    // string, which is copied as it stands.
    return sResult;

}// ParseExpr

// ----------------------------------------------------------------------------
// perform file system function on a CFile instance
// ----------------------------------------------------------------------------
public virtual void Add (CFile o)
{
    // From here on each operation throws UnsupportedFileDriverFunctionEx carrying its own eClaOp
    // code; a driver overrides the ones it implements, and the code in the exception identifies
    // the operation that was not overridden.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ADD);
}// Add

// ----------------------------------------------------------------------------
public virtual void Add (CFile o, int Length)
{
    // Overloads mostly report distinct codes, such as ADD and ADDlen, so the exception also shows
    // which overload was reached.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ADDlen);
}// Add

// ----------------------------------------------------------------------------
public virtual void Append (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.APPEND);
}// Append

// ----------------------------------------------------------------------------
public virtual void Append (CFile o, int Length)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.APPENDlen);
}// Append

// ----------------------------------------------------------------------------
public virtual void Bind (CFile o)
{
    // Differs from the static Bind(string, object) and the instance Bind(string, object, CFile)
    // only by parameters, and reports the BINDfile code.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BINDfile);
}// Bind

// ----------------------------------------------------------------------------
public virtual void BindPre (CFile o, string sPreName, int nField)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BINDpre);
}// BindPre

// ----------------------------------------------------------------------------
public virtual int Bof (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BOF);
}// Bof

// ----------------------------------------------------------------------------
public virtual object BlobGetProperty
    (CFile o, int     nBlob, PROP nProp, int nIndex)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BLOB_GETPROPERTY);
}// BlobGetProperty

// ----------------------------------------------------------------------------
public virtual void BlobSetProperty
    (CFile o, int     nBlob, PROP nProp, int nIndex, object obj)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BLOB_SETPROPERTY);
}// BlobSetProperty

// ----------------------------------------------------------------------------
public virtual int BlobSize (CFile o, int     nBlob)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BLOB_SIZE);
}// BlobSize

// ----------------------------------------------------------------------------
public virtual void BlobTake
    (CFile o, int     nBlob, int iIndexBegin, int iIndexEnd, byte[] arrBytes)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BLOB_TAKE);
}// BlobTake

// ----------------------------------------------------------------------------
public virtual object BlobYield
    (CFile o, int     nBlob, int iIndexBegin, int iIndexEnd, ref int nLen)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BLOB_YIELD);
}// BlobYield


// ----------------------------------------------------------------------------
public virtual void Buffer (CFile o, int aBufSize, int nBehind, int nAhead, int nTimeout)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BUFFER);
}// Buffer

// ----------------------------------------------------------------------------
public virtual void Buffer (CView o, int aBufSize, int nBehind, int nAhead, int nTimeout)
{
    // View overloads take CView and report the View-prefixed codes.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewBUFFER);
}// Buffer

// ----------------------------------------------------------------------------
public virtual void Build (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BUILD) ;
}// Build

// ----------------------------------------------------------------------------
public virtual void Build (CFile o, CKey pKey)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BUILDkey) ;
}// Build

// ----------------------------------------------------------------------------
public virtual void Build (CFile o, CKey pKey, string sComponents)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BUILDdyn) ;
}// Build

// ----------------------------------------------------------------------------
public virtual void Build (CFile o, CKey pKey, string sComponents, string sFilter)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BUILDdynfilter) ;
}// Build

// ----------------------------------------------------------------------------
public virtual int Bytes (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BYTES);
}// Bytes

// ----------------------------------------------------------------------------
public virtual void Clear (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.CLEARfile);
}// Clear

// ----------------------------------------------------------------------------
public virtual void ClearRec (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.CLEARrec);
}// ClearRec

// ----------------------------------------------------------------------------
public virtual void Close (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.CLOSE);
}// Close

// ----------------------------------------------------------------------------
public virtual void Close (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewCLOSE);
}// Close

// ----------------------------------------------------------------------------
public virtual void Copy (CFile o, string sNewFile)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.COPY);
}// Copy

// ----------------------------------------------------------------------------
public virtual void Create (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.CREATE);
}// Create

// ----------------------------------------------------------------------------
public virtual void Delete (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.DELETEfile);
}// Delete

// ----------------------------------------------------------------------------
public virtual void Delete (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewDELETE);
}// Delete

// ----------------------------------------------------------------------------
public virtual void Destroy (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.DESTROY);
}// Destroy


// ----------------------------------------------------------------------------
// ----------------------------------------------------------------------------
public virtual int Duplicate (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.DUPLICATE);
}// Duplicate

// ----------------------------------------------------------------------------
public virtual int Duplicate (CFile o, CKey pKey)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.DUPLICATEkey);
}// Duplicate

// ----------------------------------------------------------------------------
public virtual void Empty (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.EMPTY);
}// Empty

// ----------------------------------------------------------------------------
public virtual int Eof (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.EOFfile);
}// Eof

// ----------------------------------------------------------------------------
public virtual void Flush (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.FLUSH);
}// Flush

// ----------------------------------------------------------------------------
public virtual void Flush (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewFLUSH);
}// Flush
// ----------------------------------------------------------------------------
public virtual void FreeState (CFile o, int nSavedState)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.FREESTATE);
}// FreeState
// ----------------------------------------------------------------------------
public virtual void Get (CFile o, CKey pKey)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.GET);
}// Get

// ----------------------------------------------------------------------------
public virtual void Get (CFile o, int nPtr)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.GETptr);
}// Get

// ----------------------------------------------------------------------------
public virtual void Get (CFile o, int nPtr, int nLen)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.GETptrlen);
}// Get

// ----------------------------------------------------------------------------
public virtual void Get (CFile o, CKey pKey, uint nPtr)
{
    // This overload takes the pointer as uint, while Get(CFile, int) takes it as int.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.GETkeyptr);
}// Get

// ----------------------------------------------------------------------------
public virtual string GetNulls (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.GETNULLS);
}// GetNulls

//-----------------------------------------------------------------------------
public virtual object GetProperty(CFile o, PROP nProp, int nIndex)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.GET_PROPERTY);
}// GetProperty

//-----------------------------------------------------------------------------
public virtual object GetProperty(CView o, PROP nProp, int nIndex)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewGET_PROPERTY);
}// GetProperty

//-----------------------------------------------------------------------------
public virtual object GetKeyProperty(CFile o, CKey pKey, PROP nProp, int nIndex)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.KEY_GET_PROPERTY);
}// GetKeyProperty


// ----------------------------------------------------------------------------
public virtual int GetState (CFile o, bool bSaveBlob)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.GETSTATE);
}// GetState

// ----------------------------------------------------------------------------
public virtual void Hold (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.HOLD);
}// Hold

// ----------------------------------------------------------------------------
public virtual void Hold (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewHOLD);
}// Hold

// ----------------------------------------------------------------------------
public virtual void Hold (CFile o, int nSeconds)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.HOLDsec);
}// Hold

// ----------------------------------------------------------------------------
public virtual void Hold (CView o, int nSeconds)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewHOLDsec);
}// Hold

// ----------------------------------------------------------------------------
public virtual void Lock (CFile o, int nSeconds)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.LOCKsec);
}// Lock

// ----------------------------------------------------------------------------
public virtual void Logout (int nTimeout)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.LOGOUT);
}// Logout

// ----------------------------------------------------------------------------
public virtual void Logout (int nTimeout, params CFile[] Files)
{
    // Both Logout overloads report the same LOGOUT code, so the exception does not show whether a
    // file list was given.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.LOGOUT);
}// Logout

// ----------------------------------------------------------------------------
// transactions and the BIND/EVALUATE scopes
// ----------------------------------------------------------------------------
public virtual void Commit ()
{
    // These take no file; static Bind reaches its counterpart through RTL, so the RTL driver is
    // the one that has to override them.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.COMMIT);
}// Commit

// ----------------------------------------------------------------------------
public virtual void Rollback ()
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ROLLBACK);
}// Rollback

// ----------------------------------------------------------------------------
public virtual void Bind (string i, object o, CFile pFile)
{
    // The three-argument form is the one static Bind calls, with pFile null.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BIND);
}// Bind

// ----------------------------------------------------------------------------
public virtual void BindExpression (string s, string e)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.BINDexpr);
}// BindExpression

// ----------------------------------------------------------------------------
public virtual string Evaluate (string e)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.EVALUATE);
}// Evaluate

// ----------------------------------------------------------------------------
public virtual void PopBind ()
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.POPBIND);
}// PopBind

// ----------------------------------------------------------------------------
public virtual void PushBind (int nCopy)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.PUSHBIND);
}// PushBind

// ----------------------------------------------------------------------------
public virtual void Unbind ()
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.UNBIND);
}// Unbind

// ----------------------------------------------------------------------------
public virtual void Unbind (string s)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.UNBINDname);
}// Unbind

// ----------------------------------------------------------------------------
public virtual string Name (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.NAME);
}// Name

// ----------------------------------------------------------------------------
public virtual void Next (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.NEXT);
}// Next

// ----------------------------------------------------------------------------
public virtual void Next (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewNEXT);
}// Next

// ----------------------------------------------------------------------------
public virtual void NoMemo (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.NOMEMO);
}// NoMemo

// ----------------------------------------------------------------------------
public virtual bool Null (CFile o, int nFld)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.NULLfile);
}// Null

// ----------------------------------------------------------------------------
public virtual void Open (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewOPEN);
}// Open

// ----------------------------------------------------------------------------
public virtual void Open (CFile o, uint nMode)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.OPEN);
}// Open

// ----------------------------------------------------------------------------
public virtual void Pack (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.PACK);
}// Pack

// ----------------------------------------------------------------------------
public virtual int Pointer (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.POINTER);
}// Pointer

// ----------------------------------------------------------------------------
public virtual int Pointer (CFile o, CKey pKey)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.POINTERkey);
}// Pointer

// ----------------------------------------------------------------------------
public virtual ClaString Position (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.POSITION);
}// Position

// ----------------------------------------------------------------------------
public virtual ClaString Position (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewPOSITION);
}// Position
// ----------------------------------------------------------------------------
public virtual ClaString Position (CFile o, CKey pKey)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.POSITIONkey);
}// Position

// ----------------------------------------------------------------------------
public virtual void Previous (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.PREVIOUS);
}// Previous
// ----------------------------------------------------------------------------
public virtual void Previous (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewPREVIOUS);
}// Previous

// ----------------------------------------------------------------------------
public virtual void Put (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.PUT);
}// Put

// ----------------------------------------------------------------------------
public virtual void Put (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewPUT);
}// Put

// ----------------------------------------------------------------------------
public virtual void Put (CFile o, int nPtr)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.PUTptr);
}// Put

// ----------------------------------------------------------------------------
public virtual void Put (CFile o, int nPtr, int nLen)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.PUTptrlen);
}// Put

// ----------------------------------------------------------------------------
public virtual int Records (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.RECORDS);
}// Records

// ----------------------------------------------------------------------------
public virtual uint Records(CView o)
{
    // The view form returns uint, unlike the int of the file forms.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewRECORDS);
}// Records

// ----------------------------------------------------------------------------
public virtual int Records (CFile o, CKey pKey)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.RECORDSkey);
}// Records

// ----------------------------------------------------------------------------
public virtual void Reget (CFile o, ClaString sPosition)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.REGET);
}// Reget

// ----------------------------------------------------------------------------
public virtual void Reget (CView o, ClaString sPosition)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewREGET);
}// Reget

// ----------------------------------------------------------------------------
public virtual void Reget (CFile o, CKey pKey, ClaString sPosition)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.REGETkey);
}// Reget

// ----------------------------------------------------------------------------
public virtual void Release (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.RELEASE);
}// Release

// ----------------------------------------------------------------------------
public virtual void Release (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewRELEASE);
}// Release

// ----------------------------------------------------------------------------
public virtual void Remove (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.REMOVE);
}// Remove

// ----------------------------------------------------------------------------
public virtual void Rename (CFile o, string sNewFile)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.RENAME);
}// Rename

// ----------------------------------------------------------------------------
public virtual void Reset (CView v, CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewRESETfile);
}// Reset

// ----------------------------------------------------------------------------
public virtual void Reset (CFile o, ClaString sPosition)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.RESET);
}// Reset

// ----------------------------------------------------------------------------
public virtual void Reset (CView o, ClaString sPosition)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewRESET);
}// Reset

// ----------------------------------------------------------------------------
public virtual void Reset (CFile o, CKey pKey, ClaString sPosition)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.RESETkey);
}// Reset

// ----------------------------------------------------------------------------
public virtual void RestoreState (CFile o, int nSavedState, bool bRestore)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.RESTORESTATE);
}// RestoreState

// ----------------------------------------------------------------------------
public virtual string Send (CFile o, string sMessage)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SEND);
}// Send

// ----------------------------------------------------------------------------
public virtual void Set (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SET);
}// Set

// ----------------------------------------------------------------------------
public virtual void Set (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewSET);
}// Set
// ----------------------------------------------------------------------------
public virtual void Set (CView o, int nNumber)
{
    // Reports the same ViewSET code as Set(CView), so the exception does not tell the two apart.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewSET);
}// Set
// ----------------------------------------------------------------------------
public virtual  void Set (CFile o, CKey pKey)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SETfilekey) ;
}// Set

// ----------------------------------------------------------------------------
public virtual  void Set (CFile o, int nPtr)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SETfileptr) ;
}// Set

// ----------------------------------------------------------------------------
public virtual void SetKey (CFile o, CKey pKey)
{
    // Takes the same parameters as Set(CFile, CKey) but reports SETkey rather than SETfilekey.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SETkey);
}// SetKey

// ----------------------------------------------------------------------------
public virtual void Set (CFile o, CKey pKey, CKey pKey2)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SETkeykey);
}// Set

// ----------------------------------------------------------------------------
public virtual  void Set (CFile o, CKey pKey, CKey pKey2, uint nPtr)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SETkeykeyptr) ;
}// Set

// ----------------------------------------------------------------------------
public virtual  void Set (CFile o, CKey pKey, uint nPtr)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SETkeyptr) ;
}// Set

// ----------------------------------------------------------------------------
public virtual void SetNoNull (CFile o, int nFld)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SETNONULL);
}// SetNoNull

// ----------------------------------------------------------------------------
public virtual void SetNull (CFile o, int nFld)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SETNULL);
}// SetNull

// ----------------------------------------------------------------------------
public virtual void SetNulls (CFile o, string sNullValue)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SETNULLS);
}// SetNulls

//-----------------------------------------------------------------------------
public virtual void SetProperty(CFile o, PROP nProp, ClaString sVal)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SET_PROPERTY);
}// SetProperty

//-----------------------------------------------------------------------------
public virtual void SetProperty(CFile o, PROP nProp, int nIndex, ClaString sVal)
{
    // Reports the same SET_PROPERTY code as the overload without nIndex.
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SET_PROPERTY);
}// SetProperty

//-----------------------------------------------------------------------------
public virtual void SetProperty(CView o, PROP nProp, int nIndex, ClaString sVal)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewSET_PROPERTY);
}// SetProperty

//-----------------------------------------------------------------------------
public virtual void SetKeyProperty(CFile o, CKey pKey, PROP nProp, int nIndex, ClaString sVal)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.KEY_SET_PROPERTY);
}// SetKeyProperty


// ----------------------------------------------------------------------------
public virtual void Share (CFile o, uint nMode)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SHARE);
}// Share

// ----------------------------------------------------------------------------
public virtual void Skip (CFile o, int nCount)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.SKIP);
}// Skip

// ----------------------------------------------------------------------------
public virtual void Skip (CView o, int nCount)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewSKIP);
}// Skip

// ----------------------------------------------------------------------------
public virtual void Stream (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.STREAM);
}// Stream

// ----------------------------------------------------------------------------
public virtual void Unlock (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.UNLOCK);
}// Unlock

// ----------------------------------------------------------------------------
public virtual void Watch (CFile o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.WATCH);
}// Watch

// ----------------------------------------------------------------------------
public virtual void Watch (CView o)
{
    throw new UnsupportedFileDriverFunctionEx(eClaOp.ViewWATCH);
}// Watch

}// class CDriver

}// namespace Clarion.Driver
