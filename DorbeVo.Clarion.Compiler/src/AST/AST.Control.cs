/*
 * Compiles control declarations for report and window structures: leaf controls and containers
 * each qualify an unqualified type name with their own controls namespace, resolve names, and
 * reject types outside that namespace or not derived from the control interfaces. Containers also
 * look up a matching constructor for their arguments and carry UseID, UseVar and three flag bits.
 * Only a top-level container, one whose ParentObject is not itself a control, numbers its whole
 * tree with CalculateUseID(0). It then builds a CValidator tree through PrepareValidate and
 * reports each validation result against the attribute's line and column. A top-level report
 * container also lifts its nested containers into the enclosing namespace or procedure data before
 * resolving names.
 */
using System;

using Clarion;
using Clarion.Controls;
using Clarion.Controls.Windows;
using Clarion.Controls.Reports;

namespace ClarionCompiler.AST
{
    /// <summary>
    /// Shared base for report and window containers; child controls live in the inherited
    /// Declarations and are cast to IASTControl during numbering and validation.
    /// </summary>
    public class CASTControlContainerDecl : CASTGroupDecl, IASTControl
    {
        /// <summary>
        /// Control ID assigned by CalculateUseID, unless SetCounter is true, in which case the
        /// value set from outside is kept.
        /// </summary>
        private int m_iUseID;
        private CASTExpression m_oUseVar;
        private CASTExpressionCollection m_collArguments;

        public int UseID
        {
            get { return m_iUseID; }
            set { m_iUseID = value; }
        }

        public CASTExpression UseVar
        {
            get { return m_oUseVar; }
            set { m_oUseVar = value; }
        }

        /// <summary>
        /// Stored as the EState.IsCreate bit of the inherited m_iFlags, so it shares storage with
        /// the other flag properties below.
        /// </summary>
        public bool SetCounter
        {
            get { return ((m_iFlags & EState.IsCreate) != 0); }
            set
            {
                if (value)
                    m_iFlags |= EState.IsCreate;
                else
                    m_iFlags &= (~EState.IsCreate);
            }
        }

        public void SetIDCounter()
        {
            SetCounter = true;
        }

        public bool AttrFormat
        {
            get { return ((m_iFlags & EState.AttrFormat) != 0); }
            set
            {
                if (value)
                    m_iFlags |= EState.AttrFormat;
                else
                    m_iFlags &= (~EState.AttrFormat);
            }
        }

        public bool AttrUse
        {
            get { return ((m_iFlags & EState.AttrUse) != 0); }
            set
            {
                if (value)
                    m_iFlags |= EState.AttrUse;
                else
                    m_iFlags &= (~EState.AttrUse);
            }
        }

        /// <summary>
        /// When no arguments were set this returns a fresh empty collection each time without
        /// storing it, so items added to that result are lost; use ArgumentsExists to test for real
        /// arguments.
        /// </summary>
        public CASTExpressionCollection Arguments
        {
            get
            {
                if (m_collArguments == null)
                    return new CASTExpressionCollection();

                return m_collArguments;
            }
            set { m_collArguments = value; }
        }

        public bool ArgumentsExists
        {
            get { return (m_collArguments != null); }
        }

        /// <summary>
        /// Numbers this container and its subtree depth-first and returns the next free ID.
        /// Example: CalculateUseID(0) on a container with two plain children gives the container 0,
        /// the children 1 and 2, and returns 3.
        /// </summary>
        public int CalculateUseID(int iNextID)
        {
            // With the counter set, the existing m_iUseID is kept and numbering resumes right
            // after it; e.g. a preset ID of 10 passes 11 to the first child, whatever iNextID was.
            if (SetCounter)
                iNextID = m_iUseID + 1;
            else
                m_iUseID = iNextID++;

            // Each child returns the next free ID, which is threaded into the following child, so
            // IDs follow declaration order.
            if (DeclarationsExists)
            {
                foreach (IASTControl oDecl in Declarations.Items)
                    iNextID = oDecl.CalculateUseID(iNextID);
            }

            return iNextID;
        }

