/*
 * In-place editors that a List control lays over a cell: a text entry and a combo box, each
 * editing one property of a row object. BeginEdit parents the editor to the list, fits it into the
 * cell rectangle, focuses it and loads the property's value. Enter, Tab and Shift+Tab end the edit
 * and commit it, while Escape ends it without a commit. Leaving the editor, either through EndEdit
 * moving focus to the list or by a click elsewhere, runs Validating, which writes the value when
 * committing and lets EditEnd handlers cancel, and then Validated, which hides the editor and
 * raises EditEnd with before set to false.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Clarion.Windows.Forms
{
    /// <summary>
    /// Text editor built on Entry; it reads and writes through a PropertyDescriptor and converts
    /// with Convert.ChangeType.
    /// </summary>
    internal class ListTextBox : Entry, IListEditControl
    {
        #region Member Variables

        List m_ownerListControl;
        /// <summary>
        /// True from a BeginEdit that got focus until OnValidated; EndEdit does nothing while it is
        /// false.
        /// </summary>
        bool m_editMode;
        /// <summary>
        /// Decides whether leaving the editor writes the value; Escape clears it through
        /// EndEdit(false).
        /// </summary>
        bool m_commit;
        /// <summary>
        /// Passed to EditEnd handlers; it is reset to MouseClick at each edit, so leaving by a
        /// click reports that reason because no key set another.
        /// </summary>
        EndEditReason m_endEditReason;
        object m_editingObject;
        PropertyDescriptor m_propDesc;

        #endregion
        #region Initialization

        public ListTextBox(List ownerListControl)
        {
            // Borderless and hidden until an edit starts, so it blends into the cell it covers.
            BorderStyle = BorderStyle.None;
            m_ownerListControl = ownerListControl;
            m_editMode = false;
            m_commit = false;
            m_endEditReason = EndEditReason.MouseClick;
            Visible = false;
            Size = DefaultSize;
            m_editingObject = null;
            m_propDesc = null;
        }

        #endregion
        #region Editing Methods

        public void BeginEdit(Rectangle rect, object editingObject, BaseDataListColumn listColumn)
        {
            // A null row object starts no edit and leaves the editor hidden.
            if (editingObject != null)
            {
                Parent = m_ownerListControl;
                // Centers the editor vertically and insets it 3 pixels on the left and 1 on the
                // right. Example: a cell at X 10, Y 20, width 100 and height 24, with an editor 20
                // high, gives X 13, Y 22 and width 96.
                rect.Y = rect.Y + ((rect.Height - Height) / 2);
                rect.Width = rect.Width - 4;
                rect.X = rect.X + 3;
                Bounds = rect;
                BackColor = SystemColors.Window;
                Text = String.Empty;
                Visible = true;

                // The editing state is set only when focus is obtained; otherwise the editor is
                // unparented and hidden again.
                if (Focus())
                {
                    m_editingObject = editingObject;
                    // The column's DataPropertyName picks the property; a missing property throws
                    // InvalidOperationException while the editor is already shown.
                    m_propDesc = TypeDescriptor.GetProperties(editingObject)[listColumn.DataPropertyName];
                    if (m_propDesc == null)
                        throw new InvalidOperationException();
                    Value = m_propDesc.GetValue(m_editingObject);
                    // Selecting all lets the first keystroke replace the loaded value.
                    SelectAll();
                    m_editMode = true;
                    m_commit = true;
                    m_endEditReason = EndEditReason.MouseClick;
                }
                else
                {
                    Parent = null;
                    Visible = false;
                }
            }
        }

        /// <summary>
        /// Returns true when no edit is active or the edit ended. It returns false when conversion
        /// threw FormatException or an EditEnd handler cancelled, and the editor then stays open
        /// with focus. Only FormatException is caught.
        /// </summary>
        public bool EndEdit(bool commit)
        {
            bool retVal = true;
            if (m_editMode)
            {
                try
                {
                    m_commit = commit;
                    if (m_commit)
                        m_propDesc.SetValue(m_editingObject, Convert.ChangeType(Value, m_propDesc.PropertyType));
                    // This is the before notification; a handler that sets Cancel keeps the edit
                    // open.
                    if (OnEditEnd(m_commit, true, m_endEditReason))
                        retVal = false;
                    else
                        m_ownerListControl.Focus();
                }
                catch (FormatException)
                {
                    retVal = false;
                }
            }
            return retVal;
        }

        public bool InEditMode
        {
            get
            {
                return m_editMode;
            }
        }
        #endregion
        #region Events

        /// <summary>
        /// Static key into the control's Events list; each instance still keeps its own handlers.
        /// </summary>
        static object s_editEndEvent = new object();
        public event EndEditEventHandler EditEnd
        {
            add
            {
                Events.AddHandler(s_editEndEvent, value);
            }

            remove
            {
                Events.RemoveHandler(s_editEndEvent, value);
            }
        }

        #endregion
        #region Event Processing

        protected bool OnEditEnd(bool commit, bool before, EndEditReason endEditReason)
        {
            bool retVal = false;
            // Returns the handlers' Cancel, or false when no handler is subscribed.
            EndEditEventHandler endEditHandler = Events[s_editEndEvent] as EndEditEventHandler;
            if (endEditHandler != null)
            {
                EndEditEventArgs endEditArgs = new EndEditEventArgs(commit, before, endEditReason);
                endEditHandler(this, endEditArgs);
                retVal = endEditArgs.Cancel;
            }
            return retVal;
        }

        /// <summary>
        /// Runs whenever focus leaves, including after EndEdit moved it to the list. A value that
        /// fails conversion cancels validation so focus stays in the editor; otherwise the EditEnd
        /// handlers decide through Cancel.
        /// </summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            if (m_commit)
            {
                try
                {
                    m_propDesc.SetValue(m_editingObject, Convert.ChangeType(Value, m_propDesc.PropertyType));
                }
                catch (FormatException)
                {
                    e.Cancel = true;
                    return;
                }
            }
            e.Cancel = OnEditEnd(m_commit, true, m_endEditReason);
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            // Teardown happens before the final notification, so handlers see the editor hidden
            // and InEditMode false; the Cancel of this after notification is not read.
            Visible = false;
            Parent = null;
            m_editMode = false;
            OnEditEnd(m_commit, false, m_endEditReason);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The reason is stored before EndEdit runs, so the EditEnd handlers, including those
            // raised from Validating, receive it; base handling runs for every key afterwards.
            switch (e.KeyData)
            {
                case Keys.Enter:
                    m_endEditReason = EndEditReason.Enter;
                    EndEdit(true);
                    break;
                case Keys.Escape:
                    m_endEditReason = EndEditReason.Escape;
                    EndEdit(false);
                    break;
                case Keys.Tab:
                    m_endEditReason = EndEditReason.Tab;
                    EndEdit(true);
                    break;
                case Keys.Tab | Keys.Shift:
                    m_endEditReason = EndEditReason.ShiftTab;
                    EndEdit(true);
                    break;
                default:
                    break;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Returning false for Tab and Shift+Tab keeps the form from using them to move focus, so
        /// they reach OnKeyDown and end the edit.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Tab:
                case Keys.Tab | Keys.Shift:
                    return false;
                default:
                    return base.ProcessDialogKey(keyData);
            }
        }
        #endregion
        #region IListEditControl Members

        /// <summary>
        /// The explicit interface members map the interface's Left and Top onto the control's own
        /// position.
        /// </summary>
        int IListEditControl.Left
        {
            get
            {
                return Left;
            }
            set
            {
                Left = value;
            }
        }

        int IListEditControl.Top
        {
            get
            {
                return Top;
            }
            set
            {
                Top = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Combo box editor; it moves the value through a Binding on SelectedValue instead of a
    /// PropertyDescriptor.
    /// </summary>
    internal class ListComboBox : ComboBox, IListEditControl
    {
        #region Member Variables

        List m_ownerListControl;
        bool m_editMode;
        bool m_commit;
        /// <summary>
        /// Binding for the current edit only; it is null outside an edit.
        /// </summary>
        Binding m_editBinding;
        EndEditReason m_endEditReason;

        #endregion
        #region Initialization

        public ListComboBox(List ownerListControl)
        {
            m_ownerListControl = ownerListControl;
            m_editMode = false;
            m_editBinding = null;
            m_commit = false;
            m_endEditReason = EndEditReason.MouseClick;
            Visible = false;
            Size = DefaultSize;
        }
        #endregion
        #region Editing Methods
        public void BeginEdit(Rectangle rect, object editingObject, BaseDataListColumn listColumn)
        {
            // Uses the same placement as the text editor: centered vertically and inset 3 pixels
            // on the left and 1 on the right.
            Parent = m_ownerListControl;
            rect.Y = rect.Y + ((rect.Height - Height) / 2);
            rect.Width = rect.Width - 4;
            rect.X = rect.X + 3;
            Bounds = rect;
            BackColor = SystemColors.Window;
            Text = String.Empty;
            Visible = true;

            if (Focus())
            {
                // The binding is created per edit and removed in OnValidated, so each edit binds
                // to its own row. It writes only through WriteValue: a removed binding still
                // handles the combo box's Validating under Mono and wrote later edits to its row.
                m_editBinding = DataBindings.Add("SelectedValue", editingObject, listColumn.DataPropertyName, false, DataSourceUpdateMode.Never);
                // Reads the row's current value into SelectedValue before the user changes
                // anything.
                m_editBinding.ReadValue();
                SelectAll();
                m_editMode = true;
                m_commit = true;
                m_endEditReason = EndEditReason.MouseClick;
            }
            else
            {
                Parent = null;
                Visible = false;
            }
        }

        /// <summary>
        /// Same contract as the text editor's EndEdit: when committing, WriteValue pushes
        /// SelectedValue into the row property, and a FormatException or a cancelling handler makes
        /// it return false.
        /// </summary>
        public bool EndEdit(bool commit)
        {
            bool retVal = true;
            if (m_editMode)
            {
                try
                {
                    m_commit = commit;
                    if (m_commit)
                        m_editBinding.WriteValue();
                    if (OnEditEnd(m_commit, true, m_endEditReason))
                        retVal = false;
                    else
                        m_ownerListControl.Focus();
                }
                catch (FormatException)
                {
                    retVal = false;
                }
            }
            return retVal;
        }

        public bool InEditMode
        {
            get
            {
                return m_editMode;
            }
        }

        /// <summary>
        /// Always returns the empty string and discards any assigned value.
        /// </summary>
        public string Picture
        {
            get
            {
                return String.Empty;
            }

            set
            {
            }
        }

        #endregion
        #region Events

        static object s_editEndEvent = new object();
        public event EndEditEventHandler EditEnd
        {
            add
            {
                Events.AddHandler(s_editEndEvent, value);
            }

            remove
            {
                Events.RemoveHandler(s_editEndEvent, value);
            }
        }

        #endregion
        #region Event Processing

        protected bool OnEditEnd(bool commit, bool before, EndEditReason endEditReason)
        {
            bool retVal = false;
            EndEditEventHandler endEditHandler = Events[s_editEndEvent] as EndEditEventHandler;
            if (endEditHandler != null)
            {
                EndEditEventArgs endEditArgs = new EndEditEventArgs(commit, before, endEditReason);
                endEditHandler(this, endEditArgs);
                retVal = endEditArgs.Cancel;
            }
            return retVal;
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);

            // Writes through the binding only when committing, then lets the EditEnd handlers
            // cancel.
            if (m_commit)
                m_editBinding.WriteValue();
            e.Cancel = OnEditEnd(m_commit, true, m_endEditReason);
        }

        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            // Removing the binding here ends its link to the row before the next BeginEdit creates
            // a new one.
            DataBindings.Remove(m_editBinding);
            m_editBinding = null;
            Visible = false;
            Parent = null;
            m_editMode = false;
            OnEditEnd(m_commit, false, m_endEditReason);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Same key handling as the text editor: the reason is recorded before EndEdit runs.
            switch (e.KeyData)
            {
                case Keys.Enter:
                    m_endEditReason = EndEditReason.Enter;
                    EndEdit(true);
                    break;
                case Keys.Escape:
                    m_endEditReason = EndEditReason.Escape;
                    EndEdit(false);
                    break;
                case Keys.Tab:
                    m_endEditReason = EndEditReason.Tab;
                    EndEdit(true);
                    break;
                case Keys.Tab | Keys.Shift:
                    m_endEditReason = EndEditReason.ShiftTab;
                    EndEdit(true);
                    break;
                default:
                    break;
            }
            base.OnKeyDown(e);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Keeps Tab and Shift+Tab out of dialog navigation so that OnKeyDown receives them.
            switch (keyData)
            {
                case Keys.Tab:
                case Keys.Tab | Keys.Shift:
                    return false;
                default:
                    return base.ProcessDialogKey(keyData);
            }
        }

        #endregion
        #region IListEditControl Members

        /// <summary>
        /// Maps the interface's position members onto Control.Left and Control.Top.
        /// </summary>
        int IListEditControl.Left
        {
            get
            {
                return Left;
            }
            set
            {
                Left = value;
            }
        }

        int IListEditControl.Top
        {
            get
            {
                return Top;
            }
            set
            {
                Top = value;
            }
        }
        #endregion
    }
}
