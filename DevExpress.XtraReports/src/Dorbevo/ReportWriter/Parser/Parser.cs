/*
 * A recursive-descent parser that turns an expression string into a tree of criteria nodes. Each
 * precedence level has its own method, which calls the next tighter one for its operands: logical,
 * comparison, additive, multiplicative, power, then single operands. Parse runs this chain once
 * from ParseLogical and then requires end of input, so leftover tokens throw. The tree is read
 * from Result afterwards.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Exceptions;
using ClarionCompiler.AST;

namespace Dorbevo.ReportWriter.Parser
{
	public class Parser
	{
		private CriteriaOperator	m_result;
		private List<OperandValue>	m_resultParameters;
		public Parser()
		{
			m_result		 = null;
			m_resultParameters  = new List<OperandValue>();
		}

		/// <summary>
		/// Each call builds its own lexer and replaces Result. For a b, parsing stops after a
		/// because no operator follows it, and the end-of-input check then fails on b.
		/// </summary>
		public void Parse(string expr)
		{
			using (TextReader reader = new StringReader(expr)) {
				Lexer lexer = new Lexer(reader);
				m_result  = ParseLogical(lexer);
				lexer.AssertToken(Tokens.EndOfFile);
			}
		}

		public CriteriaOperator Result {
			get { return m_result; }
		}

		public List<OperandValue> ResultParameters {
			get { return m_resultParameters; }
		}

		/// <summary>
		/// Lowest precedence: "or" takes the rest of the expression as its right side, so "and" binds
		/// tighter and "a or b and c" is "a or (b and c)", as in the runtime's own expressions.
		/// </summary>
		private CriteriaOperator ParseLogical(Lexer lexer)
		{
			CriteriaOperator res = ParseComparison(lexer);
			while (true) {
								// And is handled by looping, so a and b and c nests as ((a and b)
								// and c).
								if (lexer.MatchToken(Tokens.And)) {
					res = new ClaBinaryOperator(EASTBinaryOperatorType.And, res, ParseComparison(lexer));
				} else if (lexer.MatchToken(Tokens.Or)) {
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Or, res, ParseLogical(lexer));
				} else {
					break;
				}
			}
			return res;
		}

		private CriteriaOperator ParseComparison(Lexer lexer)
		{
			CriteriaOperator res = ParseAdditive(lexer);
			// Comparisons chain left to right: a < b = c is (a < b) = c.
			while (true) {
				if (lexer.MatchToken(Tokens.Less)) {
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Lt, res, ParseAdditive(lexer));
				} else if (lexer.MatchToken(Tokens.LessEqual)) {
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Le, res, ParseAdditive(lexer));
				} else if (lexer.MatchToken(Tokens.Greater)) {
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Gt, res, ParseAdditive(lexer));
				} else if (lexer.MatchToken(Tokens.GreaterEqual)) {
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Ge, res, ParseAdditive(lexer));
				} else if (lexer.MatchToken(Tokens.Equal)) {
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Eq, res, ParseAdditive(lexer));
				} else if (lexer.MatchToken(Tokens.NotEqual)) {
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Ne, res, ParseAdditive(lexer));
				} else {
					break;
				}
			}
			return res;
		}

		/// <summary>
		/// "&amp;" takes the rest of the additive expression as its right side, so "+" and "-" bind
		/// tighter and "'a' &amp; 1 + 2" is "'a' &amp; (1 + 2)".
		/// </summary>
		private CriteriaOperator ParseAdditive(Lexer lexer)
		{
			CriteriaOperator res = ParseMultiplicative(lexer);
			while (true) {
				if (lexer.MatchToken(Tokens.Plus)) {
					CriteriaOperator op = ParseMultiplicative(lexer);
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Add, res, op);
				} else if (lexer.MatchToken(Tokens.Minus)) {
					CriteriaOperator op = ParseMultiplicative(lexer);
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Sub, res, op);
				} else if (lexer.MatchToken(Tokens.Ampersand)) {  
					CriteriaOperator op = ParseAdditive(lexer);
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Concat, res, op);
				} else {
					break;
				}
			}
			return res;
		}

		private CriteriaOperator ParseMultiplicative(Lexer lexer)
		{
			CriteriaOperator res = ParsePower(lexer);
			// *, / and % share one level and apply left to right: 8 / 4 * 2 is (8 / 4) * 2.
			while (true) {
				if (lexer.MatchToken(Tokens.Asterisk)) {
					CriteriaOperator op = ParsePower(lexer);
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Mult, res, op);
				} else if (lexer.MatchToken(Tokens.Slash)) {
					CriteriaOperator op = ParsePower(lexer);
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Div, res, op);
				} else if (lexer.MatchToken(Tokens.Percent)) {
					CriteriaOperator op = ParsePower(lexer);
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Mod, res, op);
				} else
					break;
			}
			return res;
		}

		private CriteriaOperator ParsePower(Lexer lexer)
		{
			CriteriaOperator res = ParseOperand(lexer);
			while (true) {
				// ^ is also applied left to right: 2^3^2 is (2^3)^2, that is 64.
				if (lexer.MatchToken(Tokens.Caret)) {
					CriteriaOperator op = ParseOperand(lexer);
					res = new ClaBinaryOperator(EASTBinaryOperatorType.Pow, res, op);
				} else
					break;
			}
			return res;
		}

		private CriteriaOperator ParseOperand(Lexer lexer)
		{
			CriteriaOperator res		= null;
			// A bracketed group restarts at the lowest level, so any expression can appear inside,
			// and the closing bracket is required.
			if (lexer.MatchToken(Tokens.LeftBracket)) {
				res = ParseLogical(lexer);
				lexer.AssertToken(Tokens.RightBracket);
			} else if (lexer.MatchToken(Tokens.Identifier)) {
				Token tok            = lexer.MatchedToken;
				// An identifier followed by ( is a function call: f(a, b) reads a, matches the
				// comma, reads b, then requires the closing bracket, and f() has no operands. A
				// bare identifier becomes a property reference by name.
				if (lexer.MatchToken(Tokens.LeftBracket)) {
					ClaFunctionOperator func = new ClaFunctionOperator(tok.Text);
					while (!lexer.MatchToken(Tokens.RightBracket)) {
						func.Operands.Add(ParseLogical(lexer));
						if (!lexer.MatchToken(Tokens.Comma)) {
							lexer.AssertToken(Tokens.RightBracket);
							break;
						}
					}
					res = func;
				} else {
					res = new OperandProperty(tok.Text);
				}
			} else if (lexer.MatchToken(Tokens.Not)) {  
				// "not" takes one comparison, so "not a and b" parses as "(not a) and b"; a unary
				// "-" or "+" takes one operand, so "-a + b" is "(-a) + b".
				res = new ClaUnaryOperator(EASTUnaryOperatorType.Not, ParseComparison(lexer));
			} else if (lexer.MatchToken(Tokens.Minus)) {
				// Unary minus binds tighter than ^: -2^2 is (-2)^2, that is 4.
				res = new ClaUnaryOperator(EASTUnaryOperatorType.Minus, ParseOperand(lexer));
			} else if (lexer.MatchToken(Tokens.Plus)) {
				res = new ClaUnaryOperator(EASTUnaryOperatorType.Plus, ParseOperand(lexer));
			} else if (lexer.MatchToken(Tokens.String)) {
				res = new OperandValue(lexer.MatchedToken.Text);
			} else if (lexer.MatchToken(Tokens.IntNumber)) {
				int val;
				// A digit run too large for int is read as a decimal.
				if (int.TryParse(lexer.MatchedToken.Text, out val)) {
					res = new OperandValue(val);
				} else {
					res = new OperandValue(decimal.Parse(lexer.MatchedToken.Text, CultureInfo.InvariantCulture));
				}
			} else if (lexer.MatchToken(Tokens.RealNumber)) {
				double val;
				// The decimal separator is always ".", whatever the current culture.
				if (double.TryParse(lexer.MatchedToken.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out val)) {
					res = new OperandValue(val);
				}
			} else {
				// Every other token ends here, including end of input and keyword tokens such as
				// true, null or iif. ReportError throws, so this branch never returns null.
				lexer.ReportError();
			}
			return res;
		}
	}
}
