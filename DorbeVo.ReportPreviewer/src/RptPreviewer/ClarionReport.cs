using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using Clarion.Data;

using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;

namespace RptPreviewer
{
	/// <summary>
	/// Calls InitRTL once on creation and FinishRTL from the finalizer, so the runtime stays set up
	/// for as long as this object is reachable.
	/// </summary>
	internal class RTLCleanup
	{
		internal RTLCleanup ()
		{
			DynFileAdapter.InitRTL ();
		}

		~RTLCleanup ()
		{
			DynFileAdapter.FinishRTL ();
		}
	}

	public class ClarionReport
	{
		private ReportLibrary rptLib;
		private XtraReport report;
		private bool activeReport;
		/// <summary>
		/// Static, so the single RTLCleanup instance lives for the whole process and FinishRTL runs
		/// only when it is finalized at shutdown.
		/// </summary>
		private static RTLCleanup rtlSetup;

		private static string locker = string.Empty;

		public ClarionReport ()
			: this (true)
		{
		}

		/// <summary>
		/// With catchExceptions true, a setup failure is shown in a message box and the object is
		/// still built, with activeReport false.
		/// </summary>
		public ClarionReport (bool catchExceptions)
		{
			try
			{
				// Serializes the first creation so that concurrent constructors call InitRTL only
				// once per process.
				lock(locker)
				{
					if (rtlSetup == null)
						rtlSetup = new RTLCleanup ();
				}
				// Runs for every instance, unlike the one-time RTL setup above.
				DynFileAdapter.AttachToClarion ();
				activeReport = false;
			}
			catch (Exception e)
			{
				if (!catchExceptions)
					throw;
				MessageBox.Show ("Encountered an error initializing the Report library: " + e.Source + " " + e.ToString (), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
		
		//-----------------------------------------------------------------------------  
		//	Function:  Open report library
		//	Parameters:
		//		fullPathToLibrary - the path and name of the report library file
		//   
		//	Return Values:
		//		true - succeded load library
		//		false - failed load library
		//-----------------------------------------------------------------------------    
		public bool LoadLibrary (String fullPathToLibrary)
		{
			// A missing file returns false and leaves any previously loaded library in place.
			if (!File.Exists (fullPathToLibrary))
				return false;

			// We set the base path (the current directory) to  
			// point to where the loaded library is, that way,
			// any relative path images will be able to find 
			// the actual files
			string basePath = Path.GetDirectoryName (fullPathToLibrary);
			// Changes the current directory for the whole process, not just this instance. A bare
			// file name has an empty directory, so the directory is left unchanged.
			if (!String.IsNullOrEmpty (basePath))
				Directory.SetCurrentDirectory (basePath);
			// Replaces the library for later calls; a report that is already open keeps the
			// library it was given.
			rptLib = ReportLibrary.Load (fullPathToLibrary, (IWin32Window)null);
			return (rptLib != null);
		}

		//-----------------------------------------------------------------------------  
		//	Function:  GetReportList - returns what reports are in a loaded report library
		//	Parameters:
		//		none
		//   
		//	Return Values:
		//		Array of Strings - the names of the reports in the library
		//-----------------------------------------------------------------------------    
		public string[] GetReportList ()
		{
			List<string> report_list = new List<string> ();
			// Returns an empty array when no library is loaded. The order matches LibraryItems, so
			// a position here can be passed to OpenReport(int).
			if (rptLib != null)
			{
				ReportLibraryItemCollection reports = rptLib.LibraryItems;
				foreach (ReportLibraryItem report in reports)
					report_list.Add (report.Name);
			}
			return report_list.ToArray ();
		}

		//-----------------------------------------------------------------------------  
		//	Function:  OpenReport
		//	Parameters:
		//		reportId - the Order of the report in the library, 0-n
		//   
		//	Return Values:
		//		true - Successfully found and opened the report
		//		false - Failed to open the report
		//-----------------------------------------------------------------------------		
		public bool OpenReport (int reportId)
		{
			// A null library or an out-of-range reportId throws here; the message box is shown and
			// false is returned.
			try
			{
				MemoryStream ms = new MemoryStream ();
				StreamWriter sw = new StreamWriter (ms);
				ReportLibraryItem reportItem = rptLib.LibraryItems [reportId];
				// The stored report text is written into memory so XtraReport can read it back as
				// a stream.
				sw.Write (reportItem.Report);
				sw.Flush ();
				// The base path is set only while the report is being read, so that relative file
				// references resolve against the library's location.
				DynFileAdapter.SetBasePath (reportItem.Library.FileName);
				// The writer leaves the stream at its end, so it must be rewound before it is
				// read.
				ms.Seek (0, SeekOrigin.Begin);
				report = DevExpress.XtraReports.UI.XtraReport.FromStream (ms, true);
				// Links the report back to its library so that it can still use the library's
				// contents after loading.
				report.Library = rptLib;
				DynFileAdapter.SetBasePath (null);
			}
			catch (Exception e)
			{
				MessageBox.Show ("An error occurred loading the report: " + e.Source + "\r\n " + e.StackTrace);
				report = null;
			}
			
			// activeReport gates every preview, print and export call, so it must follow the
			// outcome of the last open.
			if (report == null)
			{
				activeReport = false;
				return false;
			}
			else
			{
				activeReport = true;
				return true;
			}
		}

		//-----------------------------------------------------------------------------  
		//	Function:  OpenReport
		//	Parameters:
		//		reportName - the name of the report to open
		//   
		//	Return Values:
		//		true - Successfully found and opened the report
		//		false - Failed to open the report
		//-----------------------------------------------------------------------------            
		public bool OpenReport (string reportName)
		{
			String [] availableReports = GetReportList ();
			for (int x = 0; x < availableReports.Length; ++x)
			{
				// Case-insensitive under the current culture. If names are duplicated, the first
				// match wins.
				if (availableReports [x].Equals (reportName, StringComparison.CurrentCultureIgnoreCase))
					return OpenReport (x);
			}
			return false;
		}

		//-----------------------------------------------------------------------------  
		//	Function:  PreviewReport
		//	Parameters:
		//		none
		//   
		//	Return Values:
		//		none
		//-----------------------------------------------------------------------------    
		public void PreviewReport ()
		{
			if (activeReport)
				BindParameters ().ShowPreviewDialog ();
		}

		//-----------------------------------------------------------------------------  
		//	Function:  SetReportFilter
		//	Parameters:
		//		filter - a clarion style filter string 
		//   
		//	Return Values:
		//		none
		//-----------------------------------------------------------------------------            
		public void SetReportFilter (String filter)
		{
			if (activeReport)
				report.FilterString = filter;
		}

		//-----------------------------------------------------------------------------  
		//	Function:  SetOrder
		//	Parameters:
		//		order - a string containing the order description in Clarion syntax, i.e. 
		//          field1,field2+,field3-
		//              would order by field1 ascending, field2 ascending, then field3 descending
		//  
		//	Purpose:
		//		This function creates a GroupField and appends it  SortFields collection of the DetailBand  
		//
		//		The Group Field name will need to match a printed field on the report.

		//	Example:
		//		CRes.SetOrder ("fieldX1-,fieldY1-"); 
		//   
		//	Return Values:
		//		none
		//-----------------------------------------------------------------------------            
		public void SetOrder (String order)
		{
			// Sorting applies to the detail band only. Any existing sort fields are cleared, so
			// each call replaces the previous order.
			DetailBand detailBand = (DetailBand)report.Bands [BandKind.Detail];
			detailBand.SortFields.Clear ();

			// Example: "a,b+,c-" gives a ascending, b ascending and c descending. Empty pieces,
			// such as from a trailing comma, are skipped.
			String [] orderPieces = order.Split (',');
			foreach (String orderPiece in orderPieces)
			{
				if (orderPiece.Length == 0)
					continue;
				GroupField groupField = new GroupField ();
				// Only the last character is taken as a direction; any other ending means
				// ascending and the whole piece is used as the field name.
				String dirString = orderPiece [orderPiece.Length - 1].ToString ();
				if (dirString == "+" || dirString == "-")
				{
					groupField.FieldName = orderPiece.Substring (0, orderPiece.Length - 1);
					if (dirString == "-")
					{
						groupField.SortOrder = XRColumnSortOrder.Descending;
						detailBand.SortFields.Add (groupField);
					}
					else
					{
						groupField.SortOrder = XRColumnSortOrder.Ascending;
						detailBand.SortFields.Add (groupField);
					}
				}
				else
				{
					groupField.FieldName = orderPiece;
					groupField.SortOrder = XRColumnSortOrder.Ascending;
					detailBand.SortFields.Add (groupField);
				}
			}
		}

		//-----------------------------------------------------------------------------  
		//	Function:  SetParameter
		//	Parameters:
		//		paramName - a string, the name of the parameter to set
		//      val - an object, the value to set the parameter to  
		//      description - a string, the description to use if the parameter is prompted for 
		//      visible - a bool, either or not to prompt the parameter in the parameter panel
		//   
		//	Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void SetParameter (String paramName, object val, String description, Boolean visible)
		{
			ParameterCollection parameters = report.Parameters ;
			// Matches the name exactly and case-sensitively, and updates only the first match. An
			// unknown name is silently ignored.
			foreach (DevExpress.XtraReports.Parameters.Parameter param in parameters)
			{
				if (param.Name == paramName)
				{
					param.Value = val;
					param.Description = description;
					param.Visible = visible;
					break;
				}
			}
		}

		//-----------------------------------------------------------------------------  
		//	Function:  PrintReport
		//	Parameters:
		//		none
		//   
		//	Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void PrintReport ()
		{
			if (activeReport)
				BindParameters ().Print ();
		}

		//-----------------------------------------------------------------------------  
		//	Function:  PrintReport
		//	Parameters:
		//		printerName - a string, the name of the printer to print to 
		//   
		//	Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void PrintReport (String printerName)
		{
			if (activeReport)
				BindParameters ().Print (printerName);
		}

		//-----------------------------------------------------------------------------  
		//	Function:  PrintReportWithDialog
		//	Parameters:
		//		none   
		//	Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void PrintReportWithDialog ()
		{
			if (activeReport)
				BindParameters ().PrintDialog ();
		}


		//-----------------------------------------------------------------------------  
		//	Function:  ExportCSV
		//	Parameters:
		//		exportPathName - a string, the path and name to save the report to 
		//      runIt- a bool, whether or not to run the output
		//  Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void ExportCSV (String exportPathName, Boolean runIt)
		{
			if (activeReport)
			{
				BindParameters ().ExportToCsv (exportPathName);
				// runIt hands the written file to StartProcess, which opens it with whatever
				// application the shell associates with its extension.
				if (runIt)
				{
					StartProcess (exportPathName);
				}
			}
		}

		//-----------------------------------------------------------------------------  
		//	Function:  ExportHTML
		//	Parameters:
		//		exportPathName - a string, the path and name to save the report to 
		//      runIt- a bool, whether or not to run the output
		//   
		//	Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void ExportHTML (String exportPathName, Boolean runIt)
		{
			if (activeReport)
			{
				BindParameters ().ExportToHtml (exportPathName);
				if (runIt)
				{
					StartProcess (exportPathName);
				}
			}
		}

		//-----------------------------------------------------------------------------  
		//	Function:  ExportRTF
		//	Parameters:
		//		exportPathName - a string, the path and name to save the report to 
		//      runIt- a bool, whether or not to run the output
		//   
		//	Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void ExportRTF (String exportPathName, Boolean runIt)
		{
			if (activeReport)
			{
				BindParameters ().ExportToRtf (exportPathName);
				if (runIt)
				{
					StartProcess (exportPathName);
				}
			}
		}

		//-----------------------------------------------------------------------------  
		//	Function:  ExportImage
		//	Parameters:
		//		exportPathName - a string, the path and name to save the report to 
		//      runIt- a bool, whether or not to run the output
		//  Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void ExportImage (String exportPathName, System.Drawing.Imaging.ImageFormat imageFormat, Boolean runIt)
		{
			if (activeReport)
			{
				// This changes the report's own export options, so the chosen format also applies
				// to later image exports of this report.
				ImageExportOptions imageOptions = report.ExportOptions.Image;
				imageOptions.Format = imageFormat;
				BindParameters ().ExportToImage (exportPathName, imageOptions);
				if (runIt)
				{
					StartProcess (exportPathName);
				}
			}
		}

		//-----------------------------------------------------------------------------  
		//	Function:  ExportMht
		//	Parameters:
		//		exportPathName - a string, the path and name to save the report to 
		//      runIt- a bool, whether or not to run the output
		//  Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void ExportMht (String exportPathName, Boolean runIt)
		{
			if (activeReport)
			{
				BindParameters ().ExportToMht (exportPathName);
				if (runIt)
				{
					StartProcess (exportPathName);
				}
			}
		}

		//-----------------------------------------------------------------------------  
		//	Function:  ExportText
		//	Parameters:
		//		exportPathName - a string, the path and name to save the report to 
		//      runIt- a bool, whether or not to run the output
		//   
		//	Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void ExportText (String exportPathName, Boolean runIt)
		{
			if (activeReport)
			{
				BindParameters ().ExportToText (exportPathName);
				if (runIt)
				{
					StartProcess (exportPathName);
				}
			}
		}

		//-----------------------------------------------------------------------------  
		//	Function:  ExportXls
		//	Parameters:
		//		exportPathName - a string, the path and name to save the report to 
		//      runIt- a bool, whether or not to run the output
		//   
		//	Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void ExportXls (String exportPathName, Boolean runIt)
		{
			if (activeReport)
			{
				BindParameters ().ExportToXls (exportPathName);
				if (runIt)
				{
					StartProcess (exportPathName);
				}
			}
		}

		//-----------------------------------------------------------------------------  
		//	Function:  ExportPDF
		//	Parameters:
		//		exportPathName - a string, the path and name to save the report to 
		//      runIt- a bool, whether or not to run the output
		//  Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void ExportPDF (String exportPathName, Boolean runIt)
		{
			if (activeReport)
			{
				BindParameters ().ExportToPdf (exportPathName);
				if (runIt)
				{
					StartProcess (exportPathName);
				}
			}
		}

		//-----------------------------------------------------------------------------  
		//	Function:  ExportPDF
		//	Parameters:
		//		exportPathName - a string, the path and name to save the report to 
		//      runIt- a bool, whether or not to run the output
		//  Return Values:
		//		none
		//-----------------------------------------------------------------------------  
		public void ExportPDF (String exportPathName, Boolean compress, String app, String author, String keywords, String subject, String title, PdfJpegImageQuality imageQuality, String pageRange, Boolean runIt)
		{
			if (activeReport)
			{
				try
				{
					// These settings stay on the report's PDF options, so the simpler ExportPDF
					// overload reuses them afterwards.
					PdfExportOptions options = report.ExportOptions.Pdf;
					options.Compressed = compress;
					options.DocumentOptions.Application = app;
					options.DocumentOptions.Author = author;
					options.DocumentOptions.Keywords = keywords;
					options.DocumentOptions.Subject = subject;
					options.DocumentOptions.Title = title;
					options.PageRange = pageRange;
					options.ImageQuality = imageQuality;

					BindParameters ().ExportToPdf (exportPathName);
				}
				catch
				{
					// Export failures are swallowed, so the caller gets no signal and runIt may
					// open an old file or one that doesn't exist.
					;
				}
				if (runIt)
				{
					StartProcess (exportPathName);
				}
			}
		}

		/// <summary>
		/// The view's filter, evaluated by the runtime, reads the parameters as bound names, which
		/// are the process's: the report binds its own values, the VALUE defaults or those that
		/// SetParameter gave, each time it prints, over another report's.
		/// </summary>
		private XtraReport BindParameters ()
		{
			foreach (DevExpress.XtraReports.Parameters.Parameter param in report.Parameters)
				Clarion.RTLProcs.BIND (param.Name, new Clarion.ClaAny (new Clarion.ClaString (Convert.ToString (param.Value, System.Globalization.CultureInfo.InvariantCulture))));
			return report;
		}

		/// <summary>
		/// Any failure to start, such as no associated application or a missing file, is swallowed.
		/// </summary>
		private void StartProcess (String exportPathName)
		{
			System.Diagnostics.Process pdfViewer = new System.Diagnostics.Process ();
			try
			{
				// A document path is given as the file to start, so the shell opens it with the
				// associated application.
				pdfViewer.StartInfo.FileName = exportPathName;
				pdfViewer.Start ();
			}
			catch
			{
				;
			}
		}
	}
}
