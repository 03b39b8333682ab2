using System;

namespace Clarion.Driver
{
	/// <summary>  
	/// This exception is thrown when the file driver does not support the File I/O op code eClaOp
	/// </summary>
	public class UnsupportedFileDriverFunctionEx : InvalidOperationException
	{
		private eClaOp m_op;
		/// <summary>
		/// The op code is kept so Message can name the operation that was refused.
		/// </summary>
		public UnsupportedFileDriverFunctionEx(eClaOp op) 
		{
			m_op=op;
		}

		public override String Message
		{
			get
			{
				// Message is built from the op code alone; no base message is passed to the base
				// constructor.
				return string.Format("Unsupported File Driver Function \'{0}\'", m_op.ToString());
			}
		}
	}

}
