// Stands in for the native dictionary converter behind Clarion.Dct (not in the tree): older
// dictionary formats, text import/export, SQL import and synchronising and the conversion
// program generator all run in the native runtime, which this build has not. Each of them
// reports that it cannot run here; the rename bookkeeping works, and a new empty dictionary is
// made by the data dictionary's own file layer (DorbeVo.DataDictionary's DataDictionaryFile).
using System;
using System.Collections.Generic;

namespace Clarion.Dct
{
    /// <summary>A change made to a dictionary item while converting it.</summary>
    public class DictionaryWarningEventArgs : EventArgs
    {
        public DictionaryWarningEventArgs(object item, string change, string cause)
        {
            Item = item;
            Change = change;
            Cause = cause;
        }

        public object Item { get; private set; }
        public string Change { get; private set; }
        public string Cause { get; private set; }
    }

    public class Win32Dictionary : IDisposable
    {
        string fileName;

        public event EventHandler<DictionaryWarningEventArgs> DictionaryCausedWarning;

        public Win32Dictionary(string fileName)
        {
            this.fileName = fileName;
        }

        public void Renamed(string newName)
        {
            fileName = newName;
        }

        NotSupportedException NoConverter(string what)
        {
            return new NotSupportedException(what + " of " + fileName + " needs the native dictionary converter, which is not available");
        }

        public bool Upgrade(string oldFile, out List<KeyValuePair<Guid, Guid>> fieldList)
        {
            throw NoConverter("Upgrading " + oldFile);
        }

        public bool Synchronise(Guid user, out List<KeyValuePair<Guid, Guid>> changedList)
        {
            throw NoConverter("Synchronising");
        }

        public bool Import(Guid user, out List<KeyValuePair<Guid, Guid>> changedList)
        {
            throw NoConverter("Importing");
        }

        /// <summary>
        /// A new empty dictionary file, made by DorbeVo.DataDictionary's DataDictionaryFile (found by name: that layer
        /// builds on this one), which seeds the first version itself; null and the reason when it fails.
        /// </summary>
        public static IDisposable Create(string fileName, string versionName, ref string errorMessage)
        {
            try
            {
                Activator.CreateInstance(Type.GetType("DorbeVo.DataDictionary.DataDictionaryFile, DorbeVo.DataDictionary", true), fileName);
                return new Win32Dictionary(fileName);
            }
            catch (Exception e)
            {
                errorMessage = "Creating " + fileName + ": " + (e.InnerException ?? e).Message;
                return null;
            }
        }

        public void Dispose()
        {
        }

        public bool CreateConversionProgram()
        {
            throw NoConverter("A conversion program");
        }

        public bool ImportFromText(string textFile, Guid user, ref string errorMessage)
        {
            throw NoConverter("Importing " + textFile);
        }

        public bool ExportToText(string destination, bool quiet, ref string errorMessage)
        {
            throw NoConverter("Exporting to " + destination);
        }
    }
}
