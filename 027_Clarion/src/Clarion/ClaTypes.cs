using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Clarion
{
    /// <summary>
    /// The Size values assume 4-byte pointers, so these layouts hold only in a 32-bit process.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 33, CharSet = CharSet.Ansi)]  // 33 bytes (8-bit alignment)
    public struct ClaKey
    {
        [FieldOffset(00)]
        public unsafe sbyte* pname;       // KEY name

        [FieldOffset(04)]
        public Int32 name_len;			  // KEY name length

        [FieldOffset(08)]
        public unsafe sbyte* lname;        // KEY label

        [FieldOffset(12)]
        public Int32 lname_len;	          // KEY label length

        [FieldOffset(16)]
        public unsafe void* rt_kdesc;	  //pointer to the original KeyDescriptionTable

        [FieldOffset(20)]
        public Int32 key_attr;			  // KEY attributes

        [FieldOffset(24)]
        public byte num_comps;			  // number of components

        /// <summary>
        /// Unaligned at offset 25 because num_comps takes one byte; offsets must stay exactly as
        /// the native side expects.
        /// </summary>
        [FieldOffset(25)]
        public unsafe Int32* comps;		  // component fld #'s (app)

        [FieldOffset(29)]
        public unsafe ClaFile* parent;     // parent file
    }

    [StructLayout(LayoutKind.Explicit, Size = 30, CharSet = CharSet.Ansi)]  // 30 bytes (8-bit alignment
    public struct ClaMemo
    {
        [FieldOffset(00)]
        public unsafe sbyte* memo_name;		  // Memo name

        [FieldOffset(04)]
        public Int32 memo_name_len;		      // length of name

        [FieldOffset(08)]
        public unsafe sbyte* memo_label;	  // Memo label

        [FieldOffset(12)]
        public Int32 memo_label_len;		  // length of label

        [FieldOffset(16)]
        public unsafe sbyte* memo_data;	      // memo data area

        [FieldOffset(20)]
        public unsafe void* rt_mdesc;		  //pointer to the original MemoDescriptionTable

        [FieldOffset(24)]
        public byte memo_num;				  // memo entry number

        [FieldOffset(25)]
        public byte memo_attr;				  // memo attributes

        /// <summary>
        /// Starts at 26 right after two one-byte fields, giving the 30-byte total.
        /// </summary>
        [FieldOffset(26)]
        public Int32 memo_size;			          // memo entry size
    }

    /// <summary>
    /// The declared 528 bytes go past the last field at 128; the remaining space belongs to the
    /// struct size the native side shares.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 528, CharSet = CharSet.Ansi)]
    public struct ClaData
    {
        [FieldOffset(00)]
        public eClaOp nOp;				    // The requested operation

        [FieldOffset(04)]
        public unsafe sbyte* sDrvName;		// the name of the driver being used (Get only)

        [FieldOffset(08)]
        public unsafe ClaView* pView;       // VIEW structure pointer

        [FieldOffset(12)]
        public unsafe ClaFile* pFile;       // FILE structure pointer

        [FieldOffset(16)]
        public unsafe ClaKey* pKey;         // key structure pointer

        [FieldOffset(20)]
        public unsafe ClaKey* pKey2;        // key structure pointer for Copy flag

        [FieldOffset(24)]
        public Int32 n1;					// space for up to 3 numeric values

        [FieldOffset(28)]
        public Int32 n2;					// depending upon the value

        [FieldOffset(32)]
        public Int32 nLen1;				    // the length of the Value: VarS1 string param

        [FieldOffset(36)]
        public Int32 maxLen1;				// the length available in VarS1 string param

        [FieldOffset(40)]
        public unsafe sbyte *s1;			// variable length string values

        [FieldOffset(44)]
        public Int32 nLen2;				    // the length of the String: sParam string param

        [FieldOffset(48)]
        public Int32 maxLen2;				// the length available in sParam string param

        [FieldOffset(52)]
        public unsafe sbyte *s2;			// variable length string values

        [FieldOffset(56)]
        public Int32 nLen3;				    // the length of the Chars: sParam string param

        [FieldOffset(60)]
        public Int32 maxLen3;				// the length available in sParam string param

        [FieldOffset(64)]
        public unsafe sbyte *s3;			// variable length string values

        [FieldOffset(68)]
        public Int32 nRetVal;				// return code value

        [FieldOffset(72)]
        public Int32 nRetType;				// passed type to return

        /// <summary>
        /// Holds the callback as a 32-bit integer, not a pointer.
        /// </summary>
        [FieldOffset(76)]
        public unsafe Int32 pCB;			// used internally for return callback

        [FieldOffset(80)]
        public unsafe sbyte* sName;		    // Application Name

        [FieldOffset(84)]
        public unsafe sbyte* sParam1;		// Database Name

        [FieldOffset(88)]
        public unsafe sbyte* sParam2;		// User Name

        [FieldOffset(92)]
        public unsafe sbyte* sParam3;		// Password

        [FieldOffset(96)]
        public unsafe sbyte* sParam4;		// User Defined 1

        [FieldOffset(100)]
        public unsafe sbyte* sParam5;		// User Defined 2

        [FieldOffset(104)]
        public unsafe sbyte* sParam6;		// User Defined 3

        [FieldOffset(108)]
        public unsafe sbyte* sParam7;		// User Defined 4

        [FieldOffset(112)]
        public unsafe sbyte* sParam8;		// User Defined 5

        [FieldOffset(116)]
        public unsafe sbyte* sParam9;		// User Defined 6

        [FieldOffset(120)]
        public unsafe sbyte* sValue;		// Used to hold driver values

        [FieldOffset(124)]
        public unsafe ExprDesc* pList;		// Expression List (See enum ExprType)

        [FieldOffset(128)]
        public unsafe ClaFile* Files;       // getter registerd files to consume
    }

    [StructLayout(LayoutKind.Explicit, Size = 76, CharSet = CharSet.Ansi)]  // 76 bytes (8-bit alignment)
    public struct ClaFile
    {
        /// <summary>
        /// Native code reads the size first to recognise the struct, so it stays at offset 0.
        /// </summary>
        [FieldOffset(00)]
        public UInt32 cbSize; // Do not change the position of this field

        [FieldOffset(04)]
        public unsafe void* pipe;			// driver pipe (eDrvPipe)

        [FieldOffset(08)]
        public unsafe void* patcher; 	    // pointer to driver patcher

        [FieldOffset(12)]
        public unsafe void* rblock;		    // run time block

        [FieldOffset(16)]
        public unsafe sbyte* phyname;		// physical name of file

        [FieldOffset(20)]
        public Int32 phyname_len;			// length of physical name

        [FieldOffset(24)]
        public unsafe sbyte* drvstr;		// driver string

        [FieldOffset(28)]
        public Int32 drvstr_len;			// drive string length

        [FieldOffset(32)]
        public unsafe sbyte* oname;		    // Original name

        [FieldOffset(36)]
        public Int32 oname_len;			    // Original name length

        [FieldOffset(40)]
        public unsafe sbyte* rec_buf;		// I/O buffer

        [FieldOffset(44)]
        public Int32 rec_len;			    // length of buffer

        [FieldOffset(48)]
        public unsafe sbyte* t_desc;		// file -- transformation descriptor

        [FieldOffset(52)]
        public unsafe ClaKey** k_desc;		// file -- keys

        [FieldOffset(56)]
        public unsafe ClaMemo** m_desc;	    // file -- memos

        /// <summary>
        /// Counts are single bytes, so at most 255 keys or memos.
        /// </summary>
        [FieldOffset(60)]
        public byte num_keys;				// number of key entries

        [FieldOffset(61)]
        public byte num_memos;				// number of memo entries

        [FieldOffset(62)]
        public byte fil_attr;				// file attributes

        [FieldOffset(63)]
        public byte fil_flags;			    // file flags

        [FieldOffset(64)]
        public unsafe void* fblock;	     	// Set by Clarion during file open call

        [FieldOffset(68)]
        public unsafe void* dynPipe;			// indicates dynamic pipe if set

        [FieldOffset(72)]
        public unsafe void* dynBlock; 	    // indicates dynamic block if set
    }

    [StructLayout(LayoutKind.Explicit, Size = 33, CharSet = CharSet.Ansi)]  // 33 bytes (8-bit alignment)
    public struct ClaView
    {
        [FieldOffset(00)]
        public UInt32 cbSize; // Do not change the position of this field

        [FieldOffset(04)]
        public Int32 pipe;                  // VIEW pipe

        [FieldOffset(08)]
        public unsafe void* patcher;        // pointer to optional VIEW patcher

        [FieldOffset(12)]
        public unsafe void* rblock;	        // VIEW run-time block

        [FieldOffset(16)]
        public unsafe sbyte* ViewDescriptor;// text string for driver

        [FieldOffset(20)]
        public unsafe ClaFile** k;	        // array of FILE structure pointers

        [FieldOffset(24)]
        public unsafe sbyte* filter;        // filter string for driver

        [FieldOffset(28)]
        public unsafe sbyte* order;         // order string for driver

        /// <summary>
        /// One byte at 32, giving the 33-byte size.
        /// </summary>
        [FieldOffset(32)]
        public byte fromDotNet;		        // call is from .NET driver
    }
}
