using SCM=System.ComponentModel;
using EXP=System.Reflection;
using System;
using System.Runtime.InteropServices;
using STI=System.Text;


namespace Clarion.Driver
{
#region References
	using System;



#endregion

	public enum node_type
	{
		nt_boolean,
		nt_long,
		nt_real,
		nt_picture,
		nt_string,
		nt_none
	}

/// <summary>
/// Order of members gives operator identity only; precedence is handled by the parser, except as
/// noted for modulus over index.
/// </summary>
public enum node_operator {
 no_index,
 no_range,
 no_power,
 no_mul,
 no_div,
 no_modulus, // takes precedence over the index op, so can be used
 no_negate,  // to break apart picture strings
 no_add,
 no_sub,
 no_concat,
 no_eq,
 no_neq,
 no_lt,
 no_gt,
 no_leq,
 no_geq,
 no_not,
 no_and,
 no_or,
 no_xor,
 no_comma,
 no_colon,
 /// <summary>
 /// Ternary form that uses the comma operator to separate the second and third operands, held in a
 /// triop node.
 /// </summary>
 no_select // A ? B , C
};

public enum token {
 to_ident,
 to_operator,
 to_lparen,
 to_rparen,
 to_const,
 to_lsq,
 to_rsq,
 to_end,
 to_error, // parser only
 to_picture,
 to_named // for debugging ...
};

	public enum node_kind
	{
		nk_const,
		nk_ufo,
		nk_externufo,
		nk_unaryop,
		nk_binaryop,
		nk_triop,
		nk_func,
		nk_missing,
		nk_funcvar,
		nk_tree
	}

	public enum known_state
	{
		known_true,
		known_false,
		known_unknown
	}

/// <summary>
/// Selects the target dialect when a tree is printed; printSQLorder differs from printSQL only in
/// producing an ORDER BY clause.
/// </summary>
public enum print_type {
 none,
 printClarion,  // Output to Clarion
 printSQL,      // Output to SQL
 printSQLorder  // Output to SQL, order by clause
};

/// <summary>
/// Result codes for 64-bit arithmetic; callers should test for i64OK before using the value.
/// </summary>
public enum i64RC {
 i64OK,
 i64OVERFLOW,
 i64SIGN,
 i64ZERODIVIDE,
 i64DECIMAL,
 i64ERROR
 };

	public interface i_parser:I_ICOMPILER		//compiler
	{
		unsafe sbyte* original { get; set;}
		unsafe sbyte* expression { get; set;}	//expr
		unsafe sbyte* lexpression{ get; set;}	//lexpr
		token this_token{ get; set;}			//curtok
		node_operator this_op { get; set;}			//curop
		unsafe IVALUE* this_node { get; set;}			//curnode
		unsafe scope * context { get; set;}		//curvctx
		unsafe void LookupId (sbyte* s);
		void GetString ();
		unsafe void ParseModulus (sbyte* finger);
		unsafe node * ParseIndex (node *primary);
	}

	public interface i_bnode:I_ICONTEXTENTRY
	{
		unsafe sbyte* boundname { get; set;}
		unsafe Ufo* u { get; set;}		// u, owner 0 if ufo, bound, parameter name.
		unsafe func_info* fi { get; }		// owner 0 if user func or subroutine
		node_operator op { get; set;}			//o_c last op compiled
		unsafe IVALUE* tree { get; set;}		//p_c last tree compiled
	}

	public interface i_scope:I_ICONTEXT
	{
		unsafe bnode * root  { get; set;}	//f_c binding_list
		unsafe scope * next { get; set;}	//n_c next variable context in linked list
	}

	public interface i_cla_print_context:i_view_context
	{
		unsafe sbyte* yield_name (Ufo* u);
	}

	/// <summary>
	/// Names come back in ascending att_num order, and yield_name may only be passed the current
	/// Clarion string.
	/// </summary>
	public interface i_sql_print_context:i_cla_print_context
	{ // The String array is in ascending att_num order
		// Can only call f with current clarion string...
		unsafe sbyte* yield_name (sbyte* claString, sbyte* order, sbyte* trail);
		unsafe sbyte* date (int n);
		unsafe sbyte* time (int n);
		/// <summary>
		/// Both arguments are passed by reference, so the call can move the string pointers it is
		/// given.
		/// </summary>
		unsafe void @string (ref sbyte* s, ref sbyte* t);
	}

	public interface i_view_context
	{
		unsafe ClaVCBBLK *vcb  { get; set;}
		unsafe uint in_buffer (Ufo *u, sbyte caseless); //vc_in_buffer
	}

	public interface i_node:I_IVALUE		//node_iv
	{
		uint known { get; set;}	// (XP_known_false, etc)
		sbyte held { get; set;}	// (XP_protected, etc)

