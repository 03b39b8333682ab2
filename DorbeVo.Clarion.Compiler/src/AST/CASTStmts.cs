using System;
using Clarion;

namespace ClarionCompiler.AST
{
public class CASTOrOfClause : CASTElement
{
   private CASTExpression m_oTestExpr;     // expression to test
   private CASTExpression m_oToExpr;       // upper bound expression of a range
   private CASTStatementCollection  m_collStatements;

//===========================================
//   public properties
//===========================================

 public EStmtKind Kind { get { return EStmtKind.OrOf; } }

 //
 // TestExpr - expression to test
 public CASTExpression TestExpr
 {
  get { return m_oTestExpr; }
  set { m_oTestExpr = value; }
 }

 public CASTExpression ToExpr
 {
  get { return m_oToExpr; }
  set { m_oToExpr = value; }
 }

  public void AddChild( CASTElement oElem )
  {
   if ( oElem is CASTStatement )
   {
    // Create and store the collection before adding. Adding through the getter alone would go into
    // a throwaway collection.
    if ( !StatementsExists )
     Statements = new CASTStatementCollection();
    Statements.AddChild( oElem );
   }
  }

 public CASTStatementCollection Statements
 {
  get {
   // The getter hands back a fresh empty collection while the field is null, and nothing stores
   // it. Anything added to that temporary is lost, which is why AddChild assigns a real collection
   // first.
   if ( m_collStatements == null )
    return new CASTStatementCollection();
   return m_collStatements;
  }
  set { m_collStatements = value; }
 }
 public bool StatementsExists { get { return m_collStatements != null; } }

 public override void Cleanup()
 {
 }

//===========================================
//   public functions
//===========================================

   /// <summary>
   /// Resolve all identifiers in this node and it's children
   /// </summary>
   /// <param name="oOwnerClass">Owning class</param>
   /// <param name="oParams">Additional parameters</param>
   /// <returns>Node to use to replace this one</returns>
 public override CASTElement ResolveNames( CASTElement oParent, CASTClassDecl oOwnerClass, object oParams )
 {
  // resolve names in base
  base.ResolveNames( oParent, oOwnerClass, oParams );

  // resolve names in test expression
  m_oTestExpr = (CASTExpression) m_oTestExpr.ResolveNamesAndSubst( this, oOwnerClass, oParams );

  // ToExpr is only set for a range clause, so it may be null while TestExpr is always resolved.
  if (m_oToExpr != null)
   m_oToExpr = (CASTExpression)m_oToExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);

  // resolve names in statements
  if ( StatementsExists )
   Statements.ResolveNames( this, oOwnerClass, oParams );

  return this;
 }

 /// <summary>
 /// Look up a name in this element or its children
 /// </summary>
 /// <param name="strName">Name of element</param>
 /// <param name="eKind">Kind of the node</param>
 /// <returns>The node wit hthe name and kind</returns>
 public override CASTElement Lookup( string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args )
 {
  CASTElement oElem = null;
  // Only LABEL lookups search the nested statements. Every other kind, and any label not found
  // here, goes to the base lookup.
  if ( eKind == EASTElementKind.LABEL )
   oElem = Statements.Lookup( strName );

  if ( oElem == null )
   oElem = base.Lookup( strName, strNameUp, oToResolve, eKind, oParams , null, null);

  return oElem;
 }

 /// <summary>
 /// Check the types of expressions in this node and children
 /// </summary>
 /// <returns>True if all expressions are OK</returns>
 public bool CheckTypes()
 {
  bool bRetVal = true;

  // check types in statements
  if ( StatementsExists && !Statements.CheckTypes() )
   bRetVal = false;

  // make sure expression can be converted to an integer
  if ( m_oTestExpr != null )
   bRetVal = bRetVal && m_oTestExpr.RequireIntegralType("an integer value");

  // if ToExpr specified, it must be integer
  if (m_oToExpr != null)
   bRetVal = bRetVal && m_oToExpr.RequireIntegralType("an integer value");

  return bRetVal;
 }
}

/// <summary>
/// Summary description for CASTOrOfClauseCollection.
/// </summary>
public class CASTOrOfClauseCollection : CASTElementCollection
{
 public override Type ElemType() { return typeof( CASTOrOfClause ); }
}

/// <summary>
/// Summary description for CASTExecuteStmt.
/// </summary>
public class CASTExecuteStmt : CASTStatement
{
   private CASTExpression m_oStatementIndex;  // index of the statement to execute
   private CASTStatementCollection m_collStatements;
   private CASTStatement m_collDefaultStatement;

