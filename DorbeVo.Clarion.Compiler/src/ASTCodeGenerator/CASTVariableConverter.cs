/*
 * Turns one parsed variable declaration into CodeDOM. The result is either a local variable
 * statement from ConvertToVariable or a class field from ConvertToField, plus the statements
 * needed to initialize it. Both paths set m_bField and then call Process. Process picks the CLR
 * type, builds the initial value in GenInitValue and then places it as an initializer expression
 * or as init statements in GenInitStatements. Field conversion also attaches Clarion runtime
 * attributes for picture, type, value kind, dimensions, name and storage offset. Init statements
 * build up in one shared collection, which CreateNullFlag also appends to.
 */
using System;
using System.Collections;
using System.CodeDom;
using ClarionCompiler.AST;
using ClarionCompilerFile;
using Clarion;
using System.Reflection;


namespace ClarionCompiler.ASTCodeGenerator
{
  #region CASTVariableConverter
  internal class CASTVariableConverter : CASTDeclarationConverterBase
  {
    /// <summary>
    /// Prefix for the index parameters of the generated GetSql_ method, giving Idx0, Idx1 and so
    /// on, one per dimension.
    /// </summary>
    public const string m_IdxPrefix = "Idx";
    public const System.CodeDom.MemberAttributes m_PublicAttr = System.CodeDom.MemberAttributes.Final | System.CodeDom.MemberAttributes.Public;
    private const string m_FieldTypeAttr = @"Clarion.FieldValueType";
    private const string m_FT_VALUE = "FT_VALUE";
    private const string m_FT_ELEMVALUE = "FT_ELEMVALUE";
    /// <summary>
    /// Name of the method that the generated group constructor call invokes at run time to get its
    /// prefix when the prefix can't be written as a literal.
    /// </summary>
    private const string m_GetPreName = "__CLA___GetPre";
    protected System.CodeDom.CodeTypeReference m_Type;
    private System.CodeDom.CodeExpression m_InitExpression;
    private System.CodeDom.CodeExpression m_InitValue;
    protected CASTVariableDecl m_vd;
    /// <summary>
    /// Converted dimension expressions, filled by ProcessDIM only for fixed arrays; CreateNullFlag
    /// reuses them to size its flag array.
    /// </summary>
    private System.CodeDom.CodeExpressionCollection m_cdDims = new System.CodeDom.CodeExpressionCollection();
    /// <summary>
    /// Statements that initialize a field, or fill array elements, after its declaration; appended
    /// by GenInitStatements and CreateNullFlag.
    /// </summary>
    private System.CodeDom.CodeStatementCollection m_InitStatements = new System.CodeDom.CodeStatementCollection();
    private CASTType m_tp;
    protected bool m_bField;
    /// <summary>
    /// Set from the declared type in ProcessDIM: m_bArray when it has dimensions, m_bArrayRef when
    /// those dimensions describe an array reference, which gets no allocation.
    /// </summary>
    private bool m_bArray;
    private bool m_bArrayRef;
    /// <summary>
    /// True only for a referenced, non-reference, value-typed local; its CLR type is then a wrapper
    /// built around the plain value.
    /// </summary>
    private bool m_bValueWrapper;

    #region CASTVariableConverter ---------
    public CASTVariableConverter(EDeclType eDclTp, CASTVariableDecl vd) : base(eDclTp)
    {
      m_vd = vd;
      m_tp = m_vd.Type;
    }
    #endregion

    #region ConvertToVariable
    /// <summary>
    /// Local variables are never fields, so clearing m_bField makes Process put the initializer in
    /// m_InitExpression instead of in init statements. It also lets referenced value locals be
    /// wrapped.
    /// </summary>
    public System.CodeDom.CodeVariableDeclarationStatement ConvertToVariable()
    {
      m_bField = false;
      InitVariableAttribute();
      Process();
      CodeVariableDeclarationStatement varDecl = new CodeVariableDeclarationStatement(m_Type, m_vd.Orig_Name, m_InitExpression);

      CompilerOptions opt = CASTCodeGenerator.GetInstance().GetCompOpt();
      if (!opt.noLines && m_vd.Pos != null)
      {
        varDecl.LinePragma = new CodeLinePragma(m_vd.Pos.UserFile, m_vd.Pos.UserLine);
      }

      return varDecl;
    }
    #endregion

    #region GetInitStatements
    public CodeStatementCollection GetInitStatements()
    {
      CompilerOptions opt = CASTCodeGenerator.GetInstance().GetCompOpt();

      if (!opt.noLines)
      {
        if (m_InitStatements != null && m_vd.Pos != null)
        {
          foreach (CodeStatement stm in m_InitStatements)
          {
            if (!(stm is CodeIterationStatement))
              stm.LinePragma = new CodeLinePragma(m_vd.Pos.UserFile, m_vd.Pos.UserLine);
          }
        }
      }
      return m_InitStatements;
    }
    #endregion


