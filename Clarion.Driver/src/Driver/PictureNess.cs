/*
 * Holds the picture (format text) and value type shared by picture-typed values. PictureNess
 * carries the text width in size, a heap copy of the picture string, and a type code that
 * PictureNess_ derives from the PicDesc data type. PictureNess_ writes the picture after the base
 * StringNess data as a length byte plus characters, and FromMem reads it back the same way. The
 * picture buffer is owned here: the constructor and FromMem allocate it, and Free releases it.
 */
using Clarion;
using Clarion.RefWraps;

namespace Clarion.Driver
{
	public struct PictureNess : IPictureNess
	{
		 private StringNess _StringNess ;
		 public  uint size{
			  get{ return _StringNess.size; }
			  set{_StringNess.size = value;}
		}
		 /// <summary>
		 /// Heap copy of the picture text, terminated by a zero byte; GetPicture returns it, and it
		 /// stays valid until Free.
		 /// </summary>
		 private unsafe sbyte  * _picture; 
		 public unsafe   sbyte * picture{
			  get{ return _picture; }
			  set{_picture = value;}
		}
		 /// <summary>
		 /// Numeric or string type code taken from the picture's data type; the picture value types
		 /// report it from Type().
		 /// </summary>
		 private sbyte _type; 
		 public  sbyte type{
			  get{ return _type; }
			  set{_type = value;}
		}
		public static unsafe PictureNess  *  @new( ref PicDesc ph) { return new PictureNess_(  ref    ph).@_ ; }
		 public void delete() { That.delete(); }
		 public unsafe PictureNess  * @_ { get { return (PictureNess  *)_StringNess.@_; } }
		private unsafe PictureNess_ That { get { return (PictureNess_)__Cla_Class.This((ulong)@_); } }
		 public void ToMem( ref VarUfo u, ref vmem v) { That.ToMem(  ref    u,   ref    v); }
		 public void FromMem( ref VarUfo u, ref vmem v) { That.FromMem(  ref    u,   ref    v); }
		 public void OldFromMem( ref VarUfo u, ref vmem v) { That.OldFromMem(  ref    u,   ref    v); }
		 public void Free() { That.Free(); }
		 public unsafe  sbyte  * GetPicture() { return That.GetPicture(); }
		 public unsafe  Ufo  * Select( ref VarUfo u, uint low, uint high) { return That.Select(  ref    u,   low,   high); }
	}
	
	 public class PictureNess_ : StringNess_
	{
		public unsafe PictureNess  * @_ { get { return (PictureNess  *)an; } }
		protected unsafe PictureNess_ ()
{
			 uint  sze = (uint ) (sizeof(PictureNess));
			 @const((int ) sze) ;
		}

		public unsafe PictureNess_ ( ref PicDesc ph) : this () {
			 uint  sze = (uint ) (sizeof(PictureNess));
			 @const((int ) sze) ;
			(*@_).size = ph.h.width;
			// A dtype outside these four cases leaves type as it was.
			switch( (sbyte)ph.h.dtype)
{
			case PicDesc.PICLONG:
				(*@_).type = (sbyte)TypeKind.TYP_LONG;
				break;

			case PicDesc.PICREAL:
				(*@_).type = (sbyte)TypeKind.TYP_REAL;
				break;

			case PicDesc.PICDECIMAL:
				(*@_).type = (sbyte)TypeKind.TYP_DECIMAL;
				break;

			case PicDesc.PICSTRING:
				(*@_).type = (sbyte)TypeKind.TYP_STRING;
				break;
			}

			 uint l = (uint ) Clarion.mem.strlen(ph.picture);
			(*@_).picture = (sbyte  * ) Clarion.mem.alloc(1+l);
			 Clarion.mem.strcpy((*@_).picture, ph.picture) ;
		}
		public unsafe void ToMem( ref VarUfo u, ref vmem v)
		{
			base.ToMem( ref  u,  ref  v) ;
			 // The length is kept in one unsigned byte, so a picture of up to 255 characters reads
			 // back with the same length.
			 byte l = (byte ) Clarion.mem.strlen((*@_).picture);
			v.put_char(l) ;
			v.put_chars((*@_).picture, l) ;
		}
		public unsafe void FromMem( ref VarUfo u, ref vmem v)
		{
			base.FromMem( ref  u,  ref  v) ;
			// The current picture is released first so that replacing it does not leak the old
			// buffer.
			Free();
			 byte l = v.get_char();
			(*@_).picture = (sbyte  * ) Clarion.mem.alloc(l+1) ;
			v.get_chars((*@_).picture, l) ;
			(*@_).picture[l] = 0;
		}
		public unsafe void OldFromMem( ref VarUfo u, ref vmem s)
{
			 ushort word;
			// The first two bytes are a header word; when bit 0x0800 is clear, the assert reports
			// that the old format cannot be read.
			s.get_chars(&word, 2) ;
			if((word&0x0800)==0)
{
				assert("Error: Cannot read old format variables");
			}

			// Only the raw value bytes are read into u.address; the picture held here is left
			// unchanged.
			s.get_chars(u.address, (*@_).size) ;
			
			return;
		}
		public unsafe void Free()
{
			 Clarion.mem.free((*@_).picture);
			(*@_).picture = null;
		}
		public unsafe sbyte  * GetPicture()
		{
			return (*@_).picture ;
		}
	}
    
}
