/*
 * Implements the operations on one string-stack entry, whose heap word packs the string kind in
 * its low byte and the allocation kind in the next byte. A plain string's text sits in the entry's
 * own 64-byte space buffer, in a separate heap buffer, or elsewhere with an allocation of zero,
 * which clone copies into one of the other two. Other kinds are turned into a plain string by
 * @string or into a BSTR by bstring before most operations. Growth goes through changesize, which
 * picks inline or heap storage and frees an old heap buffer; kill releases heap text and reset
 * zeroes the descriptor.
 */
using System;
using System.Runtime.InteropServices;

namespace Clarion.Driver {


unsafe public partial class STACKEDSTRING_ : __Cla_Class  { 
          /// <summary>
          /// Registers this object under the entry's address, then gives the entry its inline
          /// buffer; 64 is the same inline limit that clone and changesize test against.
          /// </summary>
          public STACKEDSTRING_( STACKEDSTRING * s ) {  /* Preset THIS for calling other C++ methods */ _Enter((ulong)s);
        _->space = (sbyte*) mem.alloc ( 64 ) ;
}
   /// <summary>
   /// Frees only the inline buffer; heap text is released by kill, not here.
   /// </summary>
   public override void delete (  ) {
        mem.free ( _->space ) ;
    base.delete () ;    }

