/*
 * Defines an expression-evaluation object model in which native-layout structs hold the data and
 * managed classes supply the behaviour. Each struct's instance methods resolve the managed object
 * behind the struct's address through __Cla_Class.This and forward to it. Each abstract class maps
 * back to its struct by casting its an field, so both sides must agree on the same address.
 * EVALUATOR groups a context, a compiler and a printer, and CURRENT gives each thread its own
 * lazily created evaluator. node_ supplies default node evaluation, truth testing, analysis and
 * conversion to constants, predicates and Ufo values; constant_ stores and prints literals, and
 * node_.New builds variable or function nodes from bound context entries.
 */
namespace Clarion.Driver
{
    using Clarion;
    
    public partial struct ICONTEXTENTRY : I_ICONTEXTENTRY
    {
        /// <summary>
        /// Backing fields for the kind and type properties, which read and write the struct's own
        /// memory directly instead of going through the managed object.
        /// </summary>
        node_kind _kind;
        node_type _type;

        public node_kind kind { get {return _kind;} set{_kind = value;} }
        public node_type type { get {return _type;} set{_type = value;} }

        /// <summary>
        /// Like every instance method on these structs, this resolves That again on each call
        /// rather than caching the object, so the address lookup runs once per forwarded call.
        /// </summary>
        public void delete()
            {
                That.delete();
            }
            
        /// <summary>
        /// Finds the managed object behind this struct's address. The struct must live at the
        /// address its object registered.
        /// </summary>
        unsafe ICONTEXTENTRY_ That
        {
            get
                {
                    return (ICONTEXTENTRY_)__Cla_Class.This((ulong)@_);
                }
        }
        /// <summary>
        /// The name, value and variable of an entry are all produced by the managed implementation
        /// and returned as raw pointers.
        /// </summary>
        public unsafe sbyte* name()
            {
                return That.name();
            }

        /// <summary>
        /// The evaluator is passed by ref so the implementation works on the caller's EVALUATOR
        /// struct rather than a copy at another address.
        /// </summary>
        public unsafe IVALUE * value(ref EVALUATOR e)
            {
                return That.value(ref e);
            }

        public unsafe Ufo* var()
            {
                return That.var();
            }
        }
    
        public abstract class ICONTEXTENTRY_ : __Cla_Class
        {
            public abstract unsafe sbyte * name();
            public abstract unsafe IVALUE * value(ref EVALUATOR e);
            public abstract unsafe Ufo* var();
            public unsafe ICONTEXTENTRY* @_
            { get { return (ICONTEXTENTRY*)an; } }

        }
    
    public partial struct ICONTEXT : I_ICONTEXT
    {
        int _term;

        public int term { get {return _term;} set{_term = value;} }

        public void delete()
            {
                That.delete();
            }
            
        unsafe ICONTEXT_ That
        {
            get
                {
                    return (ICONTEXT_)__Cla_Class.This((ulong)@_);
                }
        }
        /// <summary>
        /// push takes an int flag and pop returns an int; both values are interpreted only by the
        /// implementation, and the struct keeps no stack of its own.
        /// </summary>
        public void push(int  retain)
            {
                That.push(retain);
            }

        public int pop()
            {
                return That.pop();
            }

        public int empty()
            {
                return That.empty();
            }

        /// <summary>
        /// add takes an entry pointer, while remove and find are keyed by a byte-string name.
        /// </summary>
        public unsafe void add(ICONTEXTENTRY* c)
            {
                That.add(c);
            }

        public unsafe int remove(sbyte * s)
            {
                return That.remove(s);
            }

        public void zap()
            {
                That.zap();
            }

        public unsafe ICONTEXTENTRY* find(sbyte * s)
            {
                return That.find(s);
            }

        /// <summary>
        /// The three bind overloads differ only in what the name is bound to: a Ufo, an IVALUE, or
        /// an integer with a TypeKind and an untyped pointer. Each returns the resulting entry
        /// pointer from the implementation.
        /// </summary>
        public unsafe ICONTEXTENTRY* bind(sbyte * s, Ufo* u)
            {
                return That.bind(s, u);
            }

        public unsafe ICONTEXTENTRY* bind(sbyte * s, IVALUE* v)
            {
                return That.bind(s, v);
            }

        public unsafe ICONTEXTENTRY* bind(sbyte * s, int  i, TypeKind k, void* tc)
            {
                return That.bind(s, i, k, tc);
            }
        }
    
        /// <summary>
        /// Managed counterpart of ICONTEXT. Every operation is abstract, so all context behaviour
        /// lives in a subclass.
        /// </summary>
        public abstract class ICONTEXT_ : __Cla_Class
        {
            public abstract void push(int retain);
            public abstract int pop();
            public abstract int empty();
            public abstract unsafe void add(ICONTEXTENTRY * c);
            public abstract unsafe int remove(sbyte * s);
            public abstract void zap();
            public abstract unsafe ICONTEXTENTRY * find(sbyte * s);
            public abstract unsafe ICONTEXTENTRY * bind(sbyte * s, Ufo* u);
            public abstract unsafe ICONTEXTENTRY * bind(sbyte * s, IVALUE* v);
            public abstract unsafe ICONTEXTENTRY * bind(sbyte * s, int i, TypeKind k, void* tc);
            public unsafe ICONTEXT* @_
            { get { return (ICONTEXT*)an; } }

        }
    
    public partial struct ICOMPILER : I_ICOMPILER
    {
        unsafe EVALUATOR * _evaluator;

        public unsafe EVALUATOR * evaluator { get {return _evaluator;} set{_evaluator = value;} }

        public void delete()
            {
                That.delete();
            }
            
        unsafe ICOMPILER_ That
        {
            get
                {
                    return (ICOMPILER_)__Cla_Class.This((ulong)@_);
                }
        }
        /// <summary>
        /// setup and compile take the context by ref, so the implementation works on the caller's
        /// ICONTEXT rather than a copy.
        /// </summary>
        public void setup(ref ICONTEXT c)
            {
                That.setup(ref c);
            }

