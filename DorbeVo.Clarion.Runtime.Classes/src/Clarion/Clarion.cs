/*
 * Defines the attribute classes in the Clarion namespace that tag assemblies, classes, structs,
 * methods, fields, properties and parameters. Some are pure markers whose presence is the only
 * information they carry. Others store one constructor argument behind a read-only property.
 * Several expose static helpers that look the attribute up on a reflected member with
 * GetCustomAttributes(type, false), take the first match and return a fixed fallback when the
 * member has none.
 */
using System;
using System.Runtime;
using System.Security;
using System.Reflection;

namespace Clarion
{
    /// <summary>
    /// Marker for assemblies only; it has no fields, so code checking for it learns only whether it
    /// is present.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Assembly)]
    public class ClaAssemblyAttribute : System.Attribute
    {
        public ClaAssemblyAttribute()
        {
        }
    }
    
    [AttributeUsage(AttributeTargets.Parameter)]
    public class AsDelegateAttribute : System.Attribute
    {
        public AsDelegateAttribute()
        {
        }
    }
    

    
    
    /// <summary>
    /// Holds one EParamType per tagged parameter, fixed at construction and exposed read-only
    /// through ParamType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class ParamTypeAttribute : System.Attribute
    {
        private EParamType m_ParamType;
        public ParamTypeAttribute(EParamType tp)
        {
            m_ParamType=tp;
        }
        public EParamType ParamType{ get{ return m_ParamType;} }
    }

    /// <summary>
    /// Can tag both fields and parameters, but has no lookup helper here, so readers must query
    /// GetCustomAttributes themselves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field|AttributeTargets.Parameter )]
    public class ClaTypeAttribute : System.Attribute
    {
        private EClaType m_ClaType;
        public ClaTypeAttribute(EClaType tp)
        {
            m_ClaType=tp;
        }
        public EClaType ClaType{ get{ return m_ClaType;} }
    }

    [AttributeUsage(System.AttributeTargets.Field)]
    public class ClaOffsetAttribute : System.Attribute
    {
        private int m_offset;
        public ClaOffsetAttribute(int off)
        {
            m_offset = off;
        }
        public int Offset
        {
            get { return m_offset; }
        }
        /// <summary>
        /// Since AllowMultiple is left at its default of false, a field has at most one
        /// ClaOffsetAttribute, so attr[0] is that one. Returns -1 when the field is untagged, which
        /// keeps it apart from a real offset of 0: [ClaOffset(8)] gives 8, and no attribute gives
        /// -1.
        /// </summary>
        public static int GetFieldOffset(System.Reflection.FieldInfo fi)
        {
            Object[] attr = fi.GetCustomAttributes(typeof(ClaOffsetAttribute), false);
            if (attr.Length == 0)
                return -1;
            return (attr[0] as ClaOffsetAttribute).Offset;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
    public class ClaGroupOffsetAttribute : System.Attribute
    {
        private int m_offset;
        public ClaGroupOffsetAttribute(int off)
        {
            m_offset = off;
        }
        public int Offset
        {
            get { return m_offset; }
        }
        /// <summary>
        /// Unlike GetFieldOffset, this falls back to 0 rather than -1, so an untagged field reads
        /// the same as one tagged [ClaGroupOffset(0)]. Although the attribute may also tag classes,
        /// this helper only reads it from a FieldInfo.
        /// </summary>
        public static int GetGroupOffset(System.Reflection.FieldInfo fi)
        {
            Object[] attr = fi.GetCustomAttributes(typeof(ClaGroupOffsetAttribute), false);
            if (attr.Length == 0)
                return 0;
            return (attr[0] as ClaGroupOffsetAttribute).Offset;
        }
    }

    /// <summary>
    /// Stores a group size for a class; no lookup helper is provided, so callers read Size from the
    /// attribute instance directly.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Class)]
    public class ClaGroupSizeAttribute : System.Attribute
    {
        private int m_sz;
        public ClaGroupSizeAttribute(int sz)
        {
            m_sz = sz;
        }
        public int Size
        {
            get { return m_sz; }
        }
    }

    [AttributeUsage(System.AttributeTargets.Parameter)]
    public class ConstParamAttribute : System.Attribute
    {
        public ConstParamAttribute()
        {
        }
    }

    /// <summary>
    /// Value is null both after the parameterless constructor and after passing null to the other
    /// one, so a null Value does not show which constructor was used.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Parameter)]
    public class ClaDefaultValueAttribute : System.Attribute
    {
        private object m_oValue;
        public ClaDefaultValueAttribute(object oValue)
        {
            m_oValue = oValue;
        }
        public ClaDefaultValueAttribute()
        {
            m_oValue = null;
        }
        public object Value
        {
            get { return m_oValue; }
        }

    }

    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Field)]
    public class ArrDimsAttribute : System.Attribute
    {
        private int[] m_dims;
        /// <summary>
        /// With no arguments, the params array is empty rather than null. The array is stored as
        /// given, and Dims returns that same array, not a copy.
        /// </summary>
        public ArrDimsAttribute(params int[] dims)
        {
            m_dims = dims;
        }

        public int[] Dims
        {
            get { return m_dims; }
        }
    }

