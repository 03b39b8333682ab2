/*
 * Exposes an XML file description as an IASTFile. Scalar properties read attributes of the file
 * node. The record is the file node itself wrapped as a ClaXmlField, so its Field children become
 * the record fields, and keys and memos are wrapped lazily from the Key and Memo children. The
 * constructor rejects any node whose compatible attribute is not "1", and the key and memo readers
 * make the same check. The two static attribute helpers are shared with the field, key and memo
 * readers.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ClarionCompilerFile;

namespace Clarion
{
    internal class ClaXmlFile : IASTFile
    {
        private XmlNode fileNode;
        private XmlAttributeCollection fileAttributes;
        private List<ClaXmlKey> keys;
        private List<ClaXmlMemo> memos;

        internal ClaXmlFile(XmlNode file)
        {
            if (!file.Attributes["compatible"].Value.Equals("1"))
            {
                throw new InvalidOperationException("Can only read version 1 compatible key structures");
            }
            fileNode = file;
            fileAttributes = file.Attributes;
        }

        internal static bool AttributeIsSet(XmlAttributeCollection attributes, string attribute)
        {
            XmlAttribute attrib = attributes[attribute];
            // Only the exact, case-sensitive text "true" counts; an absent attribute, "True" or
            // "1" all read as false.
            return attrib != null && attrib.Value.Equals("true");
        }

        internal static string AttributeValue(XmlAttributeCollection attributes, string attribute)
        {
            XmlAttribute attrib = attributes[attribute];
            // An absent attribute yields null, unlike the direct indexer reads used for required
            // attributes such as label and driver, which throw when the attribute is missing.
            return attrib != null ? attrib.Value : null;
        }

        private string GetString(string attribute)
        {
            XmlAttribute attrib = fileNode.Attributes[attribute];
            return attrib != null ? attrib.Value : null;
        }

        #region IASTFile Interface

        public string GetLabel() { return fileNode.Attributes["label"].Value; }
        public string GetDriverName() { return fileNode.Attributes["driver"].Value; }
        public string GetDriverString() { return GetString("driverString"); }
        public string GetName() { return GetString("name"); }
        public string GetOwner() { return GetString("owner"); }
        public string GetPre() { return GetString("prefix"); }
        public IASTFileField GetRecord() { return new ClaXmlField(fileNode); }

        public System.Collections.ICollection GetKeys()
        {
            if (keys == null)
            {
                XmlNodeList nodes = fileNode.SelectNodes("Key");
                if (nodes != null && nodes.Count > 0)
                {
                    keys = new List<ClaXmlKey>(nodes.Count);
                    // Ids are zero-based and follow the document order of the Key nodes. Each key
                    // also receives this file and its node, so it can number its fields against
                    // the record.
                    int id = 0;
                    foreach (XmlNode key in nodes)
                    {
                        keys.Add(new ClaXmlKey(this, fileNode, key, id++));
                    }
                }
            }

            // This is null, not empty, when the file has no Key nodes, and the lookup then repeats
            // on each call.
            return keys;
        }

        public System.Collections.ICollection GetBlobs()
        {
            if (memos == null)
            {
                XmlNodeList nodes = fileNode.SelectNodes("Memo");
                if (nodes != null && nodes.Count > 0)
                {
                    memos = new List<ClaXmlMemo>(nodes.Count);
                    foreach (XmlNode memo in nodes)
                    {
                        memos.Add(new ClaXmlMemo(memo));
                    }
                }
            }

            return memos;
        }

        public bool IsCreate() { return AttributeIsSet(fileAttributes, "create"); }
        public bool IsReclaim() { return AttributeIsSet(fileAttributes, "reclaim"); }
        public bool IsEncrypt() { return AttributeIsSet(fileAttributes, "encrypt"); }
        public bool IsBindable() { return AttributeIsSet(fileAttributes, "bindable"); }
        public bool IsThread() { return AttributeIsSet(fileAttributes, "thread"); }
        public bool IsOem() { return AttributeIsSet(fileAttributes, "oem"); }

        #endregion

    }
}
