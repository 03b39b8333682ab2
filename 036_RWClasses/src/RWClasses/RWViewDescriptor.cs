using System;
using System.Collections.Generic;
using System.Xml.Serialization;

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
