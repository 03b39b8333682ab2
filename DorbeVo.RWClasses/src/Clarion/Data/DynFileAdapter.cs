using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Clarion.Data
{
  /// <summary>
  /// DynFileAdapter is the data adapter of a report: a ClaFileDataAdapter whose view is described
  /// by an RWViewDescriptor (files, joins, paths, pictures) instead of being compiled in.
  /// </summary>
  public class DynFileAdapter : ClaFileDataAdapter, IDbDataAdapter
  {
    private static bool m_bRTLReady;
    private static string m_sBasePath;

    private RWClasses.RWViewDescriptor m_ViewDescriptor;

    /// <summary>
    /// Sets up the runtime for the reports. The file driver of this build is managed and needs no
    /// set-up, so this only marks the runtime ready.
    /// </summary>
    public static void InitRTL()
    {
      m_bRTLReady = true;
    }

    public static void FinishRTL()
    {
      m_bRTLReady = false;
    }

    /// <summary>
    /// Attaches the calling program to the runtime; the runtime must have been set up.
    /// </summary>
    public static void AttachToClarion()
    {
      if (!m_bRTLReady)
        throw new InvalidOperationException("The report runtime is not initialized");
    }

    /// <summary>
    /// Keeps the directory of this file (a report library) for the relative file paths of a view;
    /// null goes back to the current directory.
    /// </summary>
    public static void SetBasePath(string fileName)
    {
      m_sBasePath = string.IsNullOrEmpty(fileName) ? null : Path.GetDirectoryName(Path.GetFullPath(fileName));
    }

    public RWClasses.RWViewDescriptor ViewDescriptor
    {
      get { return m_ViewDescriptor; }
      set { m_ViewDescriptor = value; }
    }

    public DbCommand SelectCommand { get; set; }
    public DbCommand InsertCommand { get; set; }
    public DbCommand UpdateCommand { get; set; }
    public DbCommand DeleteCommand { get; set; }

    IDbCommand IDbDataAdapter.SelectCommand { get { return SelectCommand; } set { SelectCommand = (DbCommand)value; } }
    IDbCommand IDbDataAdapter.InsertCommand { get { return InsertCommand; } set { InsertCommand = (DbCommand)value; } }
    IDbCommand IDbDataAdapter.UpdateCommand { get { return UpdateCommand; } set { UpdateCommand = (DbCommand)value; } }
    IDbCommand IDbDataAdapter.DeleteCommand { get { return DeleteCommand; } set { DeleteCommand = (DbCommand)value; } }

    private static readonly XmlSerializer m_ser = new XmlSerializer(typeof(RWClasses.RWViewDescriptor));

    /// <summary>The view descriptor as XML; empty when there is none.</summary>
    public string XmlViewDescriptor
    {
      get
      {
        if (m_ViewDescriptor == null)
          return "";
        StringWriter sw = new StringWriter();
        m_ser.Serialize(sw, m_ViewDescriptor);
        return sw.ToString();
      }
      set
      {
        m_ViewDescriptor = string.IsNullOrEmpty(value) ? null : (RWClasses.RWViewDescriptor)m_ser.Deserialize(new StringReader(value));
      }
    }

    /// <summary>
    /// Lets the user choose the view in the schema dialog; OK keeps the chosen view, which the next
    /// fill opens.
    /// </summary>
    public DialogResult ShowConfigDialog()
    {
      using (RWClasses.SchemaDlg dlg = new RWClasses.SchemaDlg())
      {
        dlg.View = m_ViewDescriptor ?? new RWClasses.RWViewDescriptor();
        DialogResult result = dlg.ShowDialog();
        if (result == DialogResult.OK)
        {
          m_ViewDescriptor = dlg.View;
          Source = null;
        }
        return result;
      }
    }

    /// <summary>
    /// The view's primary file becomes the source: declared by its structure in the descriptor,
    /// named by its path there (a relative one from the base path), opened to read, its fields
    /// bound for the view's filter, which is kept with the view's order. The bound names are the
    /// process's, so an open file's fields are bound again at each fill, over another view's.
    /// </summary>
    private void OpenView()
    {
      if (Source is DynFile)
        RTLProcs.BIND(((DynFile)Source).__CLA_GetRecord());
      if (Source != null || m_ViewDescriptor == null)
        return;
      int i = Array.FindIndex(m_ViewDescriptor.DescrFileNames ?? new string[0], delegate(string f) { return string.Equals(f, m_ViewDescriptor.File, StringComparison.OrdinalIgnoreCase); });
      if (i < 0)
        throw new InvalidOperationException("The view descriptor holds no structure of file " + m_ViewDescriptor.File);
      RWClasses.RWPath path = Array.Find(m_ViewDescriptor.FilePaths ?? new RWClasses.RWPath[0], delegate(RWClasses.RWPath p) { return string.Equals(p.Mask, m_ViewDescriptor.File, StringComparison.OrdinalIgnoreCase); });
      string name = path == null ? null : path.IsRelative ? Path.Combine(m_sBasePath ?? Directory.GetCurrentDirectory(), path.Path) : path.Path;
      DynFile file = new DynFile(m_ViewDescriptor.FileDescriptors[i], name);
      RTLProcs.OPEN(file, 0x40);
      CheckError();
      RTLProcs.BIND(file.__CLA_GetRecord());
      Source = file;
      Filter = m_ViewDescriptor.Filter;
      Order = m_ViewDescriptor.Order;
    }

    public override int Fill(DataSet dataSet, int nRowCount)
    {
      OpenView();
      return base.Fill(dataSet, nRowCount);
    }

    public override int Fill(DataTable table, int nRowCount)
    {
      OpenView();
      // the descriptor's columns are text: before they hold rows they take the types of the file's fields
      if (table.Rows.Count == 0)
        foreach (DataColumn typed in base.FillSchema(new DataSet(), SchemaType.Mapped)[0].Columns)
          if (table.Columns.Contains(typed.ColumnName))
            table.Columns[typed.ColumnName].DataType = typed.DataType;
      return base.Fill(table, nRowCount);
    }

    /// <summary>
    /// With a file or view opened, the schema comes from it; otherwise from the descriptor: one
    /// column for each field whose picture the descriptor holds.
    /// </summary>
    public override DataTable[] FillSchema(DataSet dataSet, SchemaType schemaType)
    {
      if (Source != null)
        return base.FillSchema(dataSet, schemaType);
      if (m_ViewDescriptor == null)
        throw new InvalidOperationException("DynFileAdapter has no view descriptor");
      if (dataSet == null)
        throw new ArgumentNullException("dataSet");
      string name = "Table";
      if (schemaType == SchemaType.Mapped && TableMappings.Contains("Table"))
        name = TableMappings["Table"].DataSetTable;
      DataTable table = dataSet.Tables.Contains(name) ? dataSet.Tables[name] : dataSet.Tables.Add(name);
      if (m_ViewDescriptor.Pictures != null)
      {
        foreach (RWClasses.RWPictureInfo pic in m_ViewDescriptor.Pictures)
        {
          if (!table.Columns.Contains(pic.Name))
            table.Columns.Add(pic.Name, typeof(string)).Caption = pic.Picture;
        }
      }
      return new DataTable[] { table };
    }
  }
}