        /// <summary>
        /// Adds every nested container at any depth, but no leaf control, to oColl under its Name,
        /// so other code can see it by name.
        /// </summary>
        public void TranslateDeclsToTop(CASTDeclarationCollection oColl)
        {
            if (DeclarationsExists)
            {
                CASTDeclaration higherDecl;
                string sNameUp;
                foreach (IASTControl oCntDecl in Declarations.Items)
                {
                    if (oCntDecl is CASTControlContainerDecl)
                    {
                        higherDecl = (CASTDeclaration)oCntDecl;
                        sNameUp = higherDecl.NameUp;
                        // Lookup is by upper-cased name; a duplicate goes to HandleAlreadyDefined
                        // with the existing entry and is not added, but its own children are still
                        // visited.
                        if (oColl.Contains(sNameUp))
                            higherDecl.HandleAlreadyDefined(higherDecl.OriginalName, oColl[sNameUp] as CASTElement);
                        else
                            oColl.AddNRItem(higherDecl.Name, higherDecl, higherDecl.CurrentModule);

                        // Recurse down nested containers
                        ((CASTControlContainerDecl)oCntDecl).TranslateDeclsToTop(oColl);
                    }
                }
            }
        }

        /// <summary>
        /// The group part is resolved before the constructor arguments, which are resolved in the
        /// caller's scope (oParent), not this container's.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {

            // resolve the rest of the decl:
            base.ResolveNames(oParent, oOwnerClass, oParams);

            if (ArgumentsExists)
                Arguments.ResolveNames(oParent, oOwnerClass, oParams);

            return this;
        }