 public override EStmtKind Kind { get { return EStmtKind.Execute; } }

  public void AddChild( CASTElement oStmt )
  {
   if ( oStmt is CASTStatement )
   {
    if ( !StatementsExists )
     Statements = new CASTStatementCollection();
    Statements.AddChild( oStmt );
   }
  }

 public CASTExpression StatementIndex
 {
  get { return m_oStatementIndex; }
  set { m_oStatementIndex = value; }
 }

 public CASTStatementCollection Statements
 {
  get {
   if ( m_collStatements == null )
    return new CASTStatementCollection();
   return m_collStatements;
  }
  set { m_collStatements = value;  }
 }
 public bool StatementsExists { get { return m_collStatements != null; } }

 public CASTStatement DefaultStatement
 {
  get { return m_collDefaultStatement;  }
  set { m_collDefaultStatement = value;  }
 }

 public override void Cleanup()
 {
 }
 /// <summary>
 /// Resolve all identifiers in this node and it's children
 /// </summary>
 /// <param name="oOwnerClass">Owning class</param>
 /// <param name="oParams">Additional parameters</param>
 /// <returns>Node to use to replace this one</returns>
 public override CASTElement ResolveNames( CASTElement oParent, CASTClassDecl oOwnerClass, object oParams )
 {
  // resolve in base
  base.ResolveNames( oParent, oOwnerClass, oParams );

  // resolve names in test expression
  m_oStatementIndex = (CASTExpression) m_oStatementIndex.ResolveNamesAndSubst( this, oOwnerClass, oParams );

  // resolve names in statements
  if ( StatementsExists )
   Statements.ResolveNames( this, oOwnerClass, oParams );

  // resolve names in default statement
  if ( m_collDefaultStatement != null )
   m_collDefaultStatement.ResolveNames( this, oOwnerClass, oParams );

  return this;
 }

 /// <summary>
 /// Look up a name in this element or its children
 /// </summary>
 /// <param name="strName">Name of element</param>
 /// <param name="eKind">Kind of the node</param>
 /// <returns>The node wit hthe name and kind</returns>
 public override CASTElement Lookup( string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args )
 {
  CASTElement oElem = null;
  if ( eKind == EASTElementKind.LABEL )
  {
    // Climb from the element being resolved to the ancestor whose parent is this node. Labels in
    // the branch list are visible only when that ancestor is one of those statements. A name used
    // in the index expression or the default statement never sees them and falls through to the
    // base lookup.
    CASTElement child = oToResolve;
    while (child.ParentObject != this && child.ParentObject != null)
       child = child.ParentObject;

    // If the climb reaches the root without meeting this node, child is the root. Contains then
    // fails and the label search is skipped.
    if (StatementsExists && Statements.Contains(child))
       oElem = Statements.Lookup(strName);
  }

  if ( oElem == null )
   oElem = base.Lookup( strName, strNameUp, oToResolve, eKind, oParams , null, null);

  return oElem;
 }

 /// <summary>
 /// Check the types of expressions in this node and children
 /// </summary>
 /// <returns>True if all expressions are OK</returns>
 public override bool CheckTypes()
 {
  bool bRetVal = true;

  // check types in statements
  if ( StatementsExists && !Statements.CheckTypes() )
   bRetVal = false;

  if ( m_collDefaultStatement != null )
   bRetVal = bRetVal && m_collDefaultStatement.CheckTypes();

  // make sure that the expression can be converted to an integer
  if ( m_oStatementIndex != null )
   bRetVal = bRetVal && m_oStatementIndex.RequireIntegralType("an integer value");

  return bRetVal;
 }
}

/// <summary>
/// Summary description for CASTExpressionStmt.
/// </summary>
public class CASTExpressionStmt : CASTStatement
{
 private CASTExpression m_oExpr;

 public CASTExpressionStmt( CASTExpression oExpr, CASTPosition oPos )
 {
  Expr = oExpr;
  Pos = oPos;
 }

 override public EStmtKind Kind
 {
  get { return EStmtKind.Expression; }
 }

 public CASTExpression Expr
 {
  get { return m_oExpr; }
  set
  {
   m_oExpr = value;
   // if parent is not already set, specify us as the parent
   if ( m_oExpr != null && m_oExpr.ParentObject == null )
    m_oExpr.InitParent = this;
  }
 }

