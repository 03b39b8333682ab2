using System;
using System.Runtime.InteropServices;
using System.Text;

using Clarion.RefWraps;

namespace Clarion
{
    public partial class ClaString : IClaReference, IDisposable, ICloneable, IConvertible, IComparable
    {
        /// <summary>
        /// Mode of an instance: STRING reads its own buffer, SLICE reads only m_iIndexBegin up to
        /// m_iIndexEnd of a wrapper it shares, and NULL stands for a null value. STRING is value 0,
        /// so constructors that never set the mode leave it as STRING.
        /// </summary>
        public enum EStringMode
        {
            STRING,
            SLICE,
            NULL,
        }

        public enum EStringKind
        {
            // Each kind has other names too. Enum.ToString picks one of the names of a value by
            // a binary search over them in this order, and callers turn a kind into a type name
            // that way, so each kind's own name stands where that search lands (5th of the
            // first run, first of the second, last of the third and fourth).
            Normal = 0,
            String = 0,
            STRING = 0,
            eString = 0,
            CLASTRING = 0,
            Heap = 0,
            Data = 0,
            BLOB = 0,
            Length = 0,
            ASTRING = 1,
            Any = 1,
            Fixed = 1,
            C = 2,
            CString = 2,
            CSTRING = 2,
            Pascal = 3,
            PString = 3,
            PSTRING = 3,
            // No string here has these kinds; they never match a string's Kind.
            EMPTY = 100,
            NULL = 101
        }

        /// <summary>
        /// Where the text lives. CHARS is value 0, so constructors that never set m_eDeposit keep
        /// text in m_swString.m_aChars. BYTES keeps it in m_swString.m_aBytes, encoded with
        /// GetEncoding. UNSAFESTORE keeps it in memory at m_pUnsafeStore, whose address the caller
        /// supplies and which is read and written in place.
        /// </summary>
        public enum EStringDepository
        {
            CHARS,
            BYTES,
            UNSAFESTORE
        }

        /// <summary>
        /// Buffer layout. Its default 0 is CLASTRING, which the slice constructor and the protected
        /// array constructors rely on because they never set it.
        /// </summary>
        protected EStringKind m_eKind;
        protected EStringMode m_eMode;
        protected EStringDepository m_eDeposit;

        /// <summary>
        /// Wrapper whose m_aChars or m_aBytes holds the text for CHARS or BYTES stores. A slice
        /// stores the very wrapper object of the string it views, so both read one set of arrays.
        /// </summary>
        protected StringWrapper m_swString;

        /// <summary>
        /// When true, SetLength refuses any change for CLASTRING and ASTRING and refuses a PSTRING
        /// length that does not fit the current buffer; the CSTRING path of SetLength does not
        /// consult it.
        /// </summary>
        protected bool m_bFixedLength;

        #region Constructors

        public ClaString()
            : this(EStringKind.CLASTRING)
        {
        }

        /*
         * ClaString()
         * Создание пустого ClaString
         */

        protected int m_iIndexBegin = -1;
        /// <summary>
        /// Slice bounds into the shared array: begin is inclusive and end exclusive, so a slice
        /// from 2 to 5 has Length 3. Both stay -1 outside SLICE mode.
        /// </summary>
        protected int m_iIndexEnd = -1;


        /*
         * ClaString(EStringKind eKind)
         * Создание пустого ClaString
         * eKind - тип ClaString
         */
        protected unsafe byte* m_pUnsafeStore = null;
        /// <summary>
        /// Recorded size for UNSAFESTORE. For CLASTRING and ASTRING it is the whole byte count; for
        /// CSTRING and PSTRING it is one less, leaving out the terminator or prefix slot, which
        /// GetBufferSize and GetBytes add back. The pointer field above keeps its null initial
        /// value for managed stores.
        /// </summary>
        protected int m_iUnsafeStoreLength = -1;
        /// <summary>
        /// Builds an empty managed char string of the given kind: a zero-length array for CLASTRING
        /// and ASTRING, and a single '\0' for CSTRING (its terminator) and PSTRING (a zero length
        /// prefix), so Length is 0 in each case. EMPTY and NULL match no case and get no array
        /// assigned.
        /// </summary>
        public unsafe ClaString(EStringKind eKind)
        {
            this.m_eKind = eKind;

            this.m_swString = new StringWrapper();

            switch (this.m_eKind)
            {
                case EStringKind.CLASTRING:
                    this.m_swString.m_aChars = new char[0];
                    break;
                case EStringKind.ASTRING:
                    this.m_swString.m_aChars = new char[0];
                    break;
                case EStringKind.CSTRING:
                    this.m_swString.m_aChars = new char[] { '\0' };
                    break;
                case EStringKind.PSTRING:
                    this.m_swString.m_aChars = new char[] { '\0' };
                    break;
            }
        }

        /*
         * ClaString(int iFixedLength)
         * Создание пустого фиксированного ClaString с длиной iFixedLength
         * iFixedLength - длина ClaString
         */
        public ClaString(int iFixedLength)
            : this(iFixedLength, false, EStringKind.CLASTRING)
        {
        }

        /*
         * ClaString(int iFixedLength, EStringKind eKind)
         * Создание пустого фиксированного ClaString с длиной iFixedLength
         * iFixedLength - длина ClaString
         * eKind - тип ClaString
         */
        public ClaString(int iFixedLength, EStringKind eKind)
            : this(iFixedLength, false, eKind)
        {
        }

