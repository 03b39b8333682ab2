/*
 * Keeps the ordered child controls of one container and maintains each child's Parent link. Add
 * and Insert set the link to the owning container, and removal (through the OnRemove hook) clears
 * it. Assigning through the indexer stores a control without setting its Parent. OnValidate
 * rejects anything that is not an IClaControl.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Clarion.Controls 
{
    public class ClaControlCollection : System.Collections.CollectionBase
    {
        private IClaControlContainer m_Parent;

        public ClaControlCollection(IClaControlContainer parent)
        {
            this.m_Parent = parent;
        }

        public IClaControl this[int index]
        {
            get { return ((IClaControl)List[index]); }
            set { List[index] = value; }
        }

        public int Add(IClaControl value)
        {
            value.Parent = m_Parent;
            return (List.Add(value));
        }

        public int IndexOf(IClaControl value)
        {
            return (List.IndexOf(value));
        }

        public void Insert(int index, IClaControl value)
        {
            value.Parent = m_Parent;
            List.Insert(index, value);
        }

        public void Remove(IClaControl value)
        {
            List.Remove(value);
        }

        protected override void OnRemove(int index, Object value)
        {
            ((IClaControl)value).Parent = null;
        }

        public Boolean Contains(IClaControl value)
        {
            return (List.Contains(value));
        }

        protected override void OnValidate(Object value)
        {
            base.OnValidate(value);
            if (value is IClaControl == false)
            {
                throw new ArgumentException("value must be of type IClaControl" + value.ToString());
            }
        }

        /// <summary>
        /// Depth-first search in list order. Each control's own ID is checked before its contents
        /// are searched, so the first match wins. The result is null when nothing matches.
        /// </summary>
        public IClaControl FindByID(int nID)
        {

            foreach (IClaControl ctrl in this)
            {
                if (ctrl.ControlID == nID)
                    return ctrl;

                // if the control is a container, search inside as well
                if (ctrl is IClaControlContainer)
                {
                    IClaControl ctrlSub = ((IClaControlContainer)ctrl).FindByID(nID);
                    if (ctrlSub != null)
                        return ctrlSub;
                }
            }

            return null;
        }
    }
}
