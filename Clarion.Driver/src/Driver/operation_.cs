/*
 * Evaluates and rewrites operator nodes held in an operation struct. Values are produced on demand
 * in several forms: S pushes onto the runtime stack, L gives an integer number or 0/1 truth, R
 * gives a double, and U gives a Ufo for operator value 0. Fold walks the tree bottom-up and
 * replaces a subtree with a constant when An reports it known at level 0, then destroys the old
 * node, so callers must keep the pointer Fold returns. An and AnR cache in known the level from
 * which a node's value is known, and apply three-valued logic to AND, OR and NOT.
 */
namespace Clarion.Driver
{
	public partial class operation_ : node_
	{
		/// <summary>
		/// Reads the base class's an allocation as an operation struct.
		/// </summary>
		public unsafe operation * @_ { get { return (operation *)an; } }

		/// <summary>
		/// Children start null, and U returns null rather than reading a missing left child.
		/// </summary>
		public unsafe operation_( node_kind k, node_type t )
			: base( sizeof(operation), k, t )
		{
			@_->left = null;
			@_->right = null;
		}

		/// <summary>
		/// Lets triop_ reserve sizeof(triop) bytes so its extra far_right field lies inside the
		/// allocation.
		/// </summary>
		public unsafe operation_( int size, node_kind k, node_type t )
			: base( size, k, t )
		{
			@_->left = null;
			@_->right = null;
		}

		/// <summary>
		/// Routes through operation__print so that triop_.print can emit the same base text and
		/// then append its own suffix.
		/// </summary>
		public override void print( ref EVALUATOR e, ref IPRINTER p )
		{
			operation__print( ref e, ref p );
		}

		/// <summary>
		/// When func begins with a space it is written as a prefix with no parentheses; otherwise
		/// the operand is wrapped, so func F with operand x prints F(x) followed by end.
		/// </summary>
		unsafe void printFunc( ref EVALUATOR e, ref IPRINTER p,
			sbyte * func, node * param, sbyte * end )
		{
			p.OutText( func );
			if( *func != 32 /* ' ' */) p.OutText( (sbyte)'(' );
			( *param ).printSQL( ref e, ref p );
			if( *func != 32 /* ' ' */) p.OutText( (sbyte)')' );
			p.OutText( end );
		}

		/// <summary>
		/// With upper nonzero the operand goes through printFunc under upperName; with upper zero
		/// it is printed bare and end is not written at all.
		/// </summary>
		unsafe void printUpper( ref EVALUATOR e, ref IPRINTER p,
			int upper, sbyte * upperName, node * param, sbyte * end )
		{
			if( upper != 0 ) printFunc( ref e, ref p, upperName, param, end );
			else( *param ).printSQL( ref e, ref p );
		}

		/// <summary>
		/// The SQL print context supplies opening and closing delimiters; a delimiter left null is
		/// skipped, so only the operand text appears in that case.
		/// </summary>
		public unsafe void printsqlstring( ref EVALUATOR e, ref IPRINTER p,
			node * n )
		{
			sbyte * start = null;
			sbyte * end = null;
			sql_print_context * c = (sql_print_context *)p.Context();
			c->@string( ref start, ref end );
			if( start != null ) p.OutText( start );
			( *n ).printSQL( ref e, ref p );
			if( end != null ) p.OutText( end );
		}

		/// <summary>
		/// A negated sort key becomes its operand's own order text plus DESC, so -x orders as x
		/// DESC; every other operator prints as a normal expression.
		/// </summary>
		public override unsafe void printSQLorder( ref EVALUATOR e, ref IPRINTER p )
		{
			node_operator o = @_->op;
			switch( o )
			{
				case node_operator.no_negate: ( @_->left )->printSQLorder( ref e, ref p );
					p.OutText( __Cla_Class.C( " DESC" ) ); return;
				default: print( ref e, ref p ); return;
			}
		}

		public override void printClarion( ref EVALUATOR e, ref IPRINTER p )
		{
			print( ref e, ref p );
		}

