/*
 * Defines criteria nodes whose operator kinds come from the ClarionCompiler.AST enums, plus static
 * Parse entry points that build them from text. Parse hands the string to Parser, which returns a
 * tree of ClaFunctionOperator, ClaUnaryOperator and ClaBinaryOperator nodes mixed with the base
 * OperandProperty and OperandValue nodes. Each node answers Accept by calling the matching Visit
 * overload on an IClaCriteriaVisitor. The override that takes a plain ICriteriaVisitor routes into
 * that same method.
 */
namespace DevExpress.Data.Filtering {
	using System;
	using System.Collections.Generic;

	using DevExpress.Data.Filtering.Exceptions;

	using Dorbevo.ReportWriter.Parser;

	public abstract class ClaCriteriaOperator : CriteriaOperator {
		public abstract object Accept(IClaCriteriaVisitor visitor);

		/// <summary>
		/// Runs a fresh Parser over the text, so parse errors surface as exceptions from the parser
		/// and lexer; the out array is made from the parser's parameter list with ToArray.
		/// </summary>
		public static CriteriaOperator Parse(string expr, out OperandValue[] criteriaParametersList) {
			Parser parser = new Parser();
			parser.Parse(expr);
			criteriaParametersList = parser.ResultParameters.ToArray();
			return parser.Result;
		}

		/// <summary>
		/// Copies the given values into the parsed parameters by position, up to the shorter of the
		/// two lengths: three values against two parameters sets only the first two, and surplus
		/// parameters keep their value. A null parameters array leaves them all untouched.
		/// </summary>
		public static CriteriaOperator Parse(string expr, params object[] parameters) {
			OperandValue[] list;
			CriteriaOperator res = Parse(expr, out list);
			if (parameters != null && list != null) {
				for (int i = 0; i < Math.Min(parameters.Length, list.Length); i++) {
					list[i].Value = parameters[i];
				}
			}
			return res;
		}
		/// <summary>
		/// The visitor is cast with as, so one that does not implement IClaCriteriaVisitor arrives
		/// as null.
		/// </summary>
		public override object Accept(DevExpress.Data.Filtering.ICriteriaVisitor visitor) {
			return Accept(visitor as IClaCriteriaVisitor);
		}
		protected override CriteriaOperator CloneCommon() {
			return Clone(this);
		}
	}

	public class ClaFunctionOperator : ClaCriteriaOperator {
		string name;
		CriteriaOperatorCollection operands = new CriteriaOperatorCollection();
		/// <summary>
		/// A null operands array gives a function with no operands; the collection is created with
		/// the object, and the parser fills it later through Operands.
		/// </summary>
		public ClaFunctionOperator(string name, params CriteriaOperator[] operands) {
			this.name = name;
			if (operands != null) {
				this.operands.AddRange(operands);
			}
		}
		public override object Accept(IClaCriteriaVisitor visitor) {
			return visitor.Visit(this);
		}
		public string Name {
			get { return name; }
		}
		public CriteriaOperatorCollection Operands {
			get { return operands; }
		}
	}

	public class ClaUnaryOperator : ClaCriteriaOperator {
		CriteriaOperator operand;
		ClarionCompiler.AST.EASTUnaryOperatorType opertype;
		/// <summary>
		/// The constructor is internal, so nodes of this kind are built by code in this assembly
		/// such as Parser.
		/// </summary>
		internal ClaUnaryOperator(ClarionCompiler.AST.EASTUnaryOperatorType opertype, CriteriaOperator operand) {
			this.opertype = opertype;
			this.operand = operand;
		}
		public override object Accept(IClaCriteriaVisitor visitor) {
			return visitor.Visit(this);
		}
		internal ClarionCompiler.AST.EASTUnaryOperatorType OperatorType {
			get { return opertype; }
		}
		public CriteriaOperator Operand {
			get { return operand; }
		}
	}

	public class ClaBinaryOperator : ClaCriteriaOperator {
		CriteriaOperator left;
		CriteriaOperator right;
		ClarionCompiler.AST.EASTBinaryOperatorType opertype;
		internal ClaBinaryOperator(ClarionCompiler.AST.EASTBinaryOperatorType opertype, CriteriaOperator left, CriteriaOperator right) {
			this.opertype = opertype;
			this.left = left;
			this.right = right;
		}
		public override object Accept(IClaCriteriaVisitor visitor) {
			return visitor.Visit(this);
		}
		internal ClarionCompiler.AST.EASTBinaryOperatorType OperatorType {
			get { return opertype; }
		}
		public CriteriaOperator Left {
			get { return left; }
		}
		public CriteriaOperator Right {
			get { return right; }
		}
	}
}
