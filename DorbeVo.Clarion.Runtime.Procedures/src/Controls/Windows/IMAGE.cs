/*
 * Implements an image control. At validation time the IMAGE attribute's file argument must be a
 * constant. A non-empty name is resolved to a full path, checked by loading it, substituted into
 * the declaration and recorded in a per-thread list. At run time the image comes from the calling
 * assembly's resources, a file, or blob bytes. The static Draw converts the image size between DPI
 * settings and then tiles, centres, draws at natural size or stretches the image into the area.
 */
using Clarion.Controls.Reports;
using System.Drawing;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Resources;
namespace Clarion.Controls.Windows
{
    public class IMAGE : CWinControl
    {
        public static CValidator GetValidator()
        {
            return new CImageValidator();
        }
        class CImageValidator : CGenericValidator
        {
            public CImageValidator() : base(typeof(IMAGE), false, new object[] {
                    "IMAGE", "AT", "USE", "DISABLE", "FULL", "SCROLL", "HIDE", "LAYOUT",
                    new string[] {"TILED", "CENTERED" },
                    new string[] {"HSCROLL","VSCROLL","HVSCROLL" }
                    }
                    ) { }
            /// <summary>
            /// A rooted path is returned unchanged. If RedFile and RedType are set, their Exists
            /// and OpenName methods are called by reflection; an exception from OpenName is
            /// swallowed, and a null result falls through. Otherwise the name is joined to the
            /// directory of m_File: with m_File "C:\src\app.clw" and file "logo.bmp", the directory
            /// "C:\src" is rooted, so the first Combine yields it and the result is
            /// "C:\src\logo.bmp".
            /// </summary>
            string GenFullName(string file)
            {
                if (Path.IsPathRooted(file))
                    return file;

                if (RedFile != null && RedType != null)
                {
                    MethodInfo m = RedType.GetMethod("Exists");
                    // Checks existence first, so OpenName is only asked for a name the redirection
                    // knows about.
                    bool bExists = (bool)m.Invoke(RedFile, new object[] { file, "."});
                    if (bExists)
                    {
                        string opname = null;
                        MethodInfo mn = RedType.GetMethod("OpenName");
                        try
                        {
                            opname = (string)mn.Invoke(RedFile, new object[] { file, "." });
                        }
                        catch { }
                        if (opname != null)
                            return opname;
                    }
                }
                string sDir = Path.GetPathRoot(m_File);
                string filename = Path.GetDirectoryName(m_File);
                string fullname = Path.Combine(sDir, filename);
                fullname = Path.Combine(fullname, file);
                return fullname;
            }
            /// <summary>
            /// Starts from the base results. The file check runs only when the first IMAGE
            /// parameter has a non-empty value and an original value; an empty name skips it. A
            /// parameter without a value is reported as not constant. At most one image error is
            /// produced, and it is appended after the base errors.
            /// </summary>
            public override CValidateResult[] Validate()
            {
                CValidateResult[] clearResults = base.Validate();
                ClaAttribute attr = FindAttr("IMAGE");
                if (attr.Parameters.Length > 0)
                {
                    CValidateResult res = null;
                    if (attr.Parameters[0].HasValue)
                    {
                        string file = attr.Parameters[0].Value.ToString();
                        if (file.Length > 0)
                        {
                            if (attr.Parameters[0].OrigValue != null)
                            {
                                try
                                {
                                    string fullname = GenFullName(file);
                                    // Loading the file serves as the existence and format check;
                                    // the loaded image is not kept.
                                    Image img = Image.FromFile(fullname);
                                    // Runs only after a successful load, so a failed lookup leaves
                                    // the declaration unchanged.
                                    attr.Parameters[0].OrigValue.Substitute(fullname);
                                    if (m_ImageList == null)
                                        m_ImageList = new ArrayList();
                                    // Keeps the list free of duplicates when several controls use
                                    // the same image.
                                    if (!m_ImageList.Contains(fullname))
                                        m_ImageList.Add(fullname);

                                }
                                catch (Exception)
                                {
                                    res = new CValidateResult();
                                    res.AttrCol = attr.Col;
                                    res.AttrLine = attr.Line;
                                    string code;
                                    res.Message = CErr.GetStr(ErrorMsg.MSG_ImageNotFound, out code, file);
                                    res.Code = code;
                                }
                            }
                        }

                    }
                    else
                    {
                        res = new CValidateResult();
                        res.AttrCol = attr.Col;
                        res.AttrLine = attr.Line;
                        string code;
                        res.Message = CErr.GetStr(ErrorMsg.MSG_ImageMustConst, out code);
                        res.Code = code;
                    }
                    if (res != null)
                    {
                        // Copies the base results and puts the image error last: two base errors
                        // give an array of three.
                        CValidateResult[] results = null;
                        if (clearResults == null)
                        {
                            results = new CValidateResult[] { res };
                        }
                        else
                        {
                            results = new CValidateResult[clearResults.Length + 1];
                            int i = 0;
                            foreach (CValidateResult cvr in clearResults)
                            {
                                results[i] = cvr;
                                i++;
                            }
                            results[i] = res;
                        }
                        return results;
                    }
                }
                return clearResults;
            }
        }
        /// <summary>
        /// Base name of the resource set searched by the file constructor.
        /// </summary>
        public const string m_ClaRes = "Clarion.IMAGE";
        private string m_File;
        private Image m_img;
        private ResourceManager m_rm;
        /// <summary>
        /// Each thread has its own list, which starts null there and is created when Validate first
        /// records a file.
        /// </summary>
        [ThreadStatic]
        public static ArrayList m_ImageList;
        public IMAGE()
        {
            m_File = "";
        }
        /// <summary>
        /// A non-empty name is looked up as an object in the "Clarion.IMAGE" resources of the
        /// assembly that called this constructor, not in a file on disk; if GetObject returns null,
        /// m_img stays null and Draw returns false.
        /// </summary>
        public IMAGE(string file)
        {
            m_File = file;
            if (file.Length > 0)
            {
                Assembly asm = Assembly.GetCallingAssembly();
                m_rm = new System.Resources.ResourceManager(m_ClaRes, asm);
                m_img = (Image)m_rm.GetObject(m_File);
            }
        }
        /// <summary>
        /// Assigning FileName does not reload the image; only setting the text property does.
        /// </summary>
        public string FileName
        {
            get { return m_File; }
            set { m_File = value; }
        }
        bool m_bTiled = false;
        [ClaAttribute]
        public bool TILED
        {
            get { return m_bTiled; }
            set { m_bTiled = value; }
        }
        bool m_bCentered = false;
        [ClaAttribute]
        public bool CENTERED
        {
            get { return m_bCentered; }
            set { m_bCentered = value; }
        }
        [ClaAttribute]
        public bool HSCROLL { get { return false; } set { } }
        [ClaAttribute]
        public bool VSCROLL { get { return false; } set { } }
        [ClaAttribute]
        public bool HVSCROLL { get { return false; } set { } }