		/// <summary>
		/// For concatenation the left string is pushed before the right one, and StackConcat joins
		/// them in that order. Operator 0 pushes the selected Ufo and then deletes it, because U
		/// returns a new Ufo the caller owns. Any other operator pushes its real value.
		/// </summary>
		public override unsafe void S( ref EVALUATOR e )
		{
			if( @_->op == node_operator.no_concat )
			{
				( @_->left )->S( ref e );
				( @_->right )->S( ref e );
				Cla.StackConcat();
			}
			else if( @_->op == 0 )
			{
				Ufo * f = U( ref e );
				f->Push();
				f->delete();
			}
			else
			{
				Cla.PushReal( R( ref e ) );
			}
		}

		public override unsafe int L( ref EVALUATOR e )
		{
			switch( @_->op )
			{
				case node_operator.no_negate: return -@_->left->L( ref e );
				case node_operator.no_not:
					if( @_->left->B( ref e ) != 0 ) return 0; else return 1;

				// Relationals eval in LVAL format!

				case node_operator.no_and:
				case node_operator.no_or:
				case node_operator.no_xor: {
						// AND, OR and XOR evaluate both sides through B with no short-circuit,
						// then reduce the result to 0 or 1.
						int l = @_->left->B( ref e );
						int r = @_->right->B( ref e );
						switch( @_->op )
						{
							case node_operator.no_and:
								if( l == 0 || r == 0 )
									return 0;
								else return 1;
							case node_operator.no_or:
								if( l == 0 && r == 0 )
									return 0;
								else return 1;
							case node_operator.no_xor:
								if( ( l ^ r ) == 0 )
									return 0;
								else return 1;
							default:
								assert( 0 );
								break;
						}
					}
					break;
				case node_operator.no_eq:
				case node_operator.no_neq:
				case node_operator.no_lt:
				case node_operator.no_gt:
				case node_operator.no_leq:
				case node_operator.no_geq: {
						int cmp;
						// The comparison mode follows the operand types. When both types are at
						// most 1 the values are compared as longs. Otherwise, if either type is
						// below 4, they are compared as reals, so a type 0 side against a type 5
						// side goes through R. Only when both types are 4 or more are the values
						// pushed and compared on the stack.
						if( (int)@_->left->type <= 1 && (int)@_->right->type <= 1 )
						{
							int l = @_->left->L( ref e );
							int r = @_->right->L( ref e );
							cmp = l == r ? 0 : ( l < r ? -1 : 1 );
						}
						else if( (int)@_->left->type < 4 || (int)@_->right->type < 4 )
						{
							double l = @_->left->R( ref e );
							double r = @_->right->R( ref e );
							// Two reals count as equal only when Cla.realdistinct returns 0;
							// otherwise plain ordering gives -1 or 1.
							if( Cla.realdistinct( l, r ) != 0 ) cmp = l < r ? -1 : 1;
							else cmp = 0;
						}
						else
						{
							@_->left->S( ref e );
							@_->right->S( ref e );
							cmp = Cla.StackCompare();
						}
						// cmp is -1, 0 or 1. For example, comparing 3 with 5 gives -1, so no_lt,
						// no_leq and no_neq yield 1 while no_gt, no_geq and no_eq yield 0.
						switch( @_->op )
						{
							case node_operator.no_eq: if( cmp != 0 ) return 0; else return 1;
							case node_operator.no_neq: if( cmp == 0 ) return 0; else return 1;
							case node_operator.no_lt: if( cmp >= 0 ) return 0; else return 1;
							case node_operator.no_gt: if( cmp <= 0 ) return 0; else return 1;
							case node_operator.no_leq: if( cmp > 0 ) return 0; else return 1;
							case node_operator.no_geq: if( cmp < 0 ) return 0; else return 1;
							default: assert( 0 ); break;
						}
					}
					break;
				default:
					// Arithmetic operators get their long value by truncating R.
					return (int)R( ref e );
			}
			// Reached only when an inner switch hits its assert.
			return 0;
		}

