/*
 * Completes loading of an imported class declaration and provides helpers for reading its members.
 * The public FullLoad skips classes that are already fully loaded or not imported, then picks
 * Cecil-based or reflection-based loading by IsCF. GetBaseProperty maps an overriding property to
 * the base-class property it overrides, and the two IsOper overloads detect operator methods in
 * reflection and Cecil metadata.
 */
using System;
using ClarionCompilerFile;
using System.Reflection;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;

namespace ClarionCompiler.AST {
    public partial class CASTClassDecl : CASTDeclaration, IASTFileField, IASTWithGenericParams
    {
        private PropertyInfo GetBaseProperty(PropertyInfo prop, out bool bOverride)
        {
            bOverride = false;
            MethodInfo[] getters = prop.GetAccessors(true);
            if (getters.Length == 0)
            {
                return prop;
            }

            // Only the first accessor is checked; when its base definition is declared on the same
            // type, the property overrides nothing and is returned unchanged with bOverride false.
            MethodInfo getter = getters[0];
            MethodInfo baseGetter = getter.GetBaseDefinition();
            if (baseGetter == null || baseGetter.DeclaringType == getter.DeclaringType)
                return prop;

            Type delcaringType = baseGetter.DeclaringType;
            if (delcaringType.IsInterface)
                return prop;

            ParameterInfo[] parameters = prop.GetIndexParameters();
            Type[] types = new Type[parameters.Length];
            int i;
            for (i = 0; i < parameters.Length; i++)
            {
                types[i] = parameters[i].ParameterType;
            }
            // The base property must match by name, property type and index parameter types,
            // declared directly on the base type; if none matches, the original property is
            // returned.
            PropertyInfo propBase = delcaringType.GetProperty(prop.Name,
                                                              BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
                                                              null,
                                                              prop.PropertyType,
                                                              types,
                                                              null);
            if (propBase == null)
                return prop;

            bOverride = true;
            return propBase;
        }

        private bool IsOper(MethodInfo oMethod)
        {
            // For example, op_Addition counts as an operator, but op_Implicit and op_Explicit
            // conversions do not.
            return oMethod.IsSpecialName && oMethod.IsStatic && oMethod.Name.StartsWith("op_") && !oMethod.Name.StartsWith("op_Implicit") && !oMethod.Name.StartsWith("op_Explicit");
        }

        private bool IsOper(MethodDefinition oMethod)
        {
            return oMethod.IsSpecialName && oMethod.IsStatic && oMethod.Name.StartsWith("op_") && !oMethod.Name.StartsWith("op_Implicit") && !oMethod.Name.StartsWith("op_Explicit");
        }

        public void FullLoad()
        {
            if (FullyLoaded || !Imported)
                return;

            // The public entry always passes null for strAddDecl.
            FullLoad(null);
        }

        private void FullLoad(string strAddDecl)
        {
            if (this.IsCF)
            {
                FullLoadCecil(strAddDecl);
                return;
            }

            FullLoadRef(strAddDecl);
        }
    }
}
