/*
 * Reads a file definition out of XML nodes and serves it through the IASTFile, IASTFileField,
 * IASTFileKey and IASTFileBlob interfaces. ClaXmlFile wraps a file node; its record is a
 * ClaXmlField over that same node, and its Key and Memo children become ClaXmlKey and ClaXmlMemo
 * objects, built on first request and then cached. Field byte sizes come from the type, size and
 * dim attributes, and a GROUP's size is summed recursively from its child Field nodes. Keys turn
 * their Field children into 1-based field numbers by walking the file's fields depth first and
 * matching labels without regard to case. Attributes read through .Value without a null check
 * throw when they are absent.
 */
using System;
using System.ComponentModel.Design;
using System.Xml;
using System.Collections.Generic;
using ClarionCompilerFile;

namespace Clarion
{
	/// <summary>
	/// Wraps one Field node, or the file node itself when GetRecord uses it as the record, so child
	/// fields are read from whichever node was given.
	/// </summary>
	public class ClaXmlField : IASTFileField
	{
		private XmlNode fieldNode;
		private XmlAttributeCollection fieldAttributes;
		/// <summary>
		/// Filled only by GetFields, holding one wrapper per direct child Field node.
		/// </summary>
		List<ClaXmlField> fieldList;

		internal ClaXmlField(XmlNode field)
		{
			fieldNode = field;
			fieldAttributes = field.Attributes;
		}

		/// <summary>
		/// For a LIKE field the real type comes from actualType, which must then be present.
		/// </summary>
		public static FieldType FldType(XmlNode node)
		{
			// Enum.Parse here is case-sensitive, so the type text must match a FieldType name
			// exactly; an unknown name throws.
			FieldType type = (FieldType)Enum.Parse(typeof(FieldType), node.Attributes["type"].Value);
			if( type==FieldType.LIKE )
				type = (FieldType)Enum.Parse(typeof(FieldType), node.Attributes["actualType"].Value);
			return type;
		}

		/// <summary>
		/// Multiplies up to four dimensions and stops at the first one missing: dim1=3, dim2=4
		/// gives 12. With no dims the result is 1.
		/// </summary>
		public static uint Dims(XmlNode node)
		{
			uint dim=1;
			XmlAttribute attr;
			for(int i=1; i<=4 ; i++) {
				attr = node.Attributes["dim" + i];
				if(attr==null)
					break;
				// A non-numeric dim value makes uint.Parse throw, so one bad dimension fails the
				// whole size calculation.
				dim *= uint.Parse(attr.Value);
			}
			return dim;
		}

		/// <summary>
		/// For DECIMAL and PDECIMAL the size attribute is halved and one is added: size 7 gives
		/// 7/2+1 = 4 bytes. Every other type takes the attribute as is.
		/// </summary>
		public static uint Size(XmlNode node)
		{
			FieldType type = FldType(node);
			String value = node.Attributes["size"].Value;
			if (type == FieldType.DECIMAL || type == FieldType.PDECIMAL)
				return uint.Parse(value)/2 + 1;
			
			return uint.Parse(value);
		}

		/// <summary>
		/// GroupSize and GetRtlOffset both rely on this. For example, a GROUP whose children take 4
		/// and 10 bytes, with dim1=2, gives (4+10)*2 = 28.
		/// </summary>
		public static uint FieldSize(XmlNode node)
		{
			FieldType type = FldType(node);
			uint size;
			if (type == FieldType.GROUP)
				size = GroupSize(node);
			else
			{
				// A fixed size of 0 means the type's width comes from the size attribute.
				size = CGroupBuffer.FixedSize(type);
				if (size == 0)
					size = Size(node);
			}
			// The result covers every array element, so a 4-byte field with dim1=10 takes 40
			// bytes.
			return size *= Dims(node);
		}

		/// <summary>
		/// A group with no child Field nodes sums to 0.
		/// </summary>
		public static uint GroupSize(XmlNode node)
		{
			uint size = 0;
			// Only direct child Field nodes are summed; nested groups add their share through
			// FieldSize.
			foreach (XmlNode field in node.SelectNodes("Field"))
				size += FieldSize(field);
			return size;
		}

		public int GetGroupOffset()
		{
			return 0;
		}

		public int GetElemSize()
		{
			return 0;
		}

		public int GetSize()
		{
			return 0;
		}

