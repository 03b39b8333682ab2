/*
 * Defines AST nodes of the Clarion compiler for procedure collections, events, properties,
 * indexers, interface realizations and structs, and the checks each one reports during attribute
 * processing and name resolution. Procedures added to a CASTProcedureCollection are also grouped
 * by upper-case name, so all overloads of a name can be fetched as one list. A property keeps its
 * resolved getter in ResolvedElement and its resolved setter in a separate field. Each accessor's
 * access modifier falls back to the resolved accessor's modifier and then to the property's own,
 * and IsAccessiblePropBy uses the result to decide visibility from a given class. Indexers reuse
 * the property logic, interface realizations resolve method lookups against their own
 * declarations, and structs validate their members after resolution.
 */
#region " Using "
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using Clarion;
using Ast = ClarionCompiler.AST;
#endregion

namespace ClarionCompiler.AST
{
    /// <summary>
    /// Represents a clarion ast decl collection.
    /// </summary>
    public class CASTProcedureCollection : CASTDeclarationCollection
    {
        /// <summary>
        /// Maps each procedure's NameUp to a CASTProcedureList holding every overload with that
        /// name. It is created lazily on the first accepted Add, so it stays null until then.
        /// </summary>
        private Hashtable m_htProc;

        public override System.Type ElemType()
        {
            return typeof(CASTProcedureDefinition);
        }

        public override void Add(CASTElement oElement)
        {
            // Elements that are not a CASTProcedureDefinition or a subclass are dropped silently
            // and reach neither the lookup table nor the base collection.
            if (!this.ElemType().IsAssignableFrom(oElement.GetType()))
            {
                return;
            }
            CASTProcedureList list = null;
            CASTProcedureDefinition proc = (CASTProcedureDefinition)oElement;
            string name = proc.NameUp;
            // keep a lookup of procedures for speed
            if (null == m_htProc)
            {
                this.m_htProc = new Hashtable();
            }
            // A repeated name reuses the existing list: adding two definitions of FOO leaves one
            // entry "FOO" whose list holds both, ready for overload resolution.
            if (m_htProc.ContainsKey(name))
            {
                list = (CASTProcedureList)m_htProc[name];
            }
            else
            {
                list = new CASTProcedureList();
                m_htProc[name] = list;
            }
            list.Add(proc);
            // The procedure also goes into the base collection, so it appears in the ordinary
            // declaration list as well as in the by-name lookup.
            base.Add(proc);
        }

        /// <summary>
        /// The key must be the upper-case name as stored from NameUp. Returns null when no
        /// procedure was ever added or the name is absent, since a Hashtable indexer yields null
        /// for a missing key.
        /// </summary>
        public CASTProcedureList GetProcList(string sNameUp)
        {
            if (null == this.m_htProc)
            {
                return null;
            }
            return (CASTProcedureList)m_htProc[sNameUp];
        }
    } //class CASTProcedureCollection
    #region "Declarations"

    /// <summary>
    /// Implements an AST event declaration.
    /// </summary>
    public class CASTEventDecl : CASTVariableDecl
    {
        #region "Helper Methods"

        public CASTEventDecl(string name)
        {
            this.OriginalName = name;
        }

        #endregion

        #region "Overrides"
        public override EDeclKind Kind {
            get {
                return EDeclKind.Event;
            }
        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            // The event first resolves like any variable declaration; only afterwards is its
            // resolved type checked.
            CASTElement oRet = base.ResolveNames(oParent, oOwnerClass, oParams);
            if (Type.InternalType != EClarType.DELEGATE)
            {
                // The error points at the type's own position when it has one, otherwise at the
                // event declaration itself.
                Clarion.CASTPosition pos = (Type.Pos == null) ? Pos : Type.Pos;
                Clarion.CError.Report(ErrorCode.ee_EDCL_DELREQ, pos);
            }
            return oRet;
        }        
        #endregion

    }
    #endregion
}

#region " Prop/Indexer Keedsa "
namespace ClarionCompiler.AST
{
    /// <summary>
    /// Implements an AST property declaration.
    /// </summary>
    public class CASTPropertyDecl : CASTProcedureDecl
    {
        /// <summary>
        /// Holds the resolved setter; the resolved getter lives in the inherited ResolvedElement
        /// instead. IsDefined counts either one.
        /// </summary>
        protected CASTProcedureDefinition m_oSetterResolvedName;

