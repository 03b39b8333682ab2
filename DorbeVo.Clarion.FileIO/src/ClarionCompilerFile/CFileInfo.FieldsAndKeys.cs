using System;
using System.Collections;
using Clarion;

namespace ClarionCompilerFile
{
    /// <summary>
    /// Field and key records of the file descriptor. Every position is a byte offset from the
    /// start of the record it belongs to.
    /// </summary>
    public partial class CFileInfo
    {
        // key attribute bits
        public const int KEY_DUP = 0x01;
        public const int KEY_OPT = 0x02;
        public const int KEY_NOCASE = 0x04;
        public const int KEY_PRIMARY = 0x10;
        public const int KEY_INDEX = 0x20;

        /// <summary>
        /// Writes one key record: names, attributes and the component field numbers. A descending
        /// component is stored as the negative field number.
        /// </summary>
        private unsafe sbyte* NewRtlKey(sbyte* p, IASTFileKey pKey, string sPre)
        {
            // The fixed RtlKey comes first and its strings and components follow it. Each offset
            // member is measured from pRtlKey, not stored as a pointer.
            RtlKey* pRtlKey = (RtlKey*)p;
            p += sizeof(RtlKey);
            // Zeroing first leaves every attribute bit clear until it is set below.
            mem.set(pRtlKey, 0, (uint)sizeof(RtlKey));

            // sPhysicalName is always set; a key without a name gets an empty string there.
            if (pKey.GetName() != null)
            {
                pRtlKey->sPhysicalName = (uint)(p - (sbyte*)pRtlKey);
                p = StrCopy(p, pKey.GetName());
            }
            else
            {
                pRtlKey->sPhysicalName = (uint)(p - (sbyte*)pRtlKey);
                p = StrCopy(p, string.Empty);
            }
            pRtlKey->sLabelName = (uint)(p - (sbyte*)pRtlKey);
            p = StrCopy(p, PreLabel(sPre, pKey.GetLabel()));

            if (pKey.IsDup())
                pRtlKey->nAttributes |= KEY_DUP;
            if (pKey.IsOpt())
                pRtlKey->nAttributes |= KEY_OPT;
            if (pKey.IsSortNoCase())
                pRtlKey->nAttributes |= KEY_NOCASE;
            if (pKey.IsPrimary())
                pRtlKey->nAttributes |= KEY_PRIMARY;
            if (pKey.IsIndex())
                pRtlKey->nAttributes |= KEY_INDEX;

            int[] arrFields = pKey.GetFields();
            bool[] arrDesc = pKey.GetSortOrderDesc();
            int n = arrFields == null ? 0 : arrFields.Length;
            // nCompNum is a byte, so a key must have at most 255 components to match the ints
            // written below.
            pRtlKey->nCompNum = (byte)n;
            pRtlKey->Comps = (uint)(p - (sbyte*)pRtlKey);
            for (int i = 0; i < n; i++)
            {
                // A missing or short sort-order array means ascending. For example, fields {3,5}
                // with desc {false,true} are stored as 3, -5. Field 0 cannot be marked descending,
                // because -0 is 0.
                bool bDesc = arrDesc != null && i < arrDesc.Length && arrDesc[i];
                ((int*)p)[i] = bDesc ? -arrFields[i] : arrFields[i];
            }
            p += sizeof(int) * n;
            return p;
        }

