// Stands in for the native driver library (ClarionDrv.dll): the BIND scopes and the hand-over of
// EVALUATE to an expression evaluator.
using System;
using System.Collections;
using Clarion.RTL;

namespace Clarion.Driver
{
    public partial class ClaManagedDriver
    {
        [ThreadStatic]
        static ArrayList m_arrBinds;

        static ArrayList Binds
        {
            get
            {
                if (m_arrBinds == null)
                {
                    m_arrBinds = new ArrayList();
                    m_arrBinds.Add(new Hashtable());
                }
                return m_arrBinds;
            }
        }

        static Hashtable Scope
        {
            get { return (Hashtable)Binds[Binds.Count - 1]; }
        }

        public override void Bind(string i, object o, CFile pFile)
        {
            if (o == null)
                return;
            char t = o is string || o is ClaString ? 'S' : (o is double || o is float || o is decimal ? 'R' : 'L');
            Scope[i.ToUpper().Trim()] = new BindVal(o, pFile, t);
            Ok();
        }

        public override void BindExpression(string s, string e)
        {
            Scope[s.ToUpper()] = new BindVal(e, null, 'S');
            Ok();
        }

        public override string Evaluate(string e)
        {
            // the bound names rewritten by ParseExpr, then the evaluator of Clarion.Driver/src/Driver
            string s = ParseExpr(e, null, Binds);
            ErrData.ClearError();
            return EvaluateParsed(s);
        }

        public override void PushBind(int nCopy)
        {
            Binds.Add(nCopy == 0 ? new Hashtable() : (Hashtable)Scope.Clone());
            Ok();
        }

        public override void PopBind()
        {
            if (Binds.Count > 1)
                Binds.RemoveAt(Binds.Count - 1);
            Ok();
        }

        public override void Unbind()
        {
            Scope.Clear();
            Ok();
        }

        public override void Unbind(string s)
        {
            Scope.Remove(s.ToUpper().Trim());
            Ok();
        }
    }
}
