/*
 * Shared base for turning a Clarion procedure declaration into a CodeDOM method or constructor.
 * ProcessParameter converts each parameter and collects prologue statements in
 * m_scInitOptionalStatements: an optional-flag bool array, default-value assignments, and locals
 * that wrap renamed parameters. Renamed parameters are recorded in m_htParamChangedName so that
 * SetChangedNameParams and RestoreChangedNameParams can swap the resolved declaration's name
 * around expression conversion, as MakeBase does. Static helpers emit DISPOSE calls inside
 * try/finally, checked/unchecked snippet blocks and closure-class setup for lambdas. FixVirtual,
 * FixParams and FixGeneric express modifiers and generic forms by rewriting type-name text.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Text;
using ClarionCompiler.AST;
using Microsoft.CSharp;
using System.IO;
using System.CodeDom.Compiler;
using Clarion;

namespace ClarionCompiler.ASTCodeGenerator
{
  class CASTMethodConverterBase : CASTDeclarationConverterBase
  {
    public CASTMethodConverterBase(EDeclType eDclTp, CASTProcedureDecl decl)
      : base(eDclTp)
    {
      // With a null declaration, m_decl and m_def stay null and the Static flag is not added, even
      // for DT_FILE.
      if (decl == null) return;
      m_decl = decl;

      // m_def stays null when the declaration resolves to anything other than a procedure
      // definition, and MakeBase then does nothing.
      if (m_decl.ResolvedElement != null &&
          m_decl.ResolvedElement is CASTProcedureDefinition)
        m_def = (CASTProcedureDefinition)m_decl.ResolvedElement;


      if (eDclTp == EDeclType.DT_FILE)
      {
        // global functions (members of streamed global namespace) are static
        m_Attrs |= MemberAttributes.Static;
      }
    }


    /// <summary>
    /// Stores the parameter's original name keyed by the parameter. A second call for the same
    /// parameter overwrites the stored name.
    /// </summary>
    protected void AddParamChangedName(CASTParameterDecl param)
    {
      if (m_htParamChangedName == null)
        m_htParamChangedName = new Hashtable();

      m_htParamChangedName[param] = param.Orig_Name;
    }


    /// <summary>
    /// For each recorded parameter whose ResolvedElement is a parameter declaration, that element's
    /// OriginalName is set to the generated unique name, so expressions converted in the meantime
    /// name the real argument rather than the local wrapper.
    /// </summary>
    protected void SetChangedNameParams()
    {
      if (m_htParamChangedName == null) return;

      foreach (CASTParameterDecl prm in m_htParamChangedName.Keys)
      {
        if (prm.ResolvedElement is CASTParameterDecl)
          ((CASTParameterDecl)prm.ResolvedElement).OriginalName = prm.CodeGenName;
      }
    }

    /// <summary>
    /// Undoes SetChangedNameParams by putting back the names stored in AddParamChangedName, so the
    /// two must be called as a pair around a conversion.
    /// </summary>
    protected void RestoreChangedNameParams()
    {
      if (m_htParamChangedName == null) return;

      foreach (CASTParameterDecl prm in m_htParamChangedName.Keys)
      {
        if (prm.ResolvedElement is CASTParameterDecl)
          ((CASTParameterDecl)prm.ResolvedElement).OriginalName = (string)m_htParamChangedName[prm];
      }
    }


    /// <summary>
    /// Sets up a lambda closure class. It declares a local of the lambda type, creates a new
    /// instance into it, optionally links the instance back to this, and adds the class as a nested
    /// member of container. A null lambda leaves everything unchanged.
    /// </summary>
    public static void ProcessLambdaClass(CodeTypeDeclaration lambda,
                  CodeStatementCollection stmts,
                  CodeTypeDeclaration container,
                  bool bWithParent,
                  CASTGenericArgCollection args)
    {
      if (lambda == null) return;

      // The reference uses the lambda class's bare name plus one type argument for each entry in
      // args, in order.
      CodeTypeReference tpl = new CodeTypeReference(lambda.Name);


      if (args != null)
      {
        foreach (CASTType ttp in args)
        {
          CodeTypeReference tp = CASTTypeConverter.ConvertType(ttp);
          tpl.TypeArguments.Add(tp);
        }
      }

      CodeVariableDeclarationStatement vd = new CodeVariableDeclarationStatement(tpl, 
                  CASTLambdaDelegateConverter.m_LambdaClassVar, new CodeObjectCreateExpression(tpl));
      // Index 0 puts the closure instance ahead of every existing statement in the body that may
      // use it.
      stmts.Insert(0, vd);

      if (bWithParent)
      {
        CodeAssignStatement s1 = new CodeAssignStatement(
                 new CodeFieldReferenceExpression(
                    new CodeVariableReferenceExpression(CASTLambdaDelegateConverter.m_LambdaClassVar),
                    CASTElement.m_LambdaOuter),
                    new CodeThisReferenceExpression());
        // Index 1 places the outer link directly after the declaration it depends on.
        stmts.Insert(1, s1);
      }

      container.Members.Add(lambda);
    }


    /// <summary>
    /// Generate "implicit parent" parameter
    /// </summary>
    protected void GenImplicitParentParam(CodeMemberMethod meth)
    {
      // Only methods whose parent is a class declaration with HasImplicitParent get the extra
      // parameter. It is appended after any parameters already on meth, so its position depends on
      // when the caller invokes this.
      CASTElement par = m_decl.ParentObject;

      if (par != null && par.IsClassDecl)
      {
        CASTClassDecl cls = (CASTClassDecl)par;
        if (cls.HasImplicitParent)
        {
          string varname = "__Parent_implicit_parent";

          CodeParameterDeclarationExpression par1 = new CodeParameterDeclarationExpression(cls.ImplicitParentType,varname);
          meth.Parameters.Add(par1);
          CodeAssignStatement cas = new CodeAssignStatement(new CodeFieldReferenceExpression(null, "__Parent"), new CodeArgumentReferenceExpression(varname));
          meth.Statements.Add(cas);
          // a parent class that has one too takes it first in its constructor
          if (meth is CodeConstructor && cls.Parent != null && cls.Parent.ClassDecl != null && cls.Parent.ClassDecl.HasImplicitParent)
            ((CodeConstructor)meth).BaseConstructorArgs.Add(new CodeArgumentReferenceExpression(varname));
        }
      }


    }

    /// <summary>
    /// The optional-flag array is declared under m_OptionalFlagsName. Each optional parameter gets
    /// an extra bool parameter named with m_OptionalFlagPrefix plus its optional index, e.g.
    /// "__CLA___omitted_0", then "__CLA___omitted_1".
    /// </summary>
    public const string m_OptionalFlagsName = "__CLA___IsOptional";
    public const string m_OptionalFlagPrefix = "__CLA___omitted_";
    public const string m_ParentParamName  = "__ParentParam";

    protected CASTProcedureDecl m_decl;
    protected CASTProcedureDefinition m_def;
    protected ArrayList m_ToDispose;

    /// <summary>
    /// m_bHasOptional becomes true once the first optional parameter has declared the flag array.
    /// m_nOptionalCou counts optional parameters for naming.
    /// </summary>
    protected bool m_bHasOptional;
    protected int m_nOptionalCou;
    protected CodeStatementCollection m_scInitOptionalStatements;

    /// <summary>
    /// m_cdArrayInit is the Array.CreateInstance call in the flag-array declaration. Its length
    /// argument is rewritten after each parameter, and m_nParamCou is both that length and the flag
    /// index of the next parameter.
    /// </summary>
    protected CodeTypeReference m_ctFlagsType;
    protected CodeMethodInvokeExpression m_cdArrayInit;
    protected int m_nParamCou;
    /// <summary>
    /// MakeBase sets m_bSkipFirstStmt when the first body statement is a .Construct call. It sets
    /// m_bSkipInitCtor when that call chains to this(...), which makes GenInit emit nothing.
    /// </summary>
    protected bool m_bSkipFirstStmt;
    protected bool m_bSkipInitCtor;


    protected Hashtable m_htParamChangedName;



    /// <summary>
    /// Each entry in toDispose is either a string name or a CASTVariableConverter; any other entry
    /// type fails the cast. Each entry becomes an RTLProcs.DISPOSE call appended to stmts, and an
    /// empty list adds nothing.
    /// </summary>
    public static void GenDisposes(
              CodeStatementCollection stmts, 
              ArrayList toDispose, 
              CodeExpression target, 
              bool bField)
    {
      int cou = toDispose.Count;
      if(cou == 0)
        return;

      // Entries are walked backwards, so [a, b, c] yields DISPOSE(c), DISPOSE(b), DISPOSE(a).
      for (int i = cou-1; i>=0; i--)
      {
        string nm = toDispose[i] as string;
        CASTVariableConverter vc = null;
        if (nm == null)
        {
          vc = (CASTVariableConverter)toDispose[i];
          nm = vc.GetVarName();
        }
        CodeExpression exp;
        // bField takes precedence: a field reference on target is used even for captured
        // variables. Otherwise captured variables are read through the closure local.
        if (bField)
          exp = new CodeFieldReferenceExpression(target, nm);
        else if (vc != null && vc.GetDeclaration().IsCaptured)
          exp = new  CodeFieldReferenceExpression(
            new CodeVariableReferenceExpression(CASTLambdaDelegateConverter.m_LambdaClassVar),
            nm);

        else
          exp = new CodeVariableReferenceExpression(nm);

        CodeMethodInvokeExpression call = new CodeMethodInvokeExpression(m_BuiltIn, "DISPOSE", new CodeExpression[]{exp});
        stmts.Add(new CodeExpressionStatement(call));
      }
    }


    /// <summary>
    /// With nothing to dispose, stmts is returned unchanged. Otherwise a try/finally is appended
    /// holding the disposes, and its try block is returned, so the caller must place the body in
    /// the returned collection.
    /// </summary>
    public static CodeStatementCollection AddTryFinallyForDispose(CodeStatementCollection stmts,
                                ArrayList toDispose, 
                                CodeExpression cls, 
                                bool bField)
    {

      if (toDispose.Count == 0)
        return stmts;

      CodeTryCatchFinallyStatement cs = new CodeTryCatchFinallyStatement();
      stmts.Add(cs);
      GenDisposes(cs.FinallyStatements,toDispose, cls, bField);
      return cs.TryStatements;
    }

    /// <summary>
    /// Wraps the body in snippet text, e.g. [s1, s2] with bChecked false and line info on becomes
    /// [#line hidden, unchecked{, s1, s2, }]. An empty body is left as is.
    /// </summary>
    public static void MakeChecked(CodeStatementCollection body, bool bChecked)
    {
      if (body.Count == 0)
        return;
      
      string check="unchecked";
      if (bChecked)
        check = "checked";

      body.Insert(0, new CodeSnippetStatement(check + "{"));
      if(!CASTCodeGenerator.GetInstance().GetCompOpt().noLines)
        body.Insert(0, new CodeSnippetStatement("#line hidden"));
      
      body.Add(new CodeSnippetStatement("}"));
    }

    public static void MakeChecked(CodeMemberMethod met, bool bChecked)
    {
      MakeChecked(met.Statements, bChecked);
    }

    /// <summary>
    /// BaseCall must be 1st statement inside procedure definition
    /// 1st 'param' must be 'base call': 
    ///                       1) <stmt>Base|Super.<Construct>.  
    ///                       2) <stmt>Base|Super.Construct. 
    ///                       3) <stmt>Base|Super.<Construct>(args). 
    ///                       4) <stmt>Base|Super.Construct(args)
    /// </summary>
    protected void MakeBase(CodeConstructor constr)
    {
      // Without a definition or a first code statement there is no base call to lift, and the body
      // is left unchanged.
      if (m_def == null) return;
      if (!m_def.CodeExists || m_def.Code.Count == 0) return;
      CASTStatement stmt = (CASTStatement)m_def.Code[0];

      if (!(stmt is CASTExpressionStmt))
        return;

      CASTExpression exp = ((CASTExpressionStmt)stmt).Expr;

      if (!(exp.ResolvedElement is CASTProcedureDecl))
        return;

      CASTProcedureDecl proc = (CASTProcedureDecl)exp.ResolvedElement;
      if (proc.Name != ".Construct")
        return;

      // The first statement is marked for skipping as soon as it resolves to .Construct, even when
      // the shape below yields no constructor arguments.
      m_bSkipFirstStmt = true;
      if (!(exp is CASTWithArgumentsExpr) && !(exp is CASTMemberReferenceExpr))
        return;

      // exp2 drops the argument wrapper so that the target of the member reference can be checked.
      CASTExpression exp2 = exp;

      if (exp2 is CASTWithArgumentsExpr)
        exp2 = ((CASTWithArgumentsExpr)exp).Expr;

      CodeStatementCollection pre = new CodeStatementCollection();
      // Base and chained constructor arguments are evaluated before any body local exists, so the
      // arguments must name the renamed parameters, not the wrapper locals.
      SetChangedNameParams();
      CodeExpression expr = CASTExprConverter.Convert(exp);
      RestoreChangedNameParams();

      if (pre.Count != 0)
      {
        Clarion.CError.Report("Illegal call of base constructor", exp.Pos);
        return;
      }
      if (!(expr is CodeMethodInvokeExpression))
        return;
      // A .Construct call on SELF becomes a chained this(...) call; any other target becomes
      // base(...).
      if ((exp2 is CASTMemberReferenceExpr) &&
                       (((CASTMemberReferenceExpr)exp2).TargetObject is CASTSelfReferenceExpr))
      {
        // it's chained constructor call
        bool bFlag = false;
        foreach (CodeExpression arg in ((CodeMethodInvokeExpression)expr).Parameters)
        {
          bFlag = true;
          constr.ChainedConstructorArgs.Add(arg);
        }

        // An empty snippet makes ChainedConstructorArgs non-empty, so a chained call with no
        // arguments is still written.
        if (!bFlag)
        {
          constr.ChainedConstructorArgs.Add(new CodeSnippetExpression(""));
        }

        m_bSkipInitCtor = true; //  this(...)   must be last construct 
        return;
      }

      foreach (CodeExpression arg in ((CodeMethodInvokeExpression)expr).Parameters)
        constr.BaseConstructorArgs.Add(arg);
    }

    /// <summary>
    /// A method with no scope bits and an access level other than private, public or family gets
    /// "virtual " prefixed to its return type name, e.g. "int" becomes "virtual int". A null or
    /// System.Void return type becomes "virtual void".
    /// </summary>
    protected void FixVirtual(CodeMemberMethod met)
    {
      if ((met.Attributes & MemberAttributes.ScopeMask) == 0)
      {
        switch (met.Attributes & MemberAttributes.AccessMask)
        {
          case MemberAttributes.Private:
          case MemberAttributes.Public:
          case MemberAttributes.Family:
            break;

          default:
            if (met.ReturnType == null)
              met.ReturnType = new ClaCodeTypeReference("virtual void");
            else if (met.ReturnType.BaseType == "System.Void")
              met.ReturnType = new ClaCodeTypeReference("virtual void");
            else
              met.ReturnType.BaseType = "virtual " + met.ReturnType.BaseType;
            break;
        }
      }

      // Sealed methods lose Override, gain Final and get "sealed override " in front of the return
      // type text.
      if (m_decl.IsSealed)
      {
        met.Attributes = met.Attributes & ~MemberAttributes.Override;
        met.Attributes |= MemberAttributes.Final;

        if (met.ReturnType == null)
          met.ReturnType = new ClaCodeTypeReference("sealed override void");

        else if (met.ReturnType.BaseType == "System.Void")
          met.ReturnType = new ClaCodeTypeReference("sealed override void");

        else
          CASTDeclarationConverterBase.AddToBaseType("sealed override ", met.ReturnType);
      }

      // Abstract declarations marked Derived get "override " in front of the return type text.
      if (m_decl.IsAbstract && m_decl.Derived)
      {
        if (met.ReturnType == null)
          met.ReturnType = new ClaCodeTypeReference("override void");

        else if (met.ReturnType.BaseType == "System.Void")
          met.ReturnType = new ClaCodeTypeReference("override void");

        else
          CASTDeclarationConverterBase.AddToBaseType("override ", met.ReturnType);
      }


    }


    /// <summary>
    /// Appends a call to __CLA___ClaInit() at the end of the constructor body. This is skipped for
    /// static constructors, for constructors chained through this(...), and when the parent class
    /// is a struct declaration.
    /// </summary>
    protected void GenInit(CodeConstructor constr)
    {
      if (m_bSkipInitCtor || m_decl.IsStatic)
        return;

      if (!(m_decl.ParentClass is CASTStructDecl))
      {
          constr.Statements.Add(
                 new CodeExpressionStatement(
                 new CodeMethodInvokeExpression(null, "__CLA___ClaInit", new CodeExpression[] { })));

      }

    }

    /// <summary>
    /// Converts one parameter and sets optFlag to an extra bool parameter when it is optional or
    /// has a default value. Any prologue statements go to m_scInitOptionalStatements. The parameter
    /// may be renamed to a unique name, with a local under the original name wrapping it.
    /// Parameters must be processed in order, since m_nParamCou gives their flag index.
    /// </summary>
    protected CodeParameterDeclarationExpression ProcessParameter(CASTParameterDecl param, out CodeParameterDeclarationExpression optFlag)
    {
      int dm = param.Dimensions;
      optFlag = null;

      CodeTypeReference tp = CASTTypeConverter.ConvertType(param.Type, dm, param.Type.IsReference);
      CodeParameterDeclarationExpression cpd = new CodeParameterDeclarationExpression(tp, param.Orig_Name);

      CodeAttributeDeclaration attr = CASTDeclarationConverterBase.GenParamAttribute(param);
      if (attr != null)
        cpd.CustomAttributes.Add(attr);

      attr = CASTTypeConverter.GenTypeAttr(param.Type);
      if (attr != null)
        cpd.CustomAttributes.Add(attr);

      attr = CASTDeclarationConverterBase.GenConstParamAttribute(param);
      if (attr != null)
        cpd.CustomAttributes.Add(attr);

      CodeArgumentReferenceExpression cae = new CodeArgumentReferenceExpression(param.Orig_Name);

      // Out wins over ref when both could apply.
      if (param.IsOut)
      {
        cpd.Direction = FieldDirection.Out;
      }
      else if (CASTDeclarationConverterBase.IsParamReference(param))
      {
        cpd.Direction = FieldDirection.Ref;
      }

      // The error is reported, but conversion of the parameter continues.
      if (param.Type.IsReference || param.ByRef)
      {
        if (param.DefaultValue != null)
        {
          Clarion.CError.Report("By address parameter can't have default value", param.Pos);
        }
      }

      // The first optional parameter declares bool[] __CLA___IsOptional created with length 0. The
      // length is patched after each parameter further down.
      if (param.IsOptional || param.DefaultValue != null)
      {
        if (!m_bHasOptional)
        {
          if (m_scInitOptionalStatements == null)
            m_scInitOptionalStatements = new CodeStatementCollection();
          m_ctFlagsType = new CodeTypeReference(new ClaCodeTypeReference("System.Boolean"), 1);
          m_ctFlagsType.Options = CodeTypeReferenceOptions.GlobalReference;
          m_cdArrayInit = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression("System.Array"), "CreateInstance",
                               new CodeExpression[] { new CodeTypeOfExpression("System.Boolean"), new CodePrimitiveExpression(0) });

          CodeVariableDeclarationStatement cv = new CodeVariableDeclarationStatement(m_ctFlagsType, m_OptionalFlagsName, new CodeCastExpression(m_ctFlagsType, m_cdArrayInit));
          m_scInitOptionalStatements.Add(cv);

          m_bHasOptional = true;
        }

        string sname = m_OptionalFlagPrefix + m_nOptionalCou.ToString();

        optFlag = new CodeParameterDeclarationExpression(new ClaCodeTypeReference("System.Boolean"), sname);
        CodeVariableReferenceExpression cvar = new CodeVariableReferenceExpression(m_OptionalFlagsName);
        // The flag goes to the slot at the parameter's overall position. In (a, b optional), b's
        // flag lands in index 1.
        CodeAssignStatement asg = new CodeAssignStatement(new CodeArrayIndexerExpression(cvar, new CodePrimitiveExpression(m_nParamCou)), new CodeArgumentReferenceExpression(sname));

        // A defaulted parameter gets only "if (flag) param = default", with the default converted
        // to the parameter type. The flag-array store is added only for optional parameters
        // without a default.
        if (param.DefaultValue != null)
        {
          CodeConditionStatement ifs = new CodeConditionStatement(new CodeArgumentReferenceExpression(sname));
          CodeExpression ce = CASTExprConverter.Convert(param.DefaultValue);
          CodeExpression rval = TypeConverter.ConvertExpr(param.Type, param.DefaultValue.GetExprType(), ce);

          CodeAssignStatement assgn = new CodeAssignStatement(cae, rval);
          ifs.TrueStatements.Add(assgn);
          m_scInitOptionalStatements.Add(ifs);
        }
        else
          m_scInitOptionalStatements.Add(asg);
        m_nOptionalCou++;
      }

      // A referenced value-type parameter passed by value, with no dimensions, is renamed to a
      // unique name. A local under the original name is created from the reference form of its
      // type around the argument, and the rename is recorded for MakeBase.
      if(param.Referenced)  // 'Labeled-only' address parameter can be optional
      {// !  'const', !CSTRING,...
        if (param.Type.IsValueType() && !param.Type.IsReference && 
           !param.ByRef &&  dm == 0)
        {
          if (m_scInitOptionalStatements == null)
            m_scInitOptionalStatements = new CodeStatementCollection();

          string origname = param.Orig_Name;
          string uname = param.GenUniqueName();
          // patch the param

          cpd.Name = uname;
          cae.ParameterName = uname;
          param.CodeGenName = uname;
          AddParamChangedName(param);
          CodeTypeReference tp1 = CASTTypeConverter.ConvertType(param.Type, 0, true, true);
          CodeExpression crval = new CodeObjectCreateExpression(tp1, new CodeExpression[] { cae });
          CodeVariableDeclarationStatement cv =
                 new CodeVariableDeclarationStatement(tp1, origname, crval);
          m_scInitOptionalStatements.Add(cv);
        }
      }

      // By-value, non-array string-kind and ANY parameters are copied into a new local of the same
      // type under the original name. Non-ANY types also pass false and their string-kind field to
      // the constructor.
      if (param.Type.InternalType == EClarType.CLASTRING ||
          param.Type.InternalType == EClarType.ASTRING ||
          param.Type.InternalType == EClarType.PSTRING ||
          param.Type.InternalType == EClarType.CSTRING ||
          param.Type.InternalType == EClarType.ANY)     // no realocations!
      {

        if (!param.ByRef && !param.Type.IsReference && dm == 0)     // because of realocations!
        {
          if (m_scInitOptionalStatements == null)
            m_scInitOptionalStatements = new CodeStatementCollection();

          string origname = param.Orig_Name;
          string uname = param.GenUniqueName();
          // patch the param

          cpd.Name = uname;
          cae.ParameterName = uname;
          param.CodeGenName = uname;
          AddParamChangedName(param);

          CodeObjectCreateExpression crval = new CodeObjectCreateExpression(tp, new CodeExpression[] { cae });
          if (param.Type.InternalType != EClarType.ANY)
          {
            crval.Parameters.Add(new CodePrimitiveExpression(false));
            crval.Parameters.Add(TypeConverter.GetClaStrKindField(param.Type.InternalType));
          }
          CodeVariableDeclarationStatement cv =
                   new CodeVariableDeclarationStatement(tp, origname, crval);
          m_scInitOptionalStatements.Add(cv);
        }

      }

      // The array length tracks every parameter processed so far. For (a, b optional, c) the array
      // is created at 0 during b, set to 2 after b and to 3 after c.
      m_nParamCou++;
      if (m_bHasOptional)
        m_cdArrayInit.Parameters[1] = new CodePrimitiveExpression(m_nParamCou);

      if (param.IsParams)
        FixParams(cpd.Type);

      CASTDeclarationConverterBase.GenCustomAttributes(param.Attributes, cpd.CustomAttributes);

      return cpd;
    }


    /// <summary>
    /// With GlobalReference set, the flag is replaced by literal "global::" text so that it follows
    /// the params keyword. For array types the element type is prefixed the same way.
    /// </summary>
    private void FixParams(CodeTypeReference tp)
    {

      if ((tp.Options & CodeTypeReferenceOptions.GlobalReference) == CodeTypeReferenceOptions.GlobalReference)
      {
        tp.BaseType = "params global::" + tp.BaseType;

        tp.Options &= ~(CodeTypeReferenceOptions.GlobalReference);
      }
      else
      {
        tp.BaseType = "params " + tp.BaseType;
      }

      if (tp.ArrayRank != 0)
        FixParams(tp.ArrayElementType);
    }


    /// <summary>
    /// When the declaration belongs to or names an interface, the method becomes an explicit
    /// implementation of the definition's interface. Nothing is set if the definition names no
    /// interface.
    /// </summary>
    protected void InterfaceProcessing(CodeMemberMethod met)
    {
      CASTType interf = m_decl.BelongsToInterface;
      CodeTypeReference tpr;

      if (interf != null || m_decl.Interface != null)
      {
        if (m_def.Interface == null) return;
        tpr = CASTTypeConverter.ConvertType(m_def.Interface);
        tpr = FixGeneric(tpr);
        // the interface name is written without global:: (Mono's C# compiler takes no alias
        // qualifier in an explicit implementation's name)
        tpr.Options &= ~CodeTypeReferenceOptions.GlobalReference;

        met.PrivateImplementationType = tpr;
      }


    }

    /// <summary>
    /// Renders a private field "qq" of type tp as C# through CSharpCodeProvider, keeps the text
    /// between "private" and the last "qq", and rebuilds a reference from it. For example, "private
    /// Foo&lt;int&gt; qq;" gives "Foo&lt;int&gt;", and tp's options are kept.
    /// </summary>
    CodeTypeReference FixGeneric(CodeTypeReference tp)
    {
      // check and unfold
      CodeMemberField fld = new CodeMemberField(tp, "qq");
      CSharpCodeProvider prov = new CSharpCodeProvider();

      StringWriter sw = new StringWriter();
      prov.GenerateCodeFromMember(fld, sw, new CodeGeneratorOptions());
      string code = sw.ToString();

      int hit = code.IndexOf("private");

      code = code.Substring(hit + 7);
      hit = code.LastIndexOf("qq");
      code = code.Substring(0, hit).Trim();
      CodeTypeReference tpr1 = new CodeTypeReference(code);

      tpr1.Options = tp.Options;
      return tpr1;
    }

    public override CASTDeclaration GetDeclaration()
    {
      return m_decl;
    }

    /// <summary>
    /// True for members of the file-level namespace or when the Static attribute was set.
    /// </summary>
    public override bool IsStatic()
    {
      if (m_eParentDeclType == EDeclType.DT_FILE)
        return true;

 
      if ((m_Attrs & MemberAttributes.Static) == MemberAttributes.Static)
        return true;

      return false;
    }

    /// <summary>
    /// Attributes marked Return go to the return-type attribute list and all others to the method.
    /// A null collection adds nothing.
    /// </summary>
    public void GenCustomAttribs(CASTAttributeCollection attrs, CodeMemberMethod met)
    {
      if (attrs == null) return;

      CASTAttributeCollection clAttrs = new CASTAttributeCollection();
      CASTAttributeCollection rtAttrs = new CASTAttributeCollection();
      foreach (CASTAttribute attr in attrs)
      {
        if (attr.Return)
          rtAttrs.Add(attr);
        else
          clAttrs.Add(attr);
      }
      GenCustomAttributes(clAttrs, met.CustomAttributes);
      GenCustomAttributes(rtAttrs, met.ReturnTypeCustomAttributes);
    }

    /// <summary>
    /// Type reference to RTLProcs, used as the call target for the DISPOSE calls in GenDisposes.
    /// </summary>
    private static ClaCodeTypeReferenceExpression m_BuiltIn = new ClaCodeTypeReferenceExpression(typeof(RTLProcs));
  }


}
