/*
 * Lets unmanaged callers run .NET delegates as functions over string arguments, and keeps a shared
 * list of tables that map names to expression text. A caller fills an int-addressed ClaData block
 * whose slot 0 carries an arity code and whose slots 21 to 29 point at zero-terminated byte
 * strings. InvokeFunction recomputes that code from the delegate with BindFunc and returns without
 * doing anything on a mismatch; otherwise it converts the arguments to ClaString, calls the
 * delegate, and passes the result through StrSet into a new zero-terminated buffer whose pointer
 * goes into slot 30. Fifty delegate types, five result kinds for each count of zero to nine
 * arguments, are the only signatures it will call. Each thread gets its own instance through
 * Evaluator, while the table list is static and shared, so BindExpression locks it.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Data.OleDb;
using Clarion;

namespace Clarion {
    /// <summary>
    /// The marshalling helpers below are static and act only on the object and block they are
    /// handed; Evaluator hands out one instance per thread, and BindExpression and mv are the
    /// instance entry points.
    /// </summary>
    public class CLegacyEvaluate : LegacySystem {
        private ClaCB m_pEval = null;
		/// <summary>
		/// ThreadStatic gives each thread its own copy of this static field, so Evaluator's null
		/// check and assignment cannot race with another thread, and two threads calling Evaluator
		/// get two different objects; the null initializer agrees with the default every thread's
		/// copy starts with.
		/// </summary>
		[ ThreadStatic ] 
        static CLegacyEvaluate m_ClaEval = null;
        private GCHandle m_gcH;
        /// <summary>
        /// Shared by every thread and instance; BindExpression locks on the list itself and writes
        /// into its last element, so before any binding the list must hold at least one entry and
        /// that last entry must be a Hashtable.
        /// </summary>
        private static ArrayList m_arrBinds = null;
        private int m_hModule = 0;

        /// <summary>
        /// Creates the calling thread's instance on first use and returns that same object on every
        /// later call from the thread; no lock is needed because the field being tested is per
        /// thread.
        /// </summary>
        public static CLegacyEvaluate Evaluator() {
            if(m_ClaEval == null) 
                m_ClaEval = new CLegacyEvaluate();
            return m_ClaEval;
        }
        /// <summary>
        /// Hands back m_pEval as it currently stands; the field starts out null.
        /// </summary>
        public ClaCB GetCB() {
            return m_pEval;
        }
	    
        /// <summary>
        /// Copies s into a fresh zero-terminated byte buffer with trailing spaces removed, and
        /// returns it so InvokeFunction can put the pointer in slot 30. Each char is narrowed to
        /// its low 8 bits, so only characters up to 255 come through unchanged. Example: "AB  "
        /// trims to length 2, Module1.mk is asked for 3, and the buffer ends up holding 'A', 'B',
        /// 0.
        /// </summary>
        unsafe private static sbyte* StrSet(string s) {
            int i=0;
            int len = s.Length;
            // The length check keeps s[len-1] from indexing -1 on an empty string; the inner break
            // stops the scan once every character has been trimmed, so "   " ends with len 0
            // rather than reading before the start.
            if (len > 0) {
                // The comparison is on the low byte of each char against 32, the space code, so
                // the test and the copy below narrow characters the same way.
                while((sbyte)s[len-1] == 32) {
                    len--;
                    if (len<= 0) break;
                }
            }
            // The pointer returned for len+1 is used as a buffer of exactly that size: len copied
            // characters plus the terminator; an empty or all-space string still gets one byte,
            // holding only 0.
            sbyte* p = (sbyte*)Module1.mk((UInt32)(len+1));
            // A do-while runs its body at least once, so this guard is what stops an empty result
            // from copying s[0].
            if (0 < len) {
                do {
                    *(p+i) = (sbyte)(s[i]);
                    i++;
                } while(i<len);
            }
            *(p+i)=0;
            // The terminator was written at offset i, which equals len after the loop (or 0 when
            // nothing was copied), the last of the len+1 bytes requested.
            return p;
        }

        /// <summary>
        /// True when o's runtime type derives from Delegate; the result is marshalled to unmanaged
        /// callers as a single byte. A null o throws NullReferenceException from GetType.
        /// </summary>
        [ return: MarshalAs( UnmanagedType.U1 ) ]
        private static Boolean IsFunction(Object o) {
            return o.GetType().IsSubclassOf(typeof(Delegate));
        }
        /// <summary>
        /// Turns a delegate's parameter count into the arity code slot 0 of a ClaData block must
        /// carry: 1000 plus the count for one to nine parameters. Anything else yields 1000: a
        /// non-delegate, a delegate with no parameters, or one with ten or more. Example: an I3
        /// delegate has three parameters, the switch sees 2, and the code is 1003.
        /// </summary>
        private static int BindFunc(Object o) {
            int iRetval = 1000;
            if (o.GetType().IsSubclassOf(typeof(Delegate))) {
                // Switching on count minus one maps one parameter to case 0; a parameterless
                // delegate gives -1, matches no case and keeps 1000, which is exactly the code
                // InvokeFunction's zero-argument case handles.
                switch (((Delegate)o).Method.GetParameters().Length - 1) {
                    case 0: iRetval = 1001; break;
                    case 1: iRetval = 1002; break;
                    case 2: iRetval = 1003; break;
                    case 3: iRetval = 1004; break;
                    case 4: iRetval = 1005; break;
                    case 5: iRetval = 1006; break;
                    case 6: iRetval = 1007; break;
                    case 7: iRetval = 1008; break;
                    case 8: iRetval = 1009; break;
                }
            }
            return iRetval;
        }
        /// <summary>
        /// Runs delegate o against the block at p, read as an array of ints. Slot 0 must equal the
        /// code BindFunc derives from o, slots 21 onward hold pointers to zero-terminated byte
        /// strings, one per parameter, and slot 30 receives a pointer to the result text built by
        /// StrSet. Every result goes back as text: Boolean as "True" or "False", numbers through
        /// ToString (the current culture for double), ClaString through its own ToString. Pointers
        /// travel as 32-bit ints both ways.
        /// </summary>
        unsafe private static void InvokeFunction(Object o, ClaData* p) {
            int i = BindFunc(o);
            // A block whose code disagrees with o's parameter count is left untouched: no argument
            // slot is read and slot 30 keeps whatever it held.
            if (i != *(int*)p) 
                return;
            // Subtracting 1000 turns the code back into the parameter count, zero to nine, which
            // selects how many argument slots are read.
            switch (i - 1000) {
                // Zero arguments: reached by parameterless delegates and also by non-delegate
                // objects, since BindFunc codes both as 1000; an object matching none of the five
                // types here writes nothing.
                case 0:
                    // Types are compared exactly, in this and every later case, so only the
                    // declared B, I, U, R and S delegates are called; another delegate type with
                    // the same parameter count passes the code check but matches no branch and
                    // leaves slot 30 unchanged.
                    if (o.GetType() == typeof(B0)) {
                        Boolean b = (o as B0)();
                        *((int*)p + 30) = (int)StrSet(b.ToString());
                    } else if (o.GetType() == typeof(I0)) {
                        int i0 = (o as I0)();
                        *((int*)p + 30) = (int)StrSet(i0.ToString());
                    } else if (o.GetType() == typeof(U0)) {
                        uint u0 = (o as U0)();
                        *((int*)p + 30) = (int)StrSet(u0.ToString());
                    } else if (o.GetType() == typeof(R0)) {
                        double r0 = (o as R0)();
                        *((int*)p + 30) = (int)StrSet(r0.ToString());
                    } else if (o.GetType() == typeof(S0)) {
                        ClaString s0 = (o as S0)();
                        *((int*)p + 30) = (int)StrSet(s0.ToString());
                    }
                    break;
                // One argument: slot 21 is read and converted before the type test, so its pointer
                // is dereferenced even if o then matches none of the five types.
                case 1:
                    ClaString str1 = new ClaString(new string((sbyte*)*((int*)p + 21))); // all strings are ANSI for now
                    if (o.GetType() == typeof(B1)) {
                        Boolean b = (o as B1)(str1);
                        *((int*)p + 30) = (int)StrSet(b.ToString());
                    } else if (o.GetType() == typeof(I1)) {
                        int i0 = (o as I1)(str1);
                        *((int*)p + 30) = (int)StrSet(i0.ToString());
                    } else if (o.GetType() == typeof(U1)) {
                        uint u0 = (o as U1)(str1);
                        *((int*)p + 30) = (int)StrSet(u0.ToString());
                    } else if (o.GetType() == typeof(R1)) {
                        double r0 = (o as R1)(str1);
                        *((int*)p + 30) = (int)StrSet(r0.ToString());
                    } else if (o.GetType() == typeof(S1)) {
                        ClaString s0 = (o as S1)(str1);
                        *((int*)p + 30) = (int)StrSet(s0.ToString());
                    }
                    break;
                case 2:
                    // str1 was declared in case 1; C# scopes a switch section's locals to the
                    // whole switch block, so later cases assign the earlier names instead of
                    // declaring them again.
                    str1 = new ClaString(new string((sbyte*)*((int*)p + 21)));
                    ClaString str2 = new ClaString(new string((sbyte*)*((int*)p + 22)));
                    if (o.GetType() == typeof(B2)) {
                        Boolean b = (o as B2)(str1, str2);
                        *((int*)p + 30) = (int)StrSet(b.ToString());
                    } else if (o.GetType() == typeof(I2)) {
                        int i0 = (o as I2)(str1, str2);
                        *((int*)p + 30) = (int)StrSet(i0.ToString());
                    } else if (o.GetType() == typeof(U2)) {
                        uint u0 = (o as U2)(str1, str2);
                        *((int*)p + 30) = (int)StrSet(u0.ToString());
                    } else if (o.GetType() == typeof(R2)) {
                        double r0 = (o as R2)(str1, str2);
                        *((int*)p + 30) = (int)StrSet(r0.ToString());
                    } else if (o.GetType() == typeof(S2)) {
                        ClaString s0 = (o as S2)(str1, str2);
                        *((int*)p + 30) = (int)StrSet(s0.ToString());
                    }
                    break;
                case 3:
                    // The reused names are assigned out of order, but each call passes the values
                    // in slot order: str2 holds slot 21 and goes first, str1 holds slot 22 and
                    // goes second, str3 holds slot 23 and goes third.
                    str2 = new ClaString(new string((sbyte*)*((int*)p + 21)));
                    str1 = new ClaString(new string((sbyte*)*((int*)p + 22)));
                    ClaString str3 = new ClaString(new string((sbyte*)*((int*)p + 23)));
                    if (o.GetType() == typeof(B3)) {
                        Boolean b = (o as B3)(str2, str1, str3);
                        *((int*)p + 30) = (int)StrSet(b.ToString());
                    } else if (o.GetType() == typeof(I3)) {
                        int i0 = (o as I3)(str2, str1, str3);
                        *((int*)p + 30) = (int)StrSet(i0.ToString());
                    } else if (o.GetType() == typeof(U3)) {
                        uint u0 = (o as U3)(str2, str1, str3);
                        *((int*)p + 30) = (int)StrSet(u0.ToString());
                    } else if (o.GetType() == typeof(R3)) {
                        double r0 = (o as R3)(str2, str1, str3);
                        *((int*)p + 30) = (int)StrSet(r0.ToString());
                    } else if (o.GetType() == typeof(S3)) {
                        ClaString s0 = (o as S3)(str2, str1, str3);
                        *((int*)p + 30) = (int)StrSet(s0.ToString());
                    }
                    break;
                // Same pattern with four slots: str3 (slot 21), str1 (22), str2 (23) and str4 (24)
                // are passed in that order, so the delegate's first parameter always receives slot
                // 21.
                case 4:
                    str3 = new ClaString(new string((sbyte*)*((int*)p + 21)));
                    str1 = new ClaString(new string((sbyte*)*((int*)p + 22)));
                    str2 = new ClaString(new string((sbyte*)*((int*)p + 23)));
                    ClaString str4 = new ClaString(new string((sbyte*)*((int*)p + 24)));
                    if (o.GetType() == typeof(B4)) {
                        Boolean b = (o as B4)(str3, str1, str2, str4);
                        *((int*)p + 30) = (int)StrSet(b.ToString());
                    } else if (o.GetType() == typeof(I4)) {
                        int i0 = (o as I4)(str3, str1, str2, str4);
                        *((int*)p + 30) = (int)StrSet(i0.ToString());
                    } else if (o.GetType() == typeof(U4)) {
                        uint u0 = (o as U4)(str3, str1, str2, str4);
                        *((int*)p + 30) = (int)StrSet(u0.ToString());
                    } else if (o.GetType() == typeof(R4)) {
                        double r0 = (o as R4)(str3, str1, str2, str4);
                        *((int*)p + 30) = (int)StrSet(r0.ToString());
                    } else if (o.GetType() == typeof(S4)) {
                        ClaString s0 = (o as S4)(str3, str1, str2, str4);
                        *((int*)p + 30) = (int)StrSet(s0.ToString());
                    }
                    break;
                // Five arguments from slots 21 to 25; str4 carries slot 21 and is passed first,
                // str5 carries slot 25 and is passed last.
                case 5:
                    str4 = new ClaString(new string((sbyte*)*((int*)p + 21)));
                    str1 = new ClaString(new string((sbyte*)*((int*)p + 22)));
                    str2 = new ClaString(new string((sbyte*)*((int*)p + 23)));
                    str3 = new ClaString(new string((sbyte*)*((int*)p + 24)));
                    ClaString str5 = new ClaString(new string((sbyte*)*((int*)p + 25)));
                    if (o.GetType() == typeof(B5)) {
                        Boolean b = (o as B5)(str4, str1, str2, str3, str5);
                        *((int*)p + 30) = (int)StrSet(b.ToString());
                    } else if (o.GetType() == typeof(I5)) {
                        int i0 = (o as I5)(str4, str1, str2, str3, str5);
                        *((int*)p + 30) = (int)StrSet(i0.ToString());
                    } else if (o.GetType() == typeof(U5)) {
                        uint u0 = (o as U5)(str4, str1, str2, str3, str5);
                        *((int*)p + 30) = (int)StrSet(u0.ToString());
                    } else if (o.GetType() == typeof(R5)) {
                        double r0 = (o as R5)(str4, str1, str2, str3, str5);
                        *((int*)p + 30) = (int)StrSet(r0.ToString());
                    } else if (o.GetType() == typeof(S5)) {
                        ClaString s0 = (o as S5)(str4, str1, str2, str3, str5);
                        *((int*)p + 30) = (int)StrSet(s0.ToString());
                    }
                    break;
                // Six arguments from slots 21 to 26, with str5 carrying slot 21 into the first
                // parameter and str6 carrying slot 26 into the last.
                case 6:
                    str5 = new ClaString(new string((sbyte*)*((int*)p + 21)));
                    str1 = new ClaString(new string((sbyte*)*((int*)p + 22)));
                    str2 = new ClaString(new string((sbyte*)*((int*)p + 23)));
                    str3 = new ClaString(new string((sbyte*)*((int*)p + 24)));
                    str4 = new ClaString(new string((sbyte*)*((int*)p + 25)));
                    ClaString str6 = new ClaString(new string((sbyte*)*((int*)p + 26)));
                    if (o.GetType() == typeof(B6)) {
                        Boolean b = (o as B6)(str5, str1, str2, str3, str4, str6);
                        *((int*)p + 30) = (int)StrSet(b.ToString());
                    } else if (o.GetType() == typeof(I6)) {
                        int i0 = (o as I6)(str5, str1, str2, str3, str4, str6);
                        *((int*)p + 30) = (int)StrSet(i0.ToString());
                    } else if (o.GetType() == typeof(U6)) {
                        uint u0 = (o as U6)(str5, str1, str2, str3, str4, str6);
                        *((int*)p + 30) = (int)StrSet(u0.ToString());
                    } else if (o.GetType() == typeof(R6)) {
                        double r0 = (o as R6)(str5, str1, str2, str3, str4, str6);
                        *((int*)p + 30) = (int)StrSet(r0.ToString());
                    } else if (o.GetType() == typeof(S6)) {
                        ClaString s0 = (o as S6)(str5, str1, str2, str3, str4, str6);
                        *((int*)p + 30) = (int)StrSet(s0.ToString());
                    }
                    break;
                // Seven arguments from slots 21 to 27, with str6 carrying slot 21 into the first
                // parameter and str7 carrying slot 27 into the last.
                case 7:
                    str6 = new ClaString(new string((sbyte*)*((int*)p + 21)));
                    str1 = new ClaString(new string((sbyte*)*((int*)p + 22)));
                    str2 = new ClaString(new string((sbyte*)*((int*)p + 23)));
                    str3 = new ClaString(new string((sbyte*)*((int*)p + 24)));
                    str4 = new ClaString(new string((sbyte*)*((int*)p + 25)));
                    str5 = new ClaString(new string((sbyte*)*((int*)p + 26)));
                    ClaString str7 = new ClaString(new string((sbyte*)*((int*)p + 27)));
                    if (o.GetType() == typeof(B7)) {
                        Boolean b = (o as B7)(str6, str1, str2, str3, str4, str5, str7);
                        *((int*)p + 30) = (int)StrSet(b.ToString());
                    } else if (o.GetType() == typeof(I7)) {
                        int i0 = (o as I7)(str6, str1, str2, str3, str4, str5, str7);
                        *((int*)p + 30) = (int)StrSet(i0.ToString());
                    } else if (o.GetType() == typeof(U7)) {
                        uint u0 = (o as U7)(str6, str1, str2, str3, str4, str5, str7);
                        *((int*)p + 30) = (int)StrSet(u0.ToString());
                    } else if (o.GetType() == typeof(R7)) {
                        double r0 = (o as R7)(str6, str1, str2, str3, str4, str5, str7);
                        *((int*)p + 30) = (int)StrSet(r0.ToString());
                    } else if (o.GetType() == typeof(S7)) {
                        ClaString s0 = (o as S7)(str6, str1, str2, str3, str4, str5, str7);
                        *((int*)p + 30) = (int)StrSet(s0.ToString());
                    }
                    break;
                // Eight arguments from slots 21 to 28; str7 carries slot 21 into the first
                // parameter and str8 carries slot 28 into the last.
                case 8:
                    str7 = new ClaString(new string((sbyte*)*((int*)p + 21)));
                    str1 = new ClaString(new string((sbyte*)*((int*)p + 22)));
                    str2 = new ClaString(new string((sbyte*)*((int*)p + 23)));
                    str3 = new ClaString(new string((sbyte*)*((int*)p + 24)));
                    str4 = new ClaString(new string((sbyte*)*((int*)p + 25)));
                    str5 = new ClaString(new string((sbyte*)*((int*)p + 26)));
                    str6 = new ClaString(new string((sbyte*)*((int*)p + 27)));
                    ClaString str8 = new ClaString(new string((sbyte*)*((int*)p + 28)));
                    if (o.GetType() == typeof(B8)) {
                        Boolean b = (o as B8)(str7, str1, str2, str3, str4, str5, str6, str8);
                        *((int*)p + 30) = (int)StrSet(b.ToString());
                    } else if (o.GetType() == typeof(I8)) {
                        int i0 = (o as I8)(str7, str1, str2, str3, str4, str5, str6, str8);
                        *((int*)p + 30) = (int)StrSet(i0.ToString());
                    } else if (o.GetType() == typeof(U8)) {
                        uint u0 = (o as U8)(str7, str1, str2, str3, str4, str5, str6, str8);
                        *((int*)p + 30) = (int)StrSet(u0.ToString());
                    } else if (o.GetType() == typeof(R8)) {
                        double r0 = (o as R8)(str7, str1, str2, str3, str4, str5, str6, str8);
                        *((int*)p + 30) = (int)StrSet(r0.ToString());
                    } else if (o.GetType() == typeof(S8)) {
                        ClaString s0 = (o as S8)(str7, str1, str2, str3, str4, str5, str6, str8);
                        *((int*)p + 30) = (int)StrSet(s0.ToString());
                    }
                    break;
                // Nine arguments use fresh names str9 to str17 for slots 21 to 29 in order; slot
                // 29 is the last argument slot, directly below the result in slot 30.
                case 9:
                    ClaString str9 = new ClaString(new string((sbyte*)*((int*)p + 21)));
                    ClaString str10 = new ClaString(new string((sbyte*)*((int*)p + 22)));
                    ClaString str11 = new ClaString(new string((sbyte*)*((int*)p + 23)));
                    ClaString str12 = new ClaString(new string((sbyte*)*((int*)p + 24)));
                    ClaString str13 = new ClaString(new string((sbyte*)*((int*)p + 25)));
                    ClaString str14 = new ClaString(new string((sbyte*)*((int*)p + 26)));
                    ClaString str15 = new ClaString(new string((sbyte*)*((int*)p + 27)));
                    ClaString str16 = new ClaString(new string((sbyte*)*((int*)p + 28)));
                    ClaString str17 = new ClaString(new string((sbyte*)*((int*)p + 29)));
                    if (o.GetType() == typeof(B9)) {
                        Boolean b = (o as B9)(str9, str10, str11, str12, str13, str14, str15, str16, str17);
                        *((int*)p + 30) = (int)StrSet(b.ToString());
                    } else if (o.GetType() == typeof(I9)) {
                        int i0 = (o as I9)(str9, str10, str11, str12, str13, str14, str15, str16, str17);
                        *((int*)p + 30) = (int)StrSet(i0.ToString());
                    } else if (o.GetType() == typeof(U9)) {
                        uint u0 = (o as U9)(str9, str10, str11, str12, str13, str14, str15, str16, str17);
                        *((int*)p + 30) = (int)StrSet(u0.ToString());
                    } else if (o.GetType() == typeof(R9)) {
                        double r0 = (o as R9)(str9, str10, str11, str12, str13, str14, str15, str16, str17);
                        *((int*)p + 30) = (int)StrSet(r0.ToString());
                    } else if (o.GetType() == typeof(S9)) {
                        ClaString s0 = (o as S9)(str9, str10, str11, str12, str13, str14, str15, str16, str17);
                        *((int*)p + 30) = (int)StrSet(s0.ToString());
                    }
                    break;
            }
        }

        [ return: MarshalAs( UnmanagedType.U1 ) ]
        public delegate Boolean B0();
        public delegate int I0();
        public delegate uint U0();
        public delegate double R0();
        public delegate ClaString S0();

        /// <summary>
        /// Every parameter in these types carries ParamType(EParamType.STRING), in line with
        /// InvokeFunction building every argument as a ClaString from a byte string.
        /// </summary>
        [ return: MarshalAs( UnmanagedType.U1 ) ]
        public delegate Boolean B1([ParamType(EParamType.STRING)]ClaString str1);
        public delegate int I1([ParamType(EParamType.STRING)]ClaString str1);
        public delegate uint U1([ParamType(EParamType.STRING)]ClaString str1);
        public delegate double R1([ParamType(EParamType.STRING)]ClaString str1);
        public delegate ClaString S1([ParamType(EParamType.STRING)]ClaString str1);

        [ return: MarshalAs( UnmanagedType.U1 ) ]
        public delegate Boolean B2([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2);
        public delegate int I2([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2);
        public delegate uint U2([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2);
        public delegate double R2([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2);
        public delegate ClaString S2([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2);

        [ return: MarshalAs( UnmanagedType.U1 ) ]
        public delegate Boolean B3([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3);
        public delegate int I3([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3);
        public delegate uint U3([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3);
        public delegate double R3([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3);
        public delegate ClaString S3([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3);

        [ return: MarshalAs( UnmanagedType.U1 ) ]
        public delegate Boolean B4([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4);
        public delegate int I4([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4);
        public delegate uint U4([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4);
        public delegate double R4([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4);
        public delegate ClaString S4([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4);

        [ return: MarshalAs( UnmanagedType.U1 ) ]
        public delegate Boolean B5([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5);
        public delegate int I5([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5);
        public delegate uint U5([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5);
        public delegate double R5([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5);
        public delegate ClaString S5([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5);

        [ return: MarshalAs( UnmanagedType.U1 ) ]
        public delegate Boolean B6([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6);
        public delegate int I6([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6);
        public delegate uint U6([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6);
        public delegate double R6([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6);
        public delegate ClaString S6([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6);

        [ return: MarshalAs( UnmanagedType.U1 ) ]
        public delegate Boolean B7([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7);
        public delegate int I7([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7);
        public delegate uint U7([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7);
        public delegate double R7([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7);
        public delegate ClaString S7([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7);

        [ return: MarshalAs( UnmanagedType.U1 ) ]
        public delegate Boolean B8([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7, [ParamType(EParamType.STRING)]ClaString str8);
        public delegate int I8([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7, [ParamType(EParamType.STRING)]ClaString str8);
        public delegate uint U8([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7, [ParamType(EParamType.STRING)]ClaString str8);
        public delegate double R8([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7, [ParamType(EParamType.STRING)]ClaString str8);
        public delegate ClaString S8([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7, [ParamType(EParamType.STRING)]ClaString str8);

        /// <summary>
        /// Nine parameters is the largest count; BindFunc codes a delegate with ten or more as
        /// 1000, and since no zero-argument type matches it, such a delegate is never called.
        /// </summary>
        [ return: MarshalAs( UnmanagedType.U1 ) ]
        public delegate Boolean B9([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7, [ParamType(EParamType.STRING)]ClaString str8, [ParamType(EParamType.STRING)]ClaString str9);
        public delegate int I9([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7, [ParamType(EParamType.STRING)]ClaString str8, [ParamType(EParamType.STRING)]ClaString str9);
        public delegate uint U9([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7, [ParamType(EParamType.STRING)]ClaString str8, [ParamType(EParamType.STRING)]ClaString str9);
        public delegate double R9([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7, [ParamType(EParamType.STRING)]ClaString str8, [ParamType(EParamType.STRING)]ClaString str9);
        public delegate ClaString S9([ParamType(EParamType.STRING)]ClaString str1, [ParamType(EParamType.STRING)]ClaString str2, [ParamType(EParamType.STRING)]ClaString str3, [ParamType(EParamType.STRING)]ClaString str4, [ParamType(EParamType.STRING)]ClaString str5, [ParamType(EParamType.STRING)]ClaString str6, [ParamType(EParamType.STRING)]ClaString str7, [ParamType(EParamType.STRING)]ClaString str8, [ParamType(EParamType.STRING)]ClaString str9);

        /// <summary>
        /// Records that name s maps to expression text e in the most recently appended table of the
        /// shared list; earlier tables are not touched. The lock serialises writers from all
        /// threads, because the list is static while instances are per thread. Example: binding "X"
        /// to "1" and then to "2" leaves a single entry, "X" to "2".
        /// </summary>
        public void BindExpression(string s, string e) {
            ArrayList arr = m_arrBinds;
            lock (arr) {
                // An empty list makes arr[Count-1] throw ArgumentOutOfRangeException, and a last
                // element of any other type makes the as-cast give null, so h is only usable when
                // the last entry is a Hashtable.
                Hashtable h = arr[arr.Count-1] as Hashtable;
                // Hashtable.Add throws ArgumentException on an existing key, so the old entry has
                // to be removed first; a null s makes Contains throw ArgumentNullException.
                if (h.Contains(s)) h.Remove(s); // later additions should replace previous ones
                h.Add(s, e);
            }
        }

        /// <summary>
        /// Runs the object's finalization work immediately instead of waiting for the garbage
        /// collector.
        /// </summary>
        protected void mv() {
            // SuppressFinalize comes before the explicit call so that the collector will not run
            // Finalize a second time on this object after the work below has already been done.
            System.GC.SuppressFinalize(this);
            Finalize();
        }
    }
} 
