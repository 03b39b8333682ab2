/*
 * Supplies design-time support for a ClarionDataSource component by scanning the current project
 * for Clarion FILE declarations and exposing their record fields as a schema. GetFilesList walks
 * the latest parse information for each compiled project item and builds, for each FILE class with
 * a non-empty record, a map of field names to .NET types, its primary key column names, and
 * selection flags derived from the component's saved field list. Configure shows a wizard inside a
 * designer transaction and writes the chosen file and fields back to the component. GetView
 * returns a ClarionDesignerDataSourceView, which calls GetFilesList again with those saved values.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.IO;
using System.Web.UI;
using System.Web.UI.Design;
using System.Windows.Forms.Design;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.SharpDevelop.Project;
using System.ComponentModel;
using DorbeVo.Common.Parser.IDE.Ast;

namespace DorbeVo.ClarionNet.Web.Design
{
    /// <summary>
    /// DataSourceDesigner class
    /// </summary>
    public class ClarionDataSourceDesigner : DataSourceDesigner
    {
        /// <summary>
        /// Checked is true only when none of the file's fields is checked, meaning the whole record
        /// is used.
        /// </summary>
        public class FileStructureInfo
        {
            /// <summary>
            /// Keyed by the field name, carrying the file's prefix when it has one, e.g.
            /// "PRE:Name".
            /// </summary>
            public readonly Dictionary<string, FileStructureFieldInfo> Fields = new Dictionary<string, FileStructureFieldInfo>();
            public readonly List<string> PrimaryKey = new List<string>();
            public bool Checked;
        }
        public class FileStructureFieldInfo
        {
            public Type DataType;
            public bool Checked;
        }

        /// <summary>
        /// Returns an empty dictionary when there is no current project or no parsed FILE classes.
        /// Files that have not been parsed yet are skipped, so the result depends on the parser's
        /// current state.
        /// </summary>
        public static Dictionary<string, FileStructureInfo> GetFilesList(string strFileName, string strFieldNames)
        {
            List<string> lstFields = new List<string>();
            // A null, empty or "*" field list leaves lstFields empty, so no field is marked and
            // every file reports Checked true. For example, "pre:id; PRE:Name" becomes PRE:ID and
            // PRE:NAME.
            if (!string.IsNullOrEmpty(strFieldNames) && strFieldNames != "*")
            {
                foreach (string strName in strFieldNames.Split(';'))
                 {
                     lstFields.Add(strName.Trim().ToUpperInvariant());
                }
            }
            Dictionary<string, FileStructureInfo> list = new Dictionary<string, FileStructureInfo>();
            IProject project = ProjectService.CurrentProject;
            if (project != null)
            {
                foreach (ProjectItem item in project.Items)
                {
                    if (item.ItemType == ItemType.Compile)
                    {
                        ParseInformation info = ParserService.GetParseInformationIfExist(item.FileName);
                        if (info != null)
                        {
                            ICompilationUnit cu = info.MostRecentCompilationUnit;
                            if (cu != null)
                            {
                                foreach (var cls in cu.Classes)
                                {
                                    var FileClass = cls as ClaClass;
                                    if (FileClass != null && FileClass.ClarionType == DorbeVo.Common.Parser.Ast.ClarionType.File && FileClass.InnerClasses.Count > 0)
                                    {
                                        // The first inner class is treated as the record
                                        // structure; any other inner classes are ignored.
                                        var RecordClass = FileClass.InnerClasses[0] as ClaClass;
                                        if (RecordClass != null && RecordClass.Fields.Count > 0)
                                        {
                                            FileStructureInfo list2 = new FileStructureInfo();
                                            foreach (IField prk in FileClass.Fields)
                                            {
                                                var keyField = prk as ClaKeyField;
                                                // Key columns of every key flagged primary are
                                                // appended in declaration order, so more than one
                                                // primary key would merge into one list.
                                                if (keyField != null && keyField.IsPrimary)
                                                {
                                                    foreach (string key in keyField.KeyFields)
                                                    {
                                                        list2.PrimaryKey.Add(key);
                                                    }
                                                }
                                            }
                                            string strClassName;
                                            // Files in the ASP namespace are keyed by their short
                                            // name, and all others by their fully qualified name.
                                            // The view's lookup by FileName has to use the same
                                            // form.
                                            if (FileClass.Namespace.Equals("ASP", StringComparison.OrdinalIgnoreCase))
                                                strClassName = FileClass.Name;
                                            else
                                                strClassName = FileClass.FullyQualifiedName;
                                            // Field selection only applies to the file the
                                            // component names, matched case-insensitively, and
                                            // only when it lists specific fields.
                                            bool isHighlighted = (strClassName.Equals(strFileName, StringComparison.OrdinalIgnoreCase) && lstFields.Count > 0);
                                            list2.Checked = true;
                                            foreach (IField e in RecordClass.Fields)
                                            {
                                                FileStructureFieldInfo info2 = new FileStructureFieldInfo();
                                                // Field names are compared in upper case, so
                                                // "PRE:Name" matches a saved "pre:name".
                                                string strKey = string.IsNullOrEmpty(FileClass.PreName) ? e.Name : FileClass.PreName + ":" + e.Name;
                                                info2.DataType = null;
                                                if (e.ReturnType != null)
                                                    info2.DataType = Type.GetType(e.ReturnType.DotNetName, false, true);
                                                if (info2.DataType == null)
                                                    info2.DataType = typeof(string);
                                                info2.Checked = isHighlighted && lstFields.Contains(strKey.ToUpperInvariant());
                                                // Once any field is checked, the file's Checked flag
                                                // turns false for good.
                                                list2.Checked &= !info2.Checked;
                                                list2.Fields.Add(strKey, info2);
                                            }
                                            // If two files resolve to the same name, for example
                                            // the same short name in the ASP namespace, the first
                                            // one found is kept.
                                            if (!list.ContainsKey(strClassName))
                                                list.Add(strClassName, list2);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }
        public ClarionDataSource DataSource
        {
            get
            {
                // Null if the designed component is not a ClarionDataSource.
                return (Component as ClarionDataSource);
            }
        }


        public override bool CanConfigure
        {
            get
            {
                return true;
            }
        }


        public override bool CanRefreshSchema
        {
            get
            {
                return true;
            }
        }
        public override void Configure()
        {
            // The callback's return value decides whether the designer commits the change under
            // this description or cancels it.
            System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(base.Component, new TransactedChangeCallback(this.ConfigureDataSourceCallback), null, "DataSource configured");
        }

        public override void RefreshSchema(bool preferSilent)
        {
        }
        /// <summary>
        /// viewName is ignored; every call builds a new, unnamed view over the same component.
        /// </summary>
        public override DesignerDataSourceView GetView(string viewName)
        {
            return new ClarionDesignerDataSourceView(this, string.Empty);
        }
        private bool ConfigureDataSourceCallback(object context)
        {
            bool flag = false;
            try
            {
                // Events stay suppressed while the wizard runs, and the finally block resumes them
                // even if the dialog throws.
                this.SuppressDataSourceEvents();
                IServiceProvider site = base.Component.Site;
                // Without a site or an IUIService, no dialog is shown and false is returned, so
                // nothing changes.
                if (site != null)
                {
                    System.Windows.Forms.Design.IUIService service = site.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
                    if (service != null)
                    {
                        using (DataSourceConfigureWizardForm form = new DataSourceConfigureWizardForm(this.DataSource))
                        {
                            if (service.ShowDialog(form) == System.Windows.Forms.DialogResult.OK)
                            {
                                // FileName and Fields are only written when the user confirms with
                                // OK. The saved Fields string is what GetFilesList later splits on
                                // ';'.
                                flag = true;
                                this.DataSource.FileName = form.FileName;
                                this.DataSource.Fields = form.FieldNames;
                            }
                        }
                    }
                }
            }
            finally
            {
                this.ResumeDataSourceEvents();
            }
            return flag;
        }

    }
}
