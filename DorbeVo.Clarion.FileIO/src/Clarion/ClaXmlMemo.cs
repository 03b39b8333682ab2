/*
 * Reads a Memo node of an XML file description as an IASTFileBlob, after rejecting any node whose
 * compatible attribute is not "1".
 */
using System;
using System.Xml;

using ClarionCompilerFile;

namespace Clarion
{
    internal class ClaXmlMemo : IASTFileBlob
    {
        private XmlNode memoNode;
        private XmlAttributeCollection memoAttributes;

        internal ClaXmlMemo(XmlNode memo)
        {
            if (!memo.Attributes["compatible"].Value.Equals("1"))
            {
                throw new InvalidOperationException("Can only read version 1 compatible key structures");
            }
            memoNode = memo;
            memoAttributes = memo.Attributes;
        }

        #region IASTFileBlob Interface

        /// <summary>
        /// A node counts as a memo unless blob is exactly "true", so a missing attribute means a
        /// memo.
        /// </summary>
        public bool IsMemo() { return !ClaXmlFile.AttributeIsSet(memoAttributes, "blob"); }

        public int GetLength()
        {
            XmlAttribute size = memoAttributes["size"];
            if (size != null)
            {
                return int.Parse(size.Value);
            }

            // A missing size attribute gives a length of 0 rather than an error.
            return 0;
        }

        public bool IsBinary() { return ClaXmlFile.AttributeIsSet(memoAttributes, "binary"); }
        public string GetLabel() { return memoAttributes["label"].Value; }
        public string GetName() { return ClaXmlFile.AttributeValue(memoAttributes, "name"); }

        #endregion

    }
}
