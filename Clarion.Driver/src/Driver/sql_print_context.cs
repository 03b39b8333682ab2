/*
 * Unmanaged view of an SQL print context that extends cla_print_context with a three-part
 * yield_name, date and time formatting, and @string. Every call is forwarded to the managed
 * sql_print_context_ found from the struct's address, and vcb reads through to the innermost
 * view_context.
 */
using static Clarion.__Cla_Class;
namespace Clarion.Driver
   {
   public unsafe struct sql_print_context : i_sql_print_context, i_cla_print_context, i_view_context
      {
      /// <summary>
      /// Kept first so that _ can reinterpret its address as this struct's.
      /// </summary>
      cla_print_context cla_print_context;

      public ClaVCBBLK* vcb { get => cla_print_context.vcb; set => cla_print_context.vcb = value; }

      public void delete()
         {
         That.delete();
         }

      public sql_print_context* _ { get { fixed (void* p = &this) return (sql_print_context*)cla_print_context._; } }

      sql_print_context_ That { get { fixed (void* p = &this) return (sql_print_context_)This((ulong)_); } }

      public uint in_buffer(Ufo* u, sbyte caseless)
         {
         return(That.in_buffer(u, caseless));
         }
      public sbyte* yield_name(Ufo* u)
         {
         return(That.yield_name(u));
         }

      public sbyte* yield_name(sbyte* claString, sbyte* order, sbyte* trail)
         {
         return (That.yield_name(claString, order, trail));
         }
      public sbyte* date(int n)
         {
         return (That.date(n));
         }
      public sbyte* time(int n)
         {
         return (That.time(n));
         }
      public void @string(ref sbyte* s, ref sbyte* t)
         {
         That.@string(ref s, ref t);
         }
      }
   }
