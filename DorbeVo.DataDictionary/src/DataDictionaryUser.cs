using System;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// A user of a dictionary opened through the service for the design side: it holds the
	/// shared dictionary until it is closed, and the service closes the dictionary when its last
	/// user has gone.
	/// </summary>
	public class DataDictionaryUser : IDictionaryUser, IDataDictionaryUser
	{
		private DDDataDictionary dictionary;

		public event EventHandler DataDictionaryUserClosed;

		public DataDictionaryUser(string fileName, bool readOnly)
		{
			dictionary = DataDictionaryService.OpenDictionary(this, fileName, readOnly);
		}

		public IDataDictionary DataDictionary
		{
			get { return dictionary; }
		}

		public bool IsOpen
		{
			get { return dictionary != null; }
		}

		public void Close()
		{
			if (dictionary == null)
				return;
			dictionary = null;
			if (DataDictionaryUserClosed != null)
				DataDictionaryUserClosed(this, EventArgs.Empty);
		}
	}
}
