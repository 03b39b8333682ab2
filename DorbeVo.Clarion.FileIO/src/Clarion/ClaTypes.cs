using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Clarion
{
    /// <summary>
    /// Fields follow one another with no padding. With 4-byte pointers this gives the offsets and
    /// Size values noted below; with 8-byte pointers the pointer fields widen and nothing overlaps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 33, CharSet = CharSet.Ansi)]  // 33 bytes (8-bit alignment)
    public struct ClaKey
    {
        public unsafe sbyte* pname;       // KEY name

        public Int32 name_len;			  // KEY name length

        public unsafe sbyte* lname;        // KEY label

        public Int32 lname_len;	          // KEY label length

        public unsafe void* rt_kdesc;	  //pointer to the original KeyDescriptionTable

        public Int32 key_attr;			  // KEY attributes

        public byte num_comps;			  // number of components

        /// <summary>
        /// Unaligned at offset 25 because num_comps takes one byte; offsets must stay exactly as
        /// the native side expects.
        /// </summary>
        public unsafe Int32* comps;		  // component fld #'s (app)

        public unsafe ClaFile* parent;     // parent file
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 30, CharSet = CharSet.Ansi)]  // 30 bytes (8-bit alignment
    public struct ClaMemo
    {
        public unsafe sbyte* memo_name;		  // Memo name

        public Int32 memo_name_len;		      // length of name

        public unsafe sbyte* memo_label;	  // Memo label

        public Int32 memo_label_len;		  // length of label

        public unsafe sbyte* memo_data;	      // memo data area

        public unsafe void* rt_mdesc;		  //pointer to the original MemoDescriptionTable

        public byte memo_num;				  // memo entry number

        public byte memo_attr;				  // memo attributes

        /// <summary>
        /// Starts at 26 right after two one-byte fields, giving the 30-byte total.
        /// </summary>
        public Int32 memo_size;			          // memo entry size
    }

    /// <summary>
    /// The declared 528 bytes go past the last field at 128; the remaining space belongs to the
    /// struct size the native side shares.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 528, CharSet = CharSet.Ansi)]
    public struct ClaData
    {
        public eClaOp nOp;				    // The requested operation

        public unsafe sbyte* sDrvName;		// the name of the driver being used (Get only)

        public unsafe ClaView* pView;       // VIEW structure pointer

        public unsafe ClaFile* pFile;       // FILE structure pointer

        public unsafe ClaKey* pKey;         // key structure pointer

        public unsafe ClaKey* pKey2;        // key structure pointer for Copy flag

        public Int32 n1;					// space for up to 3 numeric values

        public Int32 n2;					// depending upon the value

        public Int32 nLen1;				    // the length of the Value: VarS1 string param

        public Int32 maxLen1;				// the length available in VarS1 string param

        public unsafe sbyte *s1;			// variable length string values

        public Int32 nLen2;				    // the length of the String: sParam string param

        public Int32 maxLen2;				// the length available in sParam string param

        public unsafe sbyte *s2;			// variable length string values

        public Int32 nLen3;				    // the length of the Chars: sParam string param

        public Int32 maxLen3;				// the length available in sParam string param

        public unsafe sbyte *s3;			// variable length string values

        public Int32 nRetVal;				// return code value

        public Int32 nRetType;				// passed type to return

        /// <summary>
        /// Holds the callback as a 32-bit integer, not a pointer.
        /// </summary>
        public unsafe Int32 pCB;			// used internally for return callback

        public unsafe sbyte* sName;		    // Application Name

        public unsafe sbyte* sParam1;		// Database Name

        public unsafe sbyte* sParam2;		// User Name

        public unsafe sbyte* sParam3;		// Password

        public unsafe sbyte* sParam4;		// User Defined 1

        public unsafe sbyte* sParam5;		// User Defined 2

        public unsafe sbyte* sParam6;		// User Defined 3

        public unsafe sbyte* sParam7;		// User Defined 4

        public unsafe sbyte* sParam8;		// User Defined 5

        public unsafe sbyte* sParam9;		// User Defined 6

        public unsafe sbyte* sValue;		// Used to hold driver values

        public unsafe ExprDesc* pList;		// Expression List (See enum ExprType)

        public unsafe ClaFile* Files;       // getter registerd files to consume
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 76, CharSet = CharSet.Ansi)]  // 76 bytes (8-bit alignment)
    public struct ClaFile
    {
        /// <summary>
        /// Native code reads the size first to recognise the struct, so it stays at offset 0.
        /// </summary>
        public UInt32 cbSize; // Do not change the position of this field

        public unsafe void* pipe;			// driver pipe (eDrvPipe)

        public unsafe void* patcher; 	    // pointer to driver patcher

        public unsafe void* rblock;		    // run time block

        public unsafe sbyte* phyname;		// physical name of file

        public Int32 phyname_len;			// length of physical name

        public unsafe sbyte* drvstr;		// driver string

        public Int32 drvstr_len;			// drive string length

        public unsafe sbyte* oname;		    // Original name

        public Int32 oname_len;			    // Original name length

        public unsafe sbyte* rec_buf;		// I/O buffer

        public Int32 rec_len;			    // length of buffer

        public unsafe sbyte* t_desc;		// file -- transformation descriptor

        public unsafe ClaKey** k_desc;		// file -- keys

        public unsafe ClaMemo** m_desc;	    // file -- memos

        /// <summary>
        /// Counts are single bytes, so at most 255 keys or memos.
        /// </summary>
        public byte num_keys;				// number of key entries

        public byte num_memos;				// number of memo entries

        public byte fil_attr;				// file attributes

        public byte fil_flags;			    // file flags

        public unsafe void* fblock;	     	// Set by Clarion during file open call

        public unsafe void* dynPipe;			// indicates dynamic pipe if set

        public unsafe void* dynBlock; 	    // indicates dynamic block if set
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 33, CharSet = CharSet.Ansi)]  // 33 bytes (8-bit alignment)
    public struct ClaView
    {
        public UInt32 cbSize; // Do not change the position of this field

        public unsafe void* pipe;           // VIEW pipe

        public unsafe void* patcher;        // pointer to optional VIEW patcher

        public unsafe void* rblock;	        // VIEW run-time block

        public unsafe sbyte* ViewDescriptor;// text string for driver

        public unsafe ClaFile** k;	        // array of FILE structure pointers

        public unsafe sbyte* filter;        // filter string for driver

        public unsafe sbyte* order;         // order string for driver

        /// <summary>
        /// One byte at 32, giving the 33-byte size.
        /// </summary>
        public byte fromDotNet;		        // call is from .NET driver
    }
}
