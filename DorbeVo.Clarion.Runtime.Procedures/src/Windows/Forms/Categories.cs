/*
 * Shared string constants that name property categories, so every user spells them the same way.
 * Because they are const, they can be used as attribute arguments, and each use is compiled in as
 * the literal.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Clarion;

namespace Clarion.Windows.Forms
{
	internal static class Categories
	{
		#region Public Category Constants

		// (Data, Behavior, Appearance, Scroll) categories.
		public const string Data = "Data";
		public const string Tree = "Tree";
		public const string Header = "Header";
		public const string Total = "Total";
		public const string Behavior = "Behavior";
		public const string Appearance = "Appearance";
		public const string Scroll = "Scroll";
		public const string Display = "Display";

		#endregion

	}

}
