/*
 * Translates Clarion printer properties into System.Drawing.Printing settings, makes blank report
 * pages sized to the chosen paper at the printer's resolution, and sends finished page images to a
 * printer. ClaPaperInfo turns a Clarion paper type, or a size in tenths of a millimetre, into a
 * PaperSize the printer offers. ClaPrinter holds one PrinterSettings and caches the graphics,
 * device context, DPI and page rectangle built from it; setting Device clears these caches, and
 * UpdatePaper clears the page rectangle. Paper type and size setters only store values, so they
 * reach the printer settings when UpdatePaper runs. Pages are printed either by PrintPages or by a
 * ClaPrintDocument that replays an image list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Clarion
{
    public class ClaPaperInfo
    {
        /// <summary>
        /// Indexed by the paper type number itself: index 0 and index 1 are both Letter, so type n
        /// reads entry n, and types 0 to 41 are covered.
        /// </summary>
        static PaperKind[] m_KindTransform = {
        PaperKind.Letter, PaperKind.Letter,	PaperKind.LetterSmall, PaperKind.Tabloid, PaperKind.Ledger, PaperKind.Legal, PaperKind.Statement,
        PaperKind.Executive, PaperKind.A3, PaperKind.A4, PaperKind.A4Small, PaperKind.A5, PaperKind.B4, PaperKind.B5, PaperKind.Folio, PaperKind.Quarto,
        PaperKind.Standard10x14, PaperKind.Standard11x17, PaperKind.Note, PaperKind.Number9Envelope, PaperKind.Number10Envelope, PaperKind.Number11Envelope,
        PaperKind.Number12Envelope, PaperKind.Number14Envelope, PaperKind.CSheet, PaperKind.DSheet, PaperKind.ESheet, PaperKind.DLEnvelope, PaperKind.C5Envelope,       
        PaperKind.C3Envelope, PaperKind.C4Envelope, PaperKind.C6Envelope, PaperKind.C65Envelope,
        PaperKind.B4Envelope, PaperKind.B5Envelope,	PaperKind.B6Envelope, PaperKind.ItalyEnvelope, PaperKind.MonarchEnvelope,
        PaperKind.PersonalEnvelope, PaperKind.USStandardFanfold, PaperKind.GermanStandardFanfold, PaperKind.GermanLegalFanfold
    };

        /// <summary>
        /// Sizes in tenths of a millimetre (A4 is 2100x2970), indexed by type minus one; the C, D
        /// and E sheets have 0x0 here.
        /// </summary>
        Size[] m_PaperSz = new Size[] {
        new Size(2159, 2794), //Letter, 1 =  Letter, 8 1/2-  11 in     2159,  2794
        new Size(2159, 2794), //Letter, 2 = Letter Small, 8 1/2-  11 in   2159,  2794
        new Size(2794, 4318), //Tabloid, 3 = Tabloid, 11- 17 in               2794,  4318
        new Size(4318, 2794), //Ledger, 4 = Ledger, 17- 11 in              4318,  2794,
        new Size(2159, 3556), //Legal, 5 = Legal, 8 1/2-  14 in        2159,  3556
        new Size(1398, 2160), //Statement, 6 = Statement, 5 1/2- 8 1/2 in    1397,  2159
        new Size(1842, 2668), //Executive, 7 = Executive, 7 1/4- 10 1/2 in   1842,  2667
        new Size(2969, 4201), //A3, 8 = A3 297 x 420 mm                 2969,  4201
        new Size(2100, 2970), //A4, 9 = A4 210 x 297 mm                 2100,  2970
        new Size(2100, 2970), //A4 Small, 10 = A4 Small 210 x 297 mm    2100,  2970
        new Size(1481, 2101), //A5, 11 = A5 148 x 210 mm                1481,  2101
        new Size(2500, 3540), //B4, 12 = B4 250 x 354                   2500,  3540
        new Size(1820, 2572), //B5, 13 = B5 182 x 257 mm                1820,  2572
        new Size(2159, 3302), //Folio, 14 = Folio 8 1/2 x 13 in         2159,  3302
        new Size(2150, 2750), //Quarto, 15 = Quarto 215 x 275 mm        2150,  2750
        new Size(2540, 3556), //Standard10x14, 16 = Standard 10 x 14 in  
        new Size(2794, 4318), //Standard11x17, 17 = Standard 11 x 17 in 
        new Size(2159, 2794), //Note, 18 = Note 8 1/2 x 11 in          
        new Size(2255, 986),  //Number9Envelope, 19 = #9 Envelope 3 7/8 x 8 7/8 in               
        new Size(1049, 2413), //Number10Envelope, 20 = #10 Envelope 4 1/8 x 9 1/2 in            
        new Size(1143, 2637), //Number11Envelope, 21 = #11 Envelope 4 1/2 x 10 3/8 in           
        new Size(1207, 2794), //Number12Envelope, 22 = #12 Envelope 4 3/4 x 11 in                
        new Size(1270, 2921), //Number14Envelope, 23 = #14 Envelope 5 x 11 1/2                   
        new Size(0, 0),       //CSheet, 24 = C size sheet  17 in x 22 in                           
        new Size(0, 0),       //DSheet, 25 = D size sheet  22 in x 34 in                         
        new Size(0, 0),       //ESheet, 26 = E size sheet  34 in x 44 in      
        new Size(1100, 2200), //DLEnvelope, 27 = DL Envelope 110 mm x 220 mm 1100,  2200, 
        new Size(1619, 2290), //C5Envelope, 28 = C5 Envelope                 1619,  2290, 
        new Size(3241, 4580), //C3Envelope, 29 = C3 Envelope                 3241,  4580, 
        new Size(2291, 3241), //C4Envelope, 30 = C4 Envelope                 2291,  3241, 
        new Size(1620, 1141), //C6Envelope, 31 = C6 Envelope                 1619,  2290, 
        new Size(1140, 2291), //C65Envelope, 32 = C65 Envelope               1143,  2287
        new Size(2499, 3531), //B4Envelope, 33 = B4 Envelope                 2500,  3530
        new Size(1760, 2499), //B5Envelope, 34 = B5 Envelope                 1760,  2499
        new Size(1760, 1250), //B6Envelope, 35 = B6 Envelope 176 mm x 125 mm 1763,  1250
        new Size(1100, 2301), //ItalyEnvelope, 36 = Italy Envelope 110 mm x 230 mm           
        new Size(986, 1905),  //MonarchEnvelope, 37 = Monarch Envelope 3 7/8 x 7 1/2 in      
        new Size(922, 1651),  //PersonalEnvelope, 38 = 6 3/4 Envelope 3 5/8 x 6 1/2 in      
        new Size(3780, 2794), //USStandardFanfold, 39 = US Std Fanfold 14 7/8 x 11 in        
        new Size(2159, 3048), //GermanStandardFanfold, 40 = German Std Fanfold 8 1/2 x 12 in  
        new Size(2159, 3302), //GermanLegalFanfold, 41 = German Legal Fanfold 8 1/2 x 13 in
    };

        public ClaPaperInfo()
        {
        }

        /// <summary>
        /// A standard type returns its table size, and type 0 reads the Letter entry. Types -1 and
        /// 256 mean a custom size taken from width and height, which must both be positive;
        /// otherwise the result is 0x0.
        /// </summary>
        public Size GetPaperSize(Clarion.Controls.ClaPAPER paper)
        {
            Size sz = new Size(0, 0);
            if (paper.type != -1 && paper.type != 256)
            {
                return m_PaperSz[paper.type > 0 ? paper.type - 1 : 0];
            }

            if (paper.height > 0 && paper.width > 0)
            {
                sz.Width = paper.width;
                sz.Height = paper.height;
            }
            return sz;
        }

        /// <summary>
        /// A lower value is a better match, and the value indexes the exact and index arrays in
        /// FindPaperSize.
        /// </summary>
        private enum ECategory
        {
            LengthMatch = 0,
            TooBig = 1,
            TooSmall = 2,
            NoCategory = 3
        };

        /// <summary>
        /// Picks the printer's paper for a Clarion paper: an exact PaperKind match, then a Custom
        /// entry resized to the wanted size, then the nearest listed size. Returns null for an
        /// empty list or a custom request without both dimensions, and the first size for a null
        /// paper.
        /// </summary>
        public PaperSize FindPaperSize(PrinterSettings.PaperSizeCollection sizes, Clarion.Controls.ClaPAPER paper)
        {
            if (sizes.Count == 0)
                return null;

            if (paper == null)
                return sizes[0];

            Size sz = new Size(0, 0);
            if (paper.type != -1 && paper.type != 256)
            {
                // The type must lie in 0 to 41 for this lookup to stay within the table.
                PaperKind kind = m_KindTransform[paper.type];
                //look for the exact kind
                PaperSize user = null;
                // The first entry with the wanted kind wins at once; while searching, the last
                // Custom entry seen is remembered.
                foreach (PaperSize size in sizes)
                {
                    if (size.Kind == kind)
                    {
                        return size;
                    }
                    else if (size.Kind == PaperKind.Custom)
                    {
                        user = size;
                    }
                }
                //didn't find it, if there was a user size, but us the given sizes
                //this might happen for A3 (clarion type 8, microsoft "A3Extra")
                //it is also possible that a printer may not support a paper size, e.g. pdfcreator
                sz = m_PaperSz[paper.type > 0 ? paper.type - 1 : 0];
                if (user != null)
                {
                    // Tenths of a millimetre become hundredths of an inch with truncation: A4
                    // 2100x2970 gives 826x1169. A new PaperSize is made and takes the Custom
                    // entry's name.
                    user = new PaperSize(user.PaperName, sz.Width*100/254, sz.Height*100/254);
                    return user;
                }
            }
            else
            {
                // With no usable size, UpdatePaper gets null and leaves the printer's paper
                // unchanged.
                if (paper.width <= 0 || paper.height <= 0)
                {
                    return null;
                }

                //a user size
                foreach (PaperSize size in sizes)
                {
                    if (size.Kind == PaperKind.Custom)
                    {
                        size.Width = paper.width * 100/254;
                        size.Height = paper.height * 100/254;
                        return size;
                    }
                }

                // No Custom entry exists, so the nearest listed size to this width and height is
                // searched for below.
                sz.Width = paper.width;
                sz.Height = paper.height;
            }

            //exact match was not found, maybe no Custom was returned.
            //get paper that is just larger then paper
            //In this case it is possible that exact being larger might be better
            //but to be safe for now paper does not overflow

            int[] exact = new int[3];
            int[] index = new int[3];
            // Starting at NoCategory, which is worse than any real category, makes the first size
            // always be recorded.
            ECategory cat = ECategory.NoCategory;

            for (int i = 0; i <= 2; i++)
            {
                exact[i] = int.MaxValue;
                index[i] = int.MaxValue;
            }

            int pos = 0;
            foreach (PaperSize s in sizes)
            {
                ECategory sizeCat;
                // Printer sizes in hundredths of an inch are converted back to tenths of a
                // millimetre; positive x and y mean the printer paper is larger.
                int x = s.Width * 254/100 - sz.Width;
                int y = s.Height * 254/100 - sz.Height;
                // Only an equal height counts as a length match, whatever the width.
                if (y == 0)
                {
                    sizeCat = ECategory.LengthMatch;                    
                }
                else if (x >= 0 && y >= 0)
                {
                    sizeCat = ECategory.TooBig;
                }
                else
                {
                    sizeCat = ECategory.TooSmall;
                }
                // Sizes in a worse category than the best so far are skipped. On moving to a
                // better category its slot still holds int.MaxValue, so the first size there is
                // recorded. For a wanted A4 (2100x2970), Letter 850x1100 gives x=59, y=-176,
                // TooSmall with sum 235; Legal 850x1400 gives x=59, y=586, TooBig with sum 645,
                // and Legal is then chosen over Letter.
                if (sizeCat <= cat)
                {
                    cat = sizeCat;
                    int sum = Math.Abs(x) + Math.Abs(y);
                    if (sum < exact[(int)sizeCat])
                    {
                        exact[(int) sizeCat] = sum;
                        index[(int) sizeCat] = pos;
                    }
                }
                pos++;
            }

            // The list is not empty, so cat is at most TooSmall and its index has been set.
            PaperSize nsz = sizes[index[(int)cat]];
            return nsz;
        }
    }

    /// <summary>
    /// Wraps one PrinterSettings. GetInstance returns one shared instance, and the copy constructor
    /// makes copies that can follow their source.
    /// </summary>
    public class ClaPrinter
    {
        static ClaPrinter m_Inst;

        private enum EDuplex
        {
            NA = 0,
            SIMPLEX = 1,
            VERTICAL = 2,
            HORIZONTAL = 3
        };

        /// <summary>
        /// Printers passed to AddDepend; most setters repeat the assignment on each of them, which
        /// in turn pass it to their own dependents.
        /// </summary>
        ArrayList m_DependList = new ArrayList();
        bool m_bExtend;

        /// <summary>
        /// Field initializer, so each new instance asks the system for installed printers.
        /// </summary>
        PrinterSettings m_Settings = DefaultSettings();

        String m_Device = ""; //keep the actual requested printer, even if not found
        /// <summary>
        /// -1 means no limit has been set; FromPage and ToPage fall back to these when given -1.
        /// </summary>
        int m_FromMin = -1;
        int m_ToMax = -1;
        Clarion.Controls.ClaPAPER m_Paper = new Clarion.Controls.ClaPAPER(-1, -1, -1);
        ClaPaperInfo m_PaperInfo = new ClaPaperInfo();
        
		/// <summary>
		/// Caches built on demand from the current printer; Device resets them so they are rebuilt
		/// for the new printer.
		/// </summary>
		Graphics m_Graphics;
		Bitmap m_Bitmap;
		IntPtr m_hDC = (IntPtr) 0;
		Rectangle m_Rct = new Rectangle(0, 0, 0, 0);
		
		/// <summary>
		/// Zero until GetHdc stores them; DpiX and DpiY treat a value below 0.1 as unset.
		/// </summary>
		float m_DpiX;
		float m_DpiY;

		/// <summary>
		/// State for PrintPages, read by Doc_PrintPage as each page is printed.
		/// </summary>
		Image[] m_Pages;
		int m_PageCou;
		int m_HardMarginX;
		int m_HardMarginY;

		public ClaPrinter()
		{}

		/// <summary>
		/// The copy takes the device, extend flag, page limits and a cloned PrinterSettings, so
		/// later changes to the copy leave the source untouched; its paper starts at the default.
		/// </summary>
		public ClaPrinter(ClaPrinter from, bool depend)
		{
			m_Device = from.m_Device;
			m_bExtend = from.m_bExtend;
			m_FromMin = from.m_FromMin;
			m_ToMax = from.m_ToMax;

            m_Settings = (PrinterSettings)from.m_Settings.Clone();
			// With depend set, later setter calls on the source are passed on to this copy.
			if (depend)
			{
				from.AddDepend(this);
			}
		}

		public void AddDepend(ClaPrinter prn)
		{
			m_DependList.Add(prn);
		}
		
		public static ClaPrinter GetInstance()
		{
			// The lock keeps two threads from each creating an instance on first use.
			lock(typeof(ClaPrinter))
			{
				if(m_Inst==null)
				{
					m_Inst=new ClaPrinter();
				}
				return m_Inst;
			}
		}

		public IntPtr DevMode
		{
			// GetHdevmode returns a new global memory handle on each read, which the caller frees
			// with GlobalFree.
			get{return m_Settings.GetHdevmode();}
		}

		public bool Collate
		{
			get{return m_Settings.Collate;}
			set{
				m_Settings.Collate = value;
				foreach (ClaPrinter prn in m_DependList)
				{
					prn.Collate = value;
				}
			}
		}

		/// <summary>
		/// Clarion values: 1 is monochrome and any other value is colour; the getter reports 2 for
		/// colour and 1 for monochrome.
		/// </summary>
		public int Color
		{
			get{return (m_Settings.DefaultPageSettings.Color)?2:1;}
			set{
				if (value == 1)
				{
					m_Settings.DefaultPageSettings.Color = false;
				}
				else
				{
					m_Settings.DefaultPageSettings.Color = true;
				}

				foreach (ClaPrinter prn in m_DependList)
				{
					prn.Color = value;
				}
			}
		}

		public IntPtr Context
		{
			get{return (IntPtr) 0;}
		}

		public int Copies
		{
			get{return m_Settings.Copies;}
			set{
				// The cast to short keeps only the low 16 bits, so values above 32767 wrap.
				m_Settings.Copies = (short) value;
				foreach (ClaPrinter prn in m_DependList)
				{
					prn.Copies = value;
				}
			}
		}

		public String Device
		{
			get{return m_Device;}
			set{
				// These caches belong to the previous printer; clearing them makes GetGraphics,
				// DpiX and GetPageSizeInPixel rebuild from the new one.
				m_Graphics = null;
				m_hDC = (IntPtr) 0;
				m_DpiX = 0;
				m_DpiY = 0;
				m_Rct = new Rectangle(0, 0, 0, 0);
				m_Device = value;
				// The requested name is kept in m_Device while the settings get the matched
				// installed printer or the default.
				m_Settings.PrinterName = FindPrinter(m_Device);

				foreach (ClaPrinter prn in m_DependList)
				{
					prn.Device = value;
				}
			}
		}

		public String Driver
		{
			get{return "";}
			set{}
		}

		public int Duplex
		{
			get{
				switch (m_Settings.Duplex)
				{
					case System.Drawing.Printing.Duplex.Horizontal:
						return (int)EDuplex.HORIZONTAL;
					case System.Drawing.Printing.Duplex.Vertical:
						return (int)EDuplex.VERTICAL;
					case System.Drawing.Printing.Duplex.Simplex:
						return (int)EDuplex.SIMPLEX;
					default:
						return (int) EDuplex.NA;					
				}
			}
			set
			{
				// Values outside 1 to 3 select the driver's default duplex mode.
				EDuplex idd = (EDuplex) value;
				switch (idd)
				{
					case EDuplex.HORIZONTAL:
						m_Settings.Duplex = System.Drawing.Printing.Duplex.Horizontal;
						break;
					case EDuplex.VERTICAL:
						m_Settings.Duplex = System.Drawing.Printing.Duplex.Vertical;
						break;
					case EDuplex.SIMPLEX:
						m_Settings.Duplex = System.Drawing.Printing.Duplex.Simplex;
						break;
					default:
						m_Settings.Duplex = System.Drawing.Printing.Duplex.Default;
						break;
				}
				foreach (ClaPrinter prn in m_DependList)
				{
					prn.Duplex = value;
				}
			}
		}

		public bool Extend
		{
			get{return m_bExtend;}
			set{
				m_bExtend = value;
				foreach (ClaPrinter prn in m_DependList)
				{
					prn.Extend = value;
				}
			}
		}

		public int FontMode
		{
			get{ return 0;}
			set{}
		}

		public int FromMin
		{
			get{ return m_FromMin;}
			set{
				m_FromMin = value;
				// A negative value is stored but leaves the settings' minimum page unchanged.
				if (value >= 0)
				{
					m_Settings.MinimumPage = value;
				}
				foreach (ClaPrinter prn in m_DependList)
				{
					prn.FromMin = value;
				}
			}
		}

		public int FromPage
		{
			get{ return m_Settings.FromPage;}
			set{
				// -1 means start at FromMin; if FromMin is also unset, FromPage keeps its old
				// value.
				if (value == -1)
				{
					if (FromMin >= 0)
					{
						m_Settings.FromPage = FromMin;
					}
				}
				else
				{
					m_Settings.FromPage = value;
				}
				// Any assignment, including -1, switches the print range to selected pages.
				m_Settings.PrintRange = System.Drawing.Printing.PrintRange.SomePages;
				foreach (ClaPrinter prn in m_DependList)
				{
					prn.FromPage = value;
				}
			}
		}

		/// <summary>
		/// Applies the stored paper type and size to the printer settings. It is needed after
		/// Paper, PaperWidth or PaperHeight change, is not passed to dependants, and clears the
		/// cached page rectangle so the next page uses the new paper.
		/// </summary>
		public void UpdatePaper()
		{
			
			PaperSize sz = m_PaperInfo.FindPaperSize(m_Settings.PaperSizes, m_Paper);
			if (sz != null)
			{
				m_Settings.DefaultPageSettings.PaperSize = sz;
			}
			m_Rct = new Rectangle(0, 0, 0, 0);
		}

		public int Paper
		{
			get{return m_Paper.type;}
			// Only stores the type; UpdatePaper applies it.
			set{
				//the PaperKind (type), this needs to be transformed to PaperKind
				//Letter = 1,LegalPaper = 5 .....
				//Tabloid = 3, LegalPaper = 5
				m_Paper.type = value;
				foreach (ClaPrinter prn in m_DependList)
				{
					prn.Paper = value;
				}
			}
		}

		public int PaperBin
		{
			get{ return 0;}
			set{} //does not seem to make sense since the tray is part of the user's configuration
		}

		public int PaperHeight
		{
			get{ return m_Paper.height;}
			set{
				m_Paper.height = value;
				foreach (ClaPrinter prn in m_DependList)
				{
					prn.PaperHeight = value;
				}
			}
		}

		public int PaperWidth
		{
			get{ return m_Paper.width;}
			set{
				m_Paper.width = value;
				foreach (ClaPrinter prn in m_DependList)
				{
					prn.PaperWidth = value;
				}
			}
		}

		public int Percent
		{
			get{ return 0;}
			set{}
		}

		public String Port
		{
			get{return "";}
			set{}
		}

		public bool PrintToFile
		{
			get{return false;}
			set{}
		}

		public string PrintToName
		{
			get{return "";}
			set{}
		}

		public int Resolution
		{
			// Reports the horizontal DPI of the current graphics; the setter ignores its value.
			get{return (int)DpiX();}
			set{}
		}
		
		public int ToMax
		{
			get{ return m_ToMax;}
			set{
				m_ToMax = value;
				if (value >= 0)
				{
					m_Settings.MaximumPage = value;
				}
				foreach (ClaPrinter prn in m_DependList)
				{
					prn.ToMax = value;
				}
			}
		}

		public int ToPage
		{
			get{ return m_Settings.ToPage;}
			set{
				// -1 means end at ToMax; if ToMax is also unset, ToPage keeps its old value.
				if (value == -1)
				{
					if (ToMax >= 0)
					{
						m_Settings.ToPage = ToMax;
					}
				}
				else
				{
					m_Settings.ToPage = value;
				}
				m_Settings.PrintRange = System.Drawing.Printing.PrintRange.SomePages;
				foreach (ClaPrinter prn in m_DependList)
				{
					prn.ToPage = value;
				}
			}
		}

		public int Yresolution
		{
			get{return (int)DpiY();}
			set{} //Device-specific
		}
		
		/// <summary>
		/// Unlike the other setters, this one is not passed to dependant printers.
		/// </summary>
		/// <remarks>
		/// Without a valid printer the page settings cannot be read, so the orientation last set
		/// is kept here as well.
		/// </remarks>
		public bool Landscape
		{
			get{return m_Settings.IsValid ? m_Settings.DefaultPageSettings.Landscape : m_bLandscape;}
			set{
				m_bLandscape = value;
				m_Settings.DefaultPageSettings.Landscape = value;
			}
		}
		bool m_bLandscape;

		static PrinterSettings DefaultSettings()
		{
			PrinterSettings sets = new PrinterSettings();
			
			// An empty name skips the name search and picks the default printer.
			sets.PrinterName = FindPrinter("");
			return sets;
		}
		
		/// <summary>
		/// Returns the default printer's name, else the first installed printer, else null when
		/// none is installed.
		/// </summary>
		private static String FindDefaultPrinter()
		{
			PrinterSettings sets = new PrinterSettings();

			if (sets.IsDefaultPrinter)
			{
				return sets.PrinterName;
			}

			if (PrinterSettings.InstalledPrinters.Count > 0)
			{
				return PrinterSettings.InstalledPrinters[0];
			}
			return null;
		}
		
		/// <summary>
		/// Matches case-insensitively on a name prefix, taking the first installed printer that
		/// starts with the given text; "HP" would match the first installed printer whose name
		/// begins with "hp" in any case.
		/// </summary>
		private static String FindPrinter(String name)
		{
			PrinterSettings sets = new PrinterSettings();

			if (name.Length > 0)
			{
				String upName = name.ToUpper();
				foreach (String pName in PrinterSettings.InstalledPrinters)
				{
					String upp = pName.ToUpper();
					if (upp.StartsWith(upName) == true)
					{
						return pName;
					}
				}
			}
			return ClaPrinter.FindDefaultPrinter();
		}

		/// <summary>
		/// Cached until Device resets it. Without a valid printer, a 10x10 bitmap stands in so DPI
		/// and measuring still work.
		/// </summary>
		public Graphics GetGraphics()
		{
			if (m_Graphics == null)
			{
				if(m_Settings.IsValid)
				{
					m_Graphics = m_Settings.CreateMeasurementGraphics();
				}
				else
				{
					m_Bitmap = new Bitmap(10, 10);
					m_Graphics = Graphics.FromImage(m_Bitmap);
				}
			}
			return m_Graphics;
		}

		/// <summary>
		/// The DPI is stored before GetHdc because a Graphics with an open device context cannot be
		/// used; DpiX and DpiY then return the stored values instead of touching it.
		/// </summary>
		public IntPtr GetHdc()
		{
			if (m_hDC == (IntPtr) 0)
			{
				m_DpiX = DpiX();
				m_DpiY = DpiY();
				m_hDC = GetGraphics().GetHdc();
			}
			return m_hDC;
		}
		
		/// <summary>
		/// Returns the stored value while one is set, else asks the current graphics.
		/// </summary>
		public float DpiX()
		{
			if (m_DpiX < 0.1)
			{
				return GetGraphics().DpiX;
			}
			return m_DpiX;
		}
		public float DpiY()
		{
			if (m_DpiY < 0.1)
			{
				return GetGraphics().DpiY;
			}
			return m_DpiY;
		}

		/// <summary>
		/// Cached until UpdatePaper or Device clears it. Printer paper is in hundredths of an inch (DPI/100);
		/// without a valid printer the stored paper in tenths of a millimetre is used (DPI/254),
		/// and A4 is assumed when it has no size. At 300 DPI, A4 gives 2480x3507 pixels.
		/// </summary>
		Rectangle GetPageSizeInPixel()
		{
			if (m_Rct.Width != 0)
			{
				return m_Rct;
			}
			// Recomputed here only when the cache is empty, that is after UpdatePaper or Device
			// cleared it.
			m_Rct = new Rectangle(0, 0, 0, 0);
			if (m_Settings.IsValid)
			{
				PaperSize sz = m_Settings.DefaultPageSettings.PaperSize;
				m_Rct.Width = (int)(sz.Width * DpiX() / 100);
				m_Rct.Height = (int) (sz.Height * DpiY() / 100);
			}
			else
			{
				Size sz = new Size(0, 0);
				if (m_Paper != null)
				{
					sz = m_PaperInfo.GetPaperSize(m_Paper);
				}
				if (sz.Width == 0 || sz.Height == 0)
				{
					sz.Width = 2100;
					sz.Height = 2970;
				}

				m_Rct.Width = (int) (sz.Width * DpiX() / 254);
				m_Rct.Height = (int) (sz.Height * DpiY() / 254); 
			}
			// The paper size is taken upright, so landscape swaps width and height: A4 at 300 DPI
			// becomes 3507x2480 pixels.
			if (Landscape)
			{
				int tmp = m_Rct.Height;
				m_Rct.Height = m_Rct.Width;
				m_Rct.Width = tmp;
			}

			return m_Rct;
		}

		/// <summary>
		/// Records a page into an EMF framed to the page size in pixels, at the resolution of the
		/// printer's graphics.
		/// </summary>
		public Metafile CreateMeta()
		{
			IntPtr hdc = GetHdc();
			// Stored in the statics so that a band drawn without metafile recording uses the same
			// resolution for its bitmap.
			MetaDpiX = DpiX();
			MetaDpiY = DpiY();
			Metafile met=new Metafile(hdc, GetPageSizeInPixel(), MetafileFrameUnit.Pixel, EmfType.EmfOnly);	//EmfOnly else Uint16 small
			// The context is only needed while the metafile is made; held on, it keeps the
			// measuring graphics busy, and disposing them then fails.
			GetGraphics().ReleaseHdc(hdc);
			m_hDC = (IntPtr) 0;
			return met;
		}

		/// <summary>
		/// Resolution of the last metafile made, which a band drawn without metafile recording
		/// takes for its bitmap.
		/// </summary>
		internal static float MetaDpiX = 96;
		internal static float MetaDpiY = 96;
		/// <summary>
		/// -1 means not yet probed, 0 means no recording, and 1 means recording works.
		/// </summary>
		static int s_RecordsMeta = -1;

		/// <summary>
		/// Whether drawing into a metafile is recorded here (libgdiplus creates metafiles but
		/// records nothing into them): found once by recording a black square and playing it.
		/// </summary>
		internal static bool RecordsMeta
		{
			get
			{
				if (s_RecordsMeta < 0)
				{
					// Set to 0 before the probe, so any exception leaves the answer false and the
					// probe is not repeated.
					s_RecordsMeta = 0;
					try
					{
						using (Bitmap bmp = new Bitmap(4, 4))
						using (Graphics g = Graphics.FromImage(bmp))
						{
							Metafile mf;
							// The device context is released in finally so the bitmap's graphics
							// can be cleared and drawn on afterwards.
							IntPtr hdc = g.GetHdc();
							try { mf = new Metafile(hdc, new Rectangle(0, 0, 4, 4), MetafileFrameUnit.Pixel, EmfType.EmfOnly); }
							finally { g.ReleaseHdc(hdc); }
							using (mf)
							{
								using (Graphics mg = Graphics.FromImage(mf))
									mg.FillRectangle(Brushes.Black, 0, 0, 4, 4);
								g.Clear(System.Drawing.Color.White);
								g.DrawImage(mf, 0, 0);
							}
							// The probe filled black and played onto white, so a dark centre pixel
							// shows the metafile really recorded the drawing.
							if (bmp.GetPixel(1, 1).R < 128)
								s_RecordsMeta = 1;
						}
					}
					catch (Exception)
					{
					}
				}
				return s_RecordsMeta == 1;
			}
		}

		/// <summary>
		/// A new page for a report: a metafile where metafiles are recorded, else a white bitmap
		/// of the page size at the printer's resolution.
		/// </summary>
		public Image CreatePage()
		{
			// Pages are metafiles when recording works; otherwise a bitmap stands in.
			if (RecordsMeta)
				return CreateMeta();
			Rectangle size = GetPageSizeInPixel();
			Bitmap page = new Bitmap(size.Width, size.Height);
			// Setting the bitmap's resolution to the printer DPI makes drawing in inches or points
			// land at the same size as on the printer.
			page.SetResolution(DpiX(), DpiY());
			using (Graphics g = Graphics.FromImage(page))
				g.Clear(System.Drawing.Color.White);
			return page;
		}

		void Doc_PrintPage(object sender, PrintPageEventArgs e)
		{
			e.Graphics.PageUnit = GraphicsUnit.Pixel;
			// The printer graphics starts at the printable area, so the page is shifted back by
			// the hard margins to line its origin up with the paper edge.
			e.Graphics.DrawImage(m_Pages[m_PageCou], - m_HardMarginX, - m_HardMarginY);		
			m_PageCou++;
			if (m_PageCou < m_Pages.Length)
			{
				e.HasMorePages = true;
			}
		}

		/// <summary>
		/// Prints the given images synchronously, one per page, in order. Returns false without
		/// printing for an empty array, else true once Print returns.
		/// </summary>
		public bool PrintPages(Image[] pages, string jobName)
		{
			if (pages.Length == 0)
				return false;
			m_Pages = pages;
			m_PageCou = 0;

			// Hard margins come in hundredths of an inch: 25 at 600 DPI gives 150 pixels.
			m_HardMarginX = (int) (m_Settings.DefaultPageSettings.HardMarginX * DpiX() / 100);
			m_HardMarginY = (int) (m_Settings.DefaultPageSettings.HardMarginY * DpiY() / 100);

			PrintDocument doc = new PrintDocument();
			// StandardPrintController prints without showing a progress dialog.
			doc.PrintController = new StandardPrintController();
			doc.DocumentName = jobName;
			doc.PrinterSettings = m_Settings;
			doc.DefaultPageSettings = m_Settings.DefaultPageSettings;
			
			// The handler uses the instance's m_Pages and m_PageCou, so one PrintPages call must
			// finish before the next starts.
			doc.PrintPage += new PrintPageEventHandler(Doc_PrintPage);
			doc.Print();
			return true;
		}

		/// <summary>
		/// Unlike PrintPages, the returned document draws each image at the graphics origin,
		/// without the hard margin shift.
		/// </summary>
		public ClaPrintDocument GetPrintDocument(ArrayList images, string jobName)
		{
			ClaPrintDocument doc = new ClaPrintDocument(images);

		    doc.DocumentName = jobName;
		    doc.PrinterSettings = m_Settings;
            doc.DefaultPageSettings = m_Settings.DefaultPageSettings; //version to retain driver settings, else nonPDF gets A3
			return doc;
		}

		/// <summary>
		/// Converts the value to an int or string as the property needs; non-zero ints become true
		/// for boolean properties. Read-only properties are accepted without effect and return
		/// true; an unknown property returns false.
		/// </summary>
		public bool SetProperty(EPropPrint prop, object val)
		{
			int ival;
			String sval;

			switch (prop)
			{
				case EPropPrint.paper:
					ival = RTLSupport.CastObjectToInt(val);
					Paper = ival;
					break;
				case EPropPrint.paperheight:
					ival = RTLSupport.CastObjectToInt(val);
					PaperHeight = ival;
					break;
				case EPropPrint.paperwidth:
					ival = RTLSupport.CastObjectToInt(val);
					PaperWidth = ival;
					break;
				case EPropPrint.percent:
					ival = RTLSupport.CastObjectToInt(val);
					Percent = ival;
					break;
				case EPropPrint.copies:
					ival = RTLSupport.CastObjectToInt(val);
					Copies = ival;
					break;
				case EPropPrint.paperbin:
					ival = RTLSupport.CastObjectToInt(val);
					PaperBin = ival;
					break;
				case EPropPrint.resolution:
					ival = RTLSupport.CastObjectToInt(val);
					Resolution = ival;
					break;
				case EPropPrint.color:
					ival = RTLSupport.CastObjectToInt(val);
					Color = ival;
					break;
				case EPropPrint.duplex:
					ival = RTLSupport.CastObjectToInt(val);
					Duplex = ival;
					break;
				case EPropPrint.yresolution:
					ival = RTLSupport.CastObjectToInt(val);
					Yresolution = ival;
					break;
				case EPropPrint.fontmode:
					ival = RTLSupport.CastObjectToInt(val);
					FontMode = ival;
					break;
				case EPropPrint.printtofile:
					ival = RTLSupport.CastObjectToInt(val);
					PrintToFile = (ival == 0) ? false : true;
					break;
				case EPropPrint.printtoname:
					sval = RTLSupport.CastObjectToString(val);
					PrintToName = sval;
					break;
				case EPropPrint.frompage:
					ival = RTLSupport.CastObjectToInt(val);
					FromPage = ival;
					break;
				case EPropPrint.topage:
					ival = RTLSupport.CastObjectToInt(val);
					ToPage = ival;
					break;
				case EPropPrint.frommin:
					ival = RTLSupport.CastObjectToInt(val);
					FromMin = ival;
					break;
				case EPropPrint.tomax:
					ival = RTLSupport.CastObjectToInt(val);
					ToMax = ival;
					break;
				case EPropPrint.collate:
					ival = RTLSupport.CastObjectToInt(val);
					Collate = (ival == 0) ? false : true;
					break;
				case EPropPrint.driver:
					sval = RTLSupport.CastObjectToString(val);
					Driver = sval;
					break;
				case EPropPrint.device:
					sval = RTLSupport.CastObjectToString(val);
					Device = sval;
					break;
				case EPropPrint.port:
					sval = RTLSupport.CastObjectToString(val);
					Port = sval;
					break;
				case EPropPrint.extend:
					ival = RTLSupport.CastObjectToInt(val);
					Extend = (ival == 0) ? false : true;
					break;
				case EPropPrint.context:
				case EPropPrint.generateall:
				case EPropPrint.devmode:
					break; //readonly
				default:
					return false; 
			}			
			return true;
		}

		/// <summary>
		/// Booleans come back as 1 or 0, except Extend, which returns a bool. Context and
		/// generateall give null; devmode and unknown properties give an empty string.
		/// </summary>
		public object GetProperty(EPropPrint prop)
		{
			switch (prop)
			{
				case EPropPrint.paper:
					return Paper;
				case EPropPrint.paperheight:
					return PaperHeight;
				case EPropPrint.paperwidth:
					return PaperWidth;
				case EPropPrint.percent:
					return Percent;
				case EPropPrint.copies:
					return Copies;
				case EPropPrint.paperbin:
					return PaperBin;
				case EPropPrint.resolution:
					return Resolution;
				case EPropPrint.color:
					return Color;
				case EPropPrint.duplex:
					return Duplex;
				case EPropPrint.yresolution:
					return Yresolution;
				case EPropPrint.fontmode:
					return FontMode;
				case EPropPrint.printtofile:
					return (PrintToFile) ? 1: 0;
				case EPropPrint.printtoname:
					return PrintToName;
				case EPropPrint.frompage:
					return FromPage;
				case EPropPrint.topage:
					return ToPage;
				case EPropPrint.frommin:
					return FromMin;
				case EPropPrint.tomax:
					return ToMax;
				case EPropPrint.collate:
					return (Collate) ? 1 : 0;
				case EPropPrint.driver:
					return Driver;
				case EPropPrint.device:
					return Device;
				case EPropPrint.port:
					return Port;
				case EPropPrint.context:
					return null;
				case EPropPrint.generateall:
					return null;
				case EPropPrint.extend:
					return Extend;
				case EPropPrint.devmode:
				default:
					return "";
			}
		}

		/// <summary>
		/// The integer id is cast to EPropPrint and handed to GetProperty or SetProperty; the
		/// setter's result is dropped.
		/// </summary>
		public object this[int propID]
		{
			get
			{
				return GetProperty((EPropPrint) propID);
			}
			set
			{
				SetProperty((EPropPrint) propID, value);
			}
		}
	}
	/// <summary>
	/// Prints a list of page images, one per page, drawn at the graphics origin; the
	/// DesignTimeVisible attribute keeps it out of the designer's toolbox.
	/// </summary>
	[System.ComponentModel.DesignTimeVisible(false)]
	public class ClaPrintDocument: PrintDocument
	{
		ArrayList m_Pages;
		int m_PageCou;

		public ClaPrintDocument()
		{
		}
		
		void Doc_PrintPage(object sender, PrintPageEventArgs e)
		{
			// An empty list prints one blank page, since HasMorePages stays false.
			if (m_Pages.Count > 0)
			{
				e.Graphics.DrawImage((Image)m_Pages[m_PageCou], 0,0);
			}
			m_PageCou++;
			if (m_PageCou < m_Pages.Count)
			{
				e.HasMorePages = true;
			}
		}
		/// <summary>
		/// Resetting the counter at the start of each job lets the same document be printed or
		/// previewed again.
		/// </summary>
		void Doc_BeginPrint(object sender, PrintEventArgs e)
		{
			m_PageCou = 0;
		}

		
		/// <summary>
		/// The list is held, not copied, so changes to it before printing are seen; the
		/// parameterless constructor attaches no handlers and holds no list.
		/// </summary>
		public ClaPrintDocument(ArrayList images)
		{
			m_Pages = images;
			this.PrintPage += new PrintPageEventHandler(Doc_PrintPage);
			this.BeginPrint += new PrintEventHandler(Doc_BeginPrint);
		}
	}
}
