/*
 * Defines a report control that draws a framed box with a caption set into its top border, and
 * that can hold child controls. XRGroupBox sets a default size and hides text alignment and word
 * wrap from designers. It also lets its height follow its content when CanGrow is set, and turns
 * its child bricks into a single container brick. GroupPanelBrick paints the frame and caption,
 * then lets the base class paint the background.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.ExpressionEditor;
using System.ComponentModel;
using DevExpress.XtraPrinting.BarCode;
using DevExpress.XtraReports.Design;
using DevExpress.XtraPrinting.Native;

namespace DevExpress.XtraReports.UI {
	[DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XRGroupBox", "Group Box"),
	ToolboxItem(true),
	ToolboxBitmap(typeof(ResFinder), "Bitmaps256.XRGroupBox.bmp"),
	DefaultBindableProperty("Text"), DefaultProperty("Text")
	]
	public class XRGroupBox : XRControl {
		/// <summary>
		/// Default size in hundredths of an inch; the constructor converts it to the control's Dpi,
		/// so a new box starts at 3 by 0.75 inches.
		/// </summary>
		private static int defaultHeight = 75;
		private static int defaultWidth = 300;
		public XRGroupBox() {
			Width = GraphicsUnitConverter.Convert(defaultWidth, GraphicsDpi.HundredthsOfAnInch, Dpi);
			Height = GraphicsUnitConverter.Convert(defaultHeight, GraphicsDpi.HundredthsOfAnInch, Dpi);
		}
		public override bool CanHaveChildren { get { return true; } }
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public override TextAlignment TextAlignment {
			get {
				return base.TextAlignment;
			}
			set {
				base.TextAlignment = value;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public override bool WordWrap {
			get {
				return base.WordWrap;
			}
			set {
				base.WordWrap = value;
			}
		}
		[Browsable(true), Description("Gets or sets a value indicating whether the panel's height can grow in order to display the contents in their entirety."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override bool CanGrow {
			get {
				return base.CanGrow;
			}
			set {
				base.CanGrow = value;
			}
		}
		/// <summary>
		/// Container height is recalculated only when CanGrow is true, so a box with CanGrow off
		/// keeps its designed height.
		/// </summary>
		protected override bool NeedCalcContainerHeight {
			get {
				return CanGrow;
			}
		}
		protected override VisualBrick CreateBrick(VisualBrick[] childrenBricks) {
			VisualBrick br = null;
			// Only a box with child bricks gets a GroupPanelBrick and its caption frame; an empty
			// box yields a SeparableBrick.
			if(childrenBricks.Length > 0) {
				br = new GroupPanelBrick(this);
			} else{ 
			br = new SeparableBrick(this);
			}
			foreach(VisualBrick vb in childrenBricks) {
				br.Bricks.Add(vb);
			}
			return br;
		}
	}
	public class GroupPanelBrick : PanelBrick {
		string m_text;
		public GroupPanelBrick() {
			// Only this constructor sets all four border sides; the owner constructor leaves Sides
			// to the base class.
			Sides = BorderSide.Left | BorderSide.Top | BorderSide.Bottom | BorderSide.Right;
		}
		public GroupPanelBrick(IBrickOwner owner)
			: base(owner) {
		}
		public override string Text {
			get {
				return m_text;
			}
			set {
				m_text = value;
			}
		}
		protected internal override void DrawBackground(IGraphics gr, RectangleF rect) {
			SizeF textSize = gr.Measurer.MeasureString(Text, Style.Font, gr.PageUnit);
			// The caption starts 48 units right of the left edge. The frame's top line lies 24
			// units lower, with a gap under the caption: for left 0 and text 100 wide, the
			// segments run 0–48 and 148–right.
			PointF txtPoint = new PointF(rect.Left+48, rect.Top);
			using(Pen pen = new Pen(Style.BorderColor)) {
				gr.DrawLine(pen, rect.Left, rect.Top+24, txtPoint.X, rect.Top + 24);
				gr.DrawLine(pen, rect.Left, rect.Top+24, rect.Left, rect.Bottom-1);
				gr.DrawLine(pen, rect.Left, rect.Bottom-1, rect.Right, rect.Bottom-1);
				gr.DrawLine(pen, rect.Right, rect.Bottom-1, rect.Right, rect.Top+24);
				gr.DrawLine(pen, rect.Right, rect.Top+24, txtPoint.X + textSize.Width, rect.Top + 24);
			}
			using(Brush brush = new SolidBrush(Style.ForeColor)) {
				gr.DrawString(Text, Style.Font, brush, txtPoint);
			}
			base.DrawBackground(gr, rect);
		}
	}
}
