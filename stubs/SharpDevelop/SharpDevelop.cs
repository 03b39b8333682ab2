// Stand-in for ICSharpCode.SharpDevelop, the IDE host's workbench library: the main window and
// its thread helpers, the message pad, status bar, open-file service and recent files, with only
// the members the data dictionary calls. A host program hands in its main window and workbench
// through WorkbenchSingleton.InitializeWorkbench.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.Core;

namespace ICSharpCode.SharpDevelop
{
    public delegate void Action<A, B, C, D>(A a, B b, C c, D d);

    /// <summary>Files opened per category, last first.</summary>
    public class RecentOpen
    {
        public class RecentOpenDescription
        {
            public RecentOpenDescription(string fileName)
            {
                FileName = fileName;
            }

            public string FileName { get; private set; }
        }

        readonly Dictionary<string, List<RecentOpenDescription>> categories = new Dictionary<string, List<RecentOpenDescription>>(StringComparer.OrdinalIgnoreCase);

        public void AddLastFile(string category, string fileName)
        {
            List<RecentOpenDescription> list;
            if (!categories.TryGetValue(category, out list))
                categories[category] = list = new List<RecentOpenDescription>();
            list.RemoveAll(d => string.Equals(d.FileName, fileName, StringComparison.OrdinalIgnoreCase));
            list.Insert(0, new RecentOpenDescription(fileName));
        }

        public IList<RecentOpenDescription> GetRecentsFromCategory(string category)
        {
            List<RecentOpenDescription> list;
            return categories.TryGetValue(category, out list) ? list.AsReadOnly() : new List<RecentOpenDescription>().AsReadOnly();
        }

        public void ClearRecentItems(string category)
        {
            categories.Remove(category);
        }
    }

    public static class FileService
    {
        static readonly RecentOpen recentOpen = new RecentOpen();

        /// <summary>Raised for each file the host is asked to open.</summary>
        public static event EventHandler<FileEventArgs> FileOpening;

        public static RecentOpen RecentOpen
        {
            get { return recentOpen; }
        }

        /// <summary>
        /// Opening a file here only raises FileOpening with the name and returns nothing. The
        /// SharpDevelop FileService opens the file in a view and returns that view, so anything
        /// that must happen on open has to be done by a FileOpening handler.
        /// </summary>
        public static void OpenFile(string fileName)
        {
            if (FileOpening != null)
                FileOpening(null, new FileEventArgs(fileName));
        }
    }

    public class FileEventArgs : EventArgs
    {
        public FileEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    public static class StatusBarService
    {
        public static string Message { get; private set; }

        /// <summary>
        /// The message is only kept in Message so it can be read back, and nothing is drawn.
        /// SharpDevelop shows it in the main window's status bar.
        /// </summary>
        public static void SetMessage(string message)
        {
            Message = message;
        }
    }
}

namespace ICSharpCode.SharpDevelop.Gui
{
    public delegate void ViewContentEventHandler(object sender, ViewContentEventArgs e);

    public class ViewContentEventArgs : EventArgs
    {
        public ViewContentEventArgs(object content)
        {
            Content = content;
        }

        public object Content { get; private set; }
    }

    public interface IWorkbench
    {
        object ActiveContent { get; }
        event ViewContentEventHandler ViewClosed;
        event EventHandler ActiveWorkbenchWindowChanged;
    }

    /// <summary>The host's main window: shows one view at a time.</summary>
    public class DefaultWorkbench : Form, IWorkbench
    {
        object activeContent;

        public event ViewContentEventHandler ViewClosed;
        public event EventHandler ActiveWorkbenchWindowChanged;

        public object ActiveContent
        {
            get { return activeContent; }
        }

        /// <summary>
        /// Showing a view replaces the single active content. It raises
        /// ActiveWorkbenchWindowChanged even when the same object is shown again. SharpDevelop's
        /// workbench keeps many views open at once.
        /// </summary>
        public void ShowView(object content)
        {
            activeContent = content;
            if (ActiveWorkbenchWindowChanged != null)
                ActiveWorkbenchWindowChanged(this, EventArgs.Empty);
        }

