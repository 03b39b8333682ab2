// Stand-in for the script holders of the report library (the property-grid objects that keep the
// script code of a control's events), their design-time attributes and editors, and the property
// descriptors the designer shows for expressions and data bindings.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.XtraReports.UI;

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

namespace DevExpress.XtraReports.Design
{
    /// <summary>A property edited as a report expression: the wrapped property with a text editor.</summary>
    public class ExpressionPropertyDescriptor : PropertyDescriptor
    {
        readonly PropertyDescriptor inner;

        public ExpressionPropertyDescriptor(PropertyDescriptor inner)
            : base(inner, new Attribute[] { new EditorAttribute(typeof(ScriptEditor), typeof(UITypeEditor)) })
        {
            this.inner = inner;
        }

        public override Type ComponentType { get { return inner.ComponentType; } }
        public override bool IsReadOnly { get { return inner.IsReadOnly; } }
        public override Type PropertyType { get { return inner.PropertyType; } }
        public override bool CanResetValue(object component) { return inner.CanResetValue(component); }
        public override object GetValue(object component) { return inner.GetValue(component); }
        public override void ResetValue(object component) { inner.ResetValue(component); }
        public override void SetValue(object component, object value) { inner.SetValue(component, value); }
        public override bool ShouldSerializeValue(object component) { return inner.ShouldSerializeValue(component); }
    }

    /// <summary>The binding of one bindable property of a control, shown under its data bindings.</summary>
    public class DataBindingPropertyDescriptor : PropertyDescriptor
    {
        readonly XRControl control;

        public DataBindingPropertyDescriptor(XRControl control, PropertyDescriptor property, Attribute[] attributes)
            : base(property.Name, attributes)
        {
            this.control = control;
        }

        public override Type ComponentType { get { return typeof(XRBindingCollection); } }
        public override bool IsReadOnly { get { return false; } }
        public override Type PropertyType { get { return typeof(XRBinding); } }
        public override bool CanResetValue(object component) { return GetValue(component) != null; }
        public override object GetValue(object component) { return control.DataBindings[Name]; }

        public override void ResetValue(object component)
        {
            XRBinding binding = control.DataBindings[Name];
            if (binding != null)
                control.DataBindings.Remove(binding);
        }

        public override void SetValue(object component, object value)
        {
            ResetValue(component);
            if (value != null)
                control.DataBindings.Add((XRBinding)value);
        }

        public override bool ShouldSerializeValue(object component) { return false; }
    }

    /// <summary>Shows a binding as its data member.</summary>
    public class DataBindingConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            XRBinding binding = value as XRBinding;
            if (destinationType == typeof(string))
                return binding == null ? "(none)" : binding.DataMember;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public static class ReportDesigner
    {
        /// <summary>True when the host is the end-user designer rather than the IDE's designer.</summary>
        public static bool IsEndUserDesigner(System.ComponentModel.Design.IDesignerHost host)
        {
            return host is DevExpress.XtraReports.UserDesigner.Native.XRDesignerHost;
        }
    }
}

namespace DevExpress.Serialization.CodeDom
{
    public static class SerializationUtils
    {
        /// <summary>A component that stands in for a data source while a report is loaded; none here.</summary>
        public static bool IsFakedComponent(object component)
        {
            return false;
        }
    }
}
