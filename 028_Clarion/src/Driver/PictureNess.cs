using Clarion;
using Clarion.RefWraps;

namespace Clarion.Driver
{
	/// <summary>
	/// Format-carrying part shared by the picture wrappers: the display width, an owned copy of the
	/// picture text, and a type code.
	/// </summary>
	public struct PictureNess : IPictureNess
	{
		 private StringNess _StringNess ;
		 public  uint size{
			  get{ return _StringNess.size; }
			  set{_StringNess.size = value;}
		}
		 private unsafe sbyte  * _picture; 
		 public unsafe   sbyte * picture{
			  get{ return _picture; }
			  set{_picture = value;}
		}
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
			// Maps the descriptor's data type onto the wrapper type codes. Any other dtype leaves
			// type at its default value, which makes the Type() checks in the picture wrappers
			// report error 9.
			switch( (sbyte)ph.h.dtype)
{
			case (sbyte ) (1):
				(*@_).type = 6;
				break;

			case (sbyte ) (2):
				(*@_).type = 9;
				break;

			case (sbyte ) (3):
				(*@_).type = 10;
				break;

			case (sbyte ) (0):
				(*@_).type = 18;
				break;
			}

			 uint l = (uint ) Clarion.mem.strlen((void  *) ph.picture);
			(*@_).picture = (sbyte  * ) Clarion.mem.alloc((uint ) (1+l));
			 Clarion.mem.strcpy((void  *) (*@_).picture,(void  *) ph.picture) ;
		}
		public unsafe void ToMem( ref VarUfo u, ref vmem v)
		{
			base.ToMem( ref  u,  ref  v) ;
			 // The length is kept in one unsigned byte, so a picture of up to 255 characters reads
			 // back with the same length.
			 byte l = (byte ) Clarion.mem.strlen((void  *) (*@_).picture);
			// Writes a length byte and then the characters without a terminator; FromMem reads the
			// same layout.
			v.put_char((byte ) l) ;
			v.put_chars((void *)(*@_).picture,(uint ) l) ;
		}
		public unsafe void FromMem( ref VarUfo u, ref vmem v)
		{
			base.FromMem( ref  u,  ref  v) ;
			// Releases the current picture before allocating the one read from v.
			Free();
			 byte l = (byte ) v.get_char();
			(*@_).picture = (sbyte  * ) Clarion.mem.alloc(l+1) ;
			v.get_chars((void *)(*@_).picture,(uint ) l) ;
			(*@_).picture[l] = 0;
		}
		public unsafe void OldFromMem( ref VarUfo u, ref vmem s)
{
			 ushort word;
			s.get_chars((void *)(&word),2) ;
			// Old-format data is read only if bit 0x0800 of the leading word is set; otherwise the
			// assert fires before the size bytes are read.
			if((word&0x0800)==0)
{
				assert("Error: Cannot read old format variables");
			}

			s.get_chars((void *)u.address,(*@_).size) ;
			
			return;
		}
		public unsafe void Free()
{
			 Clarion.mem.free((void  *) (*@_).picture);
			(*@_).picture = null;
		}
		public unsafe sbyte  * GetPicture()
		{
			return (*@_).picture ;
		}
	}
    
}
