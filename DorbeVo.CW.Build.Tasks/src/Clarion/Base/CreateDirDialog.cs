/*
 * Builds a Windows Forms dialog from an embedded XML form definition. It fills the "text" control
 * with a localized message formatted around the given directory and widens the form to fit that
 * control. The Always property exposes the state of its check box.
 */
using System.Reflection;
using System.Windows.Forms;
using ICSharpCode.SharpDevelop.Gui.XmlForms;
using ICSharpCode.Core;
namespace Clarion.Base
{
	public class CreateDirDialog : BaseSharpDevelopForm
	{
		public CreateDirDialog(string dir, string baseNameSpace)
		{
			// The resource name is built from baseNameSpace, so callers must pass the namespace
			// under which Resources.CreateDir.xfrm is embedded in the executing assembly.
			SetupFromXmlStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(baseNameSpace + ".Resources.CreateDir.xfrm"));
			string temp = ResourceService.GetString("CW.CreateDir.Redirection.Text");
			ControlDictionary["text"].Text = string.Format(temp, dir);
			Width = ControlDictionary["text"].Width + 20;
		}
		
		public bool Always
		{
			get
			{
				return ((CheckBox)ControlDictionary["alwaysCheckBox"]).Checked;
			}
		}
	}
}
