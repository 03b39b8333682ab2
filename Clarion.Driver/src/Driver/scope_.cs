/*
 * Keeps a chain of binding scopes, each level holding a bnode tree under a placeholder root. push
 * moves the current tree into a saved scope on next and starts an empty level. find and remove
 * search from the current level outward and stop at the first saved level whose term flag is set.
 * bind wraps a variable, user function, parsed value, operator or built-in in a bnode and adds it.
 */
using static Clarion.__Cla_Class;
using static Clarion.mem;

namespace Clarion.Driver
   {
   public unsafe class scope_ : ICONTEXT_
      {
      public static sbyte* DUMMYSTRING = null;
      public static sbyte*[] RTL_BUILTINS = null;
      public scope* _ { get { return (scope*)an; } }
      public scope_()
         {
         @const(sizeof(scope));
         _->root = null;
         _->next = null;
         _->term = 0;
         }

      public override void push(int retain)
         {
         scope* t = scope.@new();
         t->root = _->root;
         t->next = _->next;
         // A push with retain zero marks the saved level as a stop, so lookups do not look past
         // it; a nonzero retain keeps outer bindings visible.
         t->term = (retain != 0) ? 0 : 1;
         _->root = null;
         _->next = t;
         _->term = 0;
         }

      public override int pop()
         {
         // Returns 0 when nothing was pushed; otherwise it restores the saved level, deletes its
         // holder and returns 1.
         if (_->next == null)
            return (0);

         scope* s = _->next;
         _->root = s->root;
         _->next = s->next;
         _->term = 0;
         s->delete();
         return (1);
         }

      public override int empty()
         {
         // Entries hang beneath the placeholder root, so a root without children holds no
         // bindings.
         if ((_->root != null) && ((_->root->left != null) || (_->root->right != null)))
            return (0);

         if ((_->next == null) || (_->next->term != 0))
            return (1);

         return (_->next->empty());
         }

      public override void add(ICONTEXTENTRY* e)
         {
         if (e != null)
            {
            // The placeholder root is created on first use and entries are linked under it; null
            // entries are ignored.
            if (_->root == null)
               _->root = bnode.@new();

            _->root->link((bnode*)e);
            }
         }
      public override int remove(sbyte* s)
         {
         // A null name is looked up as the empty string, which is kept in one static copy.
         if (s == null)
            {
            if (DUMMYSTRING == null)
               DUMMYSTRING = C("");
            s = DUMMYSTRING;
            }
         scope* cur = _;
         do
            {
            if (cur->root != null)
               {
               bnode* node = cur->root->unlink(s);
               if (node != null)
                  {
                  // If the removed node was the root itself, newroot supplies its replacement
                  // before the node is deleted.
                  if (node == cur->root)
                     cur->root = cur->root->newroot();

                  node->delete();
                  return (1);
                  }
               }
            cur = cur->next;
            }
         while (cur != null && cur->term == 0);
         return (0);
         }

      public override void zap()
         {
         // Deletes only the current level's tree, children included; saved levels stay untouched.
         if (_->root != null)
            {
            _->root->delete();
            _->root = null;
            }
         }

      public override ICONTEXTENTRY* find(sbyte* s)
         {
         scope* cur = _;
         do
            {
            if (cur->root != null)
               {
               bnode* b = cur->root->find(s);
               if (b != null)
                  return ((ICONTEXTENTRY*)b);
               }
            cur = cur->next;
            }
         while (cur != null && cur->term == 0);
         return (null);
         }

      public override ICONTEXTENTRY* bind(sbyte* name, Ufo* var)
         {
         bnode* node = bnode.@new(name, var);
         add((ICONTEXTENTRY*)node);

         return ((ICONTEXTENTRY*)node);
         }

      public override ICONTEXTENTRY* bind(sbyte* name, int nparams, TypeKind rettype, void* tc)
         {
         node_type nodetype;
         if (rettype == TypeKind.TYP_LONG)
            nodetype = node_type.nt_long;
         else if (rettype == TypeKind.TYP_REAL)
            nodetype = node_type.nt_real;
         else
            nodetype = node_type.nt_string;

         // The parameter count serves as both minimum and maximum. TYP_LONG gives a long node,
         // TYP_REAL a real node, and any other return type a string node.
         bnode* node = bnode.@new(name, nparams, nparams, func_type.ft_user, nodetype, tc);
         add((ICONTEXTENTRY*)node);
         return ((ICONTEXTENTRY*)node);
         }

      public override ICONTEXTENTRY* bind(sbyte* name, IVALUE* v)
         {
         // The node takes v without copying and its clear deletes v, so v is held first.
         bnode* node = bnode.@new(name, v);
         (*v).Hold();
         add((ICONTEXTENTRY*)node);
         return ((ICONTEXTENTRY*)node);
         }

      public ICONTEXTENTRY* bind(sbyte* name, node_operator op)
         {
         bnode* n = bnode.@new(name, op);
         add((ICONTEXTENTRY*)n);
         return ((ICONTEXTENTRY*)n);
         }

      public ICONTEXTENTRY* bind(sbyte* n, func_type ft, node_type nt, int minparams, int maxparams)
         {
         bnode* bn = bnode.@new(n, minparams, maxparams, ft, nt);
         add((ICONTEXTENTRY*)bn);
         return ((ICONTEXTENTRY*)bn);
         }
      }
   }
