using Clarion;
using Microsoft.Build.Utilities;
using System;
using System.Reflection;

namespace ClarionCompiler.AST {
  /// <summary>
  /// CASTAttribute - a single attribute of a declaration.
  ///
  /// </summary>
  public class CASTAttribute : CASTElement {
    #region Constructors

    /// <summary>
    /// No-argument, default constructure.
    /// </summary>
    /// <preconditions>None.</preconditions>
    /// <postconditions>CASTAttribute initialized to "empty" values.</postconditions>
    public CASTAttribute() {
      return;
    } // CASTAttribute::CASTAttribute

    /// <summary>
    /// General constructor.
    /// </summary>
    /// <param name="oPos">
    /// Position.
    /// </param>
    /// <param name="bIncorrect">
    /// Incorrect.
    /// </param>
    /// <preconditions>
    /// <ul>
    /// <li>oPos is not null.</li>
    /// </ul>
    /// </preconditions>
    /// <postconditions>This attribute is initialized.</postconditions>
    public CASTAttribute(CASTPosition oPos, bool bIncorrect) {
      Pos = oPos;
      Incorrect = bIncorrect;
      return;
    } // CASTAttribute::CASTAttribute

    #endregion // Constructors

    #region Properties

    /// <summary>
    /// AttrType: attribute type (undefined, built-in, function, etc.)?
    /// </summary>
    /// <remarks>
    /// Used in translation.
    /// </remarks>
    public EASTAttributeType AttrType {
      get { return m_oAttrType; }
      set { m_oAttrType = value; }
    } // CASTAttribute::AttrType

    /// <summary>
    /// Name.
    /// </summary>
    /// <remarks>
    /// Name and ExpressionList are stored separately, as Name could be the name of
    /// a standard Clarion attribute and therefore could reference various attributes.
    /// </remarks>
    public string Name {
      get { return m_strName; }
      set {
        m_strName = value;
        // Names starting with '#' belong to the application generator and count as already
        // processed as soon as the name is set.
        if(IsAppGenAttr())
          Processed = true;
      }
    } // CASTAttribute::Name

    /// <summary>
    /// NameUp: the uppercase version of CASTAttribute::m_strName.
    /// </summary>
    public string NameUp {
      get { return CLexAnalyzer.GetID(m_strName).NameUp; }
    } // CASTAttribute::NameUp

    /// <summary>
    /// Processed?
    /// </summary>
    public bool Processed {
      // Each boolean property stores its value as one bit in the shared flags field, so the flag
      // names do not describe these properties' meanings.
      get { return (m_iFlags & EState.BuiltInDecl) != 0; }
      set {
        if(value)
          m_iFlags |= EState.BuiltInDecl;
        else
          m_iFlags &= ~EState.BuiltInDecl;
      }
    } // CASTAttribute::Processed

    /// <summary>
    /// DotNetStyle
    /// </summary>
    public bool DotNetStyle {
      get { return (m_iFlags & EState.DllImportModule) != 0; }
      set {
        if(value)
          m_iFlags |= EState.DllImportModule;
        else
          m_iFlags &= ~EState.DllImportModule;
      }
    } // CASTAttribute::DotNetStyle

    /// <summary>
    /// OLE?
    /// </summary>
    public bool IsOLE {
      get { return (m_iFlags & EState.BuiltIn) != 0; }
      set {
        if(value)
          m_iFlags |= EState.BuiltIn;
        else
          m_iFlags &= ~EState.BuiltIn;
      }
    } // CASTAttribute::IsOLE

    /// <summary>
    /// Assembly?
    /// </summary>
    public bool Assembly {
      get { return (m_iFlags & EState.AttrAssembly) != 0; }
      set {
        if(value)
          m_iFlags |= EState.AttrAssembly;
        else
          m_iFlags &= ~EState.AttrAssembly;
      }
    } // CASTAttribute::Assembly

    /// <summary>
    /// Return?
    /// </summary>
    public bool Return {
      get { return (m_iFlags & EState.AttrReturn) != 0; }
      set {
        if(value)
          m_iFlags |= EState.AttrReturn;
        else
          m_iFlags &= ~EState.AttrReturn;
      }
    } // CASTAttribute::Return

