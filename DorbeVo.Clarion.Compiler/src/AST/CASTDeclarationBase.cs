using System;
using System.Collections;
using System.Reflection;
using Clarion;
using M = Mono.Cecil;

namespace ClarionCompiler.AST
{
    /// <summary>
    /// Base of every declaration node: its names, attributes, access and the flags shared by
    /// classes, procedures, variables, parameters and namespaces.
    /// </summary>
    public abstract class CASTDeclaration : CASTElement, IComparable
    {
        protected string m_strName;
        protected string m_strOriginalName;
        protected string m_strGivenName;
        protected string m_strExtName;
        protected string m_strCodeGenName;
        protected string m_strPreName;
        protected string m_strChunkName;
        protected string m_strGlobalClassName;
        protected string m_strObsoleteMsg;
        protected EAccessModifier m_eAccessModifier = EAccessModifier.NA;
        protected CASTAttributeCollection m_collAttributes;

        private bool m_bImported;
        private bool m_bIsBuiltIn;
        private bool m_bIsNew;
        private bool m_bIsExtension;

        private static int m_iUniqueCou = 0;

        /// <summary>Words a declaration may not be named (C# keywords the generated code would hit).</summary>
        public static Hashtable m_htSoftWords;

        static CASTDeclaration()
        {
            m_htSoftWords = new Hashtable();
            foreach (string s in new string[] {
                "ABSTRACT", "AS", "BASE", "BOOL", "BYTE", "CHAR", "CHECKED", "CONST", "CONTINUE", "DECIMAL",
                "DEFAULT", "DELEGATE", "DO", "DOUBLE", "EVENT", "EXPLICIT", "EXTERN", "FIXED", "FLOAT",
                "FOR", "FOREACH", "IMPLICIT", "IN", "INT", "INTERNAL", "IS", "LOCK", "NAMESPACE", "NULL",
                "OBJECT", "OPERATOR", "OUT", "OVERRIDE", "PARAMS", "READONLY", "REF", "SBYTE", "SEALED",
                "SIZEOF", "STACKALLOC", "STRING", "STRUCT", "SWITCH", "THIS", "THROW", "TRY", "TYPEOF",
                "UINT", "ULONG", "UNCHECKED", "UNSAFE", "USHORT", "USING", "VOLATILE", "VOID", "WHILE" })
            {
                m_htSoftWords[s] = String.Empty;
            }
        }

        #region Kind and virtuals

        public abstract EDeclKind Kind { get; }

        /// <summary>Fills the declaration from a reflected type.</summary>
        public virtual void LoadFrom(Type oType, CASTElement oParent)
        {
            m_oParent = oParent;
            OriginalName = oType.Name;
            Imported = true;
        }

        /// <summary>Fills the declaration from a type read by Cecil.</summary>
        public virtual void LoadFrom(M.TypeDefinition oType, CASTElement oParent)
        {
            m_oParent = oParent;
            OriginalName = oType.Name;
            Imported = true;
        }

        bool m_bAttributesApplied;

        /// <summary>
        /// Resolves the declaration, then applies its source attributes once (procedures and
        /// namespaces apply theirs in their own resolution).
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            CASTElement oRet = base.ResolveNames(oParent, oOwnerClass, oParams);
            if (!m_bAttributesApplied && !Imported && !(this is CASTProcedureDecl) && !(this is CASTNamespace))
            {
                m_bAttributesApplied = true;
                ProcessAttributes();
            }
            return oRet;
        }

