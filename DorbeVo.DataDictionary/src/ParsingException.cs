using System;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// Clarion declaration text that cannot be read: the message, and the line (and column) of
	/// the text where reading stopped.
	/// </summary>
	public class ParsingException : Exception
	{
		private int line;
		private int column;

		public ParsingException(string message, int line)
			: this(message, line, 0)
		{
		}

		public ParsingException(string message, int line, int column)
			: base(message)
		{
			this.line = line;
			this.column = column;
		}

		public int Line
		{
			get { return line; }
		}

		public int Column
		{
			get { return column; }
		}
	}
}
