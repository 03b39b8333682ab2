namespace ReportConvert.TxrParser
{
    /// <summary>
    /// Definition of a relation FROM an expression of File1 TO an
    /// expression on File2. We need this on a field by field basis to
    /// handle multiple expressions consisting of several fields.
    /// </summary>
    public class RelationFieldMap  {
        /// <summary>
        /// Holds the expression from the first file of the relation; the pair is kept as given,
        /// with no check on either side.
        /// </summary>
        private string m_fileField;
        private string m_relFileField;

        public RelationFieldMap(string fileField, string relFileField)
        {
            m_fileField = fileField;
            m_relFileField = relFileField;
        }

        public string FileField {
            get {
                return m_fileField;
            }
        }

        public string RelFileField {
            get {
                return m_relFileField;
            }
        }
    }
}
