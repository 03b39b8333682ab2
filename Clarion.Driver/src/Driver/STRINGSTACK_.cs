/*
 * Implements a fixed-capacity stack of STACKEDSTRING entries in native memory, where sp counts
 * used slots and pick index 0 means the top. Faults are raised with THROW, after which the method
 * returns null or does nothing. CURRENT lazily gives each thread its own stack, created as a
 * CWSTRINGSTACK.
 */
using System;
using System.Runtime.InteropServices;

namespace Clarion.Driver {


unsafe public class STRINGSTACK_ : __Cla_Class  { 
          private const int STRINGSTACKSIZE =  32 ;
        /// <summary>
        /// Starts empty with no array; a derived constructor such as CWSTRINGSTACK_ supplies
        /// Entries and size.
        /// </summary>
        protected STRINGSTACK_ ( int nSize ) {  /* Preset THIS for calling other C++ methods */ @const(nSize);
_->Entries = null;
_->size = 0;
_->sp = 0;
_->creator = THREAD.CREATOR (  ) ;
}
  public STRINGSTACK *  _
 {   get  {  return (STRINGSTACK*)this.an;  }             }
  /// <summary>
  /// Drops every remaining entry so that their heap text is freed.
  /// </summary>
  protected override void destruct (  ) { 
        while ( _->sp != 0 )
                drop (  );
}
   public  uint depth (  ) { 
        return  _->sp ;
}
   public  STACKEDSTRING *  push (  ) { 
        
    if ( _->sp >= _->size ) {
        __Cla_Class.THROW ( FaultArea.area_stringstack, FaultCode.fault_overflow ) ;
        return null;
    }
    STACKEDSTRING * sp =  _->Entries + _->sp;
    // The reused slot is reset to an empty string before it is handed out.
    sp->reset (  );
    _->sp++;
    return  sp;
}
   public  STACKEDSTRING *  pop (  ) { 
        
    if ( _->sp == 0 ) {
        THROW(FaultArea.area_stringstack, FaultCode.fault_underflow);
        return null;
    }
    // pop only releases the slot and leaves its text in place; drop is the caller that kills it.
    return  _->Entries + (--_->sp);
}
   public  void drop (  ) { 
        
    STACKEDSTRING * s = pop (  );
    if ( s != null )
        s->kill (  );
}
   public  STACKEDSTRING *  pick (  uint idx ) { 
        
    if ( idx >= _->sp ) {
        THROW(FaultArea.area_stringstack, FaultCode.fault_index);
        return null;
    }

    // Counts from the top: with sp 5, idx 1 returns Entries[3].
    return  _->Entries + (_->sp - idx - 1);
}
   public  void rotate (  uint idx ) { 
          
          if ( idx >= _->sp ) 
          {   __Cla_Class.THROW( FaultArea.area_stringstack, FaultCode.fault_index );
              return;
          }

    if ( idx == 0 )
        return;

    // Brings the entry idx below the top up to the top and shifts those above it down one place:
    // with sp 5 and idx 2, Entries[2] ends in Entries[4].
    uint topidx = _->sp - idx;
 STACKEDSTRING first = _->Entries[topidx-1]   ;
    do 
    {
        _->Entries[topidx-1] = _->Entries[topidx];
    }  while (++topidx < _->sp);
    _->Entries[topidx-1] = first;
}
   public  STACKEDSTRING *  tos (  ) { 
        return pick(0);
}
   public  void move (   ref STRINGSTACK to, uint n ) { 
        
    // 0xffffffff moves the whole stack. Entries go deepest first so their order is kept. Each is
    // copied bitwise, clone copies text whose allocation is zero, and the source is reset so the
    // drops below do not free text now held by the target.
    if ( n == 0xffffffff )
        n =  _->sp ;
    for ( uint i = n; i != 0; i-- ) { 
        STACKEDSTRING * sd = to . push (  );
        STACKEDSTRING * ss = pick(i-1);
        if ( sd != null && ss != null ) {
            *sd = *ss;
            sd->clone (  );
            ss->reset (  );
        }
    }

    while ( n != 0 ) {
        drop (  );
        n--;
    }
}
   public  int Unrealize (  int k )
   {   if ( k != 0 && _->creator == k )
           return k;
       return 0;

}
   public static STRINGSTACK *  NEW (  ) { 
        return (STRINGSTACK*) CWSTRINGSTACK.@new (  );
}
   public static STRINGSTACK *  CURRENT (  ) { 
        // The last-error value is saved here and restored before the normal return, so the lookup
        // leaves it unchanged.
        uint e = mem.GetLastError (  );
    THREAD * curthread = THREAD.CURRENT (  );

    if ( curthread == null ) {
        __Cla_Class.THROW ( FaultArea.area_stringstack, FaultCode.fault_nothread ) ;
        return null;
    }

    if ( curthread->StringStack == null ) {
        curthread->StringStack = (STRINGSTACK *) CWSTRINGSTACK.@new (  );
        if ( curthread->StringStack == null ) {
            __Cla_Class.THROW ( FaultArea.area_stringstack, FaultCode.fault_nomemory ) ;
            return null;
        }
    }

    mem.SetLastError (  e );
    return  curthread->StringStack;
 }

}
}
