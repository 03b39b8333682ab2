/*
 * Gives report data bindings their property-grid and code-serialization behavior. The collection
 * converter shows the bindings as a blank, expandable node with one child per bindable property of
 * the edited control. The binding converter turns one binding into an InstanceDescriptor for a
 * constructor call. It uses the parameter constructor when a parameter is bound and otherwise the
 * data-source constructor, writing unsuitable data sources as null.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Parameters;
using DevExpress.Serialization.CodeDom;
namespace DevExpress.XtraReports.Design {
	public class XRBindingCollectionConverter : TypeConverter {
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
			// The cell stays blank; the content is reached by expanding the node, which
			// GetPropertiesSupported enables.
			if(destinationType == typeof(string)) {
				return "";
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
			return true;
		}
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
			PropertyDescriptorCollection result = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
			if(value is XRBindingCollection) {
				// Properties come from context.Instance, the edited control, not from the
				// collection itself; that instance must be an XRControl for the cast below.
				PropertyDescriptorCollection components = TypeDescriptor.GetProperties(context.Instance, null);
				// Every child descriptor shares these: edits notify the parent node so it
				// refreshes, and DataBindingConverter handles each entry's display.
				Attribute[] attrs = new Attribute[] { new NotifyParentPropertyAttribute(true), new TypeConverterAttribute(typeof(DataBindingConverter)) };
				foreach(PropertyDescriptor desc in components) {
					Attribute bindableAttribute = desc.Attributes[typeof(BindableAttribute)];
					// Only properties explicitly marked Bindable(true) get an entry; those without
					// the attribute or with Bindable(false) are skipped.
					if((bindableAttribute is BindableAttribute) && ((BindableAttribute)bindableAttribute).Bindable)
						result.Add(new DataBindingPropertyDescriptor((XRControl)context.Instance, desc, attrs));
				}
			}
			return result;
		}
	}
	public class XRBindingConverter : TypeConverter {
		/// <summary>
		/// Returns null for a faked component, the report's own data source, or a component outside
		/// the control's site container, so none of these is written into the constructor call. A
		/// binding with no control skips the last two checks and keeps its source.
		/// </summary>
		static object ValidateDataSource(XRBinding binding) {
			object dataSource = binding.DataSource;
			if(SerializationUtils.IsFakedComponent(dataSource))
				return null;
			if(binding.Control != null && binding.Control.Report != null && binding.Control.Report.DataSource == dataSource) {
				return null;
			}
			if(binding.Control != null && !SiteContainsComponent(binding.Control.Site, dataSource)) {
				return null;
			}
			return dataSource;
		}
		static bool SiteContainsComponent(ISite site, object component) {
			// A missing site, container or component list counts as not containing the component;
			// matching is by reference.
			if(site != null && site.Container != null && site.Container.Components != null) {
				foreach(IComponent c in site.Container.Components) {
					if(c == component) return true;
				}
			}
			return false;
		}
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
			if(destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
			if(destinationType == typeof(string)) {
				return "";
			}
			XRBinding binding = value as XRBinding;
			// value is expected to be an XRBinding here. A bound parameter takes priority, so the
			// data source and data member are not written.
			if(destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor) && (binding.Parameter != null)) {
				System.Reflection.ConstructorInfo cInfo = value.GetType().GetConstructor(new Type[] { typeof(Parameter), typeof(string), typeof(string) });
				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(cInfo, new object[] { binding.Parameter, binding.PropertyName, binding.FormatString });
			}
			if(destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
				// Validation may yield null, and the generated call then passes null while keeping
				// the property name, data member and format string.
				object validDS = ValidateDataSource(binding);
				System.Reflection.ConstructorInfo cInfo = value.GetType().GetConstructor(new Type[] { typeof(string), typeof(object), typeof(string), typeof(string) });
				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(cInfo, new object[] { binding.PropertyName, validDS, binding.DataMember, binding.FormatString});
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