    #region ConvertToField
    /// <summary>
    /// The static checks must run before Process. A static local that isn't a class variable is
    /// flagged and given a generated unique name here, and GenInitStatements and GenArrayInit read
    /// that name through GetVarName when they build references to the field.
    /// </summary>
    public System.CodeDom.CodeMemberField ConvertToField()
    {
      m_bField = true;
      InitFieldAttribute();
      bool bStatic = false;
      if (IsStatic())
      {
        if (m_eParentDeclType == EDeclType.DT_LOCAL && !IsClassVar())
        {
          m_vd.IsLocalStatic = true;
          m_vd.m_strStaticLocalName = GenUniqueName();
        }
        bStatic = true;
      }

      Process();

      CodeMemberField varDecl = new CodeMemberField(m_Type, GetVarName());
      varDecl.InitExpression = m_InitExpression;
      varDecl.Attributes = m_Attrs;
      if (bStatic)
      {
        varDecl.Attributes |= MemberAttributes.Static;
      }

      // Thread-bound variables are always emitted as static fields; the ThreadStatic attribute is
      // left out in compact mode.
      if (m_bThread)
      {
        varDecl.Attributes |= MemberAttributes.Static;
        if (!CASTCodeGenerator.GetInstance().GetCompOpt().compact)
          varDecl.CustomAttributes.Add(new CodeAttributeDeclaration(new ClaCodeTypeReference("System.ThreadStaticAttribute")));
      }
      if (m_vd.Picture != null)
      {
        varDecl.CustomAttributes.Add(new CodeAttributeDeclaration(
          new ClaCodeTypeReference("Clarion.Picture"),
          new CodeAttributeArgument(new CodePrimitiveExpression(m_vd.Picture))));
      }
      CodeAttributeDeclaration typeAttr = CASTTypeConverter.GenTypeAttr(m_vd.Type);
      if (typeAttr != null)
      {
        varDecl.CustomAttributes.Add(typeAttr);
      }

      MakeFieldValueTypeAttribute(varDecl);
      MakeDimAttribute(varDecl);
      MakeNameAttribute(m_vd.ExtName, varDecl);
      MakeOffsetAttribute(varDecl);

      GenCustomAttributes(m_vd.Attributes, varDecl.CustomAttributes);

      CompilerOptions opt = CASTCodeGenerator.GetInstance().GetCompOpt();
      if (!opt.noLines && m_vd.Pos != null)
      {
        varDecl.LinePragma = new CodeLinePragma(m_vd.Pos.UserFile, m_vd.Pos.UserLine);
      }

      return varDecl;
    }
    #endregion

    #region IsStructField
    /// <summary>
    /// A struct parent makes MakeOffsetAttribute emit no offset attributes.
    /// </summary>
    private bool IsStructField()
    {
      if (m_vd.ParentObject is CASTStructDecl) return true;
      return false;
    }
    #endregion

    #region MakeOffsetAttribute
    /// <summary>
    /// Writes ClaOffset with the field's offset for every non-struct field. When the parent is a
    /// group (or a subclass of it), it also adds ClaGroupOffsetAttribute with the offset inside
    /// that group.
    /// </summary>
    private void MakeOffsetAttribute(CodeMemberField cdFld)
    {
      IASTFileField fld = m_vd;
      int pos = fld.GetOffset();
      if (IsStructField())
        return;

      CodeAttributeDeclaration attrDecl = new CodeAttributeDeclaration(new ClaCodeTypeReference("Clarion.ClaOffset"));
      CodePrimitiveExpression expr = new CodePrimitiveExpression(pos);
      attrDecl.Arguments.Add(new CodeAttributeArgument(expr));

      cdFld.CustomAttributes.Add(attrDecl);

      if (!(m_vd.ParentObject is CASTGroupDecl))
        return;

      attrDecl = new CodeAttributeDeclaration(new CodeTypeReference(typeof(ClaGroupOffsetAttribute)));
      expr = new CodePrimitiveExpression(fld.GetGroupOffset());

      attrDecl.Arguments.Add(new CodeAttributeArgument(expr));
      cdFld.CustomAttributes.Add(attrDecl);
    }
    #endregion

    #region MakeDimAttribute
    /// <summary>
    /// Emits ArrDims with one constant per dimension; DIM(3,4) gives ArrDims(3, 4). If any
    /// dimension is missing or doesn't evaluate to a constant, the method returns before the
    /// attribute is added, so the field gets no ArrDims at all.
    /// </summary>
    private void MakeDimAttribute(CodeMemberField cdFld)
    {
      if (m_tp.Dimensions == 0)
        return;

      if (m_tp.IsArrayReference)
        return;

      CodeAttributeDeclaration attrDecl = new CodeAttributeDeclaration(new ClaCodeTypeReference("Clarion.ArrDims"));
      foreach (CASTExpression expr in m_tp.DimensionsValues)
      {
        if (expr == null)
          return;
        object expVal = expr.Evaluate();
        if (expVal == CASTExpression.NotAValue)
          return;

        int dimVal = RTLSupport.CastObjectToInt(expVal);
        CodePrimitiveExpression dimExpr = new CodePrimitiveExpression(dimVal);

        attrDecl.Arguments.Add(new CodeAttributeArgument(dimExpr));
      }
      cdFld.CustomAttributes.Add(attrDecl);
    }
    #endregion

