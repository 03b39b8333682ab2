// Stands in for the IDE's forms designer host: a design surface holding a form with a List
// control. Its menu carries the List designer's commands (Edit columns..., the Allow... toggles, the
// style editors) and the List's component editor (Ctrl+E), as the IDE offers them, and a cancelled
// designer transaction is undone, as the IDE's undo engine does. An action list's GetService answers
// from its component's site, and a property grid announces the values it sets, as the IDE's framework
// does (Mono's do not: the host patches them). "--edit-columns" opens the column editor dialog at start.
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Clarion.Windows.Forms;
using Clarion.Windows.Forms.Design;

namespace FormsDesignerHost
{
    /// <summary>The host's dialog service: the designer's dialogs open over the host window.</summary>
    class UIService : IUIService
    {
        public IWin32Window Owner;

        public IDictionary Styles { get { return new Hashtable(); } }
        public bool CanShowComponentEditor(object component) { return false; }
        public IWin32Window GetDialogOwnerWindow() { return Owner; }
        public void SetUIDirty() { }
        public bool ShowComponentEditor(object component, IWin32Window parent) { return false; }
        public DialogResult ShowDialog(Form form) { return form.ShowDialog(Owner); }
        public void ShowError(string message) { MessageBox.Show(Owner, message); }
        public void ShowError(Exception ex) { MessageBox.Show(Owner, ex.Message); }
        public void ShowError(Exception ex, string message) { MessageBox.Show(Owner, message); }
        public void ShowMessage(string message) { MessageBox.Show(Owner, message); }
        public void ShowMessage(string message, string caption) { MessageBox.Show(Owner, message, caption); }
        public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) { return MessageBox.Show(Owner, message, caption, buttons); }
        public bool ShowToolWindow(Guid toolWindow) { return false; }
    }

    /// <summary>The host's undo of a cancelled transaction: each member announced as changing inside
    /// a transaction has its state recorded before its first change, and put back when the outermost
    /// transaction is cancelled. A collection is recorded with its items and the collections of the
    /// same kind those items hold, so columns added, removed or moved inside groups go back too.</summary>
    public class TransactionUndo
    {
        readonly System.Collections.Generic.List<MethodInvoker> restore = new System.Collections.Generic.List<MethodInvoker>();
        readonly System.Collections.Generic.HashSet<object> recorded = new System.Collections.Generic.HashSet<object>();

        public TransactionUndo(IDesignerHost host, IComponentChangeService changes)
        {
            changes.ComponentChanging += delegate(object sender, ComponentChangingEventArgs e)
            {
                PropertyDescriptor property = e.Member as PropertyDescriptor;
                if (host.InTransaction && property != null && recorded.Add(Tuple.Create(e.Component, property.Name)))
                    Record(e.Component, property);
            };
            host.TransactionClosed += delegate(object sender, DesignerTransactionCloseEventArgs e)
            {
                if (host.InTransaction)
                    return;
                if (!e.TransactionCommitted)
                    foreach (MethodInvoker undo in restore)
                        undo();
                restore.Clear();
                recorded.Clear();
            };
        }

        void Record(object component, PropertyDescriptor property)
        {
            object value = property.GetValue(component);
            IList list = value as IList;
            if (list != null)
                RecordList(list);
            else
                restore.Add(delegate { property.SetValue(component, value); });
        }

        void RecordList(IList list)
        {
            object[] items = new object[list.Count];
            list.CopyTo(items, 0);
            restore.Add(delegate
            {
                list.Clear();
                foreach (object item in items)
                    list.Add(item);
            });
            foreach (object item in items)
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(item))
                    if (property.PropertyType == list.GetType())
                        RecordList((IList)property.GetValue(item));
        }
    }

    public static class Program
    {
        /// <summary>Makes DesignerActionList.GetService answer as the framework does: the service of the
        /// list's component's site, or null if the component has no site. Mono's
        /// returns null. The patch marks it not to be inlined, so it reaches callers compiled after it.</summary>
        public static void AnswerActionListServices()
        {
            new HarmonyLib.Harmony("FormsDesignerHost").Patch(typeof(DesignerActionList).GetMethod("GetService"),
                new HarmonyLib.HarmonyMethod(typeof(Program).GetMethod("ActionListGetService", BindingFlags.Static | BindingFlags.NonPublic)));
        }

        static bool ActionListGetService(DesignerActionList __instance, Type serviceType, ref object __result)
        {
            IComponent component = __instance.Component;
            __result = component != null && component.Site != null ? component.Site.GetService(serviceType) : null;
            return false;
        }

        /// <summary>Makes a property grid announce a value it sets through the change service of the grid's
        /// site, as the framework's grid does; Mono's sets it unannounced. So the column editor's tree
        /// follows a caption typed in its grid, and a change made there is undone on Cancel.</summary>
        public static void AnnounceGridChanges()
        {
            MethodInfo setValue = typeof(PropertyGrid).Assembly.GetType("System.Windows.Forms.PropertyGridInternal.GridEntry")
                .GetMethod("SetValueCore", BindingFlags.Instance | BindingFlags.NonPublic);
            new HarmonyLib.Harmony("FormsDesignerHost").Patch(setValue,
                new HarmonyLib.HarmonyMethod(typeof(Program).GetMethod("GridValueChanging", BindingFlags.Static | BindingFlags.NonPublic)),
                new HarmonyLib.HarmonyMethod(typeof(Program).GetMethod("GridValueChanged", BindingFlags.Static | BindingFlags.NonPublic)));
        }

        static object[] GridOwners(GridItem entry)
        {
            return (object[])entry.GetType().GetProperty("PropertyOwners", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(entry, null);
        }

        static void GridValueChanging(GridItem __instance, PropertyGrid ___property_grid, out IComponentChangeService __state)
        {
            __state = ___property_grid.Site != null ? (IComponentChangeService)___property_grid.Site.GetService(typeof(IComponentChangeService)) : null;
            if (__state != null)
                foreach (object owner in GridOwners(__instance))
                    __state.OnComponentChanging(owner, __instance.PropertyDescriptor);
        }

        static void GridValueChanged(GridItem __instance, IComponentChangeService __state)
        {
            if (__state != null)
                foreach (object owner in GridOwners(__instance))
                    __state.OnComponentChanged(owner, __instance.PropertyDescriptor, null, __instance.PropertyDescriptor.GetValue(owner));
        }

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();

            DesignSurface surface = new DesignSurface();
            AnswerActionListServices();
            AnnounceGridChanges();
            surface.BeginLoad(typeof(Form));
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            UIService ui = new UIService();
            ((IServiceContainer)surface.GetService(typeof(IServiceContainer))).AddService(typeof(IUIService), ui);
            new TransactionUndo(host, (IComponentChangeService)surface.GetService(typeof(IComponentChangeService)));

            Form root = (Form)host.RootComponent;
            root.Text = "Form1";
            root.Size = new Size(480, 320);
            List list = (List)host.CreateComponent(typeof(List), "list1");
            list.Location = new Point(12, 12);
            list.Size = new Size(440, 250);
            root.Controls.Add(list);
            EntryListColumn name = new EntryListColumn();
            name.CaptionText = "Name";
            list.Columns.Add(name);
            ListColumnGroup address = new ListColumnGroup();
            address.CaptionText = "Address";
            list.Columns.Add(address);
            EntryListColumn city = new EntryListColumn();
            city.CaptionText = "City";
            address.SubColumns.Add(city);

            Form window = new Form();
            window.Text = "Forms designer - Form1";
            window.Size = new Size(640, 480);
            ui.Owner = window;
            Control view = (Control)surface.View;
            view.Dock = DockStyle.Fill;
            window.Controls.Add(view);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem listMenu = new ToolStripMenuItem("List");
            menu.Items.Add(listMenu);
            ComponentDesigner designer = host.GetDesigner(list) as ComponentDesigner;
            if (designer != null)
            {
                foreach (DesignerActionList actions in designer.ActionLists)
                {
                    foreach (DesignerActionItem item in actions.GetSortedActionItems())
                    {
                        DesignerActionMethodItem method = item as DesignerActionMethodItem;
                        DesignerActionPropertyItem property = item as DesignerActionPropertyItem;
                        DesignerActionList owner = actions;
                        PropertyDescriptor member = property != null ? TypeDescriptor.GetProperties(owner)[property.MemberName] : null;
                        ToolStripMenuItem menuItem = new ToolStripMenuItem(item.DisplayName);
                        if (method != null)
                        {
                            // The item's own Invoke is not implemented under Mono: the action list's
                            // method of that name is called, as Invoke does.
                            menuItem.Click += delegate { owner.GetType().GetMethod(method.MemberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(owner, null); };
                        }
                        else if (member != null && member.PropertyType == typeof(bool))
                        {
                            // A bool property of the action list is a toggle: checked as the list
                            // reads it, set through the list when clicked.
                            listMenu.DropDownOpening += delegate { menuItem.Checked = (bool)member.GetValue(owner); };
                            menuItem.Click += delegate { member.SetValue(owner, !menuItem.Checked); };
                        }
                        else
                            continue;
                        listMenu.DropDownItems.Add(menuItem);
                    }
                }
            }
            ToolStripMenuItem editor = new ToolStripMenuItem("Component editor");
            editor.ShortcutKeys = Keys.Control | Keys.E;
            editor.Click += delegate { OpenComponentEditor(list); };
            listMenu.DropDownItems.Add(editor);
            window.MainMenuStrip = menu;
            window.Controls.Add(menu);

            if (Array.IndexOf(args, "--edit-columns") >= 0)
            {
                window.Shown += delegate { window.BeginInvoke((MethodInvoker)delegate { OpenComponentEditor(list); }); };
            }
            Application.Run(window);
        }

        /// <summary>Opens the editor the List names in its Editor attribute, as the IDE does on Ctrl+E.</summary>
        static void OpenComponentEditor(List list)
        {
            ComponentEditor editor = (ComponentEditor)TypeDescriptor.GetEditor(list, typeof(ComponentEditor));
            if (editor != null)
                editor.EditComponent(list);
        }
    }
}