        private bool m_bAuto;
        /// <summary>
        /// NA means no modifier was written for that accessor, which makes GetSetterAccessModifier
        /// and GetGetterAccessModifier fall back to other sources.
        /// </summary>
        private EAccessModifier m_eSetAccessModifier = EAccessModifier.NA;
        private EAccessModifier m_eGetAccessModifier = EAccessModifier.NA;
        #region "Helper Methods"

        public CASTPropertyDecl(string strName)
        {
            this.OriginalName = strName;
        }

        public CASTPropertyDecl(string strName, CASTType oReturnType)
        {
            this.OriginalName = strName;
            this.ReturnType = oReturnType;
        }

        public CASTPropertyDecl(CASTElement oParent, string strName, System.Type oRetType, ParameterInfo[] arrParams, ref bool bHasPointers)
            : base(oParent, strName, oRetType, arrParams, ref bHasPointers)
        {
            // Properties built from reflection metadata start with NOACCESS; ProcessAttributes,
            // when run, first overwrites the access with READWRITE.
            ReturnType.Access = ERWAccess.NOACCESS;
        }

        public CASTPropertyDecl(CASTElement oParent, string strName, Mono.Cecil.TypeReference oRetType, Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> arrParams,ref bool bHasPointers)
            : base(oParent, strName, oRetType, arrParams,ref bHasPointers)
        {
            // Same NOACCESS starting state as the reflection constructor, for properties read
            // through Mono.Cecil.
            ReturnType.Access = ERWAccess.NOACCESS;
        }

        #endregion

        #region "Overrides"
        public override EDeclKind Kind
        {
            get { return EDeclKind.Property; }
        }

        public bool Auto
        {
            get { return m_bAuto; }
            set { m_bAuto = value; }
        }

        public EAccessModifier SetterAccessModifier
        {
            get { return m_eSetAccessModifier; }
            set { this.m_eSetAccessModifier = value; }
        }

        /// <summary>
        /// When no setter modifier was given, the one of the resolved setter procedure is taken.
        /// </summary>
        public EAccessModifier GetSetterAccessModifier()
        {
            // Precedence is the explicitly given setter modifier, then the resolved setter's
            // modifier, then the property's own modifier. A resolved setter that itself reports NA
            // also ends at the property's modifier.
            CASTProcedureDefinition prop = GetResolvedSetter();
            // The resolved accessor's modifier is read, not stored: the stored one is the given one.
            EAccessModifier mod = SetterAccessModifier;
            if (prop != null && mod == EAccessModifier.NA)   //for overriden member, such as Type MyProperty,DERIVED  property
            {
                prop.ProcessAccessModifiers();
                mod = prop.AccessModifier;
            }
            return mod == EAccessModifier.NA ? this.AccessModifier : mod;
        }

        public EAccessModifier GetGetterAccessModifier()
        {
            // Mirrors GetSetterAccessModifier for the getter, which is read from ResolvedElement.
            CASTProcedureDefinition prop = GetResolvedGetter();
            // The resolved accessor's modifier is read, not stored: the stored one is the given one.
            EAccessModifier mod = GetterAccessModifier;
            if (prop != null && mod == EAccessModifier.NA)   //for overriden member, such as  Type MyProperty,DERIVED property
            {
                prop.ProcessAccessModifiers();
                mod = prop.AccessModifier;
            }
            return mod == EAccessModifier.NA ? this.AccessModifier : mod;
        }

        public EAccessModifier GetterAccessModifier
        {
            get { return m_eGetAccessModifier; }
            set { this.m_eGetAccessModifier = value; }
        }
        /// <summary>
        /// True when mod1 is strictly less accessible than mod2. INTERNAL counts as less only
        /// against PUBLIC; IsLessAccessMod(INTERNAL, PROTECTED) is false. All other pairs rely on
        /// the enum's order, treating a greater value as less accessible.
        /// </summary>
        public static bool IsLessAccessMod(EAccessModifier mod1, EAccessModifier mod2)
        {
            if (mod1 == EAccessModifier.INTERNAL)
            {
                if (mod2 == EAccessModifier.PUBLIC) return true;
                return false;
            }
            return mod1 > mod2;
        }

