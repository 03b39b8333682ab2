/*
 * Holds a single registered factory for schema selection dialogs. MakeDialog returns null until
 * RegisterMaker is called, and each new registration replaces the previous one.
 */
using DorbeVo.DataDictionary.Schema;

namespace DorbeVo.DataDictionary
{
    public class FileSchemaSelectionDialogMaker
    {
        public delegate IFileSchemaSelectionDialog FileScemaSelectionDialogMaker(FileSchema schema, SelectType stype);
        static FileScemaSelectionDialogMaker maker = null;
        public static IFileSchemaSelectionDialog MakeDialog(FileSchema schema, SelectType stype)
        {
            if (maker != null)
                return maker(schema, stype);
            return null;
        }
        public static void RegisterMaker(FileScemaSelectionDialogMaker maker)
        {
            FileSchemaSelectionDialogMaker.maker = maker;
        }
    }

}