		/// <summary>
		/// This hides object.GetType, so a caller holding the object as object gets the runtime
		/// type instead.
		/// </summary>
		public FieldType GetType()
		{
			// This repeats FldType but reads from the cached attribute collection, so it gives the
			// same result for the same node.
			FieldType type = (FieldType)Enum.Parse(typeof(FieldType), fieldAttributes["type"].Value);

			if (type == FieldType.LIKE)
			{
				type = (FieldType)Enum.Parse(typeof(FieldType), fieldAttributes["actualType"].Value);
			}
			return type;
		}

		public String GetLabel()
		{
			// The label attribute must be present; the name read below is optional and comes back
			// null when absent.
			return fieldAttributes["label"].Value;
		}

		public String GetName()
		{
			return ClaXmlFile.AttributeValue(fieldAttributes, "name");
		}

		public String GetPict()
		{
			// A missing picture gives null rather than an empty string.
			XmlAttribute value = fieldAttributes["picture"];
			return value != null ? value.Value : null;
		}

		public int GetLength()
		{
			FieldType type = FldType(fieldNode);
			// This uses the same halving as Size but parses into an int: size 5 on a DECIMAL gives
			// 5/2+1 = 3.
			int length = Int32.Parse(fieldAttributes["size"].Value);
			if (type == FieldType.PDECIMAL || type == FieldType.DECIMAL)
                length = length / 2 + 1; // plus sign
           return length;
		}

		public int GetPrecision()
		{
			// The places attribute must be present, or reading .Value throws.
			return Int32.Parse(fieldAttributes["places"].Value);
		}

		public int[] GetDim()
		{
			// With no dim1 the result is null, not an empty array. Dimensions after a gap are
			// dropped, so dim1 and dim3 alone give a one-element array.
			if (fieldAttributes["dim1"] == null)
				return null;
			List<int> dim = new List<int>(4);
			XmlAttribute attr;
			for(int i=1; i<=4 ; i++) {
				attr = fieldAttributes["dim" + i];
				if(attr==null)
					break;
				dim.Add(Int32.Parse(attr.Value));
			}
			return dim.ToArray();
		}

		public System.Collections.ICollection GetFields()
		{
            // Built once and cached. With no child fields it stays null, so callers see null
            // rather than an empty list.
            if (fieldList == null)
            {
                XmlNodeList fieldNodes = fieldNode.SelectNodes("Field");
                if (fieldNodes != null && fieldNodes.Count > 0)
                {
                    fieldList = new List<ClaXmlField>(fieldNodes.Count);
                    foreach (XmlNode field in fieldNodes)
                    {
                        fieldList.Add(new ClaXmlField(field));
                    }
                }
            }
			return fieldList;
		}

		/// <summary>
		/// An 'over' field shares memory with an earlier sibling. The offset is the negative sum of
		/// the non-over siblings between the two, counting the target itself. A matching label must
		/// exist before this field, or walking past the first sibling fails.
		/// </summary>
		public Int32 GetRtlOffset()
		{
			XmlAttribute value = fieldAttributes["over"];
			if (value == null)
				return 0; // no offset

			String overIt = value.Value;
			Int32 nOffset = 0;
			// Walk backwards from this field. Example: siblings A (4 bytes), B (8 bytes), then C
			// over A. Stepping to B adds 8, and B's label does not match; stepping to A adds 4 and
			// matches, so the result is -12.
			XmlNode prior = fieldNode;
			do
			{
				prior = prior.PreviousSibling;
                // Earlier over fields add nothing because they take no space of their own, but
                // their labels are still compared.
                if (prior.Attributes["over"] == null)
                    nOffset += (int)FieldSize(prior);
                if (overIt.Equals(prior.Attributes["label"].Value, StringComparison.CurrentCultureIgnoreCase))
                    break;
            }
            while (true);

			return -(nOffset);
		}

		public int GetOffset()
		{
			return 0;
		}
	}

	/// <summary>
	/// The keys and memos caches stay null when the node has no Key or Memo children, and callers
	/// then get null back.
	/// </summary>
	class ClaXmlFile : IASTFile
	{
		private XmlNode fileNode;
		private XmlAttributeCollection fileAttributes;
		List<ClaXmlKey> keys;
		List<ClaXmlMemo> memos;

		internal ClaXmlFile(XmlNode file)
		{
			// Only schema nodes marked compatible="1" are accepted, and that attribute must be
			// present.
			if (!file.Attributes["compatible"].Value.Equals("1"))
				throw new InvalidOperationException("Can only read version 1 compatible key structures");
			fileNode = file;
			fileAttributes = file.Attributes;
		}

