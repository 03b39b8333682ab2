/*
 * Backs a variable node whose value comes from the Ufo held in var. Evaluation reads that Ufo
 * directly, U hands out a clone of it, and An asks the view context whether var is in the buffer
 * in order to set the known level. Once the variable is known at level 0, Fold replaces the node
 * with a constant.
 */
using System.Linq;

namespace Clarion.Driver
{
	public class variable_ : node_
	{
		public unsafe variable * @_ { get { return (variable *)an; } }

		public unsafe variable_( node_kind k, node_type t )
			: base( sizeof(variable), k, t )
		{
			@_->var = null;
		}

		/// <summary>
		/// Deletes the owned Ufo and clears the pointer, then frees the from string with mem.free.
		/// </summary>
		protected override unsafe void destruct()
		{
			if( @_->var != null )
			{
				@_->var->delete();
				@_->var = null;
			}
			mem.free( @_->from );
		}

		public override void printSQLorder( ref EVALUATOR e, ref IPRINTER p )
		{
			printSQL( ref e, ref p );
		}

		public override unsafe void S( ref EVALUATOR e )
		{
			@_->var->Push();
		}

		public override unsafe int L( ref EVALUATOR e )
		{
			return @_->var->Long();
		}

		public override unsafe double R( ref EVALUATOR e )
		{
			return @_->var->Real();
		}

		public override unsafe Ufo * U( ref EVALUATOR e )
		{
			// Returns a clone rather than var itself, so callers such as operation_ can delete
			// whatever U gives them.
			return @_->var->Clone( 0 );
		}

		public override unsafe node * Fold( ref EVALUATOR e, view_context * context, sbyte i )
		{
			if( An( ref e, context, 0, i ) == known_state.known_unknown )
				return (node *)@_;
			constant * c = make_constant( ref e );
			Destroy();
			return (node *)c;
		}

		/// <summary>
		/// The level is taken once from the view context's in_buffer check for var and i; node__An
		/// then compares it with n.
		/// </summary>
		public override unsafe known_state An( ref EVALUATOR e, view_context * context, uint n, sbyte i )
		{
			if( @_->known == 0 )
				@_->known = context->in_buffer( @_->var, i );
			return node__An( ref e, context, n, i );
		}

		/// <summary>
		/// Answering 1 lets operation_.AnR still settle a comparison at level n when the other side
		/// is known below n.
		/// </summary>
		public override sbyte AnROK()
		{
			return 1;
		}
	}
}
