/*
 * Lets the user configure a Clarion dynamic-file adapter, then fills a DataSet from it and hands
 * both to the report builder wizard. The config button reuses or replaces the adapter and opens
 * its dialog. Button state depends on whether the adapter holds a non-empty XML view descriptor.
 * Next and Finish both build the DataSet, and Back clears the descriptor. F1 opens a help topic
 * from a chm file beside the entry assembly.
 */
namespace DevExpress.XtraReports.Design {
	using System;
	using System.Data;
	using System.Reflection;
	using System.IO;
	using System.Windows.Forms;
	using DevExpress.Utils;
	using DevExpress.XtraEditors;
	using System.ComponentModel;

	public class WizPageConfigClarion :  InteriorWizardPage {
		private IContainer components;

		protected NewXtraReportStandardBuilderWizard fWizard;
		protected IDbDataAdapter m_Adapter;		
		/// <summary>
		/// Set for a NewDataSourceWizardRunner, so a successful configuration enables Finish
		/// instead of Next.
		/// </summary>
		private bool m_bNewDataSource = false;
		private Label lblDescription;
		private SimpleButton simpleConfig;

		public WizPageConfigClarion(XRWizardRunnerBase runner) {
			this.fWizard = (NewXtraReportStandardBuilderWizard)runner.Wizard;
			
			InitializeComponent();

			if(runner is NewDataSourceWizardRunner) 
			{
				m_bNewDataSource = true;
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DevExpress.XtraReports.Design.WizPageConfigClarion));
			this.lblDescription = new System.Windows.Forms.Label();
			this.simpleConfig = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.headerPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			resources.ApplyResources(this.titleLabel, "titleLabel");
			this.titleLabel.Click += new System.EventHandler(this.titleLabel_Click);
			// 
			// subtitleLabel
			// 
			resources.ApplyResources(this.subtitleLabel, "subtitleLabel");
			// 
			// lblDescription
			// 
			resources.ApplyResources(this.lblDescription, "lblDescription");
			this.lblDescription.Name = "lblDescription";
			// 
			// simpleConfig
			// 
			resources.ApplyResources(this.simpleConfig, "simpleConfig");
			this.simpleConfig.Name = "simpleConfig";
			this.simpleConfig.Click += new System.EventHandler(this.simpleConfig_Click);
			// 
			// WizPageConfigClarion
			// 
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.simpleConfig);
			this.Name = "WizPageConfigClarion";
			this.Controls.SetChildIndex(this.simpleConfig, 0);
			this.Controls.SetChildIndex(this.lblDescription, 0);
			this.Controls.SetChildIndex(this.headerPanel, 0);
			this.Controls.SetChildIndex(this.headerSeparator, 0);
			this.Controls.SetChildIndex(this.titleLabel, 0);
			this.Controls.SetChildIndex(this.subtitleLabel, 0);
			this.Controls.SetChildIndex(this.headerPicture, 0);
			((System.ComponentModel.ISupportInitialize)(this.headerPicture)).EndInit();
			this.ResumeLayout(false);

		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	
		private bool IsInputFinished() {
			// The cast assumes the adapter is a DynFileAdapter, and input counts as finished only
			// once configuration has left a non-empty XML view descriptor.
			return m_Adapter != null && ((Clarion.Data.DynFileAdapter)m_Adapter).XmlViewDescriptor != "";
		}
		protected virtual void UpdateButtons() {
			if(IsInputFinished()) {
				Wizard.WizardButtons = WizardButton.Back | WizardButton.Next | WizardButton.DisabledFinish;
			} else {
				Wizard.WizardButtons = WizardButton.Back | WizardButton.DisabledFinish;
			}
		}
		protected override bool OnSetActive() {
			UpdateButtons();
			return true;
		}
		/// <summary>
		/// Left empty because UpdateButtons and simpleConfig_Click set the buttons.
		/// </summary>
		protected override void UpdateWizardButtons() { }

		protected virtual DataSet CreateDataSet() {
			try {
				// With no mapping yet, the source table "Table" is mapped to "Table" before Fill.
				if(m_Adapter.TableMappings.Count == 0)
				{
					m_Adapter.TableMappings.Add("Table", "Table");
				}
				DataSet ds = new DataSet(fWizard.DatasetName);
				m_Adapter.Fill(ds);
				// The wizard keeps only this adapter, and earlier ones are dropped.
				fWizard.DataAdapters.Clear();
				fWizard.DataAdapters.Add(m_Adapter);
				return ds;
			} catch(Exception e) {
				MessageBox.Show(e.Message, "Error");
				return null;
			}
		}
		protected override string OnWizardNext() {
			DataSet ds = CreateDataSet();
			if(ds == null) {
				return null;
			}
			fWizard.Dataset = ds;
			return"WizPageChooseFields";
		}
		protected override bool OnWizardFinish() {
			DataSet ds = CreateDataSet();
			if(ds == null) {
				return false;
			}
			fWizard.Dataset = ds;
			return true;
		}
		protected override string OnWizardBack() {
			if(m_Adapter != null) 
				(m_Adapter as Clarion.Data.DynFileAdapter).XmlViewDescriptor = "";
			
			return "WizPageDataset";
		}

		private void titleLabel_Click(object sender, EventArgs e)
		{
		}

		private void simpleConfig_Click(object sender, EventArgs e)
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DevExpress.XtraReports.Design.WizPageConfigClarion));
			if(m_Adapter != null
				&& m_Adapter is Clarion.Data.DynFileAdapter
				&& (m_Adapter as Clarion.Data.DynFileAdapter).ViewDescriptor != null
				&& (m_Adapter as Clarion.Data.DynFileAdapter).ViewDescriptor.DictName != null
				&& (m_Adapter as Clarion.Data.DynFileAdapter).ViewDescriptor.DictName.Length > 0)
			{
				// An adapter already bound to a dictionary is kept only if the user answers Yes,
				// and any other answer starts from a fresh adapter.
				DialogResult res1 = MessageBox.Show(resources.GetString("Confirm.Msg"), "Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question);		

				if(res1 != DialogResult.Yes)
					m_Adapter = new Clarion.Data.DynFileAdapter();
			}
			else				
				m_Adapter = new Clarion.Data.DynFileAdapter();
			
			DialogResult resOk = ((Clarion.Data.DynFileAdapter)m_Adapter).ShowConfigDialog();
			
			if(resOk == DialogResult.OK)
			{								
				if(m_bNewDataSource)
					Wizard.WizardButtons = WizardButton.Back | WizardButton.Finish;
				else
					Wizard.WizardButtons = WizardButton.Back | WizardButton.Next | WizardButton.DisabledFinish;
			}
			else
				Wizard.WizardButtons = WizardButton.Back | WizardButton.DisabledFinish;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if(keyData == Keys.F1)
			{
				// The topic name is the type's full name with dots and nested-type plus signs
				// turned into underscores, for example
				// DevExpress_XtraReports_Design_WizPageConfigClarion.htm.
				string helpFile = this.GetType().FullName.Replace('.', '_') + ".htm";
				
				helpFile = helpFile.Replace('+', '_');
				Assembly entryAssembly = Assembly.GetEntryAssembly();
				FileInfo fi = new FileInfo(entryAssembly.Location);

				string fileName = System.IO.Path.Combine(fi.DirectoryName, "ClarionRW.chm");

				if (System.IO.File.Exists(fileName))
				{
					Help.ShowHelp(this, fileName, HelpNavigator.Topic, helpFile);
				}
				// F1 is consumed even when the help file is absent.
				return true;
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}
	}
}
