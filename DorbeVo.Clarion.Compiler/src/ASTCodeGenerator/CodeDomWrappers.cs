/*
 * Wraps CodeDOM type references so each one is created with the GlobalReference option. Code
 * generated from them names types from the global namespace root, so a namespace or type in the
 * generated code that has the same name cannot hide them.
 */
using System;
using System.CodeDom;

namespace ClarionCompiler.ASTCodeGenerator
{
    internal class ClaCodeTypeReference : CodeTypeReference
    {
        public ClaCodeTypeReference()
        {
            this.Options = CodeTypeReferenceOptions.GlobalReference;
        }
        public ClaCodeTypeReference(string type)
            : base(type)
        {
            this.Options = CodeTypeReferenceOptions.GlobalReference;
        }
        public ClaCodeTypeReference(Type type)
            : base(type.FullName)
        {
            this.Options = CodeTypeReferenceOptions.GlobalReference;
        }
        public ClaCodeTypeReference(string type, params CodeTypeReference[] typeArguments)
            : base(type, typeArguments)
        {
            this.Options = CodeTypeReferenceOptions.GlobalReference;
        }
    }

    internal class ClaCodeTypeReferenceExpression : CodeTypeReferenceExpression
    {
        public ClaCodeTypeReferenceExpression(string type)
            : base(type)
        {
            // The base constructor builds the Type reference, so the option is set on that object
            // after construction.
            this.Type.Options = CodeTypeReferenceOptions.GlobalReference;
        }
        public ClaCodeTypeReferenceExpression(Type type)
            : base(type.FullName)
        {
            this.Type.Options = CodeTypeReferenceOptions.GlobalReference;
        }
        /// <summary>
        /// No option is set here because the ClaCodeTypeReference passed in already carries
        /// GlobalReference.
        /// </summary>
        public ClaCodeTypeReferenceExpression(ClaCodeTypeReference tr)
            : base(tr)
        {
        }
    }
}
