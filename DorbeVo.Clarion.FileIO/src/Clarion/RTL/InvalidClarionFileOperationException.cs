/*
 * An exception for a failed operation on a CFile, keeping the file object so that handlers can
 * read it back through the File property.
 */
namespace Clarion.RTL
{
    public class InvalidClarionFileOperationException : InvalidClarionOperationException
    {
        private CFile file;
        public InvalidClarionFileOperationException(CFile file, string message)
            : base(message)
        {
            this.file = file;
        }

        /// <summary>
        /// The message is left to the base class's parameterless constructor, and the file is
        /// stored as given because neither constructor checks it for null.
        /// </summary>
        public InvalidClarionFileOperationException(CFile file)
           
        {
            this.file = file;
        }

        public CFile File
        {
            get
            {
                return file;
            }
        }
    }
}
