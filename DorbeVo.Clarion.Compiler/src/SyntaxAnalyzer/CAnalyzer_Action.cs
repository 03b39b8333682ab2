/*
 * Turns each analyzer action into an object of its own. CGrammarHandler declares a virtual Call
 * that takes a CAnalyzer, and each subclass here overrides it to run the CAnalyzer method of the
 * same name with no arguments. Code that holds handlers through the base type can then trigger any
 * of these actions on whatever analyzer it passes in. The handlers keep no state, so all effects
 * land on the analyzer argument. Call returns nothing and catches nothing, so results stay inside
 * the analyzer and exceptions reach the caller.
 */
namespace ClarionCompiler.SyntaxAnalyzer {
	/// <summary>
	/// The base class has no fields, so creating, sharing or reusing instances carries no state
	/// from one call to the next.
	/// </summary>
	public class CGrammarHandler {
		/// <summary>
		/// The constructor does no work. Subclasses declare no constructor of their own, so C#
		/// gives each one a public parameterless constructor that chains to this one.
		/// </summary>
		public CGrammarHandler() {
		}

		/// <summary>
		/// Left empty, so a plain CGrammarHandler is a valid do-nothing action. The overrides name
		/// the parameter o instead of oSyntax; a caller that passes the argument by name must use
		/// the name declared on the type of the reference it calls through.
		/// </summary>
		public virtual void Call(CAnalyzer oSyntax) {
		}
	}

	 
	/// <summary>
	/// Because Call is virtual, calling it through a CGrammarHandler reference reaches this
	/// override and runs finish on the analyzer passed in.
	/// </summary>
	public class finish : CGrammarHandler {
		 /// <summary>
		 /// If the analyzer is null, this call throws NullReferenceException; neither this override
		 /// nor any other checks for null.
		 /// </summary>
		 public override void Call(CAnalyzer o) { 
			 o.finish(); 
 
		}
	}
 
