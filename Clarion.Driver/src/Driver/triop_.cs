/*
 * Gives triop nodes their behaviour on top of operation_. Only the range operator yields a value:
 * U takes the left operand's Ufo and selects between the right and far_right long values, and S, R
 * and L derive from that selection. SQL output is refused through the printer's Abort, so these
 * nodes can only be evaluated or printed in Clarion form. Fold and An extend the two-child logic
 * to the third child.
 */
namespace Clarion.Driver
{
	public class triop_ : operation_
	{
		public new unsafe triop * @_ { get { return (triop *)an; } }

		public unsafe triop_( node_kind k, node_type t )
			: base( sizeof(triop), k, t )
		{
			@_->far_right = null;
		}

		/// <summary>
		/// Releases the third operand through Cla.FreeParsed.
		/// </summary>
		protected override unsafe void destruct()
		{
			Cla.FreeParsed( (IVALUE *)@_->far_right );
		}

		/// <summary>
		/// Prints the base operator text, then the colon, far_right and the closing ] bracket.
		/// </summary>
		public override unsafe void print( ref EVALUATOR e, ref IPRINTER p )
		{
			operation__print( ref e, ref p );
			p.OutText( __Cla_Class.C( " : " ) );
			p.Print( ref e, (IVALUE *)@_->far_right );
			p.OutText( (sbyte)']' );
		}

		/// <summary>
		/// No SQL form exists for these nodes, so the printer is aborted.
		/// </summary>
		public override void printSQL( ref EVALUATOR e, ref IPRINTER p )
		{
			p.Abort();
		}

		public override void printSQLorder( ref EVALUATOR e, ref IPRINTER p )
		{
			p.Abort();
		}

		public override unsafe void S( ref EVALUATOR e )
		{
			Ufo * f = U( ref e );
			f->Push();
			f->delete();
		}

		/// <summary>
		/// The long value is R truncated toward zero.
		/// </summary>
		public override int L( ref EVALUATOR e )
		{
			return (int)R( ref e );
		}

		/// <summary>
		/// A range reads its selected Ufo as a real; any other operator goes through S and pops a
		/// real off the stack.
		/// </summary>
		public override unsafe double R( ref EVALUATOR e )
		{
			if( @_->op == node_operator.no_range )
			{
				Ufo * f = U( ref e );
				double r = f->Real();
				f->delete();
				return r;
			}
			S( ref e );
			return Cla.PopReal();
		}

		/// <summary>
		/// Selects from the left Ufo between the right and far_right long values and deletes the
		/// intermediate Ufo; the returned Ufo is the caller's to delete, as S does.
		/// </summary>
		public override unsafe Ufo * U( ref EVALUATOR e )
		{
			if( @_->op != node_operator.no_range || @_->left == null )
				return null;
			Ufo * o = @_->left->U( ref e );
			Ufo * f = o->Select( (uint)@_->right->L( ref e ), (uint)@_->far_right->L( ref e ) );
			o->delete();
			return f;
		}

		/// <summary>
		/// All three children are folded first; the node becomes a constant only when An at level 0
		/// is not unknown.
		/// </summary>
		public override unsafe node * Fold( ref EVALUATOR e, view_context * context, sbyte i )
		{
			@_->left = @_->left->Fold( ref e, context, i );
			@_->right = @_->right->Fold( ref e, context, i );
			@_->far_right = @_->far_right->Fold( ref e, context, i );
			if( An( ref e, context, 0, i ) == known_state.known_unknown ) return (node *)@_;
			constant * c = make_constant( ref e );
			Destroy();
			return (node *)c;
		}

		/// <summary>
		/// For a range the cached level ends up as the highest of the three children's levels:
		/// operation__An takes the higher of left and right, and far_right raises it further if
		/// needed.
		/// </summary>
		public override unsafe known_state An( ref EVALUATOR e, view_context * context,
			uint n, sbyte i )
		{
			if( @_->known == 0 )
			{
				operation__An( ref e, context, 0, i );
				@_->far_right->An( ref e, context, 0, i );
				if( @_->far_right->known > @_->known ) @_->known = @_->far_right->known;
			}
			return node__An( ref e, context, n, i );
		}
	}
}
