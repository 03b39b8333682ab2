/*
 * Serializes a parsed FILE declaration into one flat byte image: a RtlFile header, the strings it
 * names, a type descriptor for the record, then key and memo records. Everything is written into a
 * native scratch block, and each string or sub-record is located by a uint offset stored in its
 * parent record. The constructor drives the build; each private helper writes one piece at p and
 * returns the position after it, where the next piece starts. At the end the used bytes are copied
 * into m_arrFileInfo and the scratch block is freed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Clarion;

namespace ClarionCompilerFile
{
//===========================================================================
// public class CFileInfo
//===========================================================================
public partial class CFileInfo
{
        /// <summary>
        /// Holds the finished image; it is set once, at the end of the constructor, and sized to
        /// the bytes actually written.
        /// </summary>
        public byte[] m_arrFileInfo;
        //---------------------------------------------------------
        public unsafe CFileInfo(IASTFile pFile)
        {
            // Scratch space for the whole image; the header sits at its start and p always points
            // at the next free byte.
            sbyte* p = (sbyte*)mem.alloc(0x80000);
            RtlFile* pRtlFile = (RtlFile*)p;
            p += sizeof(RtlFile);
            // Clearing the header leaves every offset, count and flag at 0 unless set below, e.g.
            // Keys and nKeyNum stay 0 when the file has no keys.
            mem.set(pRtlFile, 0, (uint)sizeof(RtlFile));
            if (pFile.GetDriverName() != null)
            {
                // String offsets are measured from the header start, and StrCopy returns the byte
                // after the 0 terminator, where the next item begins.
                pRtlFile->sDriverName = (uint)(p - (sbyte*)pRtlFile);
                p = StrCopy(p, pFile.GetDriverName().ToUpper());
            }
            if (pFile.GetName() != null)
            {
                pRtlFile->sPhysFileName = (uint)(p - (sbyte*)pRtlFile);
                p = StrCopy(p, pFile.GetName());
            }
            else if (pFile.GetLabel() != null)
            {
                pRtlFile->sPhysFileName = (uint)(p - (sbyte*)pRtlFile);
                // Without a NAME the upper-cased label serves as physical name, capped at 8
                // characters: a label Customers gives CUSTOMER.
                p = StrCopy8(p, pFile.GetLabel().ToUpper());
            }
            if (pFile.GetDriverString() != null)
            {
                pRtlFile->sDriverString = (uint)(p - (sbyte*)pRtlFile);
                p = StrCopy(p, pFile.GetDriverString());
            }
            if (pFile.GetOwner() != null)
            {
                pRtlFile->sOwner = (uint)(p - (sbyte*)pRtlFile);
                p = StrCopy(p, pFile.GetOwner());
            }

            //typedesc
            pRtlFile->TypeDesc = (uint)(p - (sbyte*)pRtlFile);
            *(int*)p = (int)(p - (sbyte*)pRtlFile) + sizeof(int); ;//nSize
            // The int written just before holds the offset at which the group record starts, e.g.
            // 104 when TypeDesc is 100.
            p += sizeof(int);
            p = CopyTypeDesc(p, pFile.GetRecord(), pRtlFile, pFile.GetPre());
            //keys
            if (pFile.GetKeys() != null)
            {
                pRtlFile->Keys = (uint)(p - (sbyte*)pRtlFile);
                // The count is cast to byte, so only its low 8 bits are kept.
                pRtlFile->nKeyNum = (byte)(pFile.GetKeys().Count);
                int i = 0;
                // A table of one uint offset per key is reserved first and filled as each key
                // record is written after it, so entry i of the table locates key i.
                uint* p1 = (uint*)p;
                p += sizeof(uint) * (pFile.GetKeys().Count);
                IEnumerator enm = pFile.GetKeys().GetEnumerator();
                enm.Reset();
                while (enm.MoveNext())
                {
                    p1[i] = (uint)(p - (sbyte*)pRtlFile);
                    p = NewRtlKey(p, (IASTFileKey)(enm.Current), pFile.GetPre());
                    i++;
                }
            }
            //memos
            if (pFile.GetBlobs() != null)
            {
                // Same layout as the keys: an offset table, then one memo record per BLOB or MEMO.
                pRtlFile->Memos = (uint)(p - (sbyte*)pRtlFile);
                pRtlFile->nMemoNum = (byte)(pFile.GetBlobs().Count);
                int i = 0;
                uint* p1 = (uint*)p;
                p += sizeof(uint) * (pFile.GetBlobs().Count);
                IEnumerator enm = pFile.GetBlobs().GetEnumerator();
                enm.Reset();
                while (enm.MoveNext())
                {
                    p1[i] = (uint)(p - (sbyte*)pRtlFile);
                    p = NewRtlMemo(p, (IASTFileBlob)(enm.Current), pFile.GetPre());
                    i++;
                }
            }
            //attribute flags: owner, encrypt, create, reclaim, thread, oem
            if (pFile.GetOwner() != null && pFile.GetOwner().Length > 0)
            {
                // The bits combine; a file with a non-empty owner and CREATE gets 1 | 4 = 5.
                pRtlFile->nAttributes |= (byte)(1);
            }
            if (pFile.IsEncrypt())
            {
                pRtlFile->nAttributes |= (byte)(2);
            }
            if (pFile.IsCreate())
            {
                pRtlFile->nAttributes |= (byte)(4);
            }
            if (pFile.IsReclaim())
            {
                pRtlFile->nAttributes |= (byte)(8);
            }
            if (pFile.IsThread())
            {
                pRtlFile->nAttributes |= (byte)(0x10);
            }
            if (pFile.IsOem())
            {
                pRtlFile->nAttributes |= (byte)(0x20);
            }
            // Copying must come before the free, since until ArrayCopy runs the image exists only
            // in the scratch block.
            ArrayCopy((sbyte*)pRtlFile, (int)(p - (sbyte*)pRtlFile));
            mem.free(pRtlFile);

        }//Constructor

        //---------------------------------------------------------
        //---------------------------------------------------------
        private unsafe sbyte* CopyTypeDesc(sbyte* p, IASTFileField pTypeDesc, RtlFile* pRtlFile, string sPre)
        {
            // Its Group field is an offset from the group record itself, not from the file header,
            // to the first field record.
            RtlGroup* pGroup = (RtlGroup*)p;
            p += sizeof(RtlGroup);
            mem.set(pGroup, 0, (uint)sizeof(RtlGroup));
            pGroup->Field.Type = eClaType.TYP_GROUP;
            pGroup->nFieldNum = pTypeDesc.GetFields().Count;
            pGroup->Group = (uint)(p - (sbyte*)pGroup);
            IEnumerator enm = pTypeDesc.GetFields().GetEnumerator();
            enm.Reset();
            while (enm.MoveNext())
            {
                p = NewRtlField(p, (IASTFileField)(enm.Current), (RtlField*)(ulong)(pGroup->Group), sPre);
            }
            // nStructSize spans the group header plus every field record written, measured from
            // the group start.
            pGroup->Field.nStructSize = (int)(p - (sbyte*)pGroup);
            return p;
        }//CopyTypeDesc

        private unsafe sbyte* NewRtlMemo(sbyte* p, IASTFileBlob pMemo, string sPre)
        {
            RtlMemo* pRtlMemo = (RtlMemo*)p;
            p += sizeof(RtlMemo);
            mem.set(pRtlMemo, 0, (uint)sizeof(RtlMemo));
            // Offsets in a memo record are relative to the memo record itself.
            if (pMemo.GetName() != null)
            {
                pRtlMemo->sFieldName = (uint)(p - (sbyte*)pRtlMemo);
                p = StrCopy(p, pMemo.GetName());
            }
            if (pMemo.GetLabel() != null)
            {
                pRtlMemo->sLabelName = (uint)(p - (sbyte*)pRtlMemo);
                if (sPre != null && sPre.Length > 0)
                {
                    // StrCopy ends the prefix with 0; overwriting that byte with ':' joins prefix
                    // and label, so prefix Cus and label Notes give CUS:NOTES.
                    p = StrCopy(p, sPre.ToUpper());
                    (*(p - 1)) = (sbyte)(':');
                }
                p = StrCopy(p, pMemo.GetLabel().ToUpper());
            }
            pRtlMemo->nMemoNum = 0;
            //attributes
            pRtlMemo->nAttrs |= (byte)(1);
            // Bit 1 is set for every memo record above; one that is not a MEMO also gets
            // CLA_BLOB_ATTR.
            if (!pMemo.IsMemo())
            {
                pRtlMemo->nAttrs |= CFile.CLA_BLOB_ATTR;
            }
            if (pMemo.IsBinary())
            {
                pRtlMemo->nAttrs |= CFile.CLA_BINARY_ATTR;
            }
            // A length of -1 leaves nSize at the 0 from the clear.
            if (pMemo.GetLength() != -1)
            {
                pRtlMemo->nSize = pMemo.GetLength();
            }
            return p;
        }//NewRtlMemo


        //---------------------------------------------------------
        private unsafe sbyte* StrCopy(sbyte* p, string s)
        {
            // Narrows each character to 8 bits and returns the position after the terminator, so
            // an n-character string uses n + 1 bytes.
            int i = 0;
            int iLen = s.Length;
            for (; i < iLen; i++)
            {
                (*p) = (sbyte)(s[i]);
                p++;
            }//for i
            sbyte* temp = p;
            p++;
            (*temp) = (sbyte)(0);
            return p;
        }//StrCopy

        private unsafe sbyte* StrCopy8(sbyte* p, string s)
        {
            int i = 0;
            // At most the first 8 characters are copied, then a terminator, so at most 9 bytes are
            // used.
            int iLen = s.Length < 8 ? s.Length : 8;
            for (; i < iLen; i++)
            {
                (*p) = (sbyte)(s[i]);
                p++;
            }//for i
            sbyte* temp = p;
            p++;
            (*temp) = (sbyte)(0);
            return p;
        }//StrCopy8

        //---------------------------------------------------------
        private unsafe void ArrayCopy(sbyte* p, int nLen)
        {
            //create an byte array
            m_arrFileInfo = new byte[nLen];
            // Copies byte for byte from the scratch block; nLen is the distance from the header to
            // the final p.
            for (int i = 0; i < nLen; i++)
                m_arrFileInfo[i] = (byte)(p[i]);
        }

        //---------------------------------------------------------
        private byte[] ToArray()
        {
            return m_arrFileInfo;
        }//ToArray
    }//Class CFileInfo
}//namespace
