/*
 * Replaces the UI type editor of one named property and leaves the rest of a type's description
 * unchanged. The provider asks its parent provider for the normal descriptor, or its own base when
 * no parent is given, and wraps the result. The wrapper rebuilds the property list so that one
 * property carries an EditorAttribute for the given editor type. Other queries are forwarded to
 * the wrapped descriptor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
namespace DevExpress.XtraReports {
	public class MyTypeDescriptionProvider : TypeDescriptionProvider {
		private string m_propName;
		private System.Type m_editor;
		private TypeDescriptionProvider m_parent;
		public MyTypeDescriptionProvider(TypeDescriptionProvider parent, string propName, Type editor) {
			m_propName = propName;
			m_editor = editor;
			m_parent = parent;
		}
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance) {
			ICustomTypeDescriptor typeDescriptor = null;
			if(m_parent != null)
				typeDescriptor = m_parent.GetTypeDescriptor(objectType, instance);
			else
				typeDescriptor = base.GetTypeDescriptor(objectType, instance);
			// A new wrapper is built on every call, so nothing is cached between queries.
			return new MyCustomDescriptor(typeDescriptor, m_propName, m_editor);
		}
	}
	public class MyCustomDescriptor : CustomTypeDescriptor {
		private string m_propName;
		private System.Type m_editor;
		private ICustomTypeDescriptor m_parent;
		public MyCustomDescriptor(ICustomTypeDescriptor parent, string propName, Type editor)
			: base(parent) {
			m_propName = propName;
			m_editor = editor;
			m_parent = parent;
		}

		public override AttributeCollection GetAttributes() {
			return base.GetAttributes();
		}
		/// <summary>
		/// The replaced descriptor is moved to the end of the collection. If no property has that
		/// name, the collection is returned as it is.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties() {
			PropertyDescriptorCollection props = base.GetProperties();
			// Find with false matches the name case-sensitively, the same way the indexer below
			// looks it up.
			if(props.Find(m_propName, false) == null)
				return props;
			// CreateProperty copies the existing descriptor and adds the given EditorAttribute, so
			// the property reports the supplied type as its UITypeEditor.
			PropertyDescriptor prop = TypeDescriptor.CreateProperty(props[m_propName].ComponentType, props[m_propName],
				new Attribute[] { new EditorAttribute(m_editor, typeof(UITypeEditor)) });
			// The other descriptors are copied in their original order into a new collection
			// rather than edited in place.
			PropertyDescriptorCollection newProps = new PropertyDescriptorCollection(null);
			foreach(PropertyDescriptor prop0 in props)
				if(prop0.Name != m_propName)
					newProps.Add(prop0);
			newProps.Add(prop);
			return newProps;
		}
		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
			// This is the same replacement as the parameterless overload, applied after the
			// attribute filter; if the filter removes the property, nothing is replaced.
			PropertyDescriptorCollection props = base.GetProperties(attributes);
			if(props.Find(m_propName, false) != null) {
				PropertyDescriptor prop = TypeDescriptor.CreateProperty(props[m_propName].ComponentType, props[m_propName],
					new Attribute[] { new EditorAttribute(m_editor, typeof(UITypeEditor)) });
				PropertyDescriptorCollection newProps = new PropertyDescriptorCollection(null);
				foreach(PropertyDescriptor prop0 in props)
					if(prop0.Name != m_propName)
						newProps.Add(prop0);
				newProps.Add(prop);
				return newProps;
			} else
				return props;
		}
		/// <summary>
		/// These overrides call the wrapped descriptor directly; the property list is the only part
		/// of the description that changes.
		/// </summary>
		public override string GetClassName() {
			return m_parent.GetClassName();
		}
		public override string GetComponentName() {
			return m_parent.GetComponentName();
		}
		public override TypeConverter GetConverter() {
			return m_parent.GetConverter();
		}
		public override EventDescriptor GetDefaultEvent() {
			return m_parent.GetDefaultEvent();
		}
		public override PropertyDescriptor GetDefaultProperty() {
			return m_parent.GetDefaultProperty();
		}
		public override object GetEditor(Type editorBaseType) {
			return m_parent.GetEditor(editorBaseType);
		}
		public override EventDescriptorCollection GetEvents(Attribute[] attributes) {
			return m_parent.GetEvents(attributes);
		}
		public override EventDescriptorCollection GetEvents() {
			return m_parent.GetEvents();
		}
		public override object GetPropertyOwner(PropertyDescriptor pd) {
			return m_parent.GetPropertyOwner(pd);
		}
	}
}
