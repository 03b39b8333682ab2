/*
 * Unmanaged view context holding the vcb pointer; in_buffer and delete are forwarded to the
 * managed view_context_ that owns the struct's memory.
 */
using static Clarion.__Cla_Class;
namespace Clarion.Driver
   {
   public unsafe partial struct view_context : i_view_context
      {
      ClaVCBBLK * _vcb;

      public ClaVCBBLK* vcb { get => _vcb; set => _vcb = value; }

      public void delete()
         {
         That.delete();
         }

      view_context_ That { get { return (view_context_)This((ulong)_); } }

      public uint in_buffer(Ufo* u, sbyte caseless)
         {
         return That.in_buffer(u, caseless);
         }
      }
   }
