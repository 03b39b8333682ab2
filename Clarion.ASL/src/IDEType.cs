/*
 * COM-visible, serializable list of IDE editions, numbered from zero in declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace Clarion.ASL
{
	[ComVisible(true)]
	[Serializable]
	public enum IDEType
	{
		Compilers,
		Professional,
		Enterprise,
		ReportWriter,
		CW
	}
}
