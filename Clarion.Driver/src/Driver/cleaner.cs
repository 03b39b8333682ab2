namespace Clarion.Driver
{

	using System;

	internal partial class cleaner
	{

		/// <summary>
		/// Bit ORed into a field type when the field starts inside the extent of an earlier field,
		/// marking it as overlapping.
		/// </summary>
		public const int OVERFLAG = 128; // FD is out of field range
		public const int MINSTRINGSIZE = 16; // min size of string we want to clean

		/// <summary>
		/// Entry 0 is a root group whose N is the field count and whose size is the total record
		/// extent; entries follow in declaration order with groups before their members.
		/// </summary>
		public unsafe FieldData* Fields;	// 0 means no cleanables


		public unsafe cleaner(ClassDesc* td) // constructor
		{
			// First pass - find string and group fields. Store them in table
			uint		i;
			uint		end;
			uint		n = td->NFields();
			// One extra entry for the root at index 0, so field numbers 1..n index directly.
			Fields = (FieldData*)mem.calloc(n + 1, (uint)sizeof(FieldData));
			if(null == Fields)
			{
				Cla.seterror(8);
				return;
			}
			Fields[0].ofs = 0;
			Fields[0].size = 0; // seek in store_group;
			Fields[0].dim = 1;
			Fields[0].N = n;
			Fields[0].type = TypeKind.TYP_GROUP;
			end = 0;
			for(i = 1; i <= n; i++)
			{
				field_descriptor* fdi = td->FieldDesc(i);
				uint	ofs = (uint)fdi->offset;
				var fd_type = (TypeKind)fdi->type;
				// Only C and P strings and groups can hold pads; everything else is marked TYP_END
				// so later passes skip it.
				if(fd_type != TypeKind.TYP_CSTRING && fd_type != TypeKind.TYP_PSTRING && fd_type != TypeKind.TYP_GROUP)
				{
					fd_type = TypeKind.TYP_END;		// We aren't interesting
				}
				if(ofs < end)
				{
					fd_type |= ((TypeKind)OVERFLAG);
				}
				FieldData *fp = (Fields + i);
				fp->ofs = ofs;
				fp->size = fdi->size;
				fp->dim = fdi->nelements();
				fp->N = fdi->nfields;
				fp->type = fd_type;
				// Tracks the furthest byte reached; a field whose offset lies below that end
				// overlaps a previous one.
				ofs += fp->size * fp->dim;
				if(ofs > end)
				{
					end = ofs;
				}
			}
			Fields->size = end;

			// Second pass - find pad fields
			if(0!=find_pads(0, n))
			{
				// Third pass - sqeeze out fields of no interest
				sqeeze();
			}
			else
			{
				// No padding strings found: the table is dropped and Fields stays null, which pad
				// callers treat as nothing to clean.
				mem.free(Fields);
				Fields = null;
			}
		}

		unsafe ~cleaner() // destructor
		{
			if(null!=Fields)
				mem.free(Fields);
		}

		public unsafe void pad(void* buffer)
		{
			pad(buffer, 0);
		}

		/// <summary>
		/// Walks siblings in (lo..hi], skipping each child's N members; unused entries are set to
		/// TYP_END so sqeeze can drop them. A group counts only if its members contain pads.
		/// </summary>
		unsafe uint find_pads(uint lo, uint hi)
		{
			/* Count chunks of data in interval (lo..hi] which are of interest
			 * to store/retrive
			 */
			uint	find_idx;
			uint	res = 0;

			for(find_idx = lo + 1; find_idx <= hi; find_idx++)
			{
				uint	cc = 0; // chunk count
				FieldData *f = &Fields[find_idx];
				if(f->type != TypeKind.TYP_END && (f->type & ((TypeKind)OVERFLAG)) == 0)
				{
					// Field is Of interest
					if(0==look_over(find_idx, hi))
					{
						// Field is not overlaped
						switch(f->type)
						{
						case TypeKind.TYP_GROUP:
							cc = find_pads(find_idx, find_idx + f->N);
							break;
						case TypeKind.TYP_CSTRING:
						case TypeKind.TYP_PSTRING:
							// Strings shorter than MINSTRINGSIZE are not worth padding and are
							// dropped.
							if(f->size >= MINSTRINGSIZE)
							{
								cc = 1; // String of maximum length
							}
							break;
						default:
							break;
						}
					}
				}
				if(cc != 0)
					res += cc;
				else
					f->type = TypeKind.TYP_END;
				find_idx += f->N;
			}
			return res;
		}

		/// <summary>
		/// Returns 1 when a later sibling within hi starts at the same offset, as with OVER fields;
		/// such fields are left alone.
		/// </summary>
		unsafe byte look_over(uint lo, uint hi)
		{
			var f = Fields + lo;
			uint oi = lo + f->N;
			while(++oi <= hi)
			{
				FieldData *of = &Fields[oi];
				if(f->ofs == of->ofs)
				{
					return 1;
				}
				oi += of->N;
			}
			return 0;
		}

		unsafe void sqeeze()
		{
			// First count number of fields of interest
			uint	n = 0, tot = Fields->N;
			uint	i;
			// Counts surviving entries; a dropped group skips its members, which were never
			// counted.
			for(i = 1; i <= tot; i++)
			{
				FieldData *f = &Fields[i];
				if(f->type != TypeKind.TYP_END)
				{
					n++;
				}
				else
				{
					i += f->N;
				}
			}
			// Shrink table to appropriate size
			FieldData* p = (FieldData*)mem.calloc((n + 1), (uint)sizeof(FieldData));
			if(null == p)
			{
				mem.free(Fields);
				Fields = null;
				Cla.seterror(8);
				return;
			}
			*p = *Fields;
			sqeeze(p, 0, 0, tot);
			mem.free(Fields);
			Fields = p;
		}

		/// <summary>
		/// Copies surviving entries of (lo..hi] into pads after index idx and sets that parent's N
		/// to the total number of descendants kept; returns the last index written.
		/// </summary>
		unsafe uint sqeeze(FieldData* pads, uint idx, uint lo, uint hi)
		{
			/* Recursively shrink a padclass so it only contains fields of interest. */
			uint	i = lo, j = idx;
			FieldData *t = &pads[idx];
			t->N = 0;
			for(++i; i <= hi; i++)
			{
				FieldData *f = &Fields[i];
				if(f->type != TypeKind.TYP_END)
				{
					FieldData *pad = &pads[++j];
					*pad = *f;
					if(f->type == TypeKind.TYP_GROUP)
					{
						j = sqeeze(pads, j, i, i + f->N);
						// A group's N covers all its nested descendants, so the parent adds them
						// as well as the group itself.
						t->N += pad->N;
					}
					t->N++;
				}
				i += f->N;
			}
			return j;
		}
	}
}
