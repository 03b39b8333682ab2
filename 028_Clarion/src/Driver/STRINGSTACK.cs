using System;
using System.Runtime.InteropServices;

namespace Clarion.Driver {
    #region Usings
using __Cla_char_ptr = System.IntPtr;
using __Cla_double = System.Double;
using __Cla_double_ptr = System.IntPtr;
using __Cla_i64RC = System.Int32;
using __Cla_int = System.Int32;
using __Cla_int_ref = System.IntPtr;
using __Cla_int_ptr  = System.IntPtr;
using __Cla_long = System.Int32;
using __Cla_long_ref = System.IntPtr;
using __Cla_long_ptr  = System.IntPtr;
using __Cla_longlong = System.Int64;
using __Cla_longlong_ptr = System.IntPtr;
using __Cla_mode_t = System.Int32;
using __Cla_pid_t = System.Int32;
using __Cla_s32 = System.Int32;
using __Cla_schar = System.SByte;
using __Cla_short = System.Int16;
using __Cla_ssize_t = System.Int32;
using __Cla_time64_t = System.Int64;
using __Cla_u16 = System.UInt16;
using __Cla_u32 = System.UInt32;
using __Cla_uchar = System.Byte;
using __Cla_uint = System.UInt32;
using __Cla_uint32 = System.UInt32;
using __Cla_uint32_ptr = System.IntPtr;
using __Cla_ulong = System.Int64;
using __Cla_ulong_ref = System.IntPtr;
using __Cla_ulong_ptr = System.IntPtr;
using __Cla_ulonglong = System.UInt64;
using __Cla_ulonglong_ptr = System.IntPtr;
using __Cla_ungetc_ptr = System.IntPtr;
using __Cla_unsigned = System.UInt32;
using __Cla_ushort = System.UInt16;
using __Cla_useconds_t = System.UInt32;
using __Cla_uuint_ptr  = System.UInt32;
#endregion


unsafe public partial struct STRINGSTACK             : ISTRINGSTACK{
        /// <summary>
        /// Base of the fixed array of slots; sp indexes the next free slot and size is the
        /// capacity.
        /// </summary>
        STACKEDSTRING * _Entries;
        public STACKEDSTRING *  Entries {
            get { return _Entries;  }
            set { _Entries = value;  }
        }
        __Cla_unsigned _size;
        public __Cla_unsigned  size {
            get { return _size;  }
            set { _size = value;  }
        }
        __Cla_unsigned _sp;
        public __Cla_unsigned  sp {
            get { return _sp;  }
            set { _sp = value;  }
        }
        /// <summary>
        /// Thread identifier recorded when the stack was built, used by Unrealize.
        /// </summary>
        __Cla_long _creator;
        public __Cla_long  creator {
            get { return _creator;  }
            set { _creator = value;  }
        }
    public void delete (  ) { 
That.delete (  );
     }

    private  STRINGSTACK_ That { 
        get { return  (STRINGSTACK_) __Cla_Class.This ( (ulong) _ ); }
        }

   /// <summary>
   /// Number of strings currently on the stack.
   /// </summary>
   public  __Cla_unsigned depth (  ) { 
        return That.depth (  );
}
   public  STACKEDSTRING *  push (  ) { 
        return That.push (  );
}
   public  STACKEDSTRING *  pop (  ) { 
        return That.pop (  );
}
   public  void drop (  ) { 
        That.drop (  );
}
   /// <summary>
   /// idx 0 is the top of the stack; an out-of-range idx raises a fault.
   /// </summary>
   public  STACKEDSTRING *  pick (  __Cla_unsigned idx )
   { return That.pick (  idx );
}
   public  void rotate (  __Cla_unsigned idx )
   { That.rotate (  idx );
}
   public  STACKEDSTRING *  tos (  ) { 
        return That.tos (  );
}
   /// <summary>
   /// Moves the top n strings onto another stack in order; n of 0xffffffff means all.
   /// </summary>
   public  void move (   ref STRINGSTACK to, __Cla_unsigned n )
   { That.move (  ref to, n );
}
   /// <summary>
   /// Returns k only when it is non-zero and equals the creator; otherwise 0.
   /// </summary>
   public  __Cla_int Unrealize (  __Cla_int k )
   { return That.Unrealize (  k );
}

   public static STRINGSTACK *  NEW (  )
   { return STRINGSTACK_.NEW (  );
}
   /// <summary>
   /// Stack of the calling thread, created on first use.
   /// </summary>
   public static STRINGSTACK *  CURRENT (  )
   { return STRINGSTACK_.CURRENT (  );
        }
}
}
