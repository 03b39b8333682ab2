namespace DevExpress.Data.Filtering {
	/// <summary>
	/// Visitor of the Clarion expression nodes; the operands come from the standard visitor.
	/// </summary>
	public interface IClaCriteriaVisitor : ICriteriaVisitor {
		object Visit(ClaFunctionOperator theOperator);
		object Visit(ClaUnaryOperator theOperator);
		object Visit(ClaBinaryOperator theOperator);
	}
}
