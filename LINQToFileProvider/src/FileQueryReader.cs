using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq.Data.Query;
using Clarion;
using LINQToFileProvider.Data;
using LINQToFileProvider.Language;

namespace LINQToFileProvider
{
	/// <summary>
	/// Helper class to manage all the process of reading the query.
	/// </summary>
	internal class FileQueryReader
	{
		#region Member declaration
		
		/// <summary>
		/// Store the scenraio.
		/// </summary>
		private QueryScenario m_scenario;
		
		/// <summary>
		/// Dictionary associating a name with a file phisical properties (a CFile, a FileManager and the Key list).
		/// </summary>
		private Dictionary<string, Language.FileProperties> m_files = new Dictionary<string, Language.FileProperties>();
		
		/// <summary>
		/// Dictionary associating a name with its alternate binding names.
		/// </summary>
		private Dictionary<string, List<string>> m_bindings = new Dictionary<string, List<string>>();
		
		/// <summary>
		/// Store if the process is started.
		/// </summary>
		private bool m_started = false;
		
		/// <summary>
		/// Store if the last call was a Reget.
		/// </summary>
		private bool m_wasReget = false;
		
		/// <summary>
		/// Store if the reget as fail and forced to reopen.
		/// </summary>
		private bool m_wasReopened = false;

		/// <summary>
		/// List of file already open before query executing.
		/// </summary>
		private List<CFile> openedFiles = new List<CFile>();
		#endregion

		#region Constructor
		
		/// <summary>
		/// Internal constructor.
		/// </summary>
		/// <param name="scenario">Query execution scenario.</param>
		/// <param name="files">Dictionary containing the list of file to open indexed for binding names.</param>
		/// <param name="bindings">Dictionary containing the dictionary of alternative binding names for each file indexed for binding names.</param>
		public FileQueryReader(QueryScenario scenario, Dictionary<string, Language.FileProperties> files, Dictionary<string, List<string>> bindings)
		{
			m_scenario = scenario;
			m_files = files;
			m_bindings = bindings;
		}
		#endregion

		#region Helper methods
		
		/// <summary>
		/// Methode opening every file in the list.
		/// </summary>
		private void OpenFiles()
		{
			// Saves the current binding state. Dispose pops it after UNBIND, so names bound here
			// do not outlive the query.
			RTLProcs.PUSHBIND();

            CFile file;
            
			foreach (KeyValuePair<string, FileProperties> fileLink in m_files)
			{
                file = fileLink.Value.File;

                // Files for which CheckOpen returns 52 are recorded so that Dispose leaves them
                // open. Every other file in m_files is closed there.
                if (FileUtils.CheckOpen(file) == 52)
                {
                    openedFiles.Add(file);
                }

                // Files with alternative names get each field bound as "alias:field". The rest
                // have their whole record bound.
                if (m_bindings.ContainsKey(fileLink.Key))
                {
                    BindFieldsName(fileLink.Value, fileLink.Key);
                }
                else
                {
                    RTLProcs.BIND(file.__CLA_GetRecord());
                }
			}
		}

		/// <summary>
		/// Methode binding regular clarion names with alternative names from file.
		/// </summary>
		/// <param name="prop">File with his means of accessing.</param>
		/// <param name="fileAlias">file alias.</param>
		private void BindFieldsName(FileProperties prop, string fileAlias)
		{
            List<string> fieldAliases;

            // A file without an entry in m_bindings gets no names bound here.
            if (!m_bindings.TryGetValue(fileAlias, out fieldAliases))
            {
                return;
            }

			CFile file = prop.File;
			int cfield;

			foreach (string fieldAlias in fieldAliases)
			{
				cfield = prop.GetFieldIndex(fieldAlias);
                // A field index of 0 is skipped, so that name stays unbound.
                if (cfield != 0)
                {
                    RTLProcs.BIND(fileAlias + ":" + fieldAlias, RTLProcs.WHAT(file.__CLA_GetRecord(), cfield), file);
                }
			}
		}
		#endregion