        /// <summary>Applies the attributes every declaration knows; subclasses add their own.</summary>
        public virtual void ProcessAttributes()
        {
            ProcessAccessModifiers();
            if (!AttributesExists)
                return;
            foreach (CASTAttribute attribute in Attributes)
            {
                // A .NET attribute ([Name(...)]) is resolved to its attribute class here, as the
                // module does with its own, so the code generator can emit it.
                if (attribute.DotNetStyle && !attribute.Processed)
                {
                    attribute.ResolveNames(this, null, null);
                    attribute.Processed = true;
                    continue;
                }
                switch (attribute.AttrType)
                {
                    case EASTAttributeType.STATIC:
                        attribute.Processed = true;
                        IsStatic = true;
                        break;
                    case EASTAttributeType.THREAD:
                        attribute.Processed = true;
                        Threaded = true;
                        break;
                    case EASTAttributeType.ABSTRACT:
                        attribute.Processed = true;
                        IsAbstract = true;
                        break;
                    case EASTAttributeType.SEALED:
                        attribute.Processed = true;
                        IsSealed = true;
                        break;
                    case EASTAttributeType.NEW:
                        attribute.Processed = true;
                        IsNew = true;
                        break;
                    case EASTAttributeType.NAME:
                        // the external name the generator and the runtime read (ExtName); a FILE takes its own
                        if (!attribute.Processed)
                            ExtName = attribute.GetStringFromAttribute(false, 1, 1, 0);
                        break;
                }
            }
        }

        /// <summary>Two declarations with the same signature; by default, the same kind and name.</summary>
        public virtual bool IsSignatureEqualTo(CASTDeclaration oDecl)
        {
            return oDecl != null && oDecl.Kind == Kind && String.Equals(oDecl.NameUp, NameUp);
        }

        /// <summary>Orders declarations by kind and then by name.</summary>
        public virtual int CompareTo(object obj)
        {
            CASTDeclaration oDecl = obj as CASTDeclaration;
            if (oDecl == null)
                return 1;
            int iCompare = Kind.CompareTo(oDecl.Kind);
            if (iCompare != 0)
                return iCompare;
            return String.Compare(NameUp, oDecl.NameUp, StringComparison.Ordinal);
        }

        /// <summary>Whether the name can stand where a type is expected.</summary>
        public virtual bool CanBeUsedAsType()
        {
            return false;
        }

        #endregion

        #region Names

        /// <summary>The name as written in the source or read from metadata.</summary>
        public virtual string OriginalName
        {
            get { return m_strOriginalName; }
            set
            {
                m_strOriginalName = value;
                m_strName = value;
            }
        }

        public string OriginalNameUp
        {
            get { return GetNameUp(m_strOriginalName); }
        }

        /// <summary>The name the declaration is looked up by.</summary>
        public virtual string Name
        {
            get { return m_strName != null ? m_strName : m_strOriginalName; }
            set
            {
                m_strName = value;
            }
        }

        public string NameUp
        {
            get { return GetNameUp(Name); }
        }

        /// <summary>The source name with the characters a .NET name cannot hold replaced.</summary>
        public string Orig_Name
        {
            get
            {
                string s = m_strOriginalName != null ? m_strOriginalName : Name;
                return s == null ? null : s.Replace(':', '_');
            }
        }

        /// <summary>The name shown in messages.</summary>
        public virtual string GivenName
        {
            get { return m_strGivenName != null ? m_strGivenName : Name; }
            set { m_strGivenName = value; }
        }

        /// <summary>The external name (NAME attribute).</summary>
        public string ExtName
        {
            get { return m_strExtName; }
            set { m_strExtName = value; }
        }

        /// <summary>The name the code generator gives the declaration.</summary>
        public string CodeGenName
        {
            get { return m_strCodeGenName != null ? m_strCodeGenName : Orig_Name; }
            set { m_strCodeGenName = value; }
        }

        /// <summary>The prefix (PRE attribute).</summary>
        public string PreName
        {
            get { return m_strPreName; }
            set { m_strPreName = value; }
        }

        public string ChunkName
        {
            get { return m_strChunkName; }
            set { m_strChunkName = value; }
        }

        /// <summary>The class that holds the global data and procedures of a namespace or module.</summary>
        public string GlobalClassName
        {
            get
            {
                // Data and procedures written in a namespace live in its global class.
                if (m_strGlobalClassName == null && !(this is CASTNamespace) && CurrentNamespace != null)
                    return CurrentNamespace.GlobalClassName;
                return m_strGlobalClassName;
            }
            set { m_strGlobalClassName = value; }
        }