  public STACKEDSTRING *  _
 {   get  {  return (STACKEDSTRING*)this.an;  }             }
  public  void kill (  ) { 
        
        // Only a plain string with heap allocation has a buffer to free; the descriptor keeps the
        // freed pointer until a reset, as push does when the slot is reused.
        StringKind s_kind = Kind (  ) ;
switch( s_kind  )    {
case StringKind.ST_STRING:

        AllocationKind alloc = Allocation (  ) ;
    if ( alloc == AllocationKind.ST_HEAP ) {
        mem.free ( _->st.str ) ;
    }

    break;
default: 
    break;
    }
}
   public  void clip (  ) { 
        // Converts to a plain string first, then trims with FastClip, which returns the new
        // length; the buffer itself is kept.
        @string (  ) ;
    _->st.len = Cla.FastClip ( _->st.len,  _->st.str );
}
   public  void reset (  ) { 
        
    // Zeroes heap too, so the entry becomes an empty string with allocation zero and no buffer;
    // nothing is freed.
    STACKEDSTRING * x =  _ ;

    x->heap = 0;
    x->size = 0;
    x->st.str = null;
    x->st.len = 0;
}
   public  void clone()
     { 
     // -1 tells clone to copy the whole current length.
     clone( -1 );
    }
    public void clone ( int tocopy ) { 
        // Only entries whose allocation field is zero are copied; any other allocation returns
        // unchanged.
        if ( Allocation (  ) != 0 )
    return;

switch(  Kind (  ) )    {
case StringKind.ST_STRING:

    // An empty or null text needs no copy and becomes a reset entry.
    if ( _->st.str == null || _->st.len == 0 ) {
        reset (  ) ;
        return;
    }
    sbyte * str;
    // Text up to 64 bytes goes into space; longer text gets a heap buffer of exactly its length,
    // e.g. 100 bytes gives a 100-byte buffer with size 100.
    if ( _->st.len <= 64 ) {
        str = _->space;
        _->size = 64;
        _->heap = ( ( int ) AllocationKind.ST_INLINE << 8 ) | ( int )StringKind.ST_STRING;
    } 
    else  {
        str = ( sbyte * ) mem.alloc ( _->st.len ) ;
        _->size = _->st.len ;
        _->heap = ( ( int ) AllocationKind.ST_HEAP << 8 ) | ( int )StringKind.ST_STRING;
    }
    // tocopy lets justify copy only the leading rlen bytes of a longer length; -1 copies all
    // st.len bytes.
    if ( tocopy == -1 )
        tocopy = ( int )_->st.len;
    if ( tocopy != 0 )
        mem.cpy ( str, _->st.str, (uint)tocopy ) ;
    _->st.str = str;

    break;
case StringKind.ST_BSTRING: {

    // A BSTR entry is replaced by a clone from CloneBString and marked as an inline BSTR.
    _->bstr = Cla.CloneBString (  _->bstr ) ;
    _->heap = ( ( int ) AllocationKind.ST_INLINE << 8 ) | ( int )StringKind.ST_BSTRING;
    break;
}
default: 
    break;
    }
}
   public  void resize ( uint len ) { 
        // Sets the length to len; when changesize reports growth, the new tail after the old
        // length l is filled with spaces, e.g. going from 3 to 5 blanks bytes 3 and 4. Shrinking
        // only shortens.
        @string (  ) ;
    
    uint l =  _->st.len ;

    if ( changesize (  len ) > 0 )
    {
        if ( _->st.str != null )
            mem.set ( _->st.str + l, 0x20, len - l) ;
    }
}
   /// <summary>
   /// Returns 0 when the length is unchanged or a heap allocation fails, -1 when shrinking and 1
   /// when growing; after growth the added bytes hold whatever was already in the buffer, which
   /// resize then blanks.
   /// </summary>
   public  int changesize ( uint len ) { 
        @string (  ) ;
          
    if ( _->st.len == len )
        return 0;

    if ( _->st.len > len ) 
    { // Новая длина строки меньше  
       // Shrinking to zero resets a non-heap entry; a heap entry keeps its buffer and size, and
       // only its length drops.
       if ( len == 0 && Allocation(  ) != AllocationKind.ST_HEAP )
      reset();
      else
       _->st.len = len;  // Новая длина строки
     return -1;
    }      

    AllocationKind alloc = Allocation (  ) ;
    // A heap buffer that is already large enough is reused as is; otherwise the text is moved to
    // new storage.
    if ( alloc != AllocationKind.ST_HEAP || _->size < len )
    {
        if ( len <= 64 )
        {
            if ( _->st.str != null ) {

                // mem.move is used because the text may already be in space, in which case the
                // copy is skipped; the old heap buffer is freed only after its bytes were moved.
                if ( _->st.len != 0 && _->st.str != _->space )
                    mem.move ( ( byte* ) _->space, ( byte* ) _->st.str, _->st.len ) ;
                if ( alloc == AllocationKind.ST_HEAP )
                    mem.free ( _->st.str ) ;
            }

   _->st.str = _->space;
   _->heap = ( ( int ) AllocationKind.ST_INLINE << 8 ) | ( int )StringKind.ST_STRING;
   _->size = 64;
        }
        else
        {
            // Heap sizes are rounded up to a multiple of 4: align(65, 4) = (65 + 3) & ~3 = 68.
            uint newlen = align ( len, 4 ) ;
            sbyte*    newbuf = ( sbyte* ) mem.alloc ( newlen ) ;

            // On allocation failure the entry is left untouched and 0 is returned, so callers see
            // no growth.
            if (newbuf == null)
                return 0;

            if ( _->st.str != null ) {

                if ( _->st.len != 0 )
                    mem.cpy ( newbuf,  _->st.str, _->st.len ) ;
                if ( alloc == AllocationKind.ST_HEAP )
                    mem.free ( _->st.str ) ;
            }

   _->st.str = newbuf;
   _->heap = ( ( int ) AllocationKind.ST_HEAP << 8 ) | ( int )StringKind.ST_STRING;
   _->size = newlen;
        }
    }
        _->st.len = len;  // Новая длина строки

       return 1;
        }

         uint align ( uint n, uint b )  {
            return  n + b - 1 & ~( b - 1 );
         }

