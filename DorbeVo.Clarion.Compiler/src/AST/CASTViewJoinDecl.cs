/*
 * Represents one JOIN inside a view. Its parameters name a file or key, optionally followed by key
 * field references or an expression string, and it holds its own projection and nested joins. Name
 * resolution climbs the parent chain to the enclosing view, classifies the first parameter as a
 * file or key, and records that parameter in the view's file-key map. It then checks the remaining
 * parameters according to whether a key was given. Afterwards it resolves its projection and
 * nested joins, which consult this join's file or key. The IASTViewJoin members hand these
 * results, including field offsets and the inner flag, to consumers.
 */
using System;
using System.Collections;
using Clarion;
using ClarionCompiler;
using ClarionCompilerFile;

namespace ClarionCompiler.AST
{
    public class CASTViewJoinDecl : CASTDeclaration, IASTViewJoin
    {
        /// <summary>
        /// Parameter expressions in source order; index 0 names the file or key.
        /// </summary>
        protected CASTExpressionCollection m_collParams;
        protected CASTViewProjDecl m_oProject;
        protected ArrayList m_collJoins;
        /// <summary>
        /// The element the first parameter resolved to. It is kept as is even when it is a
        /// FILE-typed variable rather than a file or key declaration.
        /// </summary>
        protected CASTElement m_oFileOrKey;

        /// <summary>
        /// Expression string taken from a constant parameter of a join on a file; null when none
        /// was given.
        /// </summary>
        protected String m_strExpr;


        #region Constructors
        //----------------------------------------------------------------------
        public CASTViewJoinDecl() : base()
        {
            // The projection exists from the start, so ResolveNames can test its field count
            // directly.
            this.m_oProject = new CASTViewProjDecl();
        }
        #endregion


        #region CASTDeclaration Overloads

        //----------------------------------------------------------------------
        public override EDeclKind Kind
        {
            get { return EDeclKind.Join; }
        }
        #endregion


        #region CASTViewJoinDecl Members

        //----------------------------------------------------------------------
        public CASTExpressionCollection Params
        {
            get
            {
                // Returns a new unstored collection while none is set; assign Params before adding
                // to it.
                if (m_collParams == null) 
                    return new CASTExpressionCollection(); 
                return m_collParams;
            }
            set { m_collParams = value; }
        }


        //----------------------------------------------------------------------
        public Boolean ParamsExists
        {
            get { return m_collParams != null; }
        }



        //----------------------------------------------------------------------
        public CASTViewProjDecl Project
        {
            get { return m_oProject; }
            set { m_oProject = value; }
        }


        //----------------------------------------------------------------------
        public ArrayList Joins
        {
            get 
            {
                if (m_collJoins == null) 
                    return new System.Collections.ArrayList(); 
                return m_collJoins;
            }
            set { m_collJoins = value; }
        }


        //----------------------------------------------------------------------
        public Boolean JoinsExists
        {
            get { return m_collJoins != null; }
        }

        //----------------------------------------------------------------------
        public Boolean Inner
        {
            // The inner flag is kept as the EState.AddedTORProcDef bit of m_iFlags, and the setter
            // sets or clears only that bit.
            get { return ((m_iFlags & EState.AddedTORProcDef) != 0) ? true : false; }
            set
            {
                if (value)
                    m_iFlags |= EState.AddedTORProcDef;
                else
                    m_iFlags &= ~EState.AddedTORProcDef;
            }
        }


        public CASTElement FileOrKey
        {
            get { return m_oFileOrKey; }
        }
        #endregion


        #region CASTViewJoinDecl Overrides

        #region CASTDeclaration overloads
        //----------------------------------------------------------------------
        public override void ProcessAttributes()
        {
            if (this.AttributesExists)
            {
                foreach (CASTAttribute oAttr in Attributes)
                {
                    EASTAttributeType eType = oAttr.AttrType;

                    // INNER is the only accepted attribute and sets the inner flag; any other
                    // attribute is reported as not allowed.
                    if (eType == EASTAttributeType.INNER)
                    {
                        Inner = true;
                        oAttr.Processed = true;
                    }
                    else
                        CError.Report(ErrorCode.ATTRIBUTE_NOT_ALLOWED_HERE, oAttr.Pos, oAttr.Name);
                }
            }
        }

        //----------------------------------------------------------------------
        public override bool IsSignatureEqualTo(CASTDeclaration oDecl)
        {
            // A join never matches another declaration's signature.
            return false;
        }

