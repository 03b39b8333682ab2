using System; 
using Clarion; 
using DorbeVo.DataDictionary;
using ICSharpCode.Core;
using System.Collections.Generic;

namespace DorbeVo.DataDictionary
{	
	/// <summary>
	/// FileContainer is an abstract class that manages the lists of pools, globals and tables
	/// held by a dictionary item.
	/// </summary>
	public abstract class FileContainer : DDLabeledItem
	{
    /// <summary>
    /// Pools, globals and tables are held in separate lists; each is created on first access and
    /// filled through its init callback.
    /// </summary>
    private UniqueDataDictionaryItemList<DDBaseFile> pools;
    private UniqueDataDictionaryItemList<DDBaseFile> globals;
    private UniqueDataDictionaryItemList<DDBaseFile> files;
     
    /// <summary>
    /// Derived containers supply the contents of each list when it is first initialised.
    /// </summary>
    internal abstract void InitPoolsList(UniqueDataDictionaryItemList<DDBaseFile> list);
    internal abstract void InitGlobalsList(UniqueDataDictionaryItemList<DDBaseFile> list);
    internal abstract void InitFilesList(UniqueDataDictionaryItemList<DDBaseFile> list);
 
    /// <summary>
    /// Called after a file has been taken out of one of the three lists, whether by Remove or by
    /// the file's own removal event.
    /// </summary>
    internal abstract void FileRemovedFromList(DDBaseFile f);
    
    public FileContainer(DataDictionaryItem parent) : base (parent)
    {
    }

    public FileContainer(DataDictionaryItem parent, Guid id, AuditGroup auditGroup) : base (parent, id, auditGroup)
    {
    }
    
    /// <summary>
    /// Searches tables first, then globals, then pools, and returns the first list holding the id;
    /// null if none does.
    /// </summary>
    public DDBaseFile FindContainer(Guid id)
    {
      if (FileList.Contains(id))
        return FileList[id];

      if (GlobalList.Contains(id))
        return GlobalList[id];
      
      if (PoolList.Contains(id))
        return PoolList[id];        
      
      return null;
    }
    
    /// <summary>
    /// Returns a <see cref="DorbeVo.DataDictionary.DDFile">DDFile</see> object of a file
    /// (name) known within that Pool.
    /// </summary>
    /// <param name="label">File label that will either be in the list of FILEs, or
    /// listed as an alias within the list of FILEs known to this Pool.</param>
    /// <returns><see cref="DorbeVo.DataDictionary.DDFile">DDFile</see> object</returns>
    public DDFile FindTable(string label)
    {
      // A direct table label wins over an alias with the same label on another table.
      if (FileList.Contains(label, null))
        return (FileList.Find(label) as DDFile);

      DDFile file = null;
      // Returns the alias object, not the table that owns it, so callers may get a different
      // DDFile than the table in the list.
      foreach (DDBaseFile fileTest in FileList)
      {
        file = fileTest as DDFile;
        if (file != null && file.Aliases.Contains(label, null))
          return file.Aliases.Find(label);
      }
      return null;
    }

    /// <summary>
    /// Returns a <see cref="DorbeVo.DataDictionary.DDFile">DDFile</see> object of a file
    /// (name) known within that Pool.
    /// </summary>
    /// <param name="id">File Id that will either be in the list of FILEs, or
    /// listed as an alias within the list of FILEs known to this Pool.</param>
    /// <returns><see cref="DorbeVo.DataDictionary.DDFile">DDFile</see> object</returns>
    public DDFile FindTable(Guid id)
    {
      // Same order as the label overload: direct id first, then aliases of each table.
      if (FileList.Contains(id))
        return (FileList[id] as DDFile);

      DDFile file = null;
      foreach (DDBaseFile fileTest in FileList)
      {
        file = fileTest as DDFile;
        if (file != null && file.Aliases.Contains(id))
          return file.Aliases[id];
      }
      return null;
    }

    /// <summary>
    /// Returns a value indicating whether the label exists within the list
    /// of Files.
    /// </summary>
    /// <param name="label">File label that will either be in the list of FILEs, or
    /// listed as an alias within the list of FILEs known to this Pool.</param>
    /// <param name="current"><see cref="DorbeVo.DataDictionary.DDFile">DDFile</see> object that is not counted as a match</param>
    /// <returns>true if found</returns>
    public bool ContainsTable(string label, DDFile current)
    { 
      DDFile file = FindTable(label);
      if (file != null)
      {
        // A match on current itself is not counted, so renaming a table to its own label is not a
        // clash.
        if (current == null || file != current)
          return true;
      }
      return false;
    }
    
    /// <summary>
    /// Gets the number of Files and Aliases contained in a Pool
    /// </summary>
    public int CountOfContainedTableAndAlias
    {
      get
      {
        // Counts every entry of the table list plus each table's aliases; for example 3 tables
        // with 2 aliases between them give 5. Pools and globals are not counted.
        int count = FileList.Count;
        DDFile file = null;
        foreach (DDBaseFile fileTest in FileList)
        {
          file = fileTest as DDFile;
          if (file != null)
            count += file.Aliases.Count;
        }
        return count;
      }
    }
    
    private void InitPools()
    {
      InitPoolsList(pools);
    }    
    
    private UniqueDataDictionaryItemList<DDBaseFile> PoolList
    {
      get
      {
        if (pools == null)
        {
          pools = new UniqueDataDictionaryItemList<DDBaseFile>(this);
          // The lists do not own their items; the dictionary-level lists hold the same files.
          pools.IsOwner = false;
          pools.InitCallBack = new BaseDataDictionaryItemList<DDBaseFile>.InitListCallBackHandler(InitPools);
        }
        return pools;
      }
    }