        /*
         * ClaString(ref uint uAdr, int iFixedLength, EStringKind eKind)
         * Создание фиксированного ClaString с длиной iFixedLength
         * Создание из адреса uAdr определённой области памяти
         * uAdr - адрес памяти
         * iFixedLength - фиксированная длина ClaString
         * eKind - тип ClaString
         */
        public ClaString(ref uint uAdr, int iFixedLength, EStringKind eKind)
            : this(ref uAdr, iFixedLength, eKind, true)
        {
        }
        /*
         *  ClaString(ref uint uAdr, int iFixedLength, EStringKind eKind, bool bClean)
         *  не очищать переменную при инициализации может потребоваться,
         *  когда переменная создается с помощью OVER и содержит данные, которые не должны затираться
         */
        public unsafe ClaString(ref uint uAdr, int iFixedLength, EStringKind eKind, bool bClean)
        {
            // The string is placed over caller memory only when both a nonzero address and a
            // positive length are given; iFixedLength counts every byte it claims, prefix or
            // terminator included. With length 10 at address A, every kind moves uAdr to A+10, and
            // CSTRING or PSTRING record 9 as their stored size.
            if ((uAdr != 0) && (iFixedLength > 0))
            {
                this.m_eDeposit = EStringDepository.UNSAFESTORE;
                this.m_pUnsafeStore = (byte*)uAdr;

                this.m_eKind = eKind;
                this.m_bFixedLength = true;

                switch (this.m_eKind)
                {
                    case EStringKind.CLASTRING:
                    case EStringKind.ASTRING:
                        this.m_iUnsafeStoreLength = iFixedLength;
                        // Blanking fills all iFixedLength bytes with the encoded space; with
                        // bClean false the bytes already at the address become the initial value.
                        if (bClean)
                        {
                            // The space is encoded through the current ANSI code page and its
                            // first byte is reused for every slot.
                            byte bSpace = GetEncoding().GetBytes(" ")[0];
                            for (int i = 0; i < this.m_iUnsafeStoreLength; i++)
                            {
                                this.m_pUnsafeStore[i] = bSpace;
                            }
                        }
                        uAdr = (uint)(this.m_pUnsafeStore + this.m_iUnsafeStoreLength);

                        break;
                    // CSTRING and PSTRING write 0 to the first byte whatever bClean says, giving
                    // an empty terminated text or a zero length prefix; the other bytes are left
                    // as they are.
                    case EStringKind.CSTRING:
                        this.m_iUnsafeStoreLength = iFixedLength - 1;
                        this.m_pUnsafeStore[0] = (byte)0;
                        uAdr = (uint)(this.m_pUnsafeStore + this.m_iUnsafeStoreLength + 1);
                        break;
                    case EStringKind.PSTRING:
                        this.m_iUnsafeStoreLength = iFixedLength - 1;
                        this.m_pUnsafeStore[0] = (byte)0;
                        uAdr = (uint)(this.m_pUnsafeStore + this.m_iUnsafeStoreLength + 1);
                        break;
                }
            }
            else
            {
                // Reached with a zero address or a non-positive length; uAdr is not advanced here.
                // The text goes into managed chars: an empty string of the kind for a non-positive
                // length, otherwise a space-filled fixed buffer from CreateClaString.
                if (iFixedLength <= 0)
                {
                    this.m_eKind = eKind;

                    this.m_swString = new StringWrapper();

                    switch (this.m_eKind)
                    {
                        case EStringKind.CLASTRING:
                            this.m_swString.m_aChars = new char[0];
                            break;
                        case EStringKind.ASTRING:
                            this.m_swString.m_aChars = new char[0];
                            break;
                        case EStringKind.CSTRING:
                            this.m_swString.m_aChars = new char[] { '\0' };
                            break;
                        case EStringKind.PSTRING:
                            this.m_swString.m_aChars = new char[] { '\0' };
                            break;
                    }
                    return;
                }

                CreateClaString(iFixedLength, eKind);
            }
        }

        /*
         * ClaString(ref uint uAdr, string strInitial, bool bFixedLength, EStringKind eKind)
         * Создание ClaString из адреса uAdr определённой области памяти
         * uAdr - адрес памяти
         * strInitial - значение для записи в ClaString
         * bFixedLength - фиксированная или нефиксированная длина ClaString
         * eKind - тип ClaString
         */
        public unsafe ClaString(ref uint uAdr, string strInitial, bool bFixedLength, EStringKind eKind)
        {
            // Places strInitial in caller memory only for a nonzero address, bFixedLength true and
            // a non-empty string; the store then takes exactly strInitial.Length bytes and uAdr
            // moves that far. Each character is encoded alone and only the first byte of its
            // encoding is kept.
            if (uAdr != 0)
            {
                if (bFixedLength && (strInitial != null) && (strInitial.Length > 0))
                {
                    this.m_eDeposit = EStringDepository.UNSAFESTORE;
                    this.m_pUnsafeStore = (byte*)uAdr;
                    this.m_eKind = eKind;
                    this.m_bFixedLength = true;

                    Encoding oEncoding = ClaString.GetEncoding();

                    switch (this.m_eKind)
                    {
                        case EStringKind.CLASTRING:
                        case EStringKind.ASTRING:
                            this.m_iUnsafeStoreLength = strInitial.Length;
                            for (int i = 0, iLength = strInitial.Length; i < iLength; i++)
                            {
                                this.m_pUnsafeStore[i] = oEncoding.GetBytes(new char[] { strInitial[i] })[0];
                            }
                            uAdr = (uint)(this.m_pUnsafeStore + this.m_iUnsafeStoreLength);
                            break;

                        // The terminator overwrites the last written byte: "abc" writes a, b, c
                        // and then puts 0 at offset 2, leaving a 3-byte buffer whose text reads
                        // "ab".
                        case EStringKind.CSTRING:
                            this.m_iUnsafeStoreLength = strInitial.Length - 1;
                            for (int i = 0, iLength = strInitial.Length; i < iLength; i++)
                            {
                                this.m_pUnsafeStore[i] = oEncoding.GetBytes(new char[] { strInitial[i] })[0];
                            }
                            this.m_pUnsafeStore[this.m_iUnsafeStoreLength] = (byte)0;
                            uAdr = (uint)(this.m_pUnsafeStore + this.m_iUnsafeStoreLength + 1);
                            break;
                        case EStringKind.PSTRING:
                            this.m_iUnsafeStoreLength = strInitial.Length - 1;
                            for (int i = 0, iLength = strInitial.Length - 1; i < iLength; i++)
                            {
                                // For PSTRING, characters are written from offset 1. Only
                                // strInitial.Length - 1 characters fit after the prefix, so the
                                // last character is not written.
                                this.m_pUnsafeStore[1 + i] = oEncoding.GetBytes(new char[] { strInitial[i] })[0];
                            }
                            // The prefix holds the full strInitial.Length, one more than the text
                            // stored after it. GetLength clamps it to buffer size minus one, so
                            // "abc" gives a 3-byte buffer, prefix 3, text "ab" and a Length of 2.
                            this.m_pUnsafeStore[0] = (byte)strInitial.Length;
                            uAdr = (uint)(this.m_pUnsafeStore + this.m_iUnsafeStoreLength + 1);
                            break;
                    }

                    return;
                }
            }

            // Any other case keeps the text in managed chars and leaves uAdr unchanged. The fixed
            // flag is set afterwards because CreateClaString does not set it.
            CreateClaString(strInitial, eKind);
            this.m_bFixedLength = bFixedLength;
        }