        public unsafe IVALUE * compile(sbyte * s, ref ICONTEXT c)
            {
                return That.compile(s, ref c);
            }

        /// <summary>
        /// The source pointer is passed by ref, so the implementation can move the caller's pointer
        /// past the text it has read.
        /// </summary>
        public unsafe IVALUE * subexpr(ref sbyte * s, ref ICONTEXT c)
            {
                return That.subexpr(ref s, ref c);
            }

        /// <summary>
        /// errpos and tail return byte-string pointers supplied by the implementation.
        /// </summary>
        public unsafe sbyte * errpos()
            {
                return That.errpos();
            }

        public unsafe sbyte * tail()
            {
                return That.tail();
            }

        /// <summary>
        /// error and fatal forward a numeric code together with a message pointer, unchanged.
        /// </summary>
        public unsafe void error(int  n, sbyte * s)
            {
                That.error(n, s);
            }

        public unsafe void fatal(int  n, sbyte * s)
            {
                That.fatal(n, s);
            }
        }
    
        public abstract class ICOMPILER_ : __Cla_Class
        {
            public abstract void setup(ref ICONTEXT c);
            public abstract unsafe IVALUE * compile(sbyte * s, ref ICONTEXT c);
            public abstract unsafe IVALUE * subexpr(ref sbyte * s, ref ICONTEXT c);
            public abstract unsafe sbyte * errpos();
            public abstract unsafe sbyte * tail();
            public abstract unsafe void error(int n, sbyte * s);
            public abstract unsafe void fatal(int n, sbyte * s);
            public unsafe ICOMPILER* @_
            { get { return (ICOMPILER*)an; } }

        }
    
    public partial struct IPRINTER : I_IPRINTER
    {
        unsafe BufferedString * _ptr;

        public unsafe BufferedString * ptr { get {return _ptr;} set{_ptr = value;} }

        public void delete()
            {
                That.delete();
            }
            
        unsafe IPRINTER_ That
        {
            get
                {
                    return (IPRINTER_)__Cla_Class.This((ulong)@_);
                }
        }
        /// <summary>
        /// The three OutText overloads take a byte string, a single byte or no argument, and each
        /// forwards unchanged.
        /// </summary>
        public unsafe void OutText(sbyte * s)
            {
                That.OutText(s);
            }

        public void OutText(sbyte  c)
            {
                That.OutText(c);
            }

        public void OutText()
            {
                That.OutText();
            }

        /// <summary>
        /// constant_.print writes a constant's formatted body through this method, putting quote
        /// characters and the picture prefix around it with OutText.
        /// </summary>
        public unsafe void OutQuoted(sbyte * s)
            {
                That.OutQuoted(s);
            }

        /// <summary>
        /// Print takes the evaluator by ref and an IVALUE pointer; the printing rules belong to the
        /// implementation.
        /// </summary>
        public unsafe void Print(ref EVALUATOR  e, IVALUE* v)
            {
                That.Print(ref e, v);
            }

        public void Expand(int  n)
            {
                That.Expand(n);
            }

        public int Expanding()
            {
                return That.Expanding();
            }

        public void Abort()
            {
                That.Abort();
            }

        /// <summary>
        /// Context returns an untyped pointer whose meaning is set by the implementation.
        /// </summary>
        public unsafe void * Context()
            {
                return That.Context();
            }
        }
    
        /// <summary>
        /// Managed counterpart of IPRINTER; subclasses decide where output goes.
        /// </summary>
        public abstract class IPRINTER_ : __Cla_Class
        {
            public abstract unsafe void OutText(sbyte * s);
            public abstract void OutText(sbyte c);
            public abstract void OutText();
            public abstract unsafe void OutQuoted(sbyte * s);
            public abstract unsafe void Print(ref EVALUATOR e, IVALUE* v);
            public abstract void Expand(int n);
            public abstract int Expanding();
            public abstract void Abort();
            public abstract unsafe void* Context();
            public unsafe IPRINTER* @_
            { get { return (IPRINTER*)an; } }
        }
    
    public partial struct EVALUATOR : IEVALUATOR
    {
        /// <summary>
        /// Pointers to the evaluator's context, compiler and printer. The CONTEXT, COMPILER and
        /// PRINTER methods below ask the managed object instead of reading these fields.
        /// </summary>
        unsafe ICONTEXT * _context;
        unsafe ICOMPILER * _compiler;
        unsafe IPRINTER * _printer;

        public unsafe ICONTEXT* context { get {return _context;} set{_context = value;} }
        public unsafe ICOMPILER* compiler { get {return _compiler;} set{_compiler = value;} }
        public unsafe IPRINTER* printer { get {return _printer;} set{_printer = value;} }

        public void delete()
            {
                That.delete();
            }
            
        unsafe EVALUATOR_ That
        {
            get
                {
                    return (EVALUATOR_)__Cla_Class.This((ulong)@_);
                }
        }
        /// <summary>
        /// A null argument only queries the current context. The overloads that take a pointer pass
        /// it to the implementation.
        /// </summary>
        public unsafe ICONTEXT * CONTEXT()
            {
                return That.CONTEXT(null);
            }

        public unsafe ICONTEXT * CONTEXT(ICONTEXT * c)
            {
                return That.CONTEXT(c);
            }

        public unsafe ICOMPILER * COMPILER()
            {
                return That.COMPILER(null);
            }

        public unsafe ICOMPILER * COMPILER(ICOMPILER * c)
            {
                return That.COMPILER(c);
            }

        public unsafe IPRINTER * PRINTER()
            {
                return That.PRINTER(null);
            }

        public unsafe IPRINTER * PRINTER(IPRINTER * p)
            {
                return That.PRINTER(p);
            }

        /// <summary>
        /// The evaluator's compile and subexpr leave out the context argument that ICOMPILER's
        /// versions take. subexpr still passes the source pointer by ref.
        /// </summary>
        public unsafe IVALUE * compile(sbyte * s)
            {
                return That.compile(s);
            }

