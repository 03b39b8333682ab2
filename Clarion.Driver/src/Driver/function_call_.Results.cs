namespace Clarion.Driver
   {
   public unsafe partial class function_call_
      {
      /// <summary>
      /// The call as a LONG: a user function returns its result as a number, a built-in
      /// answers through the evaluator by its own type.
      /// </summary>
      public override int L(ref EVALUATOR e)
         {
         if (_->func == 0)
            {
            PushArguments(ref e);
            return afuncl(_->to_call);
            }
         if (_->type <= node_type.nt_long)
            return e.LFunc((IVALUE*)_);
         if (_->type <= node_type.nt_real)
            return (int)e.RFunc((IVALUE*)_);
         e.SFunc((IVALUE*)_);
         return Cla.PopLong();
         }

      public override double R(ref EVALUATOR e)
         {
         if (_->func == 0)
            {
            PushArguments(ref e);
            return afuncr(_->to_call);
            }
         if (_->type <= node_type.nt_long)
            return e.LFunc((IVALUE*)_);
         if (_->type <= node_type.nt_real)
            return e.RFunc((IVALUE*)_);
         e.SFunc((IVALUE*)_);
         return Cla.PopReal();
         }

      // The arguments of a user function, last first, as S pushes them.
      private void PushArguments(ref EVALUATOR e)
         {
         int k = _->maxparams;
         while (k != 0)
            {
            node* np = _->@params[--k];
            if (np != null)
               np->S(ref e);
            else
               Cla.PushNull();
            }
         }
      }
   }
