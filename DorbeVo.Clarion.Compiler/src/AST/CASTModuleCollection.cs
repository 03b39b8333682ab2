/*
 * Keeps CASTModule elements plus an index from each key of a module's ModuleNames to that module,
 * so GetFile finds it by full path, bare file name or name without extension. OriginalName must be
 * set before Add, since ModuleNames is null until then; when two modules share a key, the later
 * one wins.
 */
using System;
using System.Collections;

namespace ClarionCompiler.AST
{
    public class CASTModuleCollection : CASTElementCollection
    {
        private Hashtable m_htFiles;

        public override Type ElemType()
        {
            return typeof(CASTModule);
        }

        public override int Add(object oElem)
        {
            if (ElemType().IsAssignableFrom(oElem.GetType()))
            {
                CASTModule oModule = (CASTModule)oElem;
                if (m_htFiles == null)
                    m_htFiles = new Hashtable();
                foreach (string s in oModule.ModuleNames.Keys)
                    m_htFiles[s] = oModule;

                return base.Add(oElem);
            }
            return -1;
        }

        public override void Clear()
        {
            if (m_htFiles != null)
                m_htFiles.Clear();
            base.Clear();
        }
        public CASTModule GetFile(string sNameUp)
        {
            if (m_htFiles != null && m_htFiles.ContainsKey(sNameUp))
                return (CASTModule)m_htFiles[sNameUp];
            return null;
        }
    }
}
