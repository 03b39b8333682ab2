namespace Clarion.Windows.Forms.Design {
	using System.Windows.Forms.Design;

	/// <summary>
	/// Designer of the Entry control: a single line entry is sized in width only.
	/// </summary>
	public class EntryDesigner : ControlDesigner {
		public override SelectionRules SelectionRules {
			get {
				SelectionRules rules = base.SelectionRules;
				Entry entry = Component as Entry;
				if (entry != null && !entry.Multiline)
					rules &= ~(SelectionRules.TopSizeable | SelectionRules.BottomSizeable);
				return rules;
			}
		}
	}
}
