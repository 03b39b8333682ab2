// Interfaces the AST classes implement and the resolver and code generator use to reach them.
namespace ClarionCompiler.AST
{
    /// <summary>A named data object: a variable or a parameter.</summary>
    public interface IASTNamedObjectDecl
    {
        string FullName { get; }
        string GivenName { get; }
        string OriginalName { get; set; }
        bool Referenced { get; set; }
        CASTType Type { get; set; }
        bool UsedAsByRef { get; set; }
    }

    /// <summary>A window or report control, or a container of controls.</summary>
    public interface IASTControl
    {
        int UseID { get; set; }
        CASTExpression UseVar { get; set; }
        int CalculateUseID(int iNextID);
        void SetIDCounter();
        Clarion.Controls.CValidator PrepareValidate(Clarion.Controls.CValidator oParentValidator);
    }

    /// <summary>A procedure declaration or definition with its parameters.</summary>
    public interface IASTWithParamters
    {
        string Name { get; }
        CASTParameterCollection Parameters { get; set; }
        CASTGenericContext MakeContext(CASTGenericContext context, CASTGenericArgCollection args);
    }

    /// <summary>A class or procedure that may declare generic parameters.</summary>
    public interface IASTWithGenericParams
    {
        CASTGenericParamCollection GenericParams { get; set; }
        bool GenericParamsExists { get; }
        CASTElement ParentObject { get; }
    }

    /// <summary>A loop statement that BREAK and CYCLE can leave or restart.</summary>
    public interface IASTBreakable
    {
        bool ContainsBreaks { get; set; }
        bool ContainsCycles { get; set; }
    }
}
