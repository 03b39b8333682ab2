namespace Clarion.Driver
{

	public class Wsl : __Cla_Class
	{
		/// <summary>
		/// Parses an optionally signed integer. A trailing H, B or O selects
		/// hexadecimal, binary or octal; otherwise the number is decimal.
		/// Returns 0 when the text holds no valid number.
		/// </summary>
		/// <param name="str">text to parse</param>
		public static unsafe int StrToLong(sbyte* str)
		{
			bool negative = false;
			sbyte* p = str;
			if(*p == '-')
			{
				p++;
				negative = true;
			}
			sbyte* start = p;
			while(char.IsDigit((char)*p) || char.IsLetter((char)*p))
				p++;
			// Empty text or a lone "-" gives 0.
			if(p == start)
				return 0;

			int radix = 10;
			sbyte* last = p - 1;
			switch((char)*last)
			{
				case 'H':
				case 'h':
					radix = 16;
					break;
				case 'B':
				case 'b':
					radix = 2;
					break;
				case 'O':
				case 'o':
					radix = 8;
					break;
				default:
					// No radix suffix: the loop must include the last character, so the end marker
					// moves one past it.
					last = p;
					break;
			}

			int result = 0;
			for(sbyte* q = start; q != last; q++)
			{
				sbyte c = (sbyte)char.ToUpper((char)*q);
				int digit = c >= 'A' ? c - 'A' + 10 : c - '0';
				if(digit < 0 || digit >= radix)
					return 0;
				// No overflow check; large values wrap silently.
				result = result * radix + digit;
			}
			return negative ? -result : result;
		}

		public static unsafe void InitAssociation(sbyte* epoch)
		{
            throw new System.ApplicationException("The method is not implemented.");
		}
	}
}