        public void CheckAccessMod()
        {
            // Giving modifiers to both accessors at once draws a warning naming "indexer" or
            // "property".
            if (m_eGetAccessModifier != EAccessModifier.NA && m_eSetAccessModifier != EAccessModifier.NA)
            {
                string str = this is CASTIndexerDecl ? "indexer" : "property";
                Clarion.CError.Report(ErrorCode.w_ACFG_INVACC, Pos, str);
            }
            if (m_eGetAccessModifier != EAccessModifier.NA || m_eSetAccessModifier != EAccessModifier.NA)
            {
                // An accessor modifier on a property that has only one accessor (GETONLY or
                // SETONLY) is warned about.
                if (GetOnly || SetOnly)
                {
                    string str = this is CASTIndexerDecl ? "indexer" : "property";
                    Clarion.CError.Report(ErrorCode.w_ACCNA_PROP, Pos, str);
                }
            }
            // Each explicit accessor modifier must be strictly less accessible than the property's
            // own modifier, otherwise a warning names the offending accessor.
            if (m_eGetAccessModifier != EAccessModifier.NA && !IsLessAccessMod(m_eGetAccessModifier, this.AccessModifier))
            {
                Clarion.CError.Report(ErrorCode.w_ACFG_PROP, Pos, "getter");
            }
            if (m_eSetAccessModifier != EAccessModifier.NA && !IsLessAccessMod(m_eSetAccessModifier, this.AccessModifier))
            {
                Clarion.CError.Report(ErrorCode.w_ACFG_PROP, Pos, "setter");
            }
        }

        public bool IsAccessiblePropBy(CASTClassDecl oClass, bool bSetter)
        {
            // Classes from outside the local assembly are granted access outright. A null class
            // skips this and the partial step and goes on to the modifier checks.
            if(oClass != null && !oClass.IsLocalAssembly) return true; //all Default
            // Parts of a partial class are checked as the class that owns them, so every part
            // shares one access answer.
            if (oClass != null && oClass.PartialParent != null) oClass = oClass.PartialParent; //for partial class
            EAccessModifier mod;
            // The effective modifier includes the fallbacks, so an accessor without a written
            // modifier is judged by the resolved accessor or the property.
            if(bSetter) mod = GetSetterAccessModifier();
            else mod = GetGetterAccessModifier();

            bool bRet = false;
            if (!bRet)
            {
                CASTClassDecl threeDecl;
                // For a property inside an interface realization, the declaring class is the
                // realization's parent.
                if(ParentObject is CASTInterfaceRealization)
                    threeDecl = (CASTClassDecl)ParentObject.ParentObject;
                else 
                    threeDecl = (CASTClassDecl)ParentObject;

                // The declaring class always reaches its own property, whatever the modifier.
                if(threeDecl == oClass)
                {
                    bRet = true;
                }
                else if(mod == EAccessModifier.PUBLIC)
                {
                    bRet = true;
                }
                else if(mod == EAccessModifier.INTERNAL)
                {
                    // INTERNAL is decided by whether the property itself belongs to the local
                    // assembly, not by the asking class.
                    bRet = IsLocalAssembly; 
                }
                else if(mod == EAccessModifier.PRIVATE)
                {
                    // Private access covers the class and classes nested in it. With owner A.B,
                    // class A.B.C gives "A.B.C." starting with "A.B.", so it passes, while A.BC
                    // gives "A.BC.", so it fails. The comparison ignores case.
                    bRet = oClass != null && (oClass.FullName + ".").StartsWith(threeDecl.FullName + ".", StringComparison.CurrentCultureIgnoreCase);
                }
                else if(mod == EAccessModifier.PROTECTED)
                {
                    // Protected adds derived classes to the nested-class rule used for PRIVATE.
                    bRet = oClass != null && ((oClass.FullName + ".").StartsWith(threeDecl.FullName + ".", StringComparison.CurrentCultureIgnoreCase) ||
                        oClass.IsInheritedFrom(threeDecl));
                }
                else if(mod == EAccessModifier.PROTINTERNAL)
                {
                    // PROTINTERNAL grants access within the local assembly first, and only
                    // otherwise applies the protected rule.
                    bRet = IsLocalAssembly; 
                    if(!bRet)
                    {
                        bRet = oClass != null && ((oClass.FullName + ".").StartsWith(threeDecl.FullName + ".", StringComparison.CurrentCultureIgnoreCase) ||
                            oClass.IsInheritedFrom(threeDecl));
                    }
                }
            }

            if (!bRet)
                return false;
            // Passing the modifier check is not enough for class members: the declaring class must
            // also be accessible from oClass. Properties under an interface realization stop here
            // with true.
            if(!(ParentObject is CASTClassDecl))
                return true;
            return ((CASTClassDecl)ParentObject).IsAccessibleBy(oClass);

        }