        /// <summary>
        /// The name qualified by the declarations that hold this one (namespace, class),
        /// e.g. "Clarion.ClaString". It is worked out on each read, so it follows moves.
        /// </summary>
        public virtual string FullName
        {
            get { return GetFullName(); }
        }

        public string FullNameUp
        {
            get { return GetNameUp(FullName); }
        }

        /// <summary>The name of a member with its class: "Class.Member".</summary>
        public string MemberFullName
        {
            get
            {
                CASTDeclaration oOwner = ParentObject as CASTDeclaration;
                if (oOwner == null && OwnerClass != null)
                    oOwner = OwnerClass;
                if (oOwner == null || oOwner.FullName == null)
                    return Name;
                return oOwner.FullName + "." + Name;
            }
        }

        public string MemberFullNameUp
        {
            get { return GetNameUp(MemberFullName); }
        }

        public virtual string GetFullName()
        {
            // a local type takes the name the code generator gave it, nested in its procedure's class
            if (m_strCodeGenName != null && (IsClassDecl || this is CASTEnumDecl))
                return m_strCodeGenName;
            CASTElement oParent = ParentObject;
            while (oParent != null && !(oParent is CASTDeclaration) && oParent != oParent.ParentObject)
                oParent = oParent.ParentObject;
            CASTDeclaration oDecl = oParent as CASTDeclaration;
            if (oDecl == null || oDecl == this)
                return Name;
            string sParent = oDecl.FullName;
            if (String.IsNullOrEmpty(sParent))
                return Name;
            // a reflected delegate type is named by its full .NET name (CASTProcedureDecl.LoadFrom)
            if (Name != null && Name.StartsWith(sParent + ".", StringComparison.Ordinal))
                return Name;
            return sParent + "." + Name;
        }

        /// <summary>
        /// Called after declarations moved (namespaces combined, partial classes joined); full
        /// names are worked out on each read, so there is nothing to drop.
        /// </summary>
        public virtual void ClearFullNames()
        {
        }

        private static string GetNameUp(string s)
        {
            return s == null ? null : s.ToUpper();
        }