        /*
         * ClaString(int iFixedLength, bool bByteArray)
         * Создание ClaString. Не действует на создание из указателя
         * iFixedLength - если больше нуля, то будет создан ClaString фиксированной длины
         * bByteArray - если равно true, то ClaString будет создан из значений Byte[]
         *              в кодировке, зависящей от значения CurrentCulture.
         *              Если равно false, то ClaString будет создан из символов
         */
        public ClaString(int iFixedLength, bool bByteArray)
            : this(iFixedLength, bByteArray, EStringKind.CLASTRING)
        {
        }

        /// <summary>
        /// bByteArray true keeps the text as encoded bytes, false as chars. A non-positive
        /// iFixedLength gives an empty, non-fixed string of the kind; a positive one gives a fixed
        /// buffer of that many slots.
        /// </summary>
        public unsafe ClaString(int iFixedLength, bool bByteArray, EStringKind eKind)
        {
            this.m_eKind = eKind;

            if (bByteArray)
            {
                this.m_eDeposit = EStringDepository.BYTES;
                if (iFixedLength <= 0)
                {
                    this.m_swString = new StringWrapper();

                    switch (this.m_eKind)
                    {
                        case EStringKind.CLASTRING:
                            this.m_swString.m_aBytes = new byte[0];
                            break;
                        case EStringKind.ASTRING:
                            this.m_swString.m_aBytes = new byte[0];
                            break;
                        case EStringKind.CSTRING:
                            this.m_swString.m_aBytes = new byte[] { 0 };
                            break;
                        case EStringKind.PSTRING:
                            this.m_swString.m_aBytes = new byte[] { 0 };
                            break;
                    }
                }
                else
                {
                    this.m_bFixedLength = true;
                    this.m_swString = new StringWrapper();

                    switch (eKind)
                    {
                        case EStringKind.CLASTRING:
                        case EStringKind.ASTRING:
                            Encoding oEncoding = GetEncoding();
                            // Fixed CLASTRING and ASTRING byte buffers are the encoded form of
                            // iFixedLength spaces.
                            this.m_swString.m_aBytes = oEncoding.GetBytes(new string(' ', iFixedLength));
                            break;
                        case EStringKind.CSTRING:
                            // A new byte array is all zeros, so a fixed CSTRING or PSTRING starts
                            // with every slot 0 and a Length of 0.
                            this.m_swString.m_aBytes = new byte[iFixedLength];
                            this.m_swString.m_aBytes[0] = (byte)0;
                            break;
                        case EStringKind.PSTRING:
                            this.m_swString.m_aBytes = new byte[iFixedLength];
                            this.m_swString.m_aBytes[0] = (byte)0;
                            break;
                    }
                }
            }
            else
            {
                // The char branch relies on the default CHARS deposit, since m_eDeposit is not set
                // on this path.
                if (iFixedLength <= 0)
                {
                    this.m_swString = new StringWrapper();

                    switch (this.m_eKind)
                    {
                        case EStringKind.CLASTRING:
                            this.m_swString.m_aChars = new char[0];
                            break;
                        case EStringKind.ASTRING:
                            this.m_swString.m_aChars = new char[0];
                            break;
                        case EStringKind.CSTRING:
                            this.m_swString.m_aChars = new char[] { '\0' };
                            break;
                        case EStringKind.PSTRING:
                            this.m_swString.m_aChars = new char[] { '\0' };
                            break;
                    }
                }
                else
                {
                    CreateClaString(iFixedLength, eKind);
                }
            }
        }

        /*
         * ClaString(string strInitial)
         * strInitial - значение для записи в ClaString
         */
        public ClaString(string strInitial)
            : this(strInitial, EStringKind.CLASTRING)
        {
        }

        /// <summary>
        /// Lays the text out through CreateClaString, which sets NULL mode for a null strInitial;
        /// the result is not fixed-length, as m_bFixedLength keeps its default.
        /// </summary>
        public unsafe ClaString(string strInitial, EStringKind eKind)
        {
            CreateClaString(strInitial, eKind);
        }

        /*
         * ClaString(ClaString original)
         * Создание ClaString как копии другой ClaString
         * original - копируемая ClaString
         */
        public ClaString(ClaString original)
            : this(original.ToString(), original.m_bFixedLength, original.Kind)
        {
            // The chained constructor rebuilds the layout from the source's visible text, so a
            // PSTRING copy gets a fresh prefix, a CSTRING copy a fresh terminator, and a slice's
            // copy becomes a whole string. A fixed CSTRING of 10 slots holding "ab" is copied as a
            // 3-slot buffer that is still flagged fixed. A null source makes ToString throw
            // NullReferenceException, and a copy of a string over raw memory becomes a char string
            // that no longer reads that memory.
            if (original.m_eDeposit == EStringDepository.UNSAFESTORE)
            {
                this.m_eDeposit = EStringDepository.CHARS;
            }
            else
            {
                this.m_eDeposit = original.m_eDeposit;
                if (this.m_eDeposit == EStringDepository.BYTES)
                {
                    // A byte-kept source gets the rebuilt chars encoded into a new byte array;
                    // m_aChars stays alongside, but with m_eDeposit set to BYTES the members here
                    // read the bytes.
                    this.m_swString.m_aBytes = GetEncoding().GetBytes(this.m_swString.m_aChars);
                }
            }
            
        }

        /// <summary>
        /// Returns a ClaString made by the copy constructor, which builds its own new wrapper and
        /// arrays rather than sharing the source's.
        /// </summary>
        public object Clone()
        {
            return new ClaString(this);
        }

