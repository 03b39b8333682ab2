#region Using directives
using System;
using System.Data;
using ICSharpCode.Core;
using Clarion;
#endregion

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// This exception is thrown when an ancient dictionary is opened.
	/// </summary>
	public class VeryOldVersionException : DataDictionaryFileException
	{
		#region --> Constructor

		/// <summary>
		/// The resource text is formatted with the file name as its only argument.
		/// </summary>
		public VeryOldVersionException(string fileName) :
			base(fileName, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Exception.VeryOldVersion")
				, fileName))
		{
		}

		#endregion
	}

	/// <summary>
	/// This exception is thrown when the dictionary to be opened is not
	/// up to date.
	/// </summary>
	public class OldVersionException : DataDictionaryFileException
	{
		#region Fields

		private string oldVersion;
		private int fileVer = new int();
		private int structVer = new int();

		#endregion

		#region --> Constructor

		/// <summary>
		/// Unlike the other exceptions here, this one can only be created from within the assembly
		/// or by derived classes.
		/// </summary>
		protected internal OldVersionException(string fileName, string version, int fileVersion, int structure) :
			base(fileName, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Exception.OldVersion")
				, fileName))
		{
			// The version string and the two numbers are kept as given, so a caller can report
			// exactly what the file held.
			oldVersion = version;
			fileVer = fileVersion;
			structVer = structure;
		}

		#endregion

		#region --> Properties

		/// <summary>
		/// Get the file version.
		/// </summary>
		public int FileVersion
		{
			get { return fileVer; }
		}

		/// <summary>
		/// Get the version number string.
		/// </summary>
		public string Version
		{
			get { return oldVersion; }
		}

		/// <summary>
		/// Get the structure version.
		/// </summary>
		public int StructureVersion
		{
			get { return structVer; }
		}

		#endregion
	}

	/// <summary>
	/// This exception is thrown when the dictionary to be opened was
	/// written by a newer version.
	/// </summary>
	public class NewerVersionException : DataDictionaryFileException
	{
		#region Fields

		private int version = new int();
		private int subVersion = new int();
		private int revision = new int();

		#endregion

		#region --> Constructor

		/// <summary>
		/// The resource text receives the file name followed by the version, sub-version and
		/// revision, in that order.
		/// </summary>
		internal NewerVersionException(string fileName, int version, int subVersion, int revision) :
			base(fileName, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Exception.NewerVersion")
				, fileName, version, subVersion, revision))
		{
			this.version = version;
			this.subVersion = subVersion;
			this.revision = revision;
		}

		#endregion

		#region --> Properties

		public int NewVersion
		{
			get { return this.version; }
		}

		public int NewSubVersion
		{
			get { return this.subVersion; }
		}

		public int NewRevision
		{
			get { return this.revision; }
		}

		#endregion
	}

	/// <summary>
	/// This exception is thrown when an attempt is made to use
	/// a <c>DataDictionaryFile</c> which is not initialized.
	/// </summary>
	public class NotReadyException : DataDictionaryFileException
	{
		#region --> Constructor

		/// <summary>
		/// Uses the standard "not initialized" resource text, with no file name formatted into it.
		/// </summary>
		public NotReadyException(string fileName) :
			base(fileName, ResourceService.GetString("DorbeVo.DataDictionary.Exception.NotInitialized"))
		{
		}

		/// <summary>
		/// Lets the caller give its own message in place of the standard resource text.
		/// </summary>
		public NotReadyException(string fileName, string message) :
			base(fileName, message)
		{
		}

		#endregion
	}
}