        public unsafe IVALUE * subexpr(ref sbyte * s)
            {
                return That.subexpr(ref s);
            }

        /// <summary>
        /// variable maps a byte-string name to a Ufo pointer through the implementation.
        /// </summary>
        public unsafe Ufo * variable(sbyte * s)
            {
                return That.variable(s);
            }

        /// <summary>
        /// S, L, R, B and U match the node methods of the same names, but take the value as a
        /// pointer argument instead of being called on it. S returns nothing, like node S.
        /// </summary>
        public unsafe void S(IVALUE * v)
            {
                That.S(v);
            }

        public unsafe int L(IVALUE * v)
            {
                return That.L(v);
            }

        public unsafe double R(IVALUE * v)
            {
                return That.R(v);
            }

        public unsafe int B(IVALUE * v)
            {
                return That.B(v);
            }

        public unsafe Ufo * U(IVALUE * v)
            {
                return That.U(v);
            }

        /// <summary>
        /// This overload takes a target Ufo as well as a value and returns nothing, unlike the
        /// one-argument U that returns a Ufo.
        /// </summary>
        public unsafe void U(Ufo * u, IVALUE * v)
            {
                That.U(u, v);
            }

        /// <summary>
        /// SFunc, LFunc and RFunc have the return shapes of S, L and R: void, int and double.
        /// </summary>
        public unsafe void SFunc(IVALUE * v)
            {
                That.SFunc(v);
            }

        public unsafe int LFunc(IVALUE * v)
            {
                return That.LFunc(v);
            }

        public unsafe double RFunc(IVALUE * v)
            {
                return That.RFunc(v);
            }

        public unsafe int IsValid(IVALUE * v, int n)
            {
                return That.IsValid(v, n);
            }

        /// <summary>
        /// EVALUATOR_.CURRENT calls Realize once, right after it creates a thread's evaluator,
        /// passing the value from THREAD.CREATOR().
        /// </summary>
        public void Realize(int n)
            {
                That.Realize(n);
            }

        public int Unrealize(int n)
            {
                return That.Unrealize(n);
            }

        /// <summary>
        /// The one-argument error and fatal pass a null message to the two-argument implementation,
        /// so overrides of the two-argument forms must accept a null message.
        /// </summary>
        public unsafe void error(int n)
            {
                That.error(n, null);
            }

        public unsafe void error(int n, sbyte * s)
            {
                That.error(n, s);
            }

        public unsafe void fatal(int n)
            {
                That.fatal(n, null);
            }

        public unsafe void fatal(int n, sbyte * s)
            {
                That.fatal(n, s);
            }

        /// <summary>
        /// NEW asks for a new default evaluator on every call, while CURRENT reuses the one already
        /// stored for the calling thread.
        /// </summary>
        public static unsafe EVALUATOR * NEW()
            {
                return EVALUATOR_.NEW();
            }

        public static unsafe EVALUATOR * CURRENT()
            {
                return EVALUATOR_.CURRENT();
            }

        /// <summary>
        /// FAULT forwards only the code to __Cla_Class.FAULT. CURRENT, by contrast, raises its
        /// faults through THROW with area_evaluator.
        /// </summary>
        public static void FAULT(FaultCode fc)
            {
                __Cla_Class.FAULT(fc);
            }
        }
    
        /// <summary>
        /// Managed side of the evaluator. Besides the abstract operations, it holds the static
        /// factory used by NEW and the per-thread lookup used by CURRENT.
        /// </summary>
        public abstract class EVALUATOR_ : __Cla_Class
        {
            public abstract unsafe ICONTEXT * CONTEXT(ICONTEXT* c);
            public abstract unsafe ICOMPILER * COMPILER(ICOMPILER* c);
            public abstract unsafe IPRINTER * PRINTER(IPRINTER* p);
            public abstract unsafe IVALUE * compile(sbyte* s);
            public abstract unsafe IVALUE * subexpr(ref sbyte* s);
            public abstract unsafe Ufo * variable(sbyte* s);
            public abstract unsafe void S(IVALUE* v);
            public abstract unsafe int L(IVALUE* v);
            public abstract unsafe double R(IVALUE* v);
            public abstract unsafe int B(IVALUE* v);
            public abstract unsafe Ufo * U(IVALUE* v);
            public abstract unsafe void U(Ufo* u, IVALUE* v);
            public abstract unsafe void SFunc(IVALUE* v);
            public abstract unsafe int LFunc(IVALUE* v);
            public abstract unsafe double RFunc(IVALUE* v);
            public abstract unsafe int IsValid(IVALUE* v, int n);
            public abstract void Realize(int n);
            public abstract int Unrealize(int n);
            public abstract void error(int n);
            public abstract unsafe void error(int n, sbyte* s);
            public abstract unsafe void fatal(int n, sbyte* s);
            public unsafe EVALUATOR* @_
            { get { return (EVALUATOR*)an; } }

            /// <summary>
            /// NEW delegates to MakeDefaultEvaluator, so the default implementation is chosen in
            /// that one method.
            /// </summary>
            public static unsafe EVALUATOR* NEW()
            {
                return MakeDefaultEvaluator();
            }

            /// <summary>
            /// Returns the calling thread's evaluator and creates it on first use. Each thread
            /// keeps its own instance in its THREAD record, so callers on different threads never
            /// share one.
            /// </summary>
            public static unsafe EVALUATOR* CURRENT()
            {
                // THREAD.CURRENT gives the calling thread's record, and the evaluator pointer is
                // cached in that record between calls.
                THREAD* t = THREAD.CURRENT();
                // Without a THREAD record there is nowhere to keep the evaluator. The fault is
                // raised and null is returned for callers that continue after THROW.
                if (t == null)
                {
                    THROW(FaultArea.area_evaluator, FaultCode.fault_nothread);
                    return null;
                }

                // An evaluator is created only while the slot is empty. Later calls on the same
                // thread return the cached pointer without calling Realize again.
                if ((*t).Evaluator == null)
                {
                    (*t).Evaluator = EVALUATOR.NEW();
                    // A failed creation leaves the slot null, so the next call on this thread
                    // tries again.
                    if ((*t).Evaluator == null)
                    {
                        THROW(FaultArea.area_evaluator, FaultCode.fault_nomemory);
                        return null;
                    }
                    (*(*t).Evaluator).@Realize(THREAD.CREATOR());
                }
                return (*t).Evaluator;
            }