		/// <summary>
		/// Folding may return a different node than the receiver, so callers must use the returned
		/// pointer.
		/// </summary>
		unsafe node* Fold (ref EVALUATOR e, view_context *vc, sbyte s); // v_n_f
		/// <summary>
		/// Analysis returns a three-state result; known_unknown means the predicate cannot be
		/// decided from the view context.
		/// </summary>
		unsafe known_state An (ref EVALUATOR e, view_context *vc, uint n, sbyte s); //v_n_a
		unsafe known_state AnR (ref EVALUATOR e, view_context *vc, uint n, sbyte s); //v_n_b
		sbyte AnROK ();			//v_n_c
		unsafe node* make_predicate ();	//v_n_d
		unsafe constant* make_constant (ref EVALUATOR e); //	v_n_e
		unsafe Ufo* make_ufo (ref EVALUATOR e); //v_n_g
	}

	public interface i_constant:i_node,I_IVALUE
	{
		unsafe sbyte* @string { get; set;}	//v_con_s
		int integer { get; set;}		//v_con_l
		double real { get; set;}		//v_con_d
	}

	public interface i_variable:i_node,I_IVALUE
	{
		unsafe Ufo* var  { get; set;}		//var
		unsafe sbyte* from  { get; set;}		//from
	}

	public interface i_function_call:i_node,I_IVALUE
	{
		func_type func  { get; set;}		//func
		sbyte minparams  { get; set;}		//minp
		sbyte maxparams  { get; set;}		//maxp
		unsafe node** @params  { get; set;}		//parms
		unsafe void* to_call  { get; set;}		//fn
		unsafe sbyte* from  { get; set;}		//from
	}

	public interface i_sql_statement: i_function_call, i_node, I_IVALUE
	{
		unsafe sbyte* sqlstr  { get; set;}		//sqlstr
	}

	public interface i_operation:i_node,I_IVALUE
	{
		node_operator op  { get; set;}		//op
		unsafe node* left  { get; set;}		//v_op_1
		unsafe node* right  { get; set;}		//v_op_2
	}

	/// <summary>
	/// Adds a third operand to a binary operation, used for the select operator.
	/// </summary>
	public interface i_triop:i_operation,i_node,I_IVALUE
	{
		unsafe node* far_right { get; set;}		//v_f_2
	}






	// field_list produced from context file

	public interface i_field_list
	{
		unsafe byte * @base { get; set;}		// base
		uint NFields ();
		unsafe field_descriptor * Field (uint i);
		unsafe uint FieldNum (sbyte* fldname);
		unsafe sbyte* FieldName (uint i);
		unsafe sbyte* FieldLabel (uint i);
		unsafe sbyte* FieldComment (uint i);
		/// <summary>
		/// Builds a ufo for field i under marker m; the overload with dim selects an array element.
		/// </summary>
		unsafe VarUfo* Field2Ufo (uint i, void* m); // Create a ufo (variable or dummy), int the given marker
		unsafe VarUfo* Field2Ufo (uint i, void* m, uint dim);
		unsafe byte* GroupDesc (uint i);
		void Print (TextPrinter pr);
	}


	// field_list produced from context record:

	public interface i_record_ufos
	{
		unsafe void * current_offset { get; set;}		// final block of fields
		unsafe field_list* fldlist { get; set;}		// corresponds to block addresses
		unsafe UfoDetails* ufos { get; set;}		// from field_list
	}




	public interface i_view_descriptor
	{
		unsafe sbyte* finger  { get; set;}
		unsafe sbyte* inblock  { get; set;}
		sbyte expected_components  { get; set;}
		/// <summary>
		/// Flags read by the SQL printer when emitting the view text.
		/// </summary>
		sbyte outtab  { get; set;}			// instructions for SQL printer
		sbyte dotab  { get; set;}
		sbyte curnest  { get; set;}
		wait_type waiting  { get; set;}
		unsafe tag_nest *nest { get; }

		void extend_block (uint n);
		void error (uint n);
		/// <summary>
		/// The write is checked against the VCB status before a character is emitted.
		/// </summary>
		void out_char (sbyte s); // does VCB_OK check
		sbyte joins ();
		void set_join (sbyte n);
		void unset_join ();
		ushort fields ();
		void join (sbyte components);
		sbyte components ();
		ushort field (ushort n);
		ushort memo (ushort n);
	}
	
	/// <summary>
	/// Tracks which count the view descriptor parser expects next; each state selects one of the
	/// overlapping pointers in tag_nest.
	/// </summary>
	public enum wait_type {
 st_waiting,
 st_components,
 st_flags,
 st_fields,
 st_joins
	};

	/// <summary>
	/// The three pointers share offset 0, so only one counter view is meaningful at a time; which
	/// one applies is given by the waiting state in wait_type.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size=8)]
	public unsafe struct tag_nest {
		 [FieldOffset(0)]
		public sbyte* join_count;
		 [FieldOffset(0)]
		public ushort* field_count
	;
		 [FieldOffset(0)]
		public sbyte* component_count;
	};
}