   /// <summary>
   /// ASTRING and BSTRING kinds measure their own representation; every other kind reports st.len.
   /// </summary>
   public  uint length (  ) { 
        
    uint len;
switch(  Kind (  ) )    {
case StringKind.ST_ASTRING: 
    len = Cla.AStringLen (  _->astr ) ;
    break;
case StringKind.ST_BSTRING: 
    len = Cla.BStringLen (  _->bstr ) ;
    break;
default: 
    len =  _->st.len;
    break;
    }
    return len;
}
   /// <summary>
   /// Fits the plain text into a field of sz bytes. A nonzero mode trims trailing blanks, and
   /// non-right modes skip leading blanks. An sz of 0xffffffff keeps the current length and 0
   /// empties the entry. Text at least sz long is cut to a window, and shorter text is padded with
   /// spaces.
   /// </summary>
   public  void justify ( JustifyKind mode, uint sz ) { 
        @string (  ) ;
    sbyte *str =  _->st.str;

    // A null buffer is treated as empty.
    if ( str == null )
        _->st.len = 0;

    uint len =  _->st.len;

    if ( sz == 0xffffffff )
        sz = len;

    if ( sz == 0 ) {
        kill (  ) ;
        reset (  ) ;
        return ;
    }

    uint rlen = len;

    // With mode 0, text not starting with a blank is already in place, so rlen = 0 sends it
    // straight to the clone or resize step below.
    if ( rlen > 0 ) {
        if ( mode != 0 ) {
            clip (  );
            rlen = _->st.len;
        }
        else if ( str[ 0 ] != 0x20 )
            rlen = 0;

        if ( rlen != 0 ) {
            if ( mode != JustifyKind.JUSTIFY_RIGHT ) 
                //  skip leading blanks
                for ( ; rlen != 0 && *str == 0x20; str++, rlen--  )
                    ;   // skip leading blanks
            // If only blanks were found, the original length is restored and the rlen = 0 path
            // below sizes the field.
            if ( rlen == 0 )
                _->st.len = len;
            else if ( rlen >= sz ) {
                // Window choice when the text fills the field: right keeps the last sz bytes,
                // centre skips (rlen - sz + 1) / 2, e.g. rlen 10 and sz 6 skip 2, and other modes
                // keep the first sz.
                if ( mode == JustifyKind.JUSTIFY_RIGHT )
                    str += rlen - sz;
                else if ( mode == JustifyKind.JUSTIFY_CENTER )
                    str += (rlen - sz + 1) / 2; 
                if ( str != _->st.str ) {
                    // Heap text is moved down inside its own buffer; other storage just advances
                    // the pointer, and the clone below copies from there.
                    if ( Allocation(  ) == AllocationKind.ST_HEAP )
                        mem.move ( ( byte* ) _->st.str, ( byte* ) str, sz );
                    else
                        _->st.str = str;
                }
                rlen = 0;
            }
        }
    }

    if ( rlen == 0 ) {
        // No padding is needed here: a field no longer than the text with heap zero is cut and
        // cloned; otherwise resize sets the length and blanks any growth.
        if ( sz <= len && _->heap == 0 ) {
            _->st.len = sz;
            clone (  );
            return ;
        }
        resize (  sz );
        return ;
    }

    uint slen;
    // In the growing case, slen is the number of leading blanks skipped, so str is re-aimed into
    // the possibly relocated buffer after changesize.
    if ( len < sz ) {
        slen = _->st.len - rlen;
        changesize (  sz );
        str = _->st.str + slen ;
        }
    else if ( _->heap == 0 ) {

        // For a field no longer than the text with heap zero, the pointer is set to the text start
        // and only its rlen bytes are cloned.
        _->st.len = sz;
        _->st.str = str;
        clone (  (int) rlen  );
        str =  _->st.str ;
    }

    uint offset;
    // The text's offset in the field is 0 for mode 0, sz - rlen for right and (sz - rlen + 1) / 2
    // otherwise; e.g. rlen 3 and sz 8 give 5 for right and 3 for centre.
    if ( mode ==  0 )
        offset = 0;
    else if ( mode == JustifyKind.JUSTIFY_RIGHT )
        offset = sz - rlen;
    else
        offset = (sz - rlen + 1) / 2;

    // mem.move is used because source and target can overlap within one buffer.
    if (  _->st.str + offset != str )
        str = ( sbyte* ) mem.move ( ( byte* ) ( _->st.str + offset ), ( byte* ) str, rlen ) ;

    if ( offset != 0 )
        mem.set ( _->st.str, 0x20, offset ) ;

    // The bytes left after the text are blanked, e.g. 8 - (3 + 3) = 2 in the centre case.
    offset = sz - ( rlen + offset ) ;

    if ( offset != 0 )
        mem.set ( str + rlen, 0x20, offset ) ;

    _->st.len = sz;
}
   /// <summary>
   /// Both sides become plain strings first, so entries of any kind are compared by comparestr on
   /// bytes and length.
   /// </summary>
   public  int compare ( ref STACKEDSTRING other )
    {   @string (  ) ;
        other.@string (  ) ;
  
  return Cla.comparestr ( _->st.str, _->st.len, other.st.str, other.st.len );
      }

