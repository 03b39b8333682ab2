/*
 * Enumerates a file's records in file order or by a key. The first MoveNext positions the file
 * with Set or SetKey. Each MoveNext then calls Next and stops once ERRORCODE is nonzero, and
 * Current returns __CLA____Clone of the record.
 */
using System.Collections;
using System.Collections.Generic;

namespace Clarion
{
	public class ClaFileEnumerator : IEnumerator
	{
		CFile m_file;
		CKey  m_key;
		bool  m_bFirst = true;

		public ClaFileEnumerator(CFile file)
		{
			m_file = file;
			m_key  = null;
			m_bFirst = true;
		}
		public ClaFileEnumerator(CFile file, CKey key)
		{
			m_file = file;
			m_key  = key;
			m_bFirst = true;
		}

		public object Current
		{
			get { return m_file.__CLA_GetRecord().__CLA____Clone(); }
		}

		public virtual bool MoveNext()
		{
			if (m_bFirst)
			{
				Reset();
				m_bFirst = false;
			}

			m_file.Next();
			int nErr = Driver.Cla.ERRORCODE();
			if (nErr != 0)
			{
				return false;
			}

			return true;
		}

		public virtual void Reset()
		{
			if (m_key == null)
			{
				m_file.Set();
			}
			else
			{
				m_file.SetKey(m_key);
			}
		}
	}
}
