/*
 * Provides the base of an expression evaluator that owns a context used to look up variables, a
 * compiler that receives errors, and a printer that is made on demand. CWEvaluator_ builds the
 * concrete evaluator: its constructor creates a scope and a parser bound to this evaluator and
 * passes them to Init. The CWEvaluator struct embeds the ProtoEvaluator state and forwards each
 * call through That. destruct deletes whichever owned parts are still set. Realize and Unrealize
 * use a creator token, so only the first caller to claim the evaluator can delete it.
 */
using System;
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    public unsafe abstract partial class ProtoEvaluator_ : EVALUATOR_
    {
        #region Fields

        private static sbyte* DefaultFormat = null;

        #endregion Fields

        #region Methods

        public ProtoEvaluator* @_ => (ProtoEvaluator*)this.an;

        /// <summary>
        /// Both parts must be non-null. The printer starts as null and is created only by PRINTER.
        /// </summary>
        protected void Init(ICONTEXT* ctx, ICOMPILER* comp)
        {
            assert(ctx != null);
            assert(comp != null);

            @_->context = ctx;
            @_->compiler = comp;
            @_->printer = null;
        }

        /// <summary>
        /// Each part is deleted and then nulled, so a second destruct does nothing.
        /// </summary>
        protected override void destruct()
        {
            if (@_->context != null)
            { @_->context->delete(); @_->context = null; }

            if (@_->compiler != null)
            {
                @_->compiler->delete(); @_->compiler = null;
            }
            if (@_->printer != null)
            { @_->printer->delete(); @_->printer = null; }

        }
        /// <summary>
        /// Passing null only reads. A replaced context is returned to the caller and is not deleted
        /// here, so destruct will no longer delete it.
        /// </summary>
        public override ICONTEXT* CONTEXT(ICONTEXT* newcontext)
        {
            ICONTEXT* retV = @_->context;
            if (newcontext != null)
            {
                @_->context = newcontext;
            }
            return retV;
        }

        public override ICOMPILER* COMPILER(ICOMPILER* newcompiler)
        {
            ICOMPILER* retV = @_->compiler;
            if (newcompiler != null)
            {
                @_->compiler = newcompiler;
            }
            return retV;
        }

        /// <summary>
        /// A PrintEngine is created on the first call even when newprinter is given. In that case
        /// the new engine is returned and then replaced.
        /// </summary>
        public override IPRINTER* PRINTER(IPRINTER* newprinter)
        {
            if (@_->printer == null) @_->printer = (IPRINTER*)PrintEngine.@new();

            IPRINTER* retV = @_->printer;
            if (newprinter != null) @_->printer = newprinter;
            return retV;
        }

        /// <summary>
        /// Errors are reported only when no error code is already set, so the first failure is the
        /// one kept.
        /// </summary>
        public override Ufo* variable(sbyte* s)
        {
            if (s == null) return null;

            if (@_->context == null) {
                if (Cla.ERRORCODE() == 0)
                    error((int)node_status.NS_NOCONTEXT);
                return null;
            }

            ICONTEXTENTRY* e = @_->context->find(s);
            if (e == null) { if (Cla.ERRORCODE() == 0) error((int)node_status.NS_NOCONTEXTENTRY, s); return null; }

            return e->var();
        }

        /// <summary>
        /// A null value assigns an empty string. The Variable hook runs first, and a non-False
        /// result means it has already assigned u. A boolean maps to 1.0 or to an empty string.
        /// Other kinds that are not long or real go through S, followed by u-&gt;Pop().
        /// </summary>
        public override void U(Ufo* u, IVALUE* n)
        {
            if (n == null) { u->Assign(__Cla_Class.C("")); return; }
            node_kind node = (node_kind)(int)n->Kind();
            node_type type = (node_type)(int)n->Type();
            if (Variable(node, u, n) != (int)bool_.False) return;

            if (type == node_type.nt_boolean)
            {
                if (B(n) != 0) u->Assign(1.0); else u->Assign(__Cla_Class.C(""));
            }
            else if (type == node_type.nt_long) u->Assign(L(n));
            else if (type == node_type.nt_real) u->Assign(R(n));
            else { S(n); u->Pop(); }
        }
        /// <summary>
        /// Checks a function node's argument count against its range. For example, with min 1 and
        /// max 3, p 2 gives True and p 4 gives False. A null node gives False.
        /// </summary>
        public override int IsValid(IVALUE* n, int p)
        {
            if (n != null)
            {
                assert(n->Kind() == (uint)node_kind.nk_func);
                assert(p >= 0);

                function_call* f = (function_call*)n;
                if (p >= f->minparams && p <= f->maxparams) return (int)bool_.True;
            }
            return (int)bool_.False;
        }

        /// <summary>
        /// Does nothing in the base class. CWEvaluator_ uses it to record the creator.
        /// </summary>
        public override void Realize(int n)
        {

        }
        public override int Unrealize(int n)
        {
            return 0;
        }

        public override void error(int errcode)
        {
            error(errcode, null);
        }
        /// <summary>
        /// Without a compiler the base class drops the error. CWEvaluator_ overrides this.
        /// </summary>
        public override void error(int errcode, sbyte* extra)
        {
            if (@_->compiler != null)
                @_->compiler->error(errcode, extra);
        }
        public override void fatal(int errcode, sbyte* extra)
        {
            if (@_->compiler != null)
                @_->compiler->fatal(errcode, extra);
        }
        #endregion Methods

        #region abstract methods;

        /// <summary>
        /// Returns nonzero when it has assigned u itself, which ends U early.
        /// </summary>
        public abstract int Variable(node_kind k, Ufo* u, IVALUE* v);

        #endregion
    }

    public unsafe partial struct CWEvaluator
    {
        /// <summary>
        /// The embedded base state. The properties below read and write its fields directly.
        /// </summary>
        private ProtoEvaluator ProtoEvaluator;

        public ICONTEXT* context
        {
            get { return ProtoEvaluator.context; }
            set { ProtoEvaluator.context = value; }
        }
        public ICOMPILER* compiler
        {
            get { return ProtoEvaluator.compiler; }
            set { ProtoEvaluator.compiler = value; }
        }
        public IPRINTER* printer
        {
            get { return ProtoEvaluator.printer; }
            set { ProtoEvaluator.printer = value; }
        }
    }
    public unsafe partial struct CWEvaluator : ICWEvaluator, IProtoEvaluator, IEVALUATOR
    {
        #region Fields

        /// <summary>
        /// The token passed to the first Realize call. A value of 0 means no creator has been
        /// recorded.
        /// </summary>
        private int _creator;
        #endregion Fields

        #region Properties

        public int creator
        {
            get { return _creator; }
            set { _creator = value; }
        }

        #endregion Properties

        #region Methods

        public static CWEvaluator* @new() { return new CWEvaluator_().@_; }
        public void delete() { That.delete(); }
        #region Helper

        /// <summary>
        /// Takes its address from the embedded ProtoEvaluator.
        /// </summary>
        public CWEvaluator* @_ => (CWEvaluator*)ProtoEvaluator.@_;

        private CWEvaluator_ That => (CWEvaluator_)__Cla_Class.This((ulong)@_);
        /// <summary>
        /// The overloads with no argument pass null, so they only return the current part.
        /// </summary>
        public ICONTEXT* CONTEXT() { return That.CONTEXT(null); }
        public ICONTEXT* CONTEXT(ICONTEXT* c) { return That.CONTEXT(c); }
        public ICOMPILER* COMPILER() { return That.COMPILER(null); }
        public ICOMPILER* COMPILER(ICOMPILER* c) { return That.COMPILER(c); }
        public IPRINTER* PRINTER() { return That.PRINTER(null); }
        public IPRINTER* PRINTER(IPRINTER* p) { return That.PRINTER(p); }
        public IVALUE* compile(sbyte* s) { return That.compile(s); }
        public IVALUE* subexpr(ref sbyte* s) { return That.subexpr(ref s); }
        public Ufo* variable(sbyte* s) { return That.variable(s); }
        public void S(IVALUE* v) { That.S(v); }
        public int L(IVALUE* v) { return That.L(v); }
        public double R(IVALUE* v) { return That.R(v); }
        public int B(IVALUE* v) { return That.B(v); }
        public Ufo* U(IVALUE* v) { return That.U(v); }
        public void U(Ufo* u, IVALUE* v) { That.U(u, v); }
        public void SFunc(IVALUE* v) { That.SFunc(v); }
        public int LFunc(IVALUE* v) { return That.LFunc(v); }
        public double RFunc(IVALUE* v) { return That.RFunc(v); }
        public int IsValid(IVALUE* v, int n) { return That.IsValid(v, n); }
        public void Realize(int n) { That.Realize(n); }
        public int Unrealize(int n) { return That.Unrealize(n); }
        public void error(int n) { That.error(n, null); }
        public void error(int n, sbyte* s) { That.error(n, s); }
        public void fatal(int n) { That.fatal(n, null); }
        public void fatal(int n, sbyte* s) { That.fatal(n, s); }
        public int Variable(node_kind k, Ufo* u, IVALUE* v) { return That.Variable(k, u, v); }
        #endregion Helper

        #endregion Methods
    }
    public unsafe partial class CWEvaluator_ : ProtoEvaluator_
    {
        #region Constructors

        public CWEvaluator_()
        {
            @const(sizeof(CWEvaluator));
            // The parser receives this evaluator's address, so it is created after @const has laid
            // out the struct.
            Init((ICONTEXT*)(scope.@new()), (ICOMPILER*)(parser.@new((EVALUATOR*)@_)));
            @_->creator = 0;
        }

        #endregion Constructors

        #region Methods

        public new CWEvaluator* @_ => (CWEvaluator*)this.an;

        #region overridden Methods

        /// <summary>
        /// Records k only while creator is 0. After Realize(5) and then Realize(7), creator stays
        /// 5.
        /// </summary>
        public override void Realize(int k)
        { if (@_->creator == 0) @_->creator = k; }
        public override int Unrealize(int k)
        {
            // Deletes the evaluator only for the recorded nonzero token. Unrealize(7) returns 0,
            // while Unrealize(5) deletes it and returns 5.
            if (k != 0 && @_->creator == k) { @_->delete(); return k; }
            else return 0;
        }
        public override void error(int errcode, sbyte* extra)
        {
            if (@_->compiler != null)
                @_->compiler->error(errcode, extra);
            else { Cla.seterror(errcode); if (extra != null) Cla.appendtoerror(extra); }
        }
        public override void fatal(int errcode, sbyte* extra)
        {
            if (@_->compiler != null)
                @_->compiler->fatal(errcode, extra);
            else { Cla.rterr(errcode, extra); }
        }


        #endregion overridden Methods

        #endregion Methods
    }
}