 public override void Cleanup()
 {
 }
 /// <summary>
 /// Resolve all identifiers in this node and it's children
 /// </summary>
 /// <param name="oOwnerClass">Owning class</param>
 /// <param name="oParams">Additional parameters</param>
 /// <returns>Node to use to replace this one</returns>
 public override CASTElement ResolveNames( CASTElement oParent, CASTClassDecl oOwnerClass, object oParams )
 {
  // resolve in base
  base.ResolveNames( oParent, oOwnerClass, oParams );

  // resolve names in test expression
  m_oExpr = (CASTExpression) m_oExpr.ResolveNamesAndSubst( this, oOwnerClass, oParams );

  // generate warning for procedure calls that ignore the returned value
  if ( m_oExpr.ResolvedElement is CASTProcedureDecl )
  {
   CASTProcedureDecl pd = (CASTProcedureDecl) m_oExpr.ResolvedElement;
   if (pd.ReturnType != null && pd.ReturnType.InternalType != EClarType.VOID && !pd.ProcAttr)
    CWarning.Report(ErrorCode.WarnIgnoreProcReturn, Pos);
  } // outside command line mode, fully resolve an element that is not resolved yet
  else if (!CompileUnit.CommandLineMode && m_oExpr.ResolvedElement != null && !m_oExpr.ResolvedElement.Resolved && m_oExpr.ResolvedElement.CurrentModule == null)
     m_oExpr.ResolvedElement.ResolveNames(oParent, oOwnerClass, oParams);

  return this;
 }

 /// <summary>
 /// Check the types of expressions in this node and children
 /// </summary>
 /// <returns>True if all expressions are OK</returns>
 public override bool CheckTypes()
 {
  // A null expression type means resolution already failed; no further error is added.
  bool bRetVal = ( m_oExpr.GetExprType() != null );

  // verify that the only function calls are procedure calls
  if ( bRetVal && !( m_oExpr is CASTWithArgumentsExpr ) && !(m_oExpr is CASTEmptyExpr ))
  {
   CError.Report(ErrorCode.InvalidExpressionStmt);
   bRetVal = false;
  }

  return bRetVal;
 }
}


/// <summary>
/// Summary description for CASTBeginEndStmt
/// </summary>
public class CASTBeginEndStmt : CASTStatement
{
 private CASTStatementCollection  m_collStatements;

 public override EStmtKind Kind { get { return EStmtKind.BeginEnd; } }

 public void AddChild( CASTElement oElem )
 {
  if ( oElem is CASTStatement )
  {
   if ( !StatementsExists )
    Statements = new CASTStatementCollection();
   Statements.AddChild( oElem );
  }
 }


 public CASTStatementCollection Statements
 {
  get {
   if ( m_collStatements == null )
    return new CASTStatementCollection();
   return m_collStatements;
  }
  set { m_collStatements = value; }
 }
 public bool StatementsExists { get { return m_collStatements != null; } }

 public override void Cleanup()
 {
 }
 /// <summary>
 /// Resolve all identifiers in this node and it's children
 /// </summary>
 /// <param name="oOwnerClass">Owning class</param>
 /// <param name="oParams">Additional parameters</param>
 /// <returns>Node to use to replace this one</returns>
 public override CASTElement ResolveNames( CASTElement oParent, CASTClassDecl oOwnerClass, object oParams )
 {
  // resolve names in base
  base.ResolveNames( oParent, oOwnerClass, oParams );

  // resolve names in statements
  if ( StatementsExists )
   Statements.ResolveNames( this, oOwnerClass, oParams );

  return this;
 }

 /// <summary>
 /// Look up a name in this element or its children
 /// </summary>
 /// <param name="strName">Name of element</param>
 /// <param name="eKind">Kind of the node</param>
 /// <returns>The node wit hthe name and kind</returns>
 public override CASTElement Lookup( string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args )
 {
  CASTElement oElem = null;
  if ( eKind == EASTElementKind.LABEL )
   oElem = Statements.Lookup( strName );

  if ( oElem == null )
   oElem = base.Lookup( strName, strNameUp, oToResolve, eKind, oParams , null, null);

  return oElem;
 }

 /// <summary>
 /// Check the types of expressions in this node and children
 /// </summary>
 /// <returns>True if all expressions are OK</returns>
 public override bool CheckTypes()
 {
  bool bRetVal = true;

  // check types in statements
  if ( StatementsExists && !Statements.CheckTypes() )
   bRetVal = false;

  return bRetVal;
 }
}


/// <summary>
/// Summary description for CASTReturnStmt.
/// </summary>
public class CASTReturnStmt : CASTStatement
{
 protected CASTExpression m_oReturnValue; // value to be returned
 private bool m_bConvertToValue; // Clarion programs return text that is returned by reference by a function as a COPY of the result.

