/*
 * Represents a node that carries a ready SQL string inside an expression tree. The unmanaged
 * struct mirrors function_call's fields, adds sqlstr, and forwards every node operation to the
 * managed sql_statement_. The managed class reuses function_call_ but prints the string as the
 * call's argument and emits it verbatim when printing SQL. It pushes the string on evaluation and
 * reports itself as unfoldable and of unknown value during analysis.
 */
using static Clarion.__Cla_Class;
using static Clarion.mem;

namespace Clarion.Driver
   {
   /// <summary>
   /// SQL function
   /// </summary>
   public unsafe struct sql_statement : i_sql_statement, i_function_call, i_node, I_IVALUE
      {
      /// <summary>
      /// Must stay the first field, because _ reinterprets the embedded function_call's address as
      /// this struct's, and the kind, type and call accessors read through it.
      /// </summary>
      function_call function_call;
      /// <summary>
      /// Owned by the node; destruct releases it with mem.free.
      /// </summary>
      sbyte* _sqlstr;

      public node_kind kind { get => function_call.kind; set => function_call.kind = value; }
      public node_type type { get => function_call.type; set => function_call.type = value; }
      public uint known { get => function_call.known; set => function_call.known = value; }
      public sbyte   held { get => function_call.held; set => function_call.held = value; }

      public func_type  func { get => function_call.func; set => function_call.func = value; }
      public sbyte    minparams { get => function_call.minparams; set => function_call.minparams = value; }
      public sbyte    maxparams { get => function_call.maxparams; set => function_call.maxparams = value; }
      public node**    @params { get => function_call.@params; set => function_call.@params = value; }
      public void*      to_call { get => function_call.to_call; set => function_call.to_call = value; }
      public sbyte*        from { get => function_call.from; set => function_call.from = value; }
      public sbyte*      sqlstr { get => _sqlstr; set => _sqlstr = value; }


      /// <summary>
      /// Both factories build the managed object, which allocates the struct, and return its
      /// pointer; the struct is released through delete.
      /// </summary>
      public static sql_statement* @new()
         {
         return (new sql_statement_())._;
         }

      public static sql_statement* @new(node_kind k, node_type t)
         {
         return (new sql_statement_(k, t))._;
         }

      public void delete()
         {
         That.delete();
         }

      public sql_statement* _ { get { fixed (void* p = &this) return (sql_statement*)function_call._; } }
      /// <summary>
      /// Looks up the managed sql_statement_ that owns this memory; all forwarding members use it.
      /// </summary>
      sql_statement_ That { get { fixed (void* p = &this) return (sql_statement_)This((ulong)_); } }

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
         return (That.L(ref e));
         }
      public double R(ref EVALUATOR e)
         {
         return (That.R(ref e));
         }
      public int B(ref EVALUATOR e)
         {
         return (That.B(ref e));
         }
      public Ufo* U(ref EVALUATOR e)
         {
         return (That.U(ref e));
         }
      public void print(ref EVALUATOR e, ref IPRINTER p)
         {
         That.print(ref e, ref p);
         }
      public void printSQL(ref EVALUATOR e, ref IPRINTER p)
         {
         That.printSQL(ref e, ref p);
         }
      public void printSQLorder(ref EVALUATOR e, ref IPRINTER p)
         {
         That.printSQLorder(ref e, ref p);
         }
      public void printClarion(ref EVALUATOR e, ref IPRINTER p)
         {
         That.printClarion(ref e, ref p);
         }
      public uint Type()
         {
         return (That.Type());
         }
      public uint Kind()
         {
         return (That.Kind());
         }
      public void Hold()
         {
         That.Hold();
         }
      public int IsHeld()
         {
         return (That.IsHeld());
         }
      public int IsConstant()
         {
         return (That.IsConstant());
         }
      public node* Fold(ref EVALUATOR e, view_context* ctx, sbyte i)
         {
         return (That.Fold(ref e, ctx, i));
         }
      public known_state An(ref EVALUATOR e, view_context* ctx, uint n, sbyte i)
         {
         return (That.An(ref e, ctx, n, i));
         }
      public known_state AnR(ref EVALUATOR e, view_context* vc, uint n, sbyte s)
         {
         return (That.AnR(ref e, vc, n, s));
         }
      public sbyte AnROK()
         {
         return (That.AnROK());
         }
      public node* make_predicate()
         {
         return (That.make_predicate());
         }
      public constant* make_constant(ref EVALUATOR e)
         {
         return (That.make_constant(ref e));
         }
      public Ufo* make_ufo(ref EVALUATOR e)
         {
         return (That.make_ufo(ref e));
         }
      }

   /// <summary>
   /// An SQL statement is built as a boolean constant node unless a kind and type are given. Its parameters and callee name start
   /// out null, so nothing is freed for them.
   /// </summary>
   public unsafe class sql_statement_: function_call_
      {
      public sql_statement* _ { get { return (sql_statement*)an; } }
      public sql_statement_() : base(sizeof(sql_statement), node_kind.nk_const, node_type.nt_boolean)
         {
         @const(sizeof(sql_statement));
         _->sqlstr = null;
         _->@params = null;
         _->from = null;
         }
      /// <summary>
      /// Runs the default setup first, then overrides kind and type.
      /// </summary>
      public sql_statement_(node_kind k, node_type t) : this() { _->kind = k; _->type = t; }

      protected override void destruct()
         {
         mem.free(_->sqlstr);
         }
      public override void print(ref EVALUATOR e, ref IPRINTER p)
         {
         // Clarion-style output is the callee name with the raw SQL text as its single argument;
         // for example, from X and sqlstr a = 1 give X(a = 1).
         p.OutText(_->from);
         p.OutText((sbyte)'(');
         p.OutText(_->sqlstr);
         p.OutText((sbyte)')');
         }
      public override void printSQL(ref EVALUATOR e, ref IPRINTER p)
         {
         // SQL output is the stored text unchanged, and ordering output uses the same text.
         p.OutText(_->sqlstr);
         }

      public override void printSQLorder(ref EVALUATOR e, ref IPRINTER p)
         {
         printSQL(ref e, ref p);
         }

      public override void S(ref EVALUATOR e)
         {
         // Evaluation pushes the SQL text itself as a string value, while L and R below give 0
         // whatever the text holds.
         Cla.PushCString(_->sqlstr);
         }

      public override int L(ref EVALUATOR e)
         {
         return 0;
         }

      public override double R(ref EVALUATOR e)
         {
         return(0);
         }


      public override node* Fold(ref EVALUATOR e, view_context* vc, sbyte s)
         {
         // Folding returns this node as it is, so the statement is never replaced by a constant.
         return((node*)_);
         }


      public override known_state An(ref EVALUATOR e, view_context* vc, uint n, sbyte s)
         {
         // Analysis always treats the statement's value as unknown, whatever context and arguments
         // are given.
         return known_state.known_unknown;
         }

      public override sbyte AnROK()
         {
         return (0);
         }
      }
   }