            private static unsafe EVALUATOR* MakeDefaultEvaluator()
            {
                // The pointer from CWEvaluator.@new is cast directly to EVALUATOR* and not checked
                // here; CURRENT is where a null result is caught.
                return (EVALUATOR*)CWEvaluator.@new();
            }
        }
    
    /// <summary>
    /// Native layout of an expression node. kind and type are read through the leading IVALUE
    /// header, known holds the level used by node__An, and held is the flag that Destroy checks.
    /// </summary>
    public struct node : i_node , I_IVALUE
    {
        IVALUE IVALUE;
        uint _known;
        sbyte _held;

        public node_kind kind { get { return IVALUE.kind; } set { IVALUE.kind = value; } }
        public node_type type { get { return IVALUE.type; } set { IVALUE.type = value; } }
        public uint known { get {return _known;} set{_known = value;} }
        public sbyte held { get {return _held;} set{_held = value;} }

        public void delete()
            {
                That.delete();
            }

        /// <summary>
        /// Every wrapper method below passes this address to That. Because of the first-field
        /// layout, the address is the same whether it is reached through a node, constant or
        /// variable struct.
        /// </summary>
        public unsafe node* @_
            {
                get
                {
                    return (node*)IVALUE.@_;

                }
            }
            
        unsafe node_ That
        {
            get
                {
                    return (node_)__Cla_Class.This((ulong)@_);
                }
        }
        public void Destroy()
            {
                That.Destroy();
            }

        /// <summary>
        /// print and its SQL, SQL order and Clarion variants forward to virtuals that write nothing
        /// in node_. constant_ overrides all four.
        /// </summary>
        public void print(ref EVALUATOR  e, ref IPRINTER  p)
            {
                That.print(ref e, ref p);
            }

        public void printSQL(ref EVALUATOR  e, ref IPRINTER  p)
            {
                That.printSQL(ref e, ref p);
            }

        public void printSQLorder(ref EVALUATOR  e, ref IPRINTER  p)
            {
                That.printSQLorder(ref e, ref p);
            }

        public void printClarion(ref EVALUATOR  e, ref IPRINTER  p)
            {
                That.printClarion(ref e, ref p);
            }

        /// <summary>
        /// S, L, R, B and U evaluate the node. See node_ for the defaults and for how B chooses
        /// between them.
        /// </summary>
        public void S(ref EVALUATOR  e)
            {
                That.S(ref e);
            }

        public int L(ref EVALUATOR  e)
            {
                return That.L(ref e);
            }

        public double R(ref EVALUATOR  e)
            {
                return That.R(ref e);
            }

        public int B(ref EVALUATOR  e)
            {
                return That.B(ref e);
            }

        public unsafe Ufo * U(ref EVALUATOR  e)
            {
                return That.U(ref e);
            }

        public uint Type()
            {
                return That.Type();
            }

        public uint Kind()
            {
                return That.Kind();
            }

        /// <summary>
        /// Hold sets held to 1 and IsHeld returns the raw byte, so it reads 0 or 1 unless the held
        /// property has been set to some other value.
        /// </summary>
        public void Hold()
            {
                That.Hold();
            }

        public int IsHeld()
            {
                return That.IsHeld();
            }

        public int IsConstant()
            {
                return That.IsConstant();
            }

        /// <summary>
        /// Fold and the An methods take a view_context pointer and a byte flag. node_ either passes
        /// these along unchanged or ignores them.
        /// </summary>
        public unsafe node * Fold(ref EVALUATOR  e, view_context* vc, sbyte s)
            {
                return That.Fold(ref e, vc, s);
            }

        public unsafe known_state An(ref EVALUATOR  e, view_context* vc, uint n, sbyte s)
            {
                return That.An(ref e, vc, n, s);
            }

        /// <summary>
        /// node__An is public and separate from An, so an override of An can still call the base
        /// analysis.
        /// </summary>
        public unsafe known_state node__An(ref EVALUATOR  e, view_context* vc, uint n, sbyte s)
            {
                return That.node__An(ref e, vc, n, s);
            }

        public unsafe known_state AnR(ref EVALUATOR  e, view_context* vc, uint n, sbyte s)
            {
                return That.AnR(ref e, vc, n, s);
            }

        public sbyte AnROK()
            {
                return That.AnROK();
            }

        public unsafe node * make_predicate()
            {
                return That.make_predicate();
            }

        public unsafe constant * make_constant(ref EVALUATOR  e)
            {
                return That.make_constant(ref e);
            }

        public unsafe Ufo * make_ufo(ref EVALUATOR  e)
            {
                return That.make_ufo(ref e);
            }

        /// <summary>
        /// The static New is a pass-through to node_.New, which does the building.
        /// </summary>
        public static unsafe node * New(ref EVALUATOR  e, ref ICONTEXTENTRY  c)
            {
                return node_.New(ref e, ref c);
            }
        }
    
    public class node_ : IVALUE_
    {
        /// <summary>
        /// The known level and held flag start at zero, so a new node is not held and An evaluates
        /// it at any level.
        /// </summary>
        public unsafe node_(int size, node_kind k, node_type t)
            {
                // @const runs first with the size chosen by the subclass (constant_ passes
                // sizeof(constant)). The field writes below go through @_, so they follow it.
                @const(size);
                (*@_).kind = k;
                (*@_).type = t;
                (*@_).known = 0;
                (*@_).held = 0;
            }
        public unsafe node* @_
            { get { return (node*)an; } }

        /// <summary>
        /// Held nodes are never deleted here, so a node shared after Hold survives Destroy calls
        /// from each owner. Use delete to free it regardless.
        /// </summary>
        public override unsafe void Destroy()
            {
                // Zero means not held. Any non-zero held value keeps the node alive.
                if ((*@_).held == 0)
                {
                    this.delete();
                }
            }

