/*
 * Each class here turns one analyzer step into an object. Every class derives from CGrammarHandler
 * and overrides Call, which forwards to the CAnalyzer method whose name matches the class name
 * exactly, with no arguments and no return value. All work and any result stay inside the analyzer
 * passed in as o; a handler only decides which analyzer method runs. None of the classes declares
 * fields, so the only target of the forwarding is the analyzer handed to that particular call. The
 * three regions only group the handlers in the editor, since #region has no effect on the compiled
 * types.
 */
namespace ClarionCompiler.SyntaxAnalyzer
{

	#region primary
	/// <summary>
	/// This class opens the primary region and shows the shape every handler below repeats: one
	/// override holding one forwarding statement. Changing what happens for primreal therefore
	/// means editing CAnalyzer.primreal, not this class.
	/// </summary>
	public class primreal: CGrammarHandler {
		/// <summary>
		/// Call must keep exactly the base signature, taking one CAnalyzer and returning void, or
		/// it stops being an override. o must not be null: calling o.primreal() on a null reference
		/// throws NullReferenceException before any analyzer code runs.
		/// </summary>
		public override void Call(CAnalyzer o)
		{
			o.primreal();
		}
	}

	public class primdec: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.primdec();
		}
	}

	public class primstr: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.primstr();
		}
	}

	public class primfalse: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.primfalse();
		}
	}

	public class primtrue: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.primtrue();
		}
	}

	/// <summary>
	/// Like every handler, primpar passes nothing to the analyzer. Any input the analyzer method
	/// needs must already be held by the CAnalyzer instance when Call is made.
	/// </summary>
	public class primpar: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.primpar();
		}
	}

	public class primcall: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.primcall();
		}
	}

	public class primcall1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.primcall1();
		}
	}

	/// <summary>
	/// sid and bsid forward to two separate analyzer methods. The link between a class name and its
	/// method name is kept by hand, because nothing in this code derives one from the other.
	/// </summary>
	public class sid: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.sid();
		}
	}

	public class bsid: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.bsid();
		}
	}

	public class sprops: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.sprops();
		}
	}

	public class aprops: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.aprops();
		}
	}

	public class name3: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.name3();
		}
	}

	public class name4: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.name4();
		}
	}

	public class name5: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.name5();
		}
	}

	public class defaultof: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.defaultof();
		}
	}

	public class name2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.name2();
		}
	}

	public class nameof1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.nameof1();
		}
	}

	public class nameof3: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.nameof3();
		}
	}

	public class nameof2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.nameof2();
		}
	}

	/// <summary>
	/// The trailing underscore makes nameof2_ a different identifier from nameof2, so it calls its
	/// own analyzer method. Renaming either class leaves the method it calls unchanged.
	/// </summary>
	public class nameof2_: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.nameof2_();
		}
	}

	/// <summary>
	/// exprs1 and exprs2 each reach their own analyzer method. Any difference between them lies
	/// entirely in CAnalyzer, because these two bodies differ only in the method named.
	/// </summary>
	public class exprs1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.exprs1();
		}
	}

	public class exprs2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.exprs2();
		}
	}
	#endregion

	#region statement
	/// <summary>
	/// This is the first handler of the statement region. A new statement handler needs both a
	/// class here and a CAnalyzer method of the same name, or the forwarding call will not compile.
	/// </summary>
	public class lablstmt: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.lablstmt();
		}
	}

	public class stmtlabel: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtlabel();
		}
	}

	public class stmtasgn: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtasgn();
		}
	}

	public class stmtpref: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtpref();
		}
	}

	public class stmtrefpref: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtrefpref();
		}
	}

	public class stmtcall: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtcall();
		}
	}

	public class stmtcall1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtcall1();
		}
	}

	public class stmtcall2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtcall2();
		}
	}

	public class stmtbreak: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtbreak();
		}
	}

	public class stmtbreak1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtbreak1();
		}
	}

	public class stmtcycle: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtcycle();
		}
	}

	public class stmtcycle1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtcycle1();
		}
	}

	public class stmtdo: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtdo();
		}
	}

	public class stmtexit: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtexit();
		}
	}

	public class stmtgoto: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtgoto();
		}
	}

	public class stmtif1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtif1();
		}
	}

	public class stmtif2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtif2();
		}
	}

	public class stmtcase: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtcase();
		}
	}

	public class stmtloop: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtloop();
		}
	}

	public class stmtloopuntil: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtloopuntil();
		}
	}

	public class stmtloopwhile: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtloopwhile();
		}
	}

	/// <summary>
	/// The numeric suffix is part of the name. stmtreturn0 and stmtreturn1 call two different
	/// analyzer methods, and nothing here chooses between them.
	/// </summary>
	public class stmtreturn0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtreturn0();
		}
	}

	public class stmtreturn1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtreturn1();
		}
	}

	public class stmtthrow0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtthrow0();
		}
	}

	public class stmtthrow1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtthrow1();
		}
	}

	public class stmtbegin: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtbegin();
		}
	}

	public class stmtforeach: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtforeach();
		}
	}

	public class stmtlock: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtlock();
		}
	}

	public class stmttry: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmttry();
		}
	}

	public class stmtyield0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtyield0();
		}
	}

	public class stmtyield1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtyield1();
		}
	}

	public class stmtyield2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtyield2();
		}
	}

	/// <summary>
	/// query, queryend and the other query handlers each trigger exactly one analyzer call per
	/// Call. Any sequence among them is decided by whatever calls Call, not inside these classes.
	/// </summary>
	public class query: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.query();
		}
	}

	public class queryend: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.queryend();
		}
	}

	public class queryexpr: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.queryexpr();
		}
	}

	public class queryfrom: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.queryfrom();
		}
	}

	public class querybody0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.querybody0();
		}
	}

	public class querybody1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.querybody1();
		}
	}

	public class selectorgroup: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.selectorgroup();
		}
	}

	/// <summary>
	/// from, let and where are contextual keywords in C#, which is why they are legal as class and
	/// method names here. Inside a query expression the same words would be read as keywords.
	/// </summary>
	public class from: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.from();
		}
	}

	public class typeopt0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.typeopt0();
		}
	}

	public class typeopt1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.typeopt1();
		}
	}

	/// <summary>
	/// let forwards to o.let(). As a member access after a dot, the name is read as an ordinary
	/// identifier.
	/// </summary>
	public class let: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.let();
		}
	}

	/// <summary>
	/// where compiles as a class name for the same reason as from. Here it forwards to the analyzer
	/// method named where, not to any query clause.
	/// </summary>
	public class where: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.where();
		}
	}

	public class joinin: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.joinin();
		}
	}

	public class joininto: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.joininto();
		}
	}

	public class orderby: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.orderby();
		}
	}

	public class ordering0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.ordering0();
		}
	}

	public class ordering1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.ordering1();
		}
	}

	public class ordering2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.ordering2();
		}
	}

	public class selectclause: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.selectclause();
		}
	}

	public class groupclause: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.groupclause();
		}
	}

	/// <summary>
	/// exprlambda and lambda0 are separate handlers. Each calls its own analyzer method.
	/// </summary>
	public class exprlambda: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.exprlambda();
		}
	}

	public class lambda0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.lambda0();
		}
	}

	public class foreachhd: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.foreachhd();
		}
	}

	public class lockhd0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.lockhd0();
		}
	}

	public class ifstmt0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.ifstmt0();
		}
	}

	public class if1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.if1();
		}
	}

	public class ifstmt1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.ifstmt1();
		}
	}

	public class ifstmt2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.ifstmt2();
		}
	}

	public class case1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.case1();
		}
	}

	public class case2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.case2();
		}
	}

	public class choice1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.choice1();
		}
	}

	public class choice2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.choice2();
		}
	}

	public class stmtexec: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtexec();
		}
	}

	public class stmtexec2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.stmtexec2();
		}
	}

	public class execute1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.execute1();
		}
	}

	public class execute2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.execute2();
		}
	}

	public class loop0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.loop0();
		}
	}

	public class loophd2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.loophd2();
		}
	}

	public class loophd3: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.loophd3();
		}
	}

	public class loophd4: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.loophd4();
		}
	}

	public class loophd5: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.loophd5();
		}
	}

	public class by1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.by1();
		}
	}

	public class try1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.try1();
		}
	}

	public class catch2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.catch2();
		}
	}

	public class catch3: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.catch3();
		}
	}

	public class catch1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.catch1();
		}
	}

	public class finally1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.finally1();
		}
	}
	#endregion

	#region items
	/// <summary>
	/// This is the first handler of the items region. The region name affects only how the editor
	/// groups these classes.
	/// </summary>
	public class rpthead: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.rpthead();
		}
	}

	public class dataattr1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.dataattr1();
		}
	}

	public class groupend: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.groupend();
		}
	}

	public class bandhead: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.bandhead();
		}
	}

	public class bandid0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.bandid0();
		}
	}

	public class rptitem1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.rptitem1();
		}
	}

	public class dataattr2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.dataattr2();
		}
	}

	public class rptitem0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.rptitem0();
		}
	}

	public class rptctrl0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.rptctrl0();
		}
	}

	public class dataattrs1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.dataattrs1();
		}
	}

	public class rcid: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.rcid();
		}
	}

	public class apphead: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.apphead();
		}
	}

	public class winitem1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.winitem1();
		}
	}

	public class winitem0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.winitem0();
		}
	}

	public class wincntrl0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.wincntrl0();
		}
	}

	public class wcid: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.wcid();
		}
	}

	public class atrargs: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.atrargs();
		}
	}

	/// <summary>
	/// begin0 here and stmtbegin in the statement region call separate analyzer methods. Changing
	/// one leaves the other's behaviour untouched.
	/// </summary>
	public class begin0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.begin0();
		}
	}

	public class case0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.case0();
		}
	}

	public class catch0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.catch0();
		}
	}

	public class class0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.class0();
		}
	}

	public class code0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.code0();
		}
	}

	/// <summary>
	/// elsif1 and elsif2 break the 0-suffix pattern that most handlers in this region follow. Each
	/// still forwards to the analyzer method spelled exactly as its class.
	/// </summary>
	public class elsif1: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.elsif1();
		}
	}

	public class elsif2: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.elsif2();
		}
	}

	public class eventdecl0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.eventdecl0();
		}
	}

	public class finally0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.finally0();
		}
	}

	public class foreach0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.foreach0();
		}
	}

	/// <summary>
	/// from0 is distinct from the from handler in the statement region. The two call different
	/// CAnalyzer methods even though their names share a stem.
	/// </summary>
	public class from0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.from0();
		}
	}

	public class getter0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.getter0();
		}
	}

	/// <summary>
	/// if0 calls o.if0(), which is a different method from if1, ifstmt0, ifstmt1 and ifstmt2 in the
	/// statement region.
	/// </summary>
	public class if0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.if0();
		}
	}

	public class indexerdecl0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.indexerdecl0();
		}
	}

	public class inline0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.inline0();
		}
	}

	public class join0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.join0();
		}
	}

	public class line0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.line0();
		}
	}

	public class lock0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.lock0();
		}
	}

	public class new0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.new0();
		}
	}

	/// <summary>
	/// omitcompile0 follows the same pattern: a single call, no arguments, and nothing returned to
	/// the caller of Call.
	/// </summary>
	public class omitcompile0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.omitcompile0();
		}
	}

	public class propertydecl0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.propertydecl0();
		}
	}

	public class report0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.report0();
		}
	}

	public class return0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.return0();
		}
	}

	public class setter0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.setter0();
		}
	}

	public class try0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.try0();
		}
	}

	public class view0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.view0();
		}
	}

	public class where0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.where0();
		}
	}

	/// <summary>
	/// This is the last handler in the file. Further handlers follow this shape and need a matching
	/// CAnalyzer method that is accessible from this namespace.
	/// </summary>
	public class yield0: CGrammarHandler {
		public override void Call(CAnalyzer o)
		{
			o.yield0();
		}
	}
	#endregion
}