    public UniqueDataDictionaryItemList<DDBaseFile> Pools
    {
      get
      {
        return PoolList;
      }
    }

    private void InitGlobals()
    {
      InitGlobalsList(globals);
    }

    private UniqueDataDictionaryItemList<DDBaseFile> GlobalList
    {
      get
      {
        if (globals == null)
        {
          globals = new UniqueDataDictionaryItemList<DDBaseFile>(this);
          globals.IsOwner = false;
          globals.InitCallBack = new BaseDataDictionaryItemList<DDBaseFile>.InitListCallBackHandler(InitGlobals);
        }
        return globals;
      }
    }

    public UniqueDataDictionaryItemList<DDBaseFile> Globals
    {
      get
      {
        return GlobalList;
      }
    }

    private void InitFiles()
    {
      InitFilesList(files);
    }       
    
    private UniqueDataDictionaryItemList<DDBaseFile> FileList
    {
      get
      {
        if (files == null)
        {
          files = new UniqueDataDictionaryItemList<DDBaseFile>(this);
          files.IsOwner = false;
          files.InitCallBack = new BaseDataDictionaryItemList<DDBaseFile>.InitListCallBackHandler(InitFiles);
        }
        return files;
      }
    }
    
    public UniqueDataDictionaryItemList<DDBaseFile> Tables
    {
      get
      {
        return FileList;
      }
    }
    
    /// <summary>
    /// Outside the dictionary itself, a file is first added to the dictionary-level list unless it
    /// is already there, so every category entry also exists at dictionary level.
    /// </summary>
    protected void Insert(DDBaseFile file)
    {
      if (file is DDPool)
      {
        if (!(this is DDDataDictionary) && !DataDictionary.Pools.Contains(file.Id))
          DataDictionary.Insert(file);
        PoolList.Add(file);
      }
      else if (file is DDGlobal)
      {
        if (!(this is DDDataDictionary) && !DataDictionary.Globals.Contains(file.Id))
          DataDictionary.Insert(file);
        GlobalList.Add(file);
      }
      else
      {
        if (!(this is DDDataDictionary) && !DataDictionary.Tables.Contains(file.Id))
          DataDictionary.Insert(file);
        FileList.Add(file);
      }
      // Subscribes so that deleting the file elsewhere removes it from this container too.
      file.ItemRemoved += new EventHandler<DataDictionaryEventArgs>(FileRemoved);
    }

    /// <summary>
    /// Same as Insert(file), but keeps the given position in the target list.
    /// </summary>
    public void Insert(int index, DDBaseFile file)
    {
      if (file is DDPool)
      {
        if (!(this is DDDataDictionary) && !DataDictionary.Pools.Contains(file.Id))
          DataDictionary.Insert(file);
        PoolList.Insert(index, file);
      }
      else if (file is DDGlobal)
      {
        if (!(this is DDDataDictionary) && !DataDictionary.Globals.Contains(file.Id))
          DataDictionary.Insert(file);
        GlobalList.Insert(index, file);
      }
      else
      {
        if (!(this is DDDataDictionary) && !DataDictionary.Tables.Contains(file.Id))
          DataDictionary.Insert(file);
        FileList.Insert(index, file);
      }
      file.ItemRemoved += new EventHandler<DataDictionaryEventArgs>(FileRemoved);
    }
    
    /// <summary>
    /// After removing from this container, the dictionary-level entry is dropped only when no
    /// category still lists the file's id.
    /// </summary>
    public void Remove(DDBaseFile file)
    {
      if (file is DDPool)
      {
        PoolList.Remove(file);
        if (!(this is DDDataDictionary))
        {
          bool found = false;
          // The scan includes this container if it is a category, which is why the local list is
          // emptied first.
          foreach (DDFileCategory cat in DataDictionary.Categories)
          {
            if (cat.Pools.Contains(file.Id))
            {
              found = true;
              break;
            }
          }
          if (!found)
            DataDictionary.Remove(file);
        }
      }
      else if (file is DDGlobal)
      {
        GlobalList.Remove(file);
        if (!(this is DDDataDictionary))
        {
          bool found = false;
          foreach (DDFileCategory cat in DataDictionary.Categories)
          {
            if (cat.Globals.Contains(file.Id))
            {
              found = true;
              break;
            }
          }
          if (!found)
            DataDictionary.Remove(file);
        }
      }
      else
      {
        FileList.Remove(file);
        if (!(this is DDDataDictionary))
        {
          bool found = false;
          foreach (DDFileCategory cat in DataDictionary.Categories)
          {
            if (cat.Tables.Contains(file.Id))
            {
              found = true;
              break;
            }
          }
          if (!found)
            DataDictionary.Remove(file);
        }
      }
      FileRemovedFromList(file);
    }
    
    /// <summary>
    /// Handler for a file's own removal; it only updates this container and never touches the
    /// dictionary-level list.
    /// </summary>
    protected void FileRemoved(object sender, DataDictionaryEventArgs e)
    {
      DDBaseFile file = ((DDBaseFile)e.Item);
      if (file is DDPool)
      {
        PoolList.Remove(file);
      }
      else if (file is DDGlobal)
      {
        GlobalList.Remove(file);
      }
      else
      {
        FileList.Remove(file);
      }
      FileRemovedFromList(file);
    }

    /// <summary>
    /// Only the table list is disposed here.
    /// </summary>
    protected override void DoDispose()
    {
      if (files != null)
      {
        files.Dispose();
      }
      base.DoDispose();
    }
  }
}