    #region MakeFieldValueTypeAttribute
    /// <summary>
    /// Decides the FieldValueType flags. A scalar value type gets none, a scalar non-reference
    /// object gets FT_VALUE, and a scalar reference gets none. For arrays, non-reference elements
    /// add FT_ELEMVALUE, and anything but an array reference adds FT_VALUE. So a fixed array of
    /// non-reference elements carries both flags.
    /// </summary>
    private void MakeFieldValueTypeAttribute(CodeMemberField cdFld)
    {
      bool bVal = false;
      bool bElemVal = false;
      if (m_tp.IsValueType() && m_tp.Dimensions == 0)
        return;

      if (m_tp.Dimensions == 0)
      {
        if (!m_tp.IsReference)
          bVal = true;
      }
      else
      {
        if (!m_tp.IsReference)
          bElemVal = true;
        if (!m_tp.IsArrayReference)
          bVal = true;
      }

      Type tpFldType = typeof(EFieldValueType);
      if (bVal)
      {
        if (bElemVal)
          cdFld.CustomAttributes.Add(GenAttributeWithFlags(m_FieldTypeAttr, tpFldType, m_FT_VALUE, m_FT_ELEMVALUE));
        else
          cdFld.CustomAttributes.Add(GenAttributeWithFlags(m_FieldTypeAttr, tpFldType, m_FT_VALUE));
      }
      else if (bElemVal)
      {
        cdFld.CustomAttributes.Add(GenAttributeWithFlags(m_FieldTypeAttr, tpFldType, m_FT_ELEMVALUE));
      }
    }
    #endregion

    #region CreateNullFlag
    /// <summary>
    /// Builds a parallel IsNull_ flag field of bool with the same rank as the variable, plus a
    /// GetSql_ accessor. Array flags are allocated through Array.CreateInstance with the dimensions
    /// collected in m_cdDims. Those are filled by Process, so call this after ConvertToField or
    /// ConvertToVariable.
    /// </summary>
    public CodeMemberField CreateNullFlag(out CodeMemberMethod metGetSql)
    {
      int cdims = m_vd.Dimensions;
      CodeTypeReference tpRef = new CodeTypeReference(new ClaCodeTypeReference(typeof(bool)), cdims);

      string nullName = GenIsNullFlagName(m_vd);
      CodeMemberField cdNullFld = new CodeMemberField(tpRef, nullName);
      CodeFieldReferenceExpression cdNullVar = new CodeFieldReferenceExpression(null, nullName);
      cdNullFld.Attributes = m_PublicAttr;
      if (cdims != 0)
      {
        CodeMethodInvokeExpression arrayCreateInvk = new CodeMethodInvokeExpression(
          new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("System.Array"), "CreateInstance"));

        arrayCreateInvk.Parameters.Add(new CodeTypeOfExpression("System.Boolean"));
        foreach (CodeExpression dimExpr in m_cdDims)
          arrayCreateInvk.Parameters.Add(dimExpr);

        CodeCastExpression castExpr = new CodeCastExpression(tpRef, arrayCreateInvk);
        m_InitStatements.Add(new CodeAssignStatement(cdNullVar, castExpr));
      }

      ClaCodeTypeReference tpSql = new ClaCodeTypeReference(CASTTypeConverter.GetSqlType(m_vd.Type));
      metGetSql = new CodeMemberMethod();
      metGetSql.Name = GenGetSqlName(m_vd);
      metGetSql.Attributes = m_PublicAttr;
      metGetSql.ReturnType = tpSql;

      CodeFieldReferenceExpression cdDataVar = new CodeFieldReferenceExpression(null, GetVarName());
      CodeExpression thisVal;
      CodeExpression nullVal;
      // Scalars read the field and flag directly. Arrays get one long parameter per dimension,
      // Idx0 to IdxN-1, used to index both the data and the flag arrays at the same position.
      if (cdims == 0)
      {
        thisVal = cdDataVar;
        nullVal = cdNullVar;
      }
      else
      {
        CodeArrayIndexerExpression indThisVal = new CodeArrayIndexerExpression(cdDataVar);
        CodeArrayIndexerExpression indNullVal = new CodeArrayIndexerExpression(cdNullVar);

        for (int i = 0; i < cdims; i++)
        {
          string idxName = m_IdxPrefix + i.ToString();
          CodeParameterDeclarationExpression idxDecl = new CodeParameterDeclarationExpression(typeof(long), idxName);
          CodeArgumentReferenceExpression idxRef = new CodeArgumentReferenceExpression(idxName);
          metGetSql.Parameters.Add(idxDecl);
          indThisVal.Indices.Add(idxRef);
          indNullVal.Indices.Add(idxRef);
        }
        thisVal = indThisVal;
        nullVal = indNullVal;
      }
      // The accessor returns the SQL type's static Null when the flag is set, otherwise a new SQL
      // value built from the data.
      CodeObjectCreateExpression retval = new CodeObjectCreateExpression(tpSql, thisVal);
      CodeConditionStatement ifnull = new CodeConditionStatement(nullVal);
      CodeFieldReferenceExpression nullFld = new CodeFieldReferenceExpression(new ClaCodeTypeReferenceExpression(tpSql), "Null");
      ifnull.TrueStatements.Add(new CodeMethodReturnStatement(nullFld));
      ifnull.FalseStatements.Add(new CodeMethodReturnStatement(retval));

      metGetSql.Statements.Add(ifnull);

      return cdNullFld;
    }
    #endregion

    #region GetDeclaration
    public override CASTDeclaration GetDeclaration()
    {
      return m_vd;
    }
    #endregion

    #region ProcessDIM
    /// <summary>
    /// Only fixed arrays get converted dimension expressions; an array reference has no size to
    /// allocate.
    /// </summary>
    private void ProcessDIM()
    {
      m_bArray = m_tp.Dimensions > 0;
      if (m_bArray)
        m_bArrayRef = m_tp.IsArrayReference;

      if (m_bArray && !m_bArrayRef)
      {
        foreach (CASTExpression vd in m_tp.DimensionsValues)
        {
          CodeExpression cdVal = CASTExprConverter.Convert(vd);
          m_cdDims.Add(cdVal);
        }
      }
    }
    #endregion

