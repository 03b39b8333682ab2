/*
 * Paints the caption strip of a report band in the designer. DrawObject fixes the paint order as
 * background, border, expand button, optional image, then caption text, and each step is a virtual
 * hook. The base hooks draw nothing and use an empty text color. The flat painter fills plain
 * colors and draws a plus/minus button, and the Office 2003 painter swaps in brushes, border and
 * button from Office2003PaintHelper. The skin painter refetches its skin from the look-and-feel
 * before every paint or size pass and draws through skin elements.
 */
using DevExpress.XtraReports;

using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using DevExpress.Utils.Text;
using DevExpress.XtraReports.UserDesigner;
using DevExpress.XtraReports.UserDesigner.Native;
using DevExpress.XtraReports.Native;
using DevExpress.Utils.Drawing;

using DevExpress.Skins;
namespace DevExpress.XtraReports.Design {
	public class BandCaptionPainter : ObjectPainter {
		public BandCaptionPainter() {
			
		}
		/// <summary>
		/// Later steps paint over earlier ones, so the text lands on top of the button and image.
		/// Passing args of any other type throws InvalidCastException at the cast.
		/// </summary>
		public override void DrawObject(DevExpress.Utils.Drawing.ObjectInfoArgs e) {
			BandCaptionViewInfo viewInfo = (BandCaptionViewInfo)e;
			DrawBackground(viewInfo);
			DrawBorder(viewInfo);
			DrawButton(viewInfo);
			Image img = viewInfo.Image;
			if(img != null)
				viewInfo.Graphics.DrawImage(img, viewInfo.ImageBounds);
			DrawCaption(viewInfo);
		}
		protected virtual void DrawBorder(BandCaptionViewInfo viewInfo) {			
		}		
		protected virtual void DrawBackground(BandCaptionViewInfo viewInfo) {			
		}		
		protected virtual void DrawButton(BandCaptionViewInfo viewInfo) {			
		}
		/// <summary>
		/// The brush is built for each call and disposed by the using block. Layout comes from the
		/// shared BandCaptionViewInfo.StringFormat.
		/// </summary>
		protected virtual void DrawCaption(BandCaptionViewInfo viewInfo) {
			using (Brush foreBrush = new SolidBrush(GetForeColor(viewInfo))) {
				viewInfo.Cache.DrawString(viewInfo.Text, viewInfo.Font, foreBrush, viewInfo.TextBounds, BandCaptionViewInfo.StringFormat);
			}
		}
		protected virtual Color GetForeColor(BandCaptionViewInfo viewInfo) {
			return Color.Empty;
		}
		/// <summary>
		/// The base keeps whatever Bounds the view info already holds; only the skin painter
		/// adjusts them.
		/// </summary>
		public override Rectangle CalcObjectMinBounds(ObjectInfoArgs e) {
			BandCaptionViewInfo viewInfo = (BandCaptionViewInfo)e;
			return viewInfo.Bounds;
		}
	}
	public class BandCaptionPainterFlat : BandCaptionPainter {
		protected override void DrawBackground(BandCaptionViewInfo viewInfo) {
			viewInfo.Cache.FillRectangle(GetBackgroundBrush(viewInfo), viewInfo.CaptionBounds);
		}
		/// <summary>
		/// Locked wins over Selected. An unlocked band gets the selection color when selected,
		/// otherwise a color picked by its nesting level.
		/// </summary>
		protected virtual Brush GetBackgroundBrush(BandCaptionViewInfo viewInfo) {
			if(viewInfo.Locked)
				return Brushes.LightGray;
			Color color = viewInfo.Selected ? BandViewInfo.SelectedBackColor : FlatPaintHelper.GetColorByBandLevel(viewInfo.Level);
			return viewInfo.Cache.GetSolidBrush(color);
		}
		protected override void DrawBorder(BandCaptionViewInfo viewInfo) {
			ControlPaint.DrawBorder3D(viewInfo.Graphics, viewInfo.Bounds, Border3DStyle.RaisedInner);
		}
		/// <summary>
		/// The inflated rectangle is 3 px inside the button. A horizontal 1-px bar always gives a
		/// minus, and a vertical bar added when collapsed turns it into a plus. Example:
		/// ButtonBounds (0,0,11,11) becomes (3,3,5,5), y = (3+8)/2 = 5, and the bars sit at row 5
		/// and column 5.
		/// </summary>
		protected override void DrawButton(BandCaptionViewInfo viewInfo) {
			DrawButtonBackground(viewInfo);
			Rectangle rect = viewInfo.ButtonBounds;
			rect.Inflate(-3, -3);
			int y = (rect.Top + rect.Bottom) / 2;
			viewInfo.Cache.FillRectangle(GetButtonSignBrush(viewInfo), new Rectangle(rect.Left, y, rect.Width, 1));
			if(!viewInfo.Expanded) {
				y = (rect.Left + rect.Right) / 2;
				viewInfo.Cache.FillRectangle(GetButtonSignBrush(viewInfo), new Rectangle(y, rect.Top, 1, rect.Height));
			}
		}		
		protected virtual Brush GetButtonSignBrush(BandCaptionViewInfo viewInfo) {
			return SystemBrushes.WindowText;
		}
		protected virtual void DrawButtonBackground(BandCaptionViewInfo viewInfo) {
			viewInfo.Cache.FillRectangle(SystemBrushes.Window, viewInfo.ButtonBounds);
			XRControlPaint.DrawRectangle(viewInfo.Graphics, SystemBrushes.WindowText, viewInfo.ButtonBounds, 1);
		}
		protected override Color GetForeColor(BandCaptionViewInfo viewInfo) {
			if(!viewInfo.Selected)
				return SystemColors.ControlText;
			else
				return SystemColors.ActiveCaptionText;
		}
	}
	public class BandCaptionPainterOffice2003 : BandCaptionPainterFlat {
		protected override System.Drawing.Brush GetBackgroundBrush(BandCaptionViewInfo viewInfo) {
			return Office2003PaintHelper.GetBandCaptionBrush(viewInfo);
		}
		protected override void DrawBorder(BandCaptionViewInfo viewInfo) {
			Office2003PaintHelper.DrawBandBorder(viewInfo.Cache, viewInfo.Bounds, viewInfo.Level, viewInfo.Selected);
		}
		/// <summary>
		/// The four 1-px edges are filled separately, each shortened by borderSize at both ends so
		/// corner pixels stay unpainted. Left and top use the first color, right and bottom the
		/// second. Example: rect (10,10,12,12) gives left (10,11,1,10), top (11,10,10,1), right
		/// (21,11,1,10) and bottom (11,21,10,1), with the interior (11,11,10,10).
		/// </summary>
		protected override void DrawButtonBackground(BandCaptionViewInfo viewInfo) {
			Rectangle rect = viewInfo.ButtonBounds;
			int borderSize = 1;
			Color borderColor1 = Office2003PaintHelper.GetBandButtonBorderColors(viewInfo)[0];
			Color  borderColor2= Office2003PaintHelper.GetBandButtonBorderColors(viewInfo)[1];
			viewInfo.Cache.FillRectangle(viewInfo.Cache.GetSolidBrush(borderColor1), new Rectangle(rect.X, rect.Y + borderSize, borderSize, rect.Height - 2 * borderSize));
			viewInfo.Cache.FillRectangle(viewInfo.Cache.GetSolidBrush(borderColor1), new Rectangle(rect.X + borderSize, rect.Y, rect.Width - 2 * borderSize, borderSize));
			viewInfo.Cache.FillRectangle(viewInfo.Cache.GetSolidBrush(borderColor2), new Rectangle(rect.Right - 1, rect.Y + borderSize, borderSize, rect.Height - 2 * borderSize));
			viewInfo.Cache.FillRectangle(viewInfo.Cache.GetSolidBrush(borderColor2), new Rectangle(rect.X + borderSize, rect.Bottom - 1, rect.Width - 2 * borderSize, borderSize));
			rect.Inflate(-borderSize, -borderSize);
			viewInfo.Cache.FillRectangle(Office2003PaintHelper.GetBandButtonBackgroundBrush(viewInfo, rect), rect);
		}
		protected override Brush GetButtonSignBrush(BandCaptionViewInfo viewInfo) {
			return viewInfo.Cache.GetSolidBrush(Office2003PaintHelper.Colors.BandButtonSign);
		}		
	}
	/// <summary>
	/// Derives from the base painter, not the flat one, so its border hook stays empty; the skin
	/// frame drawn as background stands in for it.
	/// </summary>
	public class BandCaptionPainterSkin : BandCaptionPainter {
		private DevExpress.Skins.Skin skin;
		private DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel;

