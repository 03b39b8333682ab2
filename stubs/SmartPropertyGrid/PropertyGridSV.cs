// Stands in for VisualHint SmartPropertyGrid (PropertyGridSV), the property grid of the column
// editor dialog: the framework's PropertyGrid with the one setting the dialog makes.
namespace VisualHint.SmartPropertyGrid
{
    public class PropertyGridSV : System.Windows.Forms.PropertyGrid
    {
        /// <summary>Whether the verbs (commands) of the selected object are shown under the grid.</summary>
        public bool VerbsVisibility
        {
            get { return CommandsVisibleIfAvailable; }
            set { CommandsVisibleIfAvailable = value; }
        }
    }
}
