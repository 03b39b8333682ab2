/*
 * Base class for validating a declared control. Each validator records its source position from
 * SetPos and its attributes in SetAttr order, each with parameter descriptors. It also keeps child
 * validators, which are linked back through Parent by CValidatorCollection. Subclasses name the
 * control type they check and return their findings from Validate as CValidateResult items, which
 * carry a message, a code, a warning flag and the attribute's position.
 */
using System;

namespace Clarion.Controls
{
    public abstract class CValidator
    {
        public abstract Type ControlType
        {
            get;
        }

        public Type RedType
        {
            get
            {
                return m_RedType;
            }
            set
            {
                m_RedType = value;
            }
        }

        public class ClaAttribute
        {
            public string Name;
            public int Line;
            public int Col;
            public CAttrDesc[] Parameters;
            public ClaAttribute(string name, int line, int col, params CAttrDesc[] parms)
            {
                Name = name;
                Line = line;
                Col = col;
                this.Parameters = parms;
            }
        };
        /// <summary>
        /// Holds ClaAttribute entries in the order they were added. Duplicate names are kept.
        /// </summary>
        protected System.Collections.ArrayList m_Attrs = new System.Collections.ArrayList();

        public object RedFile
        {
            get
            {
                return m_RedFile;
            }
            set
            {
                m_RedFile = value;
            }
        }

        private Type m_RedType;
        private object m_RedFile;
        private CValidator m_Parent;
        private CValidatorCollection m_Ctrls;

        /// <summary>
        /// Appends an attribute, without replacing any earlier one of the same name.
        /// </summary>
        public void SetAttr(string strAttrName, int line, int col, params CAttrDesc[] parms)
        {
            CValidator.ClaAttribute attr = new CValidator.ClaAttribute(strAttrName, line, col, parms);
            m_Attrs.Add(attr);
        }

        public void SetPos(int line, int col, string file)
        {
            m_Line = line;
            m_Col = col;
            m_File = file;
        }

        public int Col
        {
            get
            {
                return m_Col;
            }
            set
            {
                m_Col = value;
            }
        }

        public int Line
        {
            get
            {
                return m_Line;
            }
            set
            {
                m_Line = value;
            }
        }

        public string File
        {
            get
            {
                return m_File;
            }
            set
            {
                m_File = value;
            }
        }

        /// <summary>
        /// Returns the first attribute whose name matches exactly, using case-sensitive string
        /// equality, or null when there is none.
        /// </summary>
        public CValidator.ClaAttribute FindAttr(string atr)
        {
            foreach (CValidator.ClaAttribute cnv in m_Attrs)
                if (cnv.Name == atr)
                    return cnv;
            return null;
        }

        /// <summary>
        /// Created on first use with this validator as owner, so children added through it get this
        /// validator as their Parent.
        /// </summary>
        public CValidatorCollection Controls
        {
            get
            {
                if (m_Ctrls == null)
                    m_Ctrls = new CValidatorCollection(this);
                return m_Ctrls;
            }
        }

        public CValidator Parent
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

        protected int m_Line;
        protected int m_Col;
        protected string m_File;
        public abstract CValidateResult[] Validate();
    }

    /// <summary>
    /// Keeps a validator's children and maintains their Parent links. Add and Insert set the link
    /// to the owner, removal clears it, and the indexer setter leaves it as it is.
    /// </summary>
    public class CValidatorCollection : System.Collections.CollectionBase
    {
        private CValidator m_Parent;

        public CValidatorCollection(CValidator parent)
        {
            this.m_Parent = parent;
        }

        public CValidator this[int index]
        {
            get { return ((CValidator)List[index]); }
            set { List[index] = value; }
        }

        public int Add(CValidator value)
        {
            value.Parent = m_Parent;
            return (List.Add(value));
        }

        public int IndexOf(CValidator value)
        {
            return (List.IndexOf(value));
        }

        public void Insert(int index, CValidator value)
        {
            value.Parent = m_Parent;
            List.Insert(index, value);
        }

        public void Remove(CValidator value)
        {
            List.Remove(value);
        }

        protected override void OnRemove(int index, Object value)
        {
            ((CValidator)value).Parent = null;
        }

        public Boolean Contains(CValidator value)
        {
            return (List.Contains(value));
        }

        /// <summary>
        /// Throws ArgumentException for any item that is not a CValidator.
        /// </summary>
        protected override void OnValidate(Object value)
        {
            base.OnValidate(value);
            if (value is CValidator == false)
            {
                throw new ArgumentException("value must be of type IClaControl" + value.ToString());
            }
        }
    }

    /// <summary>
    /// Describes one attribute parameter: its type name, whether a value was given, the value
    /// itself, an ISubstitutable form and a display text.
    /// </summary>
    public class CAttrDesc {
        public string AttrType{
            set { m_AttrType = value; }
            get { return m_AttrType;  }
        }

        public bool HasValue
        {
            set { m_bHasValue = value; }
            get { return m_bHasValue; }
        }

        public object Value
        {
            set { m_val = value; }
            get { return m_val; }
        }

        public ISubstitutable OrigValue
        {
            set { m_oval = value; }
            get { return m_oval; }
        }

        public string DisplayForm
        {
            set { m_DispForm = value; }
            get { return m_DispForm; }
        }

        private string m_AttrType;
        private bool m_bHasValue;
        private object m_val;
        private ISubstitutable m_oval;
        private string m_DispForm;
    }

    /// <summary>
    /// One finding from Validate, tied to the line and column of the attribute it concerns.
    /// IsWarning separates warnings from other results.
    /// </summary>
    public class CValidateResult
    {
        public bool IsWarning
        {
            set { m_warn = value; }
            get { return m_warn; }
        }

        public string Message
        {
            set { m_msg = value; }
            get { return m_msg; }
        }

        public string Code
        {
            set { m_code= value; }
            get { return m_code; }
        }

        public int AttrLine
        {
            set { m_line = value; }
            get { return m_line; }
        }

        public int AttrCol
        {
            set { m_col = value; }
            get { return m_col; }
        }

        bool m_warn;
        /// <summary>
        /// Message and Code start as empty strings, not null.
        /// </summary>
        string m_msg="";
        string m_code = "";
        int m_line;
        int m_col;
    }

}