        /// <summary>
        /// Maps metadata accessibility flags onto EAccessModifier. The first true flag in the
        /// listed order wins, and family-and-assembly is treated as INTERNAL. With no flag set the
        /// accessor gets NA, so later lookups fall back to the property's modifier.
        /// </summary>
        public void SetPropAccessModifier(bool bIsAssembly, bool bIsFamilyAndAssembly ,bool bIsFamily, bool bIsFamilyOrAssembly, bool bIsPrivate, bool bIsPublic, bool bSetter)
        {
            //bit order must same to AccessFlag
            EAccessModifier mod = EAccessModifier.NA;
            if (bIsAssembly)
                mod = EAccessModifier.INTERNAL;
            else if (bIsFamilyAndAssembly)
                mod = EAccessModifier.INTERNAL;
            else if (bIsFamily)
                mod = EAccessModifier.PROTECTED;
            else if (bIsFamilyOrAssembly)
                mod = EAccessModifier.PROTINTERNAL;
            else if(bIsPrivate)
                mod = EAccessModifier.PRIVATE;
            else if(bIsPublic) 
                mod = EAccessModifier.PUBLIC;
            if (bSetter)
                this.SetterAccessModifier = mod;
            else
                this.GetterAccessModifier = mod;
        }

        public bool GetOnly
        {
            get
            {
                // The GetOnly state is kept as a bit in the shared m_iFlags, alongside the
                // element's other states.
                if ((m_iFlags & CASTElement.EState.GetOnly) != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                {
                    m_iFlags |= CASTElement.EState.GetOnly;
                }
                else
                {
                    // Clearing ANDs m_iFlags with a mask that lists every flag to keep. GetOnly is
                    // left out so it is dropped, and any EState flag not named here is dropped as
                    // well, so a new flag must be added to this mask to survive.
                    m_iFlags &= EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | 
                                    EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew |
                                    EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary |
                                    EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned |
                                    EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule |
                                    EState.Duplicate | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator |
                                    EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred |
                                    EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute |
                                    EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem |
                                    EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding |
                                    EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved |
                                    EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly |  
                                    EState.Setter;
                }
            }
        }
        
        public bool SetOnly
        {
            get
            {
                if ((m_iFlags & CASTElement.EState.SetOnly) != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                {
                    m_iFlags |= CASTElement.EState.SetOnly;
                }
                else
                {
                    // Same keep-mask pattern as GetOnly, here leaving out SetOnly. Any flag
                    // missing from the list is also cleared.
                    m_iFlags &= EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | 
                                    EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew |
                                    EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary |
                                    EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned |
                                    EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule |
                                    EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator |
                                    EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred |
                                    EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | EState.IsAttribute |
                                    EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem |
                                    EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding |
                                    EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved |
                                    EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | 
                                    EState.Setter;
                }
            }
        }

        public bool IsAttribute
        {
            get
            {
                if ((m_iFlags & CASTElement.EState.IsAttribute) != 0)
                    return true;
                else
                    return false;
            }
            set
            {
                if (value)
                {
                    m_iFlags |= CASTElement.EState.IsAttribute;
                }
                else
                {
                    // Same keep-mask pattern, leaving out IsAttribute. The three masks must be
                    // kept in step when flags change.
                    m_iFlags &= EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst | EState.AsClass | 
                                    EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat | EState.AttrInherited | EState.AttrNew |
                                    EState.AttrReturn | EState.AttrUse | EState.BeingAutoResolved | EState.Binary |
                                    EState.Bindable | EState.BuiltIn | EState.BuiltInDecl | EState.ByRef | EState.Captured | EState.Cloned |
                                    EState.DefaultAttribute | EState.Delegate | EState.Derived | EState.DllImport | EState.DllImportModule |
                                    EState.Duplicate | EState.GetOnly | EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator |
                                    EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred |
                                    EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams | 
                                    EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt | EState.IsEnumerator | EState.IsGeneric | EState.IsOem |
                                    EState.IsProcClass | EState.IsRefCompatible | EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding |
                                    EState.Obsolete | EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys | EState.Resolved |
                                    EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed | EState.SetOnly |  
                                    EState.Setter;
                }
            }
        }

        public override object Clone()
        {
            // An indexer clone goes through the string constructor, which names it ".INDEXER". The
            // real name is then copied into m_strName below.
            CASTPropertyDecl oDecl = this is CASTIndexerDecl ? new CASTIndexerDecl(m_strOriginalName) : new CASTPropertyDecl(m_strOriginalName);
            // The raw flag word is copied first, so every state bit carries over before Cloned is
            // set.
            oDecl.m_iFlags = this.m_iFlags;
            oDecl.Cloned = true;
            // OriginalProc always points at the first uncloned declaration, so a clone of a clone
            // still refers back to the root.
            if (this.OriginalProc == null)
            {
                oDecl.OriginalProc = this;
            }
            else
            {
                oDecl.OriginalProc = this.OriginalProc;
            }
            oDecl.m_strName = this.m_strName;
            // Parameters, attributes, position and return type are assigned from this declaration
            // rather than rebuilt.
            oDecl.Parameters = this.Parameters;
            oDecl.Attributes = this.Attributes;
            oDecl.m_oPos = this.m_oPos;
            oDecl.m_oReturnType = this.m_oReturnType;
            oDecl.m_strExtName = this.m_strExtName;
            oDecl.m_strGivenName = this.m_strGivenName;
            oDecl.m_oParent = this.ParentObject;
            oDecl.m_oBelongsToInterface = this.m_oBelongsToInterface;
            oDecl.m_oIntProc = this.m_oIntProc;
            oDecl.SetOnly = this.SetOnly;
            oDecl.GetOnly = this.GetOnly;
            oDecl.IsAttribute = this.IsAttribute;
            oDecl.AccessModifier = this.AccessModifier;   
            return oDecl;
        }

        public override bool IsDefined()
        {
            // A property counts as defined once a getter or a setter has been resolved, or when it
            // is AUTO and needs neither.
            return this.ResolvedElement != null || this.m_oSetterResolvedName != null || this.Auto;
        }

        public override string GetReportName(CASTClassDecl oOwner, bool bPrintInterface)
        {
            // When no owner is passed, the declaring class is used for the plain report name.
            if(oOwner == null && ParentObject is CASTClassDecl)
                oOwner = (CASTClassDecl)ParentObject;

            if (ParentObject is CASTInterfaceRealization)
            {
                // For an interface realization, bPrintInterface decides whether the interface name
                // sits between the class and the property names.
                if (bPrintInterface)
                    return "property '" + CASTType.GetReportName(((CASTClassDecl)ParentObject.ParentObject).FullName) + "." + 
                        CASTType.GetReportName(((CASTInterfaceRealization)ParentObject).Interface.ClassDecl.GivenName) + "." + GivenName + "'";
            }
            if (ParentObject is CASTInterfaceRealization && !bPrintInterface)
                return "property '" + CASTType.GetReportName(((CASTClassDecl)ParentObject.ParentObject).FullName) + "." + GivenName + "'";

            return "property '" + CASTType.GetReportName(oOwner.FullName) + "." + GivenName + "'";
        }

        public CASTProcedureDefinition GetResolvedGetter()
        {
            return (CASTProcedureDefinition)this.ResolvedElement;
        }

        public CASTProcedureDefinition GetResolvedSetter()
        {
            return m_oSetterResolvedName;
        }

        /// <summary>
        /// The getter is stored before the check, so it stays recorded even when the error for
        /// SETONLY, AUTO or abstract properties is reported.
        /// </summary>
        public void SetResolvedGetter(CASTProcedureDefinition oResolved)
        {
            this.ResolvedElement = oResolved;
            if (this.SetOnly || this.Auto || this.IsAbstract)
            {
                string str = this is CASTIndexerDecl ? "indexer" : "property";
                Clarion.CError.Report(ErrorCode.ee_CLSS_PROPRESO, oResolved.Pos, str);
            }
        }

        public void SetResolvedSetter(CASTProcedureDefinition oResolved)
        {
            // Unlike the getter, the setter is not recorded when GETONLY, AUTO or abstract makes
            // it invalid; only the error is reported.
            if (this.GetOnly || this.Auto || this.IsAbstract)
            {
                string str = this is CASTIndexerDecl ? "indexer" : "property";
                Clarion.CError.Report(ErrorCode.ee_CLSS_PROPRESS, oResolved.Pos,  str);
            }
            else
            {
                this.m_oSetterResolvedName = oResolved;
            }
        }

        public override void ProcessAttributes()
        {
            // default to read/write
            this.ReturnType.Access = ERWAccess.READWRITE;

            if (AttributesExists)
            {
                foreach (CASTAttribute attribute in Attributes)
                {
                    switch (attribute.AttrType)
                    {
                        case EASTAttributeType.GETONLY:
                            attribute.Processed = true;
                            this.ReturnType.Access = ERWAccess.READONLY;
                            this.GetOnly = true;
                            // Writing both GETONLY and SETONLY reports an error at whichever of
                            // the two comes second; the access left is that of the last one
                            // processed.
                            if (SetOnly)
                            {
                                string str = this is CASTIndexerDecl ? "Indexer" : "Property";
                                Clarion.CError.Report(ErrorCode.ee_ATTR_PROPATTR, attribute.Pos, str);
                            }
                            break;
                        case EASTAttributeType.SETONLY:
                            attribute.Processed = true;
                            this.SetOnly = true;
                            this.ReturnType.Access = ERWAccess.WRITEONLY;
                            if (GetOnly)
                            {
                                string str = this is CASTIndexerDecl ? "Indexer" : "Property";
                                Clarion.CError.Report(ErrorCode.ee_ATTR_PROPATTR, attribute.Pos, str);
                            }
                            break;
                        case EASTAttributeType.AUTO:
                            attribute.Processed = true;
                            this.Auto = true;
                            // AUTO is rejected on indexers and on members of an interface, though
                            // Auto is still set.
                            if (this is CASTIndexerDecl || (ParentObject is CASTClassDecl && ((CASTClassDecl)ParentObject).IsInterface))
                            {
                                Clarion.CError.Report(ErrorCode.ee_CLSS_PROPIMPLPARM, attribute.Pos, attribute.Name);
                            }
                            break;
                    }
                }
            }

            if (Auto)
            {
                // AUTO combined with GETONLY or SETONLY only warns; the property keeps both
                // settings.
                if (SetOnly || GetOnly)
                {
                    Clarion.CError.Report(ErrorCode.w_ATTR_AUTOCONF, Pos);
                }
            }
            // The base procedure handling runs after the property-specific attributes have been
            // marked processed.
            base.ProcessAttributes();
        }

        #endregion
    }
}
#endregion


#region " Indexer Keedsa "
namespace ClarionCompiler.AST
{
    /// <summary>
    /// An indexer is handled as a property, adding its own report name and a ban on STATIC.
    /// </summary>
    public class CASTIndexerDecl : CASTPropertyDecl
    {
        #region "Helper Methods"