    [AttributeUsage(System.AttributeTargets.Field)]
    public class PictureAttribute : System.Attribute
    {
        private string m_Picture;
        public PictureAttribute(string pict)
        {
            m_Picture = pict;
        }
        public string Picture { get { return m_Picture; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class FieldValueTypeAttribute : System.Attribute
    {
        private EFieldValueType m_FieldType;
        public FieldValueTypeAttribute(EFieldValueType tp)
        {
            m_FieldType = tp;
        }
        public EFieldValueType FieldType { get { return m_FieldType; } }
        /// <summary>
        /// Returns FT_REF when the field carries no FieldValueTypeAttribute, so an untagged field
        /// is treated as FT_REF.
        /// </summary>
        static public EFieldValueType GetFieldValueType(System.Reflection.FieldInfo fi)
        {
            Object[] attr = fi.GetCustomAttributes(typeof(FieldValueTypeAttribute), false);
            if (attr.Length == 0)
                return EFieldValueType.FT_REF;
            return (attr[0] as FieldValueTypeAttribute).FieldType;
        }
    }

    /// <summary>
    /// Marker for methods; like the following method markers it has no data, and only its presence
    /// on a method matters.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Method)]
    public class ClaProcAttribute : System.Attribute
    {
        public ClaProcAttribute()
        {
        }
    }
    
    [AttributeUsage(System.AttributeTargets.Method)]
    public class NonProcAttribute : System.Attribute
    {
        public NonProcAttribute()
        {
        }
    }

    [AttributeUsage(System.AttributeTargets.Method)]
    public class EvaluatableAttribute : System.Attribute
    {
        public EvaluatableAttribute()
        {
        }
    }

	/// <summary>
	/// Marker that may tag methods as well as properties.
	/// </summary>
	[AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Property)]
	public class ClaAttributeAttribute : System.Attribute
	{
		public ClaAttributeAttribute()
		{
		}
	}
    
    /// <summary>
    /// Marker for classes and structs.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct)]
    public class NotTypeOnlyAttribute : System.Attribute
    {
        public NotTypeOnlyAttribute()
        {
        }
    }
    
    [AttributeUsage(System.AttributeTargets.Class)]
    public class GlobalClassAttribute : System.Attribute
    {
        public GlobalClassAttribute()
        {
        }
    }

    [AttributeUsage( System.AttributeTargets.Class)]
    public class ProgramAttribute : System.Attribute
    {
        public ProgramAttribute()
        {
        }
    }

    /// <summary>
    /// Stores the string given at construction and returns it unchanged through PRE.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class|AttributeTargets.Struct)]
    public class PreAttribute : System.Attribute
    {
        private string m_Pre;
        public PreAttribute(string pre)
        {
            m_Pre = pre;
        }
        public string PRE
        {
            get { return m_Pre; }
        }
    }

    /// <summary>
    /// Can tag classes, methods and fields; NAME returns the constructor string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Field)]
    public class NameAttribute : System.Attribute
    {
        private string m_Name;
        public NameAttribute(string name)
        {
            m_Name = name;
        }
        public string NAME
        {
            get { return m_Name; }
        }

    }

    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public class HiddenForBindingAttribute : System.Attribute
    {
        /// <summary>
        /// The result depends only on whether at least one HiddenForBindingAttribute is attached to
        /// the member. It is true for any match and false for none, with no data read from the
        /// attribute.
        /// </summary>
        static public bool IsHidden(System.Reflection.MemberInfo mi)
        {
            Object[] attr = mi.GetCustomAttributes(typeof(HiddenForBindingAttribute), false);
            if (attr.Length == 0)
                return false;
            return true;
        }
        public HiddenForBindingAttribute()
        {
        }
    }

    [AttributeUsage(System.AttributeTargets.Property|System.AttributeTargets.Field)]
    public class DisplayNameAttribute : System.Attribute
    {
        private string m_displayName;
        private DisplayNameAttribute(string displayName)
        {
            m_displayName = displayName;
        }

        public string Name
        {
            get { return m_displayName; }
        }

        /// <summary>
        /// Returns the Name of the first DisplayNameAttribute on the member, or null when there is
        /// none.
        /// </summary>
        public static string GetDisplayName(System.Reflection.MemberInfo mi)
        {
            Object[] attr = mi.GetCustomAttributes(typeof(DisplayNameAttribute), false);
            if (attr.Length == 0)
                return null;
            return (attr[0] as DisplayNameAttribute).Name;
        }
    }



    [AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public class TypeContainedAttribute : System.Attribute
    {
        private System.Type m_type;
        private TypeContainedAttribute(System.Type tp)
        {
            m_type = tp;
        }

        private System.Type ContainedType
        {
            get{ return m_type; }
        }

        /// <summary>
        /// Returns null when the member has no TypeContainedAttribute. Otherwise it reads the
        /// private ContainedType property, which is reachable here because this method is inside
        /// the class.
        /// </summary>
        public static System.Type GetContainedType(System.Reflection.MemberInfo mi)
        {
            Object[] attr = mi.GetCustomAttributes(typeof(TypeContainedAttribute), false);
            if (attr.Length == 0)
                return null;
            return(attr[0] as TypeContainedAttribute).ContainedType;
        }
    }
    
    [AttributeUsage(System.AttributeTargets.Method)]
    public class C7Attribute : System.Attribute
    {
        public C7Attribute()
        {
        }
    }

    [AttributeUsage(System.AttributeTargets.Method)]
    public class InternalProcAttribute : System.Attribute
    {
        public InternalProcAttribute()
        {
        }
    }

    /// <summary>
    /// Holds one EClassType for a class, set once in the constructor and exposed through ClassType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ClassTypeAttribute : Attribute
    {
        private EClassType m_ctp;
        public ClassTypeAttribute(EClassType ctp)
        {
            m_ctp = ctp;
        }
        public EClassType ClassType { get { return m_ctp; } }
    }
    
}
