/*
 * Declares the interfaces that describe a file's fields, with their offsets and sizes, its keys
 * and their sort order, and views that project fields, join other files and can nest joins.
 */
using System.Collections;

namespace ClarionCompilerFile
{
	public interface IASTFileField
	{
		/// <summary>
		/// Through this interface, GetType returns a FieldType instead of the runtime Type that
		/// object.GetType gives.
		/// </summary>
		FieldType GetType();
		string GetLabel();
		string GetName();
		string GetPict();
		int GetLength();
		int GetPrecision();
		int[] GetDim();
		ICollection GetFields();
		int GetOffset();
		int GetRtlOffset();
		int GetGroupOffset();
		int GetElemSize();
		int GetSize();
	}
	public interface IASTFileKey
	{
		bool IsIndex();
		bool IsPrimary();
		bool IsOpt();
		bool IsDup();
		string GetLabel();
		string GetName();
		int[] GetFields();
		bool[] GetSortOrderDesc();
		int GetId();
		IASTFile GetFile();
		bool IsSortNoCase();
	}
	public interface IASTView
	{
		object GetPrimary();
		string GetFilter();
		string GetOrder();
		IASTViewProject GetProj();
		ICollection GetJoins();

		void RegisterFile(object oFile);
		void RegisterKey(IASTFileKey oKey);
	}
	public interface IASTViewJoin
	{
		IASTViewProject GetProj();
		object GetFile();
		IASTFileKey GetKey();
		int []GetFields();
		string GetExpr();
		/// <summary>
		/// Joins can hold further joins, just as a view does, so the join tree is as deep as the
		/// nesting.
		/// </summary>
		ICollection GetJoins();
		bool IsInner();
	}
	public interface IASTViewProject
	{
		int []GetFields();
	}
}