        /// <summary>
        /// The base print methods write nothing, so a node type without its own overrides
        /// contributes no text to the output.
        /// </summary>
        public override void print(ref EVALUATOR  e, ref IPRINTER  p)
            {
            }

        public override void printSQL(ref EVALUATOR  e, ref IPRINTER  p)
            {
            }

        public override void printSQLorder(ref EVALUATOR  e, ref IPRINTER  p)
            {
            }

        public override void printClarion(ref EVALUATOR  e, ref IPRINTER  p)
            {
            }

        /// <summary>
        /// The base node has no value of its own, so it pushes a null to keep the caller's stack
        /// balanced.
        /// </summary>
        public override void S(ref EVALUATOR  e)
            {
                Cla.PushNull();
            }

        /// <summary>
        /// Base L and R return 0. As a result, B on a base node of type long, boolean or real
        /// always gives 0.
        /// </summary>
        public override int L(ref EVALUATOR  e)
            {
                return 0;
            }

        public override double R(ref EVALUATOR  e)
            {
                return 0;
            }

        /// <summary>
        /// Truth test by node shape. Ufo nodes are true when their value is not Null. Integer and
        /// divider nodes are true when non-zero, and real nodes the same. Any other type is pushed
        /// as a string and compared on the runtime stack.
        /// </summary>
        public override unsafe int B(ref EVALUATOR  e)
            {
                // Kind is checked before type, so a ufo or externufo node takes this branch
                // whatever its type is.
                if ((*@_).kind == node_kind.nk_ufo || (*@_).kind == node_kind.nk_externufo)
                {
                    // U hands back a Ufo that this method frees, so the pointer must not be kept
                    // after the test.
                    Ufo* u = U(ref e);
                    int i = ((*u).Null() != 0) ? 0 : 1;
                    mem.free(u);
                    return i > 0 ? 1 : 0;
                }
                else if (((*@_).type == node_type.nt_boolean) || ((*@_).type == node_type.nt_long))
                {
                    // Booleans share the integer path, so a boolean node must report its value
                    // through L.
                    return (L(ref e) != 0) ? 1 : 0;
                }
                else if ((*@_).type == node_type.nt_real)
                {
                    // The comparison with zero is exact, so a real such as 0.0001 counts as true.
                    return R(ref e) != 0 ? 1 : 0;
                }
                else
                {
                    // S leaves the value on the runtime stack, and StackCompareN consumes it. The
                    // two calls must stay paired or the stack is left unbalanced.
                    S(ref e);
                    return Cla.StackCompareN();
                }
            }

        /// <summary>
        /// The node's value as a temporary variable, so that it can be sliced or indexed.
        /// </summary>
        public override unsafe Ufo * U(ref EVALUATOR  e)
            {
                return make_ufo(ref e);
            }

        public override unsafe uint Type()
            {
                // Type and Kind return the stored enum values widened to uint.
                return (uint)(*@_).type;
            }

        public override unsafe uint Kind()
            {
                return (uint)(*@_).kind;
            }

        public override unsafe void Hold()
            {
                (*@_).held = 1;
            }

        public override unsafe int IsHeld()
            {
                return (*@_).held;
            }

        public override int IsConstant()
            {
                // constant_ overrides this to return 1.
                return 0;
            }

        /// <summary>
        /// Base Fold returns this same node, not a copy, and ignores the view context and flag.
        /// </summary>
        public virtual unsafe node * Fold(ref EVALUATOR  e, view_context* vc, sbyte s)
            {
                return @_;
            }

        /// <summary>
        /// A node whose known level is above n cannot be decided yet and reports unknown. Otherwise
        /// it is evaluated now. For example, with known = 2, n = 1 gives unknown and n = 2
        /// evaluates B.
        /// </summary>
        public virtual unsafe known_state node__An(ref EVALUATOR  e, view_context* ctx, uint n, sbyte i)
            {
                if (n < (*@_).known)
                {
                    return known_state.known_unknown;
                }
                else if (B(ref e) == 0)
                {
                    return known_state.known_false;
                }
                else
                {
                    return known_state.known_true;
                }
            }

        /// <summary>
        /// An defaults to the base analysis, and AnR defaults to An. Subclasses override these to
        /// refine them.
        /// </summary>
        public virtual unsafe known_state An(ref EVALUATOR  e, view_context* ctx, uint n, sbyte i)
            {
                return node__An(ref e, ctx, n, i);
            }

        public virtual unsafe known_state AnR(ref EVALUATOR  e, view_context* ctx, uint x, sbyte i)
            {
                // AnR dispatches through the virtual An, so a subclass that overrides only An
                // changes AnR as well.
                return this.An(ref e, ctx, x, i);
            }

        public virtual sbyte AnROK()
            {
                return 0;
            }

        /// <summary>
        /// Wraps this node as "this &lt;&gt; empty". Strings are compared with '' and every other
        /// type with integer 0, so the result is boolean for any operand. This node becomes the
        /// left operand, not a copy.
        /// </summary>
        public unsafe node * make_predicate()
            {
                // The new operation is a boolean binary op whatever this node's type is.
                operation* o = operation.@new(node_kind.nk_binaryop, node_type.nt_boolean);
                constant* c;
                (*o).op = node_operator.no_neq;
                // Only nt_string takes the empty-string branch. Pictures and every other
                // non-string type get the integer 0 constant.
                if ((*@_).type == node_type.nt_string)
                {
                    // A one-byte allocation holding only the terminator, freed later by
                    // constant_.destruct.
                    c = constant.@new(node_kind.nk_const, node_type.nt_string);
                    (*c).@string = (sbyte*)mem.alloc(1);
                    (*(*c).@string) = 0;
                }
                else
                {
                    c = constant.@new(node_kind.nk_const, node_type.nt_long);
                    (*c).integer = 0;
                }
                (*o).right = (node*)c;
                (*o).left = @_;
                return (node*)o;
            }

