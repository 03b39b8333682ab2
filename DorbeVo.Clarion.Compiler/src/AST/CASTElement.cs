/*
 * Abstract base for syntax-tree elements that keeps each element's source position, parent link,
 * resolved target, owning class, attached comments and a 64-bit set of state flags. Name
 * resolution runs through the virtual ResolveNames, which ResolveNamesAndSubst wraps to record
 * substitutions and which the ResolvedElement getter may call lazily. Lookup, GetLambdaClass and
 * the CompileUnit, CurrentModule and CurrentNamespace properties all climb the parent chain, so
 * they only work once parent links are set by InitParent, ResolvedParent or ResolveNames.
 * GenLambdaClass builds CodeDOM closure classes, chaining each to its enclosing closure through a
 * public field.
 */
using System;
using System.Linq;
using System.Collections;
using System.CodeDom;
using System.IO;
using Clarion;
using ClarionCompiler.ASTCodeGenerator;

namespace ClarionCompiler.AST
{
  public abstract class CASTElement
  {
    /// <summary>
    /// Shared storage behind Pos, Reg and BodyReg; it may hold a plain position, a region or a body
    /// region, and the Reg and BodyReg getters widen it on the fly.
    /// </summary>
    protected CASTPosition       m_oPos;
    /// <summary>
    /// Parent link used by every upward walk; ResolveNames sets it only when it is still null,
    /// while InitParent and ResolvedParent overwrite it.
    /// </summary>
    protected CASTElement        m_oParent;
    /// <summary>
    /// Target found by name resolution; the ResolvedElement getter may replace a partial class with
    /// its partial parent here.
    /// </summary>
    protected CASTElement        m_oResolvedName;
    /// <summary>
    /// Class that contains this element; ResolveNames fills it only if it is still null.
    /// </summary>
    protected CASTClassDecl      m_oOwnerClass;
    /// <summary>
    /// Created on first read of Comments, so it stays null on elements that never get comments.
    /// </summary>
    protected ArrayList          m_arrComments;
    /// <summary>
    /// Packed EState bits read and written by the Boolean state properties with mask, set and clear
    /// operations.
    /// </summary>
    protected EState             m_iFlags;

    // State flags

