using System;
using System.Linq.Data.Query;

using System.Linq.Expressions;
using LINQToFileProvider.Translators;

namespace LINQToFileProvider.Language
{
    /// <summary>
    /// Describes a class that defines the syntax and rules of a query language
    /// </summary>
    abstract class QueryLanguage
    {
        /// <summary>
        /// Encloses a potentially unsafe identifier name in delimiters, so that generated query text
        /// can correctly describe query language formats (e.g. SQL "Order Details" versus [Order Details]
        /// </summary>
        /// <param name="name">an unquoted identifier name</param>
        /// <returns>The name as a quoted string</returns>
        public virtual string Quote(string name)
        {
            // Names are returned unquoted.
            return name;
        }

        /// <summary>
        /// Gets a value indicating whether type is treated as a scalar value by the query language
        /// </summary>
        public virtual bool IsScalar(Type type)
        {
            // Nullable types are unwrapped first, so int? counts as scalar like int.
            type = TypeHelper.GetNonNullableType(type);
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Empty:          return false; // null
                case TypeCode.Object:         return type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(decimal) || type == typeof(Guid) || type == typeof(byte[]);
                case TypeCode.DBNull:         return false;
                // Primitives, enums and string fall here.
                default:                      return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the expression can be a column within the query language
        /// </summary>
        public virtual bool CanBeColumn(Expression expression)
        {
            // Anything else, such as a constant or a member access, is not a column.
            switch (expression.NodeType)
            {
                case (ExpressionType)DbExpressionType.Column:
                case (ExpressionType)DbExpressionType.ScalarSubquery:
                case (ExpressionType)DbExpressionType.Function:
                case (ExpressionType)DbExpressionType.AggregateSubquery:
                case (ExpressionType)DbExpressionType.Aggregate:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Performs the translations that are customary for this kind of query language such as 
        /// conversion into language specific nodes, etc.
        /// </summary>
        public virtual Expression Translate(Expression expression)
        {
            // remove redundant layers
            expression = UnusedColumnRemover.Remove(expression);
            // Each pass works on the result of the previous one.
            expression = RedundantColumnRemover.Remove(expression);
            expression = RedundantSubqueryRemover.Remove(expression);

            return expression;
        }

        /// <summary>
        /// Gets a placeholder text standing for the query expression
        /// </summary>
        public virtual string Format(Expression expression)
        {
            // Returns fixed placeholder text, not the query.
            return "Query text";
        }

        /// <summary>
        /// Parameterizes the query expression by identifying constant expressions that need
        /// to turned into parameter lookups
        /// </summary>
        public virtual Expression Parameterize(Expression expression)
        {
            return Parameterizer.Parameterize(expression);
        }
    }

    /// <summary>
    /// A custom query language that also treats the Clarion field types
    /// (string, decimal, time, date, key) as scalar values
    /// </summary>
    class ClaQueryLanguage : QueryLanguage
    {
        /// <summary>
        /// Gets a value indicating whether type is treated as a scalar value by the query language
        /// </summary>
        public override bool IsScalar(Type type)
        {
            // The base list is repeated here rather than reused, so a type added to
            // QueryLanguage.IsScalar must also be added here.
            type = TypeHelper.GetNonNullableType(type);
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Empty:          return false; // null
                // The Clarion field types are added to the base list.
                case TypeCode.Object:         return type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(decimal) || type == typeof(Guid) || type == typeof(byte[])
                                                              || type == typeof(Clarion.ClaString) || type == typeof(Clarion.ClaDecimal) || type == typeof(Clarion.ClaTime) || type == typeof(Clarion.ClaDate) || type == typeof(Clarion.CKey);
                case TypeCode.DBNull:         return false;
                default:                      return true;
            }
        }
    }
}
