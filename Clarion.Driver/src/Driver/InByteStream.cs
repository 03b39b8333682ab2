/*
 * Reads a packed stream through a cursor that every read advances: single bytes, 4-byte words,
 * sign-and-length-coded integers, and zero-terminated strings returned in place.
 */
namespace Clarion.Driver
{
	// InByteStream
	/// <summary> Reads bytes, words and strings from a packed data stream.
	/// </summary>
	public struct InByteStream
	{
		public unsafe InByteStream(void *p)
		{
			this.s = (byte*)p;
		}

		public unsafe byte get_byte()
		{
			byte* current = s;
			s = current + 1;
			return *current;
		}

		public unsafe uint get_word()
		{
			uint	temp = *((uint*)s);
			s = s + 4;
			return temp;
		}

		public int get_sized()
		{
			// The low five bits start the value, bits 5-6 count the extra bytes appended high to
			// low, and bit 7 negates; 0x41 0x02 gives 258.
			byte b = get_byte();
			int v = b & 31;

			for(byte s = (byte)(((uint)b >> 5) & 3); s != 0; s--)
				v = (v << 8) | get_byte();
			if(0!=(b & 128))
				return -v;

			return v;
		}

		public unsafe sbyte* get_cstring()
		{
			sbyte* start = (sbyte*)(pointer());
			do {
			} while(0!=get_byte());
			return start;
		}

		public unsafe void *pointer()
		{
			return s;
		}

		private unsafe byte *s;
	}
}
