namespace Clarion.Driver
{
	public partial class operation_
	{
		// The operator as the language writes it, by node_operator.
		private static readonly string[] m_symbols = {
			"[", ":", "^", "*", "/", "%", "-", "+", "-", "&", "=", "<>", "<", ">", "<=", ">=",
			"NOT ", " AND ", " OR ", " XOR ", ",", ":" };

		/// <summary>
		/// Prints the operation in the language's form: an index as left[right], a unary
		/// operator before its operand, any other between its operands, all in parentheses.
		/// </summary>
		public unsafe void operation__print( ref EVALUATOR e, ref IPRINTER p )
		{
			int o = (int)@_->op;
			string sym = o < m_symbols.Length ? m_symbols[o] : " ? ";
			if( @_->op == node_operator.no_index )
			{
				p.Print( ref e, (IVALUE *)@_->left );
				p.OutText( (sbyte)'[' );
				p.Print( ref e, (IVALUE *)@_->right );
				p.OutText( (sbyte)']' );
				return;
			}
			p.OutText( (sbyte)'(' );
			if( @_->kind == node_kind.nk_unaryop )
			{
				p.OutText( __Cla_Class.C( sym ) );
				p.Print( ref e, (IVALUE *)@_->left );
			}
			else
			{
				p.Print( ref e, (IVALUE *)@_->left );
				p.OutText( __Cla_Class.C( sym ) );
				p.Print( ref e, (IVALUE *)@_->right );
			}
			p.OutText( (sbyte)')' );
		}
	}
}