 public CASTReturnStmt( CASTExpression oReturnValue )
 {
  ReturnValue = oReturnValue;
 }

 public override EStmtKind Kind { get { return EStmtKind.Return; } }

 public CASTExpression ReturnValue
 {
  get { return m_oReturnValue; }
  set
  {
   m_oReturnValue = value;
   if ( m_oReturnValue != null )
   {
    m_oReturnValue.InitParent = this;
   }
  }
 }

 public bool ConvertToValue
 {
  get { return m_bConvertToValue; }
  set { m_bConvertToValue = value; }
 }

 public override void Cleanup()
 {
 }
 /// <summary>
 /// Resolve all identifiers in this node and it's children
 /// </summary>
 /// <param name="oOwnerClass">Owning class</param>
 /// <param name="oParams">Additional parameters</param>
 /// <returns>Node to use to replace this one</returns>
 public override CASTElement ResolveNames( CASTElement oParent, CASTClassDecl oOwnerClass, object oParams )
 {
  // resolve in base
  base.ResolveNames( oParent, oOwnerClass, oParams );

  // resolve names in test expression
    if (m_oReturnValue != null)
    {
        // A lambda being returned is forced to resolve first. Its parameters are then inferred
        // from the enclosing procedure's declared return type, and only after that are its names
        // resolved. Reordering these steps would resolve the body before its parameter types are
        // known.
        if (m_oReturnValue is CASTLambdaExpr)
        {
            //gobal alalysis block for forceresolve different stmts      
            ((CASTLambdaExpr)m_oReturnValue).ForceResolve();
            // Walk up to the nearest procedure definition. oParent ends as null when the return is
            // not inside one, and inference is then skipped.
            for (; oParent != null && !(oParent is CASTProcedureDefinition); oParent = oParent.ParentObject)
                 ;
            CASTProcedureDecl proc = oParent != null && ((CASTProcedureDefinition)oParent).ResolvedElement != null ? (CASTProcedureDecl)((CASTProcedureDefinition)oParent).ResolvedElement : null;
            //infer params :Step Two
            if (proc != null && proc.ReturnType != null)
            {
                ((CASTLambdaExpr)m_oReturnValue).InferParameters(proc.ReturnType);
            }
             
        }
            // ResolveNamesAndSubst may hand back a replacement node, so the field is reassigned.
            m_oReturnValue = (CASTExpression)m_oReturnValue.ResolveNamesAndSubst(this, oOwnerClass, oParams);
    }
   
   
   
    
    return this;
 }

