/*
 * Groups procedure declarations into CASTProcedureList entries keyed by uppercase name, so all
 * overloads sharing a name sit in one list. A declaration with generic parameters is also filed in
 * a second table, created on first need and read through GetInferProcList. Its key is the
 * uppercase ID that CLexAnalyzer.GetID derives from StripName. Combine folds another collection
 * into this one, merging both tables by key.
 */
using ClarionCompiler.AST;
using Clarion;
using System.Collections;
using System;

namespace ClarionCompiler.AST
{
    public class CASTExtensionCollection : Hashtable
    {
        /// <summary>
        /// Created on the first generic Add or on a Combine whose source has one; until then it
        /// stays null, which GetInferProcList turns into a null result.
        /// </summary>
        private Hashtable m_htForInfer;

        /// <summary>
        /// Returns null when nothing was added under that name, since Hashtable yields null for a
        /// missing key.
        /// </summary>
        public CASTProcedureList GetProcList(string NameUp)
        {
            return (CASTProcedureList)this[NameUp];
        }

        public CASTProcedureList GetInferProcList(string NameUp)
        {
            if (m_htForInfer == null)
            {
                return null;
            }

            return (CASTProcedureList)m_htForInfer[NameUp];
        }

        /// <summary>
        /// Appends ext's procedures to a list already held under the same key, with no duplicate
        /// check. A key new to this collection takes ext's list object itself, so that list is then
        /// shared, and later appends through either collection show in both.
        /// </summary>
        public void Combine(CASTExtensionCollection ext)
        {
            foreach (string key in ext.Keys)
            {
                if (this.Contains(key))
                {
                    CASTProcedureList list = (CASTProcedureList)this[key];
                    CASTProcedureList listCurr = (CASTProcedureList)ext[key];
                    foreach (CASTProcedureDecl proc in listCurr)
                    {
                        list.Add(proc);
                    }
                }
                else
                {
                    this[key] = ext[key];
                }
            }

            // The infer table is merged by the same rules, and is created here only when ext has
            // one.
            if (ext.m_htForInfer != null)
            {
                if (m_htForInfer == null)
                {
                    m_htForInfer = new System.Collections.Hashtable();
                }
                foreach (string key in ext.m_htForInfer.Keys)
                {
                    if (m_htForInfer.Contains(key))
                    {
                        CASTProcedureList list = (CASTProcedureList)m_htForInfer[key];
                        CASTProcedureList listCurr = (CASTProcedureList)ext.m_htForInfer[key];
                        foreach (CASTProcedureDecl proc in listCurr)
                        {
                            list.Add(proc);
                        }
                    }
                    else
                    {
                        m_htForInfer[key] = ext.m_htForInfer[key];
                    }
                }
            }
        }

        public void Add(CASTProcedureDecl decl)
        {
            CASTProcedureList list;
            if (this.Contains(decl.NameUp))
            {
                list = (CASTProcedureList)this[decl.NameUp];
            }
            else
            {
                list = new CASTProcedureList();
                this[decl.NameUp] = list;
            }
            list.Add(decl);
            // A generic declaration is stored twice: under its full NameUp above, and here under
            // the GetID form of StripName.
            if (decl.GenericParamsExists)
            {
                string className = CLexAnalyzer.GetID(decl.StripName).NameUp;
                if (m_htForInfer == null)
                {
                    m_htForInfer = new System.Collections.Hashtable();
                }
                CASTProcedureList inferList;
                if (m_htForInfer.Contains(className))
                {
                    inferList = (CASTProcedureList)m_htForInfer[className];
                }
                else
                {
                    inferList = new CASTProcedureList();
                    m_htForInfer[className] = inferList;
                }
                inferList.Add(decl);
            }
        }
    }
}