    #region Process
    /// <summary>
    /// For value types, references convert with the reference option, and referenced locals convert
    /// with the wrapper option and set m_bValueWrapper. Fields and unreferenced locals use the
    /// plain form. ProcessDIM must run before the rank is applied, and GenInitValue must come
    /// before GenInitStatements, which reads m_InitValue.
    /// </summary>
    protected void Process()
    {
      m_bValueWrapper = false;
      if (m_tp.IsValueType())
      {
        if (m_tp.IsReference)
        {
          m_Type = CASTTypeConverter.ConvertType(m_tp, 0, true, false);
        }
        else
        {
          if (m_vd.Referenced && !m_bField)
          {
            m_bValueWrapper = true;
            m_Type = CASTTypeConverter.ConvertType(m_tp, 0, true, true);
          }
          else
            m_Type = CASTTypeConverter.ConvertType(m_tp);
        }
      }
      else
      {
        m_Type = CASTTypeConverter.ConvertType(m_tp);
      }
      ProcessAttributes();
      ProcessDIM();

      if (m_bArray)
      {
        int rank = m_tp.Dimensions;
        if (rank > 0)
        {
          m_Type.ArrayRank = rank;
          CodeTypeReference elemType;
          CodeTypeReferenceCollection forNonArr = m_Type.TypeArguments;

          // MakeElem builds the element type from the base type and the extra dimensions. Generic
          // arguments that were on the scalar type are moved onto the element type, together with
          // its options.
          m_Type.ArrayElementType = CASTTypeConverter.MakeElem(m_Type.BaseType, m_tp.ExtDims, out elemType);
          foreach (CodeTypeReference arg in forNonArr)
          {
            elemType.TypeArguments.Add(arg);
          }
          elemType.Options = m_Type.Options;
        }
      }

      GenInitValue();
      GenInitStatements();
    }
    #endregion

    #region HasOffsetSupport
    /// <summary>
    /// Offsets are tracked only for non-static fields whose parent is exactly a storable group, not
    /// a file or queue subclass. In that case the generated constructor code passes along a running
    /// __CLA___Offset.
    /// </summary>
    private bool HasOffsetSupport()
    {
      return m_vd.ParentObject.GetType() == typeof(CASTGroupDecl) &&
        (m_vd.ParentObject as CASTGroupDecl).IsStoreable &&
        m_bField && !IsStatic();
    }
    #endregion

