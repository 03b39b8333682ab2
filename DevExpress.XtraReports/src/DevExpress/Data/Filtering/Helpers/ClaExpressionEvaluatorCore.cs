/*
 * Evaluate stores the context in a field and then hands the tree to Accept, so each Visit overload
 * recurses into its operands and reads names through that stored context. Values pass between
 * visits as plain objects and are coerced where needed by ToNumber, ToText and IsTrue, with
 * arithmetic always giving a decimal. A function call looks its name up in a static table that is
 * built once on first use and shared by every instance. It then converts each evaluated argument
 * to the chosen overload's parameter types and invokes the method by reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using ClarionCompiler.AST;
using DevExpress.XtraReports.UI;

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>
    /// Evaluates a parsed report expression against the row of an evaluator context. Names are read
    /// from the row, then from the report's parameters; functions are the runtime's procedures
    /// (Clarion.RTLProcs) marked Evaluatable or ReportWriterFun, the overload chosen by the argument types. A value is true when it is a
    /// non-zero number or a non-blank string.
    /// </summary>
    public class ClaExpressionEvaluatorCore : IClaCriteriaVisitor
    {
        /// <summary>
        /// Only affects Compare's string fallback, choosing between Ordinal and OrdinalIgnoreCase.
        /// </summary>
        private readonly bool caseSensitive;
        private EvaluatorContext context;
        /// <summary>
        /// Keyed by upper-cased procedure name; static, so it is filled once by Procedures and then
        /// shared by all instances.
        /// </summary>
        private static Dictionary<string, ProcedureList> procedures;

        public ClaExpressionEvaluatorCore(bool caseSensitive)
        {
            this.caseSensitive = caseSensitive;
        }

        public XtraReport Report { get; set; }

        public object Evaluate(EvaluatorContext evaluatorContext, CriteriaOperator criteria)
        {
            // Visit(OperandProperty) reads row values through this field during the recursion, so
            // it has to be set before Accept runs.
            context = evaluatorContext;
            return criteria == null ? null : criteria.Accept(this);
        }

        public bool Fit(EvaluatorContext evaluatorContext, CriteriaOperator criteria)
        {
            // A null criteria means there is no filter, so every row fits.
            return criteria == null || IsTrue(Evaluate(evaluatorContext, criteria));
        }

        public object Visit(OperandValue theOperand)
        {
            return theOperand.Value;
        }

        public object Visit(OperandProperty theOperand)
        {
            string name = theOperand.PropertyName;
            if (Report != null)
            {
                // Parameters are matched ignoring case and are checked before the row, so a
                // parameter named like a column hides that column.
                foreach (DevExpress.XtraReports.Parameters.Parameter p in Report.Parameters)
                    if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                        return p.Value;
            }
            object value = context.GetPropertyValue(name);
            // a DATE or TIME field's column holds a DateTime (a TIME on the first day): it reads as the runtime's number
            if (value is DateTime)
                return ((DateTime)value).Year == 1 ? (int)new Clarion.ClaTime((DateTime)value) : (int)new Clarion.ClaDate((DateTime)value);
            // DBNull becomes null, which the helpers read as 0, as "" or as false.
            return value == DBNull.Value ? null : value;
        }

        public object Visit(ClaUnaryOperator theOperator)
        {
            object value = theOperator.Operand.Accept(this);
            switch (theOperator.OperatorType)
            {
                case EASTUnaryOperatorType.Not:
                    // Not always yields a bool; the default case (unary plus) only coerces, e.g.
                    // +" 12" gives 12m.
                    return !IsTrue(value);
                case EASTUnaryOperatorType.Minus:
                    return -ToNumber(value);
                default:
                    return ToNumber(value);
            }
        }

        public object Visit(ClaBinaryOperator theOperator)
        {
            EASTBinaryOperatorType op = theOperator.OperatorType;
            object left = theOperator.Left.Accept(this);
            // And and Or stop early: with 0 AND f(), f is never evaluated. When the right side is
            // needed, its truth alone is the result.
            if (op == EASTBinaryOperatorType.And && !IsTrue(left))
                return false;
            if (op == EASTBinaryOperatorType.Or && IsTrue(left))
                return true;
            object right = theOperator.Right.Accept(this);
            switch (op)
            {
                case EASTBinaryOperatorType.And:
                case EASTBinaryOperatorType.Or:
                    return IsTrue(right);
                case EASTBinaryOperatorType.Concat:
                    // Booleans concatenate as "1"/"0" and null as "", e.g. TRUE & 'x' gives "1x".
                    return ToText(left) + ToText(right);
                case EASTBinaryOperatorType.Add:
                    return ToNumber(left) + ToNumber(right);
                case EASTBinaryOperatorType.Sub:
                    return ToNumber(left) - ToNumber(right);
                case EASTBinaryOperatorType.Mult:
                    return ToNumber(left) * ToNumber(right);
                case EASTBinaryOperatorType.Div:
                    // Decimal division, so a zero divisor throws DivideByZeroException instead of
                    // giving infinity; Mod behaves the same way.
                    return ToNumber(left) / ToNumber(right);
                case EASTBinaryOperatorType.Mod:
                    return ToNumber(left) % ToNumber(right);
                case EASTBinaryOperatorType.Pow:
                    // Pow is computed in double. A result that a decimal cannot hold, e.g. a NaN
                    // from (-8)^0.5, throws OverflowException on the cast.
                    return (decimal)Math.Pow((double)ToNumber(left), (double)ToNumber(right));
                case EASTBinaryOperatorType.Eq:
                    return Compare(left, right) == 0;
                case EASTBinaryOperatorType.Ne:
                    return Compare(left, right) != 0;
                case EASTBinaryOperatorType.Lt:
                    return Compare(left, right) < 0;
                case EASTBinaryOperatorType.Le:
                    return Compare(left, right) <= 0;
                case EASTBinaryOperatorType.Gt:
                    return Compare(left, right) > 0;
                case EASTBinaryOperatorType.Ge:
                    return Compare(left, right) >= 0;
            }
            // Reached only for operator types the switch does not list.
            throw new InvalidOperationException("Unknown operator " + op);
        }

        public object Visit(ClaFunctionOperator theOperator)
        {
            // All arguments are evaluated first, left to right, before any overload is picked.
            object[] args = new object[theOperator.Operands.Count];
            for (int i = 0; i < args.Length; i++)
                args[i] = theOperator.Operands[i].Accept(this);
            ProcedureList list;
            // Upper-casing matches the keys built in Procedures, so procedure names are
            // case-insensitive.
            if (!Procedures.TryGetValue(theOperator.Name.ToUpperInvariant(), out list))
                throw new InvalidOperationException("Unknown procedure " + theOperator.Name);
            MethodInfo method = list.ResolveOverloaded(args);
            ParameterInfo[] parms = method.GetParameters();
            object[] callArgs = new object[parms.Length];
            for (int i = 0; i < parms.Length; i++)
            {
                // Such a parameter gathers every argument from position i onward into an array of
                // its element type. With one fixed parameter and four arguments the array holds
                // three; Math.Max keeps the length at 0 when no arguments are left over.
                if (ProcedureList.IsParams(parms[i]))
                {
                    Type element = parms[i].ParameterType.GetElementType();
                    Array rest = Array.CreateInstance(element, Math.Max(0, args.Length - i));
                    for (int j = i; j < args.Length; j++)
                        rest.SetValue(ConvertTo(args[j], element), j - i);
                    callArgs[i] = rest;
                }
                else
                    callArgs[i] = ConvertTo(args[i], parms[i].ParameterType);
            }
            // The target is null because only static methods are collected.
            return method.Invoke(null, callArgs);
        }

        private static Dictionary<string, ProcedureList> Procedures
        {
            get
            {
                // The map is assigned only once it is complete, so a reader never sees a partly
                // filled table.
                if (procedures == null)
                {
                    Dictionary<string, ProcedureList> map = new Dictionary<string, ProcedureList>();
                    foreach (MethodInfo m in typeof(Clarion.RTLProcs).GetMethods(BindingFlags.Public | BindingFlags.Static))
                    {
                        // Public static methods without either attribute cannot be called from an
                        // expression.
                        if (!m.IsDefined(typeof(Clarion.EvaluatableAttribute), false) && !m.IsDefined(typeof(Clarion.ReportWriterFunAttribute), false))
                            continue;
                        ProcedureList list;
                        // Overloads share one list under the upper-cased name.
                        if (!map.TryGetValue(m.Name.ToUpperInvariant(), out list))
                            map[m.Name.ToUpperInvariant()] = list = new ProcedureList();
                        list.Add(m);
                    }
                    procedures = map;
                }
                return procedures;
            }
        }

        private static object ConvertTo(object value, Type type)
        {
            // Null and values that already fit pass through unchanged; object parameters receive
            // the raw value.
            if (value == null || type.IsInstanceOfType(value) || type == typeof(object))
                return value;
            if (type == typeof(string))
                return ToText(value);
            if (type == typeof(bool))
                return IsTrue(value);
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt32(value, CultureInfo.InvariantCulture));
            // Text is first read as a number, so " 12.7" reaches an int parameter as 13 and
            // unreadable text as 0.
            return Convert.ChangeType(value is string ? ToNumber(value) : value, type, CultureInfo.InvariantCulture);
        }

        private static bool IsNumber(object value)
        {
            // Bool counts as a number, so Compare orders true as 1 and false as 0.
            return value is int || value is long || value is short || value is byte || value is double || value is float || value is decimal || value is bool;
        }

        private static decimal ToNumber(object value)
        {
            if (value == null)
                return 0;
            if (value is bool)
                return (bool)value ? 1 : 0;
            if (IsNumber(value))
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            decimal d;
            // NumberStyles.Float allows a sign, a decimal point and an exponent: " 1e3" gives
            // 1000. Text that does not parse gives 0.
            return decimal.TryParse(value.ToString().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        private static string ToText(object value)
        {
            if (value == null)
                return "";
            if (value is bool)
                return (bool)value ? "1" : "0";
            // The invariant culture keeps '.' as the decimal separator whatever the machine's
            // locale.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static bool IsTrue(object value)
        {
            if (value == null)
                return false;
            // For text only blankness counts, so the string "0" is true while the number 0 is
            // false.
            if (value is string)
                return ((string)value).Trim().Length != 0;
            return ToNumber(value) != 0;
        }

        /// <summary>
        /// Numbers compare as numbers; otherwise both sides compare as strings, trailing blanks
        /// ignored, case ignored unless the evaluator is case sensitive.
        /// </summary>
        private int Compare(object left, object right)
        {
            // When both sides are numbers or null, they compare numerically, with null taken as 0.
            if ((IsNumber(left) || left == null) && (IsNumber(right) || right == null))
                return ToNumber(left).CompareTo(ToNumber(right));
            // When one side is a number and the other is text, they compare numerically only if
            // both parse. For example, 5 against "10" is less, whereas as strings "5" sorts after
            // "10"; 5 against "abc" falls through to the string comparison.
            if (IsNumber(left) || IsNumber(right))
            {
                decimal l, r;
                if (decimal.TryParse(ToText(left).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out l) &&
                    decimal.TryParse(ToText(right).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out r))
                    return l.CompareTo(r);
            }
            // Only trailing blanks are dropped, so "abc  " equals "abc" but " abc" does not.
            return string.Compare(ToText(left).TrimEnd(), ToText(right).TrimEnd(), caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }
    }
}
