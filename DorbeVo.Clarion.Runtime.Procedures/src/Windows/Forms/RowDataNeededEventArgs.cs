/*
 * Carries a request for row data: the row index, the visible row index and a buffer list for the
 * handler to fill. RowCountReturned starts at the buffer's current count, and the handler can set
 * it to report how many rows it supplied.
 */
namespace Clarion.Windows.Forms
{
    using System;
    using System.Collections;
    
    public class RowDataNeededEventArgs : EventArgs
    {
        #region Public properties

        public int RowIndex
        {
            get { return m_rowIndex; }
        }

        public int VisibleRowIndex
        {
            get { return m_visibleRowIndex; }
        }

        public IList DataBuffer
        {
            get { return m_dataBuffer; }
        }

        public int RowCountReturned
        {
            get { return m_rowCountReturned; }
            set { m_rowCountReturned = value; }
        }
        #endregion
        
        #region Constructors

        /// <summary>
        /// dataBuffer must be non-null, because its Count is read to set the initial
        /// RowCountReturned.
        /// </summary>
        internal RowDataNeededEventArgs( int rowIndex, int visibleRowIndex, IList dataBuffer )
        {
            m_rowIndex = rowIndex;
            m_visibleRowIndex = visibleRowIndex;
            m_dataBuffer = dataBuffer;
            m_rowCountReturned = dataBuffer.Count;
        }
        #endregion
        

        #region Private data members

        private int m_rowIndex;
        private int m_visibleRowIndex;
        private IList m_dataBuffer;
        private int m_rowCountReturned;

        #endregion
    }
}
