/*
 * Builds compiled expression-tree delegates that combine two values of type T, and uses them to
 * fold a FileQueryReader into one Sum, Min, Max, Count or Average result. Each aggregate advances
 * the reader with Read until it returns false and calls the supplied function once per row, so
 * that function must read from the row the reader currently holds. Sum, Min, Max and Count start
 * from default(T), which is also what they return for an empty reader.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using Clarion;

using LINQToFileProvider.Data;
using LINQToFileProvider.Utilities;

namespace LINQToFileProvider.Language
{
	/// <summary>
	/// Contains methods for the work with aggregate statements.
	/// </summary>
	internal class FileQueryAggregators
	{
		///<summary>
		/// Creates aggregation function by type of aggregate statement.
		///</summary>
		///<param name="type">Type of aggregate statement.</param>
		///<returns>Delegate that represents aggregation function.</returns>
		internal static Func<T, T, T> CreateAggregate<T>(AggregateType type)
		{
			//create aggregation function
			ParameterExpression left = Expression.Parameter(typeof(T), "lsp");
			ParameterExpression right = Expression.Parameter(typeof(T), "rsp");

			Expression<Func<T, T, T>> function = null;
			// Count and Sum share Expression.Add, so T needs an addition operator; Expression.Add
			// throws InvalidOperationException while building for a type without one.
			switch (type)
			{
				case AggregateType.Count:
				case AggregateType.Sum:
					//concat left and right argumets with sum function
					function = Expression.Lambda<Func<T, T, T>>(Expression.Add(left, right), new ParameterExpression[] {left, right});
					break;
				case AggregateType.Min:
				case AggregateType.Max:
					//create a binary '<' expression, used by both Min and Max
					Expression o;
					// ClaTime and ClaDate are compared through FileUtils.LessThanClaDateTime,
					// closed over T, instead of a built-in '<' operator.
					if (typeof(T) == typeof(ClaTime) || typeof(T) == typeof(ClaDate))
					{
						o = Expression.LessThan(left, right, false, typeof(FileUtils).GetMethod("LessThanClaDateTime").MakeGenericMethod(typeof(T)));
					}
					else
					{
						o = Expression.LessThan(left, right);
					}
					
					// Min keeps left when left < right and Max keeps right then: for 3 and 5 the
					// test is true, so Min gives 3 and Max gives 5.
					Expression t = type == AggregateType.Min ? Expression.Condition(o, left, right) : Expression.Condition(o, right, left);
					function = Expression.Lambda<Func<T, T, T>>(t, new ParameterExpression[] {left, right});
					break;
				default:
					throw new NotSupportedException("Aggregate type '" + type + "' is not supported");
			}
			return function.Compile();
		}

		/// <summary>
		/// Gets 1 converted to type specified
		/// </summary>
		/// <typeparam name="T">Type to convert to</typeparam>
		internal static Func<T> GetI<T>()
		{
			// The int constant 1 is converted to T, so T needs a conversion from int.
			Expression<Func<T>> toBeCounted =
				Expression.Lambda<Func<T>>(Expression.Convert(Expression.Constant(1), typeof(T)), new ParameterExpression[] {});
			return toBeCounted.Compile();
		}

		public static T Sum<T>(FileQueryReader reader, Func<T> func)
		{
			T sum = default(T);
			
			Func<T, T, T> totalPlus = CreateAggregate<T>(AggregateType.Sum);

			while (reader.Read())
			{
				sum = totalPlus(sum, func());
			}
			
			return sum;
		}

		private static T MinMax<T>(FileQueryReader reader, Func<T> func, AggregateType type)
		{
			T minMax = default(T);
			
			Func<T, T, T> minOrMax = CreateAggregate<T>(type);
			
			// The first row seeds the result directly, so a default(T) of zero never takes part in
			// the comparison: for rows 4, 2, 7 Min goes 4, then 2, then stays 2.
			int minMaxInit = 0;
			while (reader.Read())
			{
				minMax = minMaxInit == 0 ? func() : minOrMax(minMax, func());
				minMaxInit++;
			}
			
			return minMax;
		}
		
		public static T Max<T>(FileQueryReader reader, Func<T> func)
		{
			return MinMax(reader, func, AggregateType.Max);
		}
		
		public static T Min<T>(FileQueryReader reader, Func<T> func)
		{
			return MinMax(reader, func, AggregateType.Min);
		}

		public static T Count<T>(FileQueryReader reader, Func<bool> func)
		{
			T count = default(T);			
			Func<T, T, T> countPlus = CreateAggregate<T>(AggregateType.Count);

			Func<T> getI = GetI<T>();
			// The converted 1 is computed once and added for each row where func returns true.
			T countedValue = getI();
			
			while (reader.Read())
			{
				if (func())
				{
					count = countPlus(count, countedValue);
				}
			}
			
			return count;
		}
		
		public static U Average<T,U>(FileQueryReader reader, Func<T> func)
		{
			// Sum and row count are both kept as T and converted to U only for the final division:
			// rows 2, 3, 7 give 12 and 3, so 4 when U is double.
			T sum = default(T);
			T count = default(T);

			Func<T, T, T> totalPlus = CreateAggregate<T>(AggregateType.Sum);
			
			ParameterExpression left = Expression.Parameter(typeof(T), "lsp");
			ParameterExpression right = Expression.Parameter(typeof(T), "rsp");
			Expression<Func<T, T, U>> avgFunction =
				Expression.Lambda<Func<T, T, U>>(Expression.Divide(Expression.Convert(left, typeof(U)), Expression.Convert(right, typeof(U))), left, right);

			Func<T> getI = GetI<T>();
			T countedValue = getI();
			
			Func<T,T,U> avgCompiled = avgFunction.Compile();

			while (reader.Read())
			{
				sum = totalPlus(sum, func());
				count = totalPlus(count, countedValue);
			}
			
			return avgCompiled(sum, count);
		}

		public static T Aggregate<T>(string methodName)
		{
			return default(T);
		}
	}
}