        /// <summary>
        /// Scales by the ratio of destination to source DPI: a 100x50 image at 96 DPI drawn at 120
        /// DPI becomes 125x62.5.
        /// </summary>
        static SizeF ConvertSize(SizeF src, float srcDpiX, float srcDpiY, float destDpiX, float destDpiY)
        {
            SizeF ret = new SizeF(0, 0);
            ret.Width = src.Width * destDpiX / srcDpiX;
            ret.Height = src.Height * destDpiY / srcDpiY;
            return ret;
        }

        /// <summary>
        /// Sizes are first converted to device pixels, and a zero area width or height takes the
        /// image's converted size. Tiling takes precedence over centring, and the call always
        /// returns true.
        /// </summary>
        public static bool Draw(Graphics gr, Image img, Rectangle area, bool bTiled, bool bCentered)
        {
            SizeF sz = (SizeF)img.Size;
            SizeF szReal = ConvertSize(sz, img.HorizontalResolution, img.VerticalResolution, gr.DpiX, gr.DpiY);
            if (area.Width == 0)
            {
                area.Width = (int)szReal.Width;
            }
            if (area.Height == 0)
            {
                area.Height = (int)szReal.Height;
            }
            if (bTiled)
            {
                // The +1 adds a tile for the partial remainder. Width 250 with 100-pixel tiles
                // gives 3 columns, the last one clipped to 50. The outer variable row steps
                // horizontally and the inner col steps vertically.
                int iCol = (int)(area.Width / szReal.Width) + 1;
                int iRow = (int)(area.Height / szReal.Height) + 1;
                for (int row = 0; row < iCol; row++)
                {
                    for (int col = 0; col < iRow; col++)
                    {
                        RectangleF rct = new RectangleF(area.X + szReal.Width * row, area.Y + szReal.Height * col, szReal.Width, szReal.Height);
                        SizeF szCur = szReal;
                        if (rct.Bottom > area.Bottom)
                        {
                            szCur.Height -= rct.Bottom - area.Bottom;
                            rct.Height = area.Bottom - rct.Y;
                        }
                        if (rct.Right > area.Right)
                        {
                            szCur.Width -= rct.Right - area.Right;
                            rct.Width = area.Right - rct.X;
                        }

                        // Converts the clipped tile back to image pixels so the source rectangle
                        // takes only the visible part of the image, with no scaling.
                        SizeF sz2 = ConvertSize(szCur, gr.DpiX, gr.DpiY, img.HorizontalResolution, img.VerticalResolution);
                        RectangleF rcR = new RectangleF(0, 0, sz2.Width, sz2.Height);
                        gr.DrawImage(img, rct, rcR, GraphicsUnit.Pixel);
                    }
                }
            }
            else if (bCentered)
            {
                RectangleF rct = new RectangleF(0, 0, 0, 0);
                // Offsets by half the spare room: a 100-pixel image in a 200-pixel area starts 50
                // in. A larger image gets a negative offset and overflows the area equally on both
                // sides.
                rct.X = (area.Width - szReal.Width) / 2 + area.X;
                rct.Y = (area.Height - szReal.Height) / 2 + area.Y;
                rct.Width = szReal.Width;
                rct.Height = szReal.Height;
                gr.DrawImage(img, rct);
            }
            else if (area.Width == 0 || area.Height == 0)
            {
                gr.DrawImage(img, new Point(area.X, area.Y));
            }
            else
            {
                // Stretches the image to fill the area exactly.
                gr.DrawImage(img, area);
            }
            return true;
        }
        /// <summary>
        /// Returns false when no image is loaded. Otherwise it draws using m_Area's size at the
        /// control's own origin.
        /// </summary>
        public override bool Draw(ClaGraphics cgr)
        {
            if (m_img == null)
                return false;
            Graphics gr = cgr.m_Graphics;
            Rectangle area = m_Area;
            area.X = 0;
            area.Y = 0;
            return Draw(gr, m_img, area, m_bTiled, m_bCentered);
        }
        /// <summary>
        /// The base class gets the first chance. Setting text stores the name and loads that file
        /// at once with Image.FromFile, so any exception it throws reaches the caller. Setting
        /// imagebits or imageblob decodes bytes; other properties return false.
        /// </summary>
        protected override bool SetProperty(
EProp prop,
object val)
        {
            bool ret = base.SetProperty(prop, val);
            if (ret == false)
            {
                int i = Clarion.RTLSupport.CastObjectToInt(val);
                switch (prop)
                {
                    case EProp.tiled:
                        TILED = !(i == 0);
                        break;
                    case EProp.centered:
                        CENTERED = !(i == 0);
                        break;
                    case EProp.text:
                        FileName = val.ToString();
                        m_img = Image.FromFile(this.FileName);
                        break;
                    case EProp.imagebits:
                    case EProp.imageblob:
                        FromBlob(val);
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only ClaString values are decoded; anything else, or an empty byte array, leaves the
        /// current image unchanged. The stream is left open, because GDI+ needs the source stream
        /// for as long as the Image is in use.
        /// </summary>
        protected void FromBlob(object blob)
        {
            if (blob is ClaString)
            {
                byte[] bytes = ((ClaString)blob).GetBytes();
                if (bytes.Length == 0)
                    return;
                MemoryStream stream = new System.IO.MemoryStream(bytes);
                m_img = Image.FromStream(stream);
            }
        }
        /// <summary>
        /// Returns on null, but an empty string still reaches Image.FromStream, which throws for an
        /// empty stream.
        /// </summary>
        protected void FromString(string str)
        {
            if (str == null)
                return;
            ClaString s = new ClaString(str);
            byte[] bytes = s.GetBytes();
            MemoryStream stream = new System.IO.MemoryStream(bytes);
            m_img = Image.FromStream(stream);
        }
        /// <summary>
        /// Returns "" when no image is loaded. Otherwise it encodes the image in its original
        /// format and returns the bytes wrapped in a ClaString.
        /// </summary>
        protected string SaveToString()
        {
            if (m_img == null)
                return "";
            MemoryStream stream = new System.IO.MemoryStream();
            m_img.Save(stream, m_img.RawFormat);
            byte[] bytes = stream.ToArray();
            ClaString s = new ClaString();
            s.AssignString(bytes);
            return s.ToString();
        }
        /// <summary>
        /// Takes AT's width and height unless they are -1. Any dimension still zero, including when
        /// AT is null, is filled from the window's PixelToAtX/Y applied to sz, which stays 0 by 0.
        /// For example, AT width 120 and height -1 give width 120 and height PixelToAtY(0).
        /// </summary>
        SizeF GetRealAtSz()
        {
            SizeF szReal = new SizeF(0, 0);
            SizeF sz = new SizeF(0, 0);
            Image img = m_img;
            if (AT != null)
            {
                if (AT.height != -1)
                    szReal.Height = AT.height;
                if (AT.width != -1)
                    szReal.Width = AT.width;
            }
            if (szReal.Height == 0)
            {
                szReal.Height = GetWindow().PixelToAtY((int)sz.Height);
            }
            if (szReal.Width == 0)
            {
                szReal.Width = GetWindow().PixelToAtX((int)sz.Width);
            }
            return szReal;
        }
        /// <summary>
        /// Height and width come from GetRealAtSz instead of the base class and are truncated to
        /// int; the image data is returned as a string from SaveToString.
        /// </summary>
        protected override object GetProperty(EProp prop)
        {
            switch (prop)
            {
                case EProp.tiled:
                    return TILED ? 1 : 0;
                case EProp.centered:
                    return CENTERED ? 1 : 0;
                case EProp.text:
                    return FileName;
                case EProp.imagebits:
                case EProp.imageblob:
                    return SaveToString();
                case EProp.height:
                    {
                        SizeF rt = GetRealAtSz();
                        return (int)rt.Height;
                    }
                case EProp.width:
                    {
                        SizeF rt = GetRealAtSz();
                        return (int)rt.Width;
                    }
                default:
                    return base.GetProperty(prop);
            }
        }
    }
}
