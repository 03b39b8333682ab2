using System;
using ClarionCompilerFile;

namespace Clarion
{
    /// <summary>
    /// Builds the runtime descriptors of a file: the field type description (t_desc), the memo
    /// descriptors and a copy of a descriptor set handed in by a caller.
    /// </summary>
    /// <remarks>
    /// t_desc holds one entry per field in declaration order; a GROUP entry is followed by the
    /// entries of its members. An entry is a type byte and a property byte (CLA_FIELD_HAS_*), then
    /// by type: DECIMAL/PDECIMAL a size byte and a places byte; STRING/CSTRING/PSTRING/ASTRING the
    /// size (AddNumber) and, with a picture, the picture text; GROUP its GroupData (record length,
    /// field count of all nested entries, entry size in bytes). Then the label, the external name
    /// (zero-terminated), the OVER displacement from the running record position (AddNumber), and
    /// the dimensions (a count byte and one AddNumber each).
    /// </remarks>
    public abstract partial class CFile
    {
        // entries written so far; the id of an entry is its number in t_desc order, the record 0
        int m_nDescFields;

        private unsafe ClaFile* NewClaFile(ClaFile* win32File, sbyte* driver)
        {
            // A descriptor set handed in goes past the entry assembly check NewClaFile(byte[])
            // makes for DCTFORMAT files, so such a file is refused here.
            if (new String(driver).Equals("DCTFORMAT", StringComparison.CurrentCultureIgnoreCase))
                throw new InvalidOperationException();

            ClaFile* pClaFile = (ClaFile*)mem.alloc((uint)sizeof(ClaFile));
            mem.set(pClaFile, 0, (uint)sizeof(ClaFile));

            int name_len = mem.strlen(driver) + 1;
            m_sDrvName = (sbyte*)mem.alloc((uint)name_len);
            mem.strcpy(m_sDrvName, driver);

            pClaFile->cbSize = (uint)sizeof(ClaFile);
            if (win32File->phyname != null)
            {
                pClaFile->phyname_len = win32File->phyname_len;
                pClaFile->phyname = mem.strdup(win32File->phyname, win32File->phyname_len);
            }
            if (win32File->drvstr != null)
            {
                pClaFile->drvstr_len = win32File->drvstr_len;
                pClaFile->drvstr = mem.strdup(win32File->drvstr, win32File->drvstr_len);
            }
            if (win32File->oname != null)
            {
                pClaFile->oname_len = win32File->oname_len;
                pClaFile->oname = mem.strdup(win32File->oname, win32File->oname_len);
            }

            pClaFile->rec_len = win32File->rec_len;
            pClaFile->rec_buf = (sbyte*)mem.alloc((uint)pClaFile->rec_len);
            if (win32File->rec_buf != null)
                mem.cpy(pClaFile->rec_buf, win32File->rec_buf, (uint)pClaFile->rec_len);

            if (win32File->t_desc != null)
            {
                int nSize = ((GroupDesc*)win32File->t_desc)->m_Data.m_nSize;
                pClaFile->t_desc = (sbyte*)mem.alloc((uint)nSize);
                mem.cpy(pClaFile->t_desc, win32File->t_desc, (uint)nSize);
            }

            pClaFile->num_keys = win32File->num_keys;
            if (pClaFile->num_keys > 0)
            {
                pClaFile->k_desc = (ClaKey**)mem.alloc((uint)(sizeof(ClaKey*) * pClaFile->num_keys));
                for (int i = 0; i < pClaFile->num_keys; ++i)
                    pClaFile->k_desc[i] = NewClaKey(pClaFile, win32File->k_desc[i], i + 1);
            }

            pClaFile->num_memos = win32File->num_memos;
            if (pClaFile->num_memos > 0)
            {
                pClaFile->m_desc = (ClaMemo**)mem.alloc((uint)(sizeof(ClaMemo*) * pClaFile->num_memos));
                for (int i = 0; i < pClaFile->num_memos; ++i)
                {
                    ClaMemo* w = win32File->m_desc[i];
                    ClaMemo* m = (ClaMemo*)mem.alloc((uint)sizeof(ClaMemo));
                    mem.set(m, 0, (uint)sizeof(ClaMemo));
                    m->memo_name_len = w->memo_name_len;
                    m->memo_name = mem.strdup(w->memo_name, w->memo_name_len);
                    m->memo_label_len = w->memo_label_len;
                    m->memo_label = mem.strdup(w->memo_label, w->memo_label_len);
                    m->memo_num = w->memo_num;
                    m->memo_attr = w->memo_attr;
                    m->memo_size = w->memo_size;
                    m->memo_data = (sbyte*)mem.alloc((uint)(m->memo_size > 0 ? m->memo_size : 1));
                    pClaFile->m_desc[i] = m;
                    AddClaMemo(m, i + 1);
                }
            }

            pClaFile->fil_attr = win32File->fil_attr;
            pClaFile->fil_flags = win32File->fil_flags;
            return pClaFile;
        }

