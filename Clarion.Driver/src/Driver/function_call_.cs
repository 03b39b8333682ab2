/*
 * Implements function-call nodes, which print as name(args), evaluate onto the Cla value stack,
 * and free their parsed parameters when destroyed. For a string result with func zero, S pushes
 * the arguments and afunc pops them. afunc then calls a static .NET method through reflection,
 * passing each argument as a ClaString, and pushes the text of the result. Any other string call
 * goes to the evaluator's SFunc.
 */
using System;
using System.Reflection;
using static Clarion.__Cla_Class;
using static Clarion.Driver.Cla;

namespace Clarion.Driver
   {
   public unsafe partial class function_call_ : node_
      {
      public function_call* _ { get { return (function_call*)an; } }
      public function_call_(node_kind k, node_type t) : base(sizeof(function_call), k, t) { }

      public function_call_(int size, node_kind k, node_type t) : base(size, k, t) { }

      /// <summary>
      /// destructor
      /// </summary>
      protected unsafe override void destruct()
         {
         // Every slot up to maxparams is passed to FreeParsed, then the slot array itself is
         // freed. from is freed only when func is zero.
         for (var i = 0; i < _->maxparams; i++)
            FreeParsed((IVALUE*)_->@params[i]);

         mem.free(_->@params);
         if (_->func == 0)
            mem.free(_->from);
         }

      public override void print(ref EVALUATOR e, ref IPRINTER p)
         {
         p.OutText(_->from);
         p.OutText((sbyte)'(');
         // Null slots are skipped, and each present parameter after index 0 is preceded by a
         // comma, so slots [a, null, c] print as f(a, c).
         for (int i = 0; i < _->maxparams; i++)
            {
            if (_->@params[i] != null)
               {
               if (i != 0)
                  p.OutText(C(", "));

               p.Print(ref e, (IVALUE*)_->@params[i]);
               }
            }
         p.OutText((sbyte)')');
         }

      public override void printSQLorder(ref EVALUATOR e, ref IPRINTER p)
         {
         printSQL(ref e, ref p);
         }

      public override void printClarion(ref EVALUATOR e, ref IPRINTER p)
         {
         print(ref e, ref p);
         }

      /// <summary>
      ///  Solve equation
      /// </summary>
      public override unsafe void S(ref EVALUATOR e)
         {
         // Long and real results come from L and R; only string results reach the code below.
         if (_->type <= node_type.nt_long)
            {
            PushLong(L(ref e));
            return;
            }
         if (_->type <= node_type.nt_real)
            {
            PushReal(R(ref e));
            return;
            }
         if (_->func == 0)
            {
            int k = _->maxparams;
            // Parameters are pushed from last to first, with null ones pushed as null values, so
            // the first parameter ends on top. With two parameters, p1 is pushed before p0, and
            // afunc pops p0 first into cargs[0].
            while (k != 0)
               {
               node* np = _->@params[--k];
               if (np != null)
                  np->S(ref e);
               else
                  PushNull();
               }
            afunc(_->to_call);
            }
         else
            e.SFunc((IVALUE*)_);
         }
      private unsafe void afunc(void* tc)
         {
         StrDesc rslt1;
         object[] cargs = null;
         int cArgCount = _->maxparams;
         MethodInfo dyn = func_to_call(tc);
         int iarg;

         // Exactly maxparams values are popped, matching what S pushed. With none, cargs stays
         // null and Invoke calls a method that takes no parameters.
         if (cArgCount != 0)
            {
            cargs = new object[cArgCount];
            for (iarg = 0; iarg < cArgCount; ++iarg)
               {
               PopTemp(&rslt1);
               cargs[iarg] = new ClaString( new string(rslt1.str) );
               freestr(&rslt1);
               }
            }

         // A null target passed to Invoke means the method is static.
         object rslt = dyn.Invoke(null, cargs);
         PushCString(rslt.ToString());
         }

      private unsafe int afuncl(void* tc)
         {
         StrDesc rslt1;
         object[] cargs = null;
         int cArgCount = _->maxparams;
         MethodInfo dyn = func_to_call(tc);
         int iarg;

         if (cArgCount != 0)
            {
            cargs = new object[cArgCount];
            for (iarg = 0; iarg < cArgCount; ++iarg)
               {
               PopTemp(&rslt1);
               cargs[iarg] = new ClaString(new string(rslt1.str));
               freestr(&rslt1);
               }
            }

         object rslt = dyn.Invoke(null, cargs);
         return Convert.ToInt32(rslt);
         }

      private unsafe double afuncr(void* tc)
         {
         StrDesc rslt1;
         object[] cargs = null;
         int cArgCount = _->maxparams;
         MethodInfo dyn = func_to_call(tc);
         int iarg;

         if (cArgCount != 0)
            {
            cargs = new object[cArgCount];
            for (iarg = 0; iarg < cArgCount; ++iarg)
               {
               PopTemp(&rslt1);
               cargs[iarg] = new ClaString(new string(rslt1.str));
               freestr(&rslt1);
               }
            }

         object rslt = dyn.Invoke(null, cargs);
         return Convert.ToDouble(rslt);
         }

      }
   }