 /// <summary>
 /// Check the types of expressions in this node and children
 /// </summary>
 /// <returns>True if all expressions are OK</returns>
 public override bool CheckTypes()
 {
  // verify return value type
  bool bRetVal = m_oReturnValue == null || m_oReturnValue.GetExprType() != null;

  if ( m_oReturnValue != null )
   m_oReturnValue.RequireReadAccess(false);

  // find the procedure definition that owns us
  CASTElement oElem = this.ParentObject;
  CASTRoutineDefinition rtUsedRoutine = null;

  while ( oElem != null && !( oElem is CASTProcedureDefinition ) )
  {
   if( oElem is CASTRoutineDefinition ) rtUsedRoutine = oElem as CASTRoutineDefinition;
   oElem = oElem.ParentObject;
  }

  // check that return type matches resolved type of procedure
  CASTProcedureDecl pd = oElem != null && ((CASTProcedureDefinition)oElem).ResolvedElement != null ? (CASTProcedureDecl)((CASTProcedureDefinition)oElem).ResolvedElement : null;
  if ( pd != null )
  {
    // A procedure whose name begins with SET_ (any case) counts as a setter. It may use a bare
    // RETURN, but returning a value reports that the method could not become a property.
    bool bSetterThatCouldNotBeConvertedToProperty = oElem is CASTProcedureDefinition && ((CASTProcedureDefinition)oElem).Name.StartsWith("SET_", StringComparison.CurrentCultureIgnoreCase);
    bool bCanReturn = bSetterThatCouldNotBeConvertedToProperty || pd.ReturnType == null || pd.ReturnType.InternalType == EClarType.VOID;
    bool bNoReturnValue = m_oReturnValue == null;
    // Enumerators must use YIELD. Any RETURN in one is rejected before the other checks.
    if(oElem is CASTProcedureDefinition && ((CASTProcedureDefinition)oElem).IsEnumerator)
    {
        CError.Report(ErrorCode.e_ReturnInEnumerator, Pos);
        return false;
    }

    if(bCanReturn && bNoReturnValue)
    {
      // nohting to check if there is no return value - it is allowed
    }
    else if ( !bNoReturnValue && bSetterThatCouldNotBeConvertedToProperty )
    {
     CError.Report( ErrorCode.MethodToPropertyConvertionFailed, m_oReturnValue.Pos  );
    }
    else
     if ( bCanReturn && !bNoReturnValue )
    {
     CError.Report(ErrorCode.NoReturnForVoidProc, m_oReturnValue.Pos, pd.GetReportName( null ) );
     bRetVal = false;
    }
    else if ( !bCanReturn && bNoReturnValue )
    {
     CError.Report(ErrorCode.NoReturnValue, Pos);
     bRetVal = false;
    }
    else if ( m_oReturnValue.GetExprType() != null )
    {
     CASTType reType = m_oReturnValue.GetExprType();

     // we need to be forgiving with the return type
     ERWAccess eAccess = pd.ReturnType.Access;
     pd.ReturnType.Access = ERWAccess.READWRITE;

     // Class-typed return types are switched to reference form, which changes the procedure's
     // declared type itself. Arrays become array references. Non-array types qualify unless they
     // are value types, strings, ANY or ?.
     if ( pd.ReturnType.ResolvedDecl != null && pd.ReturnType.ResolvedDecl.IsClassDecl )
        if (pd.ReturnType.Dimensions > 0 || !pd.ReturnType.ClassDecl.IsValueTypeOrClaString() && 
                  pd.ReturnType.InternalType != EClarType.ANY && pd.ReturnType.InternalType != EClarType.QUEST)
            if (pd.ReturnType.Dimensions == 0)
                pd.ReturnType.IsReference = true;
            else pd.ReturnType.IsArrayReference = true;

     // default candidates loss (the proipertystep created this, anyway)
     if (bRetVal && pd.ReturnType.InternalType == EClarType.DELEGATE && reType.DelegateCandidates != null)
     {
         // Keep the candidate list before ResolveDelegate replaces the resolved element. The first
         // candidate is needed for the error message when no match is found.
         CASTProcedureList candidates2 = reType.DelegateCandidates;
         m_oReturnValue.ResolvedElement = reType.ResolveDelegate(pd.ReturnType, m_oReturnValue.ResolvedElement, m_oReturnValue);
         if (m_oReturnValue.ResolvedElement == null)
         {
             CError.Report(ErrorCode.DelegateHasNoCandidates, m_oReturnValue.Pos, pd.ReturnType.ResolvedDecl.FullName, ((CASTProcedureDecl)candidates2[0]).FullName);
             bRetVal = false;
         }
     }

     // A procedure-or-delegate wrapper is narrowed to its procedure, so later passes see a plain
     // procedure.
     if (bRetVal && m_oReturnValue.ResolvedElement is CASTProcOrDelegate)
         m_oReturnValue.ResolvedElement = ((CASTProcOrDelegate)m_oReturnValue.ResolvedElement).Proc;

	  // NULL cannot be returned where the return type is a generic parameter, because it may be a
	  // value type. Other values are checked with CanReceive only when their declaration is
	  // resolved.
	  if ( ( reType.ResolvedDecl != null && !pd.ReturnType.CanReceive( reType , false) ) || reType.InternalType == EClarType.NULL && pd.ReturnType.InternalType == EClarType.GENERIC_PARAM )
     {
      CError.Report(ErrorCode.FunctionReturnTypeMismatch, m_oReturnValue.Pos, reType.GetTypeName(), pd.ReturnType.GetTypeName());
      bRetVal = false;
     }

     pd.ReturnType.Access = eAccess;
    }
   }
   else if ( m_oReturnValue != null && oElem == null )
   {
       if (rtUsedRoutine != null)
           CError.Report(ErrorCode.NoReturnInRoutine, m_oReturnValue.Pos, rtUsedRoutine.OriginalName);
       else
            CError.Report(ErrorCode.NoReturnValueInModule, m_oReturnValue.Pos );
    }

  return bRetVal;
 }
}


/// <summary>
/// Summary description for CASTDoStmt.
/// </summary>
public class CASTDoStmt : CASTStatement
{
 private string m_strLabel; // label of the routine to execute

 public CASTDoStmt(string strLabel)
 {
  m_strLabel = strLabel;
 }

 public override EStmtKind Kind { get { return EStmtKind.Do; } }

 public string Label
 {
  get { return m_strLabel; }
  set { m_strLabel = value; }
 }

