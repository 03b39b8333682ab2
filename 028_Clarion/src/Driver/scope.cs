using static Clarion.__Cla_Class;
using static Clarion.mem;

namespace Clarion.Driver
   {
   /// <summary>
   /// One level in a chain of scopes; term marks a level where lookups must stop.
   /// </summary>
   public unsafe struct scope: i_scope, I_ICONTEXT
      {
      ICONTEXT ICONTEXT;
      bnode* _root;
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
         return (((ICONTEXT_)That).bind(s, u));
         }

      public ICONTEXTENTRY* bind(sbyte* s, int n, TypeKind k, void* tc)
         {
         return(That.bind(s, n, k, tc));
         }

      public ICONTEXTENTRY* bind(sbyte* s, IVALUE* v)
         {
         return (((ICONTEXT_)That).bind(s, v));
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
                        (sbyte*)C(""), (sbyte*)C("MEMORY"), (sbyte*)C("SUB"), (sbyte*)C("INSTRING"),
                        (sbyte*)C("CLIP"), (sbyte*)C("ALL"), (sbyte*)C("CENTER"), (sbyte*)C("CHR"),
                        (sbyte*)C("DEFORMAT"), (sbyte*)C("FORMAT"), (sbyte*)C("LEFT"), (sbyte*)C("LEN"),
                        (sbyte*)C("LOWER"), (sbyte*)C("NUMERIC"), (sbyte*)C("RIGHT"), (sbyte*)C("UPPER"),
                        (sbyte*)C("VAL"), (sbyte*)C("ABS"), (sbyte*)C("INRANGE"), (sbyte*)C("INT"),
                        (sbyte*)C("LOGE"), (sbyte*)C("LOG10"), (sbyte*)C("RANDOM"), (sbyte*)C("ROUND"),
                        (sbyte*)C("SQRT"), (sbyte*)C("SIN"), (sbyte*)C("COS"), (sbyte*)C("TAN"), (sbyte*)C("ASIN"),
                        (sbyte*)C("ACOS"), (sbyte*)C("ATAN"), (sbyte*)C("BAND"), (sbyte*)C("BOR"),
                        (sbyte*)C("BXOR"), (sbyte*)C("BSHIFT"), (sbyte*)C("TODAY"), (sbyte*)C("CLOCK"),
                        (sbyte*)C("DATE"), (sbyte*)C("DAY"), (sbyte*)C("MONTH"), (sbyte*)C("YEAR"),
                        (sbyte*)C("AGE"), (sbyte*)C("CHOOSE"),(sbyte*)C("INLIST"), (sbyte*)C("GETINI"), 
                        (sbyte*)C("MATCH"), (sbyte*)C("NULL"), (sbyte*)C("SQL"), 
                        (sbyte*)C("STRPOS"), (sbyte*)C("PATH"), (sbyte*)C("LONGPATH"), (sbyte*)C("SHORTPATH"), (sbyte*)C("QUOTE"),(sbyte*)C("UNQUOTE")};
         return (That.bind(scope_.RTL_BUILTINS[(int)f], f, t, l, u));
         }
      }
   }
