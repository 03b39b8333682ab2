/*
 * An ApplicationException subclass whose three constructors pass their arguments straight to the
 * base.
 */
using System;
using System.Security.Permissions;

namespace DorbeVo.DataDictionary
{
	public class DataDictionaryException : ApplicationException
	{
		/// <summary>
		/// Keeps the causing exception as InnerException so the original failure stays visible.
		/// </summary>
		public DataDictionaryException(string message, Exception innerException) : base(message, innerException)
        {
		}
		public DataDictionaryException(string message) : base(message)
        {
		}
		public DataDictionaryException()
        {
		}
	}
}