        /// <summary>
        /// The name argument is not used; every indexer built this way is called ".INDEXER" and
        /// gets a CASTType of EClarType.MIN as its starting return type.
        /// </summary>
        public CASTIndexerDecl(string name)
            : base(".INDEXER")
        {
            this.ReturnType = new CASTType(EClarType.MIN);
        }

        public CASTIndexerDecl(CASTElement oParent, string strName, System.Type oRetType, ParameterInfo[] arrParams, ref bool bHasPointers)
            : base(oParent, strName, oRetType, arrParams, ref bHasPointers)
        {
            // Same NOACCESS starting state as the property constructors built from reflection.
            ReturnType.Access = ERWAccess.NOACCESS;
        }

        public CASTIndexerDecl(CASTElement oParent, string strName, Mono.Cecil.TypeReference oRetType, Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> arrParams, ref bool bHasPointers)
            : base(oParent, strName, oRetType, arrParams,ref bHasPointers)
        {
            this.ReturnType.Access = ERWAccess.NOACCESS;
        }

        #endregion

        #region "Overrides"
        public override EDeclKind Kind
        {
            get { return EDeclKind.Indexer; }
        }

        public override string GetReportName(CASTClassDecl oOwner, bool bPrintInterface)
        {
            if (oOwner == null && ParentObject is CASTClassDecl)
                oOwner = (CASTClassDecl)ParentObject;

            if (ParentObject is CASTInterfaceRealization)
            {
                if (bPrintInterface)
                    return "indexer of '" + ((CASTClassDecl)ParentObject.ParentObject).FullName + "." +
                        ((CASTInterfaceRealization)ParentObject).Interface.ClassDecl.GivenName + "." + GivenName + "'";
            }
            if (ParentObject is CASTInterfaceRealization && !bPrintInterface)
                return "indexer of '" + ((CASTClassDecl)ParentObject.ParentObject).FullName + "." + GivenName + "'";

            // Unlike a property, the plain report name holds only the owner, because an indexer
            // has no member name of its own to show.
            return "indexer of '" + oOwner.FullName + "'";
        }

