namespace Clarion.Windows.Forms.Design {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Offers the fields of the bound list as the values of a data field property (a column's
	/// DataPropertyName, a combo column's DisplayMember and ValueMember); any other text may be
	/// typed as well.
	/// </summary>
	public class DataMemberFieldConverter : TypeConverter {
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			if (value is string)
				return value;
			return base.ConvertFrom(context, culture, value);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
			return false;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			List<string> names = new List<string>();
			object dataSource = null;
			string dataMember = string.Empty;
			if (context != null && context.Instance != null) {
				// A combo column lists its own data source; other columns the one of their List.
				ComboBoxListColumn combo = context.Instance as ComboBoxListColumn;
				BaseDataListColumn column = context.Instance as BaseDataListColumn;
				if (combo != null && context.PropertyDescriptor != null && context.PropertyDescriptor.Name != "DataPropertyName") {
					dataSource = combo.DataSource;
				} else if (column != null && column.OwnerListControl != null) {
					dataSource = column.OwnerListControl.DataSource;
					dataMember = column.OwnerListControl.DataMember;
				}
			}
			if (dataSource != null) {
				foreach (PropertyDescriptor prop in GetItemProperties(dataSource, dataMember))
					names.Add(prop.Name);
			}
			return new StandardValuesCollection(names);
		}

		/// <summary>
		/// The properties of the items of the list a data source gives for a member path ("" for
		/// the source itself, "Orders" for its Orders list).
		/// </summary>
		internal static PropertyDescriptorCollection GetItemProperties(object dataSource, string dataMember) {
			object list = dataSource is IListSource ? ((IListSource)dataSource).GetList() : dataSource;
			List<PropertyDescriptor> accessors = new List<PropertyDescriptor>();
			PropertyDescriptorCollection props = ItemProperties(list, accessors);
			if (!string.IsNullOrEmpty(dataMember)) {
				foreach (string part in dataMember.Split('.')) {
					PropertyDescriptor member = props.Find(part, true);
					if (member == null)
						return PropertyDescriptorCollection.Empty;
					accessors.Add(member);
					props = ItemProperties(list, accessors);
				}
			}
			return props;
		}

		private static PropertyDescriptorCollection ItemProperties(object list, List<PropertyDescriptor> accessors) {
			ITypedList typed = list as ITypedList;
			if (typed != null)
				return typed.GetItemProperties(accessors.Count == 0 ? null : accessors.ToArray());
			Type itemType = null;
			if (accessors.Count > 0) {
				itemType = accessors[accessors.Count - 1].PropertyType;
			} else if (list != null) {
				itemType = list.GetType();
			}
			if (itemType == null)
				return PropertyDescriptorCollection.Empty;
			// A list gives the properties of its items: by the type of its indexer.
			if (typeof(System.Collections.IList).IsAssignableFrom(itemType) || itemType.IsArray) {
				System.Reflection.PropertyInfo indexer = itemType.GetProperty("Item", new Type[] { typeof(int) });
				itemType = itemType.IsArray ? itemType.GetElementType() : (indexer != null ? indexer.PropertyType : typeof(object));
			}
			return TypeDescriptor.GetProperties(itemType);
		}
	}
}