        public void CloseView(object content)
        {
            if (activeContent == content)
                ShowView(null);
            if (ViewClosed != null)
                ViewClosed(this, new ViewContentEventArgs(content));
        }
    }

    public static class WorkbenchSingleton
    {
        static IWorkbench workbench;
        static Form mainForm;

        public static event EventHandler WorkbenchCreated;

        public static IWorkbench Workbench
        {
            get { return workbench; }
        }

        public static Form MainForm
        {
            get { return mainForm; }
        }

        public static void InitializeWorkbench(IWorkbench wb, Form main)
        {
            workbench = wb;
            mainForm = main;
            if (WorkbenchCreated != null)
                WorkbenchCreated(null, EventArgs.Empty);
        }

        public static bool InvokeRequired
        {
            get { return mainForm != null && mainForm.IsHandleCreated && mainForm.InvokeRequired; }
        }

        public static object SafeThreadCall(Delegate method, params object[] arguments)
        {
            if (InvokeRequired)
                return mainForm.Invoke(method, arguments);
            return method.DynamicInvoke(arguments);
        }

        public static void SafeThreadCall<A, B, C>(System.Action<A, B, C> method, A a, B b, C c)
        {
            SafeThreadCall((Delegate)method, a, b, c);
        }

        public static R SafeThreadFunction<A, B, C, R>(Func<A, B, C, R> method, A a, B b, C c)
        {
            return (R)SafeThreadCall((Delegate)method, a, b, c);
        }