        //----------------------------------------------------------------------
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, Object oParams)
        {
            if (Resolved == true) 
                return this;
            base.ResolveNames(oParent, oOwnerClass, oParams);

            // Parameters are resolved first so the first one's resolved element is available
            // below.
            if (ParamsExists)
                Params.ResolveNames(this, oOwnerClass, oParams);

            CASTElement cParent = this;

            // Walks up through parents, which may be enclosing joins, to the nearest view. If none
            // is found, an error is reported, but the projection and nested joins below are still
            // resolved.
            while (cParent != null && !(cParent is CASTViewDecl))
                cParent = cParent.ParentObject;

            if (cParent == null)
            {
                CError.Report(ErrorCode.INVALID_JOIN_PARENT, this.Pos);
            }
            else
            {
                CASTViewDecl cView = (CASTViewDecl)cParent;
                int iNumArgs = 0;
                bool bKey = false;
                bool bDone = false;

                // The loop stops early once the first parameter turns out to be neither a file nor
                // a key, so later parameters are then not checked.
                for (int i = 0; !bDone && i < Params.Count; ++i)
                {
                    CASTExpression cParam = (CASTExpression)Params[i];

                    // resolve filename/key first
                    if (i == 0)
                    {
                        // Parameter's value must be read -- no changes.
                        cParam.RequireReadAccess(false);

                        CASTElement cElem = cParam.ResolvedElement;

                        // A variable of FILE type is classified by the declaration its type
                        // resolves to. The view map and m_oFileOrKey still use the variable
                        // itself.
                        if (cParam.ResolvedElement is CASTVariableDecl && ((CASTVariableDecl)cParam.ResolvedElement).Type.InternalType == EClarType.FILE)
                        {
                            cElem = ((CASTVariableDecl)cParam.ResolvedElement).Type.ResolvedDecl;
                        }

                        m_oFileOrKey = cParam.ResolvedElement;

                        if (cElem is CASTFileDecl)
                        {
                            bKey = false;
                            // Recorded in the view's map under the resolved element, so the view's
                            // RegisterFile and RegisterKey can find this expression.
                            cView.FileKeysToExprs[cParam.ResolvedElement] = cParam;
                        }
                        else if (cElem is CASTKeyDecl)
                        {
                            CASTKeyDecl cKey = (CASTKeyDecl)cElem;
                            // The key's argument count bounds how many field parameters may
                            // follow.
                            iNumArgs = cKey.Arguments.Count;
                            bKey = true;
                            cView.FileKeysToExprs[cParam.ResolvedElement] = cParam;
                        }
                        else
                        {
                            bDone = true;
                            CError.Report(ErrorCode.INVALID_FILENAME_PARAMETER, cParam.Pos);
                        }
                    }
                    else if (bKey)
                    {
                        // if filename is actually a key, resolve fields as the file's fields
                        cParam = (CASTExpression)cParam.ResolveNamesAndSubst(this, oOwnerClass, oParams);
                        // Resolved again with substitution and written back, so the collection
                        // holds the substituted expression.
                        Params[i] = cParam;

                        if (cParam.ResolvedElement == null || 
                            !(cParam.ResolvedElement is IASTFileField))
                        {
                            CError.Report(ErrorCode.INVALID_PROJECT_MEMBER, cParam.Pos);
                        }

                        // Parameter i stands for the i-th key field. With a two-field key,
                        // parameters 1 and 2 pass, while parameter 3 gives 3 > 2 and is reported.
                        if (i > iNumArgs)
                        {
                            CError.Report(ErrorCode.TOO_MANY_KEY_FIELDS, cParam.Pos);
                        }
                    }
                    else if (i > 2)
                    {
                        // For a file join, parameters 1 and 2 may only be constant strings; a
                        // parameter at index 3 or later is reported as too many.
                        CError.Report(ErrorCode.TOO_MANY_KEY_FIELDS, cParam.Pos);
                    }
                    else
                    {
                        Object oValue;
                        // Evaluated as a constant, and a non-string result is reported. When both
                        // index 1 and index 2 are strings, the later one is the expression kept.
                        oValue = cParam.Evaluate();
                        if (!(oValue is String))
                            CError.Report(ErrorCode.INVALID_PARAMETER, cParam.Pos);
                        else
                        {
                            m_strExpr = (string)oValue;
                        }
                    }
                }
            }

            // Resolve the project fields.
            if (m_oProject.Fields.Count > 0)
            {
                // Resolved after FileOrKey is set, because the projection checks its fields
                // against this join's file or key.
                m_oProject.ResolveNames(this, oOwnerClass, oParams);
            }

            // Resolve the join structures.
            if (JoinsExists)
            {
                foreach (CASTViewJoinDecl cJoin in Joins)
                {
                    // Nested joins resolve with this join as their parent, and their upward search
                    // still reaches the enclosing view.
                    cJoin.ResolveNames(this, oOwnerClass, oParams);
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


        #region IASTViewJoin Interface

        //----------------------------------------------------------------------
        IASTViewProject IASTViewJoin.GetProj()
        {
            return m_oProject;
        }

        //----------------------------------------------------------------------
        Object IASTViewJoin.GetFile()
        {
            return m_oFileOrKey;
        }

        //----------------------------------------------------------------------
        IASTFileKey IASTViewJoin.GetKey()
        {
            // Null when the join names a file or a FILE variable rather than a key.
            return m_oFileOrKey as IASTFileKey;
        }

        //----------------------------------------------------------------------
        int[] IASTViewJoin.GetFields()
        {
            // One slot per parameter after the first, and slots whose parameter is not a file
            // field stay 0. For a key join with two field parameters, the result holds two
            // offsets.
            int[] iFields = new int[Params.Count - 1];

            for (int i = 1; i < Params.Count; i++)
            {
                CASTExpression e = (CASTExpression)Params[i];

                if (e.ResolvedElement != null && e.ResolvedElement is IASTFileField)
                {
                    iFields[i - 1] = e.GetOffset();
                }
            }
            return iFields;
        }

        //----------------------------------------------------------------------
        String IASTViewJoin.GetExpr()
        {
            // Never returns null; a join without an expression string yields an empty string.
            if (m_strExpr != null)
                return m_strExpr;
            return String.Empty;
        }

        //----------------------------------------------------------------------
        bool IASTViewJoin.IsInner()
        {
            return Inner;
        }

        //----------------------------------------------------------------------
        ICollection IASTViewJoin.GetJoins()
        {
            return Joins;
        }
        #endregion
    }
}
