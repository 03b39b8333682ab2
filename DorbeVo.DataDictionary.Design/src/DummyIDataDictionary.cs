/*
 * Provides one shared IDataDictionary that holds nothing, so code can be handed a dictionary
 * object instead of null. The private constructor and the static EmptyDictionary mean the same
 * instance is reused everywhere. Queries answer with false, empty strings, empty lists or null,
 * while lookups that must return a specific table, column or global field throw instead. The
 * ToString helpers still join whatever names are passed in, because they work on their argument
 * rather than on this dictionary's contents.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// An empty data dictionary without tables, global data
    /// or comments.
    /// </summary>
    public class DummyIDataDictionary : IDataDictionary
    {

        /// <summary>
        /// Created once, when the class is first used; every read of EmptyDictionary returns this
        /// same object.
        /// </summary>
        private static IDataDictionary _EmptyDictionary = new DummyIDataDictionary();
        
        /// <summary>
        /// Gets the empty dictionary.
        /// </summary>
        /// <value>The empty dictionary.</value>
        public static IDataDictionary EmptyDictionary
        {
            get { return _EmptyDictionary; }
        }

        /// <summary>
        /// This class never adds to these four lists, so the sequences exposed from them are always
        /// empty; returning them rather than null lets callers loop without a null check.
        /// </summary>
        private List<IVariable> _GlobalData = new List<IVariable>();
        private List<ITable> _Tables = new List<ITable>();
        private List<IDataDictionaryComment> _Comments = new List<IDataDictionaryComment>();
        private List<KeyValuePair<string, string>> _UserOptions = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Private, so _EmptyDictionary is the only instance that can exist.
        /// </summary>
        private DummyIDataDictionary()
        {
            
        }

        #region IDataDictionary Members

        public string FileName
        {
            get { return string.Empty; }
        }

        public bool HasGlobalData
        {
            get { return false; }
        }

        public bool Contains(Guid tableId)
        {
            return false;
        }

        public bool Contains(string tableName)
        {
            return false;
        }

        public IEnumerable<IVariable> GlobalData
        {
            get { return _GlobalData; }
        }

        /// <summary>
        /// Unlike FindColumn and FindKey, which return null, this named lookup throws.
        /// HasGlobalData is false, so a caller that checks it first never gets here.
        /// </summary>
        public IVariable GlobalDataField(string fieldName)
        {
            throw new Exception("Empty Dictionary");
        }

        public bool HasTables
        {
            get { return false; }
        }

        /// <summary>
        /// Both Table overloads throw for any name or id; HasTables and both Contains overloads
        /// return false, so a caller that checks them first never reaches the throw.
        /// </summary>
        public ITable Table(string tableName)
        {
            throw new Exception("Empty Dictionary");
        }

        public ITable Table(Guid tableId)
        {
            throw new Exception("Empty Dictionary");
        }

        public IEnumerable<ITable> Tables
        {
            get { return _Tables; }
        }

        /// <summary>
        /// Parsing returns a new empty list whatever the input string holds, and the same goes for
        /// ColumnsFromString.
        /// </summary>
        IEnumerable<ITable> IDataDictionary.TablesFromString(string tablesStream)
        {
            return new List<ITable>();
        }

        IEnumerable<IColumn> IDataDictionary.ColumnsFromString(string columnsStream)
        {
            return new List<IColumn>();
        }

        /// <summary>
        /// Joins the names with commas and no spaces; the flag puts a comma before every name
        /// except the first. Tables named A, B and C give "A,B,C", and an empty sequence gives "".
        /// </summary>
        string IDataDictionary.TablesToString(IEnumerable<ITable> tablesCollection)
        {
            bool comma = false;
            StringBuilder str = new StringBuilder();
            foreach (ITable table in tablesCollection)
            {
                if (comma)
                {
                    str.Append(",");
                }
                str.Append(table.Name);
                comma = true;
            }
            return str.ToString();
        }

        /// <summary>
        /// The casts are needed because these members are implemented explicitly. Tables is always
        /// empty here, so this always returns "".
        /// </summary>
        string IDataDictionary.TablesToString()
        {
            return ((IDataDictionary)this).TablesToString(((IDataDictionary)this).Tables);
        }

        /// <summary>
        /// Same comma joining as TablesToString, applied to column names.
        /// </summary>
        string IDataDictionary.ColumnsToString(IEnumerable<IColumn> columnsCollection)
        {
            bool comma = false;
            StringBuilder str = new StringBuilder();
            foreach (IColumn column in columnsCollection)
            {
                if (comma)
                {
                    str.Append(",");
                }
                str.Append(column.Name);
                comma = true;
            }

            return str.ToString();
        }

        IColumn IDataDictionary.Column(string columnName)
        {
            throw new Exception("Empty Dictionary");
        }

        /// <summary>
        /// Same comma joining again, applied to key names.
        /// </summary>
        string IDataDictionary.KeysToString(IEnumerable<IKey> keysCollection)
        {
            bool comma = false;
            StringBuilder str = new StringBuilder();
            foreach (IKey key in keysCollection)
            {
                if (comma)
                {
                    str.Append(",");
                }
                str.Append(key.Name);
                comma = true;
            }

            return str.ToString();
        }

        /// <summary>
        /// The indexer throws for any name, like Table(string).
        /// </summary>
        public ITable this[string tableName]
        {
            get { throw new Exception("Empty Dictionary"); }
        }

        #endregion

        #region IDataDictionaryEntity Members

        /// <summary>
        /// Returns null for every id, because there are no entities to find.
        /// </summary>
        public IDataDictionaryEntity GetEntity(Guid entityId)
        {
            return null;
        }

        #endregion

        #region IDataDictionary Members

        /// <summary>
        /// The Find methods report "not found" with null rather than throwing, unlike Table, Column
        /// and GlobalDataField.
        /// </summary>
        IKey IDataDictionary.FindKey(string keyName)
        {
            return null;
        }

        IKey IDataDictionary.FindKey(Guid keyId)
        {
            return null;
        }

        IColumn IDataDictionary.FindColumn(string columnName)
        {
            return null;
        }

        IColumn IDataDictionary.FindColumn(Guid columnId)
        {
            return null;
        }

        #endregion

        #region IHasApplicationDataDictionaryComments Members

        public IEnumerable<IDataDictionaryComment> Comments
        {
            get { return _Comments; }
        }

        #endregion

        #region IApplicationDataDictionary Members

        public string Description
        {
            get { return string.Empty; }
        }

        #endregion

        #region IHasUserOptions Members

        public string UserOption(string optionName)
        {
            return string.Empty;
        }

        public bool UserOptionExist(string optionName)
        {
            return false;
        }

        public IEnumerable<KeyValuePair<string, string>> UserOptions
        {
            get { return _UserOptions; }
        }

        #endregion

        #region IHasStatistics Members

        public string Statistics
        {
            get { return string.Empty; }
        }

        #endregion

        #region IDataDictionaryTimeStamp Members

        /// <summary>
        /// Both dates return midnight of the current local day on each read, so the value moves
        /// forward when the day changes.
        /// </summary>
        public DateTime DateChanged
        {
            get { return DateTime.Today; }
        }

        public DateTime DateCreated
        {
            get { return DateTime.Today; }
        }

        #endregion

        #region IIdEntity Members

        /// <summary>
        /// Guid.Empty is the id.
        /// </summary>
        public Guid Id
        {
            get { return Guid.Empty; }
        }

        #endregion

        #region IEquatable<IDataDictionaryEntity> Members

        public bool Equals(IDataDictionaryEntity other)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
