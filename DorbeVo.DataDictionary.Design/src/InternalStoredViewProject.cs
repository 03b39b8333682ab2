/*
 * Stores a view project in serializable form: each projected column becomes its Guid id, and each
 * join becomes a StoredViewJoin. A StoredViewJoin holds one of these for its own nested columns
 * and joins. StoredView and StoredViewJoin pass their ProjectedColumns and Joins properties
 * through to it.
 */
using System;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Provides services for being either a stored view or a storedViewJoin
    /// </summary>
    /// <remarks>
    /// Due to shortcomings in deserialization, the inheritance chain must be broken
    /// and all logic for these two classes supplied here.
    /// </remarks>
    [Serializable]
    internal class InternalStoredViewProject
    {
        /// <summary>
        /// Kept out of serialization, so after deserializing it stays null until the ViewProject
        /// setter supplies the live project.
        /// </summary>
        [NonSerialized]
        private IViewProject viewProject;

        internal IViewProject ViewProject
        {
            private get { return viewProject; }
            set 
            {
                // Write-once: after the first non-null value, later assignments are ignored.
                if (viewProject == null)
                {
                    viewProject = value;
                }
            }
        }
        Guid[] _ProjectedColumns;

        StoredViewJoin[] _Joins;

        /// <summary>
        /// Leaves both arrays null, and deserialization fills them through the public setters.
        /// </summary>
        public InternalStoredViewProject()
        {
        }

        public InternalStoredViewProject(IViewProject viewProject)
        {
            this.viewProject = viewProject;
            var list = new System.Collections.Generic.List<Guid>();
            foreach (var c in this.viewProject.ProjectedColumns)
            {
                list.Add(c.Id);
            }
            _ProjectedColumns = list.ToArray();
            {
                var list2 = new System.Collections.Generic.List<StoredViewJoin>();
                StoredViewJoin storedView = null;
                foreach (var j in this.viewProject.Joins)
                {
                    // Every join must be a ViewJoinByTable or a ViewJoinByKey, because any other
                    // join goes to the ViewJoinByKey cast.
                    if (j is IViewJoinByTable)
                        storedView = new StoredViewJoin((ViewJoinByTable)j);
                    else
                        storedView = new StoredViewJoin((ViewJoinByKey)j);
                    list2.Add(storedView);

                }
                _Joins = list2.ToArray();
            }
        }

        public Guid[] ProjectedColumns
        {
            get { return _ProjectedColumns; }
            set { _ProjectedColumns = value; }
        }

        public StoredViewJoin[] Joins
        {
            get { return _Joins; }
            set { _Joins = value; }
        }
    }
}
