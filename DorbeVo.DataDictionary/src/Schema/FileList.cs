/*
 * Keeps the dictionary's files as a unique list tied to one FileSchema. Setting Schema hands a new
 * non-null schema to every file already held, and Add and InsertBefore assert that incoming files
 * already carry a schema. XML output writes the first file on its own with extra flags and the
 * remaining files inside a nested element. ReadXmlFinished passes completion on to each file.
 */
using System.Collections.Generic;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary.Schema
{
    /// <summary>
    /// List of files in the Dctionary.
    /// </summary>
    public class FileList : UniqueDataDictionaryItemList<DDFile>, IXmlSchemaElement
    {
        FileSchema fileSchema;
        #region Constructors

        public FileList(DataDictionaryItem parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Ctor is required by UniqueDataDictionaryList base class.
        /// </summary>
        /// <param name="item"></param>
        public FileList(DataDictionaryItem parent, List<DDFile> list)
            : base(parent, list)
        {
        }
        #endregion

        #region XML Methods
        /// <summary>
        /// Passed only to the first file's WriteXml.
        /// </summary>
        public bool SchemaNeeded;

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Files");

            if (Count > 0)
            {
                // Only the first file gets the schema flag and the extra true argument; every
                // later file uses the plain overload inside the nested element, and an empty list
                // produces just the empty outer element.
                this[0].WriteXml(writer, SchemaNeeded, true);
                writer.WriteStartElement("Prices");
                for (int i = 1; i < Count; ++i)
                {
                    this[i].WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        internal void ReadXmlFinished()
        {
            foreach (DDFile file in this)
            {
                file.ReadXmlFinished();
            }
        }
        #endregion
        #region Schema Methods
        public FileSchema Schema
        {
            get { return fileSchema; }
            set
            {
                // Setting null, or setting the schema already held, leaves the files untouched;
                // the field is stored in every case.
                if (value != null && fileSchema != value)
                {
                    foreach (DDFile file in this)
                    {
                        file.Schema = value;
                    }
                }
                fileSchema = value;
            }
        }

        public override void InsertBefore(DDFile old, DDFile newItem)
        {
            UnitTestHelper.Assert(newItem.Schema != null);
            base.InsertBefore(old, newItem);
        }

        public override void Add(DDFile item)
        {
            UnitTestHelper.Assert(item.Schema != null);
            base.Add(item);
        }
        #endregion
    }
}
