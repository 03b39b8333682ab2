/*
 * Builds a Clarion view at run time from objects rather than from compiled view source.
 * ClaViewBuilder holds the primary file, filter, order, projected fields, nested joins and a list
 * of registered files. It hands itself to CViewInfo, and Create then makes a CView from that
 * result. ClaJoin and ClaProject can list fields by name, and ClaDynBase turns those names into
 * record offsets. This works only after Parent points at the owning builder or join. Parent is set
 * when a Project is read or assigned, and when GetJoins walks a join list.
 */
namespace Clarion.DynamicView
{
    using System;
    using System.Collections.Generic;
    using Clarion;
    using System.Reflection;
    //
    using ClarionCompilerFile;

    /// <summary>
    /// The interface getters return the settings as stored. The exceptions are GetJoins, which also
    /// sets each join's Parent, and GetProj, which may create an empty projection.
    /// </summary>
    public class      ClaViewBuilder : IASTView
    {
        /// <summary>
        /// Primary file returned by GetPrimary. ClaDynBase.GetRecord uses it to resolve the field
        /// names of the top-level projection and joins.
        /// </summary>
        private CFile conPrimary;
        private string m_Filter;
        private string m_Order;
        private ClaProject m_Project;
        /// <summary>
        /// Created on first use. It may hold CFile objects from RegisterFile and CKey objects from
        /// RegisterKey.
        /// </summary>
        private System.Collections.ArrayList m_Files;
        private List<ClaJoin> m_Joins = new List<ClaJoin>();

        public ClaViewBuilder(CFile file)
        {
            conPrimary = file;
        }

        /// <summary>
        /// Files is read only after CViewInfo has been built from this builder, so any file or key
        /// registered during that construction is passed on to the CView.
        /// </summary>
        public CView Create()
        {
            CViewInfo builder = new CViewInfo(this);
            CView Result = new CView(builder.Info, this.Files, builder.Joins);
            return Result;

        }

        public ClaProject Project
        {
            get
            {
                // Reading the property without a prior set creates an empty ClaProject owned by
                // this builder, whose GetFields returns null.
                if (m_Project == null)
                {
                    m_Project = new ClaProject();
                    m_Project.Parent = this;
                }

                return m_Project;
            }
            set
            {
                m_Project = value;
                // Assigning also claims the projection by setting its Parent, so the names it
                // holds resolve against the primary file. Assigning null throws here.
                m_Project.Parent = this;
            }
        }

        public List<ClaJoin> Joins
        {
            get
            {
                return m_Joins;

            }
            set
            {
                m_Joins = value;

            }
        }

        public string Filter
        {
            get
            {
                return m_Filter;
            }
            set
            {
                m_Filter = value;
            }
        }
        public string Order
        {
            get
            {
                return m_Order;
            }
            set
            {
                m_Order = value;
            }
        }

        public System.Collections.ArrayList Files
        {
            get
            {
                if (m_Files == null)
                {
                    m_Files = new System.Collections.ArrayList();



                }
                return m_Files;
            }
        }

        public string GetFilter()
        {
            return m_Filter;


        }

        /// <summary>
        /// A null or empty list comes back as null, not as an empty collection. Each join's Parent
        /// is set here, so a nested join's named fields resolve only after its owner's GetJoins has
        /// run.
        /// </summary>
        public System.Collections.ICollection GetJoins()
        {
            if ((m_Joins == null)
                ||
                (m_Joins.Count == 0)
                )
            {
                return null;
            }

            foreach (ClaJoin join in m_Joins)
            {
                join.Parent = this;
            }

            return m_Joins;
        }

        public string GetOrder()
        {
            return m_Order;
        }

        public object GetPrimary()
        {
            return conPrimary;
        }

        public IASTViewProject GetProj()
        {
            return Project;
        }

        public void RegisterFile(object oFile)
        {
            if (oFile != null)
            {
                this.Files.Add(oFile);
            }
        }