    /// <summary>
    /// ApplyToInst?
    /// </summary>
    public bool ApplyToInst {
      get { return (m_iFlags & EState.ApplyToInst) != 0; }
      set {
        if(value)
          m_iFlags |= EState.ApplyToInst;
        else
          m_iFlags &= ~EState.ApplyToInst;
      }
    } // CASTAttribute::ApplyToInst

    /// <summary>
    /// Incorrect?
    /// </summary>
    public bool Incorrect {
      get { return (m_iFlags & EState.GlobalPrivate) != 0; }
      set {
        if(value)
          m_iFlags |= EState.GlobalPrivate;
        else
          m_iFlags &= ~EState.GlobalPrivate;
      }
    } // CASTAttribute::Incorrect

    /// <summary>
    /// m_oDotNetAttrib accessor
    /// </summary>
    public CASTVariableDecl DotNetAttrib {
      get { return m_oDotNetAttrib; }
    } // CASTAttribute::DotNetAttrib accessor

    /// <summary>
    /// Arguments accessor method
    /// </summary>
    public CASTExpressionCollection Arguments {
      get {
        // An absent list comes back as a fresh empty collection, and anything added to that
        // collection is lost; check ArgumentsExists or assign a list before adding.
        if(m_collArguments == null)
          return new CASTExpressionCollection();
        else
          return m_collArguments;
      }
      set { m_collArguments = value; }
    } // CASTAttribute::Arguments accessor

    /// <summary>
    /// m_collArguments null checker.
    /// </summary>
    public bool ArgumentsExists {
      get { return (m_collArguments != null); }
    } // CASTAttribute::ArgumentsExists

    #endregion

    #region Methods

    /// <summary>
    /// IsAppGenAttr: test for #  attribute?
    /// </summary>
    /// <returns>
    /// whether this CASTAttribute is an application generator attribute
    /// </returns>
    public bool IsAppGenAttr() {
      return (m_strName != null && m_strName.Length > 0 && m_strName[0] == '#');
    } // CASTAttribute::IsAppGenAttr method

    /// <summary>
    /// No cleanup is needed.
    /// </summary>
    /// <preconditions>None.</preconditions>
    /// <postconditions>None.</postconditions>
    public override void Cleanup() {
    } // CASTAttribute::Cleanup

