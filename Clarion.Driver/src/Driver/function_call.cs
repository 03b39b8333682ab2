/*
 * Lays out a function-call node as a plain struct: the shared node header comes first, followed by
 * the function kind, the lower and upper parameter-count bounds, a pointer to an array of
 * parameter node pointers, a call target pointer and a byte string pointer. The struct holds data
 * only. Each behaviour method looks up the managed function_call_ object through __Cla_Class.This,
 * keyed by the @_ address, and forwards the call to it.
 */
using System;
using System.Linq;

namespace Clarion.Driver
{
	public struct function_call : i_function_call, i_node, I_IVALUE
	{
		/// <summary>
		/// The header is kept as the leading field, so kind, type, known and held read and write
		/// through it, and a pointer to this struct can also be read as a node pointer.
		/// </summary>
		private node node;
		public node_kind kind { get { return node.kind; } set { node.kind = value; } }
		public node_type type { get { return node.type; } set { node.type = value; } }
		public uint known { get { return node.known; } set { node.known = value; } }
		public sbyte held { get { return node.held; } set { node.held = value; } }
		private func_type _func;
		public func_type func { get { return _func; } set { _func = value; } }
		/// <summary>
		/// The bounds are sbyte, so parameter counts must fit in -128 to 127.
		/// </summary>
		private sbyte _minparams;
		public sbyte minparams { get { return _minparams; } set { _minparams = value; } }
		private sbyte _maxparams;
		public sbyte maxparams { get { return _maxparams; } set { _maxparams = value; } }
		private unsafe node ** _params;
		public unsafe node ** @params { get { return _params; } set { _params = value; } }
		private unsafe void * _to_call;
		public unsafe void * to_call { get { return _to_call; } set { _to_call = value; } }
		private unsafe sbyte * _from;
		public unsafe sbyte * from { get { return _from; } set { _from = value; } }

		/// <summary>
		/// Builds the managed function_call_ and hands back its unmanaged struct pointer, which is
		/// what the forwarding methods below expect to be reached through.
		/// </summary>
		public static unsafe function_call * @new( node_kind k, node_type t )
		{
			return new function_call_( k, t ).@_;
		}
		public void delete() { this.That.delete(); }
		public unsafe function_call * @_ { get { return (function_call *)this.node.@_; } }
		/// <summary>
		/// Maps the struct address back to its managed object; casting through object makes a
		/// mismatched registration throw an invalid cast instead of running the wrong code.
		/// </summary>
		private unsafe function_call_ That { get { return (function_call_)(object)__Cla_Class.This( (ulong)this.@_ ); } }
		public void Destroy() { this.That.Destroy(); }
		public void S( ref EVALUATOR e ) { this.That.S( ref e ); }
		public int L( ref EVALUATOR e ) { return this.That.L( ref e ); }
		public double R( ref EVALUATOR e ) { return this.That.R( ref e ); }
		public int B( ref EVALUATOR e ) { return this.That.B( ref e ); }
		public unsafe Ufo * U( ref EVALUATOR e ) { return this.That.U( ref e ); }
		public void print( ref EVALUATOR e, ref IPRINTER p ) { this.That.print( ref e, ref p ); }
		public void printSQL( ref EVALUATOR e, ref IPRINTER p ) { this.That.printSQL( ref e, ref p ); }
		public void printSQLorder( ref EVALUATOR e, ref IPRINTER p ) { this.That.printSQLorder( ref e, ref p ); }
		public void printClarion( ref EVALUATOR e, ref IPRINTER p ) { this.That.printClarion( ref e, ref p ); }
		public uint Type() { return this.That.Type(); }
		public uint Kind() { return this.That.Kind(); }
		public void Hold() { this.That.Hold(); }
		public int IsHeld() { return this.That.IsHeld(); }
		public int IsConstant() { return this.That.IsConstant(); }
		public unsafe node * Fold( ref EVALUATOR e, view_context * ctx, sbyte i ) { return this.That.Fold( ref e, ctx, i ); }
		public unsafe known_state An( ref EVALUATOR e, view_context * ctx, uint n, sbyte i ) { return this.That.An( ref e, ctx, n, i ); }
		public unsafe known_state AnR( ref EVALUATOR e, view_context * vc, uint n, sbyte s ) { return this.That.AnR( ref e, vc, n, s ); }
		public sbyte AnROK() { return this.That.AnROK(); }
		public unsafe node * make_predicate() { return this.That.make_predicate(); }
		public unsafe constant * make_constant( ref EVALUATOR e ) { return this.That.make_constant( ref e ); }
		public unsafe Ufo * make_ufo( ref EVALUATOR e ) { return this.That.make_ufo( ref e ); }
	}
}
