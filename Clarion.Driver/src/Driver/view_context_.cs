/*
 * Abstract managed base for view contexts; subclasses implement in_buffer, and _ exposes the owned
 * memory as a view_context.
 */
using static Clarion.__Cla_Class;

namespace Clarion.Driver
   {
   public unsafe abstract class view_context_: __Cla_Class
      {
      public abstract uint in_buffer(Ufo* u, sbyte caseless);

      public view_context* _ { get { return (view_context*)an; } }
      protected view_context_() { }
      }
   }