	/// <summary>
	/// Each class name matches its CAnalyzer method name exactly, so renaming an analyzer method
	/// means renaming its handler too, or this file stops compiling.
	/// </summary>
	public class pragma : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.pragma(); 
 
		}
	}
 
	/// <summary>
	/// line1, line2 and line3 each forward to a different analyzer method. Using one class where
	/// another was meant still compiles, because all share the same Call signature, but it runs the
	/// wrong action.
	/// </summary>
	public class line1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.line1(); 
 
		}
	}
 
	public class line2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.line2(); 
 
		}
	}
 
	public class line3 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.line3(); 
 
		}
	}
 
	/// <summary>
	/// program0 to program3 follow the same pattern: one class per numbered analyzer method,
	/// sharing nothing but the base type.
	/// </summary>
	public class program0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.program0(); 
 
		}
	}
 
	public class program1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.program1(); 
 
		}
	}
 
	public class program2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.program2(); 
 
		}
	}
 
	public class program3 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.program3(); 
 
		}
	}
 
	/// <summary>
	/// Calling Call twice runs the analyzer action twice; the handler keeps no flag to stop
	/// repeated calls.
	/// </summary>
	public class omitcompile1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.omitcompile1(); 
 
		}
	}
 
	public class omitcompile2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.omitcompile2(); 
 
		}
	}
 
	/// <summary>
	/// Any exception thrown inside the analyzer's includestr method passes straight out of Call,
	/// since no handler here catches anything.
	/// </summary>
	public class includestr : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.includestr(); 
 
		}
	}
 
	public class include : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.include(); 
 
		}
	}
 
	public class section : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.section(); 
 
		}
	}
 
	/// <summary>
	/// include, include0 and include1 are separate handlers, each tied to the analyzer method that
	/// has the same spelling.
	/// </summary>
	public class include0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.include0(); 
 
		}
	}
 
	public class include1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.include1(); 
 
		}
	}
 
	public class incattr : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.incattr(); 
 
		}
	}
 
	/// <summary>
	/// The handler holds no reference to an analyzer, so one body1 object can serve any CAnalyzer
	/// instance passed to Call.
	/// </summary>
	public class body1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.body1(); 
 
		}
	}
 
	public class body2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.body2(); 
 
		}
	}
 
	public class code1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.code1(); 
 
		}
	}
 
	/// <summary>
	/// Call returns void, so any value the analyzer's usingdecl method produces is thrown away;
	/// results have to be kept in the analyzer's own state.
	/// </summary>
	public class usingdecl : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.usingdecl(); 
 
		}
	}
 
	public class namespacedecl : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.namespacedecl(); 
 
		}
	}
 
	/// <summary>
	/// The trailing underscore is needed because using is a C# keyword and cannot be a plain type
	/// name; the analyzer method using_ carries the same underscore.
	/// </summary>
	public class using_ : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.using_(); 
 
		}
	}
 
	/// <summary>
	/// using0 through using3 each call their own like-named analyzer method and are independent of
	/// using_.
	/// </summary>
	public class using0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.using0(); 
 
		}
	}
 
	public class using1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.using1(); 
 
		}
	}
 
	public class using2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.using2(); 
 
		}
	}
 
	public class using3 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.using3(); 
 
		}
	}
 
	/// <summary>
	/// namespacedir_ keeps its underscore in both the class and the analyzer method it calls, so
	/// the two names must change together.
	/// </summary>
	public class namespacedir_ : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.namespacedir_(); 
 
		}
	}
 
	public class namespacedir0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.namespacedir0(); 
 
		}
	}
 
	public class namespacedir1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.namespacedir1(); 
 
		}
	}
 
	public class namespacedir2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.namespacedir2(); 
 
		}
	}
 
	/// <summary>
	/// No arguments are passed, so whatever data the analyzer's nsid2 method works on must already
	/// be reachable from the analyzer when Call runs.
	/// </summary>
	public class nsid2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.nsid2(); 
 
		}
	}
 
	/// <summary>
	/// procdef and procdef1 to procdef3 are four separate handlers. Each call touches only the
	/// analyzer passed in, never a field of the handler.
	/// </summary>
	public class procdef : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.procdef(); 
 
		}
	}
 
	public class procdef1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.procdef1(); 
 
		}
	}
 
	public class procdef2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.procdef2(); 
 
		}
	}
 
	public class procdef3 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.procdef3(); 
 
		}
	}
 
	/// <summary>
	/// profile0 to profile2 can be created with new and called at once; no setup step is needed
	/// before Call.
	/// </summary>
	public class profile0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.profile0(); 
 
		}
	}
 
	public class profile1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.profile1(); 
 
		}
	}
 
	public class profile2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.profile2(); 
 
		}
	}
 
	public class types2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.types2(); 
 
		}
	}
 
	/// <summary>
	/// dnetattr1 comes before dnetattr0 here, and asmattr sits between them. The order of class
	/// declarations in a C# file has no effect on behaviour.
	/// </summary>
	public class dnetattr1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.dnetattr1(); 
 
		}
	}
 
	public class asmattr0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.asmattr0(); 
 
		}
	}
 
	public class asmattr1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.asmattr1(); 
 
		}
	}
 
	public class dnetattr0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.dnetattr0(); 
 
		}
	}
 
	/// <summary>
	/// Because the override must keep the base member's public access, any code that can see these
	/// public classes can call Call directly.
	/// </summary>
	public class typename1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.typename1(); 
 
		}
	}
 
	public class typename2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.typename2(); 
 
		}
	}
 
	/// <summary>
	/// genrcargs0 and genrcargs1, like the other handlers, make exactly one analyzer call per Call
	/// and add no work before or after it.
	/// </summary>
	public class genrcargs0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.genrcargs0(); 
 
		}
	}
 
	public class genrcargs1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.genrcargs1(); 
 
		}
	}
 
	public class genrctype0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.genrctype0(); 
 
		}
	}
 
	public class genrctype1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.genrctype1(); 
 
		}
	}
 
	public class genrctype2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.genrctype2(); 
 
		}
	}
 
	/// <summary>
	/// commas0 and commas1 are public and not sealed, so a further subclass could override Call
	/// again, for example to do extra work and then call base.Call(o).
	/// </summary>
	public class commas0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.commas0(); 
 
		}
	}
 
	public class commas1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.commas1(); 
 
		}
	}
 
	public class arglist0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.arglist0(); 
 
		}
	}
 
	public class arglist1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.arglist1(); 
 
		}
	}
 
	/// <summary>
	/// param0, param1 and param2 differ only in which analyzer method they reach; the forwarding
	/// code is otherwise identical.
	/// </summary>
	public class param0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.param0(); 
 
		}
	}
 
	public class param1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.param1(); 
 
		}
	}
 
	public class param2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.param2(); 
 
		}
	}
 
	/// <summary>
	/// omittype0 to omittype2 add no shared state of their own, so whether they are safe to call
	/// concurrently depends only on the analyzer passed in.
	/// </summary>
	public class omittype0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.omittype0(); 
 
		}
	}
 
	public class omittype1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.omittype1(); 
 
		}
	}
 
	public class omittype2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.omittype2(); 
 
		}
	}
 
	public class namedtype : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.namedtype(); 
 
		}
	}
 
	public class params1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.params1(); 
 
		}
	}
 
	/// <summary>
	/// vartype0 through vartype9 each have their own class; an instance of one cannot reach
	/// another's action.
	/// </summary>
	public class vartype0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.vartype0(); 
 
		}
	}
 
	public class vartype1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.vartype1(); 
 
		}
	}
 
	public class vartype2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.vartype2(); 
 
		}
	}
 
	public class vartype3 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.vartype3(); 
 
		}
	}
 
	public class vartype4 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.vartype4(); 
 
		}
	}
 
	public class vartype5 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.vartype5(); 
 
		}
	}
 
	public class vartype7 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.vartype7(); 
 
		}
	}
 
	public class vartype8 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.vartype8(); 
 
		}
	}
 
	public class vartype9 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.vartype9(); 
 
		}
	}
 
	/// <summary>
	/// dim0 here and dim1 further down are declared far apart, which makes no difference because
	/// each class stands on its own.
	/// </summary>
	public class dim0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.dim0(); 
 
		}
	}
 
	public class routine1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.routine1(); 
 
		}
	}
 
	public class routine2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.routine2(); 
 
		}
	}
 
	/// <summary>
	/// enum1 is declared before enum0; the numbering in class names sets no order of execution,
	/// since each handler runs only when its Call is invoked.
	/// </summary>
	public class enum1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.enum1(); 
 
		}
	}
 
	public class item0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.item0(); 
 
		}
	}
 
	public class enum0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.enum0(); 
 
		}
	}
 
	public class itemid0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.itemid0(); 
 
		}
	}
 
	public class itemid1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.itemid1(); 
 
		}
	}
 
	public class itemvalue0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.itemvalue0(); 
 
		}
	}
 
	public class itemvalue1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.itemvalue1(); 
 
		}
	}
 
	/// <summary>
	/// dataattr0 forwards with nothing passed in or returned, so its whole effect is whatever the
	/// analyzer's dataattr0 method does to the analyzer.
	/// </summary>
	public class dataattr0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.dataattr0(); 
 
		}
	}
 
	public class itemline : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.itemline(); 
 
		}
	}
 
	public class itemizehead : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.itemizehead(); 
 
		}
	}
 
	public class itemizeattr : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.itemizeattr(); 
 
		}
	}
 
	public class label0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.label0(); 
 
		}
	}
 
	public class label1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.label1(); 
 
		}
	}
 
	/// <summary>
	/// decl1 and the declaration handlers after it (filedecl through labldecl) each reach one
	/// analyzer method and share no code beyond the base class.
	/// </summary>
	public class decl1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.decl1(); 
 
		}
	}
 
	public class filedecl : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.filedecl(); 
 
		}
	}
 
	public class rptdecl : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.rptdecl(); 
 
		}
	}
 
	public class appdecl : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.appdecl(); 
 
		}
	}
 
	public class viewdecl : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.viewdecl(); 
 
		}
	}
 
	public class enumdecl : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.enumdecl(); 
 
		}
	}
 
	public class itemizedecl : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.itemizedecl(); 
 
		}
	}
 
	public class mapdecl : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.mapdecl(); 
 
		}
	}
 
	public class moduledecl : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.moduledecl(); 
 
		}
	}
 
	public class datadecl2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.datadecl2(); 
 
		}
	}
 
	public class labldecl : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.labldecl(); 
 
		}
	}
 
	/// <summary>
	/// basetype0 to basetype2, constraint and the cnstype handlers pass the analyzer through
	/// unchanged; no argument is added, checked or rewritten.
	/// </summary>
	public class basetype0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.basetype0(); 
 
		}
	}
 
	public class basetype1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.basetype1(); 
 
		}
	}
 
	public class basetype2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.basetype2(); 
 
		}
	}
 
	public class constraint : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.constraint(); 
 
		}
	}
 
	public class cnstype1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.cnstype1(); 
 
		}
	}
 
	public class cnstype2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.cnstype2(); 
 
		}
	}
 
	/// <summary>
	/// simpdecl3 is declared before simpdecl2; each still calls only its own same-named method.
	/// </summary>
	public class simpdecl0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.simpdecl0(); 
 
		}
	}
 
	public class simpdecl1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.simpdecl1(); 
 
		}
	}
 
	public class simpdecl3 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.simpdecl3(); 
 
		}
	}
 
	public class simpdecl2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.simpdecl2(); 
 
		}
	}
 
	public class simpdecl4 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.simpdecl4(); 
 
		}
	}
 
	public class dim1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.dim1(); 
 
		}
	}
 
	/// <summary>
	/// inlineproto1 and fullproto1 are single handlers; like all others here, their Call always
	/// invokes exactly one method.
	/// </summary>
	public class inlineproto1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.inlineproto1(); 
 
		}
	}
 
	public class fullproto1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.fullproto1(); 
 
		}
	}
 
	/// <summary>
	/// procdecl1 and procdecl2 have a sibling procdecl0 declared much later in this file; the
	/// distance between them has no effect.
	/// </summary>
	public class procdecl1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.procdecl1(); 
 
		}
	}
 
	public class procdecl2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.procdecl2(); 
 
		}
	}
 
	public class proctype1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.proctype1(); 
 
		}
	}
 
	public class proctype2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.proctype2(); 
 
		}
	}
 
	public class proctype3 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.proctype3(); 
 
		}
	}
 
	/// <summary>
	/// dnetprocdecl1 is declared before dnetprocdecl0; each one forwards independently.
	/// </summary>
	public class dnetprocdecl1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.dnetprocdecl1(); 
 
		}
	}
 
	public class dnetprocdecl0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.dnetprocdecl0(); 
 
		}
	}
 
	/// <summary>
	/// eventdecl1, propertydecl1 and indexerdecl1 keep nothing between calls, so the same instance
	/// can be reused for every call.
	/// </summary>
	public class eventdecl1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.eventdecl1(); 
 
		}
	}
 
	public class propertydecl1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.propertydecl1(); 
 
		}
	}
 
	public class indexerdecl1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.indexerdecl1(); 
 
		}
	}
 
	/// <summary>
	/// getter1 and setter1 are separate classes; neither calls the other, and each reaches only its
	/// own analyzer method.
	/// </summary>
	public class getter1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.getter1(); 
 
		}
	}
 
	public class setter1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.setter1(); 
 
		}
	}
 
	public class inlinednetproto1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.inlinednetproto1(); 
 
		}
	}
 
	/// <summary>
	/// The view, join and project handlers that follow each wrap one analyzer method and are
	/// unrelated to one another at the type level.
	/// </summary>
	public class view2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.view2(); 
 
		}
	}
 
	public class joinend : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.joinend(); 
 
		}
	}
 
	public class project1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.project1(); 
 
		}
	}
 
	public class project0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.project0(); 
 
		}
	}
 
	public class view1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.view1(); 
 
		}
	}
 
	public class join1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.join1(); 
 
		}
	}
 
	/// <summary>
	/// file1, key1, file0, key0, keyid0 and record1 have only the base constructor, so building one
	/// never touches an analyzer.
	/// </summary>
	public class file1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.file1(); 
 
		}
	}
 
	public class key1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.key1(); 
 
		}
	}
 
	public class file0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.file0(); 
 
		}
	}
 
	public class key0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.key0(); 
 
		}
	}
 
	public class keyid0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.keyid0(); 
 
		}
	}
 
	public class record1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.record1(); 
 
		}
	}
 
	/// <summary>
	/// map0, map1, module1 and module2 pass the analyzer straight through; an exception raised
	/// there ends Call at once.
	/// </summary>
	public class map0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.map0(); 
 
		}
	}
 
	public class map1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.map1(); 
 
		}
	}
 
	public class module1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.module1(); 
 
		}
	}
 
	public class module2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.module2(); 
 
		}
	}
 
	/// <summary>
	/// procdecl0 belongs with procdecl1 and procdecl2 declared earlier, though nothing links them
	/// in code.
	/// </summary>
	public class procdecl0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.procdecl0(); 
 
		}
	}
 
	/// <summary>
	/// expror, exprxor, por, pxor, exprand, pand and the expr handlers after them each call one
	/// analyzer method with no arguments and return nothing.
	/// </summary>
	public class expror : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.expror(); 
 
		}
	}
 
	public class exprxor : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.exprxor(); 
 
		}
	}
 
	public class por : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.por(); 
 
		}
	}
 
	public class pxor : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.pxor(); 
 
		}
	}
 
	public class exprand : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.exprand(); 
 
		}
	}
 
	public class pand : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.pand(); 
 
		}
	}
 
	public class exprnot : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.exprnot(); 
 
		}
	}
 
	public class exprcond : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.exprcond(); 
 
		}
	}
 
	public class cond : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.cond(); 
 
		}
	}
 
	public class exprcat : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.exprcat(); 
 
		}
	}
 
	public class exprari : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.exprari(); 
 
		}
	}
 
	public class exprsign : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.exprsign(); 
 
		}
	}
 
	/// <summary>
	/// expas1 to expas5 are five separate classes; choosing the right one depends entirely on the
	/// caller, because nothing here checks which fits.
	/// </summary>
	public class expas1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.expas1(); 
 
		}
	}
 
	public class expas2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.expas2(); 
 
		}
	}
 
	public class expas3 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.expas3(); 
 
		}
	}
 
	public class expas4 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.expas4(); 
 
		}
	}
 
	public class expas5 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.expas5(); 
 
		}
	}
 
	/// <summary>
	/// expnew1, exptypeof1, expnew2 and exptypeof2 alternate in the file but are independent; their
	/// order does not matter.
	/// </summary>
	public class expnew1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.expnew1(); 
 
		}
	}
 
	public class exptypeof1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.exptypeof1(); 
 
		}
	}
 
	public class expnew2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.expnew2(); 
 
		}
	}
 
	public class exptypeof2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.exptypeof2(); 
 
		}
	}
 
	/// <summary>
	/// newtype1 to newtype4 each have one public parameterless constructor and no other members
	/// besides Call.
	/// </summary>
	public class newtype1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.newtype1(); 
 
		}
	}
 
	public class newtype2 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.newtype2(); 
 
		}
	}
 
	public class newtype3 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.newtype3(); 
 
		}
	}
 
	public class newtype4 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.newtype4(); 
 
		}
	}
 
	/// <summary>
	/// newlist, newlist0, newlist1 and the newarray handlers in between each dispatch to a
	/// different analyzer method, even where names differ by a single digit.
	/// </summary>
	public class newlist : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.newlist(); 
 
		}
	}
 
	public class newlist0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.newlist0(); 
 
		}
	}
 
	public class newarray1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.newarray1(); 
 
		}
	}
 
	public class newarray0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.newarray0(); 
 
		}
	}
 
	public class newlist1 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.newlist1(); 
 
		}
	}
 
	/// <summary>
	/// cpropr, apropr, pseprop0 and psid follow the same pattern: nothing is checked on the
	/// analyzer before the call.
	/// </summary>
	public class cpropr : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.cpropr(); 
 
		}
	}
 
	public class apropr : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.apropr(); 
 
		}
	}
 
	public class pseprop0 : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.pseprop0(); 
 
		}
	}
 
	public class psid : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.psid(); 
 
		}
	}
 
	/// <summary>
	/// primint, like every handler here, passes its analyzer argument straight through without
	/// storing it, so the handler's lifetime has no effect on the analyzer.
	/// </summary>
	public class primint : CGrammarHandler {
		 public override void Call(CAnalyzer o) { 
			 o.primint(); 
 
		}
	}
}
