/*
 * Maps each RWErrorMsg value to the English text shown in message boxes; SchemaDlg uses it for
 * both the message and the caption of its warnings.
 */
namespace RWClasses
{
  /// <summary>
  /// CRWErr gives the text of an error or message of RWErrorMsg.
  /// </summary>
  public static class CRWErr
  {
    public static string GetStr(RWErrorMsg msg)
    {
      switch (msg)
      {
        case RWErrorMsg.ER_Error: return "Error";
        case RWErrorMsg.ER_RowFill: return "Error filling the row";
        case RWErrorMsg.ER_BothFields: return "Both fields must be given";
        case RWErrorMsg.ER_RestrictedMode: return "Not allowed in restricted mode";
        case RWErrorMsg.ER_Message: return "Message";
        case RWErrorMsg.ER_OpenDict: return "The dictionary could not be opened";
        case RWErrorMsg.ER_NoDataFile: return "The data file was not found";
        case RWErrorMsg.ER_MustSelectFile: return "A file must be selected";
        case RWErrorMsg.ER_FileMustBe: return "The file must be given";
        case RWErrorMsg.MSG_Synchronize: return "Synchronize";
        case RWErrorMsg.RWInvalidDictionaryFileErr: return "Invalid dictionary file";
      }
      // Any value without a case falls back to its enum member name, or to its number when it has
      // no name, so the result is never null.
      return msg.ToString();
    }
  }
}
