/*
 * Caches the multiples one to nine of a decimal's digit bytes. Row k-1 of data holds k times the
 * source and done[k-1] holds that row's byte length, where 0 means the row is not built yet.
 * length builds rows on demand from rows already built, and ADD adds a row into a STACKEDDECIMAL
 * at a byte offset.
 */
namespace Clarion.Driver
{
	public class MulTable
	{
		unsafe private byte** data = (byte**)mem.alloc(576);
		unsafe private byte* done = (byte*)mem.alloc(9);

		unsafe public MulTable(ref STACKEDDECIMAL dec)
		{
			// done[0] is set from the source value below, so clearing starts at 1. Each multiple
			// gets its own row of 64 bytes.
			for (int i = 1; i < 9; i++)
				done[i] = 0;
			for (int i = 0; i < 9; i++)
				data[i] = (byte*)mem.alloc(64);
			byte lo = dec.lo;
			byte count = (byte)(dec.hi - lo + 1);
			mem.cpy(data[0], &dec.value[lo], count);
			data[0][count] = 0;
			*done = count;
		}
		/// <summary>
		/// Row i comes from 1× plus (i-1)× if that row is ready, otherwise for even i by doubling
		/// (i/2)×, otherwise by multiplying 1× by i. For i = 4 with 3× ready, 1× and 3× are summed
		/// into row 3.
		/// </summary>
		unsafe public byte length(byte i)
		{
			byte len = done[i - 1];
			if (len != 0 || i == 1)
				return len;
			if (done[i - 2] != 0)
				return @add(0, (byte)(i - 2));
			if ((i & 1) == 0)
			{
				byte half = (byte)(i / 2 - 1);
				if (done[half] != 0)
					return @add(half, half);
			}
			return mul(0, i);
		}
		unsafe public byte* @get(byte i)
		{
			return data[i - 1];
		}
		/// <summary>
		/// top is the highest index written. A base of -2 with a 5-byte row drops 2 low bytes and
		/// writes indexes 0 to 2. A dirty of 129 means bcd is overwritten rather than added to.
		/// Otherwise a top above 62 returns 1, and bytes between hi and top are zeroed before
		/// adding.
		/// </summary>
		unsafe public byte ADD(ref STACKEDDECIMAL bcd, byte digit, sbyte @base)
		{
			byte len = length(digit);
			sbyte top = (sbyte)(@base + len - 1);
			if (top < 0)
				return 0;
			byte* src = @get(digit);
			if (@base < 0)
			{
				byte skip = (byte)(-@base);
				len -= skip;
				src += skip;
				@base = 0;
			}
			byte* dst = &bcd.value[@base];
			if (bcd.dirty == 129)
			{
				mem.cpy(dst, src, len);
				bcd.scale = -128;
				bcd.lo = (byte)@base;
			}
			else
			{
				if (top > 62)
					return 1;
				byte h = bcd.hi;
				if (h < top)
				{
					byte* p = &bcd.value[h];
					while (++h <= top)
						*++p = 0;
				}
				if (STACKEDDECIMAL_.addbytes(dst, src, len) != 0)
					top++;
			}
			bcd.hi = (byte)top;
			return 0;
		}
		unsafe private byte @add(byte op1, byte op2)
		{
			// The length comes from op2, which is never the smaller operand in calls from length.
			// A carry from addbytes adds one byte.
			byte len = done[op2];
			byte dst = (byte)(op1 + op2 + 1);
			if (STACKEDDECIMAL_.addbytes(data[dst], data[op1], data[op2], len) != 0)
				len++;
			done[dst] = len;
			return len;
		}
		unsafe private byte mul(byte one, byte i)
		{
			byte len = done[one];
			if (STACKEDDECIMAL_.mulbytes(data[i - 1], i, data[one], len) != 0)
				len++;
			done[i - 1] = len;
			return len;
		}
	}
}
