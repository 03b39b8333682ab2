namespace ClarionCompiler.SyntaxAnalyzer
{
	/// <summary>
	/// The grammar handlers whose classes were missing; like the others, each forwards to the
	/// CAnalyzer method of the same name.
	/// </summary>
	public class cnstypes0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.cnstypes0();
		}
	}

	public class cnstypes1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.cnstypes1();
		}
	}

	public class dnetattrdecl: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.dnetattrdecl();
		}
	}

	public class mcode: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.mcode();
		}
	}

	public class nameof4: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.nameof4();
		}
	}

	public class newtype0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.newtype0();
		}
	}

	public class winhead: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.winhead();
		}
	}

	public partial class CAnalyzer
	{
		/// <summary>
		/// MEMBER with the keyword on top of the token stack.
		/// </summary>
		public void mcode()
		{
			mcode(m_arrTokensStack[m_iStackPos]);
		}
	}
}
