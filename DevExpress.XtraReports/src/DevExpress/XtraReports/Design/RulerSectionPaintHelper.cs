/*
 * Paints the background layers of designer ruler sections. The base class supplies zero margins, a
 * 20x20 ruler size, 4-px client margins and empty drawing hooks. FillSectionBackground clips a
 * section's bounds to the visible ruler area, then layers the section fill, each ruler shadow, the
 * selection and, on horizontal rulers, the right-margin strip, all cut to that same rectangle. The
 * flat subclass fills these layers with system brushes and band-level colors and also draws the
 * resize slider of vertical sections.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.Design.Ruler;
using DevExpress.Utils.Drawing;
using DevExpress.Utils;
using DevExpress.XtraReports.Native;
using DevExpress.XtraPrinting.Native;
namespace DevExpress.XtraReports.Design {
	public class RulerSectionPaintHelper {
		protected virtual int HorzMargins { 
			get { return 0;} 
		}
		protected virtual int VertMargins { 
			get { return 0; }
		}
		public virtual Brush TextBrush {
			get { return null;} 
		}
		public virtual Margins ClientMargins {
			get {return new Margins(4,4,4,4);} 
		}
		public virtual Size RulerSize {
			get { return new Size(20, 20); }
		}
		public virtual void DrawBackground(RulerViewInfo viewInfo) {
		}
		public virtual void DrawSlider(GraphicsCache cache, VRulerSection section) {
		}
		/// <summary>
		/// Layers go on in order, so later ones cover earlier ones. A rectangle that misses the
		/// clipped area intersects to empty. Shadows and the selection are drawn even then, while
		/// the right margin is skipped unless something is left.
		/// </summary>
		public virtual void FillSectionBackground(RulerViewInfo e, RulerSection section) {
			RulerBase ruler = section.Ruler;
			Rectangle rect = section.Bounds;
			ClipRulerSectionRect(e, section, ref rect);
			DrawSection(e.Cache, rect, e.RulerOrientation);
			Rectangle shadowRect;
			for(int i = 0; i < ruler.ShadowRects.Count; i++) {
				shadowRect = (Rectangle)ruler.ShadowRects[i];
				shadowRect.Intersect(rect);
				DrawShadowRect(e.Cache, shadowRect, ruler.ShadowLevel, e.RulerOrientation);
			}
			if(ruler.SelectionRect != Rectangle.Empty) {
				shadowRect = ruler.SelectionRect;
				shadowRect.Intersect(rect);
				DrawSelectionRect(e.Cache, shadowRect, e.RulerOrientation);
			}
			if(e.RulerOrientation == RulerOrientation.Horizontal) {
				// Only horizontal rulers reach this cast, so e.Ruler is expected to be an HRuler
				// here.
				shadowRect = ((HRuler)e.Ruler).RightMarginBounds;
				shadowRect.Intersect(rect);
				if(shadowRect.Width > 0)
					DrawRightMargin(e.Cache, shadowRect);
			}
		}
		protected virtual void DrawRightMargin(GraphicsCache cache, Rectangle rect) {
		}
		protected virtual void DrawShadowRect(GraphicsCache cache, Rectangle rect, int shadowLevel, RulerOrientation orientation) {					   
		}
		protected virtual void DrawSelectionRect(GraphicsCache cache, Rectangle rect, RulerOrientation orientation) {					   
		}
		protected virtual void DrawSection(GraphicsCache cache, Rectangle rect, RulerOrientation orientation) {			
		}
		/// <summary>
		/// Both clippers run, but each checks the orientation, so at most one of them changes rect.
		/// </summary>
		private void ClipRulerSectionRect(RulerViewInfo e, RulerSection section, ref Rectangle rect) {
			ClipHorzRulerSectionRect(e, ref rect);
			ClipVertRulerSectionRect(e, section, ref rect);
		}
		/// <summary>
		/// Cuts the slider off the top of the section, then clips to the ruler bounds moved up by
		/// the vertical scroll and shrunk by VertMargins. Example: section (0,100,20,50) with
		/// SliderHeight 5 becomes (0,105,20,45) before that clip.
		/// </summary>
		private void ClipVertRulerSectionRect(RulerViewInfo e, RulerSection section, ref Rectangle rect) {
			Rectangle horzRect = e.Bounds;
			if(e.RulerOrientation == RulerOrientation.Vertical) {
				VRulerSection vSection = (VRulerSection)section;
				rect.Size = new Size(rect.Width, rect.Height - vSection.SliderHeight);
				rect.Offset(0, vSection.SliderHeight);
				horzRect.Offset(0, -e.ViewOffset.Y);
				horzRect.Inflate(0, -VertMargins);
				rect.Intersect(horzRect);
			}
		}
		/// <summary>
		/// Clips to the ruler bounds inset by HorzMargins, shifts left by the horizontal scroll,
		/// then clips to the client area. Example: bounds (0,0,500,20), no margins, rect
		/// (100,0,200,20) and ViewOffset.X 50 give (50,0,200,20).
		/// </summary>
		private void ClipHorzRulerSectionRect(RulerViewInfo e, ref Rectangle rect) {
			Rectangle vertRect = e.Bounds;
			if(e.RulerOrientation == RulerOrientation.Horizontal) {
				vertRect.Inflate(-HorzMargins, 0);
				rect.Intersect(vertRect);
				rect.Offset(-e.ViewOffset.X, 0);
				rect.Intersect(e.Ruler.ClientBounds);
			}
		}
	}
	public class RulerSectionPaintHelperFlat : RulerSectionPaintHelper {
		static Brush innerBrush = SystemBrushes.ControlLightLight;
		static Brush outerBrush = SystemBrushes.ControlDark;
		static Brush contentBrush = SystemBrushes.ControlText;
		/// <summary>
		/// Created once and shared by every instance, unlike the system brushes used beside it.
		/// </summary>
		private static readonly Brush SelectionBrush = new SolidBrush(Color.FromArgb(0xff, 0x93, 0x88));
		public override Brush TextBrush { get { return SystemBrushes.WindowText;} }
		/// <summary>
		/// The grip lines are drawn only for resizable sections. They use the content brush when
		/// the ruler also allows resizing this section, otherwise the outer brush.
		/// </summary>
		public override void DrawSlider(GraphicsCache cache, VRulerSection section) {
			cache.FillRectangle(GetSliderBackgroundBrush(cache, section), section.SliderPlaceBounds);
			DrawSliderBorder(cache, section);
			if(section.CanResize)
				DrawSliderContent(cache, section, ((VRuler)section.Ruler).CanResizeSection(section));
		}
		protected override void DrawRightMargin(GraphicsCache cache, Rectangle rect) {
			cache.FillRectangle(GetRightMarginBrush(cache), rect);
		}
		protected virtual Brush GetRightMarginBrush(GraphicsCache cache) {
			return SystemBrushes.ControlDark;
		}
		protected override void DrawShadowRect(GraphicsCache cache, Rectangle rect, int shadowLevel, RulerOrientation orientation) {
			cache.FillRectangle(FlatPaintHelper.GetBrushByBandLevel(shadowLevel), rect);
		}
		protected override void DrawSelectionRect(GraphicsCache cache, Rectangle rect, RulerOrientation orientation) {					   
			cache.FillRectangle(SelectionBrush, rect);
		}
		
		protected override void DrawSection(GraphicsCache cache, Rectangle rect, RulerOrientation orientation) {			
			cache.FillRectangle(SystemBrushes.Window, rect);
		}
		/// <summary>
		/// Light 1-px lines run along the left and top edges and dark ones along the right and
		/// bottom, giving a raised look. Example: SliderPlaceBounds (0,0,20,8) gives light
		/// (0,0,1,8) and (0,0,20,1), and dark (19,0,1,8) and (0,7,20,1).
		/// </summary>
		protected virtual void DrawSliderBorder(GraphicsCache cache, VRulerSection section) {
			Rectangle leftTopBounds = section.SliderPlaceBounds;
			Rectangle rightBottomBounds = section.SliderPlaceBounds;
			leftTopBounds.Width = 1;
			rightBottomBounds.Height = 1;
			cache.FillRectangle(innerBrush, leftTopBounds);
			cache.FillRectangle(innerBrush, rightBottomBounds);
			Rectangle sliderPlaceBounds = section.SliderPlaceBounds;
			leftTopBounds.X = sliderPlaceBounds.Right - 1;
			rightBottomBounds.Y = section.SliderPlaceBounds.Bottom - 1;
			cache.FillRectangle(outerBrush, leftTopBounds);
			cache.FillRectangle(outerBrush, rightBottomBounds);
		}
		protected virtual Brush GetSliderBackgroundBrush(GraphicsCache cache, VRulerSection section) {
			return FlatPaintHelper.GetBrushByBandLevel(section.Level);
		}
		protected virtual Brush GetSliderContentInnerBrush(GraphicsCache cache) {
			return innerBrush;
		}
		protected virtual Brush GetSliderContentOuterBrush(GraphicsCache cache) {
			return outerBrush;
		}
		protected virtual Brush GetSliderContentBrush(GraphicsCache cache) {
			return contentBrush;
		}
		/// <summary>
		/// Draws two 1-px lines at dy-2 and dy+2 around the slider's center row, each followed one
		/// row lower by a light line starting one pixel further right. Example: slider X 0 and
		/// width 20 give x = 2 and right = 17, so the first lines are 15 px wide and the light ones
		/// 14 px.
		/// </summary>
		private void DrawSliderContent(GraphicsCache cache, VRulerSection section, bool canResize) {
			int dy = RectHelper.CenterOf(section.SliderPlaceBounds).Y;
			int x, right;
			Rectangle rect1, rect2;
			Brush b;
			{
				x = section.SliderPlaceBounds.X + 2;
				right = section.SliderPlaceBounds.Right - 2 - 1;
				rect1 = new Rectangle(x, dy - 2, right - x, 1);
				rect2 = new Rectangle(x, dy + 2, right - x, 1);
				b = canResize ? GetSliderContentBrush(cache) : GetSliderContentOuterBrush(cache);
				cache.FillRectangle(b, rect1);
				cache.FillRectangle(b, rect2);
				
				x++;
				rect1 = new Rectangle(x, dy - 1, right - x, 1);
				rect2 = new Rectangle(x, dy  + 3, right - x, 1);
				cache.FillRectangle(GetSliderContentInnerBrush(cache), rect1);
				cache.FillRectangle(GetSliderContentInnerBrush(cache), rect2);
			}
		}
	}
}
