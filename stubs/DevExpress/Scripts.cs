// Stand-in for the script holders of the report library (the property-grid objects that keep the
// script code of a control's events) and their design-time attributes and editors.
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace DevExpress.XtraReports.UI
{
    public enum ScriptLanguage
    {
        CSharp,
        VisualBasic,
        JScript
    }

    /// <summary>Holds the script code of one component's events.</summary>
    public abstract class XRScriptsBase
    {
        protected object component;

        protected XRScriptsBase()
        {
        }

        protected XRScriptsBase(object component)
        {
            this.component = component;
        }

        internal abstract ScriptLanguage ScriptLanguage { get; }
        internal abstract string ComponentName { get; }
    }

    public class XRControlScripts : XRScriptsBase
    {
        public XRControlScripts(XRControl control)
            : base(control)
        {
        }

        internal override ScriptLanguage ScriptLanguage
        {
            get
            {
                XtraReport report = ((XRControl)component).Report;
                return report == null ? ScriptLanguage.CSharp : report.GetScriptLanguage();
            }
        }

        internal override string ComponentName { get { return ((XRControl)component).Name; } }
    }

    public class BandScripts : XRControlScripts
    {
        public BandScripts(XRControl control)
            : base(control)
        {
        }
    }

    /// <summary>Names the event whose handler script the property holds.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EventScriptAttribute : Attribute
    {
        public EventScriptAttribute(Type type, string eventName)
        {
            Type = type;
            EventName = eventName;
        }

        public Type Type { get; private set; }
        public string EventName { get; private set; }
    }

    /// <summary>Names the method whose body script the property holds.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MethodScriptAttribute : Attribute
    {
        public MethodScriptAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; private set; }
        public string MethodName { get; private set; }
    }
}

namespace DevExpress.XtraReports.Design
{
    /// <summary>Edits a script as text in a dialog.</summary>
    public class ScriptEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (System.Windows.Forms.Form form = new System.Windows.Forms.Form())
            using (System.Windows.Forms.TextBox box = new System.Windows.Forms.TextBox())
            using (System.Windows.Forms.Button ok = new System.Windows.Forms.Button())
            {
                form.Text = "Script";
                box.Multiline = true;
                box.AcceptsReturn = true;
                box.Dock = System.Windows.Forms.DockStyle.Fill;
                box.Text = value as string;
                ok.Text = "OK";
                ok.Dock = System.Windows.Forms.DockStyle.Bottom;
                ok.DialogResult = System.Windows.Forms.DialogResult.OK;
                form.Controls.Add(box);
                form.Controls.Add(ok);
                return form.ShowDialog() == System.Windows.Forms.DialogResult.OK ? box.Text : value;
            }
        }
    }
}

namespace DevExpress.Utils.Design
{
    public class UniversalTypeConverterEx : ExpandableObjectConverter
    {
    }
}
