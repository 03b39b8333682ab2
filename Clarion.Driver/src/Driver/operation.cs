/*
 * Lays out a unary or binary operator node as a struct: the shared node header first, then the
 * operator code and the left and right child node pointers. The behaviour lives in the managed
 * operation_ class. Each method here resolves that object through __Cla_Class.This from the
 * struct's @_ address and forwards to it. The extra operation__print and operation__An entries
 * reach the base operation_ code directly, so a derived node such as triop can reuse it even where
 * print and An are overridden.
 */
using System;

namespace Clarion.Driver
{
	public struct operation : i_operation, i_node, I_IVALUE
	{
		/// <summary>
		/// The header is kept first so an operation pointer can stand in for a node pointer, and
		/// the header properties read and write through it.
		/// </summary>
		private node node;
		public node_kind kind { get { return node.kind; } set { node.kind = value; } }
		public node_type type { get { return node.type; } set { node.type = value; } }
		public uint known { get { return node.known; } set { node.known = value; } }
		public sbyte held { get { return node.held; } set { node.held = value; } }
		private node_operator _op;
		public node_operator op { get { return _op; } set { _op = value; } }
		/// <summary>
		/// Left operand; the unary operators NOT and negate use only this child.
		/// </summary>
		private unsafe node * _left;
		public unsafe node * left { get { return _left; } set { _left = value; } }
		/// <summary>
		/// Right operand; for operator value 0 it supplies the selection index that operation_.U
		/// reads as a long.
		/// </summary>
		private unsafe node * _right;
		public unsafe node * right { get { return _right; } set { _right = value; } }
		/// <summary>
		/// Builds the managed operation_ sized for this struct and returns its unmanaged pointer
		/// rather than a struct value.
		/// </summary>
		public static unsafe operation * @new( node_kind k, node_type t )
		{
			return new operation_( k, t ).@_;
		}
		public void delete() { this.That.delete(); }
		public unsafe operation * @_ { get { return (operation *)this.node.@_; } }
		/// <summary>
		/// Maps this struct's address back to its managed operation_; the cast through object
		/// throws if a different class was registered at that address.
		/// </summary>
		private unsafe operation_ That { get { return (operation_)(object)__Cla_Class.This( (ulong)this.@_ ); } }
		public void Destroy() { this.That.Destroy(); }
		public void S( ref EVALUATOR e ) { this.That.S( ref e ); }
		public int L( ref EVALUATOR e ) { return this.That.L( ref e ); }
		public double R( ref EVALUATOR e ) { return this.That.R( ref e ); }
		public int B( ref EVALUATOR e ) { return this.That.B( ref e ); }
		public unsafe Ufo * U( ref EVALUATOR e ) { return this.That.U( ref e ); }
		public void print( ref EVALUATOR e, ref IPRINTER p ) { this.That.print( ref e, ref p ); }
		public void operation__print( ref EVALUATOR e, ref IPRINTER p ) { this.That.operation__print( ref e, ref p ); }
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
		public unsafe known_state operation__An( ref EVALUATOR e, view_context * ctx, uint n, sbyte i ) { return this.That.operation__An( ref e, ctx, n, i ); }
		public unsafe known_state AnR( ref EVALUATOR e, view_context * vc, uint n, sbyte s ) { return this.That.AnR( ref e, vc, n, s ); }
		public sbyte AnROK() { return this.That.AnROK(); }
		public unsafe node * make_predicate() { return this.That.make_predicate(); }
		public unsafe constant * make_constant( ref EVALUATOR e ) { return this.That.make_constant( ref e ); }
		public unsafe Ufo * make_ufo( ref EVALUATOR e ) { return this.That.make_ufo( ref e ); }
	}
}
