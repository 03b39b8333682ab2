/*
 * Turns compiler AST type nodes into CodeDOM type references, generic type parameters and
 * attributes for generated .NET code. GetTypeName picks the emitted name: a class declared inside
 * a procedure or routine uses its CodeGenName (prefixed by an enclosing local class when nested),
 * a generic parameter uses its own name, and any other type uses DotNetNameGen, flagged global
 * when IsGlobal finds no enclosing procedure or routine. The ConvertType overloads wrap that name
 * in a CodeTypeReference, convert generic arguments recursively and add array ranks. A static
 * table, filled once, maps Clarion types to SqlTypes names for GetSqlType.
 */
using System;
using System.CodeDom;
using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
	internal class CASTTypeConverter
	{
		/// <summary>
		/// Keyed by EClarType, valued by fully qualified System.Data.SqlTypes names; written only
		/// by the static constructor and read by GetSqlType.
		/// </summary>
		static private System.Collections.Hashtable m_SqlTypes;
		//----------------------------------------------------------------------
		static CASTTypeConverter()
		{
			m_SqlTypes = new System.Collections.Hashtable();

			m_SqlTypes[EClarType.BOOL] = "System.Data.SqlTypes.SqlBoolean";
			m_SqlTypes[EClarType.BYTE] = "System.Data.SqlTypes.SqlByte";
			// SqlByte is unsigned, so a signed byte is widened to SqlInt16 to keep its negative
			// values.
			m_SqlTypes[EClarType.SBYTE] = "System.Data.SqlTypes.SqlInt16";
			m_SqlTypes[EClarType.CHAR] = "System.Data.SqlTypes.SqlString";
			m_SqlTypes[EClarType.SHORT] = "System.Data.SqlTypes.SqlInt16";
			m_SqlTypes[EClarType.USHORT] = "System.Data.SqlTypes.SqlInt32";
			m_SqlTypes[EClarType.LONG] = "System.Data.SqlTypes.SqlInt64";
			m_SqlTypes[EClarType.ULONG] = "System.Data.SqlTypes.SqlDecimal";

			m_SqlTypes[EClarType.SIGNED] = "System.Data.SqlTypes.SqlInt32";
			m_SqlTypes[EClarType.UNSIGNED] = "System.Data.SqlTypes.SqlInt64";

			m_SqlTypes[EClarType.SREAL] = "System.Data.SqlTypes.SqlSingle";
			m_SqlTypes[EClarType.REAL] = "System.Data.SqlTypes.SqlDouble";
			m_SqlTypes[EClarType.BFLOAT4] = "System.Data.SqlTypes.SqlSingle";
			m_SqlTypes[EClarType.BFLOAT8] = "System.Data.SqlTypes.SqlDouble";

			m_SqlTypes[EClarType.DECIMAL] = "System.Data.SqlTypes.SqlDecimal";
			m_SqlTypes[EClarType.PDECIMAL] = "System.Data.SqlTypes.SqlDecimal";

			m_SqlTypes[EClarType.STRING] = "System.Data.SqlTypes.SqlString";
			m_SqlTypes[EClarType.CLASTRING] = "System.Data.SqlTypes.SqlString";
			m_SqlTypes[EClarType.ASTRING] = "System.Data.SqlTypes.SqlString";
			m_SqlTypes[EClarType.CSTRING] = "System.Data.SqlTypes.SqlString";
			m_SqlTypes[EClarType.PSTRING] = "System.Data.SqlTypes.SqlString";

			m_SqlTypes[EClarType.DATE] = "System.Data.SqlTypes.SqlDateTime";
			m_SqlTypes[EClarType.TIME] = "System.Data.SqlTypes.SqlDateTime";
		}
		internal static string GetTypeName(CASTType tp, out bool bGbl)
		{
			// Only a resolved class declaration with a parent can take the local naming paths;
			// anything else falls through to the generic-parameter or global checks.
			if (tp.ResolvedElement != null &&
					 tp.ResolvedElement.IsClassDecl &&
					 tp.ResolvedElement.ParentObject != null)
			{
				if (tp.ResolvedElement.ParentObject is CASTProcedureDefinition ||
						tp.ResolvedElement.ParentObject is CASTRoutineDefinition)
				{
					bGbl = false;
					// A class declared directly in a procedure or routine is named by its
					// CodeGenName alone, with no namespace and no global prefix.
					return tp.ResolvedDecl.CodeGenName;
				}
				// A type inside such a class (the record of a local QUEUE) is named through it.
				CASTElement oOuter = tp.ResolvedElement.ParentObject;
				if (oOuter.IsClassDecl && (oOuter.ParentObject is CASTProcedureDefinition ||
						oOuter.ParentObject is CASTRoutineDefinition))
				{
					bGbl = false;
					// For example, a record with CodeGenName R inside a local class with
					// CodeGenName Q is emitted as "Q.R".
					return ((CASTDeclaration)oOuter).CodeGenName + "." + tp.ResolvedDecl.CodeGenName;
				}
			}
			// A generic parameter is emitted by its bare name so it binds to the type parameter of
			// the generic declaration in scope; it is never global.
			if(tp.ResolvedElement != null && tp.ResolvedElement is CASTGenericParam)
			{
				bGbl = false;
				return ((CASTGenericParam)tp.ResolvedElement).Name;
			}
			bGbl = IsGlobal(tp);
			return tp.DotNetNameGen();
		}

		public static bool IsGlobal(CASTType tp)
		{
			if (tp.ResolvedElement != null)
			{
				// Every ancestor is checked, not just the direct parent, so a type nested at any
				// depth under a procedure or routine is local; an unresolved type counts as
				// global.
				for (CASTElement p = tp.ResolvedElement.ParentObject; p != null; p = p.ParentObject)
				{
					if (p is CASTProcedureDefinition || p is CASTRoutineDefinition)
					{
						return false;
					}
				}
			}
			return true;
		}

		public static string GetSqlType(CASTType tp)
		{
			// The Hashtable indexer yields null for a missing key, so types absent from the table,
			// such as CLADECIMAL, return null.
			return (string)m_SqlTypes[tp.InternalType];
		}

		public static CodeTypeParameter ConvertTypeParam(CASTGenericParam param)
		{
			CodeTypeParameter tp = new CodeTypeParameter(param.Name);

			// A parameter owned by a Derived procedure declaration is returned without any
			// constraints.
			if (param.ParentObject is CASTProcedureDecl && ((CASTProcedureDecl)param.ParentObject).Derived)
			{
				return tp;
			}

			if ((param.GenericAttributes & EConstraints.CLASSTYPE) == EConstraints.CLASSTYPE)
			{
				tp.Constraints.Add(new CodeTypeReference(" class"));
			}

			bool bConstraintStruct = false;
			if ((param.GenericAttributes & EConstraints.ISVALTYPE) == EConstraints.ISVALTYPE)
			{
				tp.Constraints.Add(new CodeTypeReference(" struct"));
				bConstraintStruct = true;
			}

			if ((param.GenericAttributes & EConstraints.DEFAULTCTOR) == EConstraints.DEFAULTCTOR)
			{
				// C# rejects new() together with struct, and struct already implies a
				// parameterless constructor, so the constructor constraint is added only without
				// struct.
				if (!bConstraintStruct)
					tp.HasConstructorConstraint = true;
			}

			if (param.ConstraintsExists)
			{
				foreach (CASTType tpConstraint in param.Constraints)
				{
					// Explicit constraint types are converted with the same ConvertType used for
					// ordinary types.
					tp.Constraints.Add(ConvertType(tpConstraint));
				}
			}

			return tp;
		}

		//----------------------------------------------------------------------
		public static CodeTypeReference ConvertType(CASTType tp)
		{
			bool bGbl;
			string s = GetTypeName(tp, out bGbl);
			CodeTypeReference ctr = new CodeTypeReference(s);
			// GlobalReference makes the C# generator prefix the name with global::, so a local
			// name cannot shadow it.
			if (bGbl)
			{
				ctr.Options = CodeTypeReferenceOptions.GlobalReference;
			}
			if (tp.GenericArgsExists)
			{
				foreach (CASTType tpSub in tp.GenericArgs)
				{
          // Each generic argument is converted with its own Dimensions so an array argument keeps
          // its rank.
          ctr.TypeArguments.Add(ConvertType(tpSub, tpSub.Dimensions));
				}
			}
			return ctr;
		}

    //----------------------------------------------------------------------
    public static CodeAttributeDeclaration GenTypeAttr(CASTType tp)
    {
      // examples:  [ClaType(EClaType.CT_PDECIMAL)] - decl Decimal field packed
      //  [ClaType(EClaType.CT_CSTRING)] - decl CString field
      string sct;
      switch (tp.InternalType)
      {
        // Only these types get an attribute; any other type returns null, so callers must allow
        // for no attribute.
        case EClarType.CLADECIMAL:
        case EClarType.PDECIMAL:
        case EClarType.ASTRING:
        case EClarType.CLASTRING:
        case EClarType.CSTRING:
        case EClarType.PSTRING:
        case EClarType.BFLOAT4:
        case EClarType.BFLOAT8:
          // The enum member name comes from the EClarType name, e.g. PDECIMAL gives CT_PDECIMAL.
          sct = "CT_" + tp.InternalType;
          break;
        default:
          return null;
      }

      CodeFieldReferenceExpression cfr = new CodeFieldReferenceExpression(
          new ClaCodeTypeReferenceExpression(typeof(Clarion.EClaType)), sct);
      CodeAttributeArgument cattr = new CodeAttributeArgument(cfr);
      CodeAttributeDeclaration cattr2 =
          new CodeAttributeDeclaration(new ClaCodeTypeReference("Clarion.ClaType"), cattr);

      return cattr2;
    }

    //----------------------------------------------------------------------
    public static CodeTypeReference ConvertType(CASTType tp, int dims)
    {
	  // Defaults to no wrapper, which also means no var wrapper.
	  return ConvertType(tp, dims, false);
    }

    //----------------------------------------------------------------------
    public static CodeTypeReference ConvertType(CASTType tp, int dims, bool bReference)
    {
      return ConvertType(tp, dims, bReference, false);
    }

    //----------------------------------------------------------------------
    // make simple type reference with options to make packed decimal attr and array dims
    // example: [ClaType(EClaType.CT_PDECIMAL)] decimal[,,,]
    public static CodeTypeReference MakeElem(String name, int[] extdims, out CodeTypeReference tpBase)
    {
      CodeTypeReference tp = new CodeTypeReference(name);
      tpBase = tp;

      if(extdims == null)
        return tp;

      // Wrapping runs from the last entry back, so extdims[0] ends outermost: {2,3} gives a rank-2
      // array whose elements are rank-3 arrays of name; tpBase keeps the innermost element for
      // options and type arguments.
      for(int i=extdims.Length-1;i>=0;i--)
      {
        tp = new CodeTypeReference(tp, extdims[i]);
      }
      return tp;
    }
    //----------------------------------------------------------------------
    public static CodeTypeReference ConvertType(CASTType tp, int dims, bool bWrapper, bool bVar)
    {
        bool bGblName = true;
        string s;
        // A value type needing a wrapper is replaced by a wrapper class name chosen by bVar;
        // bGblName then stays true.
        if(bWrapper && tp.IsValueType())
        {
            if(bVar)
                s = CASTReferenceWrapperSupport.GetVarName(tp);
            else
                s = CASTReferenceWrapperSupport.GetRefName(tp);
        }
        else
            s = GetTypeName(tp, out bGblName);
          CodeTypeReference tpBase;
      CodeTypeReference tpAppliedExt = MakeElem(s, tp.ExtDims, out tpBase);
      // The global option goes on the innermost element, where the type name is written, not only
      // on the outer array.
      if (bGblName)   // case where we generate a global reference
        tpBase.Options = CodeTypeReferenceOptions.GlobalReference;

      if(tp.GenericArgsExists)
      {
        foreach(CASTType tpSub in tp.GenericArgs)
        {
          tpBase.TypeArguments.Add(ConvertType(tpSub, tpSub.Dimensions));
        }
      }
      // The declared dims are applied outside any extdims ranks, and the result is also marked
      // global when the name is.
      CodeTypeReference tpElem = new CodeTypeReference(tpAppliedExt, dims);
      if (bGblName)   // case where we generate a global reference
        tpElem.Options = CodeTypeReferenceOptions.GlobalReference;
      return tpElem;
    }

    //----------------------------------------------------------------------
    public static string GenUnderscoreName(CASTType tp)
    {
      string sFQ = tp.DotNetName();
      // Dots become underscores, e.g. "A.B.C" becomes "A_B_C".
      string sUnder = sFQ.Replace('.', '_');
      return sUnder;
    }
	}
}
