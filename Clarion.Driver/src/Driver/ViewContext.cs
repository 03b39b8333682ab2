/*
 * Maps a variable to the name of the file field it occupies in a view's record buffers.
 * ViewContext holds the view control block and an entry count n. yield_name walks the first n
 * pointers of vcb->k, each either a file block or a key descriptor whose parent file is used
 * instead, and in_buffer reports whether any match exists.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;


namespace Clarion.Driver {
	public unsafe struct ViewContext : IViewContext {
		cla_print_context cla_print_context;

		public ClaVCBBLK* vcb
		{
			get
			{   return this.cla_print_context.vcb;
			}
			set
			{   this.cla_print_context.vcb = value;
			}
		}

		uint _n;
		public uint n
		{
			get
			{   return this._n;
			}
			set
			{   this._n = value;
			}
		}

		public static ViewContext* @new( ClaVCBBLK* Vcb, uint n )
		{
			return new ViewContext_( Vcb, n )._;
		}

		public void delete()
		{   this.That.delete();
		}

		public ViewContext* _
		{
			get
			{   return ( ViewContext* )this.cla_print_context._;
			}
		}
		private ViewContext_ That
		{
			get
			{   return ( ViewContext_ )__Cla_Class.This( ( uint )this._ );
			}
		}

		public uint in_buffer( Ufo* u, sbyte caseless )
		{   return this.That.in_buffer( u, caseless );
		}

		public sbyte* yield_name( Ufo* u )
		{   return this.That.yield_name( u );
		}
	}

	public unsafe class ViewContext_ : cla_print_context_ {

		public ViewContext* _
		{
			get
			{   return ( ViewContext* )this.an;
			}
		}

		public ViewContext_( ClaVCBBLK* Vcb, uint n )
		{   this.@const( sizeof( ViewContext ) );
			this._->vcb = Vcb;
			this._->n = n;
		}
		public override uint in_buffer( Ufo* var, sbyte c )
		{
			if ( this.yield_name( var ) == null )
				return 0;
			return 1;
		}
		public override sbyte* yield_name( Ufo* var )
		{
			void** kp = this._->vcb->k;
			for ( int i = 0; i < this._->n; i++, kp++ )
			{ ClaFCBBLK* fcb = ( ClaFCBBLK* )*kp;
				// A block whose cbSize differs from that of ClaFCBBLK is taken as a key descriptor
				// and replaced by its parent file.
				if ( fcb->cbSize != sizeof( ClaFCBBLK ) )
				{ ClaKEYDESC* kd = ( ClaKEYDESC* )*kp;
					fcb = kd->parent;
				}
				DrvFCB* drvFCB = ( DrvFCB* )fcb->rblock;
				for ( int j = 0; j < drvFCB->fldCnt; j++ )
				{ DrvFLD* drvFLD = drvFCB->fldArr + j;
					// A field matches when its address in the record buffer equals the variable's
					// address and its length equals the variable's size; the label is returned
					// when the field has no name.
					if ( ( int )fcb->rec_buf + ( int )drvFLD->fldOfs == ( int )Cla.AddressUfo( var ) && drvFLD->fldLen == var->Size() )
					{
						if ( drvFLD->fldName == null )
							return drvFLD->labName;
						return drvFLD->fldName;
					}
				}
			}
			return null;
		}
	}
}
