/*
 * Formats numbers through a parsed picture: StoreLong, StoreReal and StoreDec each reduce their
 * value to a bare digit string, a digit or decimal count and a sign flag, then hand all three to
 * FormatPict. PushDeformatted runs the other way, turning text back into a value on the Clarion
 * stack. GiveUfo wraps a memory area in a picture ufo chosen by the header's data type. The place
 * table is heap memory owned by the struct.
 */
using System.Linq;
using System.Linq.Expressions;


namespace Clarion.Driver
{
	public struct PicDesc
	{
		/// <summary>
		/// Sizes the place table and the stack buffers; buffers add one byte for the terminator.
		/// </summary>
		private const int MaxPicLen = 255;
		private const int FALSE=0;
		private const int TRUE =1;
		private const int PLACECONST    = 0;
		private const int PLACECOMMA    = 1;
		private const int PLACEDECIMAL  = 2;
		private const int PLACEFILL     = 3;
		private const int PLACEBLANK    = 4;
		private const int PLACESIGN     = 5;
		private const int PLACECURRENCY = 6;
		private const int PLACEMONTH    = 7;
		private const int PLACEDAY      = 8;
		private const int PLACEYEAR     = 9;
		private const int PLACEMONTHA   = 10;
		private const int PLACEHOUR     = 11;
		private const int PLACEMINUTE   = 12;
		private const int PLACESECOND   = 13;
		private const int PLACEALPHA    = 14;
		private const int PLACEUPPER    = 15;
		private const int PLACELOWER    = 16;
		private const int PLACEANY      = 17;
		private const int PLACESTOP     = 18;
		private const int PLACESEP      = 19;
		private const int PLACEAMPM     = 20;
		private const int PLACESIGNE    = 21;
		private const int PLACEVDECIMAL = 22;
		private const int PLACEKSTOP    = 23;
		private const int YEARTOKEN     = 1;
		private const int MONTHTOKEN    = 2;
		private const int DAYTOKEN      = 4;
		private const int HOURTOKEN     = 1;
		private const int MINUTETOKEN   = 2;
		private const int SECONDTOKEN   = 4;
		private const int AMPMTOKEN     = 8;
		private const int PTOKN         = 0;
		private const int PTOKE         = 1;
		private const int PTOKD         = 2;
		private const int PTOKT         = 3;
		private const int PTOKP         = 4;
		private const int PTOKS         = 5;
		private const int PTOKK         = 6;

		/// <summary>
		/// Values of h.dtype that GiveUfo switches on.
		/// </summary>
		public const int PICSTRING      = 0;
		public const int PICLONG        = 1;
		public const int PICREAL        = 2;
		public const int PICDECIMAL     = 3;


		public         PicHead h;
		private sbyte         epoch_shift;
		private sbyte         date_val;
		private unsafe PicPlaces* place;
#pragma warning disable 169
        public unsafe sbyte* picture;
#pragma warning restore 169

		public unsafe PicDesc(sbyte* s)
		{
			h           = new PicHead();
			epoch_shift = 0;
			date_val    = 0;
			picture     = null;
			// Room for MaxPicLen entries; Clear zeroes exactly this many bytes.
			place       = (PicPlaces*)mem.alloc((uint)(sizeof(PicPlaces)*MaxPicLen));
			Init(s);
		}

		unsafe void Clear()
		{
			mem.set(place , 0, (uint)(sizeof(PicPlaces)*MaxPicLen));
		}

		private unsafe void Init(sbyte* ptok)
		{
            throw new System.ApplicationException("The method is not implemented.");
		}

		/// <summary>
		/// Reads decimal digits from f starting at index *r and leaves *r on the first non-digit.
		/// For "12@" with *r = 0 it returns 12 and sets *r to 2. With no digits it returns 0 and
		/// leaves *r unchanged.
		/// </summary>
		unsafe uint number(sbyte *f,int *r)
		{
			uint n;
			n = 0;
			for(;;)
			{
				sbyte a = f[*r];
				if(a<'0' || a>'9')
					break;
				n = n*10 + (uint)(a-'0');
				(*r)++;
			}
			return n;
		}

		public int Valid()
		{
			// A picture counts as valid only when its parsed width is nonzero.
			return h.width == 0 ? 0 : 1;
		}

		public unsafe void FormatPict( sbyte *dest, uint l, int dec, int sign, sbyte *from )
		{
            throw new System.ApplicationException("The method is not implemented.");
		}