		/// <summary>
		/// This flag test is shared by the file, key, field and memo wrappers; a missing attribute
		/// reads as false.
		/// </summary>
		internal static bool AttributeIsSet(XmlAttributeCollection attributes , String attribute)
		{
			XmlAttribute value = attributes[attribute];
			// Only the exact text "true" counts; "True" or "1" read as false.
			return value != null && value.Value.Equals("true");
        }

        /// <summary>
        /// Used for optional attributes such as name; it gives null when the attribute is absent.
        /// </summary>
        internal static String AttributeValue(XmlAttributeCollection attributes, String attribute)
        {
            XmlAttribute value = attributes[attribute];
            return value != null ? value.Value : null;
        }

        /// <summary>
        /// Same lookup as AttributeValue, applied to the file node.
        /// </summary>
        private String GetString(String attribute)
        {
            XmlAttribute value = fileNode.Attributes[attribute];
            return value != null ? value.Value : null;
        }

        public String GetLabel()
        {
            // The label and driver attributes must be present; the other string getters give null
            // when theirs are missing.
            return fileNode.Attributes["label"].Value;
        }

        public String GetDriverName()
        {
            return fileNode.Attributes["driver"].Value;
        }

        public String GetDriverString()
        {
            return GetString("driverString");
        }

        public String GetName()
        {
            return GetString("name");
        }

        public String GetOwner()
        {
            return GetString("owner");
        }

        public String GetPre()
        {
            return GetString("prefix");
        }

        public IASTFileField GetRecord()
        {
            // A new wrapper is built on each call, so its cached child list is not shared between
            // calls.
            return new ClaXmlField(fileNode);
        }

        public System.Collections.ICollection GetKeys()
        {
            if (keys == null)
            {
                XmlNodeList keyNodes = fileNode.SelectNodes("Key");
                if (keyNodes != null && keyNodes.Count > 0)
                {
                    keys = new List<ClaXmlKey>(keyNodes.Count);
                    // Key ids follow document order, starting at 0.
                    int id = 0;
                    foreach (XmlNode key in keyNodes)
                    {
                        // Each key gets this file as its parent and the file node, which it
                        // searches when turning key fields into field numbers.
                        keys.Add(new ClaXmlKey(this, fileNode, key, id++));
                    }
                }
            }
            return keys;
        }

        public System.Collections.ICollection GetBlobs()
        {
            if (memos == null)
            {
                XmlNodeList memoNodes = fileNode.SelectNodes("Memo");
                if (memoNodes != null && memoNodes.Count > 0)
                {
                    memos = new List<ClaXmlMemo>(memoNodes.Count);
                    foreach (XmlNode memo in memoNodes)
                    {
                        // A memo not marked compatible="1" makes the constructor throw here.
                        memos.Add(new ClaXmlMemo(memo));
                    }
                }
            }
            return memos;
        }

        public bool IsCreate()
        {
            return AttributeIsSet(fileAttributes, "create");
        }

        public bool IsReclaim()
        {
            return AttributeIsSet(fileAttributes, "reclaim");
        }

        public bool IsEncrypt()
        {
            return AttributeIsSet(fileAttributes, "encrypt");
        }

        public bool IsBindable()
        {
            return AttributeIsSet(fileAttributes, "bindable");
        }

        public bool IsThread()
        {
            return AttributeIsSet(fileAttributes, "thread");
        }

        public bool IsOem()
        {
            return AttributeIsSet(fileAttributes, "oem");
        }
    }

    class ClaXmlKey : IASTFileKey
    {
        /// <summary>
        /// keyNode holds the key's own Field children; fileNode is searched to number them.
        /// </summary>
        private XmlNode keyNode, fileNode;
        private IASTFile parent;
        private int id;
        private XmlAttributeCollection keyAttributes;
        /// <summary>
        /// fields and ordering are filled lazily and line up with the key's Field children in
        /// document order.
        /// </summary>
        int[] fields;
        bool[] ordering;

        internal ClaXmlKey(IASTFile parent, XmlNode file, XmlNode key, int id)
        {
            if (!key.Attributes["compatible"].Value.Equals("1"))
                throw new InvalidOperationException("Can only read version 1 compatible key structures");
            keyNode = key;
            fileNode = file;
            this.id = id;
            this.parent = parent;
            keyAttributes = key.Attributes;
        }

        /// <summary>
        /// Counts fields depth first, children included, until the label matches, case-insensitive.
        /// The count is the 1-based field number.
        /// </summary>
        static Boolean FindFieldNo(XmlNodeList fields, String field, ref int count)
        {
            if (fields == null)
                return false;
            foreach (XmlNode f in fields)
            {
                count++;
                // Every Field node walked must carry a label, or reading .Value throws.
                if (f.Attributes["label"].Value.Equals(field, StringComparison.CurrentCultureIgnoreCase))
                    return true;
                if (FindFieldNo(f.SelectNodes("Field"), field, ref count))
                    return true;
            }
            return false;
        }

