/*
 * Describes a file driver's identity and capabilities. Callers use it to check which field types,
 * key types, key attributes and file attributes the driver supports, and which count and size
 * limits apply, before building a file definition. FileAttribute names the file-level options that
 * Supports and the parameterless GetSupportedAttributes deal with.
 */
using System;
using System.Runtime.InteropServices;
using ClarionCompilerFile;
using KeyType = DorbeVo.DataDictionary.Design.KeyType;

namespace Clarion.ASL
{
	/// <summary>
	/// Values run from Create at 0 to Locale at 6 in declaration order.
	/// </summary>
	public enum FileAttribute
	{
		Create,
		Owner,
		Encrypt,
		Reclaim,
		OEM,
		SQL,
		Locale,
		/// <summary>
		/// The uppercase names are aliases sharing the values of their mixed-case counterparts, so
		/// a switch can't list OWNER and Owner as separate cases.
		/// </summary>
		OWNER = Owner,
		ENCRYPT = Encrypt,
		RECLAIM = Reclaim,
		LOCALE = Locale
	}

	public interface IASLFileDriver : IDisposable
	{
		string Name
		{
			get;
		}

		string Description
		{
			get;
		}

		string Extensions
		{
			get;
		}

		string ExtensionName
		{
			get;
		}

		string Id
		{
			get;
		}

		string DLLName
		{
			get;
		}

		string LibName
		{
			get;
		}

		string DSI
		{
			get;
		}

		bool CanImport
		{
			// U1 marshals each bool as a single byte for native callers, here and on every bool
			// member below.
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		bool HasDriverStringBuilder
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		/// <summary>
		/// The driver string is passed by reference so the dialog can return an edited value in the
		/// same variable.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool ShowDriverStringDialog(ref string driverString);

		[return: MarshalAs(UnmanagedType.U1)]
		bool Supports(FieldType type);

		/// <summary>
		/// The Supports overloads are chosen by argument type: field type, key type with attribute,
		/// key type alone, or file attribute.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool Supports(KeyType type, KeyAttribute attr);

		[return: MarshalAs(UnmanagedType.U1)]
		bool Supports(KeyType type);

		[return: MarshalAs(UnmanagedType.U1)]
		bool Supports(FileAttribute attr);

		/// <summary>
		/// With a key type, this lists key attributes; the overload without arguments lists file
		/// attributes instead.
		/// </summary>
		KeyAttribute[] GetSupportedAttributes(KeyType type);

		FileAttribute[] GetSupportedAttributes();

		bool IsSQLDriver
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		KeyType[] GetSupportedKeyTypes();

		short MaxKeys
		{
			get;
		}

		bool SupportsBinaryMemos
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		short MaxMemos
		{
			get;
		}

		FieldType[] GetSupportedDataTypes();

		int MaxSize(FieldType type);

		uint MaxRecordLength
		{
			get;
		}

		uint MaxDims
		{
			get;
		}
	}
}
