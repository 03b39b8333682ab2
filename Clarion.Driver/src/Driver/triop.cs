/*
 * Lays out a three-operand operator node by embedding a whole operation struct first, so the
 * header fields, the operator code and the left and right children all forward to it; a third
 * child pointer, far_right, is added after it. As with the other node structs, the methods hold no
 * logic. Each one resolves the managed triop_ through __Cla_Class.This using the struct's address
 * and forwards to it. That object runs triop_'s overrides where it has them and operation_'s code
 * otherwise.
 */
using System;

namespace Clarion.Driver
{
	public struct triop : i_triop, i_operation, i_node, I_IVALUE
	{
		private operation operation;
		public node_kind kind { get { return operation.kind; } set { operation.kind = value; } }
		public node_type type { get { return operation.type; } set { operation.type = value; } }
		public uint known { get { return operation.known; } set { operation.known = value; } }
		public sbyte held { get { return operation.held; } set { operation.held = value; } }
		public node_operator op { get { return operation.op; } set { operation.op = value; } }
		public unsafe node * left { get { return operation.left; } set { operation.left = value; } }
		public unsafe node * right { get { return operation.right; } set { operation.right = value; } }
		/// <summary>
		/// Third operand; for a range it is the upper bound passed to Select, and triop_.destruct
		/// releases it.
		/// </summary>
		private unsafe node * _far_right;
		public unsafe node * far_right { get { return _far_right; } set { _far_right = value; } }

		/// <summary>
		/// Goes through triop_, whose constructor asks operation_ for sizeof(triop) bytes so that
		/// far_right fits in the allocation.
		/// </summary>
		public static unsafe triop * @new( node_kind k, node_type t )
		{
			return new triop_( k, t ).@_;
		}
		public void delete() { this.That.delete(); }
		public unsafe triop * @_ { get { return (triop *)this.operation.@_; } }
		/// <summary>
		/// Maps this struct's address back to its managed triop_; a different registered class
		/// makes the cast through object throw.
		/// </summary>
		private unsafe triop_ That { get { return (triop_)(object)__Cla_Class.This( (ulong)this.@_ ); } }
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
