// Stand-in for the criteria classes of the report library's data layer (DevExpress.Data.Filtering):
// the operand nodes and the visitor that the report-expression parser of this project builds on.
using System;
using System.Collections.Generic;

namespace DevExpress.Data.Filtering
{
    public interface ICriteriaVisitor
    {
        object Visit(OperandValue theOperand);
        object Visit(OperandProperty theOperand);
    }

    public abstract partial class CriteriaOperator
    {
        public abstract object Accept(ICriteriaVisitor visitor);

        protected abstract CriteriaOperator CloneCommon();

        /// <summary>A shallow copy of the node.</summary>
        public static CriteriaOperator Clone(CriteriaOperator op)
        {
            return op == null ? null : (CriteriaOperator)op.MemberwiseClone();
        }
    }

    public class OperandValue : CriteriaOperator
    {
        public OperandValue(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        public override object Accept(ICriteriaVisitor visitor)
        {
            return visitor.Visit(this);
        }

        protected override CriteriaOperator CloneCommon()
        {
            return new OperandValue(Value);
        }
    }

    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        public override object Accept(ICriteriaVisitor visitor)
        {
            return visitor.Visit(this);
        }

        protected override CriteriaOperator CloneCommon()
        {
            return new OperandProperty(PropertyName);
        }
    }

    public class CriteriaOperatorCollection : List<CriteriaOperator>
    {
    }
}

namespace DevExpress.Data.Filtering.Exceptions
{
    public class CriteriaParserException : Exception
    {
        public CriteriaParserException(string explanation, int line, int column)
            : base(explanation + " (line " + line + ", column " + column + ")")
        {
            Line = line;
            Column = column;
        }

        public int Line { get; private set; }
        public int Column { get; private set; }
    }
}