        /// <summary>
        /// Makes a fixed char buffer of exactly iFixedLength slots filled with spaces; for CSTRING
        /// slot 0 becomes the terminator and for PSTRING a zero length prefix, so Length starts at
        /// 0 while the buffer keeps its full size. Every caller here passes a positive length; with
        /// 0 the write to slot 0 would throw for CSTRING and PSTRING.
        /// </summary>
        private void CreateClaString(int iFixedLength, EStringKind eKind)
        {
            this.m_eKind = eKind;
            this.m_bFixedLength = true;

            this.m_swString = new StringWrapper();
            this.m_swString.m_aChars = new char[iFixedLength];

            switch (eKind)
            {
                case EStringKind.CLASTRING:
                case EStringKind.ASTRING:

                    for (int i = 0; i < iFixedLength; i++)
                    {
                        this.m_swString.m_aChars[i] = ' ';
                    }

                    break;
                case EStringKind.CSTRING:

                    for (int i = 0; i < iFixedLength; i++)
                    {
                        this.m_swString.m_aChars[i] = ' ';
                    }
                    this.m_swString.m_aChars[0] = '\0';

                    break;
                case EStringKind.PSTRING:

                    for (int i = 0; i < iFixedLength; i++)
                    {
                        this.m_swString.m_aChars[i] = ' ';
                    }
                    this.m_swString.m_aChars[0] = '\0';

                    break;
            }
        }

        /// <summary>
        /// Lays out strInitial for the kind in a new wrapper, replacing any wrapper the caller
        /// made, and leaves m_bFixedLength and m_eDeposit unchanged. The array is exactly as long
        /// as the kind needs: the text, the text plus '\0', or a prefix char plus the text.
        /// </summary>
        private void CreateClaString(string strInitial, EStringKind eKind)
        {
            this.m_eKind = eKind;
            this.m_swString = new StringWrapper();

            if (strInitial != null)
            {
                switch (this.m_eKind)
                {
                    case EStringKind.CLASTRING:
                    case EStringKind.ASTRING:
                        this.m_swString.m_aChars = strInitial.ToCharArray();
                        break;
                    case EStringKind.CSTRING:
                        this.m_swString.m_aChars = (strInitial + '\0').ToCharArray();
                        break;
                    case EStringKind.PSTRING:
                        Encoding oEncoding = ClaString.GetEncoding();
                        // The length becomes a char by decoding it as a single byte in the ANSI
                        // code page, so GetLength can re-encode slot 0 to recover the number:
                        // "abc" gets a prefix char decoded from byte 3 and a 4-char array.
                        char cFirstChar = oEncoding.GetChars(new byte[] { (byte)strInitial.Length })[0];
                        this.m_swString.m_aChars = (cFirstChar.ToString() + strInitial).ToCharArray();
                        break;
                }
            }
            else
            {
                switch (this.m_eKind)
                {
                    case EStringKind.CLASTRING:
                        this.m_swString.m_aChars = new char[0];
                        break;
                    case EStringKind.ASTRING:
                        this.m_swString.m_aChars = new char[0];
                        break;
                    case EStringKind.CSTRING:
                        this.m_swString.m_aChars = new char[] { '\0' };
                        break;
                    case EStringKind.PSTRING:
                        this.m_swString.m_aChars = new char[] { '\0' };
                        break;
                }

                // A null strInitial still gets the kind's empty layout, but NULL mode makes
                // Length, ToString and GetBytes throw and the implicit string conversion return
                // null.
                this.m_eMode = EStringMode.NULL;
            }
        }

        /*
         * ClaString(string strInitial, bool bFixedLength)
         * Создание ClaString фиксированной или нефиксированной длины
         * strInitial - значение для записи в ClaString
         */
        public ClaString(string strInitial, bool bFixedLength)
            : this(strInitial, bFixedLength, EStringKind.CLASTRING)
        {
        }

        /// <summary>
        /// Same layout as the two-argument constructor; only the fixed flag is added, after
        /// CreateClaString, since that method does not touch it.
        /// </summary>
        public ClaString(string strInitial, bool bFixedLength, EStringKind eKind)
            : this(strInitial, eKind)
        {
            this.m_bFixedLength = bFixedLength;
        }

        /*
         * ClaString(string strInitial, int iFixedLength)
         * Создание фиксированного ClaString длины iFixedLength
         * strInitial - значение для записи в ClaString
         * iFixedLength - длина ClaString
         */
        public ClaString(string strInitial, int iFixedLength)
            : this(strInitial, iFixedLength, EStringKind.CLASTRING)
        {
        }

        /// <summary>
        /// With a positive iFixedLength the buffer ends up exactly iFixedLength slots long, padded
        /// with spaces or cut; a non-positive one keeps strInitial as it is and the string is not
        /// fixed.
        /// </summary>
        public unsafe ClaString(string strInitial, int iFixedLength, EStringKind eKind)
        {
            if (iFixedLength > 0)
            {
                this.m_eKind = eKind;
                this.m_swString = new StringWrapper();

                this.m_bFixedLength = true;

                if (strInitial != null)
                {
                    if (iFixedLength > strInitial.Length)
                    {
                        if (this.m_eKind == EStringKind.CSTRING)
                        {
                            // CSTRING pads the text to iFixedLength - 1 so that CreateClaString's
                            // terminator makes iFixedLength slots, then writes another '\0' right
                            // after the real text: "ab" with 5 gives a, b, '\0', space, '\0' and a
                            // Length of 2.
                            CreateClaString(strInitial.PadRight(iFixedLength - 1), eKind);
                            this.m_swString.m_aChars[strInitial.Length] = '\0';
                        }
                        else
                        {
                            if (this.m_eKind == EStringKind.PSTRING)
                            {
                                // PSTRING pads to iFixedLength - 1 and CreateClaString adds a
                                // prefix for the padded length, which is then replaced by the real
                                // length: "ab" with 5 gives a prefix for 2 followed by "ab" and
                                // two spaces.
                                CreateClaString(strInitial.PadRight(iFixedLength - 1), eKind);
                                this.m_swString.m_aChars[0] = ClaString.GetEncoding().GetChars(new byte[] { (byte)strInitial.Length })[0];
                            }
                            else
                            {
                                CreateClaString(strInitial.PadRight(iFixedLength), eKind);
                            }
                        }
                    }
                    else
                    {
                        // A text at least iFixedLength long is cut. CSTRING and PSTRING keep one
                        // slot fewer for the terminator or prefix, so "hello" with 3 keeps "he",
                        // while other kinds keep "hel".
                        if ((this.m_eKind == EStringKind.CSTRING) || (this.m_eKind == EStringKind.PSTRING))
                        {
                            CreateClaString(strInitial.Substring(0, iFixedLength - 1), eKind);
                        }
                        else
                        {
                            CreateClaString(strInitial.Substring(0, iFixedLength), eKind);
                        }
                    }
                }
                else
                {
                    // A null text gives a blank fixed buffer of the full size in NULL mode;
                    // CreateClaString(int) leaves the mode alone, so it is set here.
                    CreateClaString(iFixedLength, eKind);
                    this.m_eMode = EStringMode.NULL;
                }
            }
            else
            {
                CreateClaString(strInitial, eKind);
            }
        }

