/*
 * Abstract managed side of sql_print_context; subclasses supply the three-part yield_name and the
 * date and time text for a given number.
 */
using static Clarion.__Cla_Class;

namespace Clarion.Driver
   {
   public unsafe abstract class sql_print_context_: cla_print_context_
      {
      public sql_print_context* _ { get { return (sql_print_context*)an; } }

      public abstract sbyte* yield_name(sbyte* claString, sbyte* order, sbyte* trail);
      public abstract sbyte* date(int n);
      public abstract sbyte* time(int n);

      public void @string(ref sbyte* s, ref sbyte* t)
         {
         }

      protected sql_print_context_() { }
      }
   }