        /// <summary>
        /// Only keys wrapped in ClaDynKeyWrap are stored, unwrapped to their CKey. Null and other
        /// key types are ignored.
        /// </summary>
        public void RegisterKey(ClarionCompilerFile.IASTFileKey oKey)
        {
            if ((oKey != null)
                &&
                oKey is ClaDynKeyWrap)
            {
                this.Files.Add((oKey as ClaDynKeyWrap).Key);
            }

        }


    }

    /// <summary>
    /// Lets a CKey travel where an IASTFileKey is expected. GetRecord and RegisterKey unwrap it
    /// through Key.
    /// </summary>
    public class ClaDynKeyWrap : ClarionCompilerFile.IASTFileKey
    {
        private CKey m_Key;

        public ClaDynKeyWrap(CKey key)
        {
            m_Key = key;
        }

        public CKey Key
        {
            get
            {
                return m_Key;
            }
        }

        #region IASTFileKey Members

        public int[] GetFields()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public ClarionCompilerFile.IASTFile GetFile()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int GetId()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public string GetLabel()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public string GetName()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool[] GetSortOrderDesc()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool IsDup()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool IsIndex()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool IsOpt()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool IsPrimary()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool IsSortNoCase()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }


    /// <summary>
    /// Shared base for joins and projections that turns a field name into a record offset, using
    /// Parent to choose which file's record to search.
    /// </summary>
    public class ClaDynBase
    {
        private object m_Parent;