        //  Конструктор создает новый класс-обертку, ссылающийся на входящий класс-обертку, а не на его строку
        protected unsafe ClaString(StringWrapper swStringForSlice, int iIndexBegin, int iIndexEnd, EStringDepository eDeposit)
        {
            // No kind is set, so a slice reads as CLASTRING. The fixed flag makes SetLength
            // unreachable through the Length setter, and the bounds are not checked here.
            m_eMode = EStringMode.SLICE;
            m_swString = swStringForSlice;
            m_iIndexBegin = iIndexBegin;
            m_iIndexEnd = iIndexEnd;
            m_eDeposit = eDeposit;
            m_bFixedLength = true;
        }

        public ClaString(byte[] aBytes)
            : this(aBytes, EStringKind.CLASTRING)
        {
        }

        /// <summary>
        /// Copies aBytes into a new array, so later changes to the caller's array do not reach the
        /// string. A null array gives an empty byte array in NULL mode.
        /// </summary>
        public unsafe ClaString(byte[] aBytes, EStringKind eKind)
        {
            this.m_swString = new StringWrapper();
            this.m_swString.m_aBytes = new byte[aBytes != null ? aBytes.Length : 0];
            this.m_eDeposit = EStringDepository.BYTES;
            this.m_eKind = eKind;
            if (aBytes == null)
            {
                this.m_eMode = EStringMode.NULL;
            }
            else
            {
                Array.Copy(aBytes, this.m_swString.m_aBytes, aBytes.Length);
            }
        }

        /// <summary>
        /// Copies iLength bytes starting at iIndexBegin into a new array; the kind stays the
        /// default CLASTRING. A null source still allocates iLength zero bytes and sets NULL mode.
        /// </summary>
        protected unsafe ClaString(byte[] aBytes, int iIndexBegin, int iLength)
        {
            this.m_swString = new StringWrapper();
            this.m_swString.m_aBytes = new byte[iLength];
            this.m_eDeposit = EStringDepository.BYTES;

            if (aBytes == null)
            {
                this.m_eMode = EStringMode.NULL;
            }
            else
            {
                Array.Copy(aBytes, iIndexBegin, this.m_swString.m_aBytes, 0, iLength);
            }
        }

