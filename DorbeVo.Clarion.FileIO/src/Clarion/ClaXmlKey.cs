/*
 * Describes one key or index of an XML file description through IASTFileKey. Flags and names come
 * straight from the key node's attributes. GetFields turns each key component, given by label,
 * into a field number by counting through the file's Field nodes, and GetSortOrderDesc gives the
 * matching direction for each component. Both arrays are built once and cached, and both are null
 * when the key has no Field children.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ClarionCompilerFile;

namespace Clarion
{
    internal class ClaXmlKey : IASTFileKey
    {
        private XmlNode keyNode;
        private XmlNode fileNode;
        private IASTFile parent;
        private int id;
        private XmlAttributeCollection keyAttributes;
        private int[] fields;
        private bool[] ordering;

        internal ClaXmlKey(IASTFile parent, XmlNode file, XmlNode key, int id)
        {
            if (!key.Attributes["compatible"].Value.Equals("1"))
            {
                throw new InvalidOperationException("Can only read version 1 compatible key structures");
            }
            keyNode = key;
            fileNode = file;
            this.id = id;
            this.parent = parent;
            keyAttributes = key.Attributes;
        }

        #region static methods

        /// <summary>
        /// Counts nodes depth-first, each node before its own children, and stops at the first
        /// label that matches case-insensitively, so the count is a 1-based position across all
        /// nesting levels. Example: for A, a group G holding G1 and G2, then B, the numbers are
        /// A=1, G=2, G1=3, G2=4, B=5. With no match the count ends at the total number of Field
        /// nodes.
        /// </summary>
        private static bool FindFieldNo(XmlNodeList fields, string field, ref int count)
        {
            if (fields != null)
            {
                foreach (XmlNode fieldNode in fields)
                {
                    count++;
                    if (fieldNode.Attributes["label"].Value.Equals(field,
                        StringComparison.CurrentCultureIgnoreCase))
                    {
                        return true;
                    }
                    if (FindFieldNo(fieldNode.SelectNodes("Field"), field, ref count))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static int FindFieldNo(XmlNode file, XmlNode field)
        {
            int count = 0;
            FindFieldNo(file.SelectNodes("Field"), field.Attributes["label"].Value, ref count);
            return count;
        }

        #endregion

        #region IASTFileKey Interface

        public bool IsIndex()
        {
            string type = keyAttributes["type"].Value;
            // Both Index and DynamicIndex count, compared without regard to case; any other type
            // value gives false.
            return type.Equals("Index", StringComparison.CurrentCultureIgnoreCase)
                || type.Equals("DynamicIndex", StringComparison.CurrentCultureIgnoreCase);
        }

        public bool IsPrimary() { return ClaXmlFile.AttributeIsSet(keyAttributes, "primary"); }
        public bool IsOpt() { return ClaXmlFile.AttributeIsSet(keyAttributes, "opt"); }
        public bool IsDup() { return ClaXmlFile.AttributeIsSet(keyAttributes, "duplicates"); }
        public string GetLabel() { return keyAttributes["label"].Value; }
        public string GetName() { return ClaXmlFile.AttributeValue(keyAttributes, "name"); }

        public int[] GetFields()
        {
            if (fields == null)
            {
                XmlNodeList nodes = keyNode.SelectNodes("Field");
                if (nodes != null && nodes.Count > 0)
                {
                    List<int> fieldList = new List<int>(nodes.Count);
                    foreach (XmlNode field in nodes)
                    {
                        // Each lookup restarts from the file node, so positions are absolute
                        // within the record.
                        fieldList.Add(FindFieldNo(fileNode, field));
                    }

                    fields = fieldList.ToArray();
                }
            }

            return fields;
        }

        public bool[] GetSortOrderDesc()
        {
            if (ordering == null)
            {
                XmlNodeList nodes = keyNode.SelectNodes("Field");
                if (nodes != null && nodes.Count > 0)
                {
                    List<bool> orderList = new List<bool>(nodes.Count);
                    foreach (XmlNode field in nodes)
                    {
                        // True means descending: a component is descending unless its ascending
                        // attribute is exactly "true".
                        orderList.Add(!ClaXmlFile.AttributeIsSet(field.Attributes, "ascending"));
                    }

                    ordering = orderList.ToArray();
                }
            }

            return ordering;
        }

        public int GetId() { return id; }
        public IASTFile GetFile() { return parent; }
        public bool IsSortNoCase() { return ClaXmlFile.AttributeIsSet(keyAttributes, "nocase"); }

        #endregion

    }
}