 public string LabelUp
 {
   get
   {
     // The uppercase form comes from the lexer's identifier table, so lookups compare names
     // case-insensitively.
     return m_strLabel != null ? CLexAnalyzer.GetID(m_strLabel).NameUp : null;
   }
 }

 public override void Cleanup()
 {
 }

 /// <summary>
 /// Resolve all identifiers in this node and it's children
 /// </summary>
 /// <param name="oOwnerClass">Owning class</param>
 /// <param name="oParams">Additional parameters</param>
 /// <returns>Node to use to replace this one</returns>
 public override CASTElement ResolveNames( CASTElement oParent, CASTClassDecl oOwnerClass, object oParams )
 {
  // resolve in base
  base.ResolveNames( oParent, oOwnerClass, oParams );

  // Look up the routine I'm trying to Do within the current scope
  m_oResolvedName = ParentObject.Lookup(Label, LabelUp, this, EASTElementKind.ROUTINE, null, null, null);

  if (m_oResolvedName == null)
  {
    // The error names the enclosing procedure when there is one, otherwise only the label.
    CASTElement tempCASTElement = ParentObject;
    while (tempCASTElement != null && !(tempCASTElement is CASTProcedureDefinition))
      tempCASTElement = tempCASTElement.ParentObject;
    if (tempCASTElement == null)
      CError.Report(ErrorCode.RoutineNotFound, Pos, Label);
    else
      CError.Report(ErrorCode.RoutineNotFoundParentProc, Pos, Label, ((CASTProcedureDefinition)tempCASTElement).FullName);
  }
  return this;
 }

 /// <summary>
 /// Check the types of expressions in this node and children
 /// </summary>
 /// <returns>True if all expressions are OK</returns>
 public override bool CheckTypes()
 {
     return true;
 
 }
}


/// <summary>
/// Summary description for CASTExitStmt.
/// </summary>
public class CASTExitStmt : CASTStatement
{
 public CASTExitStmt()
 {
 }

 public override EStmtKind Kind { get { return EStmtKind.Exit; } }

 public override void Cleanup()
 {
 }

 /// <summary>
 /// Check the types of expressions in this node and children
 /// </summary>
 /// <returns>True if all expressions are OK</returns>
 public override bool CheckTypes()
 {
  return true;

 }
}

/// <summary>
/// Summary description for CASTCheckedStmt
/// </summary>
public class CASTCheckedStmt : CASTStatement
{
  private CASTStatementCollection m_collStatements;
 protected bool m_bChecked;

 public CASTCheckedStmt()
 {
  // CHECKED is the default. The Unchecked subclass clears the flag after this constructor runs.
  m_bChecked = true;
 }

 public override EStmtKind Kind { get { return EStmtKind.Checked; } }

 public bool Checked
 {
  get { return m_bChecked; }
  set { m_bChecked = value; }
 }

  public void AddChild( CASTElement oElem )
  {
   if ( oElem is CASTStatement )
   {
    if ( !StatementsExists )
     Statements = new CASTStatementCollection();
    Statements.AddChild( oElem );
   }
  }


 public CASTStatementCollection Statements
 {
  get {
   if ( m_collStatements == null )
    return new CASTStatementCollection();
   return m_collStatements;
  }
  set { m_collStatements = value; }
 }
 public bool StatementsExists { get { return m_collStatements != null; } }

 public override void Cleanup()
 {
 }
 /// <summary>
 /// Resolve all identifiers in this node and it's children
 /// </summary>
 /// <param name="oOwnerClass">Owning class</param>
 /// <param name="oParams">Additional parameters</param>
 /// <returns>Node to use to replace this one</returns>
 public override CASTElement ResolveNames( CASTElement oParent, CASTClassDecl oOwnerClass, object oParams )
 {
  // resolve names in base
  base.ResolveNames( oParent, oOwnerClass, oParams );

  // resolve names in statements
  if ( StatementsExists )
   Statements.ResolveNames( this, oOwnerClass, oParams );

  return this;
 }

 /// <summary>
 /// Look up a name in this element or its children
 /// </summary>
 /// <param name="strName">Name of element</param>
 /// <param name="eKind">Kind of the node</param>
 /// <returns>The node wit hthe name and kind</returns>
 public override CASTElement Lookup( string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args )
 {
  CASTElement oElem = null;
  if ( eKind == EASTElementKind.LABEL )
   oElem = Statements.Lookup( strName );

  if ( oElem == null )
   oElem = base.Lookup( strName, strNameUp, oToResolve, eKind, oParams , null, null);

  return oElem;
 }