        public object Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                m_Parent = value;
            }
        }

        /// <summary>
        /// A builder parent gives its primary file. A join parent gives the file of its key if it
        /// has one, otherwise its own file. Any other parent, or none, throws. The cast to
        /// ClaDynKeyWrap holds because ClaJoin.GetKey returns only that type.
        /// </summary>
        protected CGroup GetRecord()
        {
            CFile file = null;
            if (Parent == null)
            {
                throw new Exception("Parent == null");
            }

            if (Parent is ClaViewBuilder)
            {
                file = (CFile)(Parent as ClaViewBuilder).GetPrimary();

            }
            else if (Parent is ClaJoin)
            {
                ClarionCompilerFile.IASTViewJoin ciastViewJoin = Parent as ClarionCompilerFile.IASTViewJoin;
                if (ciastViewJoin.GetKey() != null)
                {
                    CKey ckeyTemp = ((ClaDynKeyWrap)ciastViewJoin.GetKey()).Key;
                    file = ckeyTemp.GetFile();
                }
                else
                {
                    file = (CFile)ciastViewJoin.GetFile();
                }

            }
            else
            {
                throw new Exception("Unsupported Parent");
            }

            CGroup rec = file.__CLA_GetRecord();

            return rec;

        }

        /// <summary>
        /// Looks the name up, ignoring case, among the record's public and non-public instance
        /// fields, and returns the Offset of its ClaOffsetAttribute. A missing field and a field
        /// without the attribute both throw 'No such field'.
        /// </summary>
        protected int GetFieldIndex(string fld)
        {
            //get the field index from the record

            CGroup rec = GetRecord();
            Type tp = rec.GetType();
            System.Reflection.FieldInfo fi = tp.GetField(fld, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (fi == null)
            {
                throw new Exception("No such field " + fld);
            }

            object[] attrs = fi.GetCustomAttributes(typeof(ClaOffsetAttribute), false);
            if ((attrs == null)
                ||
                (attrs.Length == 0)
                )
            {
                throw new Exception("No such field " + fld);
            }

            ClaOffsetAttribute off = attrs[0] as ClaOffsetAttribute;
            return off.Offset;


        }


    }



    /// <summary>
    /// A join is either a file plus an expression, or a key plus fields given as offsets or as
    /// names. Inner marks an inner join, and Joins holds the nested joins.
    /// </summary>
    public class ClaJoin : ClaDynBase, ClarionCompilerFile.IASTViewJoin
    {
        private CFile m_File;
        private string m_Expr;

        private CKey m_Key;
        private int[] m_Fields;
        private string[] m_strFields;
        private bool m_bInner;
        private ClaProject m_Project;
        private List<ClaJoin> m_Joins = new List<ClaJoin>();

        public ClaJoin(CFile file, string sExpr)
        {
            m_File = file;
            m_Expr = sExpr;

        }

        public ClaJoin(CKey key, params int[] fields)
        {
            m_Key = key;
            m_Fields = fields;
        }

        public ClaJoin(CKey key, params string[] fields)
        {
            m_Key = key;
            m_strFields = fields;
        }

        public bool Inner
        {
            get
            {
                return m_bInner;
            }
            set
            {
                m_bInner = value;
            }
        }

        public ClaProject Project
        {
            get
            {
                if (m_Project == null)
                {
                    m_Project = new ClaProject();
                    m_Project.Parent = this;
                }

                return m_Project;
            }
            set
            {
                m_Project = value;
                m_Project.Parent = this;
            }
        }

        public List<ClaJoin> Joins
        {
            get
            {
                return m_Joins;

            }
            set
            {
                m_Joins = value;

            }
        }


        #region IASTViewJoin Members

        public string GetExpr()
        {
            return m_Expr;
        }

        /// <summary>
        /// Offsets passed in are returned as given. Names are resolved once, through GetFieldIndex,
        /// against the record of this join's Parent: the builder's primary file or the outer join's
        /// file. The result is then cached, so a later change of Parent does not resolve them
        /// again. A join with no fields gives null.
        /// </summary>
        public int[] GetFields()
        {
            if (m_Fields != null)
            {
                return m_Fields;
            }

            if ((m_strFields == null)
                ||
                (m_strFields.Length == 0)
                )
            {
                return null;
            }

            m_Fields = new int[m_strFields.Length];
            int iIndex = 0;
            foreach (string strField in m_strFields)
            {
                m_Fields[iIndex] = this.GetFieldIndex(strField);
                iIndex++;

            }

            return m_Fields;

        }

        public object GetFile()
        {
            return m_File;
        }

        public System.Collections.ICollection GetJoins()
        {
            if ((m_Joins == null)
                ||
                (m_Joins.Count == 0)
                )
            {
                return null;
            }

            foreach (ClaJoin join in m_Joins)
            {
                join.Parent = this;
            }

            return m_Joins;

        }

        /// <summary>
        /// Returns a new wrapper on each call, or null when the join was built from a file and an
        /// expression.
        /// </summary>
        public IASTFileKey GetKey()
        {
            if (m_Key == null)
            {
                return null;
            }

            return new ClaDynKeyWrap(m_Key);
        }

        public IASTViewProject GetProj()
        {
            return Project;
        }

        public bool IsInner()
        {
            return m_bInner;
        }

        #endregion


    }
    /// <summary>
    /// Fields to project, as offsets or names. Names resolve on the first GetFields call against
    /// the record of the parent builder's primary file or the parent join's file, and the offsets
    /// are kept from then on.
    /// </summary>
    public class ClaProject : ClaDynBase, ClarionCompilerFile.IASTViewProject
    {

        private int[] m_Fields;
        private string[] m_strFields;

        public ClaProject()
        {
        }

        public ClaProject(params int[] fields)
        {
            m_Fields = fields;
        }

        public ClaProject(params string[] fields)
        {
            m_strFields = fields;
        }


        #region IASTViewProject Members

        public int[] GetFields()
        {
            if (m_Fields != null)
            {
                return m_Fields;
            }

            if ((m_strFields == null)
                ||
                (m_strFields.Length == 0)
                )
            {
                // A projection without fields, such as the one the Project getters create, reports
                // null.
                return null;
            }

            m_Fields = new int[m_strFields.Length];
            int iIndex = 0;
            foreach (string strField in m_strFields)
            {
                m_Fields[iIndex] = this.GetFieldIndex(strField);
                iIndex++;

            }

            return m_Fields;
        }

        #endregion
    }
}
