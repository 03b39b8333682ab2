using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Resources;

namespace RWClasses
{
  /// <summary>
  /// RWErrorMsg enumerates the error and message resources
  /// </summary>
  public enum RWErrorMsg
  {
    ER_Error,
    ER_RowFill,
    ER_BothFields,
    ER_RestrictedMode,
    ER_Message,
    ER_OpenDict,
    ER_NoDataFile,
    ER_MustSelectFile,
    ER_FileMustBe,
    MSG_Synchronize,
    RWInvalidDictionaryFileErr
  }
}
