using System;
using System.Collections;
using System.Reflection;
using Clarion.RTL;

namespace Clarion.Driver
{
    /// <summary>
    /// The runtime calls of the procedures layer that name no file: error state, transactions and
    /// the BIND/EVALUATE scopes. Errors come from ErrData; the rest goes to CDriver.RTL, the
    /// native driver library or, without it, the managed driver.
    /// </summary>
    public partial class Cla
    {
        // FILEERRORCODE pushes onto the value stack, Stack2DStack moves the value to the decimal
        // stack and DPopLong takes it from there.
        [ThreadStatic]
        static Stack m_stValues;

        public static Stack Stack
        {
            get
            {
                if (m_stValues == null)
                    m_stValues = new Stack();
                return m_stValues;
            }
        }

        #region errors
        public static string ERROR()
        {
            return ErrData.CurrentError;
        }

        public static int ERRORCODE()
        {
            return ErrData.CurrentErrorCode;
        }

        public static string FILE_ERROR()
        {
            return ErrData.FileError;
        }

        public static void FILEERRORCODE()
        {
            Stack.Push(ErrData.FileErrorCode);
        }

        public static void Stack2DStack()
        {
            object o = Stack.Count > 0 ? Stack.Pop() : null;
            int n;
            if (o == null || !int.TryParse(o.ToString().Trim(), out n))
                n = 0;
            DPushLong(n);
        }
        #endregion

        #region transactions
        public static void LOGOUT(int nTimeout)
        {
            CDriver.RTL.Logout(nTimeout);
        }

        public static void LOGOUT(int nTimeout, params CFile[] files)
        {
            CDriver.RTL.Logout(nTimeout, files);
        }

        public static void COMMIT()
        {
            CDriver.RTL.Commit();
        }

        public static void ROLLBACK()
        {
            CDriver.RTL.Rollback();
        }
        #endregion

        #region BIND and EVALUATE
        public static void BindP(string sName, MethodInfo met)
        {
            CDriver.RTL.Bind(sName, met, null);
        }

        public static void UNBIND(string sName)
        {
            CDriver.RTL.Unbind(sName);
        }

        public static void UnbindA()
        {
            CDriver.RTL.Unbind();
        }

        public static void BINDEXPRESSION(string sName, string sExpr)
        {
            CDriver.RTL.BindExpression(sName, sExpr);
        }

        public static string EVALUATE(string sExpr)
        {
            return CDriver.RTL.Evaluate(sExpr);
        }

        public static void PushBind(int nCopy)
        {
            CDriver.RTL.PushBind(nCopy);
        }

        public static void PopBind()
        {
            CDriver.RTL.PopBind();
        }
        #endregion
    }
}
