using System;
using System.Collections.Generic;
using System.Reflection;

namespace LINQToFileProvider
{
    /// <summary>Type questions asked while a query is translated.</summary>
    internal static class TypeHelper
    {
        /// <summary>int? gives int; any other type is returned as it is.</summary>
        public static Type GetNonNullableType(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                return type.GetGenericArguments()[0];
            return type;
        }

        /// <summary>The type of the public field or property of that name, or null.</summary>
        public static Type GetMemberType(Type type, string name)
        {
            FieldInfo field = type.GetField(name);
            if (field != null)
                return field.FieldType;
            PropertyInfo property = type.GetProperty(name);
            if (property != null)
                return property.PropertyType;
            return null;
        }

        /// <summary>The element type of a sequence type (IEnumerable&lt;T&gt; gives T), or the type itself.</summary>
        public static Type GetElementType(Type seqType)
        {
            Type ienum = FindIEnumerable(seqType);
            if (ienum == null)
                return seqType;
            return ienum.GetGenericArguments()[0];
        }

        private static Type FindIEnumerable(Type seqType)
        {
            if (seqType == null || seqType == typeof(string))
                return null;
            if (seqType.IsArray)
                return typeof(IEnumerable<>).MakeGenericType(seqType.GetElementType());
            if (seqType.IsGenericType)
            {
                foreach (Type arg in seqType.GetGenericArguments())
                {
                    Type ienum = typeof(IEnumerable<>).MakeGenericType(arg);
                    if (ienum.IsAssignableFrom(seqType))
                        return ienum;
                }
            }
            foreach (Type iface in seqType.GetInterfaces())
            {
                Type ienum = FindIEnumerable(iface);
                if (ienum != null)
                    return ienum;
            }
            if (seqType.BaseType != null && seqType.BaseType != typeof(object))
                return FindIEnumerable(seqType.BaseType);
            return null;
        }
    }
}
