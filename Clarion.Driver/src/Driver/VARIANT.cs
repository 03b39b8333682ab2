/*
 * Models a 20-byte COM-style VARIANT: a type tag, three reserved words, and a union of value
 * fields that all start at byte 8. @new and delete go through VARIANT_, which reserves
 * sizeof(VARIANT) bytes and exposes them as a VARIANT pointer.
 */
namespace Clarion.Driver
{
	using Clarion;
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Explicit, Size = 20)]
	public partial struct VARIANT
	{
		public unsafe static VARIANT* @new()
		{
			return new VARIANT_().@_;
		}

		public void delete()
		{
			this.That.delete();
		}

		#region partial struct VARIANT

		private unsafe VARIANT_ That => (VARIANT_)__Cla_Class.This((ulong)(@_));

		#endregion

		#region Fields

		/// <summary>
		/// vt records which overlapping field at offset 8 holds the value. Writing any one of those
		/// fields overwrites the others.
		/// </summary>
		[FieldOffset(0)] public ushort vt;
		[FieldOffset(2)] public ushort wReserved1;
		[FieldOffset(4)] public ushort wReserved2;
		[FieldOffset(6)] public ushort wReserved3;
		[FieldOffset(8)] public int lVal;
		[FieldOffset(8)] public double dblVal;
		/// <summary>Pointer to the actual data</summary>
		[FieldOffset(8)] public unsafe void* byref;
		/// <summary>Pointer to an IUnknown or IDispatch</summary>
		[FieldOffset(8)] public unsafe void* punkVal;
		/// <summary>String in ushort format</summary>
		[FieldOffset(8)] public unsafe ushort* bstrVal;
		[FieldOffset(8)] public float fltVal;
		[FieldOffset(8)] public byte bVal;
		[FieldOffset(8)] public short iVal;
		#endregion
	}

	public class VARIANT_ : __Cla_Class
	{
		public unsafe VARIANT_()
		{
			this.@const(sizeof(VARIANT));
		}

		#region Instance of VARIANT_

		public unsafe VARIANT* @_ => (VARIANT*)(an);

		#endregion
	}
}