        public static DialogResult ThreadSafeShowMessage(string message, string caption)
        {
            return ThreadSafeShowMessage(message, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult ThreadSafeShowMessage(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Func<DialogResult> show = delegate { return MessageBox.Show(mainForm, message, caption, buttons, icon); };
            return (DialogResult)SafeThreadCall(show);
        }
    }

    /// <summary>A named text page of the output pad.</summary>
    public class MessageViewCategory
    {
        readonly StringBuilder text = new StringBuilder();

        public MessageViewCategory(string category)
        {
            Category = category;
        }

        public string Category { get; private set; }

        public string Text
        {
            get { return text.ToString(); }
        }

        /// <summary>
        /// Lines only build up in Text, and no pad displays them. In SharpDevelop, a category's
        /// text appears in the output pad.
        /// </summary>
        public void AppendLine(string line)
        {
            text.AppendLine(line);
        }

        public void ClearText()
        {
            text.Length = 0;
        }
    }

    public class CompilerMessageView
    {
        static readonly CompilerMessageView instance = new CompilerMessageView();
        readonly List<MessageViewCategory> categories = new List<MessageViewCategory>();

        public static CompilerMessageView Instance
        {
            get { return instance; }
        }

        public MessageViewCategory GetCategory(string category)
        {
            return categories.Find(c => c.Category == category);
        }

        public void AddCategory(MessageViewCategory category)
        {
            categories.Add(category);
        }
    }

    /// <summary>Runs a long task while a small window with a title and message stays up.</summary>
    public static class PleaseWaitDlg
    {
        public static bool ProcessCancelled { get; private set; }

        public static void OpenDlg(ThreadStart task, string title, string message)
        {
            ProcessCancelled = false;
            Exception failure = null;
            using (Form dlg = new Form { Text = title, Width = 360, Height = 110, StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, ControlBox = false })
            {
                dlg.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
                Thread worker = new Thread(delegate()
                {
                    try { task(); }
                    catch (Exception e) { failure = e; }
                    finally
                    {
                        while (!dlg.IsHandleCreated) Thread.Sleep(10);
                        dlg.BeginInvoke(new MethodInvoker(dlg.Close));
                    }
                });
                dlg.Shown += delegate { worker.Start(); };
                dlg.ShowDialog(WorkbenchSingleton.MainForm);
            }
            if (failure != null)
                throw new System.Reflection.TargetInvocationException(failure);
        }
    }

    /// <summary>Describes a property with texts from the string table (${res:...}).</summary>
    public class LocalizedPropertyDescriptor : PropertyDescriptor
    {
        readonly PropertyDescriptor basePropertyDescriptor;

        public LocalizedPropertyDescriptor(PropertyDescriptor basePropertyDescriptor)
            : base(basePropertyDescriptor)
        {
            this.basePropertyDescriptor = basePropertyDescriptor;
        }

        public override string DisplayName
        {
            get
            {
                LocalizedPropertyAttribute a = (LocalizedPropertyAttribute)basePropertyDescriptor.Attributes[typeof(LocalizedPropertyAttribute)];
                return a != null && a.Name != null ? StringParser.Parse(a.Name) : base.DisplayName;
            }
        }

        public override string Description
        {
            get
            {
                LocalizedPropertyAttribute a = (LocalizedPropertyAttribute)basePropertyDescriptor.Attributes[typeof(LocalizedPropertyAttribute)];
                return a != null && a.Description != null ? StringParser.Parse(a.Description) : base.Description;
            }
        }

        public override Type ComponentType { get { return basePropertyDescriptor.ComponentType; } }
        public override bool IsReadOnly { get { return basePropertyDescriptor.IsReadOnly; } }
        public override Type PropertyType { get { return basePropertyDescriptor.PropertyType; } }
        public override bool CanResetValue(object component) { return basePropertyDescriptor.CanResetValue(component); }
        public override object GetValue(object component) { return basePropertyDescriptor.GetValue(component); }
        public override void ResetValue(object component) { basePropertyDescriptor.ResetValue(component); }
        public override void SetValue(object component, object value) { basePropertyDescriptor.SetValue(component, value); }
        public override bool ShouldSerializeValue(object component) { return basePropertyDescriptor.ShouldSerializeValue(component); }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizedPropertyAttribute : Attribute
    {
        public LocalizedPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string Description { get; set; }
    }
}

namespace ICSharpCode.SharpDevelop.Gui.XmlForms
{
    /// <summary>A form laid out from an XML description: each element names a control type,
    /// its attributes set the control's properties, named controls go to ControlDictionary.</summary>
    public class BaseSharpDevelopForm : Form
    {
        readonly Dictionary<string, Control> controls = new Dictionary<string, Control>();

        public Dictionary<string, Control> ControlDictionary
        {
            get { return controls; }
        }

        public T Get<T>(string name) where T : Control
        {
            Control c;
            return controls.TryGetValue(name, out c) ? c as T : null;
        }

        public void SetupFromXmlStream(Stream stream)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(stream);
            SuspendLayout();
            foreach (System.Xml.XmlNode node in doc.DocumentElement.ChildNodes)
                if (node is System.Xml.XmlElement)
                    Load((System.Xml.XmlElement)node, this, true);
            ResumeLayout();
        }

        void Load(System.Xml.XmlElement element, Control target, bool isForm)
        {
            Control control = target;
            if (!isForm)
            {
                Type type = typeof(Control).Assembly.GetType("System.Windows.Forms." + element.Name, true);
                control = (Control)Activator.CreateInstance(type);
                target.Controls.Add(control);
            }
            foreach (System.Xml.XmlAttribute attr in element.Attributes)
            {
                PropertyDescriptor pd = TypeDescriptor.GetProperties(control)[attr.Name];
                if (pd != null)
                    pd.SetValue(control, pd.Converter.ConvertFromInvariantString(StringParser.Parse(attr.Value)));
            }
            if (!string.IsNullOrEmpty(control.Name) && !isForm)
                controls[control.Name] = control;
            foreach (System.Xml.XmlNode child in element.ChildNodes)
                if (child is System.Xml.XmlElement)
                    Load((System.Xml.XmlElement)child, control, false);
        }
    }
}

namespace ICSharpCode.SharpDevelop.Gui
{
    /// <summary>A task shown on the host's progress bar: its name, size and the work done so far.</summary>
    public class ProgressNotificationTaskInstance : System.IDisposable
    {
        public ProgressNotificationTaskInstance(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public string TaskName { get; private set; }
        public int TotalWork { get; private set; }
        public int WorkDone { get; set; }
        public bool IsDone { get; private set; }

        public void BeginTask(string name, int totalWork, bool allowCancel)
        {
            TaskName = name;
            TotalWork = totalWork;
            WorkDone = 0;
            IsDone = false;
        }

        public void Done()
        {
            WorkDone = TotalWork;
            IsDone = true;
        }

        public void Dispose()
        {
            Done();
        }
    }
}
