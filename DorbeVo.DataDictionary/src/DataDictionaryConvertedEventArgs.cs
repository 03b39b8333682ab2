using System;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// Passes data to the DataDictionaryConverted event handler
    /// </summary>
    public class DataDictionaryConvertedEventArgs : EventArgs
    {
        private DDDataDictionary dictionary;
        /// <summary>
        /// The version is captured before conversion, while NewVersion is read live from the
        /// dictionary.
        /// </summary>
        private int oldVersion;
        
        internal DataDictionaryConvertedEventArgs(DDDataDictionary dictionary, int oldVersion)
        {
        	this.dictionary = dictionary;
        	this.oldVersion = oldVersion;
        }

    	/// <summary>
        /// The structure version prior to conversion.
        /// </summary>
    	public int OldVersion { get { return oldVersion; } }
    	
        /// <summary>
        /// The structure version after conversion.
        /// </summary>
    	public int NewVersion { get { return dictionary.StructureVersion; } }
    	
        /// <summary>
        /// The converted dictionary.  No changes are saved until the save command is invoked.
        /// </summary>
    	public DDDataDictionary Dictionary { get { return dictionary; } }
    }
}
