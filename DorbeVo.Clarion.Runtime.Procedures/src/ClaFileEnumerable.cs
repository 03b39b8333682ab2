/*
 * Lets a CFile be walked with foreach: each GetEnumerator call hands back a new ClaFileEnumerator
 * over the same file.
 */
using System.Collections;

namespace Clarion
{
    public class ClaFileEnumerable : System.Collections.IEnumerable
    {
        private CFile m_file;

        public ClaFileEnumerable(CFile file)
        {
            m_file = file;
        }

        public IEnumerator GetEnumerator()
        {
            return new ClaFileEnumerator(m_file);
        }
    }
}
