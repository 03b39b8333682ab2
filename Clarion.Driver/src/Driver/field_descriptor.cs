namespace Clarion.Driver
{
	using global::System.Runtime.InteropServices;

	public partial struct field_descriptor
	{
		public int offset;	// Offset in Field structure
		public const int PROP_COMMENT		= 1;
		public const int PROP_NAME			= 2;
		public const int PROP_PICTURE		= 4;
		public const int PROP_OFFSET		= 8;
		public const int PROP_DIMENSIONS	= 16;
		public uint size;
		public uint info;
		public unsafe sbyte *name;
		public unsafe sbyte *comment;
		public unsafe sbyte *picture;	// Nonnull for pictures
		public uint nfields; // For TYP_GROUP
		public unsafe byte* /*FieldsData*/groupTypeDesc; // Ptr to group type descr in group type desc
		/// <summary>
		/// Inline storage for up to 20 dimension sizes; ndims must not exceed 20.
		/// </summary>
		public g _dim;
		public byte ndims;
		public byte level; // Nesting level, used by Print()
		public byte type;

		/// <summary>Storage for the array dimensions.</summary>
		[StructLayout(LayoutKind.Sequential, Size=(20 * 4))]
		[System.Runtime.CompilerServices.UnsafeValueType]
		public struct g
		{
			public uint FixedElementField;
		}


		/// <summary>
		/// field_descriptor::nelements - claculate number of elements in array
		/// </summary>
		/// <returns></returns>
		public unsafe uint nelements()
		{
			/* Claculate number of array elements */
			uint n = 1;
			fixed(field_descriptor* t = &this)
			for(int i = ndims; i-- != 0; )
				n*=t->dim[i];
			return n;
		}


		/// <summary>
		/// field_descriptor::read
		///          	Read field descriptor information from stream
		/// </summary>
		/// <param name="in_">stream</param>
		public unsafe void read(ref InByteStream in_)
		{
			// Every field is reset first because the stream only carries properties whose flag
			// bits are set.
			offset = 0;
			// no offset known - derrived from 'size'
			size = 0;
			info = 0; // no extra information
			level = 0;
			name = __Cla_Class.ZERO;
			comment = __Cla_Class.ZERO;
			picture = __Cla_Class.ZERO;
			nfields = 0;
			ndims = 0;
			groupTypeDesc = null;

			type = in_.get_byte();
			byte props = in_.get_byte();
			/* ^^ properties., could be :
			 * format | name | comment | offset | dimension
			 */

			switch((TypeKind)type)
			{
				case TypeKind.TYP_REFERENCE :
					size = in_.get_byte();
					break;
				case TypeKind.TYP_PDECIMAL :
				case TypeKind.TYP_DECIMAL :
					size = in_.get_byte();
					info = in_.get_byte();
					break;
				case TypeKind.TYP_STRING :
				case TypeKind.TYP_CSTRING :
				case TypeKind.TYP_PSTRING :
				case TypeKind.TYP_PICTURE :
					// For string types a picture, if present, directly follows the size and
					// precedes the name.
					size = (uint)in_.get_sized();
					if(0!=(props & PROP_PICTURE))
						picture = in_.get_cstring();
					break;
				case TypeKind.TYP_GROUP :
					size = in_.get_word();
					nfields = in_.get_word();
					info = in_.get_word();
					break;
				default :
					/* The size is known from the type. */
					size = (uint)Cla.TypeSize(type);
					break;
			}
			if(0!=(props & PROP_NAME))
				name = in_.get_cstring();
			if(0!=(props & PROP_COMMENT))
				comment = in_.get_cstring();
			if(0!=(props & PROP_OFFSET))
				offset = in_.get_sized();
			if(0!=(props & PROP_DIMENSIONS))
			{
				ndims = in_.get_byte();
				fixed(field_descriptor* t = &this)
					for(byte i = 0; i < ndims; i++)
						t->dim[i] = (uint)in_.get_sized();
			}
		}

		/// <summary>
		/// info is taken as the end of the group's nested field data relative to grp, so n is the
		/// length from fields onward. The copy gets a 14-byte header (type, zero props, size,
		/// nfields, total length) shaped like a group entry read by read().
		/// </summary>
		public unsafe void get_nested(void* grp, void* fields)
		{
			/* Claculate nested data space so we must copy it */
			uint n = info - (uint)((byte*)fields - (byte*)grp);
			byte*   mp = (byte*)mem.alloc(n + 2 + 12);
			groupTypeDesc = mp;
			*mp = (byte)TypeKind.TYP_GROUP;
			mp++;
			*mp = 0;
			mp++;
			*((uint*)mp) = size;
			mp += 4;
			*((uint*)mp) = nfields;
			mp += 4;
			*((uint*)mp) = n + 2 + 12;
			mem.move(mp + 4, (byte*)fields, n);
		}

		/// <summary>
		/// Return a ufo for the whole field (all array elements).
		/// If there's a picture then a Picture ufo is returned.
		/// </summary>
		/// <param name="base_">the data base to extract from</param>
		public unsafe VarUfo* field2ufo(void* base_)
		{
			return field2ufo(base_, 0);
		}

		/// <summary>
		/// field_descriptor::field2ufo
		///
		///	void *	: base - the data base to extract from
		///
		/// Return a ufo for the idx.th element of the field.
		/// If idx is zero, then the whole array is returned.
		/// If there's a picture then a Picture ufo is returned.
		/// </summary>
		public unsafe VarUfo* field2ufo(void* base_, uint idx)
		{
			VarUfo* ufo;
			byte* pos_ = (byte*)(base_) + offset;
			// Elements are numbered from 1; idx 0 and 1 both start at the field offset.
			if(idx > 1)
				pos_ = pos_ + size * (idx - 1);

			// picture is never null after read() since it defaults to ZERO, so checking the first
			// character is enough.
			if(*picture != 0)
				ufo = (VarUfo*)Cla.Picture2Ufo(pos_, picture, 0);
			else
				ufo = (VarUfo*)Cla.Mem2Ufo(pos_, type, info, size, 0);

			if(idx == 0)
			{
				/* For multi dimensional arrays must construct a n-array of ufo's. */
				fixed(field_descriptor* t = &this)
					for(int i = ndims; i != 0; i--)
						ufo = (VarUfo*)ArrayUfo.@new(ufo, t->dim[i-1], 0);
			}

			return ufo;
		}

		/// <summary>
		/// field_descriptor::matches
		///	field_descriptor *fd - a field descriptor to compare to
		///	int		 - true if fd matches (is a duplicate of) this.
		/// </summary>
		public unsafe int match(field_descriptor* fd)
		{
			if(
				(null == fd) ||
				(type != fd->type) ||
				(type == (byte)TypeKind.TYP_GROUP && nfields != fd->nfields) ||
				size != fd->size ||
				info != fd->info ||
				ndims != fd->ndims
			)
				return 0;
			fixed(field_descriptor* t = &this)
				for(int i = 0; i < ndims; i++)
					if(t->dim[i] != fd->dim[i])
						return 0;
			return 1;
		}
	}
}