    #region GenInitValue
    /// <summary>
    /// Builds the value for one variable or one array element. Generic parameters get a new
    /// instance or default; delegates and unowned references get nothing, or null when AutoDispose
    /// is set. Most built-in types, and enums, get a literal, a ClaString or a converted argument.
    /// All other types get a constructor call.
    /// </summary>
    private void GenInitValue()
    {
      EClarType clatp = m_tp.InternalType;
      if (clatp == EClarType.GENERIC_PARAM)
      {
        if (m_vd.HasParams)
        {
          m_InitValue = new CodeObjectCreateExpression(m_tp.ResolvedDecl.Name);
        }
        else
        {
          m_InitValue = new CodeDefaultValueExpression(m_Type);
        }
        return;
      }
      else if (clatp == EClarType.DELEGATE)
        return;
      else if ((m_tp.IsReference && !m_vd.HasParams) || m_bArrayRef)
      {
        if (m_vd.AutoDispose)
        {
          m_InitValue = new CodePrimitiveExpression(null);
        }
        return;
      }
      else if (m_tp.IsBuiltIn &&
          clatp != EClarType.ANY &&
          clatp != EClarType.DATE &&
          clatp != EClarType.TIME &&
          clatp != EClarType.CLADECIMAL &&
          clatp != EClarType.PDECIMAL &&
          clatp != EClarType.STRING &&
          clatp != EClarType.DECIMAL || clatp == EClarType.ENUM)
      {
        int nargs = m_vd.Arguments.Count;
        if (clatp == EClarType.CLASTRING || clatp == EClarType.ASTRING || clatp == EClarType.CSTRING || clatp == EClarType.PSTRING)
        {
          if (nargs > 1)
          {
            CError.Report("Too many arguments");
          }
          CodeObjectCreateExpression initCreate = new CodeObjectCreateExpression("Clarion.ClaString");

          // Inside a storable group the string constructor takes the running offset by reference
          // and moves it itself; that is why GenInitStatements skips ModOffset for strings.
          if (HasOffsetSupport() && !m_bDynamic)
          {
            CodeDirectionExpression dir = new CodeDirectionExpression(FieldDirection.Ref, new CodeVariableReferenceExpression("__CLA___Offset"));
            initCreate.Parameters.Add(dir);
          }

          if (nargs > 0)
          {
            CASTExpression expr = (CASTExpression)m_vd.Arguments[0];
            CodeExpression cdExpr = CASTExprConverter.Convert(expr);
            bool bToStr = false;
            CASTType tpExpr = expr.GetExprType();
            if (tpExpr.Dimensions == 0)
            {
              if (tpExpr.IsClaString() ||
                tpExpr.InternalType == EClarType.STRING)
              {
                bToStr = true;
              }
            }
            // A string-typed argument is passed as the initial text together with a flag that is
            // true for non-dynamic variables. Any other argument is a length and is used only for
            // non-dynamic strings.
            if (bToStr)
            {
              initCreate.Parameters.Add(cdExpr);
              initCreate.Parameters.Add(new CodePrimitiveExpression(!m_bDynamic));
            }
            else if (!m_bDynamic)
            {
              if (expr.GetExprType().Dimensions > 0)
                initCreate.Parameters.Add(cdExpr);
              else
              {
                // The runtime's ClaString takes its length as an int.
                CASTType expTp = new CASTType(EClarType.SIGNED);
                CodeExpression cdParm = TypeConverter.ConvertExpr(expTp, expr.GetExprType(), cdExpr);
                initCreate.Parameters.Add(cdParm);
              }
            }
          }

          // The string kind field always comes last, so it separates CSTRING, PSTRING and the
          // other kinds.
          initCreate.Parameters.Add(TypeConverter.GetClaStrKindField(clatp));

          m_InitValue = initCreate;
        }
        else if (clatp == EClarType.VIEW)
        {
          m_InitValue = GenViewInit();
        }
        else if (clatp == EClarType.ENUM)
        {
          // Properly abstract ...
          if (m_tp.ResolvedElement != null &&
            m_tp.ResolvedElement.IsClassDecl &&
            ((CASTClassDecl)(object)m_tp.ResolvedElement).IsAbstract)
            return;
          CodeTypeReference cdelemTp;
          if (m_bArray)
          {
            cdelemTp = m_Type.ArrayElementType;
          }
          else
            cdelemTp = m_Type;

          CodeObjectCreateExpression initCreate = new CodeObjectCreateExpression(cdelemTp);
          m_InitValue = initCreate;
        }
        else
        {
          // With no argument, a plain variable gets GenDefault's literal, or no initializer when
          // that is null, and a wrapper gets a parameterless wrapper object. Both return early,
          // skipping the final wrapping step.
          object oVal;
          if (nargs == 0)
          {
            if (!m_bValueWrapper)
            {
              oVal = GenDefault(clatp);
              if (oVal != null)
              {
                m_InitValue = new CodePrimitiveExpression(oVal);
                return;
              }
            }
            else
            {
              m_InitValue = new CodeObjectCreateExpression(m_Type);
            }
            return;
          }
          if (nargs > 1)
          {
            CError.Report("Too many arguments", m_vd.Pos);
          }
          CASTExpression expr = (CASTExpression)m_vd.Arguments[0];
          CodeExpression cdAsgVal = CASTExprConverter.Convert(expr);
          // Dimensions are cleared on a copy, so the argument converts to the element type; for
          // DIM(5) LONG(7) every element gets 7.
          CASTType cloned = (CASTType)m_tp.Clone();
          cloned.Dimensions = 0;
          m_InitValue = TypeConverter.ConvertExpr(cloned, expr.GetExprType(), cdAsgVal);
        }
      }
      else
      {
        CodeTypeReference cdelemTp;

        // A wrapper or array needs the inner type for the constructor: an array's element type, or
        // the unwrapped type for a wrapper.
        if (m_bArray)
        {
          cdelemTp = m_Type.ArrayElementType;
        }
        else if (m_bValueWrapper)
        {
          cdelemTp = CASTTypeConverter.ConvertType(m_tp);
        }
        else
          cdelemTp = m_Type;

        CASTClassDecl cdecl = m_tp.ClassDecl;
        CodeObjectCreateExpression initCreate = new CodeObjectCreateExpression(cdelemTp);

        // Classes with an implicit parent get the enclosing instance as their first constructor
        // argument.
        if (cdecl != null && cdecl.HasImplicitParent)
        {
          initCreate.Parameters.Add(new CodeThisReferenceExpression());
        }
        int idx = 1;
        CASTParameterDecl prm = null;
        // When a constructor procedure is resolved, arguments are converted to its parameter types
        // in order. After the last parameter, prm becomes null and the remaining arguments pass
        // unconverted. With two parameters and three arguments, the third is passed as is.
        if (m_vd.ResolvedElement != null && m_vd.ResolvedElement is CASTProcedureDecl)
          prm = (CASTParameterDecl)(object)((CASTProcedureDecl)(object)m_vd.ResolvedElement).Parameters.GetFirst();
        foreach (CASTExpression expr in m_vd.Arguments)
        {
          CodeExpression cdArg = CASTExprConverter.Convert(expr);
          CodeExpression cde;
          if (prm != null)
          {
            cde = TypeConverter.ConvertExpr(prm.Type, expr.GetExprType(), cdArg);
            if (idx < ((CASTProcedureDecl)(object)m_vd.ResolvedElement).Parameters.Count)
              prm = (CASTParameterDecl)(object)((CASTProcedureDecl)(object)m_vd.ResolvedElement).Parameters.Items[idx++];
            else
              prm = null;
          }
          else
            cde = cdArg;
          initCreate.Parameters.Add(cde);
        }
        // Decimals with no arguments get three fixed leading values; every decimal constructor
        // call ends with its decimal kind field.
        if (clatp == EClarType.CLADECIMAL || clatp == EClarType.PDECIMAL)
        {
          if (m_vd.Arguments.Count == 0)
          {
            initCreate.Parameters.Add(new CodePrimitiveExpression(-1));
            initCreate.Parameters.Add(new CodePrimitiveExpression(-1));
            initCreate.Parameters.Add(new CodePrimitiveExpression(0));
          }
          initCreate.Parameters.Add(TypeConverter.GetClaDecKindField(clatp));
        }
        if (cdecl != null && cdecl.GetType() == typeof(CASTGroupDecl))
        {
          GenGroupPreOffsetArg(initCreate, (CASTGroupDecl)(object)cdecl);
        }
        m_InitValue = initCreate;
      }
      // Wrapped locals construct the wrapper around the value built above.
      if (m_bValueWrapper)
        m_InitValue = new CodeObjectCreateExpression(m_Type, m_InitValue);
    }
    #endregion

