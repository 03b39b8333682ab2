/*
 * Checks that every file taking part in a view uses the same driver as the view's top file. The
 * ViewParser struct holds the walk state: the view descriptor, a cursor k over an array of file or
 * key block pointers, and a count n of entries consumed. ViewParser_ does the work, taking one
 * entry per view level and recursing depth-first into each join, so the pointer array must list
 * files in that same order.
 */
namespace Clarion.Driver
{
	public unsafe partial struct ViewParser : IViewParser
	{
		private int _n;
		
		public int n
		{
			get
			{
				return _n;
			}
			set
			{
				_n = value;
			}
		}
		private void** _k;
		
		public void** k
		{
			get
			{
				return _k;
			}
			set
			{
				_k = value;
			}
		}
		private ViewDesc* _Vd;
		
		public ViewDesc* Vd
		{
			get
			{
				return _Vd;
			}
			set
			{
				_Vd = value;
			}
		}
		private DrvFCB* _topFcb;
		
		public DrvFCB* topFcb
		{
			get
			{
				return _topFcb;
			}
			set
			{
				_topFcb = value;
			}
		}
		public static ViewParser* @new(ViewDesc* pVd, void** pK)
		{
			return new ViewParser_(pVd, pK).@_;
		}
		
		public void delete()
		{
			That.delete();
		}
		
		private ViewParser_ That
		{
			get
			{
				return ((ViewParser_)__Cla_Class.This((ulong)@_));
			}
		}
		public int IsValid(int Parent)
		{
			return That.IsValid(Parent);
		}
	}
	public unsafe class ViewParser_ : __Cla_Class
	{
		public ViewParser* @_
		{
			get
			{
				return ((ViewParser*)(an));
			}
		}

		protected ViewParser_()
		{
			@const(sizeof(ViewParser));
		}

		public ViewParser_(ViewDesc* pVd, void** pK) : this()
		{
			@_->Vd = pVd;
			@_->k = pK;
			@_->n = 0;
		}
		
		/// <summary>
		/// Returns 1 when this entry and all its joins match the top file's driver, otherwise 0; a
		/// null driver FCB skips the comparison.
		/// </summary>
		public int IsValid(int Parent)
		{ // true false....
			ClaFCBBLK* pFcbBlk = (ClaFCBBLK*)*@_->k;
			DrvFCB* pDrvFcb = (DrvFCB*)pFcbBlk->rblock;
			// Joined entries may be key descriptors rather than file blocks, told apart by cbSize;
			// for a key, the key's parent gives the file block.
			if (Parent != 0)
			{
				if (pFcbBlk->cbSize != sizeof(ClaFCBBLK))
				{
					ClaKEYDESC* key = (ClaKEYDESC*)*@_->k;
					pFcbBlk = key->parent;
					pDrvFcb = (DrvFCB*)pFcbBlk->rblock;
				}
			}
			else
			{
				@_->topFcb = pDrvFcb; // The TOP FCB is the overall file descriptor, which we need
				// to verify that you're not opening unassociated tables.
			}
			
			if (pDrvFcb != null && 
				@_->topFcb != null && 
				pDrvFcb->ip.Drv != @_->topFcb->ip.Drv)
				return 0;
				
			@_->k++;
			@_->n++;

			// set_join makes the i-th join the current level so the recursive call counts that
			// join's own sub-joins, and unset_join returns to this level.
			for (sbyte i = 1, njoins = @_->Vd->joins(); i <= njoins; i++)
			{
				@_->Vd->set_join((sbyte)(i));
				if (IsValid(1) == 0)
					return 0;
				@_->Vd->unset_join();
			}
			return 1;
		}
	}
}