        /// <summary>A new name no source can hold, made from the declaration's name.</summary>
        public string GenUniqueName()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("__CLA_");
            foreach (char c in Orig_Name ?? String.Empty)
                sb.Append(Char.IsLetterOrDigit(c) ? c : '_');
            return sb.Append('_').Append(m_iUniqueCou++).ToString();
        }

        public static string GenUniqueNm()
        {
            return "__CLA_Unique_" + (m_iUniqueCou++).ToString();
        }

        /// <summary>Whether a name is a word the generated code cannot use.</summary>
        public static bool IsBadWord(string strName)
        {
            return strName != null && m_htSoftWords.ContainsKey(strName.ToUpper());
        }

        #endregion

        #region Attributes

        public CASTAttributeCollection Attributes
        {
            get
            {
                if (m_collAttributes == null)
                    m_collAttributes = new CASTAttributeCollection();
                return m_collAttributes;
            }
            set { m_collAttributes = value; }
        }

        public bool AttributesExists
        {
            get { return m_collAttributes != null && m_collAttributes.Count > 0; }
        }

        #endregion

        #region Access

        public EAccessModifier AccessModifier
        {
            get { return m_eAccessModifier; }
            set { m_eAccessModifier = value; }
        }

        /// <summary>
        /// Takes the access modifier from the attributes (PUBLIC, PRIVATE, PROTECTED, INTERNAL;
        /// PROTECTED with INTERNAL gives PROTINTERNAL). Returns true when none was given and the
        /// default (PUBLIC) was taken.
        /// </summary>
        public bool ProcessAccessModifiers()
        {
            if (m_eAccessModifier != EAccessModifier.NA)
                return false;
            bool bProtected = false, bInternal = false, bPrivate = false, bPublic = false;
            if (AttributesExists)
            {
                foreach (CASTAttribute attribute in Attributes)
                {
                    switch (attribute.AttrType)
                    {
                        case EASTAttributeType.PUBLIC: bPublic = true; attribute.Processed = true; break;
                        case EASTAttributeType.PRIVATE: bPrivate = true; attribute.Processed = true; break;
                        case EASTAttributeType.PROTECTED: bProtected = true; attribute.Processed = true; break;
                        case EASTAttributeType.INTERNAL: bInternal = true; attribute.Processed = true; break;
                    }
                }
            }
            if (bProtected && bInternal)
                m_eAccessModifier = EAccessModifier.PROTINTERNAL;
            else if (bPrivate)
                m_eAccessModifier = EAccessModifier.PRIVATE;
            else if (bProtected)
                m_eAccessModifier = EAccessModifier.PROTECTED;
            else if (bInternal)
                m_eAccessModifier = EAccessModifier.INTERNAL;
            else if (bPublic)
                m_eAccessModifier = EAccessModifier.PUBLIC;
            else
            {
                m_eAccessModifier = EAccessModifier.PUBLIC;
                return true;
            }
            return false;
        }

        /// <summary>Maps metadata access flags to one modifier; the first true flag wins.</summary>
        public void SetAccessModifier(bool bIsAssembly, bool bIsFamilyAndAssembly, bool bIsFamily, bool bIsFamilyOrAssembly, bool bIsPrivate, bool bIsPublic)
        {
            if (bIsAssembly || bIsFamilyAndAssembly)
                m_eAccessModifier = EAccessModifier.INTERNAL;
            else if (bIsFamily)
                m_eAccessModifier = EAccessModifier.PROTECTED;
            else if (bIsFamilyOrAssembly)
                m_eAccessModifier = EAccessModifier.PROTINTERNAL;
            else if (bIsPrivate)
                m_eAccessModifier = EAccessModifier.PRIVATE;
            else if (bIsPublic)
                m_eAccessModifier = EAccessModifier.PUBLIC;
        }

        /// <summary>The class this declaration is a member of, or null.</summary>
        private CASTClassDecl DeclaringClass
        {
            get
            {
                CASTElement oParent = ParentObject;
                if (oParent is CASTInterfaceRealization)
                    oParent = oParent.ParentObject;
                return oParent as CASTClassDecl;
            }
        }

        /// <summary>Whether code in oClass (null: outside any class) may use this declaration.</summary>
        public virtual bool IsAccessibleBy(CASTClassDecl oClass)
        {
            if (oClass != null && oClass.PartialParent != null)
                oClass = oClass.PartialParent;
            ProcessAccessModifiers();
            CASTClassDecl oOwner = DeclaringClass;
            bool bRet;
            if (oOwner == null || oOwner == oClass)
                bRet = true;
            else
            {
                switch (m_eAccessModifier)
                {
                    case EAccessModifier.INTERNAL:
                        bRet = IsLocalAssembly;
                        break;
                    case EAccessModifier.PRIVATE:
                        bRet = oClass != null && (oClass.FullName + ".").StartsWith(oOwner.FullName + ".", StringComparison.CurrentCultureIgnoreCase);
                        break;
                    case EAccessModifier.PROTECTED:
                        bRet = oClass != null && ((oClass.FullName + ".").StartsWith(oOwner.FullName + ".", StringComparison.CurrentCultureIgnoreCase) || oClass.IsInheritedFrom(oOwner));
                        break;
                    case EAccessModifier.PROTINTERNAL:
                        bRet = IsLocalAssembly || (oClass != null && ((oClass.FullName + ".").StartsWith(oOwner.FullName + ".", StringComparison.CurrentCultureIgnoreCase) || oClass.IsInheritedFrom(oOwner)));
                        break;
                    default:
                        bRet = true;
                        break;
                }
            }
            if (!bRet)
                return false;
            if (oOwner != null && oOwner != this)
                return oOwner.IsAccessibleBy(oClass);
            return true;
        }

        /// <summary>Whether this declaration is less accessible than oDecl (e.g. a PRIVATE type of a PUBLIC member).</summary>
        public bool IsLessAccessibleThan(CASTDeclaration oDecl)
        {
            if (oDecl == null)
                return false;
            ProcessAccessModifiers();
            oDecl.ProcessAccessModifiers();
            if (!IsLocalAssembly)
                return false;
            return CASTPropertyDecl.IsLessAccessMod(m_eAccessModifier, oDecl.AccessModifier);
        }

        /// <summary>A PRIVATE declaration at the global level: seen only in its own module.</summary>
        public bool IsGlobalPrivate
        {
            get { return (m_iFlags & EState.GlobalPrivate) != 0; }
            set { if (value) m_iFlags |= EState.GlobalPrivate; else m_iFlags &= ~EState.GlobalPrivate; }
        }

        /// <summary>Declared in the assembly being compiled (not imported).</summary>
        public bool IsLocalAssembly
        {
            get { return !m_bImported; }
        }

        #endregion

        #region Flags

        private bool GetFlag(EState e) { return (m_iFlags & e) != 0; }
        private void SetFlag(EState e, bool value) { if (value) m_iFlags |= e; else m_iFlags &= ~e; }

        public bool IsStatic { get { return GetFlag(EState.IsStatic); } set { SetFlag(EState.IsStatic, value); } }
        public bool IsAbstract { get { return GetFlag(EState.Abstract); } set { SetFlag(EState.Abstract, value); } }
        public bool IsSealed { get { return GetFlag(EState.Sealed); } set { SetFlag(EState.Sealed, value); } }
        public bool Threaded { get { return GetFlag(EState.Threaded); } set { SetFlag(EState.Threaded, value); } }
        public bool Duplicate { get { return GetFlag(EState.Duplicate); } set { SetFlag(EState.Duplicate, value); } }
        public bool NotSupported { get { return GetFlag(EState.NotSupported); } set { SetFlag(EState.NotSupported, value); } }
        public bool Implicit { get { return GetFlag(EState.Implicit); } set { SetFlag(EState.Implicit, value); } }
        public bool IsCaptured { get { return GetFlag(EState.Captured); } set { SetFlag(EState.Captured, value); } }
        public bool IsEnumerator { get { return GetFlag(EState.IsEnumerator); } set { SetFlag(EState.IsEnumerator, value); } }
        public bool IsObsolete { get { return GetFlag(EState.Obsolete); } set { SetFlag(EState.Obsolete, value); } }
        public bool IsObsoleteError { get { return GetFlag(EState.ObsoleteError); } set { SetFlag(EState.ObsoleteError, value); } }

        /// <summary>Loaded from a referenced assembly.</summary>
        public bool Imported { get { return m_bImported; } set { m_bImported = value; } }
        public bool IsBuiltIn { get { return m_bIsBuiltIn; } set { m_bIsBuiltIn = value; } }
        public bool IsNew { get { return m_bIsNew; } set { m_bIsNew = value; } }
        public bool IsExtension { get { return m_bIsExtension; } set { m_bIsExtension = value; } }

        public string ObsoleteMsg
        {
            get { return m_strObsoleteMsg; }
            set { m_strObsoleteMsg = value; }
        }

        /// <summary>Marks the declaration obsolete when the member carries [Obsolete].</summary>
        public void SetObsolete(MemberInfo oInfo, CASTCompileUnit oUnit)
        {
            object[] attrs = oInfo.GetCustomAttributes(typeof(ObsoleteAttribute), false);
            if (attrs.Length == 0)
                return;
            ObsoleteAttribute attr = (ObsoleteAttribute)attrs[0];
            IsObsolete = true;
            IsObsoleteError = attr.IsError;
            ObsoleteMsg = attr.Message;
        }

        /// <summary>Cecil form of SetObsolete.</summary>
        public void SetObsolete(M.ICustomAttributeProvider oInfo, CASTCompileUnit oUnit)
        {
            if (!oInfo.HasCustomAttributes)
                return;
            foreach (M.CustomAttribute attr in oInfo.CustomAttributes)
            {
                if (attr.AttributeType.FullName != "System.ObsoleteAttribute")
                    continue;
                IsObsolete = true;
                if (attr.ConstructorArguments.Count > 0)
                    ObsoleteMsg = attr.ConstructorArguments[0].Value as string;
                if (attr.ConstructorArguments.Count > 1 && attr.ConstructorArguments[1].Value is bool)
                    IsObsoleteError = (bool)attr.ConstructorArguments[1].Value;
                return;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The later of this declaration's position and oOther's (the one a duplicate is reported at).
        /// </summary>
        public CASTPosition SelectLatestPosition(CASTElement oOther)
        {
            CASTPosition oPos = Pos;
            if (oOther != null && oOther.Pos != null && (oPos == null ||
                (oOther.Pos.File == oPos.File && (oOther.Pos.Line > oPos.Line ||
                (oOther.Pos.Line == oPos.Line && oOther.Pos.Column > oPos.Column)))))
                oPos = oOther.Pos;
            return oPos;
        }

        /// <summary>
        /// Makes the empty declaration of the right kind for a reflected type; the caller registers
        /// it and then loads its members (LoadFrom).
        /// </summary>
        public static CASTDeclaration Preload(Type oType, CASTCompileUnit oUnit)
        {
            return Preload(oType.Name, oType.IsEnum, oType.IsValueType, oType.IsInterface,
                oType.IsSubclassOf(typeof(MulticastDelegate)));
        }

        public static CASTDeclaration Preload(M.TypeDefinition oType, CASTCompileUnit oUnit)
        {
            return Preload(oType.Name, oType.IsEnum, oType.IsValueType, oType.IsInterface,
                oType.BaseType != null && oType.BaseType.FullName == "System.MulticastDelegate");
        }

        /// <summary>A delegate type is a delegate procedure (CASTProcedureDecl.LoadFrom reads its Invoke).</summary>
        static CASTDeclaration Preload(string strName, bool bEnum, bool bValueType, bool bInterface, bool bDelegate)
        {
            CASTDeclaration oDecl;
            if (bDelegate)
                oDecl = new CASTProcedureDecl();
            else if (bEnum)
                oDecl = new CASTEnumDecl(strName, null);
            else if (bValueType)
                oDecl = new CASTStructDecl();
            else
                oDecl = new CASTClassDecl(bInterface);
            oDecl.m_strOriginalName = strName;
            oDecl.m_strName = strName;
            oDecl.Imported = true;
            return oDecl;
        }

        /// <summary>The type that stands for a generic parameter itself.</summary>
        public static CASTType MakeVirtualType(CASTGenericParam oParam)
        {
            CASTType oType = new CASTType(EClarType.GENERIC_PARAM, oParam, ERWAccess.READWRITE, false, 0);
            oType.InitParent = oParam;
            return oType;
        }

        /// <summary>A type to be inferred for a generic parameter.</summary>
        public static CASTType MakeInferType(CASTGenericParam oParam)
        {
            CASTType oType = new CASTType(EClarType.INFER_TYPE);
            oType.InitParent = oParam;
            oType.ResolvedElement = new CASTInferType();
            return oType;
        }

        /// <summary>
        /// Binds generic parameters to the given arguments, in order, in a copy of context (the
        /// caller's context stays as it is).
        /// </summary>
        public static CASTGenericContext GenGenericContext(CASTGenericContext context, CASTGenericArgCollection args, CASTGenericParamCollection pars)
        {
            if (args == null || pars == null || args.Count == 0)
                return context;
            CASTGenericContext res = context == null ? new CASTGenericContext() : (CASTGenericContext)context.Clone();
            int n = Math.Min(args.Count, pars.Count);
            for (int i = 0; i < n; i++)
                res[pars.Items[i]] = args[i];
            return res;
        }

        #endregion
    }
}
