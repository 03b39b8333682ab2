/*
 * Builds the records a report queues for printing. A PrintRecord holds a band's rendered metafile
 * with its width and height, the header and footer metafiles current when it was made, and the
 * band's keep and page-break settings. It also holds PRFlags built from the band's alone, together
 * and absolute bits. Records come from a detail band, from an already rendered group footer, or
 * from splitting an existing record into a front part and a remainder. delayrec pairs a STRING
 * control with a value that tally replays into it through ReTally.
 */
using System;

namespace Clarion.Controls
{
    namespace Reports
    {
        class delayrec
        {
            /// <summary>
            /// Puts the value in a new ClaAny of its own instead of holding the caller's object;
            /// the copy constructor does the same.
            /// </summary>
            public delayrec(STRING ctrl, ClaAny val)
            {
                m_StringCtrl = ctrl;
                m_curval = new ClaAny();
                m_curval.Value = val.Value;
            }
            public delayrec(delayrec dr)
            {
                m_StringCtrl = dr.m_StringCtrl;
                m_curval = new ClaAny();
                m_curval.Value = dr.m_curval.Value;
            }
            public void tally()
            {
                m_StringCtrl.ReTally(m_curval);
            }
            private ClaAny m_curval;
            private STRING m_StringCtrl;
        }

        public class PrintRecord : delayinfo
        {
            /// <summary>
            /// The flags are assigned before init because init adds the alone, together and
            /// absolute bits onto them. GetHeader is called before m_LastHeaderMeta is read. Only
            /// bands of exact type DETAIL tally their fields, so headers, footers and subclasses do
            /// not. GetMeta renders the band and fills width and height, and headerheight is raised
            /// to at least the band height.
            /// </summary>
            public PrintRecord(CDETAIL det, PRFlags pflags, REPORT owner)
            {
                flags = pflags;

                init(det);
                owner.GetHeader();
                headermeta = owner.m_LastHeaderMeta;

                if (det != null)
                {
                    if (det.GetType() == typeof(DETAIL))
                    {
                        det.TallyFields(this);
                    }
                    detailmeta = det.GetMeta(ref width, ref height, owner.GetTargetGraphics());
                    if (height > headerheight)
                        headerheight = height;
                }

                footermeta = owner.GetFooter();
            }

            /// <summary>
            /// Record for a group footer that is already rendered. The metafile and its size come
            /// from the caller, and the flags mark both a group footer and a group break, plus any
            /// band bits init adds.
            /// </summary>
            public PrintRecord(CDETAIL det, ClaMetafile footer, int w, int h, REPORT owner)
            {
                flags = PRFlags.PRFgroupfooter | PRFlags.PRFgroupbreak;

                init(det);

                detailmeta = footer;

                headermeta = owner.m_LastHeaderMeta;
                footermeta = owner.GetFooter();

                height = h;
                width = w;
                headerheight = height;
            }

            /// <summary>
            /// Continuation record built by split. It copies flags, header, footer and width from
            /// the source, takes the new metafile and height, and passes the source to the
            /// inherited delay method.
            /// </summary>
            public PrintRecord(PrintRecord clone, ClaMetafile newmeta, int h)
            {
                flags = clone.flags;

                init(clone.bandowner);

                detailmeta = newmeta;
                headermeta = clone.headermeta;
                footermeta = clone.footermeta;

                height = h;
                width = clone.width;
                headerheight = h;

                delay(clone);
            }

            /// <summary>
            /// Cuts the record's metafile at splitpoint into two new metafiles created by the
            /// report printer. This record keeps the front part with the height Split returns, and
            /// the returned record holds the rest with the remaining height. Example: with height
            /// 300 and Split returning 180, this record keeps 180 and the new one gets 120.
            /// </summary>
            public PrintRecord split(int splitpoint)
            {
                REPORT report = bandowner.GetReport();
                System.Drawing.Imaging.Metafile backmf;
                ClaMetafile frontMeta;

                backmf = report.m_printer.CreateMeta();
                frontMeta = new ClaMetafile(backmf);
                ClaGraphics frontGr = new ClaGraphics(frontMeta, false);

                System.Drawing.Imaging.Metafile backBackmf;
                ClaMetafile backBackMeta;

                backBackmf = report.m_printer.CreateMeta();
                backBackMeta = new ClaMetafile(backBackmf);
                ClaGraphics backBackGr = new ClaGraphics(backBackMeta, false);

                int ht = detailmeta.Split(frontGr, backBackGr, splitpoint);
                // Both graphics objects are disposed before their metafiles become record
                // contents.
                frontGr.Dispose();
                backBackGr.Dispose();
                int backHeight = height;
                height = ht;
                detailmeta = frontMeta;
                return new PrintRecord(this, backBackMeta, (backHeight - height));
            }

            /// <summary>
            /// Clears every metafile and size, then copies the keep and page settings from the
            /// band. A null band sets those settings to 0 and adds no flags.
            /// </summary>
            private void init(CDETAIL det)
            {
                bandowner = det;
                detailmeta = null;
                headermeta = null;
                footermeta = null;
                listheadermeta = null;
                listfootermeta = null;
                headerheight = 0;
                height = 0;
                width = 0;

                if (det != null)
                {
                    keepprior = det.m_keepprior;
                    keepnext = det.m_keepnext;
                    pagebefore = det.m_pagebefore;
                    pageafter = det.m_pageafter;
                    if ((det.ClaFlags & CtrlFlags.DFalone) == CtrlFlags.DFalone)
                        flags |= PRFlags.PRFprintalone;
                    if ((det.ClaFlags & CtrlFlags.DFtogether) == CtrlFlags.DFtogether)
                        flags |= PRFlags.PRFprinttogether;
                    if ((det.ClaFlags & CtrlFlags.DFabsolute) == CtrlFlags.DFabsolute)
                        flags |= PRFlags.PRFabsolute;
                }
                else
                {
                    keepprior = keepnext = pagebefore = pageafter = 0;
                }
            }

            public CDETAIL bandowner;
            public ClaMetafile detailmeta;
            public ClaMetafile listheadermeta;
            public ClaMetafile listfootermeta;
            public int width;
            public int height;
            public int headerheight;
            public ClaMetafile headermeta;
            public ClaMetafile footermeta;
            public int keepprior;
            public int keepnext;
            public int pagebefore;
            public int pageafter;
            public PRFlags flags;
        }
    }
} // namespace Clarion.Controls.Reports
