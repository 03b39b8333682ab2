using SCM=System.ComponentModel;
using EXP=System.Reflection;
using System.Runtime.InteropServices;
using STI=System.Text;



namespace Clarion.Driver
{
#region References
#endregion


	/// <summary>
	/// Numbering matters: values below ft_rtl_last are runtime-library functions and extensions
	/// start at 100, so new RTL entries must go before ft_rtl_last and must stay below 100.
	/// </summary>
	public enum func_type
	{
 ft_user=0,                 // at func_eval
 ft_memory,                 // allocate space
 ft_sub,                    // subroutine within function
 ft_instring,               // find substring within a string
 ft_clip,                   // remove trailing spaces in string.
	
// Function names with constant parameters: Evaluate all constant parameters now, and fold
 ft_all     ,ft_center     ,ft_chr         ,ft_deformat    ,ft_format
 ,ft_left     ,ft_len         ,ft_lower       ,ft_numeric    
 ,ft_right    ,ft_upper       ,ft_val
// Function names with constant integer parameters: Evaluate all constant parameters now, and fold
 ,ft_abs      ,ft_inrange     ,ft_int         ,ft_loge        ,ft_log10    
 ,ft_random   ,ft_round       ,ft_sqrt    
 ,ft_sin      ,ft_cos         ,ft_tan         ,ft_asin        ,ft_acos     
 ,ft_atan     ,ft_band        ,ft_bor         ,ft_bxor        ,ft_bshift     
// Function names with pointer parameters: Mark subnode as fold level or none depending...
// But try to fold this one level down with!
 ,ft_today    ,ft_clock       ,ft_date        ,ft_day         ,ft_month  
 ,ft_year     ,ft_age         

// Function names with known implementation
                                // Use knowledge to fold ...
 ,ft_choose   ,ft_inlist      ,ft_getini      ,ft_match       ,ft_null 
 ,ft_sql      ,ft_strpos

// Function names with file-path handling
 ,ft_path, ft_longpath, ft_shortpath
 
// Function names to support File Drivers
 ,ft_quote, ft_unquote

// Just to mark the end of the RTL functions
 ,ft_rtl_last

// General Clarion Extensions Functions that can be defined outside of the RTL
 ,ft_gen_first = 100
	
 ,ft_instance = ft_gen_first // instanceOf(anInstance, aClass)
 ,ft_items    // items(listString)
 ,ft_extract

 ,ft_separator    
 ,ft_exists   
 ,ft_fileexists
 ,ft_replace      // takes: (cstring, cstring_1, cstring_2) or (cstring, regexp, cstring)

 ,ft_genquote
 ,ft_mangle
 ,ft_genunquote
 ,ft_fullname
 ,ft_call
 ,ft_invoke

 ,ft_varexists
 ,ft_registered
 ,ft_address
 ,ft_evaluate
 ,ft_slice
 ,ft_profile
 ,ft_tailname
 ,ft_putini
 ,ft_fontdialog
 ,ft_split
 ,ft_unsplit

 ,ft_gen_last
};

	/// <summary>
	/// Parameter bounds and entry point for one built-in; to_call is an untyped native pointer.
	/// </summary>
	public unsafe struct func_info
	{
		public int minparams;
		public int maxparams;
		public func_type func;
		public void* to_call;
	};

#region C interop structures


	/// <summary>
	/// The four byte fields overlap s_addr, so this matches the size of a C
	/// in_addr union.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 4)]
	public struct in_addr {
   [FieldOffset(0)] public byte s_b1;
   [FieldOffset(1)] public byte s_b2;
   [FieldOffset(2)] public byte s_b3;
   [FieldOffset(3)] public byte s_b4;
   [FieldOffset(0)] public uint s_addr;
	};
	
	public unsafe struct hostent {
   public byte *h_name;            /* official name of host */
   public byte  **h_aliases;       /* alias list */
   public short    h_addrtype;     /* host address type */
   public short    h_length;       /* length of address */
   public byte  **h_addr_list;     /* address */
	};

	/// <summary>
	/// Laid out to mirror the C sockaddr_in; field order must not change.
	/// </summary>
	public struct sockaddr_in {
   public short    sin_family;
   public ushort     sin_port;
   public in_addr    sin_addr;
   public z     sin_zero;

	/// <summary>
	/// Eight-byte padding block matching the C sin_zero array.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	public struct z {
   public byte FixedElementField;
	};
	};

	/// <summary>
	/// Hour, minute and second fields are bytes with the given ranges; out-of-range values are not
	/// rejected here.
	/// </summary>
	public struct time {
     	public byte ti_hour;  /* should be 0..23 */
     	public byte ti_min;   /* should be 0..59 */
     	public byte ti_sec;   /* should be 0..59 */
     	public byte ti_hund; 
	};

	/// <summary>
	/// Seconds and microseconds are 32-bit, matching the C layout.
	/// </summary>
	public struct timeval {
     	public int  tv_sec;
     	public int  tv_usec;
	};
#endregion
}