    /// <summary>
    /// Resolve names in all of our members.
    /// </summary>
    /// <param name="oParent">
    /// The parent of this CASTAttribute, if any.
    /// </param>
    /// <param name="oOwnerClass">
    /// The owner class of this element, if any.
    /// </param>
    /// <param name="oParams">
    /// Additional parameters.
    /// </param>
    /// <preconditions>None.</preconditions>
    /// <postconditions>Names resolved where possible.</postconditions>
    public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams) {
      base.ResolveNames(oParent, oOwnerClass, oParams);
      if(false == DotNetStyle) {
        if(ArgumentsExists) {
          Arguments.ResolveNames(this, oOwnerClass, oParams);
        }
      }
      else {
        CASTType oAttribType;
        CASTExpressionCollection collNotnamed;

        collNotnamed = new CASTExpressionCollection();
        oAttribType = new CASTType(string.Empty, Pos);
        m_oDotNetAttrib = new CASTVariableDecl(oAttribType);
        m_oDotNetAttrib.OriginalName = "attribute";
        m_oDotNetAttrib.AccessModifier = EAccessModifier.INTERNAL;
        m_oDotNetAttrib.ResolvedParent = this;
        m_oDotNetAttrib.Pos = Pos;
        m_oDotNetAttrib.Type.Name = Name;

        //if attribute name does not end with ATTRIBUTE, add
        //it to name (if the class exists)
        object oAllowMult = null;
        object oInherited = null;
        object oValidOn = null;
        // Attribute class names are tried with the "ATTRIBUTE" suffix first, so FOO resolves to
        // FOOATTRIBUTE when that class exists; the name is only extended when the suffixed lookup
        // succeeds, and the failed lookup's error is suppressed at that position so the plain name
        // can still be tried.
        if(false == Name.EndsWith("ATTRIBUTE")) {
          CASTType nType;
          nType = (CASTType)m_oDotNetAttrib.Type.Clone();
          nType.Name = nType.Name + "ATTRIBUTE";
          nType.ResolveNames(this, null, null);
          if(nType.ResolvedDecl == null) {
            CError.SkipErrorAt(nType.Pos, true);
          }
          else {
            m_oDotNetAttrib.Type.Name = m_oDotNetAttrib.Type.Name + "ATTRIBUTE";
          }
        }
        // Resolution uses the final name, suffixed or not; if it fails, ResolvedDecl stays null
        // and all argument and usage checks below are skipped.
        m_oDotNetAttrib.Type.ResolveNames(this, null, null);
        if(m_oDotNetAttrib.Type.ResolvedDecl != null) {
          //make sure arguments are of the form where they could be named 'property' arguments
          for(int i = 0; i < Arguments.Count; i++) {
            CASTExpression oExpr;

            oExpr = (CASTExpression)Arguments[i];
            // An argument of the form NAME = value is treated as a named property assignment on
            // the attribute class rather than an equality comparison; any other form is a
            // positional constructor argument.
            if(((oExpr is CASTBinaryOperatorExpr) &&
              (((CASTBinaryOperatorExpr)oExpr).Operator == EASTBinaryOperatorType.Equality)) &&
              ((((CASTBinaryOperatorExpr)oExpr).LeftExpr is CASTSimpleReferenceExpr))) {
              CASTBinaryOperatorExpr oBinOp = (CASTBinaryOperatorExpr)oExpr;
              oBinOp.Operator = EASTBinaryOperatorType.Equality;
              // A shadow assignment of the form AttrType.NAME = value is built and resolved only
              // to find the property or field that NAME refers to; its resolution is copied back
              // onto the original expression, which is the one kept in the argument list.
              CASTBinaryOperatorExpr oAssign = new CASTBinaryOperatorExpr(null, EASTBinaryOperatorType.Equality, oBinOp.RightExpr);
              oAssign.ResolvedParent = oBinOp.ParentObject;
              oAssign.Pos = oBinOp.Pos;

              oAssign.DotNetAttrAssignment = true;

              CASTSimpleReferenceExpr oSimpRef = new CASTSimpleReferenceExpr(m_oDotNetAttrib.Type.Name, oBinOp.LeftExpr.Pos);
              oSimpRef.Resolved = true;
              oSimpRef.ResolvedElement = m_oDotNetAttrib.Type.ResolvedDecl;
              CASTMemberReferenceExpr oMemberRef = new CASTMemberReferenceExpr(oSimpRef, ((CASTSimpleReferenceExpr)oBinOp.LeftExpr).Name, oBinOp.LeftExpr.Pos);
              oSimpRef.ResolvedParent = oMemberRef;
              oAssign.LeftExpr = oMemberRef;
              oMemberRef.ResolvedParent = oAssign;
              // The attribute itself is passed as the extra parameter so the resolver can see this
              // assignment belongs to an attribute.
              oAssign.ResolveNames(this, null, this);

              oBinOp.LeftExpr.ResolvedElement = oAssign.LeftExpr.ResolvedElement;
              oBinOp.RightExpr.ResolvedElement = oAssign.RightExpr.ResolvedElement;
              oBinOp.DotNetAttrAssignment = true;
              object oTmp;
              // Named values must be compile-time constants; a non-constant still goes into the
              // named list after the error is reported, but is not recorded as an AttributeUsage
              // setting.
              oTmp = oBinOp.RightExpr.Evaluate();
              if(oTmp == CASTExpression.NotAValue)
                CError.Report(ErrorCode.ERR_DOT_NET_ATTRIBUTE_PARAM_INVALID, oBinOp.RightExpr.Pos);
              collNotnamed.Add(oBinOp);
              if(oTmp != CASTExpression.NotAValue) {
                // AllowMultiple, Inherited and ValidOn are captured here by name so that an
                // AttributeUsage attribute on a class can copy them onto that class further down.
                if(oMemberRef.MemberName.Equals("ALLOWMULTIPLE", StringComparison.CurrentCultureIgnoreCase))
                  oAllowMult = oTmp;
                if(oMemberRef.MemberName.Equals("INHERITED", StringComparison.CurrentCultureIgnoreCase))
                  oInherited = oTmp;
                if(oMemberRef.MemberName.Equals("VALIDON", StringComparison.CurrentCultureIgnoreCase))
                  oValidOn = oTmp;
              }
            }
            else {
              oExpr.ResolveNames(this, null, null);
              object oVal = oExpr.Evaluate();
              if(oVal == CASTExpression.NotAValue)
                CError.Report(ErrorCode.ERR_DOT_NET_ATTRIBUTE_PARAM_INVALID, oExpr.Pos);
              else
                oValidOn = oVal;

              if(!m_oDotNetAttrib.ArgumentsExists)
                m_oDotNetAttrib.Arguments = new CASTExpressionCollection();
              m_oDotNetAttrib.Arguments.Add(oExpr);
            }
          }

          // Resolving the variable declaration happens only after all positional arguments have
          // been added, so that it sees the complete positional list.
          m_oDotNetAttrib.ResolveNames(this, null, null);

          // An attribute type that is a class but does not derive from the attribute base class is
          // rejected, and the placement checks are then skipped.
          if(m_oDotNetAttrib.Type.ResolvedDecl is CASTClassDecl &&
            !m_oDotNetAttrib.Type.ClassDecl.IsInheritedFrom(CASTType.m_oCAttribute.ClassDecl)) {
            CError.Report(ErrorCode.ERR_DOT_NET_ATTRIBUTE_NOT_ATTR_CLASS, Pos, false, true, m_oDotNetAttrib.Type.GetTypeName());
          }
          else {
            //make sure AttributeUsage values are valid
            CASTClassDecl oClassDecl = m_oDotNetAttrib.Type.ClassDecl;
            if(oClassDecl != null) {
              bool bInvalidLocation = false;
              // Each branch below tests the parent declaration kind against the matching
              // AttributeTargets flag and only ORs in failures, so once a location is marked
              // invalid the later checks can no longer clear it.
              if(ParentObject is CASTModule) {
                bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Assembly) != AttributeTargets.Assembly;
              }
              if((ParentObject.GetType() == typeof(CASTClassDecl)) ||
                (ParentObject.GetType() == typeof(CASTGroupDecl)) ||
                (ParentObject.GetType() == typeof(CASTQueueDecl))) {
                // The parent is cast to CASTClassDecl here, which relies on the group and queue
                // declaration types deriving from it. A type-only declaration is checked as a
                // class target; an instance is checked as a field, but a class-only attribute is
                // also allowed on it.
                if(((CASTClassDecl)ParentObject).TypeOnly &&
                    ((CASTClassDecl)ParentObject).IsInterface == false) {
                  bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Class) != AttributeTargets.Class;
                }
                if(((CASTClassDecl)ParentObject).TypeOnly == false &&
                    ((CASTClassDecl)ParentObject).IsInterface == false) {
                  bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Field) != AttributeTargets.Field &&
                    !((oClassDecl.AttrValidOn & AttributeTargets.Class) == AttributeTargets.Class);
                }
                // When the attribute may target fields but not classes and is placed on an
                // instance, it is marked to be applied to the instance rather than to the type.
                if(((CASTClassDecl)ParentObject).TypeOnly == false &&
                  (oClassDecl.AttrValidOn & (AttributeTargets.Class | AttributeTargets.Field)) == AttributeTargets.Field) {
                  ApplyToInst = true;
                }
              }
              if((ParentObject is CASTClassDecl) && ((CASTClassDecl)ParentObject).IsInterface) {
                bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Interface) != AttributeTargets.Interface;
              }
              if(ParentObject is CASTProcedureDecl) {
                if(!Return) {
                  // Constructors are recognised by the ".Construct" name, and that test comes
                  // before the delegate, property and method checks.
                  if(((CASTProcedureDecl)ParentObject).Name.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase)) {
                    bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Constructor) != AttributeTargets.Constructor;
                  }
                  else if(ParentObject is CASTProcedureDecl &&
                            ((CASTProcedureDecl)ParentObject).Delegate) {
                    bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Delegate) != AttributeTargets.Delegate;
                  }
                  else if(ParentObject is CASTPropertyDecl) {
                    bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Property) != AttributeTargets.Property;
                  }
                  else {
                    bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Method) != AttributeTargets.Method;
                  }
                }
                else {
                  // A return-value attribute is always rejected on properties and on procedures
                  // with no return type, whatever its AttributeTargets say.
                  if(ParentObject is CASTPropertyDecl) {
                    bInvalidLocation = true;
                  }
                  if(((CASTProcedureDecl)ParentObject).ReturnType == null) {
                    bInvalidLocation = true;
                  }
                  bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.ReturnValue) != AttributeTargets.ReturnValue;
                }
              }
              else if(Return) { //could never be return value if not method decl.
                bInvalidLocation = true;
              }
              if(ParentObject is CASTRoutineDefinition) { //can never work
                bInvalidLocation = true;
              }
              if(ParentObject is CASTEnumDecl) {
                bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Enum) != AttributeTargets.Enum;
              }
              if(ParentObject is CASTEventDecl) {
                bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Event) != AttributeTargets.Event;
              }
              if(ParentObject is CASTParameterDecl) {
                bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Parameter) != AttributeTargets.Parameter;
              }
              if((ParentObject is CASTVariableDecl) && (ParentObject.ParentObject is CASTClassDecl)) {
                bInvalidLocation = bInvalidLocation ||
                  ((oClassDecl.AttrValidOn & AttributeTargets.Field) != AttributeTargets.Field);
              }
              if(ParentObject is CASTModule) {
                bInvalidLocation |= (oClassDecl.AttrValidOn & AttributeTargets.Assembly) != AttributeTargets.Assembly;
              }
              if(bInvalidLocation)
                CError.Report(ErrorCode.ERR_DOT_NET_ATTRIBUTE_INVALID_LOCATION, Pos, false, true, oClassDecl.FullName);
              // An executable must not declare a culture, so AssemblyCulture at module level is
              // accepted only with an empty constant string. A missing first argument is reported
              // as an invalid value.
              if(oClassDecl.FullName.Equals("System.Reflection.AssemblyCultureAttribute", StringComparison.CurrentCultureIgnoreCase) &&
                (ParentObject is CASTModule)) {
                object oVal = (Arguments.Count > 0) ? ((CASTExpression)m_collArguments[0]).Evaluate() : CASTExpression.NotAValue;
                if(oVal == CASTExpression.NotAValue ||
                  !(oVal is System.String) ||
                  ((string)oVal) != "") {
                  CError.Report(ErrorCode.ERR_DOT_NET_ATTRIBUTE_INVALID_VALUE,
                    Pos, false, true, oClassDecl.FullName, "Executables cannot be satellite assemblies, Culture should always be empty");
                }
              }

              if(oClassDecl.FullName.Equals("System.AttributeUsageAttribute", StringComparison.CurrentCultureIgnoreCase) &&
                (ParentObject is CASTClassDecl)) {
                CASTClassDecl oCAttrDecl = (CASTClassDecl)ParentObject;
                // The captured usage values are written onto the attribute class being declared,
                // so later uses of that class are checked against them. ValidOn may evaluate as a
                // long or as another numeric type, which goes through decimal; for example, 4
                // becomes AttributeTargets.Class.
                if(oAllowMult != null)
                  oCAttrDecl.AllowMultiple = (bool)oAllowMult;
                if(oInherited != null)
                  oCAttrDecl.Inherited = (bool)oInherited;
                if(oValidOn != null)
                  oCAttrDecl.AttrValidOn = (AttributeTargets)(oValidOn is long ? (int)(long)oValidOn : (int)(long)Convert.ToDecimal(oValidOn));
              }

              if(oClassDecl.FullName.Equals("System.Runtime.InteropServices.DllImportAttribute", StringComparison.CurrentCultureIgnoreCase)
                && ParentObject is CASTProcedureDecl) {
                CASTProcedureDecl oProcDecl = (CASTProcedureDecl)ParentObject;
                // DllImport on an instance method of a class is rejected; static or module-level
                // procedures are marked for .NET P/Invoke instead.
                if(ParentObject.ParentObject is CASTClassDecl && oProcDecl.IsStatic == false) {
                  CError.Report(ErrorCode.ERR_DOT_NET_ATTRIBUTE_INVALID_LOCATION,
                    Pos, false, true, oClassDecl.FullName);
                }
                else {
                  oProcDecl.DllImportDotNet = true;
                }
              }

              // .NET attributes are only accepted on declarations, not on procedure definitions,
              // their parameters, or their local data.
              if(ParentObject is CASTProcedureDefinition)
                CError.Report(ErrorCode.ERR_DOT_NET_ATTRIBUTE_ON_PROC_DEFINITION, Pos, false, true);
              if((ParentObject is CASTParameterDecl) && (ParentObject.ParentObject is CASTProcedureDefinition))
                CError.Report(ErrorCode.ERR_DOT_NET_ATTRIBUTE_ON_PROC_DEFINITION, Pos, false, true);
              if((ParentObject is CASTVariableDecl) || (ParentObject is CASTClassDecl)) {
                if(ParentObject.ParentObject is CASTProcedureDefinition)
                  CError.Report(ErrorCode.ERR_DOT_NET_ATTRIBUTE_ON_LOCAL_DATA, Pos, false, true);
              }
            }
          }
          //move all notnamed parms to the end of the list.. in the correct order
          foreach(CASTExpression oExpr in collNotnamed) {
            if(!m_oDotNetAttrib.ArgumentsExists)
              m_oDotNetAttrib.Arguments = new CASTExpressionCollection();
            m_oDotNetAttrib.Arguments.Add(oExpr);
          }

        }
      }
      return this;
    } // CASTAttribute::ResolveNames

    /// <summary>
    /// GetStringFromAttribute: Error checking, in case args != 1
    /// </summary>
    /// <returns>
    /// name of attribute (for ID), scoped attribute name (for ID)
    /// </returns>
    public string GetStringFromAttribute(bool bID, int iMinTotalArgs, int iMaxTotalArgs, int iArgNum) {
      string str = null;

      Processed = true;

      // A count error is reported only once, because Incorrect is set afterwards and suppresses
      // later reports. If iArgNum is past the end of the argument list, null is returned and no
      // error is reported.
      if(!Incorrect && (iMinTotalArgs > Arguments.Count || Arguments.Count > iMaxTotalArgs)) {
        CError.Report(ErrorCode.ERR_ODD_ARGUMENTS_TO_ATTR, Pos, Name);
        Incorrect = true;
      }
      else if(Arguments.Count > iArgNum) {
        if(bID) {
          // In Clarion mode an identifier must be a simple name; in other modes a member reference
          // gives its member name, and any other form yields null with no error.
          if(!(Arguments[iArgNum] is CASTSimpleReferenceExpr) && (CurrentModule.CompileMode == ECompileMode.CLARION)) {
            CError.Report(ErrorCode.ERR_EXPECTED_ID, Pos, Name);
            Incorrect = true;
          }
          else if(Arguments[iArgNum] is CASTSimpleReferenceExpr) {
            str = ((CASTSimpleReferenceExpr)Arguments[iArgNum]).Name;
          }
          else if(Arguments[iArgNum] is CASTMemberReferenceExpr) {
            str = ((CASTMemberReferenceExpr)Arguments[iArgNum]).MemberName;
          }
        }
        else {
          if(!(Arguments[iArgNum] is CASTExpression))
            Incorrect = true;
          else {
            object oTmp = ((CASTExpression)Arguments[iArgNum]).Evaluate();
            // Only constants that evaluate to a string, a char or a ClaString are accepted as
            // text.
            if(oTmp == CASTExpression.NotAValue ||
                !(oTmp is System.String ||
                oTmp is System.Char ||
                oTmp is ClaString))
              Incorrect = true;
            else
              str = oTmp.ToString();
          }
          if(Incorrect)
            CError.Report(ErrorCode.ERR_EXPECTED_CONSTANT_STRING, Pos, Name);
        }
      }
      return str;
    } // CASTAttribute::GetStringFromAttribute method

    /// <summary>
    /// GetStringVarFromAttribute: call overload 2/2 for a single first argument.
    /// </summary>
    public string GetStringVarFromAttribute(ref CASTExpression oExpr) {
      return GetStringVarFromAttribute(ref oExpr, 0, 1, 1);
    } // CASTAttribute::GetStringVarFromAttribute overload 1/2

    /// <summary>
    /// GetStringVarFromAttribute: return actual expression which is the "string var."
    /// </summary>
    /// <preconditions>
    /// <ul>
    /// <li>oExpr does not have to be initialized to null.</li>
    /// </ul>
    /// </preconditions>
    public string GetStringVarFromAttribute(ref CASTExpression oExpr, int nArgNum, int nMinArgs, int nMaxArgs) {
      string str = null;

      if(Arguments.Count < nMinArgs || Arguments.Count > nMaxArgs) {
        CError.Report(ErrorCode.ERR_ODD_ARGUMENTS_TO_ATTR, Pos, Name);
      }
      else if(Arguments.Count > nArgNum) {
        // Errors are suppressed during the literal attempt so that a string variable can be
        // accepted next without a spurious error. The upper bound of nArgNum + 1 makes the inner
        // count check pass whenever the argument exists.
        CError.SkipErrors(true);
        str = GetStringFromAttribute(false, 1, nArgNum + 1, nArgNum);
        CError.SkipErrors(false);
        if(str == null) {
          // If the argument is not a constant string but resolves to a variable of string type,
          // that expression is handed back through oExpr and null is returned; anything else is
          // reported as an error.
          if(((CASTElement)Arguments[nArgNum]).ResolvedElement is CASTVariableDecl &&
            ((CASTVariableDecl)((CASTElement)Arguments[nArgNum]).ResolvedElement).Type.IsClaString()
            )
            oExpr = (CASTExpression)Arguments[nArgNum];
          else
            CError.Report(ErrorCode.ERR_ROUTINE_MUST_BE_STR_LIT, Pos, Name);
        }
      }
      return str;
    } // CASTAttribute::GetStringVarFromAttribute overload 2/2

    #endregion // Methods

    // Public static methods

    /// <summary>
    /// CreateInstance
    /// </summary>
    public static CASTAttribute CreateInstance(bool bControlAttribute) {
      // Control attributes get the derived control type, and all other attributes get the base
      // type.
      if(bControlAttribute)
        return new CASTControlAttribute();
      //else
      return new CASTAttribute();
    } // CASTAttribute::CreateInstance

    // Public static constants

    /// <summary>
    /// m_strAssmPre: "ASSEMBLY" string for calling by-name or by-variable-containing-name.
    /// </summary>
    public const string m_strAssmPre = "ASSEMBLY";
    /// <summary>
    /// m_strAssmPrefix: "ASSEMBLY:" string for converting routine names to 
    /// method handles.
    /// </summary>
    public const string m_strAssmPrefix = "ASSEMBLY:";
    /// <summary>
    /// m_strReturnPre: "Return" string for calling by-name or by-variable-containing-name
    /// .NET methods which return data.
    /// </summary>
    public const string m_strReturnPre = "RETURN";
    /// <summary>
    /// m_strReturnPrefix: "Return:" string for converting routine names to method
    /// handles.
    /// </summary>
    public const string m_strReturnPrefix = "RETURN:";

    // Protected Data members

    private string m_strName;
    private EASTAttributeType m_oAttrType;
    private CASTExpressionCollection m_collArguments = null;
    private CASTVariableDecl m_oDotNetAttrib = null;
  } // CASTAttribute class
} // ClarionCompiler.AST namespace
