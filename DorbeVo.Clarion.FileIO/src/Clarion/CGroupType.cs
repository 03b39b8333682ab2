using System;

namespace Clarion
{
    public class CGroupType
    {
        /// <summary>
        /// Assembly-qualified type name built from the revision constants, so it must change with
        /// them. The procedures assembly is built without a strong name, so the name carries no
        /// public key token.
        /// </summary>
        public const string Description = "Clarion.CGroupTypeDescriptionProvider,DorbeVo.Clarion.Runtime.Procedures, Version=" + RevisionClass.NetVersion + "." + RevisionClass.NetBuild + "." + RevisionClass.Revision + ", Culture=neutral, PublicKeyToken=" + "null";
    }
}
