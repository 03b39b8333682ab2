/*
 * ViewDesc is a value-type view descriptor that keeps the base descriptor's fields plus
 * hold_block, newed and size. Each of its methods forwards to the ViewDesc_ object found from the
 * struct's own address. ViewDesc_ builds the description in the block it holds, either the
 * caller's or one it allocates. extend_block adds to size as bytes are reserved. print turns the
 * description into text, one character at a time, on the Clarion string stack.
 */
using Clarion;

namespace Clarion.Driver
{
	public unsafe struct ViewDesc : IViewDesc, i_view_descriptor
	{
		private view_descriptor view_descriptor;
		
		public sbyte* finger
		{
			get
			{
				return this.view_descriptor.finger;
			}
			set
			{
				this.view_descriptor.finger = value;
			}
		}
		
		public sbyte* inblock
		{
			get
			{
				return this.view_descriptor.inblock;
			}
			set
			{
				this.view_descriptor.inblock = value;
			}
		}
		
		public sbyte expected_components
		{
			get
			{
				return this.view_descriptor.expected_components;
			}
			set
			{
				this.view_descriptor.expected_components = value;
			}
		}
		
		public sbyte outtab
		{
			get
			{
				return this.view_descriptor.outtab;
			}
			set
			{
				this.view_descriptor.outtab = value;
			}
		}
		
		public sbyte dotab
		{
			get
			{
				return this.view_descriptor.dotab;
			}
			set
			{
				this.view_descriptor.dotab = value;
			}
		}
		
		public sbyte curnest
		{
			get
			{
				return this.view_descriptor.curnest;
			}
			set
			{
				this.view_descriptor.curnest = value;
			}
		}
		
		public wait_type waiting
		{
			get
			{
				return this.view_descriptor.waiting;
			}
			set
			{
				this.view_descriptor.waiting = value;
			}
		}
		
		/// <summary>
		/// nest has no setter because it points into the embedded descriptor's fixed nesting
		/// storage.
		/// </summary>
		public tag_nest* nest
		{
			get
			{
				return this.view_descriptor.nest;
			}
		}
		
		private sbyte* _hold_block;
		
		public sbyte* hold_block
		{
			get
			{
				return _hold_block;
			}
			set
			{
				_hold_block = value;
			}
		}
		private sbyte _newed;
		
		public sbyte newed
		{
			get
			{
				return _newed;
			}
			set
			{
				_newed = value;
			}
		}

		private uint _size;
		
		public uint size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = value;
			}
		}

		/// <summary>
		/// A null block makes the new descriptor allocate and own its buffer.
		/// </summary>
		public static ViewDesc* @new(sbyte* block)
		{
			return new ViewDesc_(block).@_;
		}
		
		public void delete()
		{
			That.delete();
		}
		
		/// <summary>
		/// This pointer is also the key that That uses to look up the managing ViewDesc_ object.
		/// </summary>
		public ViewDesc* @_
		{
			get
			{
				return ((ViewDesc*)(this.view_descriptor.@_));
			}
		}
		
		private ViewDesc_ That
		{
			get
			{
				return ((ViewDesc_)__Cla_Class.This((ulong)@_));
			}
		}
		public void extend_block(uint n)
		{
			That.extend_block(n);
		}
		public void error(uint n)
		{
			That.error(n);
		}
		public void out_char(sbyte c)
		{
			That.out_char(c);
		}
		public sbyte joins()
		{
			return That.joins();
		}
		public void set_join(sbyte n)
		{
			That.set_join(n);
		}
		public void unset_join()
		{
			That.unset_join();
		}
		public ushort fields()
		{
			return That.fields();
		}
		public void join(sbyte components)
		{
			That.join(components);
		}
		public sbyte components()
		{
			return That.components();
		}
		public ushort field(ushort n)
		{
			return That.field(n);
		}
		public ushort memo(ushort n)
		{
			return That.memo(n);
		}
	}
	/// <summary>
	/// View descriptor whose output is built up on the Clarion string stack and whose errors set a
	/// runtime error code.
	/// </summary>
	public unsafe class ViewDesc_ : view_descriptor_
	{
		const int BADTYPD = 75;

		public ViewDesc* @_
		{
			get
			{
				return ((ViewDesc*)(an));
			}
		}
		
		public ViewDesc_(sbyte* block)
		{
			// The storage is sized for ViewDesc, so hold_block, newed and size fit alongside the
			// base descriptor fields.
			@const(sizeof(ViewDesc));
			// With no caller block a 64000-byte buffer is allocated and owned, and freed in
			// destruct.
			if (block != null)
				@_->newed = 0;
			else
				@_->newed = 1;
			// size starts at zero, and each extend_block made while building adds to it.
			@_->size = 0;
			if (@_->newed != 0)
				@_->hold_block = (sbyte*)mem.alloc(64000);
			else
				@_->hold_block = block;
				
			// setup points inblock and finger at hold_block, so building writes straight into the
			// held buffer.
			setup(@_->hold_block);
		}
		protected override void destruct()
		{
			if (@_->newed != 0)
				mem.free((void*)@_->hold_block);
		}
		
		private sbyte* YieldBlock()
		{
			// For example, after reservations of 1, 1 and 2 bytes, size is 4 and a 4-byte copy is
			// returned; that copy is not freed here.
			sbyte* b = (sbyte*)mem.alloc(@_->size);
			// size counts only bytes reserved through extend_block, so the copy covers just the
			// written description.
			mem.cpy((void*)b, (void*)@_->hold_block, @_->size);
			return b;
		}
		
		private void Desc2Stack()
		{
			// Starts with an empty string that each out_char concatenates onto.
			Cla.PushCString("");
			print();
		}
		
		public override void error(uint n)
		{
			// n is ignored, so every descriptor error sets the same BADTYPD code.
			Cla.seterror(BADTYPD);
		}
		
		public override void out_char(sbyte c)
		{
			// Each character is pushed as a one-byte string and joined onto the string below it,
			// so the finished text ends up as one string.
			Cla.PushString(&c, 1);
			Cla.StackConcat();
		}

		/// <summary>
		/// Only counts bytes; the writes go into hold_block with no bound checked here.
		/// </summary>
		public override void extend_block(uint n)
		{
			@_->size += n;
		}
	}
}
