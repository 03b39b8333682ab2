namespace DorbeVo.DataDictionary
{
  using System;
  using Clarion;
  using Clarion.Data;
  using Clarion.RTL;
  using ICSharpCode.Core;
  using DorbeVo.DataDictionary;
  using System.Text;
  using System.Collections.Generic;
  using System.ComponentModel;

  public class DataDictionaryFile
  {
    [ClaOffset(1)]
    AliasesFile aliasesFile;
    [ClaOffset(4)]
    CategoriesFile categoriesFile;
    [ClaOffset(5)]
    CommentsFile commentsFile;
    [ClaOffset(6)]
    DictionaryFile dictionaryFile;
    [ClaOffset(7)]
    DictionaryVersionsFile dictionaryVersionsFile;
    [ClaOffset(8)]
    FieldsFile fieldsFile;
    [ClaOffset(11)]
    KeyComponentsFile keyComponentsFile;
    [ClaOffset(11)]
    KeysFile keysFile;
    [ClaOffset(11)]
    MappingsFile mappingsFile;
    [ClaOffset(11)]
    OptionsFile optionsFile;
    [ClaOffset(11)]
    RelationsFile relationsFile;
    [ClaOffset(11)]
    TableCategoriesFile tableCategoriesFile;
    [ClaOffset(11)]
    TablesFile tablesFile;
    [ClaOffset(11)]
    TriggerCodeFile triggerCodeFile;
    [ClaOffset(11)]
    TriggersFile triggersFile;
    [ClaOffset(11)]
    UsersFile usersFile;
    [ClaOffset(11)]
    VersionFile versionFile;
    [ClaOffset(11)]
    DictionaryOptionsFile dictionaryOptionsFile;
    [ClaOffset(12)]
    TableList files;
    [ClaOffset(17)]
    string /* CSTRING */ _fileName;
    [ClaOffset(18)]
    string /* CSTRING */ FileExtension;
    [ClaOffset(19)]
    string /* CSTRING */ FileTempExtension;
    [ClaOffset(20)]
    string /* CSTRING */ FileBackupExtension;
    [ClaOffset(21)]
    bool _LoginRequired;
    [ClaOffset(22)]
    bool _Logedin;
    [ClaOffset(23)]
    bool _readOnly;
    [ClaOffset(24)]
    [FieldValueType(EFieldValueType.Reference)]
    public Users.Record curUser;
    [ClaOffset(39)]
    public Guid CurrentVersion;
    [ClaOffset(40)]
    bool hasBeenOpened;
    [ClaOffset(41)]
    bool isDirty;
    public event EventHandler IsDirtyChanged;
    [ClaOffset(43)]
    [ClaType(EClaType.String)]
    [FieldValueType(EFieldValueType.Reference)]
    ClaString lastErrorMessage;
    [ClaOffset(44)]
    int lastErrorCodeValue;
    [ClaOffset(45)]
    short transactionLevel;
    [ClaOffset(46)]
    TableList transactableTables;

    public DataDictionaryFile()
    {
      // Class Initialization
      this.__CLA___ClaInit();
      this.InitClass();
      this._fileName = String.Empty;
      this._LoginRequired = true;
      this._Logedin = false;
      this.isDirty = false;
      this._readOnly = false;
    }

    public DataDictionaryFile(System.String fileName)
    {
      // Class Initialization
      this.__CLA___ClaInit();
      this.InitClass();
      this._LoginRequired = false;
      this._Logedin = true;
      this.isDirty = false;
      this._readOnly = false;
      this.OriginalFileName = fileName;
      // Creating a new dictionary deletes any existing file and working copy with this name first.
      // Opening the tables in mode 34 then builds them from nothing.
      System.IO.File.Delete(this.OriginalFileName);
      System.IO.File.Delete(this.TempFileName);
      this.SetFilesName(this.OriginalFileName);
      this.OpenFiles(true, 0);
      this.CloseFiles();
    }

    /// <summary>
    /// File containing the alternate names for tables and fields.
    /// </summary>
    public AliasesFile Aliases
    {
      get { return this.aliasesFile; }
    }

    /// <summary>
    /// File containing the category names for fields.
    /// </summary>
    public CategoriesFile Categories
    {
      get { return this.categoriesFile; }
    }

    /// <summary>
    /// File containing the comments for the Dictionary, Table and Fields.
    /// </summary>
    public CommentsFile Comments
    {
      get { return this.commentsFile; }
    }

    /// <summary>
    /// File containing the options for the dictionary.
    /// </summary>
    public DictionaryFile Dictionary
    {
      get { return this.dictionaryFile; }
    }

    public DictionaryVersionsFile DictionaryVersions
    {
      get { return this.dictionaryVersionsFile; }
    }

    /// <summary>
    /// File containing the fields in the Dictionary
    /// </summary>
    public FieldsFile Fields
    {
      get { return this.fieldsFile; }
    }

    /// <summary>
    /// File containing the key components for each KEY.
    /// </summary>
    public KeyComponentsFile KeyComponents
    {
      get { return this.keyComponentsFile; }
    }

    /// <summary>
    /// This file containing the KEY information for a table.
    /// </summary>
    public KeysFile Keys
    {
      get { return this.keysFile; }
    }

    /// <summary>
    /// This file containing the Language mapping files defined for the dictionary.
    /// </summary>
    public MappingsFile Mappings
    {
      get { return this.mappingsFile; }
    }

    /// <summary>
    /// This file containing the option names for each option.
    /// </summary>
    public OptionsFile Options
    {
      get { return this.optionsFile; }
    }

    /// <summary>
    /// This file containing the relations defined between the Tables
    /// </summary>
    public RelationsFile Relations
    {
      get { return this.relationsFile; }
    }

    /// <summary>
    /// This file containing the category names for tables.
    /// </summary>
    public TableCategoriesFile TableCategories
    {
      get { return this.tableCategoriesFile; }
    }

    /// <summary>
    /// This file contains all of the information identifying Tables in the dictionary.
    /// </summary>
    public TablesFile Tables
    {
      get { return this.tablesFile; }
    }

    /// <summary>
    /// This file containing the trigger code for the Tables in the dictionary.
    /// </summary>
    public TriggerCodeFile TriggerCode
    {
      get { return this.triggerCodeFile; }
    }

    /// <summary>
    /// This file containing the triggers in the DDL file.
    /// </summary>
    public TriggersFile Triggers
    {
      get { return this.triggersFile; }
    }

    /// <summary>
    /// This file containing the user names and passwords for look-up.
    /// </summary>
    public UsersFile Users
    {
      get { return this.usersFile; }
    }

    /// <summary>
    /// This file contains the current structure version.
    /// </summary>
    public VersionFile Version
    {
      get { return this.versionFile; }
    }

    public DictionaryOptionsFile DictionaryOptions
    {
      get { return this.dictionaryOptionsFile; }
    }

    public System.String FileName
    {
      get
      {
        // Returns the full name with its extension, not the base name stored in _fileName.
        return String.IsNullOrEmpty(this._fileName) ? String.Empty : this.OriginalFileName;
      }
    }

    public System.Boolean LoginRequired
    {
      get
      {
        return this._LoginRequired;
      }
    }

    public System.Boolean Logedin
    {
      get
      {
        return !this._LoginRequired || this._Logedin;
      }
    }

    public System.Boolean ReadOnly
    {
      get
      {
        // The file is read-only when it was opened that way or when the current user has the
        // ReadOnly flag set.
        return this._readOnly || (double)this.CurrentUser.ReadOnly != 0;
      }

      set
      {
        // Changing the value on an open file closes it and reopens it in the new mode as a reopen,
        // so the structure check and login setup are skipped.
        if (this._readOnly != value)
        {
          if (this.IsOpen)
          {
            this.Close();
            this.Open(this.OriginalFileName, false, value, true);
          }
          this._readOnly = value;
        }
      }
    }

    public string OriginalFileName
    {
      get
      {
        return String.IsNullOrEmpty(this._fileName) ? String.Empty : this._fileName + "." + this.FileExtension;
      }

      set
      {
        // Remove(0, 1) drops the leading dot. A name with no extension gives an empty string here,
        // and Remove then throws.
        this.FileExtension = System.IO.Path.GetExtension(value).Remove(0, 1);
        this._fileName = FileUtility.Combine(System.IO.Path.GetPathRoot(value), System.IO.Path.GetDirectoryName(value), System.IO.Path.GetFileNameWithoutExtension(value));
      }
    }

    public System.String BackupFileName
    {
      get
      {
        return String.IsNullOrEmpty(this._fileName) ? String.Empty : this._fileName + "." + this.FileBackupExtension;
      }
    }

    public string TempFileName
    {
      get
      {
        if (String.IsNullOrEmpty(this._fileName))
          return String.Empty;

        // In read-only mode there is no working copy, so the tables read the original directly.
        return this._readOnly ? this.OriginalFileName : this._fileName + "." + this.FileTempExtension;
      }
    }

    public Users.Record CurrentUser
    {
      get
      {
        // With no login required, the first user record stands in for the current user the first
        // time it is read.
        if (RTLSupport.StringEqual((string)this.curUser.IdUser, "") && !this.LoginRequired)
        {
          //just grab the first user in the list if no login is required.
          this.Users.Assign(this.curUser, this.Users.FirstUser);
        }
        return this.curUser;
      }
    }

    public System.Boolean IsOpen
    {
      get
      {
        return this.hasBeenOpened;
      }
    }

    public bool Dirty
    {
      get
      {
        return this.isDirty;
      }

      set
      {
        if (this.isDirty != value)
        {
          this.isDirty = value;
          // Marking the file dirty stamps the dictionary's timestamp. Clearing the flag leaves the
          // timestamp alone.
          if (value)
          {
            this.Dictionary.SetTimeStamp(null);
          }
          if (this.IsDirtyChanged != null)
            this.IsDirtyChanged(this, EventArgs.Empty);
        }
      }
    }

    public int StructureVersion
    {
      get
      {
        return this.versionFile.CurrentVersion;
      }
    }

    public string LastError
    {
      get { return (string)this.lastErrorMessage; }
    }

    public int LastErrorCode
    {
      get
      {
        return this.lastErrorCodeValue;
      }
    }

    /// <summary>
    /// Sets Default values for variables during object construction.
    /// </summary>
    void __CLA___ClaInit()
    {
      this._LoginRequired = false;
      this._Logedin = false;
      this._readOnly = false;
      this.curUser = new Users.Record();
      this.CurrentVersion = default(Guid);
      this.hasBeenOpened = false;
      this.isDirty = false;
      this.lastErrorMessage = new ClaString(250, ClaString.EStringKind.Data);
      this.lastErrorCodeValue = 0;
      this.transactionLevel = 0;
    }

    /// <summary>
    /// Build the name of the temporary file that belongs to the given file.
    /// </summary>
    /// <param name="baseName">The name of the dictionary file.</param>
    /// <returns>The name of the temporary file.</returns>
    [NonProcAttribute]
    public string TempFileNameFor(String baseName)
    {
      if (String.IsNullOrEmpty(baseName))
        return baseName;

      return FileUtility.Combine(System.IO.Path.GetPathRoot(baseName), System.IO.Path.GetDirectoryName(baseName), System.IO.Path.GetFileNameWithoutExtension(baseName)) + "." + this.FileTempExtension;
    }

    /// <summary>
    /// Add a file to the internal list of files/tables for this object.
    /// </summary>
    /// <param name="file">The DataDictionaryFile to add to the list.</param>
    /// <param name="addToLogoutList">True if the file is transactable.</param>
    [Clarion.NonProcAttribute]
    void AddFile(DataDictionaryTable file, bool addToLogoutList)
    {
      // Tables are appended in the order they are added. All open, close, validate and upgrade
      // loops walk them in that order.
      this.files.__CLA_RECORD.table = file;

      RTLProcs.ADD(this.files);

      if (addToLogoutList)
      {
        // Tables added here also join the transaction list used by TransactionedCode.
        this.AddToLogoutList(file);
      }
    }

    /// <summary>
    /// Add a file to the internal list of files/tables for this object.
    /// </summary>
    /// <param name="file">The DataDictionaryFile to add to the list.</param>
    [Clarion.NonProcAttribute]
    void AddFile(DataDictionaryTable file)
    {
      this.AddFile(file, true);
    }

    [Clarion.NonProcAttribute]
    void InitClass()
    {
      this.files = new TableList();
      this.tablesFile = new TablesFile(this);
      this.AddFile(this.tablesFile);
      this.triggersFile = new TriggersFile(this);
      this.AddFile(this.triggersFile);
      this.keysFile = new KeysFile(this);
      this.AddFile(this.keysFile);
      this.versionFile = new VersionFile(this);
      // The version, dictionary and dictionary-versions tables are kept out of transactions.
      this.AddFile(this.versionFile, false);
      this.fieldsFile = new FieldsFile(this);
      this.AddFile(this.fieldsFile);
      this.dictionaryFile = new DictionaryFile(this);
      this.AddFile(this.dictionaryFile, false);
      this.dictionaryVersionsFile = new DictionaryVersionsFile(this);
      this.AddFile(this.dictionaryVersionsFile, false);
      this.usersFile = new UsersFile(this);
      this.AddFile(this.usersFile);
      this.categoriesFile = new CategoriesFile(this);
      this.AddFile(this.categoriesFile);
      this.keyComponentsFile = new KeyComponentsFile(this);
      this.AddFile(this.keyComponentsFile);
      this.aliasesFile = new AliasesFile(this);
      this.AddFile(this.aliasesFile);
      this.relationsFile = new RelationsFile(this);
      this.AddFile(this.relationsFile);
      this.optionsFile = new OptionsFile(this);
      this.AddFile(this.optionsFile);
      this.commentsFile = new CommentsFile(this);
      this.AddFile(this.commentsFile);
      this.mappingsFile = new MappingsFile(this);
      this.AddFile(this.mappingsFile);
      this.tableCategoriesFile = new TableCategoriesFile(this);
      this.AddFile(this.tableCategoriesFile);
      this.triggerCodeFile = new TriggerCodeFile(this);
      this.AddFile(this.triggerCodeFile);
      this.dictionaryOptionsFile = new DictionaryOptionsFile(this);
      this.AddFile(this.dictionaryOptionsFile);
      // These extensions must be set before any name property is read. The main extension comes
      // from whatever file name is assigned.
      this.FileBackupExtension = "bct";
      this.FileTempExtension = "dc~";
    }


    /// <summary>
    /// Validate that the file has all the tables that we know about and that each
    /// table has a record structure
    /// </summary>
    /// <param name="fileName">The name of the file to check it is matched with the Version Table</param>
    [NonProcAttribute]
    protected void ValidateStructure(System.String fileName)
    {
      long version = 0;

      this.OriginalFileName = fileName;
      this.SetFilesName(fileName);
      // The version table is validated first, so a structure mismatch can report the version that
      // each failing table says it has.
      this.Version.Validate();

      // Validate the version number, also ensure all tables are in the TableList
      for (int i = 1; i <= RTLProcs.RECORDS(this.files); i++)
      {
        RTLProcs.GET(this.files, i);
        if (RTLProcs.ERRORCODE() != 0)
        {
          throw new InvalidClarionOperationException(DisplayGetError(i));
        }
        try
        {
          files.__CLA_RECORD.table.CheckFile();
        }
        catch (Exception e)
        {
          // When a table fails its check, a version of 0 is reported as an unknown structure. Any
          // other value is reported as an old structure with that version.
          version = files.__CLA_RECORD.table.WhatVersion();
          if (version == 0)
            throw new UnknownStructureException(fileName, files.__CLA_RECORD.table.FileName);

          throw new UnknownStructureException(fileName, files.__CLA_RECORD.table.FileName, version);
        }
      }
    }

    /// <summary>
    /// Upgrades a file to the current structure version.
    /// </summary>
    /// <param name="oldVer">The version this file is structured as.</param>
    /// <param name="fileName">The original structure of the file to be used by the upgrade methods.</param>
    [NonProcAttribute]
    void UpgradeFrom(System.Int32 oldVer, String fileName)
    {
      for (int i = 1; i <= RTLProcs.RECORDS(this.files); i++)
      {
        RTLProcs.GET(this.files, i);
        if (RTLProcs.ERRORCODE() != 0)
        {
          throw new InvalidClarionOperationException(DisplayGetError(i));
        }
        files.__CLA_RECORD.table.UpgradeFrom(oldVer, fileName);
      }
    }

    [NonProcAttribute]
    public void Upgrade(String fileName, String bakFile)
    {
      Boolean writeBack = false;
      this.OriginalFileName = fileName;
      this.SetFilesName(fileName);
      try
      {
        // Only files older than structure version 14 are upgraded. Newer files are left untouched,
        // apart from closing the tables.
        if (this.Version.CurrentVersion < 14)
        {
          this.CloseFiles();
          // The backup is taken from the untouched original before any table is changed, so a
          // failed upgrade can put it back.
          System.IO.File.Delete(bakFile);
          System.IO.File.Copy(this.OriginalFileName, bakFile);
          System.IO.File.Delete(this.TempFileName);
          System.IO.File.Copy(this.OriginalFileName, this.TempFileName);
          // The upgrade runs against a temporary copy. The original is only overwritten in the
          // finally block once every table has upgraded.
          this.SetFilesName(this.TempFileName);
          try
          {
            this.UpgradeFrom(this.Version.CurrentVersion, fileName);
            writeBack = true;
          }
          catch (System.Exception e)
          {
            // On failure the original is rebuilt from the backup, the backup is deleted, and the
            // exception is rethrown. The finally block still removes the temporary copy.
            this.CloseFiles();
            System.IO.File.Delete(fileName);
            System.IO.File.Copy(bakFile, fileName);
            System.IO.File.Delete(bakFile);
            throw;
          }
          finally
          {
            this.CloseFiles();
            if (writeBack)
            {
              System.IO.File.Copy(this.TempFileName, this.OriginalFileName, true);
            }
            System.IO.File.Delete(this.TempFileName);
          }
        }
      }
      finally
      {
        this.CloseFiles();
      }
    }

    [NonProcAttribute]
    void OpenFiles(System.Boolean __CLA___omitted_0, [ParamType(EParamType.Value)] byte openMode)
    {
      if (__CLA___omitted_0)
      {
        // When the mode is omitted, 34 is used. 64 is passed for read-only opens.
        openMode = 34;
      }
      for (int i = 1; i <= RTLProcs.RECORDS(this.files); i++)
      {
        RTLProcs.GET(this.files, i);
        if (RTLProcs.ERRORCODE() != 0)
        {
          throw new InvalidClarionOperationException(DisplayGetError(i));
        }
        files.__CLA_RECORD.table.OpenFile(false, true, false, openMode);
      }
    }

    /// <summary>
    /// Open the named DCT.
    /// </summary>
    [NonProcAttribute]
    public void Open()
    {
      // Without a file name this throws an ArgumentNullException naming fileName, even though no
      // parameter was passed.
      if (RTLSupport.StringEqual(this._fileName, String.Empty))
      {
        throw new ArgumentNullException("fileName");
      }
      this.Open(this.OriginalFileName, false, false);
    }

    /// <summary>
    /// Open the provided DCT file.
    /// </summary>
    /// <param name="fileName">File name of the DCT to open.</param>
    [NonProcAttribute]
    public void Open(String fileName, bool recover, bool forReadOnly)
    {
      this.Open(fileName, recover, forReadOnly, false);
    }

    [NonProcAttribute]
    void Open(String fileName, bool recover, bool forReadOnly, bool onReOpen)
    {
      // The write time is read before the recovery copy below touches the original, so it can be
      // put back once the working copy is made and opening a file does not look like editing it.
      DateTime timeStamp = System.IO.File.GetLastWriteTimeUtc(fileName);
      // The write time is read on the line above before this null check, so a null name reaches
      // that call first.
      if (fileName == null)
      {
        throw new ArgumentNullException("fileName");
      }
      if (RTLProcs.EXISTS(fileName) == 0)
      {
        throw new System.IO.FileNotFoundException(ResourceService.GetString("DorbeVo.DataDictionary.Exception.DictionaryNotFound"), fileName);
      }
      this.OriginalFileName = fileName;
      // A leftover working copy with recover set to false is copied over the original, so unsaved
      // edits from an earlier session win over the file on disk. An object already read-only has
      // no working copy: its TempFileName is the original itself.
      if (RTLProcs.EXISTS(this.TempFileName) != 0 && recover == false && this._readOnly == false)
      {
        RTLProcs.COPY(this.TempFileName, this.OriginalFileName);
      }

      if (onReOpen == false)
      {
        this.ValidateStructure(this.OriginalFileName);
      }

      this.SetFilesName(this.OriginalFileName);
      if (forReadOnly == false)
      {
        try
        {
          this.OpenFiles(true, 0);
          this._readOnly = false;
        }
        catch (InvalidClarionFileOperationException e)
        {
          // Error code 5 from the open is treated as access denied: the file is reopened with mode
          // 64 and the object drops to read-only instead of failing.
          if (e.ErrorCode == 5)
          {
            this.OpenFiles(false, 64);
            this._readOnly = true;
          }
          else
          {
            throw e;
          }
        }
      }
      else
      {
        this.OpenFiles(false, 64);
        this._readOnly = true;
      }

      // Make sure we are at a compatible version.
      if (onReOpen == false && this.FetchLastVersion() == false)
      {
        CloseFiles();
        throw new NoDictionaryVersionsException(fileName);
      }

      if (onReOpen == false)
      {
        this._LoginRequired = this.Users.LoginRequired;
        if (this._LoginRequired == false)
        {
          this.Users.Assign(this.curUser, this.Users.FirstUser);
        }
      }

      // A writable session never edits the original directly. Tables are closed, the working copy
      // is rebuilt from the original and reopened, and only Save copies it back.
      if (this._readOnly == false)
      {
        CloseFiles();
        // Restores the write time taken at the start, after the recovery copy above may have
        // changed it.
        System.IO.File.SetLastWriteTimeUtc(this.OriginalFileName, timeStamp);
        System.IO.File.Delete(this.TempFileName);
        RTLProcs.COPY(this.OriginalFileName, this.TempFileName);
        this.SetFilesName(this.TempFileName);
        this.OpenFiles(true, 0);
      }

      this.hasBeenOpened = true;
    }

    /// <summary>
    /// Test if the given file is in use by another application.
    /// </summary>
    /// <param name="fileName">The file to be tested.  Should be an ADF/DCT as there needs to be no shared data file to test.</param>
    /// <returns>true - Another application has this ADF open.</returns>
    [NonProcAttribute]
    public bool RecoverFileActive(System.String fileName)
    {
      if (hasBeenOpened == false)
      {
        String tempName = TempFileNameFor(fileName);
        try
        {
          // Opening the working copy for write fails when another process holds it open, and any
          // failure here counts as active.
          System.IO.FileStream file = new System.IO.FileStream(tempName, System.IO.FileMode.Open, System.IO.FileAccess.Write, System.IO.FileShare.Read);
          file.Close();
        }
        catch (Exception e)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Test if a recover file exists for this dictionary file
    /// </summary>
    /// <param name="fileName">The name of the dictionary file to test that has a .DC~ file associated with it.</param>
    /// <returns>true - the .DC~ file was found</returns>
    [NonProcAttribute]
    public bool RecoverFileExist(System.String fileName)
    {
      if (hasBeenOpened == false)
      {
        String tempName = TempFileNameFor(fileName);
        return RTLProcs.EXISTS(tempName) != 0;
      }
      // When this object already has the file open, a working copy exists exactly when the file is
      // writable.
      return this._readOnly == false;
    }

    /// <summary>
    /// Closes the opened dictionary file.
    /// </summary>
    [NonProcAttribute]
    public void Close()
    {
      if (this.IsOpen)
      {
        this.CloseFiles();
        this.hasBeenOpened = false;
        if (this._readOnly == false)
        {
          try
          {
            // A failed delete is ignored, so the working copy can remain and will be treated as a
            // recovery file on the next open.
            System.IO.File.Delete(this.TempFileName);
          }
          catch (System.Exception e)
          {
            //do nothing.  It's ok if it doesn't get deleted.  Another app may still be using it.
          }
        }
      }
    }

    /// <summary>
    /// Closes the DCT files without deletion of the temporary DCT.
    /// </summary>
    [NonProcAttribute]
    public void CloseFiles()
    {
      for (int i = 1; i <= RTLProcs.RECORDS(this.files); i++)
      {
        RTLProcs.GET(this.files, i);
        if (RTLProcs.ERRORCODE() != 0)
        {
          throw new InvalidClarionOperationException(DisplayGetError(i));
        }
        files.__CLA_RECORD.table.Close();
      }
    }

    /// <summary>
    /// Authenticates the given user.
    /// </summary>
    /// <param name="userName">User ID</param>
    /// <param name="userPassword">User password</param>
    /// <returns>true if the user is valid, false for anything else.</returns>
    [NonProcAttribute]
    public bool Login(System.String userName, System.String userPassword)
    {
      // With no login required any credentials succeed, including null ones.
      if (this.LoginRequired == false)
        return true;

      else if (userName == null)
      {
        throw new ArgumentNullException("userName");
      }
      else if (userPassword == null)
      {
        throw new ArgumentNullException("userPassword");
      }
      else if (this.Users.ValidUser(userName, userPassword, this.curUser))
      {
        this._Logedin = true;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Saves off the changes from the object to the original file.
    /// </summary>
    [NonProcAttribute]
    public void DoSave()
    {
      this.CloseFiles();
      // Order matters: the old original becomes the backup before the working copy replaces it, so
      // a failed copy still leaves the backup.
      System.IO.File.Delete(BackupFileName);
      RTLProcs.COPY(this.OriginalFileName, this.BackupFileName);
      System.IO.File.Delete(this.OriginalFileName);
      RTLProcs.COPY(this.TempFileName, this.OriginalFileName);
      // The dirty flag is cleared only when the last copy succeeds. The Dirty setter is bypassed,
      // so no IsDirtyChanged event is raised.
      if (RTLProcs.ERRORCODE() == 0)
      {
        this.isDirty = false;
      }

      // Tables are reopened on the working copy whether or not the copy succeeded.
      this.SetFilesName(this.TempFileName);
      OpenFiles(true, 0);
    }

    /// <summary>
    /// Saves changes from the object to the original file.
    /// </summary>
    [NonProcAttribute]
    public void Save()
    {
      // Saving does nothing unless the file is open, writable and changed.
      if (!this._readOnly && this.isDirty && this.IsOpen)
      {
        FileUtility.ObservedSave(new FileOperationDelegate(this.DoSave), this.OriginalFileName);
      }
    }

    /// <summary>
    /// Saves off the changes from the object to a given file.
    /// </summary>
    /// <param name="fileName">Target file to save to</param>
    [NonProcAttribute]
    public void DoSaveAs(System.String fileName)
    {
      this.CloseFiles();
      if (this._readOnly)
      {
        // A read-only session has no working copy, so the original is copied to the new name
        // instead.
        RTLProcs.COPY(this.OriginalFileName, fileName);
      }
      else
      {
        RTLProcs.COPY(this.TempFileName, fileName);
      }

      if (RTLProcs.ERRORCODE() == 0)
      {
        // The old working copy is deleted before the file is renamed, because the new name changes
        // TempFileName.
        String oldFileName = this.TempFileName;
        if (this._readOnly == false)
        {
          System.IO.File.Delete(oldFileName);
        }

        this.OriginalFileName = fileName;
        if (this._readOnly == false)
        {
          System.IO.File.Delete(this.TempFileName);
          RTLProcs.COPY(this.OriginalFileName, this.TempFileName);
        }
        this.SetFilesName(this.TempFileName);
        // Reopening as a reopen keeps the current login and version. If the copy failed, the
        // tables are reopened on the current file instead.
        this.Open(fileName, false, this._readOnly, true);
      }
      else if (this._readOnly)
      {
        this.OpenFiles(false, 64);
      }
      else
      {
        this.OpenFiles(true, 0);
      }
    }

    /// <summary>
    /// Saves off changes from the object to a given file.
    /// </summary>
    /// <param name="fileName">Target file to save to.</param>
    [NonProcAttribute]
    public void SaveAs(string fileName)
    {
      FileUtility.ObservedSave(new NamedFileOperationDelegate(this.DoSaveAs), fileName);
    }

    /// <summary>
    /// Throws a DataDictionaryFileException based on the latest file error, using the last error as the message.
    /// </summary>
    [NonProcAttribute]
    internal void ThrowDCTError()
    {
      this.ThrowDCTError(this.LastError);
    }

    /// <summary>
    /// Throws a DataDictionaryFileException based on the latest file error
    /// </summary>
    /// <param name="message">A message that describes what was occurring when the error occurred.</param>
    [NonProcAttribute]
    public void ThrowDCTError(String message)
    {
      throw new DataDictionaryFileException(this._fileName, message, new System.Data.DataException("ERROR(" + this.lastErrorCodeValue.ToString() + ") " + this.lastErrorMessage.ToString()));
    }

    /// <summary>
    /// Checks for a valid file and Logged in state.
    /// </summary>
    [NonProcAttribute]
    public void ThrowInvalidUse()
    {
      if (!this.IsOpen)
      {
        throw new NotReadyException(this._fileName, ResourceService.GetString("DorbeVo.DataDictionary.Exception.NotOpen"));
      }
      if (!this.Logedin)
      {
        throw new NotReadyException(this._fileName, ResourceService.GetString("DorbeVo.DataDictionary.Exception.NoUsers"));
      }
    }

    /// <summary>
    /// Fetch the last version in the VersionControl(File) and store it away.
    /// </summary>
    /// <returns>True - the last version has been fetched.</returns>
    [NonProcAttribute]
    bool FetchLastVersion()
    {
      try
      {
        // Any failure, including a missing version or bytes that are not 16 long, reports the file
        // as having no usable version.
        CurrentVersion = new Guid(this.DictionaryVersions.LastVersion.GetBytes());
        return true;
      }
      catch (Exception e)
      {
        return false;
      }
    }

    /// <summary>
    /// Create a new GUID.
    /// </summary>
    /// <returns></returns>
    [NonProcAttribute]
    public ClaString NewGuidStr()
    {
      // The result holds the 16 raw bytes of a new GUID, not its text form.
      ClaString str = new ClaString(16, ClaString.EStringKind.Data);
      str.AssignString(Guid.NewGuid().ToByteArray());
      return str;
    }

    /// <summary>
    /// Set the name of the internal files.
    /// </summary>
    /// <param name="fileName">The new file name to be used.</param>
    [NonProcAttribute]
    public void SetFilesName(String fileName)
    {
      for (int i = 1; i <= RTLProcs.RECORDS(this.files); i++)
      {
        // The working copy always shares the base name with the original, so recovery, save and
        // close all depend on every table pointing at the same path.
        RTLProcs.GET(this.files, i);
        if (RTLProcs.ERRORCODE() != 0)
        {
          throw new InvalidClarionOperationException(DisplayGetError(i));
        }
        files.__CLA_RECORD.table.FileName = fileName;
      }
    }

    /// <summary>
    /// Clear the last error.
    /// </summary>
    [NonProcAttribute]
    internal void ClearError()
    {
      this.lastErrorCodeValue = 0;
      this.lastErrorMessage.AssignString("");
    }

    /// <summary>
    /// Show a message with the details of the latest error.
    /// </summary>
    [NonProcAttribute]
    internal void ShowError()
    {
      RTLProcs.MESSAGE("(" + this.lastErrorCodeValue.ToString() + ") " + (string)this.lastErrorMessage, "", "", "", 1);
    }

    /// <summary>
    /// Save off the latest error.;
    /// </summary>
    [NonProcAttribute]
    internal void SetError()
    {
      this.lastErrorCodeValue = RTLProcs.ERRORCODE();
      this.lastErrorMessage.AssignString(RTLProcs.ERROR());
    }

    /// <summary>
    /// Throw an exception with the details of the latest error if there is an error.
    /// </summary>
    [NonProcAttribute]
    internal void ThrowLastError()
    {
      // Only a positive error code throws, so a cleared error (0) does nothing here.
      if (this.lastErrorCodeValue > 0)
      {
        System.Data.DataException e = new System.Data.DataException("ERROR(" + this.lastErrorCodeValue.ToString() + ") " + this.lastErrorMessage.ToString());
        throw e;
      }
    }

    [NonProcAttribute]
    string DisplayGetError(int i)
    {
      // The message includes the list position that failed and the runtime's error text.
      return String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Exception.GetFailed"), i, RTLProcs.ERROR());
    }

    [NonProcAttribute]
    void AddToLogoutList(DataDictionaryTable table)
    {
      if (this.transactableTables == null)
      {
        this.transactableTables = new TableList();
      }
      this.transactableTables.__CLA_RECORD.table = table;
      RTLProcs.ADD(this.transactableTables);
    }

    [Clarion.NonProcAttribute]
    public void TransactionedCode(ExecutingCode realCode)
    {
      int ndx = 0;
      int tableCount = 0;

      // Only the outermost call starts a LOGOUT. Nested calls run inside the transaction already
      // open, and this counter decides which one commits.
      this.transactionLevel++;
      try
      {
        //check for transaction nesting.
        if (this.transactionLevel == 1)
        {
          tableCount = RTLProcs.RECORDS(this.transactableTables);
          for (ndx = 1; ndx <= tableCount; ndx++)
          {
            RTLProcs.GET(this.transactableTables, ndx);
            // Each transactable table gets a distinct owner string, its position in the list, before
            // LOGOUT is called on them.
            this.transactableTables.__CLA_RECORD.table.DataFile[PROP.Owner] = ndx.ToString();
          }

          RTLProcs.LOGOUT(1);
          if (RTLProcs.ERRORCODE() != 0)
            throw new InvalidClarionOperationException("LOGOUT");
          try
          {
            realCode();
          }
          catch
          {
            // Any exception from the wrapped code rolls back the whole transaction and is then
            // rethrown. If the rollback itself fails, that failure replaces the original exception.
            RTLProcs.ROLLBACK();
            if (RTLProcs.ERRORCODE() != 0)
              throw new InvalidClarionOperationException("ROLLBACK");
            throw;
          }
          RTLProcs.COMMIT();
        }
        else
        {
          realCode();
        }
      }
      finally
      {
        // The counter is decremented even when an exception escapes, so later calls start their
        // own LOGOUT.
        this.transactionLevel--;
      }
    }
  }

  [GlobalClassAttribute()]
  public class GlobalDataDictionaryException
  {
  }

  /// <summary>
  /// A Dictionary file error was encountered during processing.
  /// </summary>
  public class DataDictionaryFileException : ApplicationException
  {
    [ClaOffset(1)]
    private System.String _FileName;
    public DataDictionaryFileException(String fileName) : base()
    {
      // Class Initialization
      this.__CLA___ClaInit();
      this._FileName = fileName;
    }

    public DataDictionaryFileException(String fileName, String message)
      : base(message)
    {
      // Class Initialization
      this.__CLA___ClaInit();
      this._FileName = fileName;
    }

    public DataDictionaryFileException(String fileName, String message, System.Exception innerException)
      : base(message, innerException)
    {
      // Class Initialization
      this.__CLA___ClaInit();
      this._FileName = fileName;
    }

    protected DataDictionaryFileException() : base()
    {
      // Class Initialization
      this.__CLA___ClaInit();
    }

    public System.String FileName
    {
      get
      {
        return this._FileName;
      }
    }

    /// <summary>
    /// Sets Default values for variables during object construction.
    /// </summary>
    private void __CLA___ClaInit()
    {
    }
  }

  /// <summary>
  /// The DCT file requested has no dictionary versions.
  /// </summary>
  public class NoDictionaryVersionsException : DataDictionaryFileException
  {
    public NoDictionaryVersionsException(String fileName) : base(fileName, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Exception.NoDictionaryVersions"), fileName))
    {
    }
  }

  /// <summary>
  /// The requested file has no user information and therefore cannot be logged into.
  /// </summary>
  public class NoUserRegisteredException : DataDictionaryFileException
  {
    public NoUserRegisteredException(String fileName) : base(fileName, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Exception.NoUserRegistered"), fileName))
    {
    }
  }

  /// <summary>
  /// Version could not be identified.
  /// </summary>
  public class UnknownVersionException : DataDictionaryFileException
  {
    /// <summary>
    /// This constructor is private and ignores its argument.
    /// </summary>
    private UnknownVersionException(String fileName)
    {
    }

    public UnknownVersionException(String fileName, String errorMessage)
      : base(fileName, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Exception.UnknownVersion"), fileName, errorMessage))
    {
    }
  }

  /// <summary>
  /// Store/Structure could not be identified.
  /// </summary>
  public class UnknownStructureException : DataDictionaryFileException
  {
    public UnknownStructureException(String fileName, String structureName)
      : base(fileName, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Exception.UnknownStructureException"), structureName))
    {
    }

    public UnknownStructureException(String fileName, String structureName, long ver)
      : base(fileName, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Exception.OldStructureException"), structureName, ver))
    {
    }
  }
}
