/*
 * Holds an assembly-qualified type name for a description provider as a string constant.
 */
using System;

namespace Clarion
{
	public class CGroupType
	{
		public const string Description="Clarion.CGroupTypeDescriptionProvider,DorbeVo.Clarion.Runtime.Procedures, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=4aca31c24e330653";
	}
}