        private unsafe ClaMemo* NewClaMemo(RtlMemo* pMemo, int n)
        {
            ClaMemo* p = (ClaMemo*)mem.alloc((uint)sizeof(ClaMemo));
            mem.set(p, 0, (uint)sizeof(ClaMemo));

            if (pMemo->sFieldName != 0)
            {
                p->memo_name_len = mem.strlen((sbyte*)pMemo + pMemo->sFieldName);
                p->memo_name = mem.strdup((sbyte*)pMemo + pMemo->sFieldName, p->memo_name_len);
            }
            if (pMemo->sLabelName != 0)
            {
                p->memo_label_len = mem.strlen((sbyte*)pMemo + pMemo->sLabelName);
                p->memo_label = mem.strdup((sbyte*)pMemo + pMemo->sLabelName, p->memo_label_len);
            }
            p->memo_num = (byte)n;
            p->memo_attr = pMemo->nAttrs;
            p->memo_size = pMemo->nSize;
            // StoreRec and RetrieveRec move MEMO text through this area; a BLOB keeps its data in
            // the driver.
            p->memo_data = (sbyte*)mem.alloc((uint)(p->memo_size > 0 ? p->memo_size : 1));

            AddClaMemo(p, n);
            return p;
        }

        /// <summary>
        /// Bytes a field takes in the record: its element size times its dimensions.
        /// </summary>
        private static unsafe int RtlFieldSize(RtlField* pField)
        {
            int nSize;
            switch (pField->Type)
            {
                case eClaType.TYP_GROUP:
                    RtlGroup* pGroup = (RtlGroup*)pField;
                    RtlField* pMember = (RtlField*)((sbyte*)pGroup + pGroup->Group);
                    nSize = 0;
                    for (int i = 0; i < pGroup->nFieldNum; ++i)
                    {
                        nSize += RtlFieldSize(pMember);
                        pMember = (RtlField*)((sbyte*)pMember + pMember->nStructSize);
                    }
                    break;
                case eClaType.TYP_STRING:
                case eClaType.TYP_CSTRING:
                case eClaType.TYP_PSTRING:
                case eClaType.TYP_ASTRING:
                case eClaType.TYP_DATE_TIME:
                    nSize = ((RtlString*)pField)->nLength;
                    break;
                case eClaType.TYP_DECIMAL:
                case eClaType.TYP_PDECIMAL:
                    nSize = ((RtlDecimal*)pField)->nLength;
                    break;
                default:
                    nSize = TypeSize(pField->Type);
                    break;
            }
            for (int j = 0; j < pField->DimSize; ++j)
                nSize *= ((int*)((sbyte*)pField + pField->Dim))[j];
            return nSize;
        }

        /// <summary>
        /// Size of the types whose size the type alone gives.
        /// </summary>
        internal static int TypeSize(eClaType type)
        {
            switch (type)
            {
                case eClaType.TYP_BYTE: return 1;
                case eClaType.TYP_SHORT:
                case eClaType.TYP_USHORT: return 2;
                case eClaType.TYP_REAL:
                case eClaType.TYP_BFLOAT8: return 8;
                default: return 4;
            }
        }

        private unsafe int AddString(ClaFile* pClaFile, sbyte* s, ClaString sSuffix, int p)
        {
            if (s != null)
            {
                for (; *s != 0; s++)
                    pClaFile->t_desc[p++] = *s;
            }
            if (sSuffix != null)
            {
                string sAdd = sSuffix.ToString();
                for (int i = 0; i < sAdd.Length; i++)
                    pClaFile->t_desc[p++] = (sbyte)sAdd[i];
            }
            pClaFile->t_desc[p++] = 0;
            return p;
        }

