/*
 * Abstract managed side of cla_print_context; subclasses implement yield_name alongside the
 * inherited in_buffer.
 */
using static Clarion.__Cla_Class;

namespace Clarion.Driver
   {
   public unsafe abstract class cla_print_context_: view_context_
      {
      public cla_print_context* _ { get { return (cla_print_context*)an; } }

      public abstract sbyte* yield_name(Ufo* u);

      protected cla_print_context_() { }
      }
   }
