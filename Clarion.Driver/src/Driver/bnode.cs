/*
 * Lays out a named entry in an unmanaged binary search tree of bindings and forwards its
 * operations to the managed bnode_ object found from its own address. The embedded ICONTEXTENTRY
 * supplies kind and type. The other fields hold whichever payload the kind uses: a Ufo, a parsed
 * IVALUE tree, an operator, or function limits in _fi. Each @new overload builds the managed
 * object, which allocates and fills the struct, and returns the struct's pointer.
 */
using static Clarion.__Cla_Class;
using static Clarion.mem;

namespace Clarion.Driver
   {
   public unsafe partial struct bnode: i_bnode, I_ICONTEXTENTRY
      {
      /// <summary>
      /// Must stay the first field, because _ casts the entry's address to bnode*; that is what
      /// lets a bnode* and an ICONTEXTENTRY* name the same memory.
      /// </summary>
      ICONTEXTENTRY ICONTEXTENTRY;
      public bnode* left;
      public bnode* right;
      sbyte* _boundname;
      Ufo* _u;
      func_info _fi;
      node_operator _op;
      IVALUE* _tree;


      public node_kind kind { get => ICONTEXTENTRY.kind; set => ICONTEXTENTRY.kind = value; }
      public node_type type { get => ICONTEXTENTRY.type; set => ICONTEXTENTRY.type = value; }

      public sbyte* boundname { get => _boundname; set => _boundname = value; }
      public Ufo* u { get => _u; set => _u = value; }
      public node_operator op { get => _op; set => _op = value; }
      public IVALUE* tree { get => _tree; set => _tree = value; }
      /// <summary>
      /// Points into this struct's own _fi, so the pointer stays valid only while the node stays at
      /// the same address.
      /// </summary>
      public func_info* fi { get { fixed (func_info* p = &_fi) return p; } }

      public static bnode* @new()
         {
         return (new bnode_())._;
         }

      public static bnode* @new(sbyte* n, Ufo* u)
         {
         return (new bnode_(n, u))._;
         }

      public static bnode* @new(sbyte* n, IVALUE* v)
         {
         return(new bnode_(n, v))._;
         }

      public static bnode* @new(sbyte* n, node_operator op)
         {
         return(new bnode_(n, op))._;
         }

      public static bnode* @new(sbyte* n, int minp, int maxp, func_type f, node_type no)
         {
         return(new bnode_(n, minp, maxp, f, no))._;
         }
      public static bnode* @new(sbyte* n, int minp, int maxp, func_type f, node_type no, void* tc)
         {
         return(new bnode_(n, minp, maxp, f, no, tc))._;
         }

      public void delete()
         {
         That.delete();
         }

      public bnode* _ { get { fixed (void* p = &this) return (bnode*)ICONTEXTENTRY._; } }
      /// <summary>
      /// Recovers the managed bnode_ that owns this memory; every forwarding method below goes
      /// through it.
      /// </summary>
      bnode_ That { get { fixed (void* p = &this) return (bnode_)This((ulong)_); } }


      public void link(bnode* b)
         {
         That.link(b);
         }
      public bnode* unlink(sbyte* s)
         {
         return(That.unlink(s));
         }
      public bnode* newroot()
         {
         return(That.newroot());
         }
      public bnode* find(sbyte* s)
         {
         return That.find(s);
         }
      public void clear()
         {
         That.clear();
         }
      public void copy_out(ref bnode b)
         {
         That.copy_out(ref b);
         }

      public sbyte* name()
         {
         return (That.name());
         }
      public IVALUE* value(ref EVALUATOR e)
         {
         return(That.value(ref e));
         }
      public Ufo* var()
         {
         return(That.var());
         }
      }
   }