		public override unsafe double R( ref EVALUATOR e )
		{
			if( @_->op == node_operator.no_concat )
			{
				// Concatenation has no numeric form of its own, so its string is built on the
				// stack and popped back as a real.
				S( ref e );
				return Cla.PopReal();
			}
			else if( @_->op == 0 )
			{
				Ufo * f = U( ref e );
				double r = f->Real();
				f->delete();
				return r;
			}

			// Relies on no_eq through no_xor being contiguous in node_operator; those operators
			// return the 0 or 1 that L produces.
			if( (int)@_->op >= (int)node_operator.no_eq &&
				 (int)@_->op <= (int)node_operator.no_xor )
				return L( ref e );

			double l = @_->left->R( ref e );
			// Only nk_binaryop nodes read the right child, and the left side is always evaluated
			// first.
			if( @_->kind == node_kind.nk_binaryop )
			{
				double r = @_->right->R( ref e );
				switch( @_->op )
				{
					case node_operator.no_add: return l + r;
					case node_operator.no_sub: return l - r;
					case node_operator.no_mul: return l * r;
					case node_operator.no_div: return l / r;
					case node_operator.no_power: return Cla.realpower( l, r );
					case node_operator.no_modulus: return Cla.modulus( l, r );
					default: assert( 0 ); break;
				}
			}
			else if( @_->op == node_operator.no_negate )
			{
				return -l;
			}
			else if( @_->op == node_operator.no_not )
			{
				// NOT of a real gives 1.0 when the operand is not distinct from 0.0, and 0.0
				// otherwise.
				return Cla.realdistinct( l, 0.0 ) != 0 ? 0.0 : 1.0;
			}
			assert( 0 );
			return 0.0;
		}

		/// <summary>
		/// Operator 0 selects from the left Ufo using the right side's long value. The intermediate
		/// Ufo is deleted here and the returned one belongs to the caller. Any other operator
		/// yields null.
		/// </summary>
		public override unsafe Ufo * U( ref EVALUATOR e )
		{
			if( @_->op != 0 || @_->left == null ) return null;
			Ufo * o = @_->left->U( ref e );
			Ufo * f = o->Select( (uint)@_->right->L( ref e ) );
			o->delete();
			return f;
		}

		public override unsafe node * Fold( ref EVALUATOR e, view_context * context, sbyte i )
		{
			// Children are folded first and their returned pointers stored back, because a folded
			// child may have been replaced by a constant.
			@_->left = @_->left->Fold( ref e, context, i );
			if( @_->op == node_operator.no_not || @_->op == node_operator.no_negate )
			{
				// A unary node is settled as soon as its operand is. The constant is built before
				// Destroy runs.
				if( @_->left->An( ref e, context, 0, i ) != known_state.known_unknown )
				{
					constant * c = make_constant( ref e );
					Destroy();
					return (node *)c;
				}
				return (node *)@_;
			}
			@_->right = @_->right->Fold( ref e, context, i );
			// The range from no_and up to, but not including, no_xor gets three-valued handling
			// here; XOR falls to the plain both-sides rule below.
			if( (int)@_->op >= (int)node_operator.no_and &&
				 (int)@_->op < (int)node_operator.no_xor )
			{
				known_state l = @_->left->An( ref e, context, 0, i );
				known_state r = @_->right->An( ref e, context, 0, i );
				// State 0 plays the part of true, matching An. AND with a false side or two true
				// sides, and OR with a true side or two false sides, are settled and become
				// constants.
				if( ( (@_->op == node_operator.no_and) &&
						( l == known_state.known_false ||
							r == known_state.known_false ||
							( l == 0 && r == 0 )
						) )
				  ||
					( (@_->op == node_operator.no_or) &&
						( l == 0 ||
							r == 0 ||
							( l == known_state.known_false && r == known_state.known_false )
						) ) )
				{
					constant * c = make_constant( ref e );
					Destroy();
					return (node *)c;
				}
				else if( l != known_state.known_unknown )
				{
					// One side is known but does not decide the result, as in true AND x or false
					// OR x. The other side alone is then the result: it is detached from this node
					// before Destroy and returned in its place.
					node * temp = @_->right;
					@_->right = null;
					Destroy();
					return temp;
				}
				else if( r != known_state.known_unknown )
				{
					node * temp = @_->left;
					@_->left = null;
					Destroy();
					return temp;
				}
				else return (node *)@_;
			}
			else
			{
				// Other binary operators fold only when both sides are known at level 0.
				if( @_->left->An( ref e, context, 0, i ) == known_state.known_unknown ||
					 @_->right->An( ref e, context, 0, i ) == known_state.known_unknown )
					return (node *)@_;
				constant * c = make_constant( ref e );
				Destroy();
				return (node *)c;
			}
		}

