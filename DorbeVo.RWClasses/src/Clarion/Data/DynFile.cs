using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace Clarion.Data
{
  /// <summary>
  /// A FILE declared at run time by its structure in the Win32 file-structure text a dictionary
  /// writes: the FILE line (DRIVER, NAME, PRE), its KEYs, INDEXes, MEMOs and BLOBs, and the RECORD
  /// with its fields and GROUPs (no DIM or OVER). The structure goes to the runtime as the XML file
  /// description CFile.SetupFile reads, and the record is a group type made for its fields, so the
  /// runtime's driver reads and writes the file as it does a compiled FILE.
  /// </summary>
  public class DynFile : CFile
  {
    // label (column 1), keyword, its bracketed arguments, then the attributes up to a comment
    private static readonly Regex s_Line = new Regex(@"^(?<label>[^\s!]*)\s+(?<kind>\w+)\s*(\((?<args>[^)]*)\))?(?<attrs>[^!]*)");

    private readonly DynRecord m_Record;

    /// <summary>The file of that structure; a name given is its NAME, in place of the structure's.</summary>
    public DynFile(string structure, string name)
    {
      XmlDocument xml = new XmlDocument();
      Stack<XmlElement> parents = new Stack<XmlElement>();
      List<XmlElement> fields = new List<XmlElement>();
      XmlElement file = null;
      foreach (string line in structure.Split('\n'))
      {
        Match m = s_Line.Match(line);
        if (!m.Success)
          continue;
        string kind = m.Groups["kind"].Value.ToUpperInvariant();
        string args = m.Groups["args"].Value;
        string attrs = m.Groups["attrs"].Value;
        XmlElement e;
        switch (kind)
        {
          case "FILE":
            file = e = (XmlElement)xml.AppendChild(xml.CreateElement("File"));
            e.SetAttribute("driver", Attribute(attrs, "DRIVER") ?? "TOPSPEED");
            e.SetAttribute("prefix", Attribute(attrs, "PRE") ?? "");
            e.SetAttribute("name", name ?? Attribute(attrs, "NAME") ?? m.Groups["label"].Value);
            parents.Push(e);
            break;
          case "KEY":
          case "INDEX":
            e = (XmlElement)file.AppendChild(xml.CreateElement("Key"));
            e.SetAttribute("type", kind == "KEY" ? "Key" : "Index");
            e.SetAttribute("duplicates", Flag(attrs, "DUP"));
            e.SetAttribute("nocase", Flag(attrs, "NOCASE"));
            e.SetAttribute("opt", Flag(attrs, "OPT"));
            e.SetAttribute("primary", Flag(attrs, "PRIMARY"));
            foreach (string component in args.Split(','))
            {
              // a component is PRE:Label, led by - when descending
              XmlElement c = (XmlElement)e.AppendChild(xml.CreateElement("Field"));
              string label = component.Trim().TrimStart('+', '-');
              c.SetAttribute("label", label.Substring(label.IndexOf(':') + 1));
              c.SetAttribute("ascending", component.Trim().StartsWith("-") ? "false" : "true");
            }
            break;
          case "MEMO":
          case "BLOB":
            e = (XmlElement)file.AppendChild(xml.CreateElement("Memo"));
            e.SetAttribute("blob", kind == "BLOB" ? "true" : "false");
            e.SetAttribute("binary", Flag(attrs, "BINARY"));
            e.SetAttribute("size", args.Length == 0 ? "0" : args);
            break;
          case "RECORD":
            // the record's fields stand in the file's element
            parents.Push(file);
            continue;
          case "END":
            parents.Pop();
            continue;
          default:
            if (Regex.IsMatch(attrs, @",\s*(DIM|OVER)\b", RegexOptions.IgnoreCase))
              throw new NotSupportedException("A field with DIM or OVER in a file structure: " + line.Trim());
            e = (XmlElement)parents.Peek().AppendChild(xml.CreateElement("Field"));
            e.SetAttribute("type", kind);
            string[] sizes = args.Split(',');
            int size = 0;
            if (args.StartsWith("@"))
            {
              bool good;
              string error;
              ClaString.GetPictureInfo(args, out size, out good, out error);
            }
            else if (args.StartsWith("'"))
              size = args.Trim('\'').Length;
            else if (args.Length > 0)
              size = int.Parse(sizes[0], CultureInfo.InvariantCulture);
            e.SetAttribute("size", size.ToString(CultureInfo.InvariantCulture));
            e.SetAttribute("places", sizes.Length > 1 ? sizes[1].Trim() : "0");
            if (kind == "GROUP")
              parents.Push(e);
            else
              fields.Add(e);
            break;
        }
        e.SetAttribute("label", m.Groups["label"].Value);
        e.SetAttribute("compatible", "1");
      }
      SetupFile(xml, 0);
      m_Record = DynRecord.Create(file.GetAttribute("prefix"), fields, this);
    }

    /// <summary>The first argument of the attribute, without its quotes; null when the attribute is absent.</summary>
    private static string Attribute(string attrs, string attribute)
    {
      Match m = Regex.Match(attrs, @",\s*" + attribute + @"\s*\(\s*'?([^',)]*)", RegexOptions.IgnoreCase);
      return m.Success ? m.Groups[1].Value : null;
    }

    private static string Flag(string attrs, string attribute)
    {
      return Regex.IsMatch(attrs, @",\s*" + attribute + @"\b", RegexOptions.IgnoreCase) ? "true" : "false";
    }

    public override void __CLA_Store(CGroupBuffer oRecord)
    {
      m_Record.__CLA___Store(oRecord);
    }

    public override void __CLA_Retrieve(CGroupBuffer oRecord)
    {
      m_Record.__CLA___Retrieve(oRecord);
    }

    public override CGroup __CLA_GetRecord()
    {
      return m_Record;
    }
  }

  /// <summary>
  /// The record of a DynFile: an instance of a type made with one field for each field of the
  /// structure (a GROUP's fields stand in their place), stored one after another in the record
  /// buffer through the buffer's accessor of each field's type.
  /// </summary>
  public class DynRecord : CGroup, IClaClass
  {
    // the field names of a level, as the runtime's WHO and WHAT read them: this level has none
    public static string[] __CLA____FldNames = new string[0];

    private static readonly ModuleBuilder s_Module = AppDomain.CurrentDomain.DefineDynamicAssembly(
      new AssemblyName("DynRecords"), AssemblyBuilderAccess.Run).DefineDynamicModule("DynRecords");
    private static int s_Count;

    private FieldInfo[] m_Fields;
    private string[] m_Accessors;
    private int[] m_Sizes;
    private CFile m_File;

    public DynRecord(string pre)
      : base(pre)
    {
    }

    /// <summary>The CGroupBuffer accessor (Get/Set + this) of a field of that type.</summary>
    private static string Accessor(string type)
    {
      switch (type)
      {
        case "BYTE": return "System_Byte";
        case "SHORT": return "System_Int16";
        case "USHORT": return "System_UInt16";
        case "LONG": return "System_Int32";
        case "ULONG": return "System_UInt32";
        case "SREAL": return "System_Single";
        case "REAL": return "System_Double";
        case "DATE": return "Clarion_ClaDate";
        case "TIME": return "Clarion_ClaTime";
        case "DECIMAL": return "Clarion_ClaDecimal";
        case "PDECIMAL": return "Clarion_PDecimal";
        case "STRING": return "Clarion_ClaString";
        case "CSTRING": return "Clarion_CString";
        case "PSTRING": return "Clarion_PString";
      }
      throw new NotSupportedException("A field of type " + type + " in a file structure");
    }

    internal static DynRecord Create(string pre, List<XmlElement> fields, CFile file)
    {
      TypeBuilder tb = s_Module.DefineType("DynRecord" + Interlocked.Increment(ref s_Count), TypeAttributes.Public, typeof(DynRecord));
      ILGenerator il = tb.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new Type[] { typeof(string) }).GetILGenerator();
      il.Emit(OpCodes.Ldarg_0);
      il.Emit(OpCodes.Ldarg_1);
      il.Emit(OpCodes.Call, typeof(DynRecord).GetConstructor(new Type[] { typeof(string) }));
      il.Emit(OpCodes.Ret);
      tb.DefineField("__CLA____FldNames", typeof(string[]), FieldAttributes.Public | FieldAttributes.Static);
      tb.DefineField("__CLA____FldExtNames", typeof(System.Collections.Hashtable), FieldAttributes.Public | FieldAttributes.Static);
      string[] names = new string[fields.Count];
      string[] accessors = new string[fields.Count];
      CustomAttributeBuilder byValue = new CustomAttributeBuilder(typeof(FieldValueTypeAttribute).GetConstructor(new Type[] { typeof(EFieldValueType) }), new object[] { EFieldValueType.VALUE });
      for (int i = 0; i < fields.Count; i++)
      {
        names[i] = fields[i].GetAttribute("label");
        accessors[i] = Accessor(fields[i].GetAttribute("type"));
        Type type = typeof(CGroupBuffer).GetMethod("Set" + accessors[i]).GetParameters()[0].ParameterType;
        FieldBuilder fb = tb.DefineField(names[i], type, FieldAttributes.Public);
        if (type == typeof(ClaString))
          fb.SetCustomAttribute(byValue);
      }
      Type t = tb.CreateType();
      t.GetField("__CLA____FldNames").SetValue(null, names);
      DynRecord record = (DynRecord)Activator.CreateInstance(t, pre);
      record.m_File = file;
      record.m_Accessors = accessors;
      record.m_Fields = new FieldInfo[fields.Count];
      record.m_Sizes = new int[fields.Count];
      for (int i = 0; i < fields.Count; i++)
      {
        FieldInfo fi = record.m_Fields[i] = t.GetField(names[i]);
        string type = fields[i].GetAttribute("type");
        int size = int.Parse(fields[i].GetAttribute("size"), CultureInfo.InvariantCulture);
        record.m_Sizes[i] = CGroupBuffer.FixedSize((ClarionCompilerFile.FieldType)Enum.Parse(typeof(ClarionCompilerFile.FieldType), type));
        if (fi.FieldType == typeof(ClaString))
        {
          fi.SetValue(record, new ClaString(size, (ClaString.EStringKind)Enum.Parse(typeof(ClaString.EStringKind), type)));
          record.m_Sizes[i] = size;
        }
        else if (fi.FieldType == typeof(ClaDecimal))
        {
          // a packed decimal takes half a byte a digit and half a byte for the sign
          fi.SetValue(record, new ClaDecimal(size, int.Parse(fields[i].GetAttribute("places"), CultureInfo.InvariantCulture), (ClaDecimal.EDecimalKind)Enum.Parse(typeof(ClaDecimal.EDecimalKind), type)));
          record.m_Sizes[i] = size / 2 + 1;
        }
      }
      return record;
    }

    public override CFile __CLA____GetFile()
    {
      return m_File;
    }

    public override int __CLA___GetSize()
    {
      int size = 0;
      foreach (int n in m_Sizes)
        size += n;
      return size;
    }

    public override void __CLA___Store(CGroupBuffer buf)
    {
      int offset = 0;
      for (int i = 0; i < m_Fields.Length; i++)
      {
        typeof(CGroupBuffer).GetMethod("Set" + m_Accessors[i]).Invoke(buf, new object[] { m_Fields[i].GetValue(this), offset });
        offset += m_Sizes[i];
      }
    }

    public override void __CLA___Retrieve(CGroupBuffer buf)
    {
      int offset = 0;
      for (int i = 0; i < m_Fields.Length; i++)
      {
        // a value type comes back through its ref argument; a string is filled in place
        object[] args = new object[] { m_Fields[i].GetValue(this), offset };
        typeof(CGroupBuffer).GetMethod("Get" + m_Accessors[i]).Invoke(buf, args);
        m_Fields[i].SetValue(this, args[0]);
        offset += m_Sizes[i];
      }
      OnPropertyChanged();
    }
  }
}
