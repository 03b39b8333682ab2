/*
 * Supplies a tree for picking a field's parent. The root lists one node per procedure view
 * provider, then Global Data and Local Data nodes when those collections are non-empty. A template
 * node expands to its view, a view to its joins, and a join to its nested joins. Children are
 * produced lazily on each request from the provider given at construction.
 */
using System;
using System.Collections.Generic;
using Aga.Controls.Tree;

namespace DorbeVo.DataDictionary.Design
{
    class SelectFieldParentTreeModel : DCTBaseTreeModel, ITreeModel
    {
        private IProcedureDataProvider _Procedure = null;
        private IApplicationDataProvider _Application = null;

        /// <summary>
        /// Chains to the application constructor, so both fields refer to the same object.
        /// </summary>
        public SelectFieldParentTreeModel(IProcedureDataProvider procedure)
            : this((IApplicationDataProvider)procedure)
        {
            _Procedure = procedure;
        }

        public SelectFieldParentTreeModel(IApplicationDataProvider application)
            : base(application.DataDictionary)
        {
            _Application = application;
        }

        #region ITreeModel Members

        public System.Collections.IEnumerable GetChildren(TreePath treePath)
        {
            if (treePath.IsEmpty())
            {
                // Application-only models skip the template and Local Data nodes.
                if (_Procedure != null)
                {
                    foreach (IViewProvider vp in _Procedure.ViewProviders)
                    {
                        yield return new TemplateDataString(vp);
                    }
                }

                // Example: two view providers, no global data and three locals yield two template
                // nodes and then Local Data.
                if (_Application != null && _Application.GlobalData.Count > 0)
                {
                    yield return new GlobalDataString(_Application);
                }

                if (_Procedure != null && _Procedure.LocalData.Count > 0)
                {
                    yield return new LocalDataString(_Procedure);
                }
                yield break;
            }

            // Each branch ends with yield break; a node that matches none of them, such as Global
            // or Local Data, gets no children.
            if (treePath.LastNode is TemplateDataString)
            {
                IViewProvider vp = ((TemplateDataString)treePath.LastNode).ViewProvider;
                yield return vp.View;
                yield break;
            }

            if (treePath.LastNode is IView)
            {
                foreach (IViewJoin join in ((IView)treePath.LastNode).Joins)
                {
                    yield return join;
                }
                yield break;
            }

            if (treePath.LastNode is IViewJoin)
            {
                foreach (IViewJoin join in ((IViewJoin)treePath.LastNode).Joins)
                {
                    yield return join;
                }
                yield break;
            }
        }

        public bool IsLeaf(TreePath treePath)
        {
            // Only joins can be leaves, and only when their Joins sequence is empty; the loop
            // returns false on its first element.
            if (treePath.LastNode is IViewJoin)
            {
                foreach (IViewJoin join in ((IViewJoin)treePath.LastNode).Joins)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public event EventHandler<TreeModelEventArgs> NodesChanged;

        public event EventHandler<TreeModelEventArgs> NodesInserted;

        public event EventHandler<TreeModelEventArgs> NodesRemoved;

        public event EventHandler<TreePathEventArgs> StructureChanged;

        #endregion        
    }
}