		public BandCaptionPainterSkin(DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel) {
			this.lookAndFeel = lookAndFeel;
		}
		/// <summary>
		/// Refreshing first lets a look-and-feel change take effect on the next paint.
		/// </summary>
		public override void DrawObject(ObjectInfoArgs e) {
			UpdateSkin();
			base.DrawObject(e);
		}
		protected override void DrawBackground(BandCaptionViewInfo viewInfo) {
			ObjectPainter.DrawObject(viewInfo.Cache, SkinElementPainter.Default, GetCaptionViewInfo(viewInfo));
			
		}
		protected override void DrawButton(BandCaptionViewInfo viewInfo) {
			ObjectPainter.DrawObject(viewInfo.Cache, SkinElementPainter.Default, GetButtonViewInfo(viewInfo));
		}
		protected override Color GetForeColor(BandCaptionViewInfo viewInfo) {
			return SkinPaintHelper.GetBandCaptionSkinElement(skin, viewInfo.Level, viewInfo.Selected).Color.ForeColor;
		}
		/// <summary>
		/// Text, button and image bounds are shifted in place by the skin's left/top content
		/// margins, and the height grows by the top plus bottom margins. Example: margins left 4,
		/// top 2, bottom 3 with bounds height 20 shift the inner rectangles by (4,2) and return
		/// height 25.
		/// </summary>
		public override Rectangle CalcObjectMinBounds(ObjectInfoArgs e) {
			UpdateSkin();
			BandCaptionViewInfo viewInfo = (BandCaptionViewInfo)e;
			SkinElementInfo captionViewInfo = GetCaptionViewInfo(viewInfo);
			int xOffset = captionViewInfo.Element.ContentMargins.Left;
			int yOffset = captionViewInfo.Element.ContentMargins.Top;
			viewInfo.TextBounds = SkinPaintHelper.OffsetRectangle(viewInfo.TextBounds, xOffset, yOffset);
			viewInfo.ButtonBounds = SkinPaintHelper.OffsetRectangle(viewInfo.ButtonBounds, xOffset, yOffset);
			viewInfo.ImageBounds = SkinPaintHelper.OffsetRectangle(viewInfo.ImageBounds, xOffset, yOffset);
			return new Rectangle(viewInfo.Bounds.Location, new Size(viewInfo.Bounds.Width, viewInfo.Bounds.Height + yOffset + captionViewInfo.Element.ContentMargins.Bottom));
		}

