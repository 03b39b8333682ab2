/*
 * Holds the data context of one procedure: global, module and local field lists, simple data
 * lists, file-based templates and other files, plus the dictionary they belong to. It is built in
 * one of two ways. Either a loader-based instance is filled through Init and populated by Load, or
 * a design application provider directly builds templates from the procedure's views, mirrors its
 * other tables and wraps its local data. In the provider path, additions to and removals from the
 * other-files list are passed back to the procedure. The persistence overrides throw, so the
 * schema itself is never stored as a dictionary item.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms.Design;

using Design=DorbeVo.DataDictionary.Design;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop;
using ICSharpCode.SharpDevelop.Gui;


namespace DorbeVo.DataDictionary.Schema
{
	public class FileSchema : DataDictionaryItem
	{
		#region FileSchema Internals
		/// <summary>
		/// Set only by the provider constructor; the other-file handlers rely on it.
		/// </summary>
		Design.IProcedureDataProvider proc;
		IFileSchemaLoader loader;
        List<ISimpleDataSchemaProvider> globalSimpleDataList;
        List<ISimpleDataSchemaProvider> localSimpleDataList;
		FieldList globals;
        string module;
		FieldList moduleDataList;
		string procedure;
		FieldList locals;
        List<FileBasedTemplate> templateList;
		UniqueDataDictionaryItemList<DDFile> otherFileList;
		DDDataDictionary dictionary;
        /// <summary>
        /// Loader path: only the dictionary and the loader are kept, and the remaining state stays
        /// null until Init runs.
        /// </summary>
        public FileSchema(IFileSchemaLoader loader,DDDataDictionary dict, Guid id) : base(null, id)
		{
            dictionary = dict;
			this.loader = loader;
		}

        /// <summary>
        /// Null simple data lists are replaced with empty ones, so GlobalSimpleData and
        /// LocalSimpleData do not return null after Init; the other lists are stored as passed,
        /// null included.
        /// </summary>
        public void Init(string moduleName, string procedureName, List<FileBasedTemplate> templates, UniqueDataDictionaryItemList<DDFile> otherFiles, FieldList globalData, FieldList moduleData, FieldList localData, List<ISimpleDataSchemaProvider> globalSimpleData, List<ISimpleDataSchemaProvider> localSimpleData)
        {
            module = moduleName;
            procedure = procedureName;
            templateList = templates;
            otherFileList = otherFiles;
            globals = globalData;
            moduleDataList = moduleData;
            locals = localData;
            localSimpleDataList = localSimpleData!=null?localSimpleData:new List<ISimpleDataSchemaProvider>();
            globalSimpleDataList = globalSimpleData!=null?globalSimpleData:new List<ISimpleDataSchemaProvider>();
        }
        /// <summary>
        /// Same as the full overload, with empty simple data lists.
        /// </summary>
        public void Init(string moduleName, string procedureName, List<FileBasedTemplate> templates, UniqueDataDictionaryItemList<DDFile> otherFiles, FieldList globalData, FieldList moduleData, FieldList localData)
        {
            Init(moduleName, procedureName, templates, otherFiles, globalData, moduleData, localData, new List<ISimpleDataSchemaProvider>(), new List<ISimpleDataSchemaProvider>());
        }

        /// <summary>
        /// Provider path: no loader is kept, so Load does nothing afterwards. The dictionary and
        /// the procedure come from as-casts and are null when the provider is not of those types;
        /// in that case only the globals and a possibly null dictionary are set.
        /// </summary>
        public FileSchema(Design.IApplicationDataProvider provider,FieldList globalData)
        {
            globals = globalData;
            dictionary = provider.DataDictionary as DDDataDictionary;
            proc = provider as Design.IProcedureDataProvider;
            if (proc != null)
            {
                procedure = proc.Name;
                // With no tables, templateList and otherFileList stay null. HasToDos then
                // returns false.
                if (proc.DataDictionary.HasTables)
                {
                    // Templates are built first; each FileBasedTemplate constructor can open a
                    // table dialog for a to-do view that requires a primary file.
                    SetupTemplates(proc);
                    otherFileList = new UniqueDataDictionaryItemList<DDFile>(this);
                    // The list does not own the procedure's tables.
                    otherFileList.IsOwner = false;
                    foreach (Design.ITable t in proc.OtherTables)
                    {
                        otherFileList.Add(t as DDFile);
                    }
                    // Handlers are attached after the initial fill, so copying the procedure's
                    // tables in is not echoed back to the procedure.
                    otherFileList.ItemAdded += OtherFileAdded;
                    otherFileList.ItemRemoved += OtherFileRemoved;
                }
                // Local fields wrap the procedure's local data and are named after the procedure.
                locals = new NetAppFieldList(proc.LocalData, this, proc.Name);
            }
        }

        /// <summary>
        /// Replaces the template list with one template for each view whose primary flag is not
        /// None.
        /// </summary>
        public void SetupTemplates(Design.IProcedureDataProvider proc)
        {
            templateList = new List<FileBasedTemplate>();
            foreach (Design.IViewUpdaterProvider view in proc.ViewProviders)
            {
                if (view.PrimaryFlag != Design.ViewPrimaryFlag.None)
                {
                    templateList.Add(new FileBasedTemplate(view, this));
                }
            }
        }

        /// <summary>
        /// Rebuilds only the templates; other files and locals stay as they were, and with no
        /// tables the previous templates are kept.
        /// </summary>
        public void ReloadProcedure(Design.IProcedureDataProvider procProvider)
        {
            if (procProvider.DataDictionary.HasTables)
            {
                SetupTemplates(procProvider);
            }

        }

        /// <summary>
        /// Mirrors removals from OtherFiles into the procedure by item Id.
        /// </summary>
        void OtherFileRemoved(object sender, DataDictionaryIndexedEventArgs e)
        {
            proc.RemoveOtherTable(e.Id);
        }

        /// <summary>
        /// Mirrors additions; an item that is not a design table is passed as null.
        /// </summary>
        void OtherFileAdded(object sender, DataDictionaryEventArgs e)
        {
            proc.AddOtherTable(e.Item as Design.ITable);
        }
		/// <summary>
		/// Only InvalidItemException is caught: its details are shown to the user and Load returns
		/// normally, while other exceptions propagate.
		/// </summary>
		public void Load()
		{
            if (loader != null)
            {
                try
                {
                    loader.Load(this);
                }
                catch (InvalidItemException ime)
                {
                    // The message names the table and column for a field, the table for a base
                    // file, the label for any other labeled item, and otherwise the item and
                    // parent Ids.
                    if (ime.Item is DDLabeledItem)
                    {
                        if (ime.Item is DDField)
                        {
                            WorkbenchSingleton.ThreadSafeShowMessage("Table: " + ((DDField)ime.Item).BaseFile.Label + "\r\nColumn: " + ((DDField)ime.Item).Label + "\r\nElement: " + ime.Element + "\r\n" + ime.Message, "Error in User Data");
                        }
                        else if (ime.Item is DDBaseFile)
                        {
                            WorkbenchSingleton.ThreadSafeShowMessage("Table: " + ((DDBaseFile)ime.Item).Label + "\r\nElement: " + ime.Element + "\r\n" + ime.Message, "Error in User Data");
                        }
                        else
                        {
                            WorkbenchSingleton.ThreadSafeShowMessage("Item: " + ((DDLabeledItem)ime.Item).Label + "\r\nElement: " + ime.Element + "\r\n" + ime.Message, "Error in User Data");
                        }
                    }
                    else
                    {
                        WorkbenchSingleton.ThreadSafeShowMessage("Id: " + ime.Item.Id +
                            "\r\nParent Id: " + ime.Item.Parent.Id +
                            "\r\nElement: " + ime.Element + "\r\n" + ime.Message, "Error in User Data");
                    }
                }
            }
		}

        public List<ISimpleDataSchemaProvider> GlobalSimpleData
        {
            get { return globalSimpleDataList; }
        }

        public List<ISimpleDataSchemaProvider> LocalSimpleData
        {
            get { return localSimpleDataList; }
        }

		public FieldList GlobalData { get { return globals; } }

        public string ModuleName { get { return module; } }
		
        public FieldList ModuleData { get { return moduleDataList; } }

        public string ProcedureName { get { return procedure; } }

		public FieldList LocalData { get { return locals; } }

        public List<FileBasedTemplate> Templates { get { return templateList; } }

        /// <summary>
        /// True when any template currently holds the to-do placeholder, that is, a slot without a
        /// chosen primary file.
        /// </summary>
        public bool HasToDos
        {
            get
            { 
        		if (templateList == null) return false;
        		foreach(FileBasedTemplate temp in templateList)
        		{
        			if (temp.Primary.IsToDo) return true;
        		}
				return false;
			}
		}
        
        public UniqueDataDictionaryItemList<DDFile> OtherFiles
        {
        	get { return otherFileList; }
        }

        /// <summary>
        /// Returns the dictionary fixed at construction; in the provider path this is null when the
        /// provider's dictionary is not a DDDataDictionary.
        /// </summary>
        public override DDDataDictionary DataDictionary
        {
            get { return dictionary; }
        }
		#endregion
		#region DataDictionaryItem Overrides

		/// <summary>
		/// The schema cannot be compared, copied, deleted, inserted or updated, and it belongs to
		/// no dictionary table.
		/// </summary>
		public override int CompareTo(DataDictionaryItem other)
		{
			throw new InvalidOperationException();
		}
		protected override void AssignFrom(DataDictionaryItem itemCopied)
		{
			throw new InvalidOperationException();
		}
		protected override void DoDelete()
		{
			throw new InvalidOperationException();
		}
		protected override void DoInsert()
		{
			throw new InvalidOperationException();
		}
		protected override void DoUpdate()
		{
			throw new InvalidOperationException();
		}
		protected internal override IndexedDataDictionaryTable Table
		{
			get { return null ; }
		}
        public override DictionaryItemType ItemType
        {
			get { return DictionaryItemType.Unknown;}
        }
        public override string TypeName
        {
            get { return "FileSchema"; }
        }
		#endregion

	}
}
