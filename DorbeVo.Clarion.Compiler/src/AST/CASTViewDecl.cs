/*
 * Represents a VIEW declaration made of a primary file or file-typed variable, an optional
 * projection of fields, a tree of joins, and optional filter and order strings taken from
 * attributes. Name resolution first resolves the primary reference, the projection and each join.
 * It then checks that the primary really is a file, records it in a map from resolved file or key
 * to the expression that named it, and builds the view information. Joins add their own files or
 * keys to that same map while resolving. RegisterFile and RegisterKey copy mapped expressions into
 * the file list, which HasThreadFile scans.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Clarion;
using ClarionCompilerFile;

namespace ClarionCompiler.AST
{
    public class CASTViewDecl : CASTVariableDecl, IASTView
    {
        private CViewInfo m_oViewInfo;

        protected CASTExpression m_oFileRef;            // The primary object of the view.
        protected CASTViewProjDecl m_oProject;
        protected ArrayList m_collJoins;
        // This will list the files in a view.
        protected ArrayList m_collFiles;
        // Maps the resolved files and keys to their expressions.
        protected Hashtable m_htFileKeysToExprs;
        // Optional filter.
        protected String m_strFilter;
        // Optional order.
        protected String m_strOrder;


        /// <summary>
        /// The projection and the file-key map exist from the start, so joins and projections can
        /// write into them directly. The join and file lists start null.
        /// </summary>
        public CASTViewDecl() : base(new CASTType(EClarType.VIEW))
        {
            this.m_oProject = new CASTViewProjDecl();
            this.m_htFileKeysToExprs = new Hashtable();
        }


        public CASTExpression File
        {
            get { return m_oFileRef; }
            set { m_oFileRef = value; }
        }


        public CASTViewProjDecl Project
        {
            get { return m_oProject; }
            set { m_oProject = value; }
        }


        public ArrayList Joins
        {
            get
            {
                // While no list is set, a new empty list is returned and not stored, so items
                // added to it are lost. Assign a list first, or test JoinsExists.
                if (m_collJoins == null) 
                    return new System.Collections.ArrayList(); 
                return m_collJoins;
            }
            set { m_collJoins = value; }
        }


        public Boolean JoinsExists
        {
            get { return m_collJoins != null; }
        }


        public ArrayList Files
        {
            get
            {
                // As with Joins, a fresh unstored list comes back while none is set.
                if (m_collFiles == null) 
                    return new System.Collections.ArrayList(); 
                return m_collFiles;
            }
            set { m_collFiles = value; }
        }

        /// <summary>
        /// Returns true when any registered file, or the file owning any registered key, reports
        /// IsThread. Entries resolving to anything else are skipped, and the result is false while
        /// Files is unset.
        /// </summary>
        public Boolean HasThreadFile()
        {
            foreach (CASTExpression cFileRef in this.Files) {
                CASTElement cFile = cFileRef.ResolvedElement;
                if (cFile is CASTFileDecl) {
                    if (((IASTFile)cFile).IsThread()) {
                        return true;
                    }
                } else if (cFile is CASTKeyDecl) {
                    if (((IASTFile)((CASTKeyDecl)cFile).GetFile()).IsThread()) {
                        return true;
                    }
                }
            }
            return false;
        }

        public Boolean FilesExists
        {
            get { return m_collFiles != null; }
        }


        public CViewInfo ViewInfo
        {
            get { return m_oViewInfo; }
        }


        public Hashtable FileKeysToExprs
        {
            get
            {
                // Returns a fresh unstored table while none is set. ResolveNames and RegisterFile
                // test FileKeysToExprsExists and assign a new table before writing.
                if (m_htFileKeysToExprs == null)
                    return new Hashtable();
                return m_htFileKeysToExprs;
            }
            set { m_htFileKeysToExprs = value; }
        }


        public Boolean FileKeysToExprsExists
        {
            get { return m_htFileKeysToExprs != null; }
        }


        #region CASTDeclaration Overloads

        //---------------------------------------------------------------------------------------------------------
        public override void ProcessAttributes()
        {
            if (this.AttributesExists)
            {
                foreach (CASTAttribute oAttr in Attributes)
                {
                    EASTAttributeType eType = oAttr.AttrType;

                    // Only FILTER and ORDER are accepted, and each stores the attribute's string
                    // and marks it processed. A repeated one overwrites the earlier value, and any
                    // other attribute is reported as not allowed.
                    switch (eType)
                    {
                        case EASTAttributeType.FILTER:
                            m_strFilter = oAttr.GetStringFromAttribute(false, 1, 1, 0);
                            oAttr.Processed = true;
                            break;
                        case EASTAttributeType.ORDER:
                            m_strOrder = oAttr.GetStringFromAttribute(false, 1, 1, 0);
                            oAttr.Processed = true;
                            break;
                        default:
                            CError.Report(ErrorCode.ATTRIBUTE_NOT_ALLOWED_HERE, oAttr.Pos, oAttr.Name);
                            break;
                    }
                }
            }
            // Set from the current namespace's default whether or not any attributes exist.
            AccessModifier = CurrentNamespace.DefaultAccessModifier;
        }

        //---------------------------------------------------------------------------------------------------------
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, Object oParams)
        {
            // Returns at once when already resolved, so a second call does no work and keeps the
            // existing view information.
            if (Resolved) return this;
            base.ResolveNames(oParent, oOwnerClass, oParams);

            // A view without a primary reference is reported as empty. Its projection and joins
            // are then left unresolved and no view information is built.
            if (m_oFileRef == null)
            {
                CError.Report(ErrorCode.VIEW_IS_EMPTY, Pos);
            }

            else
            {
                // Resolve the primary file.
                m_oFileRef = (CASTExpression)m_oFileRef.ResolveNamesAndSubst(this, oOwnerClass, oParams);
                m_oFileRef.RequireReadAccess(false);

                // Resolve the project fields.
                if (m_oProject.Fields.Count > 0) {
                    m_oProject.ResolveNames(this, oOwnerClass, oParams);
                }

                // Resolve the join structures.
                if (JoinsExists)
                {
                    foreach (CASTViewJoinDecl cJoin in Joins)
                    {
                        cJoin.ResolveNames(this, oOwnerClass, oParams);
                    }
                }

                // This check comes after the projection and joins are resolved, so those steps run
                // even when the primary turns out not to be a file.
                CASTElement cElem = m_oFileRef.ResolvedElement;

                // Accepted primaries are elements implementing IASTFile, or variable declarations
                // whose type is FILE. A null resolution or anything else is an error.
                if (cElem == null || (!(cElem is IASTFile) && (!(cElem is CASTVariableDecl) || ((CASTVariableDecl)cElem).Type.InternalType != EClarType.FILE)))
                {
                    // Simple name references let the error quote the name; other expressions get
                    // the error form without a name.
                    if (m_oFileRef is CASTSimpleReferenceExpr)
                    {
                        CError.Report(ErrorCode.NOT_A_FILE, m_oFileRef.Pos, ((CASTSimpleReferenceExpr)m_oFileRef).Name);
                    }
                    else
                    {
                        CError.Report(ErrorCode.NOT_A_FILE_NON_ID, m_oFileRef.Pos);
                    }
                }
                else
                {
                    // Register the primary file.
                    if (!FileKeysToExprsExists) FileKeysToExprs = new Hashtable();
                    // Joins have already added their entries by this point, so if a join named the
                    // same element, the primary's expression replaces the join's. View information
                    // is built only on this path, so ViewInfo stays null after any error above.
                    FileKeysToExprs[m_oFileRef.ResolvedElement] = m_oFileRef;

                    // Build the view information.
                    m_oViewInfo = new CViewInfo(this);
                }
            }

            return this;
        }

        //---------------------------------------------------------------------------------------------------------
        public override void Cleanup()
        {
        }
        #endregion

        #region IASTView Interface
        //---------------------------------------------------------------------------------------------------------
        Object IASTView.GetPrimary()
        {
            // Needs a primary reference; with m_oFileRef null this dereference throws.
            return m_oFileRef.ResolvedElement;
        }

        //---------------------------------------------------------------------------------------------------------
        String IASTView.GetFilter()
        {
            return m_strFilter;
        }

        //---------------------------------------------------------------------------------------------------------
        String IASTView.GetOrder()
        {
            return m_strOrder;
        }

        //---------------------------------------------------------------------------------------------------------
        IASTViewProject IASTView.GetProj()
        {
            return m_oProject;
        }

        //---------------------------------------------------------------------------------------------------------
        ICollection IASTView.GetJoins()
        {
            return Joins;
        }

        //---------------------------------------------------------------------------------------------------------
        void IASTView.RegisterFile(Object oFile)
        {

            if (oFile != null)
            {
                if (!FileKeysToExprsExists) FileKeysToExprs = new Hashtable();
                if (!FilesExists) Files = new ArrayList();
                // Null is ignored, and a file with no recorded expression is not added. Otherwise
                // its expression is appended, so registering the same file twice lists it twice.
                if (FileKeysToExprs.Contains(oFile)) {
                    Files.Add(FileKeysToExprs[oFile]);
                }
            }
        }

        //---------------------------------------------------------------------------------------------------------
        void IASTView.RegisterKey(IASTFileKey oKey)
        {
            if (oKey != null)
            {
                if (!FilesExists) Files = new ArrayList();
                if (!FileKeysToExprsExists) FileKeysToExprs = new Hashtable();
                // There is no membership test here. A key missing from the map makes the Hashtable
                // indexer yield null, and that null is appended.
                Files.Add(FileKeysToExprs[oKey]);
            }
        }
        #endregion
    }
}
