/*
 * Lays out report bands into pages and sends them either to the printer or to one image file per
 * page for preview. Detail bands enter through PrintDetail, which closes and opens group breaks,
 * wraps the band in a PrintRecord and passes it to Print; Print merges empty records, lines bands
 * up side by side and sets keep-together counts. PrintAny and PrintAll then drain the queue a page
 * at a time through PrintPage, Commit and NewPage. These share the queue, the running totals of
 * queued width and height, the paint cursor and the last committed record. Open has to run first,
 * because it creates the printer, derives the unit-to-pixel factors and the page length; Close
 * closes breaks, flushes the queue, prints the collected pages unless they went to files, and
 * resets the state.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

namespace Clarion.Controls.Reports
{
	public class REPORT : CRepControlContainer
	{
		/// <summary>
		/// Takes the container's validator and retypes it to REPORT; the cast assumes the base
		/// returns a CSimpleValidator.
		/// </summary>
		public static new CValidator GetValidator()
		{
			CRepControl.CSimpleValidator v = (CRepControl.CSimpleValidator)CRepControlContainer.GetValidator();
			v.SetType( typeof(REPORT));
			return v;
		}

		private ClaPAPER m_Paper;
		/// <summary>
		/// Selects the coordinate unit; SetConversion turns it into m_unitsx, m_unitsy and m_scale,
		/// and the THOUS, MM and POINTS properties are mutually exclusive views of it.
		/// </summary>
		private EMeasure m_Measure;
		/// <summary>
		/// Queue that receives one file name per finished page; when it is set, Open makes pages go
		/// to files rather than to m_Pages.
		/// </summary>
		private CQueue m_Preview;
		/// <summary>
		/// Field of the preview queue that takes the file name; when null, the queue's first field
		/// is used.
		/// </summary>
		private ClaString m_PreviewFld;
		/// <summary>
		/// Innermost break of the last printed detail; PrintDetail and CloseBreaks walk outward
		/// from it through GetParentBreak.
		/// </summary>
		public  BREAK m_CurrentBreak;
		public  ClaPrinter m_printer;
		/// <summary>
		/// Page length in pixels for bands. PrintPage uses it as the cut height, and PrintAny
		/// compares the queued height against twice this value.
		/// </summary>
		private int m_DetailHeight;
		/// <summary>
		/// Form image, rendered once on the first page and repainted at the start of every later
		/// page.
		/// </summary>
		private ClaMetafile m_FormMeta;
		public  ClaMetafile m_LastHeaderMeta;
		public  CRepControlContainer m_CurrentBand;
		/// <summary>
		/// Number of the page being built; it is passed to the tallies, to the file-name callback,
		/// and is raised by NewPage.
		/// </summary>
		private int m_nPageNo;
		/// <summary>
		/// Total width of the current row of side-by-side records; zero means the next record
		/// starts a new row.
		/// </summary>
		private int m_cachedwidth;
		/// <summary>
		/// Total height of queued records not yet committed, with each side-by-side row counted
		/// once.
		/// </summary>
		private int m_cachedheight;
		/// <summary>
		/// Paint cursor for the next band on the current page, reset to the area's top-left by
		/// PrintPage.
		/// </summary>
		private int m_nextdetailx;
		private int m_nextdetaily;
		/// <summary>
		/// When true, bands are still committed and tallied but nothing is painted, and the page
		/// image is dropped in NewPage.
		/// </summary>
		private bool m_dummytarget;
		/// <summary>
		/// True sends each finished page to a file (and its name to the preview queue) instead of
		/// adding it to m_Pages.
		/// </summary>
		private bool m_metatarget;
		
		/// <summary>
		/// Last record moved onto the page; null means no page is open, so the next Commit starts
		/// one.
		/// </summary>
		private PrintRecord m_lastcommitted;
		/// <summary>
		/// Position and list-header flag of the last non-absolute committed band, used to paint its
		/// list footer later.
		/// </summary>
		private int m_lastx;
		private int m_lasty;
		private int m_lastheader;
		
		private string m_JobName = "CLAREPORT";
		/// <summary>
		/// Image of the page being drawn, created by the printer when the first band of a page is
		/// committed.
		/// </summary>
		private System.Drawing.Image m_PageMeta;
		/// <summary>
		/// Finished page images held for printing at Close or through GetPrintDocument.
		/// </summary>
		private ArrayList m_Pages = new ArrayList();
		public System.Drawing.Graphics m_PageGraphics;

		/// <summary>
		/// Optional callback that names the file for a page number; an empty name means the page is
		/// not saved.
		/// </summary>
		public MetaNameProc m_MetaNameProc;
		/// <summary>
		/// Optional callback used by FlushMeta to pick the next preview page to print.
		/// </summary>
		private FlushPageNumProc m_FlushPageProc;

		private bool m_printextends;
		/// <summary>
		/// PrintRecords waiting for layout; index 0 is always the next one Commit paints.
		/// </summary>
		private ArrayList m_Queue = new ArrayList();
		/// <summary>
		/// Counter for temporary file names, advanced only while a candidate name is already taken.
		/// </summary>
		int m_nCou = 0;
		/// <summary>
		/// Temporary page files created here, deleted by CleanUp.
		/// </summary>
		private ArrayList m_deletefiles = new ArrayList();

		public TallyList m_Tallies = new TallyList();
		public skiplist m_skips = new skiplist();
		public skiplist m_noskips = new skiplist();
		public resizelist m_resized = new resizelist();

		/// <summary>
		/// Pixels per m_scale units: the printer DPI for MM, THOUS and POINTS, or font-derived
		/// sizes for the default unit.
		/// </summary>
		private float m_unitsx;
		private float m_unitsy;
		public float m_DpiY;
		public float m_DpiX;
		/// <summary>
		/// Divisor for m_unitsx and m_unitsy; AtToPixel multiplies by units and divides by this.
		/// </summary>
		private int m_scale;

		public REPORT( [ClaDefaultValue("")]string jobname)
		{
			m_JobName = jobname;
		}

		public string JobName
		{
			get { return m_JobName; }
			set { m_JobName = value; }
		}

		[ClaAttribute]
		public ClaExtend EXTEND
		{
			get { return null; }
			set {  }

		}

		[ClaAttribute]
		public ClaPAPER PAPER
		{
			get { return m_Paper; }
			set { m_Paper = value; }

		}

		/// <summary>
		/// Setting true selects thousandths; setting false clears the unit only if thousandths is
		/// current, so false never undoes MM or POINTS.
		/// </summary>
		[ClaAttribute]
		public bool THOUS
		{
			get 
			{
				if (m_Measure == EMeasure.MR_THOUS)
					return true;
				return false;
			}
			set 
			{
				if (value)
				{
					m_Measure = EMeasure.MR_THOUS;
					return;
				}
				if (THOUS)
					m_Measure = EMeasure.MR_NA;
			}
		}

		/// <summary>
		/// Same rules as THOUS, for millimetres.
		/// </summary>
		[ClaAttribute]
		public bool MM
		{
			get 
			{
				if (m_Measure == EMeasure.MR_MM)
					return true;
				return false;
			}
			set 
			{
				if (value)
				{
					m_Measure = EMeasure.MR_MM;
					return;
				}
				if (MM)
					m_Measure = EMeasure.MR_NA;
			}
		}

		/// <summary>
		/// Same rules as THOUS, for points.
		/// </summary>
		[ClaAttribute]
		public bool POINTS
		{
			get 
			{
				if (m_Measure == EMeasure.MR_POINTS)
					return true;
				return false;
			}
			set 
			{
				if (value)
				{
					m_Measure = EMeasure.MR_POINTS;
					return;
				}
				if (POINTS)
					m_Measure = EMeasure.MR_NA;
			}
		}

		/// <summary>
		/// The getter builds a new CPreview from the queue and field on each read. The setter
		/// stores both but does not set the file target itself; Open does that when a queue is
		/// present.
		/// </summary>
		[ClaAttribute]
		public CPreview PREVIEW
		{
			get { return new CPreview(m_Preview, m_PreviewFld); }
			set { m_Preview = value.m_que; m_PreviewFld= value.m_fld;  }
		}

		/// <summary>
		/// Kept as the DFlandscape bit in ClaFlags and copied to the printer by Open.
		/// </summary>
		[ClaAttribute]
		public bool LANDSCAPE
		{
			get { return (this.ClaFlags & CtrlFlags.DFlandscape) == CtrlFlags.DFlandscape; }
			set
			{
				if (value)
					this.ClaFlags|= CtrlFlags.DFlandscape;
				else
					this.ClaFlags &= ~CtrlFlags.DFlandscape;
			}
		}

		public int PageNo
		{
			get { return 0; }
		}

		public ClaPrinter Printer
		{
			get { return m_printer; }
			set { m_printer = value; }

		}

		/// <summary>
		/// The order matters: the printer must exist before SetConversion reads its DPI, and the
		/// conversion must be set before SetPaper turns the PAPER size into pixels.
		/// </summary>
		public void Open()
		{
			if (m_printer == null)
				m_printer = new ClaPrinter(ClaPrinter.GetInstance(), true);

			m_printer.Landscape = LANDSCAPE;
			SetConversion();
			Init();
			m_nPageNo = 1;

			if (m_Preview != null)
				m_metatarget = true;

			// m_Area is in pixels (see SetPosition). With no height, the page length falls back to
			// 11.69 inches; at 600 dpi that is (int)(11.6929 × 600) = 7015 pixels.
			m_DetailHeight = m_Area.Bottom - m_Area.Top;
			if (m_DetailHeight == 0)
			{	// no detail
				// set area to 11.7 inches
				m_DetailHeight = (int)(11.692913385826772 * m_DpiY);
				m_Area.Height = m_DetailHeight;
			}

			SetPaper();

		}

		/// <summary>
		/// Converts PAPER width and height from report units to pixels, then multiplies by 254 and
		/// divides by the DPI, giving inches × 254 (tenths of a millimetre). For example, 4960 px
		/// at 600 dpi becomes 2099. The values are pushed to the printer with UpdatePaper.
		/// </summary>
		private void SetPaper()
		{
			if (m_Paper != null)
			{
				System.Drawing.Graphics g = m_printer.GetGraphics();

                this.m_printer.Paper = m_Paper.type;

                float cx = AtToPixelX( m_Paper.width ) * 254 / g.DpiX;
				this.m_printer.PaperWidth = (int)cx;

				float cy = AtToPixelY( m_Paper.height ) * 254 / g.DpiY;
				this.m_printer.PaperHeight = (int)cy;

				this.m_printer.UpdatePaper();
			}

		}

		/// <summary>
		/// Finds the control by id; an unknown id, or a control that is not a DETAIL, is silently
		/// ignored.
		/// </summary>
		public void PrintDetail(int detailNum)
		{
			IClaControl ctrl = this.FindByID(detailNum);
			if (ctrl!=null && ctrl is DETAIL)
				this.PrintDetail( (DETAIL) ctrl);
			
		}

		/// <summary>
		/// Reconciles breaks before queueing the band, in three passes. First, it closes breaks
		/// outward from the current one until it reaches one for which IsParent(newbreak) holds.
		/// Second, it finds the outermost changed break on the old chain, since later matches
		/// overwrite earlier ones. Third, it closes from the current break out to and including
		/// that one. For example, with chain C→B→A and only B changed, C and then B are closed.
		/// Finally the new break is opened, given the previous current break.
		/// </summary>
		public void PrintDetail( DETAIL det)
		{
			// we need to make sure each
			// break is closed before the next up the tree

			BREAK newbreak = det.GetParentBreak();

			BREAK b = m_CurrentBreak;
			while (b!=null)
			{
				if (b.IsParent( newbreak))
					break;
				b.CloseBreak();
				b = b.GetParentBreak();

			}

			BREAK changed = null;
			b = m_CurrentBreak;
			while (b != null)
			{
				if (b.IsChanged() == true)
				{
					changed = b;
				}
				b = b.GetParentBreak();
			}

			if (changed != null)
			{
				b = m_CurrentBreak;
				while (true)
				{
					b.CloseBreak();
					if (b == changed) break;
					b = b.GetParentBreak();
				}
			}

			if (newbreak != null)
				newbreak.OpenBreak(this.m_CurrentBreak);

			m_CurrentBreak = newbreak;


			// A hidden report only tallies its fields; nothing is queued, so no pages are
			// produced.
			if ((this.ClaFlags & CtrlFlags.DFhide) == CtrlFlags.DFhide)
			{	// don't paint - just tally
				det.TallyFields(null);
				return;
			}

			// FormatBreaks runs after the record is built, to format the current break's footer
			// before Print queues the record.
			PrintRecord pr = new PrintRecord( det, 0, this);

			FormatBreaks();
			Print(pr);
		}

		public void Print(PrintRecord pr )
		{	// now got a thing to print (band)
			// A page-before or print-alone record first flushes everything queued onto pages; a
			// positive page-before value then becomes the page number.
			if (pr.pagebefore!=0 || (pr.flags & PRFlags.PRFprintalone) == PRFlags.PRFprintalone)
			{	// have a pagebefore
				this.PrintAll();
				if (pr.pagebefore > 0)
					this.m_nPageNo = pr.pagebefore;
			}
			else if (
				pr.pageafter == 0 &&
				pr.detailmeta == null &&
				(pr.flags & (PRFlags.PRFgroupheader | PRFlags.PRFgroupfooter)) == 0 &&
				pr.delayed() == false)
			{	// nothing to print in this record, so pass details on to previous record
				// (e.g. group headers and footers with no detail  to print, no breaks and not delayed)

				int n = this.m_Queue.Count;

				// An empty record hands its footer to the last queued record and is dropped; with
				// an empty queue it is queued anyway.
				if (n > 0)
				{
					PrintRecord last = (PrintRecord)this.m_Queue[ n - 1];
					last.footermeta = pr.footermeta;
					pr.footermeta = null;
					return;
				}
			}

			this.m_Queue.Add(pr);

			int nc = this.m_Queue.Count;

			if (nc > 1)
			{
				PrintRecord prev = (PrintRecord)this.m_Queue[nc-2];

				// A record that starts a new band owner with a list header needs at least its
				// header height.
				if (pr.listheadermeta != null && prev.bandowner != pr.bandowner)
					pr.height = Math.Max(pr.height, pr.headerheight);

				// A delayed but otherwise empty previous record is taken out of the running
				// totals, its delayed tallies are moved into pr, and it is removed, so nc now
				// points at pr again.
				if (prev.detailmeta == null &&
					(prev.flags & (PRFlags.PRFgroupheader | PRFlags.PRFgroupfooter)) == 0  &&
					prev.delayed() == true)
				{	// nothing to print in prev record (e.g. group headers and footers with
					// no detail to print, no breaks and delayed)
					this.m_cachedwidth -= prev.width;
					this.m_cachedheight -= prev.height;

					pr.adddelay(prev);
					// and remove this record
					this.m_Queue.RemoveAt(nc-2);
					nc--;

				}
			}

			
			// Only records with area, or with delayed tallies, take part in row and keep handling.
			if (
				(pr.height > 0 && pr.width > 0) ||
				pr.delayed())
			{
				if ((pr.flags & PRFlags.PRFabsolute)==0)
				{	// not printed at abolute position (unaffected by split)
					// If the record fits beside the current row, the row's height is raised to the
					// tallest member and counted only once. For example, with A (10) queued and
					// total 10, B (15) fits: the total drops to 0, A becomes 15 and gets
					// PRFbesidenext, then 15 is added back. A third record C (12) lifts B to 15,
					// and the loop below reaches A through its besidenext flag.
					if (pr.height > 0 && this.m_cachedwidth != 0 && pr.listheadermeta == null)
					{	// if room beside last one, adjust it so that they are the same height

						if (nc > 1 && this.m_cachedwidth+pr.width <= this.m_Area.Right-this.m_Area.Left)
						{
							PrintRecord last = (PrintRecord)this.m_Queue[nc-2];
							pr.height = Math.Max(last.height,pr.height);
							m_cachedheight -= last.height;
							last.height = pr.height;
							last.flags |= PRFlags.PRFbesidenext;

							for (int i = nc-3; i >= 0; i--)
							{
								PrintRecord prev = (PrintRecord)this.m_Queue[i];
								if ((prev.flags & PRFlags.PRFbesidenext) != PRFlags.PRFbesidenext)
									break;
								prev.height = pr.height;
							}
						}
						else this.m_cachedwidth = 0;
					}


					this.m_cachedwidth += pr.width;
					this.m_cachedheight += pr.height;

						// Marks up to keepprior earlier records with keepnext ≥ 1 so they stay
						// with pr. Footers passed over are counted so their matching headers are
						// also passed; an unmatched group header stops the walk before it is
						// marked. nc is reused as the walking index.
						int keep = pr.keepprior;
						int n = 0;

						while (keep-- > 0)
						{
							if ((nc=nc-1) <= 0) break;

							PrintRecord prev = (PrintRecord)this.m_Queue[nc-1];
							
							if ((prev.flags & PRFlags.PRFgroupfooter) == PRFlags.PRFgroupfooter)
								n++;
							else if ((prev.flags & PRFlags.PRFgroupheader) == PRFlags.PRFgroupheader)
								if (n-- == 0)
									break;
							prev.keepnext = Math.Max(prev.keepnext,1);
						}

				}

				
				// Page-after or print-alone forces the page out after this record; a positive
				// page-after sets the number used by the following page.
				if (pr.pageafter != 0 || (pr.flags & PRFlags.PRFprintalone) == PRFlags.PRFprintalone)
				{
					int pg = pr.pageafter;
					this.PrintAll();
					if (pg > 0)
						m_nPageNo = pg;
					return;
				}
			}

			this.PrintAny();
		}

		/// <summary>
		/// Cuts a page only when more than two page lengths are queued, so after up to one page is
		/// removed, more than a page still remains behind it.
		/// </summary>
		private   void PrintAny()
		{
			if (this.m_cachedheight > this.m_DetailHeight*2)
			{	// something in queue can be printed
				this.PrintPage();
			}

		}

		/// <summary>
		/// Each PrintPage ends with NewPage. The row width is cleared so that the next record
		/// starts a fresh row.
		/// </summary>
		private void PrintAll()
		{
			while (this.m_Queue.Count > 0)
			{
				this.PrintPage();
			}

			m_cachedwidth = 0;
		}

		private bool PageValid()
		{
			return true;
		}

		/// <summary>
		/// Works in two phases. The first commits the head record, measured by its header height
		/// and committed even if taller than the page, plus any records held to it by keepnext
		/// counts or PRFbesidenext. If such a chain overflows, the page ends there. The second
		/// phase scans the rest without committing to count how many fit, remembering per group
		/// depth the last index where no keep was pending.
		/// </summary>
		private void PrintPage()
		{	// print "ready to go" bands on page (band+footer <= pagelength)
			int[] nvals = new int[10];
			int[] cntvals = new int[10];
			int group;
			// get first one out - thereafter each box should fit in page
			PrintRecord pr;
			group = 0;
			nvals[group] = 0;

			int pagelength;
			pagelength = this.m_DetailHeight;

			m_nextdetailx = this.m_Area.Left;
			m_nextdetaily = this.m_Area.Top;

			long printed = 0;

			bool fRestart = true;

			this.m_dummytarget = !this.PageValid();

			while (this.m_Queue.Count > 0)
			{
				pr = (PrintRecord)this.m_Queue[0];

				if ((pr.flags & PRFlags.PRFgroupheader) == PRFlags.PRFgroupheader)
				{
					// Group depth is capped at 10, the size of nvals and cntvals. Deeper headers
					// reuse slot 9 instead of overrunning the array.
					if (group < 9) group ++;
					nvals[group] = 0;
				}
				else if ((pr.flags & PRFlags.PRFgroupfooter) == PRFlags.PRFgroupfooter)
				{
					group--;
					if (group == -1)
					{
						group = 0;
						nvals[0] = 0;
					}
				}

				// The pending keep count for this depth is the largest keepnext seen at it.
				nvals[group] = Math.Max(nvals[group], pr.keepnext);

				long h = pr.height;

				// Only the first record on the page is measured by its headerheight rather than
				// its height.
				if (fRestart == true)
				{
					fRestart = false;
					h = pr.headerheight;
				}	

				long summ = printed + h;

				if ((pr.flags & PRFlags.PRFabsolute) != PRFlags.PRFabsolute)
				{
					if (printed>0)
					{
						// A kept record that no longer fits ends the page here instead of being
						// committed.
						if (summ > pagelength)
						{
							NewPage();
							return;
						}
					}

					// Side-by-side records share their row's height, so only the last in a row
					// adds to the page total.
					if ((pr.flags & PRFlags.PRFbesidenext) != PRFlags.PRFbesidenext)
						printed = summ; 
				}

				// Well it will fit - set up and 1st check and commit
				bool done = (pr.flags & PRFlags.PRFbesidenext) == PRFlags.PRFbesidenext;

				this.Commit();

				// Each nonzero keep counter consumes this record; if none did and it is not beside
				// the next, phase one is over.
				for (int ng = 0; ng <= group; ng++)
				{
					if (nvals[ng]!=0)
					{
						nvals[ng]--;
						done = true;
					}
				}

				if (done == false)
					break;

			}

			// Now keep adding until we hit the edge - even if > pagelength

			int  tie = 0;
			int loopend = this.m_Queue.Count;

			group = 0;
			nvals[group] = 0;
			cntvals[group] = 0;

			// Scans by index only; nothing is committed until count is known. For example, with
			// page 1000 and 400 already printed, records of 400 and 400 give 800 and then 1200, so
			// tie stops at 1 and one more record is committed.
			for (;tie<loopend;tie++)
			{
				pr = (PrintRecord)this.m_Queue[tie];

				long summ = printed + pr.height;

				if ((pr.flags & PRFlags.PRFabsolute) != PRFlags.PRFabsolute)
				{
					if (summ > pagelength)
						break;
					// printed can be printed
					if ((pr.flags & PRFlags.PRFbesidenext) != PRFlags.PRFbesidenext)
						printed = summ;
				}

				// Depths with no pending keep record this index as a place where the page may be
				// cut.
				for (int ng = 0; ng <= group; ng++)
				{
					if (nvals[ng]!=0)
					{
						nvals[ng]--;
					}
					else cntvals[ng] = tie;
				}

				if ((pr.flags & PRFlags.PRFgroupheader) == PRFlags.PRFgroupheader)
				{
					if (group < 9) group++;
					nvals[group] = 0;
					cntvals[group] = tie;
				}
				else if ((pr.flags & PRFlags.PRFgroupfooter) == PRFlags.PRFgroupfooter)
				{
					group--;
					if (group == -1)
					{
						group = 0;
						nvals[0] = 0;
						cntvals[0] = tie;
					}
				}
				nvals[group] = Math.Max(nvals[group], pr.keepnext);
			}

			int count = tie;

			// If a keep chain is still open at the page end, the cut moves back to the outermost
			// such depth's last safe index, so the chain goes to the next page.
			for (int ng = 0; ng <= group; ng++)
			{
				if (nvals[ng]!=0)
				{
					count = cntvals[ng];
					break;
				}
			}

			while (count-- > 0)
				Commit();

			NewPage();
		}
		
		/// <summary>
		/// Moves the head record onto the page. Footers and records with area are painted; anything
		/// else only runs its delayed tallies and is dropped.
		/// </summary>
		void Commit()
		{	// paint the band, do the next line
			PrintRecord pr = (PrintRecord)this.m_Queue[0];

			if ((pr.flags & PRFlags.PRFgroupfooter) == PRFlags.PRFgroupfooter ||
				(pr.width > 0 && pr.height > 0))
			{// move the band to the page

				bool newheader = true;

				// The first band of a page creates the page image, replaces the previous graphics,
				// resets tallies to the page number, and paints form and page header unless the
				// record prints alone.
				if (this.m_lastcommitted == null)
				{// 1st record on a new page

					this.m_PageMeta = this.m_printer.CreatePage();
					if (m_PageGraphics != null)
						m_PageGraphics.Dispose();

					this.m_PageGraphics = System.Drawing.Graphics.FromImage(this.m_PageMeta);
					m_PageGraphics.PageUnit = GraphicsUnit.Pixel;

					PrintMarker(m_PageGraphics, "P");

					this.m_Tallies.resetfields(this.m_nPageNo);

					if (this.m_dummytarget == false)
					{
						if ((pr.flags & PRFlags.PRFprintalone) != PRFlags.PRFprintalone)
						{

							if (this.Form != null)
							{
								if (this.m_FormMeta == null)
								{
									int n = 0;
									this.m_FormMeta = this.Form.GetMeta(ref n, ref n, null);
								}
								this.Form.PaintMeta(this.m_FormMeta, 0, 0, false);
							}

							if (this.Header != null)
							{
								this.Header.PaintMeta(pr.headermeta, 0, 0, false);
							}
						}
					}
				}
				else if (this.m_lastcommitted.bandowner != pr.bandowner)
				{	// not the same band, so no header, and we need to
					// paint the last footer (w adjusted left)

					if (this.m_dummytarget == false)
					{
						if (this.m_lastcommitted.listfootermeta != null)
							this.m_lastcommitted.bandowner.PaintMeta(this.m_lastcommitted.listfootermeta, this.m_lastx, this.m_lasty, !(this.m_lastheader==0));
					}
				}
				else
					newheader = false;

				// A list header is painted at the cursor for the first band of a page or a new
				// owner; without one, newheader is cleared so the band is advanced by its plain
				// height.
				if (newheader == true)
				{	// if not 1st one on page
					// print list header
					if (pr.listheadermeta != null)
					{
						pr.bandowner.PaintMeta(pr.listheadermeta, this.m_nextdetailx, this.m_nextdetaily, false);
					}
					else newheader = false;
				}

				pr.dodelayedtally();

				this.m_lastcommitted = pr;
				this.m_Queue.RemoveAt(0);


				// A band that runs past the area bottom is split at the remaining space, and the
				// remainder goes back to the head of the queue to be committed next. For example,
				// bottom 1000, cursor 900, height 250 gives split(100).
				if ((pr.flags & (PRFlags.PRFabsolute | PRFlags.PRFprinttogether)) == 0)
				{	// really need a copy of the following stuff (sigh)

					if (!newheader && this.m_nextdetaily + pr.height > this.m_Area.Bottom &&
						this.m_Area.Bottom > 1)
					{	// band "overflows" - split it and insert remainder
						// don't split and re-insert the remainder band if the footer
						// and (list) header both need to be printed
						int cy = this.m_Area.Bottom - this.m_nextdetaily;
						PrintRecord prr = pr.split(cy);
						if (prr != null)
							this.m_Queue.Insert(0,prr);
					}
				}


				if (m_dummytarget == false)
				{
					if (pr.bandowner != null)
						pr.bandowner.PaintMeta(pr.detailmeta, this.m_nextdetailx, this.m_nextdetaily, newheader);
				}
				// Absolute bands do not move the cursor. Besidenext bands move it right by their
				// width; others return it to the left edge and move it down by the header height
				// when a list header was painted, else by the height.
				if ((pr.flags & PRFlags.PRFabsolute) != PRFlags.PRFabsolute)
				{
					this.m_lastx = this.m_nextdetailx;
					this.m_lasty = this.m_nextdetaily;
					this.m_lastheader = (newheader == true ? 1 : 0);

					if ((pr.flags & PRFlags.PRFbesidenext) == PRFlags.PRFbesidenext)
					{
						// move across
						this.m_nextdetailx += pr.width;
					}
					else
					{
						this.m_cachedheight -= pr.height;
						this.m_nextdetailx = this.m_Area.Left;
						this.m_nextdetaily += (newheader == true) ? pr.headerheight : pr.height;
					}
				}

			}
			else
			{
				pr.dodelayedtally();
				this.m_Queue.RemoveAt(0);
			}
		}
	

		public  void FormatBreaks()
		{
			if (m_CurrentBreak!=null)
				m_CurrentBreak.FormatFooter();
		}

		/// <summary>
		/// Closes breaks from the innermost outward but leaves m_CurrentBreak in place.
		/// </summary>
		public  void CloseBreaks()
		{
			BREAK b = this.m_CurrentBreak;
			while (b!=null)
			{
				b.CloseBreak();
				b = b.GetParentBreak();
			}
		}

		/// <summary>
		/// The queue is flushed only after the breaks close, so their final bands are included.
		/// File-targeted pages were already written by NewPage.
		/// </summary>
		public void Close()
		{
			// Close Breaks from innermost out
			this.CloseBreaks();
			this.PrintAll(); // print remaing pages

			// if not target FILE then print remaining pages
			if (!m_metatarget)
				m_printer.PrintPages((System.Drawing.Image[]) m_Pages.ToArray(typeof(System.Drawing.Image)), this.m_JobName);

			this.CleanUp();
		}

		/// <summary>
		/// Built from m_Pages, which stays empty for file targets and is cleared by Close and
		/// FlushMeta.
		/// </summary>
		public ClaPrintDocument GetPrintDocument()
		{
			return this.m_printer.GetPrintDocument(m_Pages, m_JobName);
		}

		/// <summary>
		/// Deletes only temporary files it named itself, not callback-named ones. Clearing the
		/// printer makes the next Open create a new one; paper, unit and preview settings are kept.
		/// </summary>
		private void CleanUp()
		{
			m_Pages.Clear();
			foreach (string file in m_deletefiles)
			{
				File.Delete(file);
			}
			m_deletefiles = new ArrayList();

			this.m_CurrentBreak = null;
			this.m_printer = null;
			this.m_FormMeta = null;
			this.m_LastHeaderMeta = null;
			this.m_CurrentBand = null;
			this.m_nPageNo = 0;
			this.m_Queue  = new ArrayList();
			this.m_cachedwidth = 0;
			this.m_cachedheight = 0;
			this.m_nextdetailx = 0;
			this.m_nextdetaily = 0;
			this.m_dummytarget = false;
			this.m_metatarget = false;
			this.m_lastcommitted = null;
			this.m_lastx = 0;
			this.m_lasty = 0;
			this.m_lastheader = 0;
			this.m_PageMeta = null;
			this.m_PageGraphics = null;
			this.m_Tallies = new TallyList();

		}

		/// <summary>
		/// Writes the name into the chosen field (or the first field) and appends it as a new queue
		/// record.
		/// </summary>
		private void AddToQueue(string name)
		{
			if (this.m_Preview == null )
				return;

			if (m_PreviewFld == null)
			{
				ClaAny var = RTLProcs.WHAT(m_Preview, 1);
				var.Value = name;
			}
			else this.m_PreviewFld.AssignString(name);

			RTLProcs.ADD(this.m_Preview);
		}

		/// <summary>
		/// Reads record number page from the preview queue and loads the file named in the same
		/// field used by AddToQueue, trimmed.
		/// </summary>
		private Image GetMetaFile(int page)
		{
			if (this.m_Preview == null)
				return null;

			// get details
			this.m_Preview.__GET(page);

			string fn;
			ClaAny fld;
			if (m_PreviewFld == null)
			{
				fld = RTLProcs.WHAT(m_Preview, 1);

				fn = fld.Value.ToString().Trim();
			}
			else fn = this.m_PreviewFld.ToString().Trim();

			// A page is a metafile, or a PNG where metafiles are not recorded; the image keeps
			// its own copy of the bytes, so the file can be closed.
			MemoryStream ms = new MemoryStream(File.ReadAllBytes(fn));
			return Image.FromStream(ms);

		}

		/// <summary>
		/// With pageonly false, breaks are closed as well, so their footers join the flushed pages.
		/// </summary>
		public void EndPage(bool pageonly)
		{
			bool isFooter = false;

			if (isFooter == false)
			{	// go back up closing breaks
				if (pageonly == false)
					this.CloseBreaks();

				// now print anything left on output queue
				this.PrintAll();

			}

		}
		
		/// <summary>
		/// The name is relative to the working directory. The counter moves only when a name is
		/// taken; because NewPage saves to the returned name at once, the next call finds it taken
		/// and moves on.
		/// </summary>
		private string GetTempFileName()
		{
			// look for a file that doesn't already exist!
			string name;
			while (true)
			{
				name = "Report" + m_nCou.ToString() + ".emf";
				if (File.Exists(name) == false)
					break;
				m_nCou++;	// must be in use
			}
			return name;
		}

		/// <summary>
		/// Finishes the open page, if any: it paints the last list footer and the page footer
		/// (unless print-alone), then saves, collects or discards the image. The page number rises
		/// only when a page was actually open.
		/// </summary>
		private void NewPage()
		{
			if (this.m_lastcommitted != null)
			{

				if (this.m_dummytarget == false)
				{
					if (this.m_lastcommitted.listfootermeta != null)
						this.m_lastcommitted.bandowner.PaintMeta(this.m_lastcommitted.listfootermeta, this.m_lastx, this.m_lasty, !(this.m_lastheader==0));
					if ((this.m_lastcommitted.flags & PRFlags.PRFprintalone) != PRFlags.PRFprintalone)
					{
						if (this.Footer != null)
						{
							this.Footer.PaintMeta(this.m_lastcommitted.footermeta,0,0,false);
						}
					}

				}

				this.m_lastcommitted = null;

				if (this.m_dummytarget == true)
				{
					m_PageMeta = null;
					if (this.m_PageGraphics != null)
					{
						m_PageGraphics.Dispose();
						this.m_PageGraphics = null;
					}
				}
				else
				{
					m_PageGraphics.Flush();
					m_PageGraphics.Dispose();
					if (m_metatarget == true)
					{
						string tempname="";

						if (m_MetaNameProc != null)
							tempname = m_MetaNameProc(m_nPageNo);
						else
						{
							tempname = GetTempFileName();
							this.m_deletefiles.Add(tempname);
						}
						// An empty callback name skips both the preview entry and the save; the
						// name is queued before the file is written.
						if (tempname.Length > 0)
						{
							if (this.m_Preview != null)
								this.AddToQueue(tempname);

							// Metafile pages keep their format; any other image type is written as
							// PNG under the same name.
							if (this.m_PageMeta is Metafile)
								RTLMetafileSupport.SaveMetaAs((Metafile)this.m_PageMeta, tempname);
							else
								this.m_PageMeta.Save(tempname, ImageFormat.Png);

						}
					}

					this.m_PageGraphics = null;

					if (!m_metatarget)
						m_Pages.Add(m_PageMeta);

					m_PageMeta = null;


				}

				this.m_nPageNo += 1;
			}
		}

		/// <summary>
		/// DPI-based units give pixels = value × DPI / scale; for example, 72 points or 1000
		/// thousandths at 600 dpi are 600 pixels.
		/// </summary>
		private void SetConversion()
		{
			Graphics g = this.m_printer.GetGraphics();

			m_DpiY = g.DpiY;
			m_DpiX = g.DpiX;

			m_unitsx = m_DpiX;
			m_unitsy = m_DpiY;

			switch (this.m_Measure)
			{
				// Default units are font-based. cx is the width of 52 letters divided by 26, that
				// is two average letters; cy is the line height in points converted to pixels.
				// With scale 8, one unit is a quarter of a letter across and an eighth of a line
				// down.
				case EMeasure.MR_NA:
					// units based on the average character width and the line height of the font
					Font font = this.GetFont();
					g.PageUnit = GraphicsUnit.Pixel;
					System.Drawing.SizeF size = g.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz"	,font);

					System.Drawing.FontFamily ff = font.FontFamily;

					int ascent = ff.GetCellAscent(font.Style);
					int descent = ff.GetCellDescent(font.Style);
					int design = ff.GetEmHeight(font.Style);

					// For example, ascent+descent 2288 on a 2048 em at 10 pt and 600 dpi gives
					// 2288 × 10 / 2048 × 600 / 72 ≈ 93.1 pixels, so one Y unit is about 11.6
					// pixels.
					float cy = (ascent + descent) * font.SizeInPoints  / design * m_unitsy / 72;

					float cx = size.Width / 26;

					m_unitsx = cx;
					m_unitsy = cy;
					m_scale = 8;
					break;
				case EMeasure.MR_MM:
					m_scale = 25;
					break;
				case EMeasure.MR_THOUS:
					m_scale = 1000;
					break;
				case EMeasure.MR_POINTS:
					m_scale = 72;
					break;
			}

		}


		/// <summary>
		/// -1 means unspecified and maps to 0; the result is truncated toward zero.
		/// </summary>
		public int AtToPixelX(int x)
		{	// convert Clarion X units to pixels
			if (x==-1) return 0;
			return (int)(x * m_unitsx / m_scale);
		}

		public int AtToPixelY(int y)
		{	// convert Clarion Y units to pixels
			if (y==-1) return 0;
			return (int)(y * m_unitsy / m_scale);
		}

		/// <summary>
		/// The pixel value is multiplied by the integer scale before the float division, and -1
		/// gets no special treatment here.
		/// </summary>
		public int PixelToAtX(int x)
		{	// convert pixels back to Clarion units
			return (int) (x * m_scale / m_unitsx);
		}

		public int PixelToAtY(int y)
		{	// convert pixels back to Clarion units
			return (int) (y * m_scale / m_unitsy);
		}
		
		/// <summary>
		/// Unspecified AT parts count as 0, and zero width or height stays 0 pixels. roundup adds
		/// one unit before converting. Without roundup and with no width given, the width stretches
		/// from rc.Left to the area's right edge; an explicit width of 0 does not stretch.
		/// </summary>
		public void SetCoords(ref System.Drawing.Rectangle rc, IClaControl ctrl, bool roundup)
		{
			int x = 0;
			int y = 0;
			int w = 0;
			int h = 0;

			int dw = roundup ? 1 : 0;

			bool wasblank = true;

			if (ctrl != null && ctrl.AT != null)
			{
				ClaAT zat = ctrl.AT;

				if (zat.x != -1)
					x = zat.x;
				if (zat.y != -1)
					y = zat.y;

				if (zat.width != -1)
				{
					w = zat.width;
					wasblank = false;
				}

				if (zat.height != -1)
					h = zat.height;
			}


			// at is specified in Clarion units
			rc.X = AtToPixelX(x);
			rc.Y = AtToPixelY(y);

			if (w == 0)
				rc.Width = 0;
			else rc.Width = AtToPixelX(w+dw);

			if (h == 0)
				rc.Height = 0;
			else
				rc.Height = AtToPixelY(h+dw);

			if (roundup == false && wasblank == true)
				rc.Width = (this.m_Area.Right - rc.Left);
		}

		/// <summary>
		/// Only parts not equal to -1 are set. When x moves and no width is given, the width grows
		/// by the shift; for example, Left 100, width 500 and new x at 150 pixels gives width 550.
		/// </summary>
		public void  SetCoords(ref System.Drawing.Rectangle area, int x, int y, int w, int h, bool roundup)
		{
			int dx = 0;
			int dw = roundup ? 1 : 0;

			if (x != -1)
			{
				int rc = AtToPixelX(x);
				dx = rc - area.Left;
				area.X = rc;
			}

			int dy = 0;
			if (y != -1)
			{
				int rc = AtToPixelY(y);
				dy = rc - area.Top;
				area.Y = rc;
			}

			if (w != -1)
				area.Width = AtToPixelX(w+dw);
			else area.Width += dx;

			if (h != -1)
				area.Height = AtToPixelY(h+dw);
			else area.Height += dy;

		}

		public void GetCoords(Rectangle rc, ref int x, ref int y, ref int w, ref int h)
		{
			x= PixelToAtX(rc.Left);
			y= PixelToAtY(rc.Top);
			w= PixelToAtX(rc.Width);
			h= PixelToAtY(rc.Height);
		}


		public override void GetPosition(ref int x, ref int y, ref int w, ref int h)
		{
			GetCoords(this.m_Area, ref x,ref y,ref w, ref h);
		}
		
		/// <summary>
		/// Also makes the report's AT height the page length that PrintPage cuts at.
		/// </summary>
		public override void SetPosition(int x, int y, int w, int h)
		{
			SetCoords(ref m_Area, x , y, w, h, true);
			this.m_DetailHeight = this.m_Area.Height;
		}

		public void GetHeader()
		{
			int n = 0;

			if (this.Header != null)
				this.m_LastHeaderMeta = this.Header.GetMeta(ref n, ref n, null);
			else this.m_LastHeaderMeta = null;
		}


		public ClaMetafile GetFooter()
		{
			int n = 0;
			if (this.Footer == null)
				return null;
			return this.Footer.GetMeta(ref n, ref n, null);
		}

		/// <summary>
		/// A control already tallied is not added twice.
		/// </summary>
		public void AddTally(STRING ctl)
		{

			if (m_Tallies.IndexOf(ctl) == -1)
				m_Tallies.Add(ctl);
		}


		public void RemoveTally(STRING ctl)
		{
			m_Tallies.Remove(ctl);
		}

		/// <summary>
		/// Walks skip regions from last to first. Each one not overlapping a no-skip region adds
		/// its height to the total, redraws the band through DoSkip into a new metafile that
		/// replaces bandmeta, and shifts the remaining regions. Positive resizes then reduce the
		/// total by their delta and redraw similarly. All three lists are empty afterwards, and the
		/// net removed height is returned.
		/// </summary>
		public int DoSkips(ref ClaMetafile bandmeta)
		{
			int skips = 0;
			int length = m_skips.Count;
			while (length-- > 0) 
			{
				// do skiping
				skipdesc sk = (skipdesc)m_skips[length];
				int y = sk.top;
				int lineend = sk.bottom;
				if (m_noskips.findoverlap(sk.top, sk.bottom) == false) 
				{
					skips += (lineend - y);
					System.Drawing.Imaging.Metafile mf = m_printer.CreateMeta();
					ClaMetafile cmf = new ClaMetafile(mf);
					ClaGraphics gr = new ClaGraphics(cmf, false);
					bandmeta.DoSkip(gr, sk);
					gr.Dispose();
					bandmeta = cmf;

					m_noskips.skipregion(y, lineend);
					m_resized.skipregion(y, lineend);
					m_skips.skipregion(y, lineend);
				}
				m_skips.RemoveAt(length);
			}

			length = m_resized.Count;
			while (length-- > 0) 
			{
				resizedesc rd = (resizedesc)m_resized[length];
				if (rd.delta > 0) 
				{
					skips -= rd.delta;
					m_resized.resizeregion(rd);
					System.Drawing.Imaging.Metafile mf = m_printer.CreateMeta();
					ClaMetafile cmf = new ClaMetafile(mf);
					ClaGraphics gr = new ClaGraphics(cmf, false);
					rd.top = rd.bottom + rd.delta;
					bandmeta.DoSkip(gr, rd);
					gr.Dispose();
					bandmeta = cmf;
				}
				m_resized.RemoveAt(length);
			}
			m_noskips.Clear();
			return skips;
		}

		/// <summary>
		/// The base handles properties first; an unhandled one returns false so the indexer passes
		/// it to the printer.
		/// </summary>
		protected override bool SetProperty( EProp  prop,  object val)
		{
			bool done = base.SetProperty( prop,  val);

            if (!done) {
				int ival;
				string sval;

                EMeasure m_mr = EMeasure.MR_NA;

				switch (prop)
				{
                    case EProp.tempnamefunc:
                        this.m_MetaNameProc = (MetaNameProc)val;
                        break;
                    case EProp.flushpagenumfunc:
                        this.m_FlushPageProc = (FlushPageNumProc)val;
                        break;
                    case EProp.text:
                        sval = RTLSupport.CastObjectToString(val);
                        this.JobName = sval;
                        break;
                    case EProp.nextpageno:
                        ival = RTLSupport.CastObjectToInt(val);
                        this.m_nPageNo = ival;
                        break;
                    // Also updates the printer at once, so it needs a printer, which exists only
                    // between Open and Close.
                    case EProp.landscape:
                        ival = RTLSupport.CastObjectToInt(val);
                        LANDSCAPE = !(ival==0);
                        m_printer.Landscape = LANDSCAPE;
                        break;
                    case EProp.mm:
                    case EProp.thous:
                    case EProp.points:
                        // Unit changes follow the THOUS/MM/POINTS setter rules and take effect at
                        // the next Open, where SetConversion reads them.
                        if (prop == EProp.mm)
                            m_mr = EMeasure.MR_MM;
                        else if (prop == EProp.thous)
                            m_mr = EMeasure.MR_THOUS;
                        else
                            m_mr = EMeasure.MR_POINTS;

                        ival = RTLSupport.CastObjectToInt(val);
                        if (ival!=0)
                        {
                            this.m_Measure = m_mr;
                        }
                        else if (this.m_Measure == m_mr)
                        {
                            this.m_Measure = EMeasure.MR_NA;
                        }
                        break;
                    // A value of 0 turns file output back on; a nonzero value switches it off and
                    // prints the saved preview pages through FlushMeta.
                    case EProp.flushpreview:
                        ival = RTLSupport.CastObjectToInt(val);
                        this.m_metatarget = (ival==0);
                        FlushMeta();
                        break;
                    // Non-queue values are ignored; a queue becomes the target with its first
                    // field as the name field.
                    case EProp.preview:
                        if (val is CQueue)
                        {
                            m_Preview      = (CQueue)val;
                            m_PreviewFld = null; // default dest file
                            this.m_metatarget = true;
                        }
                        break;

                    default:
						return false;
				}
			}
			return true;
		}

		protected override object GetProperty( EProp prop)
		{
			switch (prop)
			{
                case EProp.tempnamefunc:
                    return m_MetaNameProc;
                case EProp.flushpagenumfunc:
                    return m_FlushPageProc;
                case EProp.text:
                    return JobName;
                case EProp.landscape:
                    return LANDSCAPE ? 1 : 0;
                case EProp.flushpreview:
                    return this.m_metatarget ? 1 : 0;
                case EProp.printdocument:
                    return GetPrintDocument();
                case EProp.nextpageno:
                    return m_nPageNo;
                case EProp.mm:
                    return MM ? 1 : 0;
                case EProp.thous:
                    return THOUS ? 1 : 0;
                case EProp.points:
                    return POINTS ? 1 : 0;
                default:
                    return base.GetProperty(prop);
            }


		}

		/// <summary>
		/// An empty-string result, or a set the report does not handle, is passed to the printer's
		/// own property of the same id.
		/// </summary>
		public override object this[int propID]
		{
			get 
			{	// get property
				
				object val = GetProperty((EProp)propID);
				if (val is string && val.ToString().Length == 0)
					val = m_printer.GetProperty((EPropPrint)propID);
				return val;
			}
			set 
			{	// set property
				
				bool done = SetProperty((EProp )propID, value);
				if (!done)
					m_printer.SetProperty((EPropPrint)propID, value);
			}
		}

		/// <summary>
		/// Runs only for a preview queue with file output off. Without a callback it prints records
		/// 1, 2, … until n passes the record count; for 3 records, n=4 stops. A callback gets the
		/// previous number (0 first) and stops the loop with a result ≤ 0. Afterwards the queue is
		/// freed and m_Pages is cleared.
		/// </summary>
		private void FlushMeta()
		{
			if (this.m_Preview != null && m_metatarget == false)
			{	// from PagePrev
				int n = 0;
				ArrayList imgs = new ArrayList();

				while (true)
				{
					if (m_FlushPageProc == null)
						n++;
					else
					{
						n = m_FlushPageProc( n);
						if (n <= 0)
							break;
					}

					if (m_Preview.__RECORDS() < n)
						break;
					imgs.Add(GetMetaFile(n));
				}

				m_printer.PrintPages((System.Drawing.Image[]) imgs.ToArray(typeof(System.Drawing.Image)), this.JobName);

				m_Preview.__FREE();
				this.m_Pages.Clear();
			}
		}
	}


}