    [FlagsAttribute]
    protected enum EState : ulong
    {
      /// <summary>
      /// Many names share one bit: AtAt, AddedTOR and FullyLoaded are all 0x200000, and Resolved is
      /// the only name on bit 0x1. Setting any name therefore makes every other name with the same
      /// value read as set on that element.
      /// </summary>
      AtAt                  = 0x0000000000200000,
      AutoDispose           = 0x0000800000000000,
      Abstract              = 0x0008000000000000,
      AddedTOR              = 0x0000000000200000,
      AddedTORProcDef       = 0x0000000000001000,
      Anonymous             = 0x0008000000000000,
      ApplyToInst           = 0x0000000000000100,
      AsClass               = 0x0000000000002000,
      AsDelegate            = 0x0000800000000000,
      AttrAllowMultiple     = 0x0000000000080000,
      AttrAssembly          = 0x0001000000000000,
      AttrFormat            = 0x1000000000000000,
      AttrInherited         = 0x0000000000100000,
      AttrNew               = 0x0004000000000000,
      AttrReturn            = 0x0002000000000000,
      AttrUse               = 0x0800000000000000,
      BeingAutoResolved     = 0x0000000000000002,
      Binary                = 0x0000000000020000,
      Bindable              = 0x0000000004000000,
      BuiltIn               = 0x0000000000000040,
      BuiltInDecl           = 0x0000000000000080,
      ByRef                 = 0x0000000000004000,
      CanBeGroup            = 0x0000000000000040,
      Captured              = 0x0020000000000000,
      Clastring             = 0x0000000000002000,
      Cloned                = 0x0000000000000004,
      DefaultAttribute      = 0x0000000000040000,
      Delegate              = 0x0000200000000000,
      Derived               = 0x0000000000008000,
      DllImport             = 0x0000000002000000,
      DllImportModule       = 0x0000000000000010,
      DotNetAttrAssignment  = 0x0000000000000080,
      DotNetStyle           = 0x0000000000000010,
      Dup                   = 0x0000000000080000,
      Duplicate             = 0x0000000000000400,
      DynamicString         = 0x0000000000008000,
      /// <summary>
      /// Zero value, so masking m_iFlags with it always gives 0 and a test against it never reads
      /// as true.
      /// </summary>
      Empty                 = 0x0000000000000000,
      Equate                = 0x0000000000000080,
      Extension             = 0x0000000000000010,
      External              = 0x0000000000002000,
      Final                 = 0x0000000000004000,
      FromAssignment        = 0x0000000000000040,
      FullyLoaded           = 0x0000000000200000,
      GeneratedName         = 0x0000000000004000,
      GetOnly               = 0x0000000100000000,
      Getter                = 0x0000080000000000,
      GlobalClass           = 0x0000000000010000,
      GlobalPrivate         = 0x0000000000000020,
      GlobalProc            = 0x0000000000040000,
      GroupComparator       = 0x0000000000400000,
      HasImplicitParent     = 0x0000000000400000,
      HasOptionalParams     = 0x0000000020000000,
      HasParams             = 0x0000400000000000,
      Implicit              = 0x0000000000000800,
      ImplicitInherited     = 0x0000000000001000,
      Incorrect             = 0x0000000000000020,
      Index                 = 0x0000000000100000,
      Inferred              = 0x0010000000000000,
      InFinally             = 0x0200000000000000,
      Inline                = 0x0000000000020000,
      InlineProcDef         = 0x0000000000004000,
      InlineCompatible      = 0x0000000200000000,
      Inner                 = 0x0000000000001000,
      Interface             = 0x0000000000800000,
      IsArrayParams         = 0x2000000000000000,
      IsArrayReference      = 0x0000000000000020,
      IsAttribute           = 0x0000000400000000,
      IsConstructor         = 0x0000020000000000,
      IsCreate              = 0x0000000010000000,
      IsDestructor          = 0x0000040000000000,
      IsEncrypt             = 0x0000000040000000,
      IsEnumerator          = 0x0100000000000000,
      IsGeneric             = 0x0000002000000000,
      IsGenericArg          = 0x0000020000000000,
      IsOem                 = 0x0000000080000000,
      IsOperator            = 0x0000800000000000,
      IsOptional            = 0x0000000000001000,
      IsOut                 = 0x0000000000008000,
      IsParams              = 0x0000000000002000,
      IsProcClass           = 0x0000008000000000,
      IsProgram             = 0x0000000000000010,
      IsReclaim             = 0x0000000020000000,
      IsRefCompatible       = 0x0000000000000200,
      IsReference           = 0x0000000000000010,
      IsStatic              = 0x0000000000000100,
      Like                  = 0x0000000000000100,
      LocalAssembly         = 0x0000004000000000,
      LocalDerivedMethod    = 0x0000000000008000,
      LocalLookup           = 0x0000000000001000,
      LocalStatic           = 0x0000000000004000,
      LookingDown           = 0x0000000000000020,
      Memo                  = 0x0000000000010000,
      NeedRealization       = 0x0000000001000000,
      NeedEncoding          = 0x4000000000000000,
      NetClass              = 0x0000000000040000,
      NoCase                = 0x0000000000040000,
      NonstaticForTypeUse   = 0x0000000000000020,
      NotSupported          = 0x0000000000000010,
      NotToBeResolved       = 0x0000000000000040,
      Obsolete              = 0x0080000000000000,
      ObsoleteError         = 0x0400000000000000,
      OLE                   = 0x0000000000000040,
      OffsetLoaded          = 0x0000000000020000,
      Opt                   = 0x0000000000020000,
      OutArg                = 0x0040000000000000,
      Primary               = 0x0000000000010000,
      ProcAttr              = 0x0000000000080000,
      Processed             = 0x0000000000000080,
      ProcSubst             = 0x0000010000000000,
      QueueSortFunc         = 0x0000000004000000,
      QueueSortKeys         = 0x0000000008000000,
      Record                = 0x0000000008000000,
      RefToDelegate         = 0x0000000000000020,
      Referenced            = 0x0000000000000040,
      ReferencedParam       = 0x0000000000010000,
      ReferencedVar         = 0x0000000000001000,
      ReplaceTOR            = 0x0000000000100000,
      ReportData            = 0x0000000080000000,
      Resolved              = 0x0000000000000001, // Declaration has been resolved.
      ResolvedExternal      = 0x0000000000000008,
      ResolvedOverloaded    = 0x0000000800000000,
      /// <summary>
      /// Uses the top bit, which fits because the enum's underlying type is ulong.
      /// </summary>
      Sealed                = 0x8000000000000000,
      Serializable          = 0x0000000001000000,
      SetCounter            = 0x0000000000010000,
      SetCounterCont        = 0x0000000010000000,
      SetOnly               = 0x0000001000000000,
      Setter                = 0x0000100000000000,
      StaticForInstanceUse  = 0x0000000000000010,
      Storeable             = 0x0000000002000000,
      Strict                = 0x0000000000000040,
      SysProperty           = 0x0000000000000040,
      Threaded              = 0x0000000000000040,
      TranslatedIntoClass   = 0x0000000010000000,
      TypeOnly              = 0x0000000000001000,
      UsedAsByRef           = 0x0000000000002000,
      UsedAsByRefParam      = 0x0000000000020000,
      Virtual               = 0x0000000000002000,
    }

