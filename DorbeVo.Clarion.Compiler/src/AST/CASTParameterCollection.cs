/*
 * Holds the parameter declarations of one signature and can produce a copy with generic types
 * substituted. IsConstructed checks whether every typed parameter already has a constructed type.
 * GetConstructed returns the same collection in that case. Otherwise it builds a new collection
 * that reuses the unchanged parameters and clones the rest, giving each clone a type constructed
 * from the given generic context. The SetterParameters flag is carried across to the new
 * collection.
 */
using System;
using Clarion;

namespace ClarionCompiler.AST
{
    using Clarion;
    //=========================================================================
    // Class CASTParameterCollection
    //=========================================================================

    public class CASTParameterCollection : CASTDeclarationCollection
    {
        /////////////////////////////////////////////////////////////////////////
        //
        // Return Elem. Type
        //
        /////////////////////////////////////////////////////////////////////////

        protected bool m_bSetterParameters;

        public override Type ElemType()
        {
            return typeof(CASTParameterDecl);
        }

        /////////////////////////////////////////////////////////////////////////
        //
        // SetterParameters property, data above
        //
        /////////////////////////////////////////////////////////////////////////

        public bool SetterParameters
        {
            get
            {
                return m_bSetterParameters;
            }

            set
            {
                m_bSetterParameters = value;
            }
        }

        /////////////////////////////////////////////////////////////////////////
        //
        // IsContructed property
        //
        /////////////////////////////////////////////////////////////////////////

        public bool IsConstructed
        {
            get
            {
                // Parameters with a null Type are ignored, so an empty collection, or one holding
                // only untyped parameters, counts as constructed.
                foreach (CASTParameterDecl oDecl in Items)
                {
                    if (oDecl.Type != null && !oDecl.Type.IsConstructed)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /////////////////////////////////////////////////////////////////////////
        //
        // GetConstructed function
        //
        /////////////////////////////////////////////////////////////////////////

        public CASTParameterCollection GetConstructed(CASTGenericContext context)
        {
            // The caller gets back the very same instance here, not a copy, so changes to the
            // result also change this collection.
            if (this.IsConstructed)
                return this;

            CASTParameterCollection newParams = new CASTParameterCollection();
            // The copy keeps the setter role of the source collection.
            newParams.SetterParameters = SetterParameters;
            foreach (CASTParameterDecl param in Items)
            {
                CASTParameterDecl newParam = null;
                // Parameters that need no substitution are shared between the old and new
                // collections rather than copied.
                if (param.Type == null || param.Type.IsConstructed)
                {
                    newParam = param;
                }
                else
                {
                    // The parameter is cloned before its Type is replaced, so the original
                    // declaration keeps its generic type.
                    newParam = (CASTParameterDecl)param.Clone();
                    newParam.Type = param.Type.GetConstructed(context);
                }
                newParams.Add(newParam);
            }
            return newParams;
        }
    }
} // ClarionCompiler.AST
