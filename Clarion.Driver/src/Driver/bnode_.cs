/*
 * Builds and tears down bnode entries. Each constructor reserves a bnode-sized block, clears both
 * children and fills the fields for one kind. clear, destruct and copy_out release or transfer
 * what that kind owns: a duplicated name, a cloned Ufo, or the IVALUE the node was given. find
 * walks the tree from this node, comparing names without regard to case.
 */
using System;
using static Clarion.__Cla_Class;
using static Clarion.mem;

namespace Clarion.Driver
   {
   public unsafe partial class bnode_: ICONTEXTENTRY_
      {
      public bnode* _ { get { return (bnode*)an; } }

      public bnode_()
         {
         @const(sizeof(bnode));
         _->left = null;
         _->right = null;
         _->kind = node_kind.nk_const;
         // The parameterless node is the placeholder root that scope_.add creates before linking
         // real entries beneath it.
         _->boundname = strdup("MMMMMM\0x1");
         }

      public bnode_(sbyte* n, Ufo* ui)
         {
         @const(sizeof(bnode));
         _->left = null;
         _->right = null;
         _->kind = node_kind.nk_ufo;
         _->boundname = mem.strdup(n);
         uint t = (*ui).Type();
         // Ufo type codes up to 6 become long, 7 to 17 become real, and 18 or more become string;
         // for example, a code of 12 gives nt_real.
         _->type = (t <= 6u) ? node_type.nt_long : ((t < 18u) ? node_type.nt_real : node_type.nt_string);
         // The node keeps its own clone, so the caller's Ufo stays with the caller and clear
         // deletes only the copy.
         _->u = (*ui).Clone(0);
         }

      public bnode_(sbyte* n, int minp, int maxp, func_type f, node_type no)
         {
         @const(sizeof(bnode));
         _->left = null;
         _->right = null;
         _->kind = node_kind.nk_func;
         _->type = no;
         // User function names are duplicated; any other name is kept by pointer and must outlive
         // the node, since clear frees a function node's name only when func is zero.
         if (f == func_type.ft_user)
            _->boundname = mem.strdup(n);
         else
            _->boundname = n;
         _->fi->minparams = minp;
         _->fi->maxparams = maxp;
         _->fi->func = f;
         _->fi->to_call = null;
         }

      public bnode_(sbyte* n, int minp, int maxp, func_type f, node_type no, void * tc)
         {
         @const(sizeof(bnode));
         _->left = null;
         _->right = null;
         _->kind = node_kind.nk_func;
         _->type = no;
         if (f == func_type.ft_user)
            _->boundname = mem.strdup(n);
         else
            _->boundname = n;
         _->fi->minparams = minp;
         _->fi->maxparams = maxp;
         _->fi->func = f;
         _->fi->to_call = tc;
         }
      public bnode_(sbyte* n, node_operator no)
         {
         @const(sizeof(bnode));
         _->left = null;
         _->right = null;
         _->kind = node_kind.nk_binaryop;
         _->boundname = mem.strdup(n);
         _->op = no;
         }

      public bnode_(sbyte* n, IVALUE* v)
         {
         @const(sizeof(bnode));
         _->left = null;
         _->right = null;
         _->kind = node_kind.nk_tree;
         _->type = (node_type)v->Type();
         // v is stored without copying and clear deletes it, which is why scope_.bind calls Hold
         // on it first.
         _->tree = v;
         _->boundname = mem.strdup(n);
         }

      /// <summary>
      /// destructor
      /// </summary>
      protected unsafe override void destruct()
         {
         // Deleting each child runs its own destructor, so deleting a root frees the whole
         // subtree.
         if (_->left != null)
            {
            _->left->delete();
            _->left = null;
            }
         if (_->right != null)
            {
            _->right->delete();
            _->right = null;
            }

         clear();
         }

      public unsafe bnode* find(sbyte* s)
         {
         bnode* n = _;
         while (n != null)
            {
            // A node whose name sorts before s sends the search right, and one that sorts after
            // sends it left. A null result means no name in this subtree matches, ignoring case.
            int diff = stricmp(n->boundname, s);
            if (diff < 0)
               n = n->right;
            else if (diff > 0)
               n = n->left;
            else
               break;
            }
         return (n);
         }
      public unsafe void clear()
         {
         switch (_->kind)
            {
            case node_kind.nk_ufo:
               if (_->u != null)
                  {
                  _->u->delete();
                  _->u = null;
                  }
               break;
            case node_kind.nk_tree:
               if (_->tree != null)
                  {
                  _->tree->delete();
                  _->tree = null;
                  }
               break;
            }

         if (_->kind != node_kind.nk_func || _->fi->func == 0)
            {
            free(_->boundname);
            _->boundname = null;
            }
         }

      public unsafe void copy_out(ref bnode b)
         {
         switch (_->kind)
            {
            case node_kind.nk_ufo:
               if (_->u != null)
                  {
                  _->u->delete();
                  _->u = null;
                  }
               break;

            case node_kind.nk_func:
               if ((*_->fi).func != 0)
                  {
                  _->boundname = b.boundname;
                  b.boundname = null;
                  }
               break;
            }
         // Takes b's kind, type, function info and, for a Ufo entry, its Ufo pointer. b.u is
         // nulled in every case, so b can be deleted without freeing what this node now holds.
         _->kind = b.kind;
         _->type = b.type;
         cpy(_->fi, b.fi, (uint)sizeof(func_info));
         if (b.kind == node_kind.nk_ufo)
            _->u = b.u;
         b.u = null;
         }

      public override sbyte* name()
         {
         return _->boundname;
         }

      public override Ufo* var()
         {
         if (_->kind != node_kind.nk_ufo)
            return(null);
         // Returns a fresh clone, so the caller gets a Ufo separate from the node's own; any other
         // kind gives null.
         return((*_->u).Clone(0));
         }
      }
   }
