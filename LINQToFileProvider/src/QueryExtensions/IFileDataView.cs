using System;
using System.Collections.Generic;

using Clarion;

namespace LINQToFileProvider.QueryExtensions
{
    /// <summary>
    /// What the provider reads from a data view when it writes the view's changes to the file,
    /// and how it tells the view that they were written.
    /// </summary>
    public interface IFileDataView<T> where T : CGroup
    {
        Type ListType { get; }

        /// <summary>Removed records with the file position each was read from.</summary>
        IEnumerable<KeyValuePair<ClaString, CGroup>> GetRecordsForDeletion();

        /// <summary>New records with their index in the view.</summary>
        Dictionary<CGroup, int> GetRecordsForInsertion();

        /// <summary>Edited records with the file position each was read from.</summary>
        IEnumerable<KeyValuePair<ClaString, CGroup>> GetChangedRecords();

        /// <summary>Called after the write: the file positions of the inserted records by view index.</summary>
        void OnCommitCompleted(Dictionary<int, ClaString> insertedChanged);
    }

    /// <summary>
    /// The file position of one record of a data view; a record added in the view has none until
    /// it is written.
    /// </summary>
    public class RecordState
    {
        private ClaString m_currentPosition;

        public RecordState(ClaString position)
        {
            m_currentPosition = position;
        }

        public static RecordState NewState()
        {
            return new RecordState(null);
        }

        public ClaString CurrentPosition
        {
            get { return m_currentPosition; }
            set { m_currentPosition = value; }
        }
    }
}
