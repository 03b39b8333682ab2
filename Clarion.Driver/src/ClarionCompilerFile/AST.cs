using System;
using System.Collections;


namespace ClarionCompilerFile
{
    /// <summary>
    /// Field inside of FILE/QUEUE
    /// </summary>
    [Serializable]
    public enum FieldType
	{
		/// <summary>
		/// Marks the end of a group's field list rather than a data type.
		/// </summary>
		ENDGROUP=0,
// 
		BYTE	=	1,
		SHORT	=	2,
		USHORT	=	3,
		DATE	=	4,
		TIME	=	5,
		LONG	=	6,
		ULONG	=	7,
//
		SREAL	=	8,
		REAL	=	9,
		DECIMAL=	10,
		PDECIMAL=	11,
		SBYTE  =	12,
		BFLOAT4=	13,
		BFLOAT8=	14,
		ANY	=	15,
		SIGNED	=	16,
		UNSIGNED =	17,
//
		STRING =	18,
		CSTRING=	19,
		PSTRING=	20,
		MEMO   =	21,
//
		GROUP  =	22,
		CLASS  =	23,	
		LIKE   =	24,	
		/// <summary>
		/// Values are fixed codes, so gaps such as 25, 28 and 30 must not be reused for other
		/// meanings.
		/// </summary>
		QUEUE  =	26,	
		BLOB   =	27,	
		PICTURE=	29,	
// 
		TYPE   =	31,	// QMap extension
		FILE   =	32,
		KEY    =	33,
		WINDOW =	36,
		VIEW   =	37,
		BSTRING = 42,
		ASTRING = 43,
		REPORT  = 47,

        /// <summary>
        /// Negative value is outside the compiler's code range and marks a combined date and time
        /// field.
        /// </summary>
        DATE_TIME   = -1

	}

	/// <summary>
	/// File entry
	/// </summary>
	public interface IASTFile
	{
		string GetLabel();
		string GetDriverName();
		string GetDriverString();
		string GetName();
		string GetOwner();
		string GetPre();
        IASTFileField GetRecord();
		ICollection GetKeys();
		ICollection GetBlobs();

		bool IsCreate();
		bool IsReclaim();
		bool IsEncrypt();
		bool IsBindable();
		bool IsThread();
		bool IsOem();
	}


	/// <summary>
	/// Blob entry
	/// </summary>
	public interface IASTFileBlob
	{
		bool IsMemo();
		int GetLength();
		bool IsBinary();

		string GetLabel();
		string GetName();
	}

	/// <summary>
	/// Contains info about a field
	/// </summary>
	public interface IASTFileField
	{
		ClarionCompilerFile.FieldType GetType();
		string GetLabel();
		string GetName();
		string GetPict();

		int GetLength();
		int GetPrecision();
		/// <summary>
		/// At most three dimensions are returned.
		/// </summary>
		int[] GetDim(); // max of 3 per what the compiler reqs

		ICollection GetFields(); // IASTFileField

		/// <summary>
		/// Several offsets exist because a field is placed relative to the record, the runtime
		/// layout and its enclosing group.
		/// </summary>
		int GetOffset();
		int GetRtlOffset();
		int GetGroupOffset();
		int GetElemSize();
		int GetSize();
	}

	/// <summary>
	/// Contains info about a key
	/// </summary>
	public interface IASTFileKey
	{
		bool IsIndex();
		bool IsPrimary();
		bool IsOpt();
		bool IsDup();
		bool IsSortNoCase();

		string GetLabel();
		string GetName();

		/// <summary>
		/// Field indexes, paired by position with the flags from GetSortOrderDesc.
		/// </summary>
		int[] GetFields();
		bool[] GetSortOrderDesc();

		int GetId();

		/// <summary>
		/// Lets a key reach its root file and from there the record fields it refers to.
		/// </summary>
		IASTFile GetFile(); // needed so we can get root file to get down to fields of subkey 
	}

	/// <summary>
	/// Contains info about different views
	/// </summary>
	public interface IASTView
	{
		/// <summary>
		/// Returned as object because the primary may be a file or another entity registered by
		/// RegisterFile.
		/// </summary>
		object GetPrimary();
		string GetFilter();
		string GetOrder();

		IASTViewProject GetProj(); 
		ICollection GetJoins(); // IASTViewJoin

		void RegisterFile(object oFile);
		void RegisterKey(IASTFileKey oKey);
	}

	/// <summary>
	/// Contains info about PROJECT entries in view statements
	/// </summary>
	public interface IASTViewProject
	{
		int[] GetFields();
	}

	/// <summary>
	/// Contains info about JOIN entries in view statements
	/// </summary>
	public interface IASTViewJoin
	{
		IASTViewProject GetProj();

		object GetFile();
		IASTFileKey GetKey();
		int[] GetFields();
		string GetExpr();

		ICollection GetJoins(); // IASTViewJoin

		/// <summary>
		/// False means the join is an outer join.
		/// </summary>
		bool IsInner(); // otherwise its LEFT/RIGHT outer
	}


}