        /// <summary>
        /// Char counterpart of the byte-range constructor; it relies on the default CHARS deposit
        /// and CLASTRING kind.
        /// </summary>
        protected unsafe ClaString(char[] aChars, int iIndexBegin, int iLength)
        {
            this.m_swString = new StringWrapper();
            this.m_swString.m_aChars = new char[iLength];

            if (aChars == null)
            {
                this.m_eMode = EStringMode.NULL;
            }
            else
            {
                Array.Copy(aChars, iIndexBegin, this.m_swString.m_aChars, 0, iLength);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Text length, not buffer size: for CSTRING it stops at the terminator and for PSTRING it
        /// leaves out the prefix, while GetBufferSize counts every slot.
        /// </summary>
        public int Length
        {
            get
            {
                switch (this.m_eMode)
                {
                    case EStringMode.NULL:
                        throw new NullReferenceException();
                    case EStringMode.SLICE:
                        return m_iIndexEnd - m_iIndexBegin;
                    case EStringMode.STRING:
                        return GetLength();
                    default:
                        return -1;
                }
            }
            set
            {
                // Only a whole STRING-mode value can change length; a slice throws SystemException
                // because it views another string's buffer.
                switch (this.m_eMode)
                {
                    case EStringMode.NULL:
                        throw new NullReferenceException();
                    case EStringMode.SLICE:
                        throw new SystemException("Cannot set length to 'Clarion.ClaString' because it is a slice of Clarion's string");
                    case EStringMode.STRING:
                        SetLength(value);
                        break;
                }
            }
        }

        /// <summary>
        /// Changes the text length in place by kind. CLASTRING and ASTRING resize non-fixed arrays;
        /// CSTRING can only shorten, by moving the terminator; PSTRING rewrites the prefix and
        /// grows the buffer only when not fixed. A negative value throws, and an unchanged one
        /// returns at once.
        /// </summary>
        private unsafe void SetLength(int iValue)
        {
            if (iValue < 0)
            {
                throw new SystemException("Cannot set length of less zero");
            }

            if (iValue == this.Length)
            {
                return;
            }

            switch (this.m_eKind)
            {
                case EStringKind.CLASTRING:
                case EStringKind.ASTRING:
                    if (m_bFixedLength)
                    {
                        throw new SystemException("Cannot set length to 'Clarion.ClaString' because it has a fixed size.");
                    }

                    switch (this.m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                            if (iValue > this.m_swString.m_aChars.Length)
                            {
                                char[] aChars = new char[iValue];

                                this.m_swString.m_aChars.CopyTo(aChars, 0);
                                // Growing keeps the old chars and fills the new tail with spaces,
                                // so "ab" set to 4 becomes "ab" plus two spaces; shrinking keeps
                                // the first iValue chars.
                                char[] aSrcChars = new string(' ', iValue - this.m_swString.m_aChars.Length).ToCharArray();
                                Array.Copy(aSrcChars, 0, aChars, this.m_swString.m_aChars.Length, iValue - this.m_swString.m_aChars.Length);

                                this.m_swString.m_aChars = aChars;
                            }
                            else
                            {
                                if (iValue < this.m_swString.m_aChars.Length)
                                {
                                    char[] aChars = new char[iValue];

                                    Array.Copy(this.m_swString.m_aChars, aChars, iValue);

                                    this.m_swString.m_aChars = aChars;
                                }
                            }
                            break;
                        case EStringDepository.BYTES:
                            if (iValue > this.m_swString.m_aBytes.Length)
                            {
                                Encoding oEncoding = GetEncoding();
                                byte[] aBytes = new byte[iValue];
                                this.m_swString.m_aBytes.CopyTo(aBytes, 0);
                                // The byte store pads with encoded spaces in the same way.
                                Array.Copy(oEncoding.GetBytes(new string(' ', iValue - this.m_swString.m_aBytes.Length)), 0, aBytes, this.m_swString.m_aBytes.Length, iValue - this.m_swString.m_aBytes.Length);
                                this.m_swString.m_aBytes = aBytes;
                            }
                            else
                            {
                                if (iValue < this.m_swString.m_aBytes.Length)
                                {
                                    byte[] aBytes = new byte[iValue];

                                    Array.Copy(this.m_swString.m_aBytes, aBytes, iValue);

                                    this.m_swString.m_aBytes = aBytes;
                                }
                            }
                            break;
                        case EStringDepository.UNSAFESTORE:
                            // Over raw memory only the recorded size changes; no bytes are written
                            // or cleared.
                            this.m_iUnsafeStoreLength = iValue;
                            break;
                    }

                    break;
                case EStringKind.CSTRING:
                    // CSTRING never grows here, fixed or not. Shortening writes '\0' at the new
                    // length, so "hello" set to 2 reads "he" and the rest stays in the buffer
                    // behind the terminator.
                    int iLenght = GetLength();
                    if (iValue > iLenght)
                    {
                        throw new Exception("Cannot set length to 'CSTRING' because this length is greater than current length.");
                    }

                    if (iValue < iLenght)
                    {
                        switch (this.m_eDeposit)
                        {
                            case EStringDepository.CHARS:
                                this.m_swString.m_aChars[iValue] = '\0';
                                break;
                            case EStringDepository.BYTES:
                                this.m_swString.m_aBytes[iValue] = 0;
                                break;
                            case EStringDepository.UNSAFESTORE:
                                this.m_pUnsafeStore[iValue] = (byte)0;
                                break;
                        }
                    }
                    break;
                case EStringKind.PSTRING:
                    int iStringLength = GetLength();
                    int iBufferSize = GetBufferSize();
                    // iBufferSize counts the prefix slot, so a fixed PSTRING of 10 slots accepts
                    // lengths 0 to 9 and throws for 10 or more.
                    if (this.m_bFixedLength && iValue >= iBufferSize)
                    {
                        throw new Exception("Cannot set length to 'PSTRING' because this length is greater than fixed-length.");
                    }

                    // Within the buffer only the prefix changes; slots between the old and new
                    // length keep whatever chars they already hold.
                    if (iValue < iBufferSize)
                    {
                        switch (this.m_eDeposit)
                        {
                            case EStringDepository.CHARS:
                                // The char store keeps the prefix as the char decoded from that
                                // byte, the same form CreateClaString writes and GetLength reads
                                // back.
                                this.m_swString.m_aChars[0] = ClaString.GetEncoding().GetChars(new byte[] { (byte)iValue })[0];
                                break;
                            case EStringDepository.BYTES:
                                this.m_swString.m_aBytes[0] = (byte)iValue;
                                break;
                            case EStringDepository.UNSAFESTORE:
                                this.m_pUnsafeStore[0] = (byte) iValue;
                                break;
                        }
                    }
                    else
                    {
                        // A non-fixed PSTRING grows to the new length plus one prefix slot,
                        // padding with spaces, and the prefix is set to the new length.
                        int iNewBufferSize = iValue + 1;

                        switch (this.m_eDeposit)
                        {
                            case EStringDepository.CHARS:
                                char[] aChars = new char[iNewBufferSize];
                                this.m_swString.m_aChars.CopyTo(aChars, 0);
                                char[] aSrcChars = new string(' ', iNewBufferSize - this.m_swString.m_aChars.Length).ToCharArray();
                                Array.Copy(aSrcChars, 0, aChars, this.m_swString.m_aChars.Length, iNewBufferSize - this.m_swString.m_aChars.Length);
                                this.m_swString.m_aChars = aChars;
                                this.m_swString.m_aChars[0] = ClaString.GetEncoding().GetChars(new byte[] { (byte)iValue })[0];
                                break;
                            case EStringDepository.BYTES:
                                Encoding oEncoding = GetEncoding();
                                byte[] aBytes = new byte[iNewBufferSize];
                                this.m_swString.m_aBytes.CopyTo(aBytes, 0);
                                Array.Copy(oEncoding.GetBytes(new string(' ', iNewBufferSize - this.m_swString.m_aBytes.Length)), 0, aBytes, this.m_swString.m_aBytes.Length, iNewBufferSize - this.m_swString.m_aBytes.Length);
                                this.m_swString.m_aBytes = aBytes;
                                this.m_swString.m_aBytes[0] = (byte)iValue;
                                break;
                            // Over raw memory only the recorded size and the prefix byte change;
                            // GetBufferSize then reports iValue + 1.
                            case EStringDepository.UNSAFESTORE:
                                this.m_iUnsafeStoreLength = iValue;
                                this.m_pUnsafeStore[0] = (byte) iValue;
                                break;
                        }
                    }
                    break;
            };
        }

        /// <summary>
        /// Computes the text length from the stored data. CLASTRING and ASTRING use the whole array
        /// or the recorded size. CSTRING finds the first '\0' within the buffer and PSTRING reads
        /// the prefix; both clamp to buffer size minus one. Kinds outside these four give -1.
        /// </summary>
        private unsafe int GetLength()
        {
            switch (this.m_eKind)
            {
                case EStringKind.CLASTRING:
                case EStringKind.ASTRING:
                    switch (this.m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                            return this.m_swString.m_aChars.Length;
                        case EStringDepository.BYTES:
                            return this.m_swString.m_aBytes.Length;
                        case EStringDepository.UNSAFESTORE:
                            return this.m_iUnsafeStoreLength;
                    }
                    break;
                case EStringKind.CSTRING:
                    int iTargetIndex = -1;
                    //  Размер буфера ClaString
                    int iBufferSize = GetBufferSize();
                    switch (this.m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                            // The byte store is decoded whole and the chars searched, while raw
                            // memory is scanned byte by byte over GetBufferSize bytes, the
                            // terminator slot included.
                            iTargetIndex = new string(this.m_swString.m_aChars).IndexOf('\0');
                            break;
                        case EStringDepository.BYTES:
                            iTargetIndex = new string(GetEncoding().GetChars(this.m_swString.m_aBytes)).IndexOf('\0');
                            break;
                        case EStringDepository.UNSAFESTORE:
                            for (int i = 0; i < iBufferSize; i++)
                            {
                                if (this.m_pUnsafeStore[i] == 0)
                                {
                                    iTargetIndex = i;
                                    break;
                                }
                            }
                            break;
                    }
                    // No terminator inside the buffer means the text fills all but the last slot:
                    // a 5-slot buffer holding "abcde" reads as length 4.
                    if ((iTargetIndex < 0) || (iTargetIndex >= iBufferSize))
                    {
                        return iBufferSize - 1;
                    }
                    return iTargetIndex;
                case EStringKind.PSTRING:
                    int iLength = -1;
                    int iSize = GetBufferSize();
                    switch (this.m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                            // The char store re-encodes the whole array and takes the first byte,
                            // undoing the decoding used when the prefix was written.
                            iLength = GetEncoding().GetBytes(this.m_swString.m_aChars)[0];
                            break;
                        case EStringDepository.BYTES:
                            iLength = this.m_swString.m_aBytes[0];
                            break;
                        case EStringDepository.UNSAFESTORE:
                            iLength = this.m_pUnsafeStore[0];
                            break;
                    }
                    // A prefix that does not fit is clamped: a 3-slot buffer with prefix 3 reads
                    // as length 2.
                    if ((iLength < 0) || (iLength >= iSize))
                    {
                        return iSize - 1;
                    }
                    return iLength;
            }
            return -1;
        }

        /// <summary>
        /// True for both stores that hold encoded bytes rather than chars.
        /// </summary>
        public bool IsBytesDeposit()
        {
            return m_eDeposit == EStringDepository.BYTES || m_eDeposit == EStringDepository.UNSAFESTORE;
        }

        /// <summary>
        /// Chosen from the current culture on each call, so bytes written under one culture are
        /// decoded with whatever culture is current when they are read.
        /// </summary>
        public static Encoding GetEncoding()
        {
            return Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
        }

        /// <summary>
        /// Counts every storage slot, a CSTRING terminator and PSTRING prefix included: the managed
        /// array length, or for raw memory the recorded size plus one for those two kinds. A slice
        /// reports its range, a null value throws, and cases with no match give 0.
        /// </summary>
        public int GetBufferSize()
        {
            switch (this.m_eMode)
            {
                case EStringMode.STRING:
                    switch (this.m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                            return this.m_swString.m_aChars.Length;
                        case EStringDepository.BYTES:
                            return this.m_swString.m_aBytes.Length;
                        case EStringDepository.UNSAFESTORE:
                            switch (this.m_eKind)
                            {
                                case EStringKind.CLASTRING:
                                case EStringKind.ASTRING:
                                    return this.m_iUnsafeStoreLength;
                                case EStringKind.CSTRING:
                                    return this.m_iUnsafeStoreLength + 1;
                                case EStringKind.PSTRING:
                                    return this.m_iUnsafeStoreLength + 1;
                            }
                            break;
                    }
                    break;
                case EStringMode.SLICE:
                    return m_iIndexEnd - m_iIndexBegin;
                case EStringMode.NULL:
                    throw new NullReferenceException();
            }
            return 0;
        }

        public EStringKind Kind
        {
            get
            {
                return this.m_eKind;
            }
        }

        /// <summary>
        /// For a whole byte-stored string this returns the internal array itself, not a copy, so
        /// writing into it changes the string. Slices throw InvalidOperationException, and every
        /// other case gets the new array from GetBytes.
        /// </summary>
        public byte[] GetRecordBytes()
        {
            if (this.m_eMode == EStringMode.STRING && this.m_eDeposit == EStringDepository.BYTES)
            {
                return this.m_swString.m_aBytes;
            }
            else if (m_eMode == EStringMode.SLICE)
            {
                throw new InvalidOperationException();
            }
            return GetBytes();
        }

        /// <summary>
        /// Writes chars to pBuffer without a terminator or bounds check, so the caller must provide
        /// room. A whole string writes its entire store, including any CSTRING terminator and
        /// padding and the PSTRING prefix; a slice writes only its range of the shared array.
        /// </summary>
        public unsafe void CopyToBuffer(char* pBuffer)
        {
            char[] aChars = null;

            // The store is turned into chars before the mode is checked; byte and raw stores are
            // decoded with GetEncoding, and for raw memory GetBytes already throws on a null
            // value.
            switch (m_eDeposit)
            {
                case EStringDepository.CHARS:
                    aChars = this.m_swString.m_aChars;
                    break;
                case EStringDepository.BYTES:
                    Encoding oEncoding = GetEncoding();
                    aChars = oEncoding.GetChars(this.m_swString.m_aBytes);
                    break;
                case EStringDepository.UNSAFESTORE:
                    aChars = GetEncoding().GetChars(GetBytes());
                    break;
            }

            switch (this.m_eMode)
            {
                case ClaString.EStringMode.NULL:
                    throw new NullReferenceException();
                case ClaString.EStringMode.STRING:
                    char* pStringBuffer = pBuffer;
                    for (int i = 0; i < aChars.Length; )
                    {
                        *pStringBuffer = aChars[i++];
                        pStringBuffer++;
                    }
                    break;
                case ClaString.EStringMode.SLICE:
                    char* pSliceBuffer = pBuffer;
                    for (int i = m_iIndexBegin; i < m_iIndexEnd; )
                    {
                        *pSliceBuffer = aChars[i++];
                        pSliceBuffer++;
                    }
                    break;
            }
        }

        /// <summary>
        /// Every array it returns is new, so changing it does not affect the string. Chars are
        /// encoded with oEncoding, including a CSTRING terminator and PSTRING prefix; byte and raw
        /// stores are copied as they are and oEncoding is not used. A slice encodes or copies only
        /// its range.
        /// </summary>
        public unsafe byte[] GetBytes(Encoding oEncoding)
        {
            if (this.m_eMode == EStringMode.NULL)
            {
                throw new NullReferenceException();
            }

            if (this.m_eMode == EStringMode.STRING)
            {
                switch (this.m_eDeposit)
                {
                    case EStringDepository.CHARS:
                        return oEncoding.GetBytes(this.m_swString.m_aChars);
                    case EStringDepository.BYTES:
                        byte[] aBytes = new byte[this.m_swString.m_aBytes.Length];
                        this.m_swString.m_aBytes.CopyTo(aBytes, 0);
                        return aBytes;
                    case EStringDepository.UNSAFESTORE:
                        // return bytes from unsafe store
                        byte[] aUnsafeBytes = null;
                        // Raw memory is copied for its full buffer size: the recorded size, plus
                        // one for the CSTRING terminator or PSTRING prefix.
                        int iLength = -1;
                        switch (this.m_eKind)
                        {
                            case EStringKind.CLASTRING:
                            case EStringKind.ASTRING:
                                iLength = this.m_iUnsafeStoreLength;
                                break;
                            case EStringKind.CSTRING:
                                iLength = this.m_iUnsafeStoreLength + 1;
                                break;
                            case EStringKind.PSTRING:
                                iLength = this.m_iUnsafeStoreLength + 1;
                                break;
                        }

                        aUnsafeBytes = new byte[iLength];
                        Marshal.Copy(new System.IntPtr((void*)this.m_pUnsafeStore), aUnsafeBytes, 0, iLength);
                        return aUnsafeBytes;
                }
            }
            else
            {
                if (this.m_eMode == EStringMode.SLICE)
                {
                    switch (this.m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                            return oEncoding.GetBytes(this.m_swString.m_aChars, this.m_iIndexBegin, this.m_iIndexEnd - this.m_iIndexBegin);
                        case EStringDepository.BYTES:
                            byte[] aBytes = new byte[this.m_iIndexEnd - this.m_iIndexBegin];
                            Array.Copy(this.m_swString.m_aBytes, this.m_iIndexBegin, aBytes, 0, this.m_iIndexEnd - this.m_iIndexBegin);
                            return aBytes;
                    }
                }
            }

            // Reached by a slice over raw memory and by store values with no case, which get null
            // rather than an exception.
            return null;
        }

        /// <summary>
        /// Same as GetBytes(Encoding) with the current ANSI code page.
        /// </summary>
        public byte[] GetBytes()
        {
            return GetBytes(GetEncoding());
        }

        /// <summary>
        /// Gives the raw address only for strings placed over caller memory; managed stores return
        /// the null the field starts with.
        /// </summary>
        public unsafe byte* GetUnsafeStore()
        {
            return this.m_pUnsafeStore;
        }
        #endregion

        #region Operators
        /// <summary>
        /// Maps both a null reference and a NULL-mode value to a null string, where ToString would
        /// throw for the latter.
        /// </summary>
        public static implicit operator string(ClaString strClarionString)
        {
            if ((strClarionString == null) || (strClarionString.m_eMode == EStringMode.NULL))
            {
                return null;
            }

            return strClarionString.ToString();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the visible text only: for CSTRING up to the terminator, for PSTRING the prefix
        /// length of chars from slot 1. Byte and raw stores are decoded with GetEncoding; a NULL
        /// value throws NullReferenceException.
        /// </summary>
        public unsafe override string ToString()
        {
            switch (m_eMode)
            {
                case EStringMode.STRING:
                    // Length already applies the terminator search or prefix clamp, so it is also
                    // the count of chars to read.
                    int iLength = this.Length;
                    if (iLength == 0)
                    {
                        return String.Empty;
                    }

                    int iIndexBegin;
                    // Slot 0 of a PSTRING is the prefix, so the text starts at 1: prefix 2
                    // followed by "ab" returns "ab".
                    if (m_eKind == EStringKind.PSTRING)
                    {
                        iIndexBegin = 1;
                    }
                    else
                    {
                        iIndexBegin = 0;
                    }

                    switch (this.m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                            return new string(this.m_swString.m_aChars, iIndexBegin, iLength);
                        case EStringDepository.BYTES:
                            Encoding oEncoding = GetEncoding();
                            return oEncoding.GetString(this.m_swString.m_aBytes, iIndexBegin, iLength);
                        case EStringDepository.UNSAFESTORE:
                            return new string((sbyte*)m_pUnsafeStore, iIndexBegin, iLength, GetEncoding());
                    }
                    break;
                // A slice decodes or copies only its own range of the shared array; no prefix is
                // skipped even when the viewed string is a PSTRING, and a slice over raw memory
                // falls through to null.
                case EStringMode.SLICE:
                    switch (this.m_eDeposit)
                    {
                        case EStringDepository.CHARS:
                            return new string(this.m_swString.m_aChars, this.m_iIndexBegin, this.m_iIndexEnd - this.m_iIndexBegin);
                        case EStringDepository.BYTES:
                            Encoding oEncoding = GetEncoding();
                            return oEncoding.GetString(this.m_swString.m_aBytes, this.m_iIndexBegin, this.m_iIndexEnd - this.m_iIndexBegin);
                    }
                    break;
                case EStringMode.NULL:
                    throw new NullReferenceException();
            }
            return null;
        }

        /// <summary>
        /// Passes the whole array and the current ANSI encoding to the three-argument overload; a
        /// null array throws NullReferenceException when its length is read.
        /// </summary>
        public void AssignString(byte[] aRValue)
        {
            AssignString(aRValue, aRValue.Length, GetEncoding());
        }
        #endregion
    }
}
