/*
 * Declares an empty Helper class with only a parameterless constructor.
 */
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Gui;
using ICSharpCode.SharpDevelop.Project;
using DorbeVo.Ide.Core;

namespace Clarion.ASL
{
    public class Helper
    {
        public Helper()
        {
        } 
    }
}