 /// <summary>
 /// Check the types of expressions in this node and children
 /// </summary>
 /// <returns>True if all expressions are OK</returns>
 public override bool CheckTypes()
 {
  bool bRetVal = true;

  // check types in statements
  if ( StatementsExists && !Statements.CheckTypes() )
   bRetVal = false;

  return bRetVal;
 }
}

/// <summary>
/// Summary description for CASTUncheckedStmt
/// </summary>
public class CASTUncheckedStmt : CASTCheckedStmt
{
 public CASTUncheckedStmt()
 {
  // Runs after the base constructor set true, so the final value is false.
  m_bChecked = false;
 }

 public override EStmtKind Kind { get { return EStmtKind.Unchecked; } }

}

public class CASTYieldStmt : CASTReturnStmt
{
    private ClarionCompiler.AST.CASTType m_RetType;
    public CASTYieldStmt(CASTExpression expReturn)
        : base(expReturn)
    {
    }
    public override EStmtKind Kind { get { return EStmtKind.Yield; } }

    public CASTType RetDeclType { get { return m_RetType; } }
 
    public override bool CheckTypes()
    {
        // verify return value type
        bool bRetVal = m_oReturnValue == null || m_oReturnValue.GetExprType() != null;

        if (m_oReturnValue != null)
            m_oReturnValue.RequireReadAccess(false);

        // find the procedure definition that owns us
        CASTElement oElem = this.ParentObject;
		CASTElement partOfElem = null;
        CASTRoutineDefinition rtUsedRoutine = null;

        // A yield inside a finally block is reported but checking goes on. Several later placement
        // errors reuse the same code.
        if (IsInFinally)
            CError.Report(ErrorCode.e_NoFlowCtrlInFinally, Pos);

        while (oElem != null && !(oElem is CASTProcedureDefinition))
        {
            if (oElem is CASTRoutineDefinition)
                rtUsedRoutine = oElem as CASTRoutineDefinition;
            if (oElem is CASTTryCatchFinallyStmt)
            {
                CASTTryCatchFinallyStmt tcf = (CASTTryCatchFinallyStmt)oElem;
					// we are in a try with catch clauses and there's a yield with a value: not allowed
					if (tcf.CatchClausesExists && m_oReturnValue != null)
						 CError.Report(ErrorCode.e_NoFlowCtrlInFinally, Pos);
					// we are in a finally and there's a yield stmt in a try: not allowed
					if (tcf.FinallyStatementsExists && partOfElem != null && partOfElem.IsInFinally)
						 CError.Report(ErrorCode.e_NoFlowCtrlInFinally, Pos);
            }
			// yield in catch clause: not allowed
			if (m_oReturnValue != null && oElem is CASTCatchClause)
				CError.Report(ErrorCode.e_NoFlowCtrlInFinally, Pos);
			// partOfElem holds the child of oElem on the path upward. This lets the next level ask
			// whether the path came through a finally block.
			partOfElem = oElem; // remember if returnstmnt's containing catch clause or TryCatchFinallyStmt
            oElem = oElem.ParentObject;
        }

        // Yield belongs to enumerator procedures, never to routines, so checking stops here.
        if (rtUsedRoutine != null)
        {
            CError.Report(ErrorCode.e_YieldInRoutine, Pos); //yield statement found in routine. yield should be always in enumerator
            return false;
        }

        // check that retun type matches resolved type of procedure
        CASTProcedureDecl pd = oElem != null && ((CASTProcedureDefinition)oElem).ResolvedElement != null ? (CASTProcedureDecl)((CASTProcedureDefinition)oElem).ResolvedElement : null;
        if (pd != null)
        {
            // Setters and methods compiled as classes cannot be enumerators, so yield is rejected
            // in both.
            bool bSetterThatCouldNotBeConvertedToProperty = oElem is CASTProcedureDefinition && ((CASTProcedureDefinition)oElem).Name.StartsWith("SET_", StringComparison.CurrentCultureIgnoreCase);
            if (bSetterThatCouldNotBeConvertedToProperty)
            {
                CError.Report(ErrorCode.e_YieldInSetterFunction, Pos);
                return false;
            }
            if (ClarionCompiler.ASTCodeGenerator.CASTMethodAsClassConverter.IsCompiledAsClass(pd))
            {
                CError.Report(ErrorCode.e_YieldinConvertedMethod, Pos);
                return false;
            }

            CASTType fakeRetType = null;
            // The element type comes from the declared return type. The non-generic IEnumerable
            // and IEnumerator yield object, and the generic forms yield their single type
            // argument. For example, IEnumerable`1 of STRING gives STRING. Any other return type
            // is an error.
            if (pd.ReturnType != null && pd.ReturnType.ClassDecl != null)
            {
                string sFullName = pd.ReturnType.ClassDecl.FullNameUp;
                if (sFullName == "SYSTEM.COLLECTIONS.IENUMERABLE" || sFullName == "SYSTEM.COLLECTIONS.IENUMERATOR")
                {
                    // This object type is created here and attached to the procedure only so it
                    // can be resolved and compared. It is not the procedure's declared type.
                    fakeRetType = new CASTType(typeof(object));
                    fakeRetType.Pos = Pos;
                    fakeRetType.InitParent = pd;
                    fakeRetType.Access = ERWAccess.READWRITE;
                    fakeRetType.ForceResolve();
                }
                else if (sFullName == "SYSTEM.COLLECTIONS.GENERIC.IENUMERABLE`1" || sFullName == "SYSTEM.COLLECTIONS.GENERIC.IENUMERATOR`1")
                {
                    fakeRetType = (CASTType)pd.ReturnType.GenericArgs[0];
                }
                else
                {
                    CError.Report(ErrorCode.e_YieldInNonEnumeratorMember, Pos, pd.GetReportName(null));
                    return false;
                }
            }
            else
            {
                CError.Report(ErrorCode.e_YieldInNonEnumeratorMember, Pos, pd.GetReportName(null));
                return false;
            }

            // A bare yield ends the enumeration and needs no type check. RetDeclType stays null in
            // that case.
            if (m_oReturnValue == null) //end of enumeration
                return true;
            else
                m_RetType = fakeRetType;

            {
                if (m_oReturnValue.GetExprType() != null)
                {
                    CASTType reType = m_oReturnValue.GetExprType();

                    // we need to be forgiving with the return type
                    ERWAccess eAccess = fakeRetType.Access;
                    fakeRetType.Access = ERWAccess.READWRITE;

                    if (fakeRetType.ResolvedDecl != null && fakeRetType.ResolvedDecl.IsClassDecl)
                        if (fakeRetType.Dimensions > 0 || !fakeRetType.ClassDecl.IsValueTypeOrClaString() &&
                                  fakeRetType.InternalType != EClarType.ANY && fakeRetType.InternalType != EClarType.QUEST)
                            if (fakeRetType.Dimensions == 0)
                                fakeRetType.IsReference = true;
                            else fakeRetType.IsArrayReference = true;

                    // default candidates loss (the proipertystep created this, anyway)
                    if (bRetVal && fakeRetType.InternalType == EClarType.DELEGATE && reType.DelegateCandidates != null)
                    {
                        CASTProcedureList candidates2 = reType.DelegateCandidates;
                        m_oReturnValue.ResolvedElement = reType.ResolveDelegate(fakeRetType, m_oReturnValue.ResolvedElement, m_oReturnValue);
                        if (m_oReturnValue.ResolvedElement == null)
                        {
                            CError.Report(ErrorCode.DelegateHasNoCandidates, m_oReturnValue.Pos, fakeRetType.ResolvedDecl.FullName, ((CASTProcedureDecl)candidates2[0]).FullName);
                            bRetVal = false;
                        }
                    }

                    if (bRetVal && m_oReturnValue.ResolvedElement is CASTProcOrDelegate)
                        m_oReturnValue.ResolvedElement = ((CASTProcOrDelegate)m_oReturnValue.ResolvedElement).Proc;

                    // The NULL check still looks at the procedure's declared return type, not the
                    // element type.
                    if ((reType.ResolvedDecl != null && !fakeRetType.CanReceive(reType, false)) || reType.InternalType == EClarType.NULL && pd.ReturnType.InternalType == EClarType.GENERIC_PARAM)
                    {
                        CError.Report(ErrorCode.FunctionReturnTypeMismatch, m_oReturnValue.Pos, reType.GetTypeName(), fakeRetType.GetTypeName());
                        bRetVal = false;
                    }

                    fakeRetType.Access = eAccess;
                }
            }
        }
        else
        {
            // Reaching here means the yield is not inside a resolved procedure.
            CError.Report(ErrorCode.e_YieldNotInIenumerator, Pos);
            bRetVal = false;
        }

        return bRetVal;

 }
}

internal class CASTFinishStatement : CASTStatement
{

    // Methods
    public override bool CheckTypes()
    {
        return true;
    }

    public override void Cleanup()
    {
    }

    // Properties
    public override EStmtKind Kind
    {
        get
        {
            return EStmtKind.Finish;
        }
    }
}
}
