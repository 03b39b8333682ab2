/*
 * Extension helpers that convert Clarion runtime values to and from .NET types: 16-byte BLOB
 * strings and Guid, bool and byte, and Clarion date and time pairs to DateTime. Both nullGuid and
 * ClaString.Empty map to Guid.Empty.
 */
using System;
using Clarion;

namespace DorbeVo.DataDictionary
{
	internal static class Convert
	{
		internal static readonly ClaString nullGuid;
		static Convert()
		{
			byte[] b = new byte[16];
			nullGuid = new ClaString(b, ClaString.EStringKind.BLOB);
		}
		
		internal static bool IsNullGuid(ClaString str)
		{
			if (str.Equals(nullGuid))
				return true;
			if (str.Equals(ClaString.Empty))
				return true;
			return false;
		}
		
		internal static Guid ToGuid(this ClaString str)
		{
			if (str.Equals(nullGuid))
				return Guid.Empty;
			if (str.Equals(ClaString.Empty))
				return Guid.Empty;
			return new Guid(str.GetBytes());
		}
		
		internal static ClaString ToClaString(this Guid g)
		{
			ClaString d =  null;
			// An empty Guid becomes new ClaString(16) instead of a BLOB built from its bytes.
			if(g == Guid.Empty)
				d = new ClaString(16);
			else
				d = new ClaString(g.ToByteArray(),ClaString.EStringKind.BLOB);
			return d;
		}
		
		
		internal static ClaString ToClaString(this string s)
		{
				ClaString n = new ClaString(s ?? "");
				return n;
		}
		
		internal static bool ToBool(ClaString str)
		{ 
			return RTLSupport.CastStringToBool(str);
		}
		
		internal static bool ToBool(byte b)
		{
			if (b == 0) 
				return false;  
			else 
				return true;
		}
		
		internal static byte ToByte(bool b)
		{
			if(b == false) 
				return 0;
			else 
				return 1;
		}
		
		internal static DateTime ToDateTime(ClaDate date)
		{
			return ToDateTime(date, new ClaTime(0));
		}
		
		internal static DateTime ToDateTime(this ClaDate date, ClaTime time)
		{
			// A zero date returns DateTime.MinValue, and the time is not used.
			if(date == 0)
				return DateTime.MinValue;
			// The time is split from hundredths of a second. For example, 4532550 gives hh = 12
			// (4320000), then 212550 left gives mm = 35, then 2550 left gives ss = 25, and 4532550
			// mod 100 = 50 is passed as the last DateTime argument.
			int hh = time/360000;
			int mm = (time -(hh*100*60*60))/6000;
			int ss = (time - (hh*100*60*60) - (mm*6000))/100;
			return new DateTime(RTLProcs.YEAR(date), RTLProcs.MONTH(date), RTLProcs.DAY(date),hh,mm,ss,RTLSupport.Modulus(time,100));
		}
	}
}