        /// <summary>
        /// Writes the label, name, OVER displacement and dimensions that follow the type part of
        /// an entry, as the property byte at nFlagsPos announces them.
        /// </summary>
        private unsafe int AddFieldTail(ClaFile* pClaFile, RtlField* pField, int p, int nFlagsPos, ClaString sSuffix, int nOver)
        {
            byte nFlags = 0;
            if (pField->sLabel != 0 || sSuffix != null)
            {
                nFlags |= CLA_FIELD_HAS_LABEL;
                p = AddString(pClaFile, pField->sLabel != 0 ? (sbyte*)pField + pField->sLabel : null, sSuffix, p);
            }
            if (pField->sName != 0)
            {
                nFlags |= CLA_FIELD_HAS_NAME;
                p = AddString(pClaFile, (sbyte*)pField + pField->sName, null, p);
            }
            if (nOver != 0)
            {
                nFlags |= CLA_FIELD_HAS_OVER;
                p = AddNumber(pClaFile, nOver, p);
            }
            if (pField->DimSize > 0)
            {
                nFlags |= CLA_FIELD_HAS_DIM;
                pClaFile->t_desc[p++] = (sbyte)pField->DimSize;
                for (int j = 0; j < pField->DimSize; ++j)
                    p = AddNumber(pClaFile, ((int*)((sbyte*)pField + pField->Dim))[j], p);
            }
            pClaFile->t_desc[nFlagsPos] |= (sbyte)nFlags;
            return p;
        }

        /// <summary>
        /// Writes the entry of a GROUP. Its GroupData is filled in by AddGroup once the members are
        /// written; nRecLen, when given, is the group's length in advance. A negative Offset puts
        /// the group over the field written just before it (whose position nHold holds), and its
        /// members then continue from that position.
        /// </summary>
        private unsafe void AddField(ClaFile* pClaFile, RtlField* pField, ref int p, ClaString sSuffix, ref int nHold, ref int nGroupPos, int nRecLen = 0)
        {
            if (p == 0)
                m_nDescFields = 0;
            else
                ++m_nDescFields;

            GroupDesc* pDesc = (GroupDesc*)(pClaFile->t_desc + p);
            mem.set(pDesc, 0, (uint)sizeof(GroupDesc));
            pDesc->m_Hdr.m_Type = (byte)eClaType.TYP_GROUP;
            pDesc->m_Data.m_nRecLen = nRecLen;
            int nFlagsPos = p + 1;
            p += sizeof(GroupDesc);

            int nOver = 0;
            if (pField->Offset < 0)
            {
                nOver = nHold - nGroupPos;
                nGroupPos = nHold;
            }
            else
            {
                nHold = nGroupPos;
                nGroupPos += RtlFieldSize(pField);
            }
            p = AddFieldTail(pClaFile, pField, p, nFlagsPos, sSuffix, nOver);
        }

        /// <summary>
        /// Writes the entry of a field that is not a GROUP, adds its size to the group in pDesc and
        /// returns the entry's id.
        /// </summary>
        private unsafe int AddFieldDesc(ClaFile* pClaFile, RtlField* pField, ref int p, GroupDesc* pDesc, ClaString sSuffix, ref int nHold, ref int nGroupPos)
        {
            int nId = ++m_nDescFields;
            int nSize;

            pClaFile->t_desc[p++] = (sbyte)pField->Type;
            int nFlagsPos = p;
            pClaFile->t_desc[p++] = 0;

            switch (pField->Type)
            {
                case eClaType.TYP_DECIMAL:
                case eClaType.TYP_PDECIMAL:
                    RtlDecimal* pDec = (RtlDecimal*)pField;
                    nSize = pDec->nLength;
                    pClaFile->t_desc[p++] = (sbyte)pDec->nLength;
                    pClaFile->t_desc[p++] = (sbyte)pDec->nPrecision;
                    break;
                case eClaType.TYP_STRING:
                case eClaType.TYP_CSTRING:
                case eClaType.TYP_PSTRING:
                case eClaType.TYP_ASTRING:
                    RtlString* pStr = (RtlString*)pField;
                    nSize = pStr->nLength;
                    p = AddNumber(pClaFile, pStr->nLength, p);
                    if (pStr->sStrPic != 0)
                    {
                        pClaFile->t_desc[nFlagsPos] |= (sbyte)CLA_FIELD_HAS_PICTURE;
                        p = AddString(pClaFile, (sbyte*)pField + pStr->sStrPic, null, p);
                    }
                    break;
                default:
                    nSize = TypeSize(pField->Type);
                    break;
            }

            nHold = nGroupPos;
            for (int j = 0; j < pField->DimSize; ++j)
                nSize *= ((int*)((sbyte*)pField + pField->Dim))[j];
            nGroupPos += nSize;

            p = AddFieldTail(pClaFile, pField, p, nFlagsPos, sSuffix, 0);

            pDesc->m_Data.m_nRecLen += nSize;
            return nId;
        }
    }
}