        /// <summary>
        /// A node that is already a constant is returned as is, not copied. The caller must tell
        /// the two cases apart before deleting the result.
        /// </summary>
        public unsafe constant * make_constant(ref EVALUATOR  e)
            {
                // The check is on kind, so a constant returned here keeps its original type,
                // nt_boolean included. The conversion path below, by contrast, turns booleans into
                // nt_long.
                if ((*@_).kind == node_kind.nk_const)
                {
                    return (constant*)@_;
                }
                // The new constant starts with kind nk_const and this node's type. The switch then
                // fills exactly one value field.
                constant* k = constant.@new(node_kind.nk_const, (*@_).type);
                switch ((*@_).type)
                {
                    // Booleans are stored as integer constants, so the new constant's type is
                    // changed to nt_long.
                    case node_type.nt_boolean:
                    case node_type.nt_long:
                        {
                            (*k).type = node_type.nt_long;
                            (*k).integer = L(ref e);
                            break;
                        }
                    // Reals are copied as they are; only the real field is set.
                    case node_type.nt_real:
                        {
                            (*k).real = R(ref e);
                            break;
                        }
                    default:
                        S(ref e);
                        // One byte more than the stack string's length makes room for the
                        // terminator PopCString writes. For example, "abc" allocates 4 bytes.
                        int i = Cla.StackLen2() + 1;
                        (*k).@string = (sbyte*)mem.alloc(i);
                        Cla.PopCString((*k).@string, (uint)i);
                        break;
                }
                return k;
            }

        public unsafe Ufo * make_ufo(ref EVALUATOR  e)
            {
                Ufo* u;
                // Non-constant nodes are first reduced to a temporary constant. That constant is
                // always freshly allocated on this path, so deleting it after the Ufo is made
                // cannot free this node.
                if ((*@_).kind != node_kind.nk_const)
                {
                    node* c = (node*)this.make_constant(ref e);
                    u = (*c).make_ufo(ref e);
                    (*c).delete();
                    return u;
                }
                // From here the node is a constant, so L, R and S return its stored value through
                // the node's own overrides.
                switch ((*@_).type)
                {
                // Booleans become an integer ValueUfo, the same as longs.
                case node_type.nt_boolean:
                case node_type.nt_long:
                    return (Ufo*)ValueUfo.@new(L(ref e));
                case node_type.nt_real:
                    return (Ufo*)ValueUfo.@new(R(ref e));
                // S pushes the value, and the empty ValueUfo's Pop takes it straight off the
                // stack.
                default:
                    S(ref e);
                    u = (Ufo*)ValueUfo.@new();
                    (*u).Pop();
                    return u;
                }
            }

        /// <summary>
        /// Builds an expression node from a bound context entry. A null entry gives null, and so
        /// does any entry kind other than ufo or function.
        /// </summary>
        public static unsafe node* New(ref EVALUATOR e, ref ICONTEXTENTRY entry)
        {
            node* boundnode = null;
            if (entry.@_ == null)
            {
                return null;
            }

            // The entry's address is reinterpreted as a bnode, which relies on the entry's memory
            // having bnode's layout.
            bnode* b = (bnode*)entry.@_;
            switch ((*b).kind)
            {
                case node_kind.nk_ufo:
                    {
                        // The variable node takes its Ufo from Clone(0) on the bound Ufo and
                        // copies the bound name with strdup, so neither field points at the
                        // entry's own name string.
                        variable* v = variable.@new(node_kind.nk_ufo, (*b).type);
                        boundnode = (node*)v;
                        (*v).var = (*(*b).u).Clone(0);
                        (*v).from = mem.strdup((*b).boundname);
                        break;
                    }
                case node_kind.nk_func:
                    {
                        // SQL functions become sql_statement nodes and carry no parameter array.
                        // All other functions become function_call nodes.
                        if ((*(*b).fi).func == func_type.ft_sql)
                        {
                            // The sql_statement copies func, the parameter limits and to_call from
                            // the entry's function info, but it sets no from name and no parameter
                            // array.
                            sql_statement* s = sql_statement.@new(node_kind.nk_func, (*b).type);
                            boundnode = (node*)s;
                            (*s).func = (*(*b).fi).func;
                            (*s).minparams = (sbyte)(*(*b).fi).minparams;
                            (*s).maxparams = (sbyte)(*(*b).fi).maxparams;
                            (*s).to_call = (*(*b).fi).to_call;
                        }
                        else
                        {
                            function_call* f = function_call.@new(node_kind.nk_func, (*b).type);
                            // Parameter slots are sized by maxparams and zero-filled, so unused
                            // slots read as null. For example, maxparams 3 gives three null node
                            // pointers.
                            uint size = (uint)(sizeof(node*) * (*(*b).fi).maxparams);
                            // Only ft_user functions get their own copy of the bound name. Other
                            // function kinds store the entry's name pointer itself, so that string
                            // must outlive the node.
                            boundnode = (node*)f;
                            (*f).from = ((*(*b).fi).func == func_type.ft_user ? mem.strdup((*b).boundname) : (*b).boundname);
                            (*f).func = (*(*b).fi).func;
                            (*f).minparams = (sbyte)(*(*b).fi).minparams;
                            (*f).maxparams = (sbyte)(*(*b).fi).maxparams;
                            (*f).to_call = (*(*b).fi).to_call;
                            (*f).@params = (node**)mem.alloc(size);
                            // With 8-byte pointers, maxparams 3 makes size 24, and mem.set clears
                            // all 24 bytes.
                            mem.@set((*f).@params, 0, size);
                        }
                        break;
                    }
            }
            return boundnode;
        }
    }
    
    /// <summary>
    /// Layout of a literal node: the node header first, then a string pointer, an integer and a
    /// real. Which value field is meaningful depends on type, and make_constant and constant_ read
    /// and write only the matching one.
    /// </summary>
    public struct constant : i_constant , i_node , I_IVALUE
    {
        node node;
        unsafe sbyte * _string;
        int _integer;
        double _real;

