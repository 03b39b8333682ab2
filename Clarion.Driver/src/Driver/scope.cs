/*
 * A scope level lives in native memory and forwards every call to the managed scope_ object
 * registered under its address. Each level keeps a tree of bnode entries under a root and a next
 * pointer to the outer level saved by push. Pop restores that saved level. Find and remove walk
 * the chain outward and stop before a level whose term is set. BIND binds built-in functions by
 * taking their names from a shared table indexed by func_type.
 */
using static Clarion.__Cla_Class;
using static Clarion.mem;

namespace Clarion.Driver
   {
   /// <summary>
   /// One level in a chain of scopes; term marks a level where lookups must stop.
   /// </summary>
   public unsafe struct scope: i_scope, I_ICONTEXT
      {
      /// <summary>
      /// The header comes first because _ reads this level's native address through it, and That
      /// uses that address to find the managed object.
      /// </summary>
      ICONTEXT ICONTEXT;
      /// <summary>
      /// The root is a sentinel created on the first add, and real entries link under it, so a
      /// level with a childless root still counts as empty.
      /// </summary>
      bnode* _root;
      /// <summary>
      /// Null when nothing has been pushed, so pop then returns 0.
      /// </summary>
      scope* _next;

      public int term { get => ICONTEXT.term; set => ICONTEXT.term = value; }
      public bnode* root { get => _root; set => _root = value; }
      public scope* next { get => _next; set => _next = value; }


      public static scope* @new()
         {
         return (new scope_())._;
         }

      public void delete()
         {
         That.delete();
         }
      public scope* _ { get { fixed (void* p = &this) return (scope*)ICONTEXT._; } }
      scope_ That { get { fixed (void* p = &this) return (scope_)This((ulong)_); } }

      /// <summary>
      /// With retain 0 the saved level becomes a boundary, so entries bound before the push stay
      /// hidden from find and remove until pop.
      /// </summary>
      public void push()
         {
         That.push(0);
         }

      public void push(int retain)
         {
         That.push(retain);
         }

      public int pop()
         {
         return(That.pop());
         }

      public int empty()
         {
         return(That.empty());
         }

      public void add(ICONTEXTENTRY* c)
         {
         That.add(c);
         }
      public int remove(sbyte* s)
         {
         return(That.remove(s));
         }

      /// <summary>
      /// Deletes only this level's tree, and the levels reached through next are kept.
      /// </summary>
      public void zap()
         {
         That.zap();
         }

      public ICONTEXTENTRY* find(sbyte* s)
         {
         return(That.find(s));
         }

      public ICONTEXTENTRY* bind(sbyte* s, Ufo* u)
         {
         return (That.bind(s, u));
         }

      public ICONTEXTENTRY* bind(sbyte* s, int n, TypeKind k, void* tc)
         {
         return(That.bind(s, n, k, tc));
         }

      /// <summary>
      /// The new entry takes a hold on the tree and deletes it when the entry is cleared.
      /// </summary>
      public ICONTEXTENTRY* bind(sbyte* s, IVALUE* v)
         {
         return (That.bind(s, v));
         }

      public ICONTEXTENTRY* bind(sbyte* s, node_operator op)
         {
         return (That.bind(s, op));
         }

      public ICONTEXTENTRY* bind(sbyte* s, func_type f, node_type n, int c, int d)
         {
         return(That.bind(s, f, n, c, d));
         }

      /// <summary>
      /// Binds a built-in function, using the func_type as the index into the name table, so the
      /// order of the table must match the order of the enum.
      /// </summary>
      public ICONTEXTENTRY* BIND(func_type f, node_type t, int l, int u)
         {
         // Names are built lazily on the first call and kept for the whole process; bnode borrows
         // them without copying.
         if (scope_.RTL_BUILTINS == null)
            scope_.RTL_BUILTINS = new sbyte*[] {
                        C(""), C("MEMORY"), C("SUB"), C("INSTRING"),
                        C("CLIP"), C("ALL"), C("CENTER"), C("CHR"),
                        C("DEFORMAT"), C("FORMAT"), C("LEFT"), C("LEN"),
                        C("LOWER"), C("NUMERIC"), C("RIGHT"), C("UPPER"),
                        C("VAL"), C("ABS"), C("INRANGE"), C("INT"),
                        C("LOGE"), C("LOG10"), C("RANDOM"), C("ROUND"),
                        C("SQRT"), C("SIN"), C("COS"), C("TAN"), C("ASIN"),
                        C("ACOS"), C("ATAN"), C("BAND"), C("BOR"),
                        C("BXOR"), C("BSHIFT"), C("TODAY"), C("CLOCK"),
                        C("DATE"), C("DAY"), C("MONTH"), C("YEAR"),
                        C("AGE"), C("CHOOSE"),C("INLIST"), C("GETINI"), 
                        C("MATCH"), C("NULL"), C("SQL"), 
                        C("STRPOS"), C("PATH"), C("LONGPATH"), C("SHORTPATH"), C("QUOTE"),C("UNQUOTE")};
         // The func_type value 4 selects CLIP, and a value past the table's end throws
         // IndexOutOfRangeException.
         return (That.bind(scope_.RTL_BUILTINS[(int)f], f, t, l, u));
         }
      }
   }
