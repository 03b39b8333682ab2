// Stand-in for the evaluation context of the report library's criteria layer
// (DevExpress.Data.Filtering.Helpers): how an expression reads the properties of the row it is
// evaluated against, and the check that every property it names exists. Expressions of this build
// are written in the report writer's (Clarion) syntax, so CriteriaOperator.Parse reads that syntax.
using System;
using System.ComponentModel;

namespace DevExpress.Data.Filtering
{
    public abstract partial class CriteriaOperator
    {
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return ClaCriteriaOperator.Parse(criteria, parameters);
        }
    }
}

namespace DevExpress.Data.Filtering.Helpers
{
    public interface IEvaluatorDataAccess
    {
        object GetValue(PropertyDescriptor descriptor, object theObject);
    }

    public abstract class EvaluatorContextDescriptor
    {
        public abstract object GetPropertyValue(object source, string propertyPath);
    }

    /// <summary>Reads properties through a property descriptor collection.</summary>
    public class EvaluatorContextDescriptorDefault : EvaluatorContextDescriptor
    {
        readonly PropertyDescriptorCollection properties;

        public EvaluatorContextDescriptorDefault(PropertyDescriptorCollection properties)
        {
            this.properties = properties;
        }

        public IEvaluatorDataAccess DataAccess { get; set; }

        public override object GetPropertyValue(object source, string propertyPath)
        {
            PropertyDescriptor pd = properties.Find(propertyPath, true);
            if (pd == null)
                throw new InvalidPropertyPathException(propertyPath);
            return DataAccess != null ? DataAccess.GetValue(pd, source) : pd.GetValue(source);
        }
    }

    public class EvaluatorContext
    {
        readonly EvaluatorContextDescriptor descriptor;

        public EvaluatorContext(EvaluatorContextDescriptor descriptor, object source)
        {
            this.descriptor = descriptor;
            Source = source;
        }

        public object Source { get; private set; }

        public object GetPropertyValue(string propertyPath)
        {
            return descriptor.GetPropertyValue(Source, propertyPath);
        }
    }

    public class InvalidPropertyPathException : Exception
    {
        public InvalidPropertyPathException(string propertyPath)
            : base("The property '" + propertyPath + "' does not exist")
        {
        }
    }

    /// <summary>Throws InvalidPropertyPathException for a property the collection does not hold.</summary>
    public class EvaluatorCriteriaValidator : IClaCriteriaVisitor
    {
        readonly PropertyDescriptorCollection properties;

        public EvaluatorCriteriaValidator(PropertyDescriptorCollection properties)
        {
            this.properties = properties;
        }

        public void Validate(CriteriaOperator criteria)
        {
            if (criteria != null)
                criteria.Accept(this);
        }

        public object Visit(OperandValue theOperand)
        {
            return null;
        }

        public object Visit(OperandProperty theOperand)
        {
            if (properties.Find(theOperand.PropertyName, true) == null)
                throw new InvalidPropertyPathException(theOperand.PropertyName);
            return null;
        }

        public object Visit(ClaFunctionOperator theOperator)
        {
            foreach (CriteriaOperator op in theOperator.Operands)
                Validate(op);
            return null;
        }

        public object Visit(ClaUnaryOperator theOperator)
        {
            Validate(theOperator.Operand);
            return null;
        }

        public object Visit(ClaBinaryOperator theOperator)
        {
            Validate(theOperator.Left);
            Validate(theOperator.Right);
            return null;
        }
    }
}

namespace DevExpress.XtraPivotGrid
{
}

namespace DevExpress.XtraCharts
{
}