        /// <summary>
        /// Writes the record of one field, and for a GROUP the records of its members after it.
        /// Strings and decimals carry their length (and picture or places); a DATE_TIME is kept as
        /// 8 bytes.
        /// </summary>
        private unsafe sbyte* NewRtlField(sbyte* p, IASTFileField pField, RtlField* pParent, string sPre)
        {
            RtlField* pRtl = (RtlField*)p;
            eClaType type = ToClaType(pField.GetType());
            string sPict = null;
            int nStruct;

            // The size of the fixed part depends on the type. The type-specific structs are cast
            // from pRtl, so they share the RtlField header.
            switch (type)
            {
                case eClaType.TYP_GROUP:
                    nStruct = sizeof(RtlGroup);
                    break;
                case eClaType.TYP_STRING:
                case eClaType.TYP_CSTRING:
                case eClaType.TYP_PSTRING:
                case eClaType.TYP_ASTRING:
                case eClaType.TYP_DATE_TIME:
                    nStruct = sizeof(RtlString);
                    break;
                case eClaType.TYP_DECIMAL:
                case eClaType.TYP_PDECIMAL:
                    nStruct = sizeof(RtlDecimal);
                    break;
                default:
                    nStruct = sizeof(RtlField);
                    break;
            }
            // The whole fixed part is zeroed, so sLabel, sName, Dim and sStrPic stay 0 when
            // nothing is written for them.
            mem.set(pRtl, 0, (uint)nStruct);
            p += nStruct;

            pRtl->Type = type;
            pRtl->Offset = pField.GetRtlOffset();
            if (pField.GetLabel() != null)
            {
                pRtl->sLabel = (uint)(p - (sbyte*)pRtl);
                p = StrCopy(p, PreLabel(sPre, pField.GetLabel()));
            }
            if (pField.GetName() != null)
            {
                pRtl->sName = (uint)(p - (sbyte*)pRtl);
                p = StrCopy(p, pField.GetName());
            }
            int[] arrDims = pField.GetDim();
            if (arrDims != null && arrDims.Length > 0)
            {
                pRtl->DimSize = arrDims.Length;
                pRtl->Dim = (uint)(p - (sbyte*)pRtl);
                for (int i = 0; i < arrDims.Length; i++)
                    ((int*)p)[i] = arrDims[i];
                p += sizeof(int) * arrDims.Length;
            }

            // Type-specific data follows the label, name and dimensions.
            switch (type)
            {
                case eClaType.TYP_GROUP:
                    RtlGroup* pGroup = (RtlGroup*)pRtl;
                    ICollection arrFields = pField.GetFields();
                    pGroup->nFieldNum = arrFields == null ? 0 : arrFields.Count;
                    // Group points to the first member record. Each member is written right after
                    // the previous one and gets the same prefix.
                    pGroup->Group = (uint)(p - (sbyte*)pGroup);
                    if (arrFields != null)
                    {
                        foreach (IASTFileField oMember in arrFields)
                            p = NewRtlField(p, oMember, pRtl, sPre);
                    }
                    break;
                case eClaType.TYP_DATE_TIME:
                    ((RtlString*)pRtl)->nLength = 8;
                    break;
                case eClaType.TYP_STRING:
                case eClaType.TYP_CSTRING:
                case eClaType.TYP_PSTRING:
                case eClaType.TYP_ASTRING:
                    ((RtlString*)pRtl)->nLength = pField.GetLength();
                    sPict = pField.GetPict();
                    // An empty picture is treated like none, so sStrPic stays 0.
                    if (sPict != null && sPict.Length > 0)
                    {
                        ((RtlString*)pRtl)->sStrPic = (uint)(p - (sbyte*)pRtl);
                        p = StrCopy(p, sPict);
                    }
                    break;
                case eClaType.TYP_DECIMAL:
                case eClaType.TYP_PDECIMAL:
                    ((RtlDecimal*)pRtl)->nLength = pField.GetLength();
                    ((RtlDecimal*)pRtl)->nPrecision = pField.GetPrecision();
                    break;
            }

            // The size covers the fixed part and everything appended, including nested members for
            // a GROUP, so the next record starts this many bytes later.
            pRtl->nStructSize = (int)(p - (sbyte*)pRtl);
            return p;
        }

        private static string PreLabel(string sPre, string sLabel)
        {
            if (sLabel == null)
                return string.Empty;
            if (sPre != null && sPre.Length > 0)
                return sPre.ToUpper() + ":" + sLabel.ToUpper();
            return sLabel.ToUpper();
        }

        private static eClaType ToClaType(FieldType type)
        {
            switch (type)
            {
                case FieldType.SBYTE: return eClaType.TYP_BYTE;
                case FieldType.SIGNED: return eClaType.TYP_LONG;
                case FieldType.UNSIGNED: return eClaType.TYP_ULONG;
                case FieldType.BSTRING: return eClaType.TYP_STRING;
                // Only these four types are mapped by name; the rest depend on FieldType and
                // eClaType sharing numeric values.
                default: return (eClaType)(int)type;
            }
        }
    }
}