    // Misc static values.

    private static System.String m_LambdaClassPrefix = "__CLA_LambdaClass_CLA_";
    /// <summary>
    /// Public and not read-only; GenLambdaClass uses it as the name of the field that links a
    /// nested closure to its enclosing closure.
    /// </summary>
    public static System.String m_LambdaOuter = "__CLA_Outer";
    /// <summary>
    /// Static counter shared by all elements; GenLambdaClass appends it to the class prefix and
    /// then increments it, so each generated closure name differs from the ones before it.
    /// </summary>
    private static Int32 m_LbdCou = 0;

    #region methods

    /// <summary>
    /// Clean up things like circular references to make gc more effective.
    /// </summary>
    public abstract void Cleanup();

    #endregion methods

    #region properties

    /// <summary>
    /// Gets or sets position info about element in source file.
    /// </summary>
    public virtual CASTPosition Pos
    {
      // Reads and writes the same m_oPos that Reg and BodyReg use, so setting any one of the three
      // replaces what the other two return.
      get
      {
        return m_oPos;
      }
      set
      {
        m_oPos = value;
      }
    }
    
    /// <summary>
    /// Gets or sets region info about element in source file.
    /// </summary>
    public CASTRegion Reg
    {
      get
      {
        if (m_oPos != null)
        {
          // If a region is already stored, it is returned as is, so changes made to it go into the
          // stored object.
          if (m_oPos is CASTRegion)
          {
            return (CASTRegion)m_oPos;
          }
          else
          {
            return new CASTRegion(m_oPos.Index, m_oPos.Position, m_oPos.Line, m_oPos.Column, m_oPos.Position,
                                  m_oPos.Line, m_oPos.Column, m_oPos.File, m_oPos.PragmaLine);
          }
        }
        return null;
      }
      set
      {
        m_oPos = value;
      }
    }

