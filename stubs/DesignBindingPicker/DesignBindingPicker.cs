// Stands in for the forms designer's data binding picker (DesignBinding, DesignBindingPicker),
// which the framework keeps internal: a drop-down tree of the data source's members from which
// the property editors of the List control pick a data member or a field.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Clarion.Windows.Forms.Design
{
    /// <summary>A data source and a member path in it ("Orders" or "Orders.Id").</summary>
    internal class DesignBinding
    {
        private object m_dataSource;
        private string m_dataMember;

        public DesignBinding(object dataSource, string dataMember)
        {
            m_dataSource = dataSource;
            m_dataMember = dataMember ?? string.Empty;
        }

        public object DataSource
        {
            get { return m_dataSource; }
        }

        public string DataMember
        {
            get { return m_dataMember; }
        }

        /// <summary>The last part of the member path: the field.</summary>
        public string DataField
        {
            get
            {
                int dot = m_dataMember.LastIndexOf('.');
                return dot < 0 ? m_dataMember : m_dataMember.Substring(dot + 1);
            }
        }
    }

    internal class DesignBindingPicker
    {
        private TreeView m_tree;
        private IWindowsFormsEditorService m_editorService;
        private DesignBinding m_selected;

        /// <summary>
        /// Shows the members of rootDataSource (below rootDataMember) in a drop-down and returns
        /// the one clicked, or null when the drop-down is closed without a choice. With
        /// selectListMembers only members that are lists are offered (a data member); without,
        /// the fields of the list's items.
        /// </summary>
        public DesignBinding Pick(ITypeDescriptorContext context, IServiceProvider provider, bool showDataSources, bool showDataMembers,
            bool selectListMembers, object rootDataSource, string rootDataMember, DesignBinding initialSelection)
        {
            m_editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (m_editorService == null || rootDataSource == null)
                return null;

            m_tree = new TreeView();
            m_tree.BorderStyle = BorderStyle.None;
            m_tree.Height = 200;
            m_tree.Nodes.Add(new TreeNode("(none)") { Tag = string.Empty });
            string prefix = string.IsNullOrEmpty(rootDataMember) ? string.Empty : rootDataMember + ".";
            foreach (PropertyDescriptor prop in DataMemberFieldConverter.GetItemProperties(rootDataSource, rootDataMember))
            {
                bool isList = typeof(IList).IsAssignableFrom(prop.PropertyType) || typeof(IListSource).IsAssignableFrom(prop.PropertyType);
                if (selectListMembers != isList || (!showDataMembers && isList))
                    continue;
                TreeNode node = new TreeNode(prop.Name);
                node.Tag = prefix + prop.Name;
                m_tree.Nodes.Add(node);
                if (initialSelection != null && initialSelection.DataMember == (string)node.Tag)
                    m_tree.SelectedNode = node;
            }

            m_selected = null;
            m_tree.NodeMouseClick += TreeNodeClicked;
            try
            {
                m_editorService.DropDownControl(m_tree);
            }
            finally
            {
                m_tree.NodeMouseClick -= TreeNodeClicked;
                m_tree.Dispose();
            }
            return m_selected;
        }

        private void TreeNodeClicked(object sender, TreeNodeMouseClickEventArgs e)
        {
            m_selected = new DesignBinding(null, (string)e.Node.Tag);
            m_editorService.CloseDropDown();
        }
    }
}