		/// <summary>
		/// When the skin asks for it, the frame grows one pixel up (only below another band) and
		/// one pixel left, so neighboring frames overlap their edges. A hot-tracked caption uses
		/// image index 1.
		/// </summary>
		private SkinElementInfo GetCaptionViewInfo(BandCaptionViewInfo viewInfo) {
			Rectangle frameRect = viewInfo.Bounds;
			if(viewInfo.HasTopNeighbor && SkinPaintHelper.RequireVertOffset(skin)) {
				frameRect.Offset(0, -1);
				frameRect.Height += 1;
			}
			if(SkinPaintHelper.RequireHorzOffset(skin)) {
				frameRect.Offset(-1, 0);
				frameRect.Width += 1;
			}
			return new SkinElementInfo(SkinPaintHelper.GetBandCaptionSkinElement(skin, viewInfo.Level, viewInfo.Selected), frameRect) { ImageIndex = viewInfo.HotTracked ? 1 : 0 };
		}
		/// <summary>
		/// An expanded band uses image index 1 of the button element, a collapsed one index 0.
		/// </summary>
		private SkinElementInfo GetButtonViewInfo(BandCaptionViewInfo viewInfo) {
			return new SkinElementInfo(SkinPaintHelper.GetBandButtonSkinElement(skin, viewInfo.Level, viewInfo.Selected), viewInfo.ButtonBounds) { ImageIndex = viewInfo.Expanded ? 1 : 0 };
		}
		/// <summary>
		/// The skin field set here is read by GetCaptionViewInfo, GetButtonViewInfo and
		/// GetForeColor. It is set only by this method, and DrawObject and CalcObjectMinBounds call
		/// it first.
		/// </summary>
		private void UpdateSkin() {
			skin = DevExpress.Skins.ReportsSkins.GetSkin(lookAndFeel);
		}
	}
}
