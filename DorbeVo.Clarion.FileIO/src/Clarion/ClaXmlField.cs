/*
 * Reads one field of a file record, or the record itself, from an XML description node and reports
 * its type, label, picture, precision, dimensions, children and offsets through IASTFileField. The
 * static helpers compute storage in bytes. FldType resolves LIKE to the actualType attribute.
 * FieldSize takes a fixed size for the type or falls back to the size attribute, sums the children
 * for a GROUP, and multiplies by the dimensions. GetRtlOffset reuses FieldSize to place a field
 * declared over another. Several interface members return a constant 0 rather than reading the
 * node.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ClarionCompilerFile;

namespace Clarion
{
    public class ClaXmlField : IASTFileField
    {
        /// <summary>
        /// This is the node the field wraps; the child Field nodes under it are its group members.
        /// </summary>
        private XmlNode fieldNode;
        private XmlAttributeCollection fieldAttributes;
        /// <summary>
        /// The children are wrapped on the first GetFields call and kept; this stays null while the
        /// node has no Field children.
        /// </summary>
        private List<ClaXmlField> fieldList;

        internal ClaXmlField(XmlNode field)
        {
            fieldNode = field;
            fieldAttributes = field.Attributes;
        }

        #region static methods

        public static FieldType FldType(XmlNode node)
        {
            FieldType type = (FieldType)Enum.Parse(typeof(FieldType),
                node.Attributes["type"].Value);
            if (type == FieldType.LIKE)
            {
                type = (FieldType)Enum.Parse(typeof(FieldType),
                    node.Attributes["actualType"].Value);
            }

            return type;
        }

        public static uint Dims(XmlNode node)
        {
            // The result is the product of dim1 to dim4, stopping at the first missing one: dim1=3
            // and dim2=4 give 12, and no dims gives 1, so the size is unchanged.
            uint dims = 1;
            for (int i = 1; i < 5; i++)
            {
                XmlAttribute attrib = node.Attributes["dim" + i.ToString()];
                if (attrib == null) { break; }
                dims *= uint.Parse(attrib.Value);
            }

            return dims;
        }

        public static uint Size(XmlNode node)
        {
            FieldType type = FldType(node);
            string sizeStr = node.Attributes["size"].Value;

            if (type == FieldType.DECIMAL || type == FieldType.PDECIMAL)
            {
                // Decimal sizes shrink to half plus one byte: size 7 gives 7 / 2 + 1 = 4, and size
                // 6 also gives 4.
                return (uint.Parse(sizeStr) / 2 + 1);
            }

            return uint.Parse(sizeStr);
        }

        public static uint FieldSize(XmlNode node)
        {
            FieldType type = FldType(node);
            uint fieldSize;

            if (type == FieldType.GROUP)
            {
                fieldSize = GroupSize(node);
            }
            else
            {
                // A result of 0 means the type has no fixed width, so the size attribute decides.
                fieldSize = CGroupBuffer.FixedSize(type);
                if (fieldSize == 0)
                {
                    fieldSize = Size(node);
                }
            }

            return fieldSize * Dims(node);
        }

        public static uint GroupSize(XmlNode node)
        {
            uint size = 0;
            // Fields declared with over are not counted here, because they share storage with
            // another field.
            XmlNodeList fields = node.SelectNodes("Field");
            foreach (XmlNode field in fields)
            {
                if (field.Attributes["over"] != null) { continue; }
                size += FieldSize(field);
            }

            return size;
        }

        #endregion

        #region IASTFileField Interface

        public int GetGroupOffset() { return 0; }
        public int GetElemSize() { return 0; }
        public int GetSize() { return 0; }

        public FieldType GetType()
        {
            FieldType type = (FieldType)Enum.Parse(typeof(FieldType),
                fieldAttributes["type"].Value);
            if (type == FieldType.LIKE)
            {
                type = (FieldType)Enum.Parse(typeof(FieldType),
                    fieldAttributes["actualType"].Value);
            }

            return type;
        }

        public string GetLabel() { return fieldAttributes["label"].Value; }
        public string GetName() { return ClaXmlFile.AttributeValue(fieldAttributes, "name"); }

        public string GetPict()
        {
            XmlAttribute picture = fieldAttributes["picture"];
            if (picture != null)
            {
                return picture.Value;
            }

            return null;
        }

        /// <summary>
        /// As in Size, LIKE is resolved here, so the decimal adjustment uses the actual type.
        /// </summary>
        public int GetLength()
        {
            // Get the type and size, for use with PDECIMAL and DECIMAL
            FieldType type = FldType(fieldNode);
            int size = int.Parse(fieldAttributes["size"].Value);

            if (type == FieldType.PDECIMAL || type == FieldType.DECIMAL)
            {
                return (size / 2 + 1);
            }

            return size;
        }

        public int GetPrecision() { return int.Parse(fieldAttributes["places"].Value); }

        public int[] GetDim()
        {
            // An undimensioned field returns null, not an empty array; otherwise there is one
            // entry for each dim1 to dim4 attribute present, in order.
            if (fieldAttributes["dim1"] == null) { return null; }

           List<int> dim = new List<int>(4);
            for (int i = 1; i < 5; i++)
            {
                XmlAttribute attrib = fieldAttributes["dim" + i.ToString()];
                if (attrib == null) { break; }
                dim.Add(int.Parse(attrib.Value));
            }

            return dim.ToArray();
        }

        public System.Collections.ICollection GetFields()
        {
            if (fieldList == null)
            {
                XmlNodeList nodes = fieldNode.SelectNodes("Field");

                if (nodes != null && nodes.Count > 0)
                {
                    fieldList = new List<ClaXmlField>(nodes.Count);

                    foreach (XmlNode node in nodes)
                    {
                        fieldList.Add(new ClaXmlField(node));
                    }
                }
            }

            return fieldList;
        }

        public int GetRtlOffset()
        {
            XmlAttribute overAttr = fieldAttributes["over"];
            if (overAttr == null)
            {
                return 0;
            }

            // Walks back through earlier siblings, adding the size of each one that is not itself
            // over another, until it reaches the sibling whose label matches the over target,
            // ignoring case. Example: A (4 bytes), then B (6 bytes), then C over A. B adds 6, and
            // A adds 4 and matches, giving -10, which moves from the end of B back to the start of
            // A.
            string overs = overAttr.Value;
            int offset = 0;

            XmlNode current = fieldNode;
            do
            {
                current = current.PreviousSibling;
                if (current.Attributes["over"] == null)
                {
                    offset += (int)FieldSize(current);
                }
            } while (!overs.Equals(current.Attributes["label"].Value, 
                StringComparison.CurrentCultureIgnoreCase));

            return -offset;
        }

        public int GetOffset() { return 0; }

        #endregion
    }

}
