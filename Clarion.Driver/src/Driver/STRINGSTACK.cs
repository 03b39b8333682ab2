/*
 * Native layout of a string stack: the entry array pointer, its capacity size, the count of used
 * slots sp and the creator value recorded at construction. Each instance operation is forwarded to
 * the STRINGSTACK_ object registered under the struct's address, and the static NEW and CURRENT
 * call STRINGSTACK_ directly.
 */
using System;
using System.Runtime.InteropServices;

namespace Clarion.Driver {


unsafe public partial struct STRINGSTACK             : ISTRINGSTACK{
        STACKEDSTRING * _Entries;
        public STACKEDSTRING *  Entries {
            get { return _Entries;  }
            set { _Entries = value;  }
        }
        uint _size;
        public uint  size {
            get { return _size;  }
            set { _size = value;  }
        }
        /// <summary>
        /// sp counts occupied entries, so Entries[sp - 1] is the top.
        /// </summary>
        uint _sp;
        public uint  sp {
            get { return _sp;  }
            set { _sp = value;  }
        }
        int _creator;
        public int  creator {
            get { return _creator;  }
            set { _creator = value;  }
        }
    public void delete (  ) { 
That.delete (  );
     }

    /// <summary>
    /// Finds the behaviour object from the struct's address through __Cla_Class.This.
    /// </summary>
    private  STRINGSTACK_ That { 
        get { return  (STRINGSTACK_) __Cla_Class.This ( (ulong) _ ); }
        }

   public  uint depth (  ) { 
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
   public  STACKEDSTRING *  pick (  uint idx )
   { return That.pick (  idx );
}
   public  void rotate (  uint idx )
   { That.rotate (  idx );
}
   public  STACKEDSTRING *  tos (  ) { 
        return That.tos (  );
}
   public  void move (   ref STRINGSTACK to, uint n )
   { That.move (  ref to, n );
}
   public  int Unrealize (  int k )
   { return That.Unrealize (  k );
}

   public static STRINGSTACK *  NEW (  )
   { return STRINGSTACK_.NEW (  );
}
   public static STRINGSTACK *  CURRENT (  )
   { return STRINGSTACK_.CURRENT (  );
        }
}
}
