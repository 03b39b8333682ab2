/*
 * A single stored option value, readable and writable as raw bytes, as a signed or unsigned 32-bit
 * integer, or as a string. The string accessors take a flag to decrypt on read or to encrypt on
 * write.
 */
using System.Runtime.InteropServices;

namespace Clarion.ASL
{
	public interface IWinOptionEntry
	{
		bool IsString
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}

		byte[] Data
		{
			get;
			set;
		}

		int ValueL
		{
			get;
			set;
		}

		uint ValueUL
		{
			get;
			set;
		}

		/// <summary>
		/// Pass decrypt only for values stored with encrypt set in Store.
		/// </summary>
		string Value([MarshalAs(UnmanagedType.U1)] bool decrypt);

		void Store(string value, [MarshalAs(UnmanagedType.U1)] bool encrypt);
	}
}
