/*
 * Unmanaged evaluator face: the embedded EVALUATOR holds the context, compiler and printer
 * pointers behind the three properties, and every method forwards to the ProtoEvaluator_ object
 * found from this struct's address.
 */
using System.Runtime.InteropServices;
using Clarion;

namespace Clarion.Driver
{
    // Families: DriverEvaluator
    public unsafe struct ProtoEvaluator :IProtoEvaluator, IEVALUATOR
    {
        /// <summary>
        /// Embedded evaluator part; its `_` pointer serves as this struct's address for the lookup
        /// of ProtoEvaluator_.
        /// </summary>
        private EVALUATOR EVALUATOR;

        public ICONTEXT *context {
            set => this.EVALUATOR.context= value;
            get => this.EVALUATOR.context;
        }

        public ICOMPILER *compiler {
            set => this.EVALUATOR.compiler= value;
            get => this.EVALUATOR.compiler;
        }

        public IPRINTER *printer {
            set => this.EVALUATOR.printer= value;
            get => this.EVALUATOR.printer;
        }

        public ICONTEXT *CONTEXT(ICONTEXT *c) => That.CONTEXT(c);
        public ICOMPILER *COMPILER(ICOMPILER *c) => That.COMPILER(c);
        public IPRINTER *PRINTER(IPRINTER *p) => That.PRINTER(p);
        public IVALUE *compile(sbyte *s) => That.compile(s);
        public IVALUE *subexpr(ref sbyte *s) => That.subexpr(ref s);
        public Ufo *variable(sbyte *s) => That.variable(s);
        public void S(IVALUE *v) => That.S(v);
        public int L(IVALUE *v) => That.L(v);
        public double R(IVALUE *v) => That.R(v);
        public int B(IVALUE *v) => That.B(v);
        public Ufo *U(IVALUE *v) => That.U(v);
        public void U(Ufo *u, IVALUE *v) => That.U(u, v);
        public void SFunc(IVALUE *v) => That.SFunc(v);
        public int LFunc(IVALUE *v) => That.LFunc(v);
        public double RFunc(IVALUE *v) => That.RFunc(v);
        /// <summary>
        /// The parser calls this with a function node and its parsed argument count, and deletes
        /// the node when it returns zero.
        /// </summary>
        public int IsValid(IVALUE *v, int n) => That.IsValid(v, n);
        public void Realize(int n) => That.Realize(n);
        public int Unrealize(int n) => That.Unrealize(n);
        public void error(int n, sbyte *s) => That.error(n, s);
        public void fatal(int n, sbyte *s) => That.fatal(n, s);
        public int Variable(node_kind k, Ufo *u, IVALUE *v) => That.Variable(k, u, v);

        // Destructor.
        public void delete() => That.delete();

        // Return the pointer for the struct's current instance.
        public ProtoEvaluator* _ => (ProtoEvaluator*)this.EVALUATOR._;

        // Return the ProtoEvaluator_ object managing the current instance.
        private ProtoEvaluator_ That => (ProtoEvaluator_)__Cla_Class.This((ulong)_);
    }
}
