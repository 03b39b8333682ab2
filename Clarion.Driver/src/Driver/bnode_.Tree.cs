using static Clarion.mem;

namespace Clarion.Driver
   {
   /// <summary>
   /// The binary tree of a scope level, ordered by name without regard to case. The root is the
   /// entry the level made first and holds no binding of the program.
   /// </summary>
   public unsafe partial class bnode_
      {
      /// <summary>
      /// Adds b under this root. A name that is there already is replaced by b, and the old
      /// entry is deleted.
      /// </summary>
      public void link(bnode* b)
         {
         b->left = null;
         b->right = null;
         bnode* n = _;
         for (;;)
            {
            int diff = stricmp(n->boundname, b->boundname);
            bnode** next = diff < 0 ? &n->right : &n->left;
            if (diff == 0)
               {
               // A name bound twice on one level: the root of the level is never replaced.
               b->delete();
               return;
               }
            if (*next == null)
               {
               *next = b;
               return;
               }
            bnode* c = *next;
            if (stricmp(c->boundname, b->boundname) == 0)
               {
               b->left = c->left;
               b->right = c->right;
               c->left = null;
               c->right = null;
               *next = b;
               c->delete();
               return;
               }
            n = c;
            }
         }

      // One tree of the two subtrees of a node, which keep their order.
      private static bnode* merge(bnode* l, bnode* r)
         {
         if (l == null)
            return r;
         if (r == null)
            return l;
         bnode* m = l;
         while (m->right != null)
            m = m->right;
         m->right = r;
         return l;
         }

      /// <summary>
      /// Takes the entry named s out of the tree and returns it, or null. For the root itself the
      /// tree is left as it is: the caller builds a new root with newroot.
      /// </summary>
      public bnode* unlink(sbyte* s)
         {
         if (stricmp(_->boundname, s) == 0)
            return _;
         bnode* n = _;
         while (n != null)
            {
            bnode** next = stricmp(n->boundname, s) < 0 ? &n->right : &n->left;
            bnode* c = *next;
            if (c == null)
               return null;
            if (stricmp(c->boundname, s) == 0)
               {
               *next = merge(c->left, c->right);
               c->left = null;
               c->right = null;
               return c;
               }
            n = c;
            }
         return null;
         }

      /// <summary>The tree without this root; the root keeps no children.</summary>
      public bnode* newroot()
         {
         bnode* r = merge(_->left, _->right);
         _->left = null;
         _->right = null;
         return r;
         }

      /// <summary>
      /// The node an expression takes for this entry: a bound expression is its tree, anything
      /// else a new variable or function node.
      /// </summary>
      public override IVALUE* value(ref EVALUATOR e)
         {
         if (_->kind == node_kind.nk_tree)
            return _->tree;
         return (IVALUE*)node.New(ref e, ref *(ICONTEXTENTRY*)_);
         }
      }
   }
