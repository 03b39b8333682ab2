using System;

namespace DorbeVo.DataDictionary.Schema
{
    public partial class BaseRelatedFile
    {
        /// <summary>
        /// Adds the child table as a related file: an inner join or not, on the given join
        /// expression (null for the key relation between the two tables).
        /// </summary>
        public RelatedFile AddRelated(DDFile childFile, bool inner, string join)
        {
            RelatedFile r = new RelatedFile(this, childFile, inner, join);
            AddRelated(r);
            return r;
        }

        /// <summary>
        /// A related file that is removed leaves the relationships.
        /// </summary>
        private void RelatedItemRemoved(object sender, DataDictionaryEventArgs e)
        {
            _Relationships.Remove((RelatedFile)sender);
        }
    }
}
