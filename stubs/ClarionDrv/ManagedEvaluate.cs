// Stands in for the native driver library (ClarionDrv.dll): EVALUATE through the expression
// evaluator of Clarion.Driver/src/Driver, with the bound names read back from this driver's BIND scopes.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using Clarion.RefWraps;
using Clarion.RTL;

namespace Clarion.Driver
{
    public partial class ClaManagedDriver
    {
        // ParseExpr writes a bound name as NAME('NAME'[, index or arguments]); the evaluator calls
        // these with that many arguments and gets the current value back.
        static readonly MethodInfo[] m_readers = NewReaders();

        static MethodInfo[] NewReaders()
        {
            MethodInfo[] m = new MethodInfo[11];
            for (int i = 1; i < m.Length; i++)
                m[i] = typeof(ClaManagedDriver).GetMethod("Read" + i, BindingFlags.NonPublic | BindingFlags.Static);
            return m;
        }

        /// <summary>
        /// Evaluates an expression whose bound names ParseExpr has rewritten: the names of the
        /// innermost scope are bound as functions in a new level of the thread's evaluator context,
        /// the expression is compiled and read as text, and the level is dropped again. A bad
        /// expression or an unknown name leaves its error set and gives an empty string.
        /// </summary>
        static unsafe string EvaluateParsed(string sExpr)
        {
            EVALUATOR* e = EVALUATOR.CURRENT();
            ICONTEXT* ctx = e->context;
            // The operators and built-ins go in the bottom level once, before any names.
            if (ctx->empty() != 0)
                e->compiler->setup(ref *ctx);

            STRINGSTACK* ss = STRINGSTACK.CURRENT();
            uint depth = ss->depth();
            ctx->push(1);
            sbyte* expr = mem.strdup(sExpr);
            try
            {
                foreach (DictionaryEntry d in Scope)
                {
                    BindVal v = (BindVal)d.Value;
                    if (v.m_o is string)
                        continue;
                    int n = 1;
                    if (v.m_o is Array)
                        n = 2;
                    else if (v.m_o is MethodInfo)
                        n = ((MethodInfo)v.m_o).GetParameters().Length + 1;
                    if (n >= m_readers.Length)
                        continue;
                    sbyte* name = mem.strdup((string)d.Key);
                    ctx->bind(name, n, KindOf(v.m_o), __Cla_Class.vfunc(m_readers[n]));
                    mem.free(name);
                }

                IVALUE* tree = e->compile(expr);
                if (tree == null)
                {
                    if (ErrData.CurrentErrorCode == ErrData.noError)
                        ErrData.SetError(1010);
                    return string.Empty;
                }
                try
                {
                    e->S(tree);
                    return Cla.PopManaged();
                }
                finally
                {
                    tree->Destroy();
                }
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
            finally
            {
                mem.free(expr);
                ctx->pop();
                while (ss->depth() > depth)
                    ss->drop();
            }
        }

        // The type the evaluator gives a bound name: from the value it holds now, or what the
        // procedure returns.
        static TypeKind KindOf(object o)
        {
            Type t;
            if (o is MethodInfo)
                t = ((MethodInfo)o).ReturnType;
            else if (o is Array)
                t = o.GetType().GetElementType();
            else
            {
                object val = o is IClaReference && !(o is ClaString) ? ((IClaReference)o).Value : o;
                t = val == null ? typeof(string) : val.GetType();
            }
            if (t == typeof(double) || t == typeof(float) || t == typeof(decimal) || t == typeof(ClaDecimal))
                return TypeKind.TYP_REAL;
            if (t == typeof(int) || t == typeof(uint) || t == typeof(short) || t == typeof(ushort) || t == typeof(byte)
                || t == typeof(sbyte) || t == typeof(long) || t == typeof(bool) || t == typeof(ClaDate) || t == typeof(ClaTime))
                return TypeKind.TYP_LONG;
            return TypeKind.TYP_STRING;
        }

        // The value now bound to the name, the index or the procedure's arguments after it.
        static object Read(ClaString[] args)
        {
            string sName = args[0].ToString().Trim().ToUpper();
            BindVal v = (BindVal)Scope[sName];
            if (v == null)
            {
                ErrData.SetError((int)node_status.NS_NOCONTEXTENTRY);
                return string.Empty;
            }
            object o = v.m_o;
            if (o is MethodInfo)
            {
                MethodInfo met = (MethodInfo)o;
                ParameterInfo[] ps = met.GetParameters();
                object[] a = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    Type pt = ps[i].ParameterType;
                    a[i] = pt.IsAssignableFrom(typeof(ClaString)) ? args[i + 1]
                        : Convert.ChangeType(args[i + 1].ToString(), pt, CultureInfo.InvariantCulture);
                }
                return Plain(met.Invoke(null, a));
            }
            if (o is Array)
                return Plain(((Array)o).GetValue(int.Parse(args[1].ToString().Trim(), CultureInfo.InvariantCulture)));
            if (o is ClaString)
                return o.ToString();
            return Plain(o is IClaReference ? ((IClaReference)o).Value : o);
        }

        // Numbers stay numbers, in the invariant form; a flag is 1 or 0; anything else is text.
        static object Plain(object o)
        {
            if (o == null)
                return string.Empty;
            if (o is bool)
                return (bool)o ? 1 : 0;
            if (o is ClaDate || o is ClaTime)
                return Convert.ToInt32(o, CultureInfo.InvariantCulture);
            if (o is double || o is float || o is decimal || o is ClaDecimal)
                return Convert.ToDouble(o, CultureInfo.InvariantCulture);
            if (o is int || o is uint || o is short || o is ushort || o is byte || o is sbyte || o is long)
                return Convert.ToInt32(o, CultureInfo.InvariantCulture);
            return o.ToString();
        }

        static object Read1(ClaString n) { return Read(new[] { n }); }
        static object Read2(ClaString n, ClaString a) { return Read(new[] { n, a }); }
        static object Read3(ClaString n, ClaString a, ClaString b) { return Read(new[] { n, a, b }); }
        static object Read4(ClaString n, ClaString a, ClaString b, ClaString c) { return Read(new[] { n, a, b, c }); }
        static object Read5(ClaString n, ClaString a, ClaString b, ClaString c, ClaString d) { return Read(new[] { n, a, b, c, d }); }
        static object Read6(ClaString n, ClaString a, ClaString b, ClaString c, ClaString d, ClaString f) { return Read(new[] { n, a, b, c, d, f }); }
        static object Read7(ClaString n, ClaString a, ClaString b, ClaString c, ClaString d, ClaString f, ClaString g) { return Read(new[] { n, a, b, c, d, f, g }); }
        static object Read8(ClaString n, ClaString a, ClaString b, ClaString c, ClaString d, ClaString f, ClaString g, ClaString h) { return Read(new[] { n, a, b, c, d, f, g, h }); }
        static object Read9(ClaString n, ClaString a, ClaString b, ClaString c, ClaString d, ClaString f, ClaString g, ClaString h, ClaString i) { return Read(new[] { n, a, b, c, d, f, g, h, i }); }
        static object Read10(ClaString n, ClaString a, ClaString b, ClaString c, ClaString d, ClaString f, ClaString g, ClaString h, ClaString i, ClaString j) { return Read(new[] { n, a, b, c, d, f, g, h, i, j }); }
    }
}