        /// <summary>
        /// Returns this container's validator with its attributes and child validators attached, or
        /// null when the parent type did not resolve to a class or no validator was produced.
        /// </summary>
        public CValidator PrepareValidate(CValidator oParentValidator)
        {
            CValidator oValidator = null;

            if (Parent.ResolvedElement is CASTClassDecl)
            {
                string sCSTypeName;
                // ImportType is a Mono.Cecil TypeDefinition when IsCF and a System.Type otherwise;
                // only its full name is used, to find the runtime type in the assembly that
                // defines REPORT.
                if (IsCF)
                    sCSTypeName = ((Mono.Cecil.TypeDefinition)Parent.ClassDecl.ImportType).FullName;
                else
                    sCSTypeName = ((Type)Parent.ClassDecl.ImportType).FullName;

                Type CSType = typeof(REPORT).Assembly.GetType(sCSTypeName);
                // GetValidator is invoked as a static method with no arguments.
                System.Reflection.MethodInfo m = CSType.GetMethod("GetValidator");

                if (m != null)
                    oValidator = (CValidator)m.Invoke(null, null);

                // Both a missing GetValidator and a null result raise the same internal error, and
                // oValidator stays null, so no children are validated.
                if (m == null || oValidator == null)
                    CError.Report("Internal Error: Can't validate '" + Parent.GetTypeName() + "'", Pos);
            }

            if (oValidator != null)
            {
                oValidator.RedType = CompileUnit.RedType;
                oValidator.RedFile = CompileUnit.RedFile;
                oValidator.SetPos(this.Pos.Line, this.Pos.Column, this.Pos.File);
                oValidator.Parent = oParentValidator;
                // The constructor arguments are recorded as an attribute named after the class
                // (upper case), matched against the resolved constructor's parameters.
                if (this.ResolvedElement != null)
                    oValidator.SetAttr(Parent.ClassDecl.NameUp, Pos.Line, Pos.Column, Arguments.AttrCollection(((CASTProcedureDecl)this.ResolvedElement).Parameters));

                string sAttrName;
                if (AttributesExists)
                {
                    foreach (CASTControlAttribute oAttr in Attributes)
                        if (oAttr.ControlProp != null)
                        {
                            // OLE attribute names are passed wrapped in double quotes; other names
                            // go in upper case.
                            sAttrName = oAttr.IsOLE ? ("\"" + oAttr.NameUp + "\"") : oAttr.NameUp;

                            // Arguments are matched against the property's return type when
                            // HoldsAny(false) holds, else against the parameters of PropParamCTOR;
                            // an attribute matching neither, or with no ControlProp, is left out.
                            if (oAttr.ControlProp.ReturnType.HoldsAny(false))
                                oValidator.SetAttr(sAttrName, oAttr.Pos.Line, oAttr.Pos.Column, oAttr.Arguments.AttrCollection(oAttr.ControlProp.ReturnType));
                            else if (oAttr.PropParamCTOR != null)
                                oValidator.SetAttr(sAttrName, oAttr.Pos.Line, oAttr.Pos.Column, oAttr.Arguments.AttrCollection(oAttr.PropParamCTOR.Parameters));
                        }
                }

                CValidator oChildValidator;

                // Children are validated recursively with this validator as their parent, and only
                // non-null child validators are attached.
                if (DeclarationsExists)
                {
                    foreach (CASTDeclaration oDecl in Declarations.Items)
                    {
                        oChildValidator = ((IASTControl)oDecl).PrepareValidate(oValidator);
                        if (oChildValidator != null)
                            oValidator.Controls.Add(oChildValidator);
                    }
                }
            }

            return oValidator;
        }
    }

    public class CASTReportControlDecl : CASTControlDecl
    {
        /// <summary>
        /// Declared types must sit directly in this namespace; ResolveNames prefixes it to
        /// unqualified names.
        /// </summary>
        private const string m_strReportNS = "Clarion.Controls.Reports";

        public CASTReportControlDecl(CASTType oType)
        {
            Type = oType;
            Type.InitParent = this;
        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            // An unqualified name such as STRING becomes Clarion.Controls.Reports.STRING before
            // base resolution looks it up.
            if (this.Type.Name.IndexOf('.') < 0)
                this.Type.Name = m_strReportNS + "." + this.Type.Name;

            // resolve the rest of the decl:
            base.ResolveNames(oParent, oOwnerClass, oParams);


            if (Type != null && Type.ClassDecl != null)
            {
                if (AttributesExists)
                    Attributes.ResolveNames(this, oOwnerClass, null);

                // The three tests require the full name to start with the namespace, to contain no
                // further dot after it (so a nested namespace such as Clarion.Controls.Reports.X.Y
                // fails), and the class to inherit from the control interface. Comparisons ignore
                // case.
                if (!Type.ClassDecl.FullName.StartsWith(m_strReportNS, StringComparison.CurrentCultureIgnoreCase)
                    || Type.ClassDecl.FullName.IndexOf(".", m_strReportNS.Length + 1, StringComparison.CurrentCultureIgnoreCase) > 0
                    || !Type.ClassDecl.IsInheritedFrom(CASTType.m_oIClaControl.ClassDecl))
                {
                    CError.Report(ErrorCode.ControlInvalidType1, Type.GetTypeName());
                }
                else if (this.Type.IsReference || this.Type.IsArrayReference)
                {
                    CError.Report(ErrorCode.ControlInvalidType2);
                }
                else if (Type.Dimensions > 0)
                {
                    CError.Report(ErrorCode.ControlInvalidType3);
                }
                else
                {
                    // Among the checks, at most one of the three type errors is reported; only a
                    // type passing all of them can get the LIST warning, issued when the unit is
                    // not a C7File, and the unregistered-control error.
                    if (!CompileUnit.C7File && Type.ClassDecl.OriginalName.Equals("LIST", StringComparison.CurrentCultureIgnoreCase))
                        CError.Report(ErrorCode.WarningClassRenamed, Pos, false, true, Type.ClassDecl.OriginalName);

                    if (ResolvedElement == null)
                        CError.Report(ErrorCode.ControlNoRegistered, Pos, false, true, Type.ClassDecl.OriginalName);
                }

            }

            // Report controls are always made public, whatever the declaration said.
            AccessModifier = EAccessModifier.PUBLIC;
            return this;
        }
    }

    public class CASTReportContainerDecl : CASTControlContainerDecl
    {
        private const string m_strReportNS = "Clarion.Controls.Reports";

        public CASTReportContainerDecl(CASTType oParent)
        {
            Parent = oParent;
            Parent.InitParent = this;
        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            // Snapshot of the error count; validation at the end runs only if resolving this
            // container added no errors.
            int iErrorCnt = CError.GetErrorCount();

            if (Parent.Name.IndexOf('.') < 0)
                Parent.Name = m_strReportNS + "." + Parent.Name;

            // Top-level container: its nested containers are lifted before its names are resolved,
            // so an attribute can name a DETAIL inside a BREAK from outside it (TALLY(Det) in an
            // outer or the page FOOTER).
            if (!(ParentObject is IASTControl))
            {
                // Add top level decls to the ownersmodule
                // so it's visible from all other classes.
                CASTDeclarationCollection oOwnerColl = null;
                // Only namespace and procedure-definition data are used as targets; any other
                // parent leaves oOwnerColl null.
                if (ParentObject is CASTNamespace)
                    oOwnerColl = ((CASTNamespace)ParentObject).Data;
                else if (ParentObject is CASTProcedureDefinition)
                    oOwnerColl = ((CASTProcedureDefinition)ParentObject).Data;
                TranslateDeclsToTop(oOwnerColl);
            }

            // resolve the rest of the decl:
            base.ResolveNames(oParent, oOwnerClass, oParams);

            if (Parent != null && Parent.ResolvedElement != null)
            {
                if (AttributesExists)
                    Attributes.ResolveNames(this, oOwnerClass, null);

                // A dimensioned container is reported, but the namespace checks and constructor
                // lookup still run.
                if (Parent.Dimensions > 0)
                    CError.Report(ErrorCode.ControlInvalidType3);

                if (!Parent.ClassDecl.FullName.StartsWith(m_strReportNS, StringComparison.CurrentCultureIgnoreCase)
                    || Parent.ClassDecl.FullName.IndexOf(".", m_strReportNS.Length + 1, StringComparison.CurrentCultureIgnoreCase) > 0
                    || !Parent.ClassDecl.IsInheritedFrom(CASTType.m_oIClaControlContainer.ClassDecl))
                {
                    // The invalid-type error is raised only in NORMAL compile mode; in other modes
                    // the container is silently left without a constructor.
                    if (CurrentModule.CompileMode == ECompileMode.NORMAL)
                    {
                        CError.Report(ErrorCode.ControlInvalidType1, Parent.GetTypeName());
                    }
                }
                else
                {
                    // Errors are muted during the constructor lookup so that failed candidates
                    // produce no messages; the single NoViableAlternative below reports the
                    // failure instead.
                    CError.SkipErrors(true);
                    ResolvedElement = (CASTProcedureDecl)Parent.Lookup(m_strCTOR, m_strCTORup, this, EASTElementKind.MEMBERREF, Arguments, null, null);
                    CError.SkipErrors(false);
                    if (ResolvedElement == null)
                    {
                        // The error points at the first argument when there are arguments,
                        // otherwise at the declaration itself.
                        CASTPosition uPos = this.Pos;
                        if (ArgumentsExists)
                            uPos = ((CASTElement)Arguments[0]).Pos;

                        CError.Report(ErrorCode.NoViableAlternative, uPos, Parent.ClassDecl.OriginalName);
                    }
                }
            }

            // Top-level container: no parent control.
            if (!(ParentObject is IASTControl))
            {
                // Calculate UseID to generate ID's for code generation.
                CalculateUseID(0);

                if (CError.GetErrorCount() == iErrorCnt)
                {
                    CValidator oValidator = this.PrepareValidate(null);
                    if (oValidator != null)
                    {
                        // Each result is reported at its own attribute line and column in this
                        // declaration's file, as a warning or an error according to IsWarning.
                        Clarion.Controls.CValidateResult[] uResults = oValidator.Validate();
                        if (uResults != null && uResults.Length > 0)
                            foreach (Clarion.Controls.CValidateResult oResults in uResults)
                                CError.Report(oResults.Message, new Clarion.CASTPosition(0, 0, oResults.AttrLine, oResults.AttrCol, Pos.File, this.Pos.PragmaLine), oResults.IsWarning, false, oResults.Code);
                    }
                }
            }

            AccessModifier = EAccessModifier.PUBLIC;

            return this;
        }
    }

    public class CASTWindowControlDecl : CASTControlDecl
    {
        private const string m_strWindowNS = "Clarion.Controls.Windows";
        
        /// <summary>
        /// Same setup as the report control, but names are resolved against the windows namespace.
        /// </summary>
        public CASTWindowControlDecl(CASTType oType)
        {
            Type = oType;
            Type.InitParent = this;
        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            // An unqualified name such as BUTTON becomes Clarion.Controls.Windows.BUTTON before
            // base resolution.
            if (this.Type.Name.IndexOf('.') < 0)
                this.Type.Name = m_strWindowNS + "." + this.Type.Name;

            
            // resolve the rest of the decl:
            base.ResolveNames(oParent, oOwnerClass, oParams);

            if (Type != null && Type.ClassDecl != null)
            {
                if (AttributesExists)
                    Attributes.ResolveNames(this, oOwnerClass, null);

                // Same namespace and interface tests as for report controls; the checks form one
                // chain, so only the first failing one is reported, and the unregistered-control
                // error comes only after all type checks pass.
                if (!Type.ClassDecl.FullName.StartsWith(m_strWindowNS, StringComparison.CurrentCultureIgnoreCase)
                    || Type.ClassDecl.FullName.IndexOf(".", m_strWindowNS.Length + 1, StringComparison.CurrentCultureIgnoreCase) > 0
                    || !Type.ClassDecl.IsInheritedFrom(CASTType.m_oIClaControl.ClassDecl))
                {
                    CError.Report(ErrorCode.ControlInvalidType4, Type.GetTypeName());
                }
                else if (this.Type.IsReference || this.Type.IsArrayReference)
                {
                    CError.Report(ErrorCode.ControlInvalidType5);
                }
                else if (Type.Dimensions > 0)
                {
                    CError.Report(ErrorCode.ControlInvalidType6);
                }
                else if (ResolvedElement == null)
                    CError.Report(ErrorCode.ControlNoRegistered, Pos, false, true, Type.ClassDecl.OriginalName);
            }

            // Window controls are always made public.
            AccessModifier = EAccessModifier.PUBLIC;

            return this;
        }
        
    }

    public class CASTWindowContainerDecl : CASTControlContainerDecl
    {
        private const string m_strWindowNS = "Clarion.Controls.Windows";

        public CASTWindowContainerDecl(CASTType oParent)
        {
            Parent = oParent;
            Parent.InitParent = this;
        }

        /// <summary>
        /// Unlike the report container, this neither lifts nested containers to the enclosing scope
        /// nor gates the type error on compile mode.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            // The returned count is not kept, so validation below runs even when resolution
            // reported errors.
            CError.GetErrorCount();

            if (this.Parent.Name.IndexOf('.') < 0)
                this.Parent.Name = m_strWindowNS + "." + this.Parent.Name;

            // resolve the rest of the decl:
            base.ResolveNames(oParent, oOwnerClass, oParams);

            if (Parent != null && Parent.ResolvedElement != null)
            {
                if (AttributesExists)
                    Attributes.ResolveNames(this, oOwnerClass, null);

                if (Parent.Dimensions > 0)
                    CError.Report(ErrorCode.ControlInvalidType6);

                if (!Parent.ClassDecl.FullName.StartsWith(m_strWindowNS, StringComparison.CurrentCultureIgnoreCase)
                    || Parent.ClassDecl.FullName.IndexOf(".", m_strWindowNS.Length + 1, StringComparison.CurrentCultureIgnoreCase) > 0
                    || !Parent.ClassDecl.IsInheritedFrom(CASTType.m_oIClaControlContainer.ClassDecl))
                {
                    CError.Report(ErrorCode.ControlInvalidType4, Parent.GetTypeName());
                }
                else
                {
                    // Errors are muted only around the constructor lookup; the single
                    // NoViableAlternative below stands for all failed candidates.
                    CError.SkipErrors(true);
                    ResolvedElement = (CASTProcedureDecl)Parent.Lookup(m_strCTOR, m_strCTORup, this, EASTElementKind.MEMBERREF, Arguments, null, null);
                    CError.SkipErrors(false);

                    if (ResolvedElement == null)
                    {
                        CASTPosition uPos = this.Pos;
                        if (ArgumentsExists)
                            uPos = ((CASTElement)Arguments[0]).Pos;

                        CError.Report(ErrorCode.NoViableAlternative, uPos, Parent.ClassDecl.OriginalName);
                    }
                }
            }

            // Top-level container: no parent control.
            if (!(ParentObject is IASTControl))
            {
                // Calculate UseID to generate ID's for code generation.
                CalculateUseID(0);

                // Any exception thrown while preparing or running validation is caught and
                // dropped, so no message appears for it and compilation continues.
                try
                {
                    CValidator oValidator = this.PrepareValidate(null);
                    if (oValidator != null)
                    {
                        Clarion.Controls.CValidateResult[] uResults = oValidator.Validate();
                        if (uResults != null && uResults.Length > 0)
                            foreach (Clarion.Controls.CValidateResult oResults in uResults)
                                CError.Report(oResults.Message, new Clarion.CASTPosition(0, 0, oResults.AttrLine, oResults.AttrCol, Pos.File, this.Pos.PragmaLine), oResults.IsWarning, false, oResults.Code);
                    }
                }
                catch (Exception) { }
            }

            // Window containers are always made public.
            AccessModifier = EAccessModifier.PUBLIC;

            return this;
        }
    }
}