    #region GenGroupPreOffsetArg

    /// <summary>
    /// Adds prefix and offset arguments to a group's constructor. Outside a class the group's own
    /// prefix is used if it has one. In a file or queue the parent's prefix is a literal; other
    /// group parents call the prefix method at run time. Storable groups and files then also pass
    /// the running offset by reference and the element size; queues and non-storable groups don't.
    /// </summary>
    private void GenGroupPreOffsetArg(CodeObjectCreateExpression initExp, CASTGroupDecl grp)
    {
      if (!(m_vd.ParentObject is CASTClassDecl))
      {
        if (grp.PreName != null)
          initExp.Parameters.Add(new CodePrimitiveExpression(grp.PreName));
        return;
      }
      // A class parent that isn't a group gets no extra arguments.
      if (!(m_vd.ParentObject is CASTGroupDecl))
        return;

      CASTGroupDecl tp = (CASTGroupDecl)m_vd.ParentObject;

      if (tp is CASTFileDecl || tp is CASTQueueDecl)
        initExp.Parameters.Add(new CodePrimitiveExpression(tp.PreName));
      else
      {
        CodeMethodInvokeExpression exp = new CodeMethodInvokeExpression(null, m_GetPreName);
        initExp.Parameters.Add(exp);
      }

      if (tp is CASTQueueDecl || (!(m_vd.ParentObject as CASTGroupDecl).IsStoreable && !(m_vd.ParentObject is CASTFileDecl)))
        return;

      CodeDirectionExpression pOffset = new CodeDirectionExpression(FieldDirection.Ref, new CodeVariableReferenceExpression("__CLA___Offset"));
      initExp.Parameters.Add(pOffset);
      IASTFileField elemPtr = m_tp.ClassDecl;
      if (elemPtr != null)
      {
        initExp.Parameters.Add(new CodePrimitiveExpression(elemPtr.GetElemSize()));
      }
    }
    #endregion
    #region GenDefault
    /// <summary>
    /// Literal defaults for simple types; CHAR defaults to a space. A null return means
    /// GenInitValue emits no initializer.
    /// </summary>
    private object GenDefault(EClarType clatp)
    {
      switch (clatp)
      {
        case EClarType.BOOL:
          return false;
        case EClarType.BYTE:
          return (byte)0;
        case EClarType.SBYTE:
          return (sbyte)0;
        case EClarType.CHAR:
          return ' ';
        case EClarType.SHORT:
          return (short)0;
        case EClarType.USHORT:
          return (ushort)0;
        case EClarType.LONG:
          return (long)0;
        case EClarType.SIGNED:
          return 0;
        case EClarType.UNSIGNED:
          return (uint)0;
        case EClarType.ULONG:
          return (ulong)0;
        case EClarType.SREAL:
          return (float)0;
        case EClarType.REAL:
          return (double)0;
        case EClarType.BFLOAT4:
          return (float)0;
        case EClarType.BFLOAT8:
          return (double)0;
        case EClarType.DECIMAL:
          return (decimal)0;
        case EClarType.PDECIMAL:
          return (decimal)0;
        case EClarType.STRING:
          return string.Empty;
        case EClarType.CLASTRING:
          return null;
        case EClarType.ASTRING:
          return string.Empty;
        case EClarType.CSTRING:
          return string.Empty;
        case EClarType.PSTRING:
          return string.Empty;
        case EClarType.DATE:
          return null;
        case EClarType.TIME:
          return null;
        case EClarType.GROUP:
          return null;
        default:
          return null;
      }
    }
    #endregion

    #region GenViewInit
    /// <summary>
    /// The declaration itself is treated as a view. The view is built from its stored info bytes as
    /// a byte array literal, its files converted to an object array and its join strings as a
    /// string array, passed in that order.
    /// </summary>
    private CodeExpression GenViewInit()
    {
      CASTViewDecl vd = (CASTViewDecl)(object)m_vd;
      CViewInfo viewInfo = vd.ViewInfo;
      byte[] bInfo = viewInfo.Info;

      CodeArrayCreateExpression infoArray = new CodeArrayCreateExpression(typeof(byte));
      foreach (byte bInf in bInfo)
        infoArray.Initializers.Add(new CodePrimitiveExpression(bInf));

      int cfiles = vd.Files.Count;
      CodeExpression[] cdFExpr = new CodeExpression[cfiles];
      int i = 0;
      foreach (CASTExpression expr in vd.Files)
      {
        CodeExpression cde = CASTExprConverter.Convert(expr);
        cdFExpr[i] = cde;
        i++;
      }
      CodeExpression fileArray = new CodeArrayCreateExpression(typeof(object), cdFExpr);
      string[] joins = viewInfo.Joins;
      int capacity = joins.Length;
      CodeExpression[] cdJExpr = new CodeExpression[capacity];
      i = 0;
      foreach (string join in joins)
      {
        CodeExpression cde = new CodePrimitiveExpression(join);
        cdJExpr[i] = cde;
        i++;
      }
      CodeExpression joinArray = new CodeArrayCreateExpression(typeof(string), cdJExpr);

      CodeTypeReference tp = m_Type;
      CodeExpression initCreate = new CodeObjectCreateExpression(tp, infoArray, fileArray, joinArray);

      return initCreate;
    }
    #endregion

