using System;
using Clarion;
using Clarion.RTL;

namespace Clarion
{
	public class Public
	{
		/// <summary>
		/// Strong name key Used to sign the clarion assemblies globally
		/// </summary>
		public readonly static Byte[] clarionKey = 
			new Byte[160];

		/// <summary>
		/// Strong name key Used to sign the Clarion/cla$ client assemblies globally
		/// </summary>
		public readonly static Byte[] clarionclKey = 
			new Byte[160];

		/// <summary>
		/// Strong name key Used to sign the Clarion/cla$ client DEVELOPMENT assemblies globally
		/// </summary>
		public readonly static Byte[] clarioncldevKey = 
			new Byte[160];

	}
}