        public override void ProcessAttributes()
        {
            if (AttributesExists)
            {
                foreach (CASTAttribute attribute in Attributes)
                {
                    EASTAttributeType nAttrType = attribute.AttrType;
                    // STATIC is marked processed while being reported as an error, and the
                    // property attribute processing then still runs.
                    if (nAttrType == EASTAttributeType.STATIC)
                    {
                        attribute.Processed = true;
                        Clarion.CError.Report(ErrorCode.ee_CLSS_IDXSTATIC, attribute.Pos, attribute.AttrType.ToString());
                    }                    
                }
            }
            base.ProcessAttributes();
        }

        #endregion
    }
}
#endregion

#region " Abstract Nested Types Keedsa "

namespace ClarionCompiler.AST
{
    /// <summary>
    /// Holds the members a class supplies for one implemented interface; its parent is the
    /// implementing class, as the property code assumes.
    /// </summary>
    public class CASTInterfaceRealization : CASTElement
    {
        #region "Fields/Ctors"

        private CASTType m_oInterface;

        /// <summary>
        /// Starts empty from the constructor and can be replaced through Declarations.
        /// </summary>
        private CASTDeclarationCollection m_collDeclarations;

        public CASTInterfaceRealization()
        {
            this.m_collDeclarations = new CASTDeclarationCollection();
        }

