/*
 * Models a global: a base file stored with Usage 1 and an extra GenerateLast flag, whose children
 * may carry a prefix. Its position comes from the owning dictionary's Globals list. Its statistics
 * text is a resource string shared by all instances and formatted with FC.AllFieldsCount.
 */
using System; 
using System.Data; 
using Clarion; 
using DorbeVo.DataDictionary;
using ICSharpCode.Core;
namespace DorbeVo.DataDictionary
{
  /// <summary>
  /// A global is a file with the attribute "GLOBAL"
  /// </summary>
  public class DDGlobal : DDBaseFile
  {
    #region Variables
    /// <summary>
    /// This field is static, so the resource lookup happens once and every instance shares the
    /// text.
    /// </summary>
    private static string _StatisticsInformationDDGlobal;
    private bool _GenerateLast;

    #endregion

    #region Constructors
    public DDGlobal(DataDictionaryItem parent) : base(parent) {}

    public DDGlobal(DataDictionaryItem parent, Tables.Record record) : base(parent, record) {}
    #endregion

    #region Methods
    #region Statistics
    public override string StatisticsInformation
    {
      get
      {  
        if (_StatisticsInformationDDGlobal == null)
        {
          _StatisticsInformationDDGlobal = ResourceService.GetString("DorbeVo.DataDictionary.AuditViewer.Statistics.DDGlobal");
        }
        // The text is formatted on every read, so the count reflects the current moment.
        return String.Format(_StatisticsInformationDDGlobal, FC.AllFieldsCount);
      }
    }
    #endregion

    public override bool ChildCanHavePrefix
    {
      get { return true; }
    }

    public override int Order
    {
      get
      {
        // This is the one-based position in the parent's Globals. A global missing from that list
        // gets 0, and a parent that is not a DDDataDictionary throws on the cast.
        return ((DDDataDictionary)Parent).Globals.IndexOf(this) + 1;
      }
    }

    public bool GenerateLast
    {
      get { return _GenerateLast; }
      set { _GenerateLast = value; }
    }

    public override string TypeName
    {
      get { return "Global"; }
    }
    
    protected override bool FromRecord(Tables.Record record, bool doSave)
    {
      // The base fields are read first, and only then is GenerateLast taken from the record.
      bool ret = base.FromRecord(record, doSave);
      _GenerateLast = Convert.ToBool(record.GenerateLast);
      return ret;
    }

    protected override Tables.Record ToRecord()
    {
      Tables.Record record = base.ToRecord();
      record.GenerateLast = Convert.ToByte(_GenerateLast);
      // indicate this is a global
      record.Usage = 1; 
      return record;
    }

    #endregion
  }
}