        static int FindFieldNo(XmlNode file, XmlNode field)
        {
            int fieldNo = 0;
            // A label that is not found leaves the count as the total number of fields walked, not
            // 0.
            FindFieldNo(file.SelectNodes("Field"), field.Attributes["label"].Value, ref fieldNo);
            return fieldNo;
        }

        public bool IsIndex()
        {
            // Only "Index" and "DynamicIndex" count, ignoring case; any other type value gives
            // false, and a missing type attribute throws.
            String t = keyAttributes["type"].Value;
            return t.Equals("Index", StringComparison.CurrentCultureIgnoreCase) || t.Equals("DynamicIndex", StringComparison.CurrentCultureIgnoreCase);
        }

        public bool IsPrimary()
        {
            return ClaXmlFile.AttributeIsSet(keyAttributes, "primary");
        }
        public bool IsOpt()
        {
            return ClaXmlFile.AttributeIsSet(keyAttributes, "opt");
        }

        public bool IsDup()
        {
            return ClaXmlFile.AttributeIsSet(keyAttributes, "duplicates");
        }

        public String GetLabel()
        {
            return keyAttributes["label"].Value;
        }

        public String GetName()
        {
            return ClaXmlFile.AttributeValue(keyAttributes, "name");
        }

        public int[] GetFields()
        {
            // The result is built once; with no Field children it stays null and a later call
            // tries again.
            if (this.fields == null)
            {
                XmlNodeList fields = keyNode.SelectNodes("Field");
                if (fields != null && fields.Count > 0)
                {
                    List<int> fieldArray = new List<int>(fields.Count);
                    foreach (XmlNode field in fields)
                    {
                        // The key's Field node supplies only a label, which is looked up among the
                        // file's fields to get its number.
                        fieldArray.Add(FindFieldNo(fileNode, field));
                    }
                    this.fields = fieldArray.ToArray();
                }
            }
            return this.fields;
        }

        public bool[] GetSortOrderDesc()
        {
            // The array has the same length and order as GetFields, one entry per key component.
            if (this.ordering == null)
            {
                XmlNodeList fields = keyNode.SelectNodes("Field");
                if (fields != null && fields.Count > 0)
                {
                    List<bool> orderArray = new List<bool>(fields.Count);
                    foreach (XmlNode field in fields)
                    {
                        // A field is descending unless ascending="true" is given.
                        orderArray.Add(!ClaXmlFile.AttributeIsSet(field.Attributes, "ascending"));
                    }
                    this.ordering = orderArray.ToArray();
                }
            }
            return this.ordering;
        }

        public int GetId()
        {
            return id;
        }

        public IASTFile GetFile()
        {
            return parent;
        }

        public bool IsSortNoCase()
        {
            return ClaXmlFile.AttributeIsSet(keyAttributes, "nocase");
        }

    }

    /// <summary>
    /// Wraps one Memo node and reads its size and flags from attributes.
    /// </summary>
    class ClaXmlMemo : IASTFileBlob
    {
        private XmlNode memoNode;
        private XmlAttributeCollection memoAttributes;

        internal ClaXmlMemo(XmlNode memo)
        {
            // The compatible attribute must be present and equal "1", the same rule as for files
            // and keys.
            if (!memo.Attributes["compatible"].Value.Equals("1"))
                throw new InvalidOperationException("Can only read version 1 compatible key structures");
            memoNode = memo;
            memoAttributes = memo.Attributes;
        }

        public bool IsMemo()
        {
            // A memo node counts as a blob only when blob="true" is set.
            return !ClaXmlFile.AttributeIsSet(memoAttributes, "blob");
        }

        public int GetLength()
        {
            XmlAttribute value = memoAttributes["size"];
            if (value != null)
            {
                // A size that is not a valid integer makes Int32.Parse throw.
                return Int32.Parse(value.Value);
            }
            // A missing size gives 0.
            return 0;
        }

        public bool IsBinary()
        {
            // This flag is read on its own, apart from the blob attribute that IsMemo tests.
            return ClaXmlFile.AttributeIsSet(memoAttributes, "binary");
        }

        public String GetLabel()
        {
            return memoAttributes["label"].Value;
        }

        public String GetName()
        {
            return ClaXmlFile.AttributeValue(memoAttributes, "name");
        }
    }
}
