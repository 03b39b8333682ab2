using DorbeVo.DataDictionary;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary.Schema
{
    /// <summary>
    /// Contains the list of files within the local scope.
    /// </summary>
    public class FileSchema
    {
        FileList local;
        FileList global;

        /// <summary>
        /// Either list may be null; each non-null list is given this schema, which also sets the
        /// schema on every file it holds.
        /// </summary>
        public FileSchema(FileList local, FileList global)
        {
            this.local = local;
            this.global = global;
            if (local != null) local.Schema = this;
            if (global != null) global.Schema = this;
        }

        /// <summary>
        /// Setting either list here does not set that list's Schema, unlike the constructor.
        /// </summary>
        public FileList GlobalFiles
        {
            get { return global; }
            set { global = value; }
        }

        public FileList Files
        {
            get { return local; }
            set { local = value; }
        }

    }

    /// <summary>
    /// Returns the related files that are allowed for Blank, Browse, Form etc.
    /// </summary>
    public interface IRelatedFileList
    {
        RelationshipList RelatedFiles
        {
            get;
        }
    }

    /// <summary>
    /// Returns the fields defined directlt on this structure, that is the fields defined
    /// on this structure without any of the fields from a related structure.
    /// </summary>
    public interface IFieldList
    {
        /// <param name="includeIndirectlyRelatedFields">if true, includes the indirect related files, else just those that are directly related</param>
        SchemaFieldList GetFields(bool includeIndirectlyRelatedFields);
    }
}
