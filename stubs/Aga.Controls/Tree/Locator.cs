// Stand-in for Aga.Controls (TreeViewAdv library): a search box over a TreeViewAdv; typing
// selects the first shown row whose text starts with (InString: contains) the typed text.
using System;
using System.Windows.Forms;

namespace Aga.Controls.Tree
{
    public class Locator : Control
    {
        private readonly TextBox _box;

        public bool InString { get; set; }

        public TreeViewAdv TreeToSearch { get; set; }

        public Locator()
        {
            _box = new TextBox();
            _box.Dock = DockStyle.Fill;
            _box.TextChanged += Box_TextChanged;
            Controls.Add(_box);
        }

        private void Box_TextChanged(object sender, EventArgs e)
        {
            string wanted = _box.Text;
            if (TreeToSearch == null || wanted.Length == 0)
                return;
            foreach (TreeNodeAdv node in TreeToSearch.VisibleNodes())
            {
                string text = TreeToSearch.GetNodeText(node);
                bool found = InString
                    ? text.IndexOf(wanted, StringComparison.CurrentCultureIgnoreCase) >= 0
                    : text.StartsWith(wanted, StringComparison.CurrentCultureIgnoreCase);
                if (found)
                {
                    TreeToSearch.SelectedNode = node;
                    return;
                }
            }
        }
    }
}
