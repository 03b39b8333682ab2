/*
 * Represents the projection of a view or of a join, meaning the list of fields it exposes. Name
 * resolution finds the enclosing view, resolves each field expression in place and requires it to
 * be a file field. It then checks that the field belongs to the file the projection draws from:
 * the join's file, the file owning the join's key, or the view's primary. The IASTViewProject
 * member converts the fields to offsets.
 */
using System;
using Clarion;
using ClarionCompiler;
using ClarionCompilerFile;

namespace ClarionCompiler.AST
{
    public class CASTViewProjDecl : CASTDeclaration, IASTViewProject
    {
        protected CASTExpressionCollection m_collFields;


        #region CASTDeclaration Overloads

        //----------------------------------------------------------------------
        public override EDeclKind Kind
        {
            get { return EDeclKind.Project; }
        }
        #endregion


        #region CASTViewProjDecl Members

        //----------------------------------------------------------------------
        public CASTExpressionCollection Fields
        {
            get
            {
                // Returns a new unstored collection while none is set, so loops over Fields then
                // run zero times.
                if (m_collFields == null) 
                    return new CASTExpressionCollection(); 
                return m_collFields;
            }
            set { m_collFields = value; }
        }


        //----------------------------------------------------------------------
        public Boolean FieldsExists
        {
            get { return m_collFields != null; }
        }
        #endregion


        #region CASTViewProjDecl Overrides

        #region CASTDeclaration overloads

        //----------------------------------------------------------------------
        public override bool IsSignatureEqualTo(CASTDeclaration oDecl)
        {
            return false;
        }

        //----------------------------------------------------------------------
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, Object oParams)
        {
            // Returns at once when already resolved, so fields are resolved and checked only once.
            if (this.Resolved == true)
                return this;

            base.ResolveNames(oParent, oOwnerClass, oParams);

            CASTElement cParent = this;
            // The nearest enclosing view is found through the parent chain, passing any joins.
            // Outside a view an error is reported and no field is resolved.
            while (cParent != null && !(cParent is CASTViewDecl))
                cParent = cParent.ParentObject;

            if (cParent == null)
            {
                CError.Report(ErrorCode.INVALID_PROJECT_PARENT, this.Pos);
                return this;
            }

            CASTViewDecl cView = (CASTViewDecl)cParent;
            // Only the direct parent is taken as a join. A projection belonging to the view itself
            // therefore has cJoin null and is checked against the view's primary.
            CASTViewJoinDecl cJoin = this.ParentObject is CASTViewJoinDecl ? (CASTViewJoinDecl)this.ParentObject : null;

            // Resolve all the expression names.
            for (int i = 0; i < Fields.Count; i++)
            {
                // The resolved, possibly substituted expression replaces the original in the
                // collection.
                Fields[i] = ((CASTExpression)Fields[i]).ResolveNamesAndSubst(this, oOwnerClass, oParams);
                CASTExpression cExpr = (CASTExpression)Fields[i];

                if (cExpr.ResolvedElement == null || !(cExpr.ResolvedElement is IASTFileField))
                {
                    // its not a valid project element, so report an error.
                    CError.Report(ErrorCode.INVALID_PROJECT_MEMBER, cExpr.Pos);
                }
                else
                {
                    // Now ensure its in the referenced file.
                    String strFile = ((CASTDeclaration)cExpr.ResolvedElement).MemberFullName;
                    // Membership is tested by this upper-case full member name against the owning
                    // file's m_htFields.
                    String strFileUp = ((CASTDeclaration)cExpr.ResolvedElement).MemberFullNameUp;

                    // Four alternatives pick the owning file: a join on a file, a join on a key
                    // (using the key's parent as the file), a primary file declaration, or a
                    // primary variable whose type resolves to a file. In each, the error is
                    // reported only when the preceding checks, including ForceResolve, succeed and
                    // the name is absent.
                    if ((cJoin != null &&
                         cJoin.FileOrKey is CASTFileDecl &&
                         ((CASTFileDecl)cJoin.FileOrKey).ForceResolve() &&
                         !((CASTFileDecl)cJoin.FileOrKey).m_htFields.ContainsKey(strFileUp))
                        ||
                        (cJoin != null &&
                         cJoin.FileOrKey is CASTKeyDecl &&
                         ((CASTFileDecl)cJoin.FileOrKey.ParentObject).ForceResolve() &&
                         !((CASTFileDecl)cJoin.FileOrKey.ParentObject).m_htFields.ContainsKey(strFileUp))
                        ||
                        (cJoin == null &&
                         cView.File.ResolvedElement != null &&
                         cView.File.ResolvedElement is CASTFileDecl &&
                         ((CASTFileDecl)cView.File.ResolvedElement).ForceResolve() &&
                         !((CASTFileDecl)cView.File.ResolvedElement).m_htFields.ContainsKey(strFileUp))
                        ||
                        (cJoin == null &&
                          cView.File.ResolvedElement != null &&
                          cView.File.ResolvedElement is CASTVariableDecl &&
                          ((CASTVariableDecl)cView.File.ResolvedElement).Type.ResolvedDecl != null &&
                          ((CASTVariableDecl)cView.File.ResolvedElement).Type.ResolvedDecl.ResolvedElement != null &&
                         !((CASTFileDecl)((CASTVariableDecl)cView.File.ResolvedElement).Type.ResolvedDecl).m_htFields.ContainsKey(strFileUp))
                        )
                    {
                        CError.Report(ErrorCode.FIELD_NOT_IN_FILE, cExpr.Pos);
                    }
                }
            }
            return this;
        }

        //----------------------------------------------------------------------
        public override void Cleanup()
        {
        }
        #endregion

        #endregion


        #region IASTViewProject Interface

        //----------------------------------------------------------------------
        int[] IASTViewProject.GetFields()
        {
            // The result has one slot per field in order; a field that did not resolve to a file
            // field leaves 0.
            int[] iFields = new int[Fields.Count];

            for (int i = 0; i < Fields.Count; i++)
            {
                CASTExpression e = (CASTExpression)Fields[i];

                if (e.ResolvedElement != null && e.ResolvedElement is IASTFileField)
                {
                    iFields[i] = e.GetOffset();
                }
            }
            return iFields;
        }
        #endregion
    }
}