		public override unsafe known_state An( ref EVALUATOR e, view_context * ctx,
			uint n, sbyte i )
		{
			return operation__An( ref e, ctx, n, i );
		}

		/// <summary>
		/// While known is 0 the level is recomputed from the children. AND and OR take the lower
		/// child level because either side alone can settle them; other operators need both sides
		/// and take the higher one. With left at 2 and right at 5, AND gets 2 and + gets 5.
		/// </summary>
		public unsafe known_state operation__An( ref EVALUATOR e, view_context * context,
			uint n, sbyte i )
		{
			if( @_->known == 0 )
			{
				@_->left->An( ref e, context, 0, i );
				@_->known = @_->left->known;
				switch( @_->op )
				{
					case node_operator.no_negate: break;
					case node_operator.no_not: break;
					case node_operator.no_and:
					case node_operator.no_or: {
							@_->right->An( ref e, context, 0, i );
							if( @_->right->known < @_->known )
								@_->known = @_->right->known;
							break;
						}
					default: {
							@_->right->An( ref e, context, 0, i );
							if( @_->right->known > @_->known )
								@_->known = @_->right->known;
							break;
						}
				}
			}
			// Below the node's level nothing can be said. For n = 3 the + node above reports
			// unknown, while the AND goes on to ask its children.
			if( n < @_->known ) return known_state.known_unknown;
			known_state l, r;
			if( @_->op == node_operator.no_and )
			{
				l = @_->left->An( ref e, context, n, i );
				r = @_->right->An( ref e, context, n, i );
				if( l == known_state.known_false || r == known_state.known_false )
					return known_state.known_false;
				else if( l == 0 && r == 0 )
					return known_state.known_true;
				else return known_state.known_unknown;
			}
			else if( @_->op == node_operator.no_or )
			{
				l = @_->left->An( ref e, context, n, i );
				r = @_->right->An( ref e, context, n, i );
				if( l == 0 || r == 0 )
					return known_state.known_true;
				else if( l == known_state.known_false && r == known_state.known_false )
					return known_state.known_false;
				else return known_state.known_unknown;
			}
			else if( @_->op == node_operator.no_not )
			{
				// NOT flips a settled operand and keeps unknown as unknown.
				l = @_->left->An( ref e, context, n, i );
				if( l == 0 )
					return known_state.known_false;
				else if( l == known_state.known_false )
					return known_state.known_true;
				else return known_state.known_unknown;
			}
			// Remaining operators fall back to node__An with the cached level.
			return node__An( ref e, context, n, i );
		}

