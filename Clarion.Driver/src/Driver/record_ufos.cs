/*
 * Keeps lazily created Ufo accessors for each field of a field_list, bound to a record buffer at
 * current_offset. Slots are numbered 0 to NFields inclusive, and a field with more than one
 * element gets its own array of per-element accessors. field creates accessors on demand through
 * Field2Ufo. set_base moves the accessors already created to a new buffer address, and clear frees
 * them so later calls build them again.
 */
namespace Clarion.Driver
{
	public unsafe partial struct record_ufos : i_record_ufos
	{
		private void* _current_offset;
		
		public void* current_offset
		{
			get
			{
				return _current_offset;
			}
			set
			{
				_current_offset = value;
			}
		}
		private field_list* _fldlist;
		
		public field_list* fldlist
		{
			get
			{
				return _fldlist;
			}
			set
			{
				_fldlist = value;
			}
		}
		private UfoDetails* _ufos;
		
		public UfoDetails* ufos
		{
			get
			{
				return _ufos;
			}
			set
			{
				_ufos = value;
			}
		}
		public static record_ufos* @new(field_list* lst, void* offset)
		{
			return new record_ufos_(lst, offset).@_;
		}
		
		public void delete()
		{
			That.delete();
		}
		
		private record_ufos_ That
		{
			get
			{
				return ((record_ufos_)__Cla_Class.This((ulong)@_));
			}
		}
		public Ufo* field(uint n)
		{
			return That.field(n);
		}
		public Ufo* field(uint n, uint dim)
		{
			return That.field(n, dim);
		}
		public void set_base(void* offset)
		{
			That.set_base(offset);
		}
		public void clear()
		{
			That.clear();
		}
		public uint fields()
		{
			return That.fields();
		}
	}
	public unsafe class record_ufos_ : __Cla_Class
	{
		public record_ufos* @_
		{
			get
			{
				return ((record_ufos*)(an));
			}
		}
		
		public record_ufos_(field_list* lst, void* offset)
		{
			@const(sizeof(record_ufos));
			@_->current_offset = offset;
			@_->fldlist = lst;
			
			// One zero-filled UfoDetails per field number, so every slot starts with no accessors
			// and no array.
			@_->ufos = (UfoDetails*)mem.calloc((uint)(lst->NFields() + 1), (uint)sizeof(UfoDetails));
		}
		
		public Ufo* field(uint n)
		{
			return field(n, 0);
		}
		
		/// <summary>
		/// Returns null when n exceeds NFields or dim exceeds the field's element count; arrayed
		/// fields accept dim 0 through dims, matching the dims+1 slots InitUfo allocates.
		/// </summary>
		public Ufo* field(uint n, uint dim)
		{
			if (n > @_->fldlist->NFields())
				return null;
			
			UfoDetails* ud = @_->ufos + n;
			InitUfo(n);
			
			if (dim > ud->dims)
				return null;
			
			if (ud->dims <= 1)
			{
				if (ud->ufo == null)
					ud->ufo = @_->fldlist->Field2Ufo(n, @_->current_offset);
				
				return (Ufo*)ud->ufo;
			}
			else
			{
				if (*(ud->ufos + dim) == null)
					*(ud->ufos + dim) = (VarUfo*)@_->fldlist->Field2Ufo(n, @_->current_offset, dim);
				
				return (Ufo*)(*(ud->ufos + dim));
			}
		}
		
		/// <summary>
		/// Shifts accessors by the distance between the old and new base instead of recreating
		/// them. For example, moving from 1000 to 1040 gives a diff of 40, and each existing
		/// accessor's address grows by 40. Accessors created later start from the new
		/// current_offset.
		/// </summary>
		public void set_base(void* offset)
		{
			int diff = (int)offset - (int)@_->current_offset;
			
			if (diff == 0) // no change
				return ;
			
			@_->current_offset = offset;
			
			uint nf = @_->fldlist->NFields();
			
			for (uint i = 0; i <= nf; i++)
			{
				UfoDetails* fld = @_->ufos + i;
				
				if (fld->ufos != null)
				{
					if (fld->dims <= 1)
					{
						if (fld->ufo != null)
							fld->ufo->SetAddress(fld->ufo->Address() + diff);
					}
					else
					{
						for (uint j = 0; j <= fld->dims; j++)
						{
							VarUfo* gn = (VarUfo*)(*(fld->ufos + j));
							
							if (gn != null)
								gn->SetAddress(gn->Address() + diff);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Only the accessors are freed; the per-field arrays and dims stay, so field can fill the
		/// same slots again.
		/// </summary>
		public void clear()
		{
			uint i;
			uint nf = fields();
			for (i = 0; i <= nf; i++)
			{
				UfoDetails* fld = @_->ufos + i;
				
				if (fld->dims <= 1)
				{
					mem.free((void*)fld->ufo);
					fld->ufo = null;
				}
				else if (fld->ufos != null)
				{
					for (uint j = 0; j <= fld->dims; j++)
					{
						mem.free((void*)(*(fld->ufos + j)));
						*(fld->ufos + j) = null;
					}
				}
			}
		}
		
		public uint fields()
		{
			return @_->fldlist->NFields();
		}
		
		/// <summary>
		/// Fills dims from the field's element count while the slot has no array; arrayed fields
		/// get a zero-filled array of dims+1 accessor pointers.
		/// </summary>
		private void InitUfo(uint n)
		{
			UfoDetails* ud = @_->ufos + n;
			
			if (ud->ufos == null)
			{
				field_descriptor* fld = @_->fldlist->Field(n);
				ud->dims = fld->nelements();
				
				if (ud->dims <= 1)
					ud->ufo = null;
				else
					ud->ufos = (VarUfo**)mem.calloc((uint)(ud->dims + 1), (uint)sizeof(Ufo*));
			}
		}
	}
}