		public unsafe sbyte *DeformatPict( sbyte *picvbuf, sbyte *s, uint l )
		{
            throw new System.ApplicationException("The method is not implemented.");
		}

		/* Print a number as per specified picture to a buffer. */
		public unsafe void StoreLong( sbyte *s, uint l, int v )
		{
			sbyte* s2 = stackalloc sbyte[ MaxPicLen + 1];
			sbyte* ls = s2;
			int n;

			// ltoa writes a leading '-' for negatives; n is 1 in that case so the digits passed on
			// skip the sign and the sign goes as a flag. For -42, ls is "-42", the length passed
			// is 2 and the digits are "42".
			Cla.ltoa( v, ls, 10 );
			n = (*ls == '-') ? 1 : 0;

			FormatPict( s, l, mem.strlen( ls + n ),
				n, ls + n );
		}

		public unsafe  sbyte* ecvt(double val, int count, int* dec, int* sign)
		{
		    return STACKEDDECIMAL_.ecvt(val, count, dec, sign);
		}

		/* Print floating point as per specified picture to a buffer. */
		public unsafe void StoreReal( sbyte *s, uint l, double v )
		{
			// ecvt is asked for 15 digits, so 40 bytes cover the digits, sign and exponent.
			sbyte* s2 = stackalloc sbyte[ 40 ];
			sbyte* ls = s2;
			int dec,sign;
			sbyte* tbuf;

			// Strips the sign, removes any decimal point, skips leading zeros and cuts off an
			// exponent. For example "0012.5" becomes "00125", and tbuf then points at "125".
			mem.strcpy( ls, ecvt( v, 15, &dec, &sign ) );
			if( *ls == '-' )
				ls++;
			if( (tbuf = mem.strchr( ls, '.' )) != null )
				mem.strcpy( tbuf, tbuf+1 );
			tbuf = ls;
			while( *tbuf == '0' ) tbuf ++;
			if( (ls = mem.strchr( tbuf, 'e' )) != null )
			  *ls = 0;

			// An all-zero digit string leaves tbuf empty, so the decimal position is reset for a
			// plain zero.
			if( *tbuf == 0 ) dec = 0;

			FormatPict( s, l, dec, sign, tbuf );
		}

		/* Print decimal on top of DECIMALSTACK as per currently set picture to a
		 * buffer, and then pop it off of the stack
		 */
		public unsafe void StoreDec( sbyte *str, uint len )
		{
			DECIMALSTACK* dstk;
			STACKEDDECIMAL* d;
			uint d_digits;

			// An unusable buffer returns before anything is popped, so the stack is left
			// untouched.
			if( !(str!= null && len != 0) )
				return;
			dstk = DECIMALSTACK.CURRENT();
			// With no current stack or an empty one, the caller gets an empty string.
			if( dstk == null )
			{
				*str = 0;
				return;
			}

			d = (*dstk).pop();
			if( d == null )
			{
				*str = 0;
				return;
			}

			sbyte* str2 = stackalloc sbyte[ 80 ];
			// dump writes the digits to str2. Its count is raised from 0 to 1, so FormatPict is
			// never passed a zero count.
			d_digits = (*d).dump( str2 );
			if( d_digits == 0)
			  d_digits = 1;

			FormatPict( str, len, (int)d_digits, ( (*d).sign() < 0 ) ? 1 : 0, str2 );
		}

		/* Deformat a string using the picture and push the result. */
		unsafe void PushDeformatted( sbyte *s )
		{
			sbyte*  str2  = stackalloc sbyte[ MaxPicLen + 1 ];
			// The whole input is deformatted into a local buffer, and the result is pushed as a C
			// string.
			sbyte*  deformatted = DeformatPict( str2, s,(uint)mem.strlen( s ));

			Cla.PushCString( deformatted );
		}

		public unsafe Ufo* GiveUfo(void* m, sbyte copy)
		{
			// Any dtype outside the four PIC values yields null.
			switch(h.dtype)
			{
				case PICSTRING: return (Ufo*)PictureUfoS.@new((sbyte*)m,this,copy);
				case PICLONG: return (Ufo*)PictureUfoL.@new((sbyte*)m,this,copy);
				case PICREAL: return (Ufo*)PictureUfoR.@new((sbyte*)m,this,copy);
				case PICDECIMAL: return (Ufo*)PictureUfoD.@new((sbyte*)m,this,copy);
			}
			return null;
		}
	}
}
