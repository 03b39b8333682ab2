/*
 * Runs a fixed start-up sequence: the single static method calls the static __InitThreadSupport
 * hook on each listed Global* class in turn, with no arguments and nothing returned. The class
 * keeps no state of its own, so whatever each hook sets up lives in its own class. If any hook
 * throws, the sequence stops there and the hooks later in the list are not called.
 */
namespace Clarion.RTL.__CLA_InternalSupport
{
    public class DataDictionaryFile_Startup 
    {
        public static void _Startup()
        {   
            DorbeVo.DataDictionary.GlobalTablesFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalMappingsFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalAuditGroupAccessor.__InitThreadSupport();
            // This class comes from the Attributes namespace rather than DorbeVo.DataDictionary,
            // unlike most others in the list.
            Attributes.GlobalSVGlobalAssemblyInfo.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalDataDictionaryFiles.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalKeyComponentsFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalRelationsFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalCommentsFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalDictionaryFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalFieldsFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalOrderedDataDictionaryTable.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalVersionFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalCategoriesFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalTriggerFile.__InitThreadSupport();
            // The global:: prefix makes DataDictionary resolve from the root namespace instead of
            // being searched for inside the enclosing Clarion.RTL.__CLA_InternalSupport
            // namespaces.
            global::DataDictionary.GlobalAssemblyInfo.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalDataDictionaryException.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalKeysFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalTableCategoriesFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalDictionaryVersionsFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalGlobalMember.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalAliasesFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalIndexedDataDictionaryTable.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalDictionaryOptionsFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalDataDictionaryTable.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalOptionsFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalUsersFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalTriggerCodeFile.__InitThreadSupport();
            DorbeVo.DataDictionary.GlobalDataDictionary.__InitThreadSupport();
        }
    }
}