    /// <summary>
    /// Gets or sets the CASTBodyRegion.
    /// </summary>
    public CASTBodyRegion BodyReg
    {
      get
      {
        if (m_oPos != null)
        {
          // Three cases: a stored body region is returned as is; a region is copied with its own
          // end fields; a plain position gets an end equal to its start. Only the first case
          // returns the stored object.
          if (m_oPos is CASTBodyRegion)
          {
            return (CASTBodyRegion)m_oPos;
          }
          if (m_oPos is CASTRegion)
          {
            return new CASTBodyRegion(m_oPos.Index, m_oPos.Position, m_oPos.Line, m_oPos.Column,
                         ((CASTRegion)m_oPos).PositionEnd, ((CASTRegion)m_oPos).LineEnd, ((CASTRegion)m_oPos).ColumnEnd, m_oPos.File, m_oPos.PragmaLine);
          }
          else
          {
            return new CASTBodyRegion(m_oPos.Index, m_oPos.Position, m_oPos.Line, m_oPos.Column,
                         m_oPos.Position, m_oPos.Line, m_oPos.Column, m_oPos.File, m_oPos.PragmaLine);
          }
        }
        return null;
      }
      set
      {
        m_oPos = value;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is class decl.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is class decl; otherwise, <c>false</c>.
    /// </value>
    public virtual bool IsClassDecl
    {
      get
      { 
        // CASTElement's default; ResolvedElement checks this before casting m_oResolvedName to
        // CASTClassDecl.
        return false;
      }
    }

    public virtual bool IsTypeDecl
    {
      get
      {
        // CASTElement's default; ResolvedElement lazily resolves an element that has a position
        // only when this is true.
        return false;
      }
    }
    

    /// <summary>
    /// See if this is marked as a partial element
    /// </summary>
    /// <returns>
    /// True if the element is partial
    /// </returns>
    public virtual Boolean IsPartial()
    { 
      return false;
    }


    #region state properties

    /// <summary>
    /// Gets or sets a value indicating whether this instance is in finally block.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is in finally; otherwise, <c>false</c>.
    /// </value>
    public Boolean IsInFinally
    {
      get
      {
         if ((m_iFlags & EState.InFinally) != 0)
         {
           return true;
         }
         return false;
      }
      set
      {
        if (value)
        {
          m_iFlags |= EState.InFinally;
        }
        else
        {
          m_iFlags &= ~EState.InFinally;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is out.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is out; otherwise, <c>false</c>.
    /// </value>
    public Boolean IsOut
    {
      get
      {
         if ((m_iFlags & EState.Derived) != 0)
         {
           return true;
         }
         return false;
      }
      set
      {
        if (value)
        {
          m_iFlags |= EState.Derived;
        }
        else
        {
          m_iFlags &= ~EState.Derived;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="CASTElement"/> is
    /// passed by reference.
    /// </summary>
    /// <value><c>true</c> if by reference; otherwise, <c>false</c>.</value>
    public Boolean ByRef
    {
      get
      {
         if ((m_iFlags & EState.ByRef) != 0)
         {
           return true;
         }
         return false;
      }
      set
      {
        if (value)
        {
          m_iFlags |= EState.ByRef;
        }
        else
        {
          m_iFlags &= ~EState.ByRef;
        }
      }
    }

  #endregion state properties

    #region methods

    /// <summary>
    /// Gets the strip name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns></returns>
    public static String GetStripName(String name)
    {
      // A name without dots keeps only the text before its first backtick, so "List`1" becomes
      // "List". A name with no backtick is returned unchanged, including an empty string. A null
      // name throws on IndexOf.
      if (name.IndexOf('.') == -1)
      {
        Int32 c = name.IndexOf('`');
        if (c == -1)
          return name;
        else
          return name.Substring(0, c);
      }

      // With dots, each segment is stripped on its own and the dots are put back. For example,
      // "A.B`2.C`1" splits into A, B`2 and C`1, and gives "A.B.C". Each segment has no dot, so the
      // recursive call always takes the first branch.
      String[] oName = name.Split('.');
      String sIname = String.Empty;
      Boolean bFirst = true;
      

      foreach (String n in oName)
      {
        if (bFirst)
        {
          bFirst = false;
        }
        else
        {
          sIname += ".";
        }
        sIname += GetStripName(n);
      }
      return sIname;
    }

    #endregion methods

    #endregion properties

    #region Resolving

    /// <summary>
    /// For subclass use.  Coordinate with the 2 following members
    /// SubstitutedNR, Resolve method.
    /// </summary>
    /// <value>The substituted element.</value>
    public virtual CASTElement SubstitutedNR
    {
      // The getter always returns null and the setter discards its value, so for an element that
      // does not override this, ResolveNamesAndSubst always takes its ResolveNames branch and
      // OriginalElement returns the element itself.
      get
      {
        return null;
      }
      set
      {
      }
    }

    /// <summary>
    /// Resolves the names.
    /// </summary>
    /// <param name="oParent">The o parent.</param>
    /// <param name="oOwnerClass">The o owner class.</param>
    /// <param name="oParams">The o params.</param>
    /// <returns></returns>
    public virtual CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, Object oParams)
    {
      // The base resolution only marks the element resolved, links a missing parent and fills a
      // missing owner class. It returns the element itself, so ResolveNamesAndSubst records no
      // substitution for it.
      Resolved = true;

      // Parent and owner class that are already set are kept, so resolving again under a different
      // parent does not move the element.
      if (ParentObject == null && oParent != null) 
      {
        m_oParent = oParent;
      }

      if (OwnerClass == null)
      {
        OwnerClass = oOwnerClass;
      }

      return this;
    }

    /// <summary>
    /// Gets the original element.
    /// </summary>
    public CASTElement OriginalElement
    {
      get
      {
        // Follows the substitution link back to the element that was replaced, or returns this
        // element when there is none.
        return SubstitutedNR ?? this;
      }
    }

    /// <summary>
    /// Resolves the names and subst.
    /// </summary>
    /// <param name="oParent">The o parent.</param>
    /// <param name="oOwnerClass">The o owner class.</param>
    /// <param name="oParams">The o params.</param>
    /// <returns></returns>
    public CASTElement ResolveNamesAndSubst(CASTElement oParent, CASTClassDecl oOwnerClass, Object oParams)
    {
      CASTElement resultElem = null;

      // When this element stands in for another, a non-null m_oResolvedName means resolution
      // already happened, so it returns at once instead of resolving the substituted element
      // again.
      if (SubstitutedNR != null)
      {
        if (m_oResolvedName != null)
        {
          return this;
        }
        // The substituted element is resolved in this element's place, and any different result
        // inherits the same back link, so OriginalElement on that result still reaches the first
        // element.
        resultElem = SubstitutedNR.ResolveNames(oParent, oOwnerClass, oParams);
        if (resultElem != null && resultElem != this)
        {
          resultElem.SubstitutedNR = SubstitutedNR;
        }
      }
      else
      {
        resultElem = ResolveNames(oParent, oOwnerClass, oParams);
        if (resultElem != null && this != resultElem)
        {
          // If resolution replaced this element, the replacement points back to it. This only
          // takes effect where the replacement overrides SubstitutedNR.
          resultElem.SubstitutedNR = this;
        }
      }
      return resultElem;
    }

    #region state properties

    /// <summary>
    /// Resolved element.
    /// </summary>
    /// <value>The resolved element.</value>
    public CASTElement ResolvedElement
    {
      get
      {
        // A resolved partial class is swapped for its partial parent, and the swap is written to
        // m_oResolvedName, so later reads skip this check.
        if (m_oResolvedName != null && m_oResolvedName.IsClassDecl)
        {
          if (((CASTClassDecl)m_oResolvedName).PartialParent != null)
          {
            m_oResolvedName = ((CASTClassDecl)m_oResolvedName).PartialParent;
          }
        }
        else if (!Resolved && !BeingAutoResolved && ParentObject != null)
        {
          // Among those elements, only the ones without a position, or type declarations, are
          // resolved here; any other unresolved element returns m_oResolvedName as it is, which
          // may be null.
          if (m_oPos == null || IsTypeDecl)
          {
            BeingAutoResolved = true;
            ResolveNames(ParentObject, OwnerClass, null);
            BeingAutoResolved = false;
          }
        }
        return m_oResolvedName;
      }
      set
      {
        // Assigning a target also sets Resolved to match: true for non-null, false for null.
        m_oResolvedName = value;
        if (m_oResolvedName != null)
        {
          Resolved = true;
        }
        else
        {
          Resolved = false;
        }
      }
    }

    public Boolean Resolved
    {
      get
      {
         if ((m_iFlags & EState.Resolved) != 0)
         {
           return true;
         }
         return false;
      }
      set
      {
        if (value)
        {
          m_iFlags |= EState.Resolved;
        }
        else
        {
          m_iFlags &= ~EState.Resolved;
        }
      }
    }

    public Boolean BeingAutoResolved
    {
      get
      {
         if ((m_iFlags & EState.BeingAutoResolved) != 0)
         {
           return true;
         }
         return false;
      }
      set
      {
        if (value)
        {
          m_iFlags |= EState.BeingAutoResolved;
        }
        else
        {
          m_iFlags &= ~EState.BeingAutoResolved;
        }
      }
    }

    public Boolean ResolvedExternal
    {
      get
      {
         if ((m_iFlags & EState.ResolvedExternal) != 0)
         {
           return true;
         }
         return false;
      }
      set
      {
        if (value)
        {
          m_iFlags |= EState.ResolvedExternal;
        }
        else
        {
          m_iFlags &= ~EState.ResolvedExternal;
        }
      }
    }

    public Boolean Cloned
    {
      get
      {
         if ((m_iFlags & EState.Cloned) != 0)
         {
           return true;
         }
         return false;
      }
      set
      {
        if (value)
        {
          m_iFlags |= EState.Cloned;
        }
        else
        {
          m_iFlags &= ~EState.Cloned;
        }
      }
    }

    public Boolean ResolvedOverloaded
    {
      get
      {
         if ((m_iFlags & EState.ResolvedOverloaded) != 0)
         {
           return true;
         }
         return false;
      }
      set
      {
        if (value)
        {
          m_iFlags |= EState.ResolvedOverloaded;
        }
        else
        {
          m_iFlags &= ~EState.ResolvedOverloaded;
        }
      }
    }

    /// <summary>
    /// Initialize the DECL's parent link.
    /// </summary>
    /// <value>The init parent.</value>
    public CASTElement InitParent
    {
      // Write-only and unconditional, unlike ResolveNames, which links a parent only when none is
      // set.
      set
      {
        m_oParent = value; 
      }
    }
    
    /// <summary>
    /// Gets the parent object.
    /// </summary>
    /// <value>The parent object.</value>
    public CASTElement ParentObject
    {
      get
      {
        return m_oParent;
      }
    }

    /// <summary>
    /// Resolve the DECL's parent link to DECL.
    /// </summary>
    /// <value>The resolved parent.</value>
    public CASTElement ResolvedParent
    {
      // Overwrites the parent link just as InitParent does, even when a parent is already set.
      set
      {
        m_oParent = value;
      }
    }

    #endregion
    #endregion

    /// <summary>
    /// Gets a value indicating whether this instance is CF.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is CF; otherwise, <c>false</c>.
    /// </value>
    public Boolean IsCF
    {
      get
      {
        // Reads CF from the nearest compile-unit ancestor; an element with no such ancestor has a
        // null CompileUnit, so this getter throws.
        return CompileUnit.CF;
      }
    }

    /// <summary>
    /// Gets the compile unit.
    /// </summary>
    /// <value>The compile unit.</value>
    public CASTCompileUnit CompileUnit
    {
      get
      {
        // The element itself counts if it is a compile unit; otherwise the search goes up parent
        // by parent and returns null at a root. The self check only stops an element that is its
        // own direct parent.
        if (this is CASTCompileUnit)
        {
          return (CASTCompileUnit)this;
        }
        else if (m_oParent != null && m_oParent != this)
        {
          return m_oParent.CompileUnit;
        }
        return null;
      }
    }

    /// <summary>
    /// Gets the current module.
    /// </summary>
    /// <value>The current module.</value>
    public CASTModule CurrentModule
    {
      get
      {
        // The same upward search as CompileUnit, looking for the nearest module instead.
        if (this is CASTModule)
        {
          return (CASTModule)this;
        }
        else if (m_oParent != null && m_oParent != this)
        {
          return m_oParent.CurrentModule;
        }
        return null;
      }
    }

    /// <summary>
    /// Get the [container] namespace for the current element.
    /// </summary>
    public CASTNamespace CurrentNamespace
    {
      get
      {
        // The same upward search, returning the nearest enclosing namespace, or null when none is
        // found.
        if (this is CASTNamespace)
        {
          return (CASTNamespace)this;
        }
        else if (m_oParent != null && m_oParent != this)
        {
          return m_oParent.CurrentNamespace;
        }
        return null;
      }
    }

    /// <summary>
    /// Gets the comments.
    /// </summary>
    /// <value>The comments.</value>
    public ArrayList Comments
    {
      get 
      {
        // Created on first access, so reading this property on an element always gives a usable
        // list and never null.
        if (m_arrComments == null)
        {
          m_arrComments = new ArrayList();
        }
        return m_arrComments;
      }
    }

    #region methods

    /// <summary>
    /// Gets or sets the owner class.
    /// </summary>
    /// <value>The owner class.</value>
    public CASTClassDecl OwnerClass
    {
      get
      {
        return m_oOwnerClass;
      }
      set
      {
        m_oOwnerClass = value;
      }
    }

    /// <summary>
    /// Gets the lambda class.
    /// </summary>
    /// <returns></returns>
    public virtual CodeTypeDeclaration GetLambdaClass()
    {
      // This base version asks each parent in turn until a parent's own override returns a closure
      // class; with no such parent it ends at the root with null.
      if (ParentObject != null) 
      {
        return ParentObject.GetLambdaClass();
      }
      return null;
    }

    /// <summary>
    /// Handles the lambda class.
    /// </summary>
    /// <returns></returns>
    public CodeTypeDeclaration GenLambdaClass()
    {
      // Each call takes the next shared counter value, so the first closure is named
      // "__CLA_LambdaClass_CLA_0", the next one "_1", and so on.
      CodeTypeDeclaration closure = new CodeTypeDeclaration(m_LambdaClassPrefix + m_LbdCou.ToString());
      m_LbdCou++;
      closure.TypeAttributes = System.Reflection.TypeAttributes.NestedPrivate;

      // A procedure definition starts a new chain of closures: it copies the generic parameters of
      // its resolved declaration, if any, and gets no outer field.
      if (this is CASTProcedureDefinition)
      {
        CASTProcedureDefinition oProcDef = (CASTProcedureDefinition)this;
        CASTProcedureDecl oDecl = oProcDef.ResolvedElement as CASTProcedureDecl;
        if (oDecl != null && oDecl.GenericParamsExists)
        {
          CASTDeclarationConverterBase.AddTypeParams(oDecl.GenericParams, closure.TypeParameters);
        }
        return closure;
      }
      // For other elements ParentObject must not be null here. If an enclosing closure exists, the
      // new closure gets a public field of that closure's type named m_LambdaOuter.
      CodeTypeDeclaration outerClosure = ParentObject.GetLambdaClass();
      if (outerClosure != null) 
      {
        CodeMemberField outerVar = new CodeMemberField(new CodeTypeReference(outerClosure.Name), m_LambdaOuter);
        outerVar.Attributes = MemberAttributes.Public;
        // A generic outer closure is referenced with its own type parameter names as type
        // arguments. For example, an outer closure with parameter T gives a field of type
        // Outer<T>.
        if (outerClosure.TypeParameters.Count > 0)
        {
          foreach(CodeTypeParameter oCodeType in outerClosure.TypeParameters)
          outerVar.Type.TypeArguments.Add(new CodeTypeReference(oCodeType.Name));
        }
        closure.Members.Add(outerVar);
      }
      return closure;
    }

    public virtual Boolean HandleAlreadyDefined(String strName, CASTElement oItem)
    {
      CASTPosition oPos = (Pos != null && oItem != null && oItem.Pos != null && Pos.File == oItem.Pos.File && Pos.Line < oItem.Pos.Line) ? oItem.Pos : Pos;
      CError.Report(ErrorCode.Error_Already_Defined, oPos, strName);
      // After reporting, the base version always answers false.
      return false;
    }

    /// <summary>
    /// Comments the specified i info.
    /// </summary>
    /// <param name="oInfo">The i info.</param>
    /// <param name="oPos">The i pos.</param>
    public void AddComment(CCommentInfo oInfo, CASTPosition oPos)
    {
      // Adds through Comments, so the list is created if this is the first comment.
      Comments.Add(new CASTComment(oPos, oInfo));
    }

    #region lookup

    /// <summary>
    /// Lookups the specified strName.
    /// </summary>
    /// <param name="strName">Name of the STR.</param>
    /// <param name="strNameUp">The str name up.</param>
    /// <param name="oToResolve">To resolve.</param>
    /// <param name="eKind">Kind of the e.</param>
    /// <param name="oParams">The o params.</param>
    /// <param name="context">The context.</param>
    /// <param name="args">The args.</param>
    /// <returns></returns>
    public virtual CASTElement Lookup(String strName, String strNameUp, CASTElement oToResolve,
        EASTElementKind eKind, Object oParams, CASTGenericContext context, CASTGenericArgCollection args)
    {
      CASTElement oResult = null;
      // The base lookup has no scope of its own and asks the parent. It passes null for the
      // generic context and arguments, so those do not carry to outer scopes.
      if (ParentObject != null)
      {
        // A CYCLE lookup goes up only while the parent is a statement, catch clause or OF/OROF
        // clause; any other parent ends the search with null.
        if ((eKind != EASTElementKind.CYCLE) ||
            (ParentObject is CASTStatement) ||
            (ParentObject is CASTCatchClause) ||
            (ParentObject is CASTOfClause) ||
            (ParentObject is CASTOrOfClause))
        {
          oResult = ParentObject.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
        }
      }
      // A found declaration marked obsolete gives a deprecation report at oToResolve's position,
      // with a flag passed as the inverse of IsObsoleteError. METHODDEF and LOCAL_ID lookups skip
      // the report. oToResolve must not be null when the report is made.
      if (oResult != null && oResult is CASTDeclaration && ((CASTDeclaration)oResult).IsObsolete && eKind != EASTElementKind.METHODDEF && eKind != EASTElementKind.LOCAL_ID)
      {
        CError.Report(ErrorCode.Error_Deprecated, oToResolve.Pos, !((CASTDeclaration)oResult).IsObsoleteError, strName, ((CASTDeclaration)oResult).ObsoleteMsg);
      }

      return oResult;
    }

    /// <summary>
    /// Gets the name of the decl module.
    /// </summary>
    /// <returns></returns>
    public virtual String GetDeclModule()
    {
      // The base version has no declaring module and returns null.
      return null;
    }
    #endregion
    #endregion
  }
}
