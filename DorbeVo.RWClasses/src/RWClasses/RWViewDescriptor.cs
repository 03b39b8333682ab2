using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using DorbeVo.DataDictionary;
using DdFieldType = DorbeVo.DataDictionary.Design.FieldType;

namespace RWClasses
{
  /// <summary>
  /// RWViewDescriptor describes the view a report reads: the primary file, its joins, where each
  /// file lives, the dictionary it came from and the field pictures. It is stored as XML.
  /// </summary>
  public class RWViewDescriptor
  {
    public string File;
    public List<RWJoin> Joins;
    public RWPath[] FilePaths;
    public string DictName;
    public string[] DescrFileNames;
    public string[] FileDescriptors;
    public RWPictureInfo[] Pictures;
    public DateTime Modified;
    public string Filter;
    public string Order;

    /// <summary>
    /// The primary file followed by the files of every join, nested joins included, each once.
    /// </summary>
    public string[] GetUsedFiles()
    {
      List<string> files = new List<string>();
      if (!string.IsNullOrEmpty(File))
        files.Add(File);
      AddJoinFiles(Joins, files);
      return files.ToArray();
    }

    /// <summary>
    /// Describes every file the view uses from the dictionary dictName names: its structure as the
    /// dictionary writes it for a FILE, its path (the file's label plus ".TPS" in directory) and
    /// the pictures of its fields.
    /// </summary>
    public void FillFiles(DDDataDictionary dict, string dictName, string directory)
    {
      List<string> usedFilenames = new List<string>();
      List<string> descriptors = new List<string>();
      List<RWPictureInfo> pictures = new List<RWPictureInfo>();
      List<RWPath> paths = new List<RWPath>();

      foreach (string filename in GetUsedFiles()) {
        // Count is read before Find, and the value itself is not used.
        int count = dict.Tables.Count; //to warm dictionary
        DDFile currTable = dict.Tables.Find(filename) as DDFile;
        if (currTable != null) {
          RWPath path = new RWPath();
          string relPath = filename + ".TPS";
          path.Mask = filename;
          path.Path = Path.Combine(directory, relPath);
          path.IsRelative = false;
          paths.Add(path);

          string clipboardData = currTable.ToClipBoard(0, DorbeVo.DataDictionary.Design.DictionaryItemClipboardFormat.Win32FileStructure, false, null);
          if (clipboardData != null) {
            usedFilenames.Add(filename);
            descriptors.Add(clipboardData);
          }

          FillPictures(pictures, currTable.Fields);
        }
        else {
          // Every file used by the view must exist in the dictionary. Otherwise the
          // conversion stops (the schema dialog says so and stays open).
          throw new InvalidDataException("File : " + filename + " is not found in the dictionary");
        }
      }

      FilePaths = paths.ToArray();
      DictName = dictName;
      DescrFileNames = usedFilenames.ToArray();
      FileDescriptors = descriptors.ToArray();
      Pictures = pictures.ToArray();
      Modified = dict.Audit.Modified;
    }

    /// <summary>
    /// This walks GROUP fields recursively and collects the screen picture of every leaf field
    /// that has one.
    /// </summary>
    private static void FillPictures(List<RWPictureInfo> pictures,  IEnumerable<DDField> fields)
    {
      foreach (DDField field in fields) {
        if (field.DataType == DdFieldType.GROUP) {
          FillPictures(pictures, ((IFieldContainer)field).Fields);
        }
        else if (!string.IsNullOrEmpty(field.ScreenPicture)) {
          pictures.Add(new RWPictureInfo(field.Name, field.ScreenPicture));
        }
      }
    }

    private static void AddJoinFiles(List<RWJoin> joins, List<string> files)
    {
      if (joins == null)
        return;
      foreach (RWJoin join in joins)
      {
        if (!string.IsNullOrEmpty(join.File) && !files.Exists(delegate(string f) { return string.Equals(f, join.File, StringComparison.OrdinalIgnoreCase); }))
          files.Add(join.File);
        AddJoinFiles(join.Joins, files);
      }
    }
  }

  /// <summary>
  /// One JOIN of a view: by key and linking fields, or by an expression.
  /// </summary>
  public class RWJoin
  {
    public string File;
    public string JoinExpression;
    public string Key;
    public string[] Fields;
    public List<RWJoin> Joins;

    /// <summary>The view descriptor or join that holds this join.</summary>
    [XmlIgnore]
    public object Parent;
  }

  /// <summary>Where the file(s) matching Mask are found.</summary>
  public class RWPath
  {
    public string Mask;
    public string Path;
    public bool IsRelative;
  }

  /// <summary>The screen picture of one field.</summary>
  public class RWPictureInfo
  {
    public string Name;
    public string Picture;

    public RWPictureInfo()
    {
    }

    public RWPictureInfo(string name, string picture)
    {
      Name = name;
      Picture = picture;
    }
  }
}
