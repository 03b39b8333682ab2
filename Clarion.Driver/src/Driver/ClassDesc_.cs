/*
 * Builds a flat table of field descriptors from a class or group type definition held in a byte
 * buffer. Build checks that the buffer starts with the TCLASSGROUP tag and reads the field count
 * from it. It then allocates count+1 descriptors and fills them by walking the definition with an
 * InByteStream. Slot 0 describes the group itself, and each nested group's members follow it
 * depth-first. Field and FieldDesc index that table, and Definition hands back the raw buffer or a
 * copy of it.
 */
using System;
namespace Clarion.Driver
{
	public unsafe class ClassDesc_ : field_list_
	{
		public ClassDesc* @_
		{
			get
			{
				return ((ClassDesc*)(an));
			}
		}
		
		/// <summary>
		/// Any nonzero dyn is normalised to 1 before init stores it as freemem.
		/// </summary>
		public ClassDesc_(byte* b, byte dyn) : this()
		{
			byte bdyn;
			{
				if (dyn == 0)
					bdyn = 0;
				else
					bdyn = 1;
			}
			Build(b, bdyn);
		}
		
		public ClassDesc_(byte* b) : this(b, 0)
		{
		}
		
		public ClassDesc_()
		{
			@const(sizeof(ClassDesc));
			@_->fields = null;
		}
		
		/// <summary>
		/// Reads the field count as a uint at byte offset 6 of the type definition.
		/// </summary>
		public uint NFIELDS(byte* gtype)
		{
			return *((uint*)((nint)(gtype) + 2 + 4));
		}
		public void Build(byte* b, byte dyn)
		{
			init(dyn);
			
			if (b != null && *b == 22 /* TCLASSGROUP */)
			{
				@_->@base = b;
				// The table gets nfields+1 slots because slot 0 holds the group header and the
				// members are numbered 1 to nfields.
				@_->nfields = NFIELDS(b);
				
				// Ok, now allocate an array of field descriptors, and build them.
				@_->fields = (field_descriptor*)mem.calloc(@_->nfields + 1, (uint)sizeof(field_descriptor));
				build();
			}
			else
			{
				@_->@base = null;
				@_->nfields = 0;
			}
		}
		public void* Definition()
		{
			return @_->@base;
		}
		
		/// <summary>
		/// The caller gets a separate buffer of TDSIZE bytes copied from the definition, and target
		/// is null when no class definition is held.
		/// </summary>
		public void Definition(ref byte* target)
		{
			if (@_->@base != null && *@_->@base == 22 /* TCLASSGROUP */)
			{
				uint size = TDSIZE(@_->@base);
				
				target = (byte*)mem.alloc(size);
				mem.move(target, @_->@base, size);
			}
			else
				target = null;
		}
		
		public override uint NFields()
		{
			return @_->nfields;
		}
		
		/// <summary>
		/// Valid indices run from 0 (the group itself) to nfields inclusive; any other index, or a
		/// table never built, yields null.
		/// </summary>
		public override field_descriptor* Field(uint i)
		{
			if (@_->fields != null && i <= @_->nfields)
				return (@_->fields + i);
			else
				return null;
		}
		
		public field_descriptor* FieldDesc(uint i)
		{
			if (@_->fields != null && i <= @_->nfields)
				return (@_->fields + i);
			else
				return null;
		}
		
		public void build()
		{
			InByteStream bs = new InByteStream(@_->@base);
			field_descriptor* fd = @_->fields;			
			
			fd->read(ref bs);
			fd->offset = 0;
			
			build(ref bs, 0);
		}
		
		/// <summary>
		/// Reads the gnfields members of the group in slot fldno into the slots after it and
		/// returns gnfields. Each read offset is added to the running offset, which after every
		/// field becomes that field's end (offset + size * elements). For example, with the group
		/// at 0, a 4-byte field read with offset 0 lands at 0 and a following field read with
		/// offset 0 lands at 4.
		/// </summary>
		public uint build(ref InByteStream bs, uint fldno)
		{
			assert(fldno <= @_->nfields);
			
			field_descriptor* fd = @_->fields + fldno;
			
			assert(fd->type == 22 /* TCLASSGROUP */);
			
			byte lev = (byte)(fd->level + 1);
			uint offset = (uint)fd->offset;
			uint gnfields = fd->nfields;
			uint i = 1;
			
			assert((gnfields + fldno) <= @_->nfields);
			for (; i <= gnfields; i++)
			{
				void* start = bs.pointer();
				fd = @_->fields + (i + fldno);
				fd->read(ref bs);
				
				fd->level = lev;
				fd->offset += (int)offset;
				offset = (uint)(fd->offset) + (fd->size * fd->nelements());
				
				if (fd->type == 22 /* TCLASSGROUP */)
				{
					fd->get_nested(start, bs.pointer());
					// A nested group's members take the next slots, so the index jumps past them;
					// a group's nfields must therefore count all of its descendants for the
					// closing assert to hold.
					i += build(ref bs, i + fldno);
				}
				
			}
			assert(i == (gnfields + 1));
			return gnfields;
		}
		
		public void init(byte dyn)
		{
			@_->freemem = dyn;
		}

		/// <summary>
		/// Reads the definition's total size as a uint at byte offset 10.
		/// </summary>
		private uint TDSIZE(byte* gtype)
		{
			return *((uint*)((nint)(gtype) + 2 + 8));
		}
	}
}
