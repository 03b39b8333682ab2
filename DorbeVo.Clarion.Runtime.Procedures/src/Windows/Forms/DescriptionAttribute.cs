/*
 * Gives List properties a designer description under the framework attribute's own name, which it
 * extends, so that inside this namespace the short name resolves to it. DescriptionValue keeps the
 * description texts.
 */
using System.ComponentModel;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// The designer description of a List property, with the texts the columns name by constant.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.All)]
	internal sealed class DescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		/// <summary>
		/// Leaves the description at the base attribute's default.
		/// </summary>
		public DescriptionAttribute()
		{
		}

		public DescriptionAttribute(string description) : base(description)
		{
		}

		/// <summary>
		/// These are constants because an attribute argument must be a compile-time constant.
		/// </summary>
		internal static class DescriptionValue
		{
			public const string TextListColumn_ShowNullsAsDescr = "How the column shows a null value: with the null value text or with the type's default value.";
			public const string TextListColumn_NullValueTextDescr = "The text shown for a null value.";
			public const string GridColumnGroup_SubColumnsDescr = "The columns grouped under this caption.";
			public const string ComboListColumn_DataSourceDescr = "The list the drop-down takes its items from.";
			public const string ComboListColumn_DisplayedMemberDescr = "The property of the items shown in the drop-down.";
			public const string ComboListColumn_ValueMemberDescr = "The property of the items stored in the cell.";
			public const string ItemListBox_ItemsDescr = "The items of the drop-down when it has no data source.";
		}
	}
}
