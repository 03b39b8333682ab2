/*
 * Report bands and the shapes, images and lines printed inside them, plus the running-total
 * bookkeeping for STRING controls. A container positions itself and its children in Init. GetMeta
 * then records into a fresh metafile, in order: the report graphics, the container's user graphics
 * and each visible child. From that it removes skipped rows, clamps the size to the min/max limits
 * and, when a background colour applies, lays the content over a filled copy. PaintMeta plays the
 * finished metafile onto the report's page graphics. TallyList, tallysave and tallydesc compute,
 * reset, save and restore the STRING totals.
 */
using Clarion.Controls;
using Clarion.Controls.Reports;
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace Clarion.Controls.Reports
{
    /// <summary>
    /// Report band that owns child controls and turns them into a metafile. The extents, size
    /// limits and user graphics below are shared between Print, GetMeta and UpdateExtent, so
    /// GetMeta must run before PaintMeta uses its result.
    /// </summary>
    public class CRepControlContainer : CRepControl, IClaControlContainer, IClaControl
    {
        /// <summary>
        /// Created on first access through ClaControls, so code inside this class should read
        /// children through that property rather than this field.
        /// </summary>
        private ClaControlCollection m_Ctrls;
        /// <summary>
        /// Largest right and bottom edges seen while recording. GetMeta resets both to zero, and
        /// they are grown by UpdateExtent and by the graphics Print calls that receive them by ref.
        /// </summary>
        private int m_maxx;
        private int m_maxy;
        /// <summary>
        /// Size limits in pixels, converted from the property value in SetProperty. A max of zero
        /// means no cap in GetMeta, and a min of zero means no floor.
        /// </summary>
        private int m_maxheight;
        private int m_minheight;
        private int m_maxwidth;
        private int m_minwidth;
        /// <summary>
        /// Keep and page flags, stored as given and read back unchanged through GetProperty.
        /// </summary>
        public int m_keepprior;
        public int m_keepnext;
        public int m_pagebefore;
        public int m_pageafter;
        /// <summary>
        /// Extra drawing surface for user output, created on demand by GetTargetGraphics and
        /// printed beneath the children in every GetMeta call.
        /// </summary>
        private CMetaGraphics m_UserGraphics;

        // Static methods
        public static CValidator GetValidator()
        {
            return new CRepControlContainer.CContainerValidator();
        }

        // Instance properties
        [ClaAttribute]
        public ClaIntVal PAGEBEFORE { set {
                if (value.IsDefault)
                    m_pagebefore = 0;
                m_pagebefore = value.Value;
            } }
        [ClaAttribute]
        public ClaIntVal PAGEAFTER { set {
                if (value.IsDefault)
                    m_pageafter = 0;
                m_pageafter = value.Value;
            } }
        [ClaAttribute]
        public ClaIntVal WITHPRIOR { set {
                // A default value (the attribute given with no number) turns the keep flag on as
                // 1; otherwise the supplied number is stored as is. WITHNEXT below follows the
                // same rule.
                if (value.IsDefault)
                    m_keepprior = 1;
                else
                    m_keepprior = value.Value;
            } }
        [ClaAttribute]
        public ClaIntVal WITHNEXT { set {
                if (value.IsDefault)
                    m_keepnext = 1;
                else
                    m_keepnext = value.Value;
            } }
        /// <summary>
        /// Lazily creates the collection with this container as owner, so it is never null for
        /// callers.
        /// </summary>
        public ClaControlCollection ClaControls { get {
                if (m_Ctrls == null)
                    m_Ctrls = new ClaControlCollection(this);
                return m_Ctrls;
            } }
        /// <summary>
        /// Footer, Header and Form each return the first direct child whose exact runtime type
        /// matches, or null when there is none.
        /// </summary>
        public FOOTER Footer { get {
                return ((FOOTER)this.FindByType(typeof(FOOTER)));
            } }
        public HEADER Header { get {
                return ((HEADER)this.FindByType(typeof(HEADER)));
            } }
        public FORM Form { get {
                return ((FORM)this.FindByType(typeof(FORM)));
            } }

        // Instance methods
        public IClaControl FindByID(int nID)
        {
            return this.ClaControls.FindByID(nID);
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of tp does not match. Children are searched
        /// in collection order and the first match wins.
        /// </summary>
        public CRepControl FindByType(Type tp)
        {
            foreach (CRepControl control in this.ClaControls)
            {
                if (control.GetType() == tp)
                {
                    return control;
                }
            }
            return null;
        }

        /// <summary>
        /// Every call returns the same instance once it exists, so anything drawn on it appears in
        /// each later GetMeta recording.
        /// </summary>
        public CMetaGraphics GetTargetGraphics()
        {
            if (this.m_UserGraphics == null)
            {
                this.m_UserGraphics = new CMetaGraphics(this.GetReport());
            }
            return this.m_UserGraphics;
        }

        /// <summary>
        /// The container's own coordinates are resolved by the report before any child is
        /// initialised.
        /// </summary>
        public override void Init()
        {
            base.GetReport().SetCoords(ref this.m_Area, this, false);
            foreach (CRepControl control in this.ClaControls)
            {
                control.Init();
            }
        }

        /// <summary>
        /// Clears the surface to the band's background colour (own or inherited) when one exists.
        /// It then prints each visible child and, after each one, feeds that child's real area into
        /// the extents and into the skip list together with the keep flag the child's Print
        /// returned. Hidden children leave no extent or skip entry. The method always reports true.
        /// </summary>
        public override bool Print(ClaGraphics gr)
        {
            Color color = this.GetBKGColor();
            Color nearestColor = gr.m_Graphics.GetNearestColor(color);
            if (color != Color.Empty)
            {
                gr.m_Graphics.Clear(nearestColor);
            }
            foreach (CRepControl control in this.ClaControls)
            {
                if (control.HIDE)
                {
                    continue;
                }
                bool keepflag = control.Print(gr);
                Rectangle areaReal = control.GetAreaReal(gr.m_Graphics);
                control.UpdateExtents(areaReal.Right, areaReal.Bottom);
                control.AddSkipList(keepflag, areaReal.Top, areaReal.Bottom);
            }
            return true;
        }

        public void PaintMeta(ClaMetafile mf, int x, int y, bool listheader)
        {
            REPORT report = this.GetReport();
            // An absolute container ignores the caller's offset. For example, with m_Area.X = 50
            // and x = 100 the band plays at 150, but an absolute band plays at 50.
            if ((this.ClaFlags & CtrlFlags.DFabsolute) == CtrlFlags.DFabsolute)
            {
                x = 0;
                y = 0;
            }
            Point point = new Point(0);
            point.X = this.m_Area.X + x;
            point.Y = this.m_Area.Y + y;
            // Plays the recorded content first and then the delayed items at the same point, so
            // delayed output lands on top of it.
            mf.Play(report.m_PageGraphics, point.X, point.Y);
            mf.PaintDelayed(report.m_PageGraphics, point);
        }

        /// <summary>
        /// Builds the band's metafile and returns its final size through the ref arguments. Marking
        /// this band as the report's current band comes first, ahead of any printing. The extents
        /// are reset, the report graphics, user graphics and children are recorded, and skipped
        /// rows are subtracted. The result is clamped to the limits. Null is returned for a zero
        /// width or height, although width and height are still written back.
        /// </summary>
        public ClaMetafile GetMeta(ref int width, ref int height, CMetaGraphics reportgraphics)
        {
            REPORT report = this.GetReport();
            report.m_CurrentBand = this;
            this.m_maxy = 0;
            this.m_maxx = 0;
            ClaMetafile metafile = new ClaMetafile(report.Printer.CreateMeta());
            ClaGraphics gr = new ClaGraphics(metafile, false);
            this.PrintMarker(gr.m_Graphics, ".");
            if (reportgraphics != null)
            {
                reportgraphics.Print(gr.m_Graphics, ref this.m_maxx, ref this.m_maxy);
            }
            if (this.m_UserGraphics != null)
            {
                this.m_UserGraphics.Print(gr.m_Graphics, ref this.m_maxx, ref this.m_maxy);
            }
            this.Print(gr);
            // Recording ends here, before DoSkips works on the metafile. DoSkips receives the
            // metafile by ref and so may replace it, and it returns the number of rows removed.
            gr.Dispose();
            int skippedRows = report.DoSkips(ref metafile);
            // Ensures the extents cover at least the band's own area. For example, an area 400
            // wide with m_maxx = 300 raises m_maxx to 400.
            this.UpdateExtent((this.m_Area.Right - this.m_Area.Left), (this.m_Area.Bottom - this.m_Area.Top));
            // The height includes the top offset and excludes skipped rows. For example, m_maxy
            // 200, top 10 and 30 skipped rows give 180.
            height = (this.m_maxy + this.m_Area.Top) - skippedRows;
            width = this.m_maxx + this.m_Area.Left;
            // The minimum is checked first, and the maximum applies only when the height is not
            // below it and is non-zero. With the 180 above, a minimum of 250 yields 250 and a
            // maximum of 150 yields 150. Width is clamped the same way.
            if (height < this.m_minheight)
            {
                height = this.m_minheight;
            }
            else if (this.m_maxheight > 0 && height > this.m_maxheight)
            {
                height = this.m_maxheight;
            }
            if (width < this.m_minwidth)
            {
                width = this.m_minwidth;
            }
            else if (this.m_maxwidth > 0 && width > this.m_maxwidth)
            {
                width = this.m_maxwidth;
            }
            if (width == 0 || height == 0)
            {
                return null;
            }
            // With a background colour, a second metafile is filled with a rectangle of m_maxx by
            // m_maxy minus skipped rows, and the recorded content is drawn over it. The delay list
            // is carried across so that PaintMeta still paints the delayed items.
            Color backColor = this.GetBKGColor();
            if (backColor != Color.Empty)
            {
                Rectangle rectangle = new Rectangle(0, 0, this.m_maxx, (this.m_maxy - skippedRows));
                ClaMetafile filledMetafile = new ClaMetafile(report.Printer.CreateMeta());
                ClaGraphics filledGr = new ClaGraphics(filledMetafile, false);
                Graphics filledGraphics = filledGr.m_Graphics;
                filledGraphics.FillRectangle(new SolidBrush(backColor), rectangle);
                filledGraphics.DrawImage(metafile.m_Metafile, new Point(0, 0));
                filledGraphics.Dispose();
                filledMetafile.m_DelayList = metafile.m_DelayList;
                return filledMetafile;
            }
            return metafile;
        }

        /// <summary>
        /// Only ever grows the extents and never shrinks them.
        /// </summary>
        public void UpdateExtent(int x, int y)
        {
            if (x > this.m_maxx)
            {
                this.m_maxx = x;
            }
            if (y > this.m_maxy)
            {
                this.m_maxy = y;
            }
        }

        public void __SaveUserGraph(string file)
        {

        }

        /// <summary>
        /// Runs the report's tally list with this container as the trigger. Values are deferred
        /// through di when it is given.
        /// </summary>
        public void TallyFields(delayinfo di)
        {
            REPORT report = this.GetReport();
            report.m_Tallies.tallyfields(this, di);
            return;
        }

        /// <summary>
        /// A DETAIL tallies only when it is itself the trigger. Any other container with no parent
        /// BREAK tallies for every trigger; otherwise the answer comes from its parent break's
        /// IsParent test against the trigger's parent break.
        /// </summary>
        public bool TestTally(CRepControlContainer trigger)
        {
            if (this.GetType() == typeof(DETAIL))
            {
                return (trigger == this);
            }
            BREAK parentBreak = this.GetParentBreak();
            if (parentBreak == null)
            {
                return true;
            }
            return (parentBreak.IsParent(trigger.GetParentBreak()));
        }

        /// <summary>
        /// Uses this control's colour if set, otherwise walks up the parents. The cast requires
        /// every parent on the way up to be a container. Color.Empty means no background anywhere
        /// in the chain.
        /// </summary>
        private Color GetBKGColor()
        {
            if (this.m_color != null)
            {
                return ClaCOLOR.GetColor(this.m_color.color);
            }
            if (this.Parent != null)
            {
                return ((CRepControlContainer)this.Parent).GetBKGColor();
            }
            return Color.Empty;
        }

        /// <summary>
        /// Base properties are tried first. A value that fails integer conversion is treated as 0
        /// because the exception is swallowed. Width limits are converted with AtToPixelX and
        /// height limits with AtToPixelY, so the fields always hold pixels.
        /// </summary>
        protected override bool SetProperty(EProp prop, object val)
        {
            bool handled = base.SetProperty(prop, val);
            if (handled)
            {
                return true;
            }
            int intValue = 0;
            try
            {
                intValue = RTLSupport.CastObjectToInt(val);
            }
            catch (Exception)
            {
            }
            switch (prop)
            {
                case EProp.withprior:
                    this.m_keepprior = intValue;
                    break;
                case EProp.withnext:
                    this.m_keepnext = intValue;
                    break;
                case EProp.pagebefore:
                    this.m_pagebefore = intValue;
                    break;
                case EProp.pageafter:
                    this.m_pageafter = intValue;
                    break;
                case EProp.minwidth:
                    this.m_minwidth = this.GetReport().AtToPixelX(intValue);
                    break;
                case EProp.maxwidth:
                    this.m_maxwidth = this.GetReport().AtToPixelX(intValue);
                    break;
                case EProp.minheight:
                    this.m_minheight = this.GetReport().AtToPixelY(intValue);
                    break;
                case EProp.maxheight:
                    this.m_maxheight = this.GetReport().AtToPixelY(intValue);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Mirrors SetProperty: the keep and page flags come back as stored, and the size limits
        /// are converted from pixels back with PixelToAtX/Y. The result is boxed as an int.
        /// </summary>
        protected override object GetProperty(EProp prop)
        {
            int num;
            switch (prop)
            {
                case EProp.withprior:
                    num = this.m_keepprior;
                    break;
                case EProp.withnext:
                    num = this.m_keepnext;
                    break;
                case EProp.pagebefore:
                    num = this.m_pagebefore;
                    break;
                case EProp.pageafter:
                    num = this.m_pageafter;
                    break;
                case EProp.minwidth:
                    num = this.GetReport().PixelToAtX(this.m_minwidth);
                    break;
                case EProp.maxwidth:
                    num = this.GetReport().PixelToAtX(this.m_maxwidth);
                    break;
                case EProp.minheight:
                    num = this.GetReport().PixelToAtY(this.m_minheight);
                    break;
                case EProp.maxheight:
                    num = this.GetReport().PixelToAtY(this.m_maxheight);
                    break;
                default:
                    return base.GetProperty(prop);
            }
            return num;
        }

        /// <summary>
        /// Reaches a child's property by its ID. A negative index selects the single-index
        /// property. Getting from an unknown ID yields an empty string, and setting one does
        /// nothing.
        /// </summary>
        public object this[int nFeq, int propID, int index]
        {
            get
            {
                IClaControl control = this.FindByID(nFeq);
                if (control != null)
                {
                    if (index < 0)
                    {
                        return control[propID];
                    }
                    return control[propID, index];
                }
                return "";
            }
            set
            {
                IClaControl control = this.FindByID(nFeq);
                if (control == null)
                {
                    return;
                }
                if (index < 0)
                {
                    control[propID] = value;
                    return;
                }
                control[propID, index] = value;
            }
        }

        // Nested Types
        public class CContainerValidator : CRepControl.CSimpleValidator
        {
            // Instance methods
            public override CValidateResult[] Validate()
            {
                // Only a REPORT adds the base results and checks that the REPORT attribute's first
                // parameter, when present, has a constant value. For a REPORT or a BREAK, each
                // second and later FOOTER or HEADER among the direct children is reported at that
                // child's position. Every child validator's own results are appended for all
                // container types.
                ArrayList list = new ArrayList();
                CValidateResult[] resultArray;
                if (this.ControlType == typeof(REPORT))
                {
                    resultArray = base.Validate();
                    if (resultArray != null)
                    {
                        foreach (CValidateResult item in resultArray)
                        {
                            list.Add(item);
                        }
                    }
                    CValidator.ClaAttribute attr = FindAttr("REPORT");
                    // A first parameter that is present but carries no value gets the
                    // MSG_NameMustConst error, positioned at the attribute.
                    if (attr != null && attr.Parameters.Length > 0 && !attr.Parameters[0].HasValue)
                    {
                        string code;
                        CValidateResult result = new CValidateResult();
                        result.Message = CErr.GetStr(ErrorMsg.MSG_NameMustConst, out code, new object[0]);
                        result.Code = code;
                        result.AttrCol = attr.Col;
                        result.AttrLine = attr.Line;
                        list.Add(result);
                    }
                }
                bool headerFound = false;
                bool footerFound = false;
                foreach (CValidator validator in this.Controls)
                {
                    if ((this.ControlType == typeof(REPORT)) || (this.ControlType == typeof(BREAK)))
                    {
                        if (validator.ControlType == typeof(FOOTER))
                        {
                            if (footerFound)
                            {
                                string code;
                                CValidateResult result = new CValidateResult();
                                result.Message = CErr.GetStr(ErrorMsg.MSG_FOOTERAlready, out code, new object[0]);
                                result.Code = code;
                                result.AttrCol = validator.Col;
                                result.AttrLine = validator.Line;
                                list.Add(result);
                            }
                            else
                            {
                                footerFound = true;
                            }
                        }
                        if (validator.ControlType == typeof(HEADER))
                        {
                            if (headerFound)
                            {
                                string code;
                                CValidateResult result = new CValidateResult();
                                result.Message = CErr.GetStr(ErrorMsg.MSG_HEADERAlready, out code, new object[0]);
                                result.Code = code;
                                result.AttrCol = validator.Col;
                                result.AttrLine = validator.Line;
                                list.Add(result);
                            }
                            else
                            {
                                headerFound = true;
                            }
                        }
                    }
                    resultArray = validator.Validate();
                    if (resultArray != null)
                    {
                        foreach (CValidateResult result in resultArray)
                        {
                            list.Add(result);
                        }
                    }
                }
                return (CValidateResult[])list.ToArray(typeof(CValidateResult));
            }
        }
    }



    /// <summary>
    /// Rectangle shape that can be drawn with rounded corners when ROUND is set.
    /// </summary>
    public class BOX : CRepShapeControl
    {
        private bool m_bRound;
        // Static methods
        public static CValidator GetValidator()
        {
            // Reuses the generic control validator, retyped to BOX.
            CSimpleValidator validator = (CSimpleValidator)CRepControl.GetValidator();
            validator.SetType(typeof(BOX));
            return validator;
        }

        // Instance properties
        [ClaAttribute]
        public bool ROUND { get {
                return this.m_bRound;
            } set { this.m_bRound = value;
            } }

        
        /// <summary>
        /// Hands the control's position to AddCtlPos and then draws at the origin, so the shape's
        /// coordinates are relative to the control. A rounded box is drawn entirely by
        /// DrawRoundRect.
        /// </summary>
        public override bool Print(ClaGraphics cgr)
        {
            Graphics graphics = cgr.m_Graphics;
            cgr.AddCtlPos(this.m_Area.X, this.m_Area.Y, this.m_Area.Height);
            if (this.m_bRound)
            {
                this.DrawRoundRect(graphics);
                return true;
            }
            Rectangle rect = this.m_Area;
            rect.X = 0;
            rect.Y = 0;
            // SetDefaultSize receives the rectangle by ref and so may change its size before
            // drawing.
            this.SetDefaultSize(ref rect, graphics);
            Pen pn = this.GetPen();
            graphics.DrawRectangle(pn, rect);
            Brush fl = this.GetFillBrush();
            if (fl != null)
            {
                graphics.FillRectangle(fl, rect);
            }
            return true;
        }

        /// <summary>
        /// Applies the same origin and default-size handling as Print before delegating to the
        /// static drawer.
        /// </summary>
        private void DrawRoundRect(Graphics gr)
        {
            Rectangle rectangle = this.m_Area;
            rectangle.X = 0;
            rectangle.Y = 0;
            this.SetDefaultSize(ref rectangle, gr);
            DrawRoundRect(gr, rectangle, this.GetPen(), this.GetFillBrush());
        }

        /// <summary>
        /// Builds a closed outline clockwise from the top edge, using 20×20 arcs for the corners,
        /// so each corner has a radius of 10. For example, area (0,0,100,50) gives a top edge from
        /// x 10 to 90 and a top-right arc inside x 80–100, y 0–20. The pen's join is switched to
        /// Round for drawing and then put back, so the caller's pen is returned as it was given.
        /// </summary>
        public static void DrawRoundRect(Graphics gr, Rectangle area, Pen pen, Brush fill)
        {
            System.Drawing.Drawing2D.LineJoin join;
            Rectangle rect;
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddLine(new Point((area.Left + 10), area.Top), new Point((area.Right - 10), area.Top));
            rect = new Rectangle((area.Right - 20), area.Top, 20, 20);
            path.AddArc(rect, -90.0f, 90.0f);
            path.AddLine(new Point(area.Right, (area.Top + 10)), new Point(area.Right, (area.Bottom - 10)));
            rect = new Rectangle((area.Right - 20), (area.Bottom - 20), 20, 20);
            path.AddArc(rect, 0.0f, 90.0f);
            path.AddLine(new Point((area.Right - 10), area.Bottom), new Point((area.Left + 10), area.Bottom));
            rect = new Rectangle(area.Left, (area.Bottom - 20), 20, 20);
            path.AddArc(rect, 90.0f, 90.0f);
            path.AddLine(new Point(area.Left, (area.Bottom - 10)), new Point(area.Left, (area.Top + 10)));
            rect = new Rectangle(area.Left, area.Top, 20, 20);
            path.AddArc(rect, 180.0f, 90.0f);
            join = pen.LineJoin;
            pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            gr.DrawPath(pen, path);
            if (fill != null)
            {
                gr.FillPath(fill, path);
            }
            pen.LineJoin = join;
        }

        
        /// <summary>
        /// Base properties are handled first. ROUND takes any non-zero integer as true, and a
        /// conversion failure here propagates to the caller.
        /// </summary>
        protected override bool SetProperty(EProp prop, object val)
        {
            bool handled = (base.SetProperty(prop, val));
            if (!handled)
            {
                if (prop == EProp.round)
                {
                    int num = (RTLSupport.CastObjectToInt(val));
                    this.ROUND = !(num == 0);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reports ROUND as 1 or 0, matching the values SetProperty accepts.
        /// </summary>
        protected override object GetProperty(EProp prop)
        {
            if (prop == EProp.round)
            {
                return (this.ROUND ? 1 : 0);
            }
            return base.GetProperty(prop);
        }
    }


    /// <summary>
    /// Ellipse shape filling the control's area.
    /// </summary>
    public class ELLIPSE : CRepShapeControl
    {
        // Static methods
        public static CValidator GetValidator()
        {
            CSimpleValidator validator = (CSimpleValidator)CRepControl.GetValidator();
            validator.SetType(typeof(ELLIPSE));
            return validator;
        }

        // Instance methods
        public override bool Print(ClaGraphics cgr)
        {
            // As in BOX, the position goes to AddCtlPos. The origin is zeroed after
            // SetDefaultSize, so the ellipse is always drawn at the control's top-left.
            Graphics graphics = cgr.m_Graphics;
            cgr.AddCtlPos(this.m_Area.X, this.m_Area.Y, this.m_Area.Height);
            Rectangle rect = this.m_Area;
            this.SetDefaultSize(ref rect, graphics);
            rect.X = 0;
            rect.Y = 0;
            Pen pn = this.GetPen();
            graphics.DrawEllipse(pn, rect);
            Brush fl = this.GetFillBrush();
            if (fl != null)
            {
                graphics.FillEllipse(fl, rect);
            }
            return true;
        }
    }

    /// <summary>
    /// Picture control that can load its image from a file, an embedded resource or a blob, and can
    /// draw it stretched, centred or tiled.
    /// </summary>
    public class IMAGE : CRepControl
    {
        // Fields
        public const string m_ClaRes = "Clarion.IMAGE";
        private string m_File;
        private Image m_img;
        private System.Resources.ResourceManager m_rm;
        private bool m_bTiled;
        private bool m_bCentered;
        /// <summary>
        /// One list per thread. The image validator adds each resolved image path to it and never
        /// adds the same path twice.
        /// </summary>
        [ThreadStatic]
        public static ArrayList m_ImageList;

        // Static methods
        public static CValidator GetValidator()
        {
            return new IMAGE.CImageValidator();
        }

        /// <summary>
        /// Rescales a size between resolutions. For example, 300 pixels at 96 dpi becomes 1875 at
        /// 600 dpi.
        /// </summary>
        private static SizeF ConvertSize(SizeF src, float srcDpiX, float srcDpiY, float destDpiX, float destDpiY)
        {
            SizeF sizeF = new SizeF(0.0f, 0.0f);
            sizeF.Width = (((src.Width * destDpiX) / srcDpiX));
            sizeF.Height = (((src.Height * destDpiY) / srcDpiY));
            return sizeF;
        }

        /// <summary>
        /// Converts the image's natural size to the target's resolution and fills a zero width or
        /// height with it. Tiling takes priority over centring, and otherwise the image is
        /// stretched to the area. The method always returns true.
        /// </summary>
        public static bool Draw(Graphics gr, Image img, Rectangle area, bool bTiled, bool bCentered)
        {
            SizeF size = img.Size;
            SizeF origSize = ConvertSize(size, img.HorizontalResolution, img.VerticalResolution, gr.DpiX, gr.DpiY);
            if (area.Width == 0)
            {
                area.Width = (int)origSize.Width;
            }
            if (area.Height == 0)
            {
                area.Height = (int)origSize.Height;
            }
            if (bTiled)
            {
                // One extra tile is counted in each direction to cover any remainder. For example,
                // an area 250 wide with 100-wide tiles gives 3 columns, and the third column's
                // tile is cut at 250.
                int tilesAcross = (int)(area.Width / origSize.Width) + 1;
                int tilesDown = (int)(area.Height / origSize.Height) + 1;
                for (int column = 0; column < tilesAcross; column++)
                {
                    for (int row = 0; row < tilesDown; row++)
                    {
                        RectangleF drawRect = new RectangleF(area.X + origSize.Width * column, area.Y + origSize.Height * row, origSize.Width, origSize.Height);
                        SizeF drawSize = origSize;
                        // Tiles that overrun the area are shortened on the page. The matching
                        // source part is converted back to the image's own resolution, so clipped
                        // tiles are cropped rather than squashed.
                        if (drawRect.Bottom > area.Bottom)
                        {
                            drawSize.Height -= drawRect.Bottom - area.Bottom;
                            drawRect.Height = area.Bottom - drawRect.Y;
                        }
                        if (drawRect.Right > area.Right)
                        {
                            drawSize.Width -= drawRect.Right - area.Right;
                            drawRect.Width = area.Right - drawRect.X;
                        }
                        SizeF realSize = ConvertSize(drawSize, gr.DpiX, gr.DpiY, img.HorizontalResolution, img.VerticalResolution);
                        RectangleF srcRect = new RectangleF(0.0f, 0.0f, realSize.Width, realSize.Height);
                        gr.DrawImage(img, drawRect, srcRect, GraphicsUnit.Pixel);
                    }
                }
            }
            else if (bCentered)
            {
                RectangleF rectangle = new RectangleF(0.0f, 0.0f, 0.0f, 0.0f);
                // Places the image's natural size in the middle of the area. For example, an area
                // 200 wide holding a 120-wide image gets a left offset of 40. A larger image gets
                // a negative offset and overhangs.
                rectangle.X = ((float)((area.Width - origSize.Width) / 2f + area.X));
                rectangle.Y = ((float)((area.Height - origSize.Height) / 2f + area.Y));
                rectangle.Width = origSize.Width;
                rectangle.Height = origSize.Height;
                gr.DrawImage(img, rectangle);
            }
            else if (area.Width == 0 || area.Height == 0)
            {
                gr.DrawImage(img, new Point(area.X, area.Y));
            }
            else
            {
                gr.DrawImage(img, area);
            }
            return true;
        }

        
        /// <summary>
        /// Without a loaded image, nothing is drawn and no position is registered, and false is
        /// returned; the container passes that result to AddSkipList as the keep flag.
        /// </summary>
        public override bool Print(ClaGraphics cgr)
        {
            if (this.m_img == null)
            {
                return false;
            }
            Graphics graphics = cgr.m_Graphics;
            cgr.AddCtlPos(this.m_Area.X, this.m_Area.Y, this.m_Area.Height);
            Rectangle rect = this.m_Area;
            rect.X = 0;
            rect.Y = 0;
            return Draw(graphics, this.m_img, rect, this.m_bTiled, this.m_bCentered);
        }

        /// <summary>
        /// Base properties are tried first. Setting the text stores the name and loads the image
        /// from that file straight away, so a bad path throws here. The bits and blob properties
        /// both go through FromBlob.
        /// </summary>
        protected override bool SetProperty(EProp prop, object val)
        {
            bool handled = (base.SetProperty(prop, val));
            if (!handled)
            {
                int num = (RTLSupport.CastObjectToInt(val));
                switch (prop)
                {
                    case EProp.tiled:
                        this.TILED = !(num == 0);
                        break;
                    case EProp.centered:
                        this.CENTERED = !(num == 0);
                        break;
                    case EProp.text:
                        this.FileName = val.ToString();
                        this.m_img = Image.FromFile(this.FileName);
                        break;
                    case EProp.imagebits:
                    case EProp.imageblob:
                        this.FromBlob(val);
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }

        // Constructors
        public IMAGE()
        {
            this.m_File = "";
        }

        /// <summary>
        /// A non-empty name is looked up among the calling assembly's resources under m_ClaRes. An
        /// empty name leaves the control with no image.
        /// </summary>
        public IMAGE(string file)
        {
            this.m_File = file;
            if (file.Length > 0)
            {
                Assembly assembly = Assembly.GetCallingAssembly();
                this.m_rm = new ResourceManager(m_ClaRes, assembly);
                this.m_img = (Image)this.m_rm.GetObject(this.m_File);
            }
        }

        // Instance properties
        public string FileName { get {
                return this.m_File;
            } set {
                this.m_File = value;
            } }
        [ClaAttribute]
        public bool TILED { get {
                return this.m_bTiled;
            } set {
                this.m_bTiled = value;
            } }
        [ClaAttribute]
        public bool CENTERED { get {
                return this.m_bCentered;
            } set {
                this.m_bCentered = value;
            } }

        /// <summary>
        /// Only a ClaString blob is accepted, and an empty one leaves the current image unchanged.
        /// The stream is left open because Image.FromStream needs it for as long as the image is
        /// used.
        /// </summary>
        protected void FromBlob(object blob)
        {
            if (blob is ClaString)
            {
                ClaString claString = (ClaString)blob;
                byte[] b = claString.GetBytes();
                if (b.Length == 0)
                {
                    return;
                }
                MemoryStream stream = new MemoryStream(b);
                this.m_img = Image.FromStream(stream);
            }
        }

        /// <summary>
        /// Null is ignored. Otherwise the string's bytes, as ClaString produces them, are decoded
        /// as an image.
        /// </summary>
        protected void FromString(string str)
        {
            ClaString claString;
            MemoryStream stream;
            byte[] buffer;
            if (str == null)
            {
                return;
            }
            claString = new ClaString(str);
            buffer = claString.GetBytes();
            stream = new MemoryStream(buffer);
            this.m_img = Image.FromStream(stream);
        }

        /// <summary>
        /// Writes the image in its original format and returns the bytes wrapped as a ClaString. An
        /// empty string means there is no image.
        /// </summary>
        protected string SaveToString()
        {
            MemoryStream stream;
            byte[] buffer;
            ClaString claString;
            if (this.m_img == null)
            {
                return "";
            }
            stream = new MemoryStream();
            this.m_img.Save(stream, this.m_img.RawFormat);
            buffer = stream.GetBuffer();
            claString = new ClaString();
            claString.AssignString(buffer);
            return claString.ToString();
        }

        /// <summary>
        /// Effective size in AT units. A width or height set in AT (not -1 and not 0) wins;
        /// otherwise the image's natural size at the report's resolution is used. For example, AT
        /// height -1 with a 96-pixel image at 96 dpi and a 600 dpi report gives PixelToAtY(600).
        /// </summary>
        private SizeF GetRealAtSz()
        {
            SizeF atSize = new SizeF(0.0f, 0.0f);
            SizeF imageSize = new SizeF(0.0f, 0.0f);
            if (this.m_img != null)
            {
                imageSize = ConvertSize(this.m_img.Size, this.m_img.HorizontalResolution, this.m_img.VerticalResolution, this.GetReport().m_DpiX, this.GetReport().m_DpiY);
            }
            if (base.AT != null)
            {
                if (base.AT.height != -1)
                {
                    atSize.Height = base.AT.height;
                }
                if (base.AT.width != -1)
                {
                    atSize.Width = base.AT.width;
                }
            }
            if (atSize.Height == 0f)
            {
                atSize.Height = this.GetReport().PixelToAtY((int)imageSize.Height);
            }
            if (atSize.Width == 0f)
            {
                atSize.Width = this.GetReport().PixelToAtX((int)imageSize.Width);
            }
            return atSize;
        }

        /// <summary>
        /// Height and width report the effective size from GetRealAtSz, truncated to int. The bits
        /// and blob properties return the serialized image string.
        /// </summary>
        protected override object GetProperty(EProp prop)
        {
            switch (prop)
            {
                case EProp.tiled:
                    return (this.TILED ? 1 : 0);
                case EProp.centered:
                    return (this.CENTERED ? 1 : 0);
                case EProp.text:
                    return this.FileName;
                case EProp.imagebits:
                case EProp.imageblob:
                    return this.SaveToString();
                case EProp.height:
                    return (int)this.GetRealAtSz().Height;
                case EProp.width:
                    return (int)this.GetRealAtSz().Width;
            }
            return base.GetProperty(prop);
        }

        // Nested Types
        private class CImageValidator : CRepControl.CSimpleValidator
        {
            // Constructors
            public CImageValidator() : base()
            {
                // Validator for IMAGE declarations; it checks that the file exists and rewrites
                // the parameter to the resolved path.
                this.SetType(typeof(IMAGE));
            }

            // Instance methods
            private string GenFullName(string file)
            {
                // A rooted path is returned unchanged. Otherwise the name is resolved through
                // RedType's Exists and OpenName methods, called by reflection with "." as the
                // second argument. An OpenName failure or null result falls through to a path
                // relative to the validator's m_File. For example, m_File "C:\src\app.clw" and
                // "logo.bmp" give "C:\src\logo.bmp".
                if (Path.IsPathRooted(file))
                {
                    return file;
                }
                if (this.RedFile != null && this.RedType != null)
                {
                    MethodInfo existsMethod = this.RedType.GetMethod("Exists");
                    bool exists = (bool)existsMethod.Invoke(this.RedFile, new object[] { file, "." });
                    if (exists)
                    {
                        string openName = null;
                        MethodInfo openNameMethod = this.RedType.GetMethod("OpenName");
                        try
                        {
                            openName = (string)openNameMethod.Invoke(this.RedFile, new object[] { file, "." });
                        }
                        catch
                        {
                        }
                        if (openName != null)
                        {
                            return openName;
                        }
                    }
                }
                string root = Path.GetPathRoot(this.m_File);
                string directory = Path.GetDirectoryName(this.m_File);
                string fullPath = Path.Combine(root, directory);
                fullPath = Path.Combine(fullPath, file);
                return fullPath;
            }

            
            /// <summary>
            /// Reports MSG_ImageMustConst when the first parameter is not a constant. A constant,
            /// non-empty name with an OrigValue is resolved and test-loaded, substituted into the
            /// source as the full path and recorded in m_ImageList; any exception becomes
            /// MSG_ImageNotFound naming the original string. Any new result is appended after the
            /// base results.
            /// </summary>
            public override CValidateResult[] Validate()
            {
                CValidateResult[] results = base.Validate();
                CValidator.ClaAttribute attribute = this.FindAttr("IMAGE");
                if (attribute.Parameters.Length > 0)
                {
                    CValidateResult result = null;
                    if (attribute.Parameters[0].HasValue)
                    {
                        string str = attribute.Parameters[0].Value.ToString();
                        if (str.Length > 0 && attribute.Parameters[0].OrigValue != null)
                        {
                            try
                            {
                                string filePath = this.GenFullName(str);
                                Image.FromFile(filePath);
                                attribute.Parameters[0].OrigValue.Substitute(filePath);
                                if (IMAGE.m_ImageList == null)
                                {
                                    IMAGE.m_ImageList = new ArrayList();
                                }
                                if (!IMAGE.m_ImageList.Contains(filePath))
                                {
                                    IMAGE.m_ImageList.Add(filePath);
                                }
                            }
                            catch (Exception)
                            {
                                string code;
                                result = new CValidateResult();
                                result.AttrCol = attribute.Col;
                                result.AttrLine = attribute.Line;
                                result.Message = CErr.GetStr(ErrorMsg.MSG_ImageNotFound, out code, new object[] { str });
                                result.Code = code;
                            }
                        }
                    }
                    else
                    {
                        string code;
                        result = new CValidateResult();
                        result.AttrCol = attribute.Col;
                        result.AttrLine = attribute.Line;
                        result.Message = CErr.GetStr(ErrorMsg.MSG_ImageMustConst, out code, new object[0]);
                        result.Code = code;
                    }
                    if (result != null)
                    {
                        CValidateResult[] allResults;
                        if (results == null)
                        {
                            allResults = new CValidateResult[] { result };
                        }
                        else
                        {
                            allResults = new CValidateResult[results.Length + 1];
                            int i = 0;
                            foreach (CValidateResult item in results)
                            {
                                allResults[i] = item;
                                i++;
                            }
                            allResults[i] = result;
                        }
                        return allResults;
                    }
                }
                return results;
            }
        }
    }

    /// <summary>
    /// Straight-line control drawn across its area.
    /// </summary>
    public class LINE : CRepGraphicControl
    {
        // Static methods
        public static CValidator GetValidator()
        {
            CSimpleValidator validator = (CSimpleValidator)CRepControl.GetValidator();
            validator.SetType(typeof(LINE));
            return validator;
        }

        // Instance methods
        public override bool Print(ClaGraphics cgr)
        {
            // Runs from the control's top-left to the point offset by width and height, so the
            // sign of each sets the line's direction.
            Graphics graphics = cgr.m_Graphics;
            cgr.AddCtlPos(this.m_Area.X, this.m_Area.Y, this.m_Area.Height);
            graphics.DrawLine(this.GetPen(), 0, 0, this.m_Area.Width, this.m_Area.Height);
            return true;
        }
    }



    /// <summary>
    /// List of STRING controls whose totals are reset and tallied together. Every element must be a
    /// STRING, or the loops throw on the cast.
    /// </summary>
    public class TallyList : ArrayList
    {
        /// <summary>
        /// Lets each STRING decide for itself whether this break resets it.
        /// </summary>
        public void resetfields(BREAK trigger)
        {
            foreach (STRING sTRING in this)
            {
                sTRING.Reset(trigger);
            }
        }

        /// <summary>
        /// Tallies every STRING that accepts the trigger, using the given mode. Non-null results
        /// are deferred through di when di is given and are otherwise dropped.
        /// </summary>
        public void tallyfields(BREAK trigger, delayinfo di, ETallyMode mode)
        {
            ClaAny any;
            foreach (STRING sTRING in this)
            {
                if (sTRING.TestTally(trigger))
                {
                    any = sTRING.Tally(mode);
                    if (any != null && di != null)
                    {
                        di.delay(sTRING, any);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the BREAK overload, driven by a container trigger and always in normal
        /// mode.
        /// </summary>
        public void tallyfields(CRepControlContainer trigger, delayinfo di)
        {
            ClaAny any;
            foreach (STRING sTRING in this)
            {
                if (sTRING.TestTally(trigger))
                {
                    any = sTRING.Tally(ETallyMode.tallynormal);
                    if (any != null && di != null)
                    {
                        di.delay(sTRING, any);
                    }
                }
            }
        }

        /// <summary>
        /// Page-number reset, again decided by each STRING.
        /// </summary>
        public void resetfields(int pageno)
        {
            foreach (STRING sTRING in this)
            {
                sTRING.Reset(pageno);
            }
        }
    }

    /// <summary>
    /// Snapshot of a STRING's total, count and, when the STRING has a function variable, that
    /// variable's value.
    /// </summary>
    internal class tallysave
    {
        private ClaAny Total = new ClaAny();
        private ClaAny UseTotal;
        private int count;

        /// <summary>
        /// UseTotal stays null when the STRING has no function variable, and restore then leaves
        /// the variable alone.
        /// </summary>
        public tallysave(STRING s)
        {
            this.Total.Value = s.m_Total.Value;
            this.count = s.m_Count;
            if (s.m_FuncVar.@var != null)
            {
                this.UseTotal = new ClaAny();
                this.UseTotal.Value = s.m_FuncVar.@var.Value;
                return;
            }
            this.UseTotal = null;
        }

        /// <summary>
        /// Writes the snapshot into whichever STRING it is given, which need not be the one it was
        /// taken from.
        /// </summary>
        public void restore(STRING s)
        {
            s.m_Total.Value = this.Total.Value;
            s.m_Count = this.count;
            if (s.m_FuncVar.@var != null)
            {
                s.m_FuncVar.Assign(this.UseTotal);
            }
        }
    }

    /// <summary>
    /// Holds a single control ID for tallydesc.
    /// </summary>
    public class tallyrec
    {
        public int m_tallyfeq;

        public tallyrec(int feq)
        {
            this.m_tallyfeq = feq;
            return;
        }
    }

    /// <summary>
    /// Set of control IDs (tallyrec items) paired with a last-in, first-out stack of tallysave
    /// snapshots.
    /// </summary>
    internal class tallydesc : ArrayList
    {
        // Fields
        private ArrayList m_stacked = new ArrayList();

        /// <summary>
        /// Linear search by ID.
        /// </summary>
        public bool testtally(int feq)
        {
            foreach (tallyrec rec in this)
            {
                if (rec.m_tallyfeq == feq)
                {
                    return true;
                }
            }
            return false;
        }

        public void push(STRING s)
        {
            this.m_stacked.Add(new tallysave(s));
        }

        /// <summary>
        /// Restores the newest snapshot into s and removes it. An empty stack throws.
        /// </summary>
        public void pop(STRING s)
        {
            int count = this.m_stacked.Count;
            count -= 1;
            tallysave save = (tallysave)this.m_stacked[count];
            save.restore(s);
            this.m_stacked.RemoveAt(count);
        }

        /// <summary>
        /// Exchanges the two newest snapshots, so at least two must be stacked.
        /// </summary>
        public void swap()
        {
            int count = this.m_stacked.Count;
            object top = this.m_stacked[(count - 1)];
            this.m_stacked[(count - 1)] = this.m_stacked[(count - 2)];
            this.m_stacked[(count - 2)] = top;
        }

        /// <summary>
        /// Drops the newest snapshot without restoring it.
        /// </summary>
        public void discard()
        {
            int count = this.m_stacked.Count;
            count -= 1;
            this.m_stacked.RemoveAt(count);
        }

        /// <summary>
        /// The index argument is not used. The ID is added only when absent, so the set holds no
        /// duplicates.
        /// </summary>
        public void SetIndex(int index, int feq)
        {
            if (!this.testtally(feq))
            {
                this.Add(new tallyrec(feq));
            }
        }

        /// <summary>
        /// Removes the entry at index when it lies below Count, and returns true once the set is
        /// empty.
        /// </summary>
        public bool RemoveIndex(int index)
        {
            if (index < this.Count)
            {
                this.RemoveAt(index);
            }
            return (this.Count == 0);
        }

        /// <summary>
        /// Returns the ID at index, or -1 when index is at or past the end.
        /// </summary>
        public int PushIndex(int index)
        {
            if (index < this.Count)
            {
                tallyrec rec = (tallyrec)this[index];
                return rec.m_tallyfeq;
            }
            return -1;
        }
    }
}
