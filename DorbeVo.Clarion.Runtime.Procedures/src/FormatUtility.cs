using System;
using Clarion.Windows.Forms;
using System.Globalization;

namespace Clarion
{
	public class ClaFormat
	{
		public static string Format(object value, string pict)
		{
			// A null picture with a value skips all mask handling and yields the invariant-culture
			// text of the value.
			if (pict == null && value != null)
				return Convert.ToString(value, CultureInfo.InvariantCulture);
            try
            {
				// Only supported pictures get a template; otherwise the later branches decide the
				// format and the template stays null.
				PictTemplate pictTemplate = new PictTemplate();
				if (PictTemplate.IsSupported(pict))
					pictTemplate.ParsePicture(pict);
				else
					pictTemplate = null;

				// A null value yields the template's default text, or an empty string when no
				// template applies.
				if (value == null)
				{
					if (pictTemplate != null)
						return pictTemplate.GetDefault();
					else
						return "";
				}

                int nCou;
                string sMsg;
                bool bSuppor;

                // This check runs before any formatting, so an unsupported picture throws and is
                // caught below, returning the raw text.
                ClaString.GetPictureInfo(pict, out nCou, out bSuppor, out sMsg);
                if (!bSuppor)
                    throw new System.NotSupportedException(sMsg);

				if (value is bool) // a logical value is 1 or 0, as the language's comparisons give, under any picture
					value = (bool) value ? 1 : 0;
				if(ClaString.IsStringPicture(pict))
				{
					string s = Convert.ToString(value, CultureInfo.InvariantCulture);
					// String pictures cut the text to the count the picture reports, e.g. a count
					// of 5 turns "ABCDEFG" into "ABCDE".
					if (s.Length > nCou)
						s = s.Substring(0, nCou);
					return s; 
				}
				else if(pictTemplate != null)
				{
                    return pictTemplate.Format(Convert.ToString(value, CultureInfo.InvariantCulture));
				}
				else
				{
					if (pict.Length > 1)
					{
						// DateTime values are converted to the runtime date or time type first, so
						// the numeric path below sees a runtime value rather than a DateTime.
						if (value is System.DateTime && pict[0] == '@' && (pict[1] == 'D' || pict[1] == 'd'))
							value = (ClaDate) (System.DateTime) value;
						else if (value is System.DateTime && pict[0] == '@' && (pict[1] == 'T' || pict[1] == 't'))
							value = (ClaTime) (System.DateTime) value;
					}

					double r;
					if(value is System.Double)
						r = (double) value;
					else
						r = RTLSupport.CastStringToReal(Convert.ToString(value, CultureInfo.InvariantCulture));
					return ClaString.Format(r, pict);
				}
			}
			catch(Exception)
			{
                if (value == null)
                    return "";
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}
	}

    /// <summary>
    /// this class can be used to present a CLARION queue
    /// be careful, fields are stored as a sbyte[]
    /// </summary>
    public class BufferGroup : CGroup, IClaClass
    {
        [ClaGroupOffset(0)]
        [ClaOffset(1)]
        public sbyte[] _CLA__BUF;

        // CGroup members

        public override CGroup __CLA____Clone()
        {
            // The clone gets its own copy of the byte buffer, so changes to one group never show
            // in the other.
            BufferGroup clone = (BufferGroup)base.__CLA____Clone();
            if (_CLA__BUF != null)
                clone._CLA__BUF = (sbyte[])_CLA__BUF.Clone();
            return clone;
        }

        public override void ___CLA_CopyFrom(object grpFrom)
        {
            BufferGroup grFrom = (BufferGroup)grpFrom;
            // A source with a null buffer leaves this group's buffer unchanged.
            if (grFrom._CLA__BUF != null)
                _CLA__BUF = (sbyte[])grFrom._CLA__BUF.Clone();
        }

        // ICGroup interface methods

        /// <summary>
        /// stores group items into a buffer.
        /// </summary>
        public int __CLA____Store(CGroupBuffer __buf, int __CLA___offset)
        {
            // The offset is returned unchanged, because the whole group is written as one byte
            // block.
            if (_CLA__BUF != null)
                __buf.FromBytes(_CLA__BUF);
            return __CLA___offset;
        }

        /// <summary>
        /// retrieves group items from a buffer.
        /// </summary>
        public int __CLA____Retrieve(CGroupBuffer __buf, int __CLA___offset)
        {
            // The buffer is replaced as a whole, and listeners are told after the new bytes are in
            // place.
            _CLA__BUF = __buf.ToBytes();
            OnPropertyChanged();
            return __CLA___offset;
        }

        /// <summary>
        /// returns the size of the group.
        /// </summary>
        public override int __CLA___GetSize()
        {
            // The size is the buffer length, or zero when no buffer is set.
            int nLen = 0;
            if (_CLA__BUF != null)
                nLen += _CLA__BUF.Length;
            return nLen;
        }

        /// <summary>
        /// stores group items into a buffer.
        /// </summary>
        public override void __CLA___Store(CGroupBuffer __buf)
        {
            __CLA____Store(__buf, 0);
        }

        /// <summary>
        /// retrieves group items from a buffer.
        /// </summary>
        public override void __CLA___Retrieve(CGroupBuffer __buf)
        {
            __CLA____Retrieve(__buf, 0);
        }

        // IClaClass Interface implementation

        void IClaClass.__CLA_CopyFrom(object b)
        {
            base.__CLA_CopyFrom(b);
        }

        /// <summary>
        /// field names.
        /// </summary>
        public static string[] __CLA____FldNames = new string[] { "_CLA__BUF" };
        /// <summary>
        /// field external names.
        /// </summary>
        public static System.Collections.Hashtable __CLA____FldExtNames = new System.Collections.Hashtable();
    
    }
}