        public CASTType Interface
        {
            get { return this.m_oInterface; }
            set { this.m_oInterface = value; }
        }

        public CASTDeclarationCollection Declarations
        {
            get { return this.m_collDeclarations; }
            set { this.m_collDeclarations = value; }
        }
        #endregion

        #region AST member implementations

        /// <summary>
        /// Cleanup does nothing for this node.
        /// </summary>
        public override void Cleanup()
        {
        }

        /// <summary>
        /// Resolution is delegated to the base, and the node itself is always returned.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass,oParams);
            return this;
        }

        public override CASTElement Lookup(
            string strName, string strNameUp,
            CASTElement oToResolve,
            EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args)
        {
            CASTElement oRes = null;
            // Method definitions are looked up only in this realization's own declarations and not
            // through the base lookup.
            if (eKind == EASTElementKind.METHODDEF)
            {
                if (Declarations.Contains(strNameUp))
                {
                    // Entries are found by upper-case name and cast to CASTProcedureList, whose
                    // overload resolution picks the matching definition from the parameters.
                    oRes = ((CASTProcedureList)Declarations[strNameUp]).ResolveOverloaded(oParams, oToResolve,args);
                }
            }
            else
            {
                // Other kinds go to the base lookup with no generic context or arguments.
                oRes = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null,null);
            }
            // Any hit not yet resolved externally passes through CompileUnit.ResolveExternal once
            // before it is returned.
            if (oRes != null && !oRes.ResolvedExternal)
            {
                oRes = CompileUnit.ResolveExternal(oRes, eKind, this.CurrentModule, oParams);
            }
            return oRes;
        }