   /// <summary>
   /// Converts the entry to a BSTR and marks it as an inline BSTR. The last argument is 1 unless
   /// the text is heap-allocated, or for a variant unless the allocation is zero. An existing BSTR
   /// or an unlisted kind returns unchanged.
   /// </summary>
   public  void bstring (  ) { 
        
    StringKind s_kind = Kind (  ) ;
switch(  s_kind )    {
case StringKind.ST_STRING: 
{
    _->bstr = Cla.String2BString ( ref _->st, Allocation (  ) == AllocationKind.ST_HEAP ? 0 : 1 );
    break;
}
case StringKind.ST_ASTRING:  
{
    // An ASTRING is first turned into a plain string descriptor, then converted like a plain
    // string.
    Cla.AString2String ( ref  _->st, _->astr );
    _->bstr = Cla.String2BString ( ref _->st, Allocation (  ) == AllocationKind.ST_HEAP ? 0 : 1 ) ;
    break;
}
case StringKind.ST_BSTRING: 
    return;
case StringKind.ST_VARIANT:
    _->bstr = Cla.Variant2BString ( _->variant, Allocation (  ) != 0 ? 0 : 1 ) ;
    break;
default:
    return;
}
_->heap = ( ( int ) AllocationKind.ST_INLINE << 8 ) | ( int )StringKind.ST_BSTRING ;
}
   /// <summary>
   /// Clips the text, copies it into a 100-byte stack buffer with storecstr and pushes the result
   /// through DPushCString; the entry keeps its clipped text.
   /// </summary>
   public  void @decimal (  ) { 
        
    sbyte * strbuf = stackalloc  sbyte[ 100 ] ;

    clip (  ) ;
    Cla.storecstr ( strbuf, 100, _->st.str, _->st.len ) ;
    Cla.DPushCString ( strbuf ) ;
}
   /// <summary>
   /// An empty text is passed as null. The result replaces the text: the old heap buffer is freed,
   /// a null result leaves a reset entry, and anything else becomes heap text whose size equals its
   /// length.
   /// </summary>
   public  void format ( sbyte * pic ) { 
        @string (  ) ;

    StrDesc dest = Cla.FORMATstr ( _->st.len == 0 ? null : _->st.str, _->st.len, pic ) ;

    if ( Allocation (  ) == AllocationKind.ST_HEAP )
        mem.free ( _->st.str );

    if ( dest.str == null ) {
        reset (  );
        return ;
    }

    _->st.str = dest.str;
    _->st.len = dest.len;
    _->size = dest.len;
    _->heap = ( ( int ) AllocationKind.ST_HEAP << 8 ) | ( int )StringKind.ST_STRING ;
}
   public  void deformat ( sbyte * pic ) { 
        
    @string (  ) ;
    StrDesc dest = new StrDesc();
    // Uses the same replacement rules as format; an empty text skips DEFORMAT and ends as a reset
    // entry.
    if ( _->st.len == 0 )
        dest.str = null;
    else
        dest = Cla.DEFORMAT ( _->st.str, _->st.len, pic ) ;

    if ( Allocation (  ) == AllocationKind.ST_HEAP )
        mem.free ( _->st.str );

    if ( dest.str == null ) {
        reset (  );
        return ;
    }

    _->st.str = dest.str;
    _->st.len = dest.len;
    _->size = dest.len;
    
    _->heap = ( ( int ) AllocationKind.ST_HEAP << 8 ) | ( int )StringKind.ST_STRING ;
}
   /// <summary>
   /// Allocation is taken from bits 8 to 15 of heap, e.g. a heap word of 0x0105 gives allocation 1
   /// and kind 5.
   /// </summary>
   public  AllocationKind Allocation (  ) { 
        return ( AllocationKind ) ( (byte) ( _->heap >> 8 ) ) ;
}
   public  StringKind Kind (  ) { 
        return ( StringKind ) ( (int) ( _->heap & 0xff ) ) ;
}
   /// <summary>
   /// Heap text is handed to d by pointer without a copy, so d and the entry share one buffer.
   /// Other storage is copied into a new allocation, and a failed allocation yields a null pointer
   /// with length 0.
   /// </summary>
   public  void __CopyTo ( ref StrDesc d ) { 
        @string (  ) ;
    sbyte *s =  _->st.str;
    uint l =  _->st.len;
    if ( Allocation (  ) == AllocationKind.ST_HEAP )
    {
        d.str = s;
        d.len = l;
        return ;
    }
    d.str = ( sbyte * ) mem.alloc ( l ) ;

    if ( d.str == null ) {
        d.len = 0;
        return ;
    }

    mem.cpy ( d.str, s, l ) ;
    d.len = l;
}
   public  void __Assign ( ref STACKEDSTRING s ) { 
        
    // Assigning an entry to itself does nothing. Non-inline text is shared by pointer, while
    // inline text is copied into this entry's own space (16 bytes for a variant), since the
    // source's space is a different buffer.
    if ( s._ != _ ) {
        if ( s.Allocation (  ) != AllocationKind.ST_INLINE )
            _->st.str = s.st.str;
        else {
            mem.move ( ( byte* ) _->space, ( byte* ) s.st.str, s.Kind (  ) == StringKind.ST_VARIANT ? 16 : s.st.len ) ;
            _->st.str =  _->space ;
         }
        _->st.len = s.st.len;
        _->heap = s.heap;
        _->size = s.size;
    }
}
   public  void __Add ( ref STACKEDSTRING s ) { 
        
    // If either side is a BSTR or a later kind, both become BSTRs and are joined into a new one;
    // this entry's old BSTR is cleared only when its allocation is heap.
    if ( ( int )Kind (  ) >= ( int )StringKind.ST_BSTRING || ( int )s.Kind (  ) >= ( int )StringKind.ST_BSTRING ) {    //  own-stack adding to a variant string?..
        bstring (  );
        s.bstring (  );
        ushort *ns = Cla.BStringConcat (  _->bstr, s.bstr );
        if ( Allocation (  ) == AllocationKind.ST_HEAP )
            { ushort* old = _->bstr; Cla.ClearBString ( ref old, 0 ); }
        _->bstr = ns;
        _->heap = ( ( int ) AllocationKind.ST_INLINE << 8 ) | ( int )StringKind.ST_BSTRING ;
    } else {
        // In the plain case, the bytes of s are appended after this entry's length once changesize
        // has grown the buffer; an empty s or a failed growth appends nothing.
        s.@string (  );

        uint addlen = s.length (  );
        if ( addlen != 0 ) {
            @string (  );
            uint thislen = this.length (  );
            if ( changesize ( thislen + addlen ) > 0 )
                mem.move ( ( byte* ) ( _->st.str + thislen ), ( byte* ) s.st.str, addlen ) ;
        }
    }
}
   public  bool __NotEqual ( ref STACKEDSTRING other ) { 
        
    StringKind thiskind = Kind (  );
    StringKind otherkind = other.Kind (  );

    // BSTR and later kinds are compared by distinct.
    if ( ( int )thiskind >= ( int )StringKind.ST_BSTRING || ( int )otherkind >= ( int )StringKind.ST_BSTRING )
        return distinct (ref other) != 0;

    // Two ASTRINGs are unequal exactly when their pointers differ; with one ASTRING, only that
    // side is converted before the byte comparison.
    if ( otherkind == StringKind.ST_ASTRING ) {           //  2nd is .astring
        if ( thiskind == StringKind.ST_ASTRING )
            return _->astr != other.astr;
        other.@string (  );
    } else if ( thiskind == StringKind.ST_ASTRING )          // 1st is .astring
        @string (  );

    return Cla.comparestr ( _->st.str, _->st.len, other.st.str, other.st.len ) != 0;
    }

}
}