        public node_kind kind { get { return this.node.kind; } set { this.node.kind = value; } }
        public node_type type { get { return this.node.type; } set { this.node.type = value; } }
        public uint known { get { return this.node.known; } set { this.node.known = value; } }
        public sbyte held { get { return this.node.held; } set { this.node.held = value; } }
        public unsafe sbyte * @string { get { return this._string; } set { this._string = value; } }
        public int integer { get { return this._integer; } set { this._integer = value; } }
        public double real { get { return this._real; } set { this._real = value; } }

        public static unsafe constant* @new(node_kind k, node_type t)
        {
            return new constant_(k, t).@_;
        }
        
        public void delete()
            {
                That.delete();
            }

        /// <summary>
        /// The address comes from the embedded node, which takes it from its IVALUE. Both must stay
        /// first fields for the casts to line up.
        /// </summary>
        public unsafe constant * @_
            {
                get
                {
                    return (constant*)this.node.@_;

                }
            }
            
        unsafe constant_ That
        {
            get
                {
                    return (constant_)__Cla_Class.This((ulong)@_);
                }
        }
        public void Destroy()
            {
                That.Destroy();
            }

        public void S(ref EVALUATOR e)
        {
            That.S(ref e);
        }

        public int L(ref EVALUATOR e)
        {
            return That.L(ref e);
        }
        
        public double R(ref EVALUATOR e)
        {
            return That.R(ref e);
        }

        public int B(ref EVALUATOR e)
        {
            return That.B(ref e);
        }

        public unsafe Ufo * U(ref EVALUATOR e)
        {
            return That.U(ref e);
        }

        public void print(ref EVALUATOR e, ref IPRINTER p)
        {
            That.print(ref e, ref p);
        }

        public void printSQL(ref EVALUATOR e, ref IPRINTER p)
        {
            That.printSQL(ref e, ref p);
        }

        public void printSQLorder(ref EVALUATOR  e, ref IPRINTER  p)
            {
                That.printSQLorder(ref e, ref p);
            }

        public void printClarion(ref EVALUATOR  e, ref IPRINTER  p)
            {
                That.printClarion(ref e, ref p);
            }

        public uint Type()
            {
                return That.Type();
            }

        public uint Kind()
            {
                return That.Kind();
            }

        public void Hold()
            {
                That.Hold();
            }

        public int IsHeld()
            {
                return That.IsHeld();
            }

        public int IsConstant()
            {
                return That.IsConstant();
            }

        public unsafe node * Fold(ref EVALUATOR  e, view_context* vc, sbyte s)
            {
                return That.Fold(ref e, vc, s);
            }

        public unsafe known_state An(ref EVALUATOR  e, view_context* vc, uint n, sbyte s)
            {
                return That.An(ref e, vc, n, s);
            }

        public unsafe known_state AnR(ref EVALUATOR  e, view_context* vc, uint n, sbyte s)
            {
                return That.AnR(ref e, vc, n, s);
            }

        public sbyte AnROK()
            {
                return That.AnROK();
            }

        public unsafe node * make_predicate()
            {
                return That.make_predicate();
            }

        public unsafe constant * make_constant(ref EVALUATOR  e)
            {
                return That.make_constant(ref e);
            }

        public unsafe Ufo * make_ufo(ref EVALUATOR  e)
            {
                return That.make_ufo(ref e);
            }
        }
    
    /// <summary>
    /// Managed side of a literal. S, L and R convert between the string, integer and real forms,
    /// and every print variant writes the same literal text.
    /// </summary>
    public class constant_ : node_
    {
        /// <summary>
        /// The size passed to the base is sizeof(constant), which covers the value fields that
        /// follow the node header.
        /// </summary>
        public unsafe constant_(node_kind k, node_type t)
            : base(sizeof(constant), k, t)
            {
            }
        /// <summary>
        /// Only string and picture constants own a heap string. Integer and real constants leave
        /// the field alone.
        /// </summary>
        protected override unsafe void destruct()
            {
                if (((*@_).type == node_type.nt_string) || ((*@_).type == node_type.nt_picture))
                {
                    mem.free((*@_).@string);
                }

            }
        public unsafe constant* @_
            { get { return (constant*)an; } }

        /// <summary>
        /// The value is formatted through the runtime stack into a DynStr. Strings are wrapped in
        /// single quotes and pictures get an '@' prefix. The body always goes through OutQuoted.
        /// </summary>
        public override unsafe void print(ref EVALUATOR  e, ref IPRINTER  p)
            {
                // Each case pushes exactly one value, and PopString below takes it off the runtime
                // stack into the DynStr.
                DynStr s = new DynStr();
                switch ((*@_).type)
                {
                    case node_type.nt_long:
                        Cla.PushLong((*@_).integer);
                        break;
                    case node_type.nt_real:
                        Cla.PushReal((*@_).real);
                        break;
                    default:
                        // Every type other than long and real is printed from the string field,
                        // which must be non-null there.
                        Cla.PushString((*@_).@string, (uint)mem.strlen((*@_).@string));
                        break;
                }
                s.PopString();
                // For a string constant abc, the output is a quote, then abc through OutQuoted,
                // then a closing quote. A picture gets only the @ prefix and no quotes.
                if ((*@_).type == node_type.nt_string)
                {
                    p.OutText(__Cla_Class.C("'"));
                }
                if ((*@_).type == node_type.nt_picture)
                {
                    p.OutText(__Cla_Class.C("@"));
                }
                p.OutQuoted(s.@_);
                if ((*@_).type == node_type.nt_string)
                {
                    p.OutText(__Cla_Class.C("'"));
                }
            }

        /// <summary>
        /// For constants, SQL, SQL order and Clarion output are all the same as print.
        /// </summary>
        public override void printSQL(ref EVALUATOR  e, ref IPRINTER  p)
            {
                this.print(ref e, ref p);
            }

        public override void printSQLorder(ref EVALUATOR  e, ref IPRINTER  p)
            {
                this.print(ref e, ref p);
            }