        #endregion
        #region "Overrides"
        public override string ToString()
        {
            return this.Interface.Name;
        }
        #endregion
    }
}
#endregion

#region " Structs Keedsa "
namespace ClarionCompiler.AST
{
    /// <summary>
    /// A struct is a class declaration treated as a value type, with extra member rules checked
    /// during name resolution.
    /// </summary>
    public class CASTStructDecl : CASTClassDecl
    {
        public CASTStructDecl()
        {
        }
        #region "Overrides"
        override public EDeclKind Kind
        {
            get { return EDeclKind.Struct; }
        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            // A struct already resolved returns at once, so its checks run only once.
            if(Resolved)
            {
                return this;
            }
            base.ResolveNames(oParent, oOwnerClass, oParams);
            // The struct rules apply only to structs declared in the local assembly; imported
            // structs are not checked.
            if (IsLocalAssembly)
            {
                if (Parent != null)
                {
                    // A struct with a Parent set is an error, reported at the Parent's position.
                    CError.Report(ErrorCode.ee_DATA_STRUCT, Parent.Pos);
                }
                // Without CompileUnit.AutoInst the struct is marked TypeOnly.
                if(!CompileUnit.AutoInst)
                    TypeOnly = true;
                if(DeclarationsExists)
                {
                    foreach(CASTDeclaration decl in Declarations.Items)
                    {
                        // A constructor named like m_strCTOR (ignoring case) with no parameters is
                        // not allowed in a struct.
                        if(decl is CASTProcedureDecl &&
                            decl.Name.Equals(CASTClassDecl.m_strCTOR, StringComparison.CurrentCultureIgnoreCase) &&
                            ((CASTProcedureDecl)decl).Parameters.Count == 0)
                        {
                            CError.Report(ErrorCode.ee_DATA_STRUCT_NO_CTOR, decl.Pos);
                        }
                        if(decl is CASTVariableDecl)
                        {
                            CASTVariableDecl varDecl = (CASTVariableDecl)decl;
                            // Variable checks run only when the field's type resolved to a
                            // declaration; fields without a resolved declaration skip every check
                            // below.
                            if(varDecl.Type.ResolvedDecl != null)
                            {
                                // Array fields with initial dimension values are rejected.
                                if(varDecl.Type.Dimensions > 0 && varDecl.Type.DimensionsValues != null && 
                                    varDecl.Type.DimensionsValues.Count > 0)
                                {
                                    CError.Report(ErrorCode.ee_DATA_STRUCT_ARR_VALUE, varDecl.Pos);
                                }
                                // A reference to another struct is rejected.
                                if(varDecl.Type.ResolvedDecl is CASTStructDecl && varDecl.Type.IsReference)
                                {
                                    CError.Report(ErrorCode.ee_DATA_STRUCT_REF_ST, varDecl.Pos);
                                }
                                // A field whose type resolved to a non-struct declaration must be
                                // a reference, unless it is an event or an enum.
                                if(
                                    !(varDecl.Type.ResolvedDecl is CASTStructDecl) &&
                                    !(varDecl.Type.IsReference) && 
                                    !(varDecl is CASTEventDecl) && 
                                    varDecl.Type.InternalType != EClarType.ENUM)
                                {
                                    CError.Report(ErrorCode.ee_DATA_STRUCT_REF, varDecl.Pos);
                                }
                                // Fields declared with parameters are rejected.
                                if(varDecl.HasParams)
                                {
                                    CError.Report(ErrorCode.ee_DATA_STRUCT_PARAM, varDecl.Pos);
                                }
                            }
                        }
                    }
                }
            }
            return this;
        }       

        public override bool IsValueType
        {
            get
            {
                // Always true, so structs are handled as value types regardless of their members.
                return true;
            }
        }
        #endregion        
    }
}
#endregion