		#region Public methodes
		
		/// <summary>
		/// Methode retrieving file column value.
		/// </summary>
		/// <typeparam name="T">Column type.</typeparam>
		/// <param name="label">Column name.</param>
		/// <returns>The column value.</returns>
		public T GetValue<T>(string label)
		{
			Delegate getter = m_scenario.GetFieldFunction(label);
			if (getter == null)
			{
				throw new InvalidOperationException("Can't retrieve value for '" + label + "'");
			}
        
			// The stored getter must be a Func<T> for exactly this T. Any other delegate type
			// makes the cast throw InvalidCastException.
			Func<T> getValue = (Func<T>)getter;

			return getValue();
		}

		/// <summary>
		/// Releases all the ressources used to compute the query.
		/// </summary>
		public void Dispose()
		{
			// Calling Dispose again after the reader has closed does nothing.
			if (!m_started)
				return;

		    // After a Reget on a reader that was already running, the view and files stay open and
		    // only the flag is cleared.
		    if (m_wasReget && !m_wasReopened)
		    {
		        m_wasReget = false;
				return;
		    }
		    
            m_wasReget = false;
          
			// Cleared before closing, so the next Read or Reget opens everything again.
			m_started = false;
			m_scenario.CloseView();

            CFile file;

			foreach (KeyValuePair<string, FileProperties> fileLink in m_files)
			{
                file = fileLink.Value.File;

                if (!openedFiles.Contains(file))
                {
                    RTLProcs.CLOSE(file);
                }
			}
			
            // Must follow the closing loop and pairs with the PUSHBIND in OpenFiles.
            RTLProcs.UNBIND();
            RTLProcs.POPBIND();
            // Cleared so that the next OpenFiles records the files afresh.
            openedFiles.Clear();
        }

		/// <summary>
		/// Methode initializing the QueryReader.
		/// </summary>
		private void Init()
		{
			OpenFiles();
            // Fields are bound before the view is opened.
            int returnValue = m_scenario.OpenView();

            if (returnValue != 0)
            {
                var errorCode = RTLProcs.ERRORCODE();
                var errorText = RTLProcs.ERROR();
                m_started = true;
                m_wasReget = false;
                Dispose();

                // Error 33 gets its own message. Both messages carry the code and the error text.
                if (errorCode == 33)
                    throw new InvalidOperationException("To many records skiped. Internal view can't be opened." + 
                        "(" + errorCode.ToString() + ") " + 
                        errorText);

                throw new InvalidOperationException("Internal view can't be opened." + 
                        "(" + errorCode.ToString() + ") " + 
                        errorText);
            }

			// Set only after the view opened, so a failed Init leaves the reader unstarted.
			m_started = true;
		}

		/// <summary>
		/// Methode getting the next row.
		/// </summary>
		/// <returns>True if a row is available.</returns>
		public bool Read()
		{
			// The first Read opens the files and the view.
			if (!m_started)
				Init();
			
			bool readSuccess = m_scenario.MoveNext();
			
			// Running out of rows releases everything at once, so no separate Dispose is needed
			// after the last row.
			if (!readSuccess)
				Dispose();
			
			return readSuccess;
		}

		/// <summary>
		/// Methode regetting the row.
		/// </summary>
		/// <returns>True if retrieved.</returns>
		public bool Reget()
		{
		    m_wasReget = true;
		    
			if (!m_started)
			{
				Init();
				// Marks that this Reget did the opening, so a failed reget below closes everything
				// through Dispose.
				m_wasReopened = true;
			}

			bool readSuccess = m_scenario.RegetView();

			if (!readSuccess)
			{
				// If the reader was already running before this Reget, Dispose returns early and
				// the view stays open.
				Dispose();
				m_wasReopened = false;
			}	
			
			m_wasReget = false;
			return readSuccess;
		}
		#endregion
	}
}
