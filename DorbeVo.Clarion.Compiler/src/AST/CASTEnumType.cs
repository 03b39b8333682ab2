/*
 * Models three kinds of declarations for the compiler's syntax tree: queue declarations,
 * enumerations with their items, and ITEMIZE blocks. An enumeration is built either from parsed
 * items or from a compiled enum type, read through reflection or through Mono.Cecil. When a parsed
 * enumeration resolves names, its items get their values in declaration order; an item with a
 * value expression evaluates it, and items without one continue counting from it. A queue resolves
 * its parent type first, then its own members, and only then collects its keys. IsValidKey depends
 * on that key table.
 */
using ClarionCompiler.AST;
using Clarion;
using Mono.Cecil;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace ClarionCompiler.AST
{
    public class CASTQueueDecl : CASTGroupDecl
    {
        public const string m_strPrefix = "__CLA_QGrp_";

        /// <summary>
        /// Stays null until ResolveNames runs, so Keys returns null and IsValidKey cannot be used
        /// before the queue is resolved.
        /// </summary>
        protected Hashtable m_htKeys;

        public CASTQueueDecl()
        {
            TypeOnly = false;
        }

        public override EDeclKind Kind
        {
            get { return EDeclKind.Queue; }
        }

        /// <summary>
        /// Creates the child collection on first use, then hands the element to the collection's
        /// Combine instead of a plain Add.
        /// </summary>
        public void CombineChild(CASTDeclaration oElem)
        {
            if (!DeclarationsExists)
            {
                Declarations = new CASTDeclarationCollection();
            }
            Declarations.Combine(oElem);
        }

        /// <summary>
        /// Returns the first child that is a group declaration, in declaration order, or null if
        /// there are no children or none is a group; ResolveNames uses it as the queue's record
        /// group.
        /// </summary>
        public CASTGroupDecl GetInnerGroup()
        {
            if (DeclarationsExists)
            {
                foreach (CASTDeclaration oDecl in Declarations.Items)
                {
                    if (oDecl is CASTGroupDecl)
                    {
                        return (CASTGroupDecl)oDecl;
                    }
                }
            }
            return null;
        }

        public Hashtable Keys {
            get
            {
                return m_htKeys;
            }
        }

        /// <summary>
        /// Resolves the queue against its own Parent and OwnerClass with no parameters, for callers
        /// that have no resolution context of their own.
        /// </summary>
        public void ForceResolve()
        {
            ResolveNames(Parent, OwnerClass, null );
        }

        /// <summary>
        /// The Resolved flag makes repeated calls return at once, so the parent handling and key
        /// collection run at most once.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams )
        {
            if (Resolved) return this;

            if (Parent != null)
            {
                // The parent type is resolved first because its resolved element decides below
                // whether the inner group inherits from another queue's group.
                Parent.ResolveNames(oParent, oOwnerClass, oParams );
                // The inner group gets its own copy of the parent type, so pointing that copy at a
                // group below leaves the queue's Parent untouched.
                GetInnerGroup().Parent = (CASTType)Parent.Clone();
                if (Parent.ResolvedElement is CASTQueueDecl)
                {
                    // When deriving from another queue, the inner group's parent becomes that
                    // queue's inner group, so the record layout extends the base queue's record.
                    GetInnerGroup().Parent.ResolvedElement = ((CASTQueueDecl)Parent.ResolvedElement).GetInnerGroup();
                }
            }

            // Runs even when Parent is null, so a queue with no parent throws here; when the
            // parent is not itself a queue it is replaced by a plain QUEUE type with the same name
            // and position.
            if (!(Parent.ResolvedElement is CASTQueueDecl))
            {
                CASTPosition oPos = Parent.Pos;
                string sName = Parent.Name;
                Parent = new CASTType(EClarType.QUEUE);
                Parent.Pos = oPos;
                Parent.Name = sName;
            }

            // A new table is created on every resolve that gets this far, so keys from a previous
            // state are never kept.
            m_htKeys = new Hashtable();

            base.ResolveNames(oParent, oOwnerClass, oParams);

            // Keys are gathered only after base resolution, when the inner group's members have
            // resolved elements to use as table keys.
            GetInnerGroup().AddKeysToHashtable(m_htKeys);

            return this;
        }

        /// <summary>
        /// The table holds resolved declarations, not names: an expression counts as a key if it
        /// resolves to one of them, or if it is a unary operator other than Not applied to one. A
        /// Not expression is rejected even when its operand is a key.
        /// </summary>
        public bool IsValidKey(CASTExpression oExpr)
        {
            return oExpr.ResolvedElement != null && (
                (m_htKeys.Contains(oExpr.ResolvedElement)) ||
                (
                    oExpr is CASTUnaryOperatorExpr &&
                    ((CASTUnaryOperatorExpr)oExpr).Operator != EASTUnaryOperatorType.Not &&
                    m_htKeys.Contains(((CASTUnaryOperatorExpr)oExpr).Expr.ResolvedElement)
                )
            );
        }

    }




    public class CASTEnumItem : CASTDeclaration
    {
        /// <summary>
        /// Holds the item's numeric value as a decimal; parsed items start at 0 until the enclosing
        /// enumeration or the value expression assigns one.
        /// </summary>
        private decimal m_lValue;

        private CASTExpression m_oValueExpr;
        private CASTRegion m_oValueExprReg;

        /// <summary>
        /// Used for parsed items, which carry a source position but no value yet.
        /// </summary>
        public CASTEnumItem( string strName, CASTPosition oPos )
        {
            OriginalName = strName;
            Pos = oPos;
        }

        /// <summary>
        /// Used when loading compiled enums, where the value is already known and no source
        /// position exists.
        /// </summary>
        public CASTEnumItem(string strName, decimal lValue)
        {
            OriginalName = strName;
            m_lValue = lValue;
        }

        public override EDeclKind Kind
        {
            get { return EDeclKind.Item; }
        }

        public CASTExpression ValueExpr
        {
            get
            {
                return m_oValueExpr;
            }
            set
            {
                m_oValueExpr = value;
            }
        }

        public CASTRegion ValueExprReg
        {
            get
            {
                return m_oValueExprReg;
            }
            set
            {
                m_oValueExprReg = value;
            }
        }

        public decimal Value
        {
            get
            {
                return m_lValue;
            }

            set
            {
                m_lValue = value;
            }

        }

        /// <summary>
        /// Only names are compared, ignoring case; two items with the same name but different
        /// values count as equal.
        /// </summary>
        public override bool IsSignatureEqualTo(CASTDeclaration oDecl)
        {
            return Name.Equals(oDecl.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// oParams here is the running counter passed by CASTEnumDecl.ResolveNames, forwarded
        /// unchanged to the base class and to the value expression.
        /// </summary>
        public override CASTElement ResolveNames( CASTElement oParent, CASTClassDecl oOwnerClass, object oParams )
        {
            base.ResolveNames(oParent, oOwnerClass, oParams );

            AccessModifier = EAccessModifier.PUBLIC;

            if (m_oValueExpr != null)
            {
                // The expression is resolved only once, with this item as the resolving element,
                // so names inside it go through Lookup below.
                if (m_oValueExpr.ResolvedElement == null)
                {
                    m_oValueExpr.ResolvedParent = ParentObject;
                    m_oValueExpr = (CASTExpression)m_oValueExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams );
                }

                // The expression is evaluated with an empty table. A result that is not a constant
                // reports ERR_EnumValExpected at the item's position and leaves the previous value
                // in place.
                Hashtable ht = new Hashtable();
                object oRes = m_oValueExpr.Evaluate(ht);
                if (oRes == CASTExpression.NotAValue)
                {
                    CError.Report(ErrorCode.ERR_EnumValExpected, Pos);
                } else {
                    // The constant goes through a long conversion before being stored, so the
                    // decimal field holds a whole number; for example 7 stays 7.
                    m_lValue = RTLSupport.CastObjectToLong(oRes);
                }
            }

            return this;
        }

        /// <summary>
        /// Non-member lookups are sent to the enclosing enumeration, so a value expression can name
        /// sibling items, as in B = A + 1. Member references are resolved on the cached UNSIGNED
        /// type instead.
        /// </summary>
        public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args )
        {
            CASTElement oAST = null;
            if (eKind != EASTElementKind.MEMBERREF)
            {
                // lookup in Enum
                oAST = ((CASTEnumDecl)ParentObject).Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
            } else
            {
                // lookup in unsigned
                oAST = CASTType.GetResolvedCachedType(EClarType.UNSIGNED).Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
            }

            return oAST;
        }

        public override void Cleanup()
        {
        }
    }


    public class CASTEnumDecl : CASTDeclaration
    {
        /// <summary>
        /// Set only by the two LoadFrom overloads; parsed enumerations leave it null.
        /// </summary>
        private CASTType m_Underlay;

        protected CASTDeclarationCollection m_collItems;

        public CASTEnumDecl () { }

        public CASTEnumDecl(string name, CASTPosition oPos)
        {
            OriginalName = name;
            Pos = oPos;
        }

        public override EDeclKind Kind
        {
            get { return EDeclKind.Enum; }
        }

        public CASTType UnderlayType
        {
            get
            {
                return m_Underlay;
            }
        }

        /// <summary>
        /// Only declarations are added; other elements are silently ignored. The collection is
        /// created and assigned here because the Items getter returns a new, unstored empty
        /// collection when none exists, and anything added to that would be lost.
        /// </summary>
        public void AddChild( CASTElement oElem )
        {
            if (oElem is CASTDeclaration)
            {
                if (!ItemsExists)
                {
                    Items = new CASTDeclarationCollection();
                }
                Items.Add(oElem);
            }
        }

        public CASTDeclarationCollection Items
        {
            get
            {
                // Returns a fresh empty collection rather than null, so callers can count or
                // iterate without checking; ItemsExists tells whether items were really set.
                if (m_collItems == null) return new CASTDeclarationCollection();

                return m_collItems;
            }

            set
            {
                m_collItems = value;
            }
        }

        public bool ItemsExists
        {
            get
            {
                return m_collItems != null;
            }
        }

        public override bool CanBeUsedAsType()
        {
            return true;
        }

        /// <summary>
        /// For an enum type, Type.GetTypeCode reports the code of its underlying integer type, so
        /// this maps the CLR integer kinds to the matching Clarion types; anything else becomes NA.
        /// The new type is resolved in this declaration's parent scope before it is returned.
        /// </summary>
        public CASTType GetEnumUnderlayType( Type oType )
        {
             System.TypeCode eTypeCode = Type.GetTypeCode(oType);

             EClarType eType;

             switch (eTypeCode)
            {
                case System.TypeCode.Byte:
                    eType = EClarType.BYTE;
                    break;
                case System.TypeCode.SByte:
                    eType = EClarType.SBYTE;
                    break;
                case System.TypeCode.Int16:
                    eType = EClarType.SHORT;
                    break;
                case System.TypeCode.UInt16:
                    eType = EClarType.USHORT;
                    break;
                case System.TypeCode.Int32:
                    eType = EClarType.SIGNED;
                    break;
                case System.TypeCode.UInt32:
                    eType = EClarType.UNSIGNED;
                    break;
                case System.TypeCode.Int64:
                    eType = EClarType.LONG;
                    break;
                case System.TypeCode.UInt64:
                    eType = EClarType.ULONG;
                    break;
                default:
                    eType = EClarType.NA;
                    break;
            }

            CASTType oType2 = new CASTType(eType);
            oType2.InitParent = ParentObject;
            oType2.ForceResolve();

            return oType2;
        }

        public override void LoadFrom(Type oType, CASTElement oParent)
        {
            // The parent is stored before anything else, so the underlying type below resolves in
            // the right scope.
            m_oParent = oParent;

            OriginalName = oType.Name;

            Items = new CASTDeclarationCollection();

            FieldInfo[] oFIs = oType.GetFields();

            // skip first item, it is the int marker
            m_Underlay = GetEnumUnderlayType( oType );

            // Holds upper-cased names already taken.
            System.Collections.Generic.HashSet<string> oNames = new System.Collections.Generic.HashSet<string>();
            for (int i = 1; i < oFIs.Length; i++)
            {
                // Names that differ only in case are one name in the language: the first is kept.
                if (!oNames.Add(oFIs[i].Name.ToUpperInvariant()))
                    continue;
                // GetRawConstantValue returns the constant in its underlying integer type, and it
                // is widened to decimal here so every underlying size fits in the item's value.
                CASTEnumItem oItem = new CASTEnumItem(oFIs[i].Name, Convert.ToDecimal(oFIs[i].GetRawConstantValue()) );

                oItem.SetObsolete(oFIs[i], CompileUnit);

                // Items loaded here get no ResolveNames pass from this class, so their parent link
                // is set directly.
                oItem.ResolvedParent = this;

                Items.Add(oItem);
            }
        }

        //mono
        public static TypeReference GetEnumUnderlyingType(TypeDefinition self)
        {
            Mono.Collections.Generic.Collection<Mono.Cecil.FieldDefinition> fields = self.Fields;
            for (int i=0;i < fields.Count; i++)
            {
                FieldDefinition current = fields[i];
                if (current.Name == "value__")
                {
                    return current.FieldType;
                }
            }
            throw new ArgumentException();        
        }

        //mono
        public override void LoadFrom(Mono.Cecil.TypeDefinition oType, CASTElement oParent)
        {
            m_oParent = oParent;

            OriginalName = oType.Name;
            
            Items = new CASTDeclarationCollection();

            TypeReference oUnderlyingType = GetEnumUnderlyingType(oType );

            m_Underlay = new CASTType(oUnderlyingType);
            m_Underlay.InitParent = ParentObject;
            m_Underlay.ForceResolve();

            Mono.Collections.Generic.Collection<Mono.Cecil.FieldDefinition> fields = oType.Fields;

            // skip first item, it is the int marker
            for (int i = 1; i < fields.Count; i++)
            {
                // Besides skipping index 0, any field named value__ is also skipped by name, so
                // the marker field is never turned into an item wherever it appears.
                if (fields[i].Name != "value__" )
                {
                    // Cecil's Constant holds the literal in its stored integer type; it is widened
                    // to decimal as in the reflection loader.
                    CASTEnumItem oItem = new CASTEnumItem(fields[i].Name, Convert.ToDecimal(fields[i].Constant));
                    oItem.SetObsolete(fields[i], CompileUnit);

                    oItem.ResolvedParent = this;

                    Items.Add(oItem);
                }
            }
        }

        /// <summary>
        /// Two enumerations match when they have the same runtime class, the same name ignoring
        /// case, the same number of items, and every item name of this one is found in the other.
        /// For example, {X, Y} matches {y, x}, but values are not compared, because item equality
        /// looks only at names.
        /// </summary>
        public override bool IsSignatureEqualTo(CASTDeclaration oDecl)
        {
            CASTEnumDecl oEnum = oDecl as CASTEnumDecl;

            if (oEnum == null || GetType() != oDecl.GetType())
            {
                return false;
            }

            if (!Name.Equals(oDecl.Name, StringComparison.CurrentCultureIgnoreCase)) return false;
            if (Items.Count != oEnum.Items.Count) return false;

            foreach (CASTDeclaration oDeclCur in Items.Items)
            {
                string sNameUp = oDeclCur.NameUp;
                if (!oEnum.Items.Contains(sNameUp))
                {
                    return false;
                }

                if (!oDeclCur.IsSignatureEqualTo((CASTDeclaration)oEnum.Items[sNameUp]))
                {
                    return false;
                }
            }
            return true;
        }

        public override CASTElement ResolveNames( CASTElement oParent, CASTClassDecl oOwnerClass, object oParams )
        {
            base.ResolveNames(oParent, oOwnerClass, oParams );

            // Counter for items without an explicit value; it starts at 0 and is passed to each
            // item as oParams.
            long lEnumValue = 0;
            if (ItemsExists)
            {
                foreach (CASTDeclaration oDecl in Items.Items)
                {
                    // Each item is resolved before its value is read, so an item with an
                    // expression has already evaluated it at this point.
                    oDecl.ResolveNames(oParent, oOwnerClass, lEnumValue );
                    if (oDecl is CASTEnumItem)
                    {
                        if (((CASTEnumItem)oDecl).ValueExpr != null)
                        {
                            // Numbering continues after an explicit value: A, B = 10, C gives A =
                            // 0, B = 10, C = 11. If the expression failed, counting continues
                            // after the value the item already held.
                            lEnumValue = (long)((CASTEnumItem)oDecl).Value + 1;
                        }
                        else
                        {
                            ((CASTEnumItem)oDecl).Value = lEnumValue;
                            lEnumValue++;
                        }
                    }
                }
            }
            return this;
        }

        /// <summary>
        /// Own items are matched by upper-cased name first. Failing that, member references go to
        /// the UNSIGNED type, and all other lookups go to the enclosing scope.
        /// </summary>
        public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args )
        {
            CASTElement oAST = null;

            if (ItemsExists && Items.Contains(strNameUp))
            {
                oAST = (CASTElement)Items[strNameUp];
            }
            else if (eKind == EASTElementKind.MEMBERREF)
            {
                // lookup in unsigned
                oAST = CASTType.GetResolvedCachedType(EClarType.UNSIGNED).Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
            }
            else
            {
                oAST = ParentObject.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
            }

            return oAST;
        }

        public override void Cleanup()
        {
        }
    }

    /// <summary>
    /// Clarion type: ITEMIZE
    /// </summary>
    public class CASTItemizeDecl : CASTEnumDecl
    {
        public CASTItemizeDecl(string name, CASTPosition oPos)
        {
            OriginalName = name;
            Pos = oPos;
        }

        public override EDeclKind Kind
        {
            get { return EDeclKind.Itemize; }
        }

        /// <summary>
        /// Holds the text of the block's PRE attribute; it stays null when none was given.
        /// </summary>
        private string sPre;
        public String Pre {
            get
            {
                return sPre;
            }

            set
            {
                sPre = value;
            }
        }

        public override void Cleanup()
        {
        }

        /// <summary>
        /// Shows the kind followed by the prefix when one is set, otherwise by the declared name.
        /// </summary>
        public override string ToString()
        {
            if (Pre != null) return Kind + ": " + Pre;
            return Kind + ": " + OriginalName;
        }
    }
}
