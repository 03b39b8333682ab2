using System;

namespace Clarion.Driver
{
	/// <summary>	Routines for pretty printing clarion's
	/// self documentation.
	/// </summary>

	public struct TextPrinter
	{

		/// <summary> print_char ...</summary>
		/// <param name="c">  </param>
		public void print_char(sbyte c)
		{
		}

		/// <summary> print_newline ...</summary>
		public void print_newline()
		{
			// Line ends are written as CR then LF.
			print_char(13);
			print_char(10);
		}

		/// <summary> print_chars ...</summary>
		/// <param name="s">  </param>
		public void print_chars(System.String s)
		{
		}

		/// <summary> print_chars ...</summary>
		/// <param name="s">  </param>
		public unsafe void print_chars(sbyte* s)
		{
			for(; *s != 0; s++)
			{
				print_char(*s);
			}
		}

		/// <summary> print_chars ...</summary>
		/// <param name="c">  </param>
		/// <param name="n">  </param>
		public void print_chars(sbyte c, uint n)
		{
			for(; n != 0; n--)
			{
				print_char(c);
			}
		}

		/// <summary> print_number ...</summary>
		/// <param name="n">  </param>
		public void print_number(uint n)
		{
			if(n >= 10)
			{
				print_number(n / 10);
			}
			print_char((sbyte)(n % 10 + '0'));
		}
	}
}