        public override void printClarion(ref EVALUATOR  e, ref IPRINTER  p)
            {
                this.print(ref e, ref p);
            }

        /// <summary>
        /// Only picture, string, real and long are pushed. Any other type pushes nothing, which
        /// leaves the caller's stack one value short.
        /// </summary>
        public override unsafe void S(ref EVALUATOR  e)
            {
                switch ((*@_).type)
                {
                    case node_type.nt_picture:
                    case node_type.nt_string:
                        // Pictures and strings both push their stored text unchanged, so a
                        // picture's @ prefix appears only in print.
                        Cla.PushCString((*@_).@string);
                        break;
                    case node_type.nt_real:
                        Cla.PushReal((*@_).real);
                        break;
                    case node_type.nt_long:
                        Cla.PushLong((*@_).integer);
                        break;
                }
            }

        public override unsafe int L(ref EVALUATOR  e)
            {
                switch ((*@_).type)
                {
                    case node_type.nt_picture:
                    case node_type.nt_string:
                        // Text is converted through a real and then truncated, so "3.7" gives 3.
                        Cla.PushCString((*@_).@string);
                        return (int)Cla.PopReal();

                    case node_type.nt_real:
                        // The cast truncates toward zero. For example, -2.9 gives -2.
                        return (int)(*@_).real;
                    case node_type.nt_long:
                        return (*@_).integer;
                    default:
                        // Any other type, nt_boolean included, hits the assert and returns 0.
                        assert(false);
                        return 0;
                }
            }

        public override unsafe double R(ref EVALUATOR  e)
            {
                switch ((*@_).type)
                {
                    case node_type.nt_picture:
                    case node_type.nt_string:
                        Cla.PushCString((*@_).@string);
                        // Text goes through the same runtime string-to-real conversion that L uses
                        // before it truncates.
                        return Cla.PopReal();
                    case node_type.nt_real:
                        return (*@_).real;
                    case node_type.nt_long:
                        // The int converts to double exactly, so no value is lost.
                        return (*@_).integer;
                    default:
                        assert(false);
                        return 0;
                }
            }

        /// <summary>
        /// Literals report 1, so callers can tell them apart from computed nodes.
        /// </summary>
        public override int IsConstant()
            {
                return 1;
            }
        }
    
    /// <summary>
    /// Layout of a variable node: the node header, the Ufo it holds, and from, a byte-string name.
    /// node_.New fills both from a bound entry.
    /// </summary>
    public struct variable : i_variable , i_node , I_IVALUE
    {
        node node;
        unsafe Ufo * _var;
        unsafe sbyte * _from;

        public node_kind kind { get { return this.node.kind; } set { this.node.kind = value; } }
        public node_type type { get { return this.node.type; } set { this.node.type = value; } }
        public uint known { get { return this.node.known; } set { this.node.known = value; } }
        public sbyte held { get { return this.node.held; } set { this.node.held = value; } }
        public unsafe Ufo * @var { get { return this._var; } set { this._var = value; } }
        public unsafe sbyte * from { get { return this._from; } set { this._from = value; } }

        public static unsafe variable* @new(node_kind k, node_type t)
        {
            return new variable_(k, t).@_;
        }
        
        public void delete()
            {
                That.delete();
            }

        /// <summary>
        /// Same address chain as constant: the node header comes first, so this cast lines up with
        /// the embedded node's address.
        /// </summary>
        public unsafe variable * @_
            {
                get
                {
                    return (variable*)this.node.@_;

                }
            }
            
        unsafe variable_ That
        {
            get
                {
                    return (variable_)__Cla_Class.This((ulong)@_);
                }
        }
        public void Destroy()
            {
                That.Destroy();
            }

        public void S(ref EVALUATOR  e)
            {
                That.S(ref e);
            }

        public int L(ref EVALUATOR  e)
            {
                return That.L(ref e);
            }

        public double R(ref EVALUATOR  e)
            {
                return That.R(ref e);
            }

        public int B(ref EVALUATOR  e)
            {
                return That.B(ref e);
            }

        public unsafe Ufo * U(ref EVALUATOR  e)
            {
                return That.U(ref e);
            }

        public void print(ref EVALUATOR  e, ref IPRINTER  p)
            {
                That.print(ref e, ref p);
            }

        public void printSQL(ref EVALUATOR  e, ref IPRINTER  p)
            {
                That.printSQL(ref e, ref p);
            }

        public void printSQLorder(ref EVALUATOR  e, ref IPRINTER  p)
            {
                That.printSQLorder(ref e, ref p);
            }

        public void printClarion(ref EVALUATOR  e, ref IPRINTER  p)
            {
                That.printClarion(ref e, ref p);
            }

        public uint Type()
            {
                return That.Type();
            }

        public uint Kind()
            {
                return That.Kind();
            }

        public void Hold()
            {
                That.Hold();
            }

        public int IsHeld()
            {
                return That.IsHeld();
            }

        public int IsConstant()
            {
                return That.IsConstant();
            }

        /// <summary>
        /// Fold and the An methods pass ctx and i unchanged to the managed variable_ object.
        /// </summary>
        public unsafe node * Fold(ref EVALUATOR  e, view_context* ctx, sbyte i)
            {
                return That.Fold(ref e, ctx, i);
            }

        public unsafe known_state An(ref EVALUATOR  e, view_context* ctx, uint n, sbyte i)
            {
                return That.An(ref e, ctx, n, i);
            }

        public unsafe known_state AnR(ref EVALUATOR  e, view_context* vc, uint n, sbyte s)
            {
                return That.AnR(ref e, vc, n, s);
            }

        public sbyte AnROK()
            {
                return That.AnROK();
            }

        public unsafe node * make_predicate()
            {
                return That.make_predicate();
            }

        public unsafe constant * make_constant(ref EVALUATOR  e)
            {
                return That.make_constant(ref e);
            }

        public unsafe Ufo * make_ufo(ref EVALUATOR  e)
            {
                return That.make_ufo(ref e);
            }
        }
    
}