		/// <summary>
		/// Works like An, but children are asked through AnR, and AND and OR stop early once the
		/// left side settles the result.
		/// </summary>
		public override unsafe known_state AnR( ref EVALUATOR e, view_context * context,
				uint n, sbyte i )
		{
			if( @_->known == 0 ) An( ref e, context, n, i );
			if( @_->known > n ) return known_state.known_unknown;
			known_state l;
			known_state r;
			switch( @_->op )
			{
				case node_operator.no_not:
					l = @_->left->AnR( ref e, context, n, i );
					if( l == 0 )
						return known_state.known_false;
					else if( l == known_state.known_false )
						return known_state.known_true;
					else return known_state.known_unknown;
				case node_operator.no_and:
					l = @_->left->AnR( ref e, context, n, i );
					if( l == known_state.known_false ) return known_state.known_false;
					r = @_->right->AnR( ref e, context, n, i );
					if( r == known_state.known_false ) return known_state.known_false;
					else if( l == 0 && r == 0 )
						return known_state.known_true;
					else return known_state.known_unknown;
				case node_operator.no_or:
					l = @_->left->AnR( ref e, context, n, i );
					if( l == 0 ) return known_state.known_true;
					r = @_->right->AnR( ref e, context, n, i );
					if( r == 0 ) return known_state.known_true;
					else if( l == known_state.known_false && r == known_state.known_false )
						return known_state.known_false;
					else return known_state.known_unknown;
				case node_operator.no_eq:
				case node_operator.no_neq:
				case node_operator.no_lt:
				case node_operator.no_gt:
				case node_operator.no_leq:
				case node_operator.no_geq:
					// A comparison whose level is exactly n can still be known when one side is
					// known below n and the other side answers AnROK nonzero, as variable_ does.
					// If neither side is below n the result is unknown. Every other case goes to
					// An.
					if( @_->known == n )
					{
						if( @_->left->known < n )
						{
							if( @_->right->AnROK() == 0 ) return known_state.known_unknown;
						}
						else if( @_->right->known < n )
						{
							if( @_->left->AnROK() == 0 ) return known_state.known_unknown;
						}
						else return known_state.known_unknown;
					}
					break;
			}
			return An( ref e, context, n, i );
		}

		/// <summary>
		/// Writes the spaced token for a binary operator. Index and range only open with [, and for
		/// a range triop_.print adds the colon, the third operand and the closing ]. Unary
		/// operators and unlisted codes write nothing.
		/// </summary>
		unsafe void printbinarytoken( ref IPRINTER p )
		{
			switch( @_->op )
			{
				case node_operator.no_add: p.OutText( __Cla_Class.C( " + " ) ); return;
				case node_operator.no_sub: p.OutText( __Cla_Class.C( " - " ) ); return;
				case node_operator.no_mul: p.OutText( __Cla_Class.C( " * " ) ); return;
				case node_operator.no_div: p.OutText( __Cla_Class.C( " / " ) ); return;
				case node_operator.no_modulus: p.OutText( __Cla_Class.C( " % " ) ); return;
				case node_operator.no_power: p.OutText( __Cla_Class.C( " ^ " ) ); return;
				case node_operator.no_concat: p.OutText( __Cla_Class.C( " & " ) ); return;
				case node_operator.no_eq: p.OutText( __Cla_Class.C( " = " ) ); return;
				case node_operator.no_neq: p.OutText( __Cla_Class.C( " <> " ) ); return;
				case node_operator.no_lt: p.OutText( __Cla_Class.C( " < " ) ); return;
				case node_operator.no_gt: p.OutText( __Cla_Class.C( " > " ) ); return;
				case node_operator.no_leq: p.OutText( __Cla_Class.C( " <= " ) ); return;
				case node_operator.no_geq: p.OutText( __Cla_Class.C( " >= " ) ); return;
				case node_operator.no_and: p.OutText( __Cla_Class.C( " AND " ) ); return;
				case node_operator.no_or: p.OutText( __Cla_Class.C( " OR " ) ); return;
				case node_operator.no_xor: p.OutText( __Cla_Class.C( " XOR " ) ); return;
				case node_operator.no_comma: p.OutText( __Cla_Class.C( ", " ) ); return;
				case node_operator.no_colon: p.OutText( __Cla_Class.C( " : " ) ); return;
				default: return;
				case node_operator.no_index: case node_operator.no_range:
					p.OutText( __Cla_Class.C( "[" ) ); break;
				case node_operator.no_negate: case node_operator.no_not:
					return;
			}
		}
	}
}
