/*
 * Unmanaged view of a print context that adds yield_name to view_context. Both calls are forwarded
 * to the managed cla_print_context_ located from the struct's address.
 */
using static Clarion.__Cla_Class;
namespace Clarion.Driver
   {
   public unsafe struct cla_print_context : i_cla_print_context, i_view_context
      {
      /// <summary>
      /// Kept first so that _ can reinterpret the embedded view_context's address as this struct's.
      /// </summary>
      view_context view_context;

      public ClaVCBBLK* vcb { get => view_context.vcb; set => view_context.vcb = value; }

      public void delete()
         {
         That.delete();
         }

      public cla_print_context* _ { get { fixed (void* p = &this) return (cla_print_context*)view_context._; } }
      cla_print_context_ That { get { fixed (void* p = &this) return (cla_print_context_)This((ulong)_); } }


      public uint in_buffer(Ufo* u, sbyte caseless)
         {
         return(That.in_buffer(u, caseless));
         }
      public sbyte* yield_name(Ufo* u)
         {
         return (That.yield_name(u));
         }
      }
   }