    #region GenInitStatements
    private void GenInitStatements()
    {
      CodeFieldReferenceExpression thisVal = new CodeFieldReferenceExpression(null, GetVarName());
      // Fixed arrays are allocated through Array.CreateInstance with dimension lengths in a long
      // array, or an int array in compact mode, then cast to the array type. Fields get an
      // assignment statement; locals use it as their initializer.
      if (m_bArray && !m_bArrayRef)
      {
        CodeMethodInvokeExpression arrayCreateInvk = new CodeMethodInvokeExpression(
          new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("System.Array"), "CreateInstance"));

        arrayCreateInvk.Parameters.Add(new CodeTypeOfExpression(m_Type.ArrayElementType));
        Type dimType = typeof(System.Int64);
        if (CASTCodeGenerator.GetInstance().GetCompOpt().compact)
          dimType = typeof(System.Int32);
        CASTType tp = new CASTType(dimType);
        tp.InitParent = m_vd;
        tp.ForceResolve();
        CodeArrayCreateExpression arrayElemInit = new CodeArrayCreateExpression(new CodeTypeReference(dimType));
        arrayCreateInvk.Parameters.Add(arrayElemInit);

        foreach (CASTExpression exp in m_tp.DimensionsValues)
        {
          CodeExpression cde = TypeConverter.ConvertExpr(tp, exp);
          arrayElemInit.Initializers.Add(cde);
        }

        CodeCastExpression castExpr = new CodeCastExpression(m_Type, arrayCreateInvk);

        if (m_bField)
          m_InitStatements.Add(new CodeAssignStatement(thisVal, castExpr));
        else
          m_InitExpression = castExpr;
        // Element values are filled in by the nested loops from GenArrayInit, after allocation,
        // because the array must exist before it is indexed.
        if (m_InitValue != null)
        {
          CodeStatement cdst = GenArrayInit(0);
          m_InitStatements.Add(cdst);
        }
      }
      else if (m_bField)
      {
        if (m_InitValue != null)
          m_InitStatements.Add(new CodeAssignStatement(thisVal, m_InitValue));
      }
      else
        m_InitExpression = m_InitValue;
      // In a storable group the running offset moves past this field's size by ModOffset. String
      // and group members instead receive the offset by reference in their constructors.
      if (HasOffsetSupport() && !IsStringGroup())
      {
        CodeMethodInvokeExpression AdjOffset =
          new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(RTLSupport)), "ModOffset");
        CodeDirectionExpression pOffset = new CodeDirectionExpression(FieldDirection.Ref, new CodeVariableReferenceExpression("__CLA___Offset"));
        AdjOffset.Parameters.Add(pOffset);
        AdjOffset.Parameters.Add(new CodePrimitiveExpression(((IASTFileField)m_vd).GetSize()));

        m_InitStatements.Add(new CodeExpressionStatement(AdjOffset));
      }
    }
    #endregion

    #region IsStringGroup
    /// <summary>
    /// True for Clarion strings and for exact group types; both advance the offset through their
    /// constructor.
    /// </summary>
    private bool IsStringGroup()
    {
      if (m_tp.IsClaString())
        return true;

      if (m_tp.ClassDecl != null && m_tp.ClassDecl.GetType() == typeof(CASTGroupDecl))
        return true;

      return false;
    }
    #endregion

    #region GenArrayInit
    /// <summary>
    /// Builds one loop per dimension, recursing until dim equals the rank, then assigns the initial
    /// value. For rank 2 this gives loops over __CLA_idx0 and __CLA_idx1 from 0 to GetUpperBound
    /// inclusive, around x[__CLA_idx0, __CLA_idx1] = value. The value expression runs once per
    /// element, so each gets its own created object.
    /// </summary>
    private CodeStatement GenArrayInit(int dim)
    {
      int cdim = m_tp.Dimensions;
      CodeExpression cdThis;
      if (m_bField)
        cdThis = new CodeFieldReferenceExpression(null, GetVarName());
      else
        cdThis = new CodeVariableReferenceExpression(m_vd.Orig_Name);
      if (cdim == dim)
      {
        CodeIndexerExpression cdValInd = new CodeIndexerExpression(cdThis);
        for (int i = 0; i < cdim; i++)
          cdValInd.Indices.Add(new CodeVariableReferenceExpression("__CLA_idx" + i.ToString()));

        CodeAssignStatement cdAssign = new CodeAssignStatement();
        cdAssign.Left = cdValInd;
        cdAssign.Right = m_InitValue;
        return cdAssign;
      }
      else
      {
        CodeStatement cdInner = GenArrayInit(dim + 1);
        string idx = "__CLA_idx" + dim.ToString();
        CodeVariableReferenceExpression cdidx = new CodeVariableReferenceExpression(idx);
        CodeVariableDeclarationStatement initforIDX = new CodeVariableDeclarationStatement(typeof(int), idx, new CodePrimitiveExpression(0));
        CodeBinaryOperatorExpression relIdxLess = new CodeBinaryOperatorExpression(cdidx, CodeBinaryOperatorType.LessThanOrEqual,
          new CodeMethodInvokeExpression(cdThis, "GetUpperBound", new CodePrimitiveExpression(dim)));
        CodeAssignStatement iterAssign = new CodeAssignStatement(cdidx, new CodeBinaryOperatorExpression(cdidx, CodeBinaryOperatorType.Add, new CodePrimitiveExpression(1)));

        CodeIterationStatement cdIter = new CodeIterationStatement(initforIDX, relIdxLess, iterAssign, cdInner);

        return cdIter;
      }
    }
    #endregion
    #region IsValueType
    public bool IsValueType()
    {
      return m_vd.Type.IsValueType();
    }
    #endregion

    #region HasIsNull
    /// <summary>
    /// Only DATE, TIME, CLADECIMAL and CLASTRING report support for null tracking.
    /// </summary>
    public bool HasIsNull()
    {
      EClarType clatp = m_vd.Type.InternalType;
      switch (clatp)
      {
        case EClarType.DATE:
        case EClarType.TIME:
        case EClarType.CLADECIMAL:
        case EClarType.CLASTRING:
          return true;
      }
      return false;
    }
    #endregion

    #region IsStatic
    /// <summary>
    /// Re-reads attributes on each call. Thread-bound variables, an explicit Static attribute and
    /// every file-level declaration count as static.
    /// </summary>
    public override bool IsStatic()
    {
      ProcessAttributes();
      if (m_bThread)
        return true;
      if ((m_Attrs & System.CodeDom.MemberAttributes.Static) == System.CodeDom.MemberAttributes.Static)
        return true;
      if (m_eParentDeclType == EDeclType.DT_FILE)
        return true;
      return false;
    }
    #endregion

    #region IsClassVarsDecl

    /// <summary>
    /// Class variables are recognized only by this name prefix; ConvertToField doesn't rename them
    /// when they are static locals.
    /// </summary>
    public bool IsClassVar()
    {
      String name = m_vd.OriginalName;
      return name.StartsWith("__CLA_CVar_");
    }
    #endregion

    #region GenIsNullFlagName
    /// <summary>
    /// For a variable named Total this gives IsNull_Total; CreateNullFlag uses it as the flag field
    /// name.
    /// </summary>
    public static string GenIsNullFlagName(CASTVariableDecl decl)
    {
      string orig = decl.Orig_Name;
      string mangledName = "IsNull_" + orig;

      return mangledName;
    }
    #endregion
    /// <summary>
    /// Gives GetSql_Total for Total; this names the accessor that CreateNullFlag generates.
    /// </summary>
    public static string GenGetSqlName(CASTVariableDecl decl)
    {
      string orig = decl.Orig_Name;
      string mangledName = "GetSql_" + orig;

      return mangledName;
    }

    #region InitFieldAttribute
    protected void InitFieldAttribute()
    {
    }
    #endregion

    #region InitVariableAttribute
    private void InitVariableAttribute()
    {
    }
    #endregion

    #region IsStaticField
    public bool IsStaticField()
    {
      InitFieldAttribute();
      return IsStatic();
    }
    #endregion

    #region IsStaticVariable
    public bool IsStaticVariable()
    {
      InitVariableAttribute();
      return IsStatic();
    }
    #endregion

    #region IsGenerateAccessors
    /// <summary>
    /// Accessors are requested only for static scalar value types declared at file or local level.
    /// </summary>
    public bool IsGenerateAccessors()
    {
      // Do static accessors for all Static props
      if (IsStatic() && m_tp.IsValueType() && m_tp.Dimensions == 0 &&
        (m_eParentDeclType == EDeclType.DT_FILE || m_eParentDeclType == EDeclType.DT_LOCAL))
        return true;

      return false;
    }
    #endregion

    #region GetVarName
    /// <summary>
    /// Static locals live under the unique name assigned in ConvertToField; all other variables
    /// keep their original name.
    /// </summary>
    public string GetVarName()
    {
      if (m_vd.IsLocalStatic)
        return m_vd.m_strStaticLocalName;
      return m_vd.Orig_Name;
    }
    #endregion

    #region IsDisposable
    /// <summary>
    /// Walks up the parent class chain looking for SYSTEM.IDISPOSABLE in each interface table, and
    /// stops when a class has no parent.
    /// </summary>
    private bool IsDisposable(CASTClassDecl decl)
    {
      if (decl == null)
        return false;
      Hashtable tb = decl.GetInterfaces();

      if (tb != null)
      {
        if (tb.Contains("SYSTEM.IDISPOSABLE"))
          return true;
      }

      if (decl.Parent == null)
        return false;

      return IsDisposable(decl.Parent.ClassDecl);
    }

    /// <summary>
    /// Only class instances the variable owns qualify: references without AutoDispose and value
    /// types are excluded. Non-imported classes always count as disposable; imported ones need the
    /// interface somewhere in their hierarchy.
    /// </summary>
    public bool IsDisposable()
    {
      if (m_tp.InternalType != EClarType.CLASS)
        return false;

      if ((m_tp.IsReference && !m_vd.AutoDispose) || m_tp.IsValueType())
        return false;

      CASTClassDecl cdecl = m_tp.ClassDecl;

      if (!cdecl.Imported)
        return true;

      return IsDisposable(cdecl);
    }
    #endregion
  }
  #endregion

}
