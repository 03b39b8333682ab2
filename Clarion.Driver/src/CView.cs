/*
 * Wraps a native view for the driver. The constructor turns a serialized view block, plus its
 * files and keys, into a ClaView with one entry per component in both the native pointer array and
 * Files. Nearly every operation is forwarded to the primary file's driver with this view as
 * argument. The driver reaches the view's native block and scratch buffers through InitParams.
 * Filter and order text live in managed strings: Open pushes them, with any join expressions, to
 * the driver as properties, and GetProperty answers them locally once their flags are set.
 */
using System;
using System.Collections.Generic;
using Clarion;
using System.Collections;
using Clarion.Driver;

namespace Clarion
{
	public unsafe class CView
	{
		/// <summary>
		/// Native view block owned by this object; allocated in NewClaView and released, with its
		/// descriptor, texts and key array, in the finalizer.
		/// </summary>
		unsafe ClaView* m_pClaView;
		/// <summary>
		/// One file per view component, in component order; a key component contributes the key's
		/// file, so Count equals the number of slots in the native k array.
		/// </summary>
		List<CFile> m_arrFiles;
		string      m_sFilter;
		string      m_sOrder;
		/// <summary>
		/// Set by the Filter setter and by Open; while set, GetProperty returns m_sFilter instead
		/// of asking the driver.
		/// </summary>
		bool        m_bFilter;
		/// <summary>
		/// Same as m_bFilter for the order text, which GetProperty reports under PROP.BevelStyle.
		/// </summary>
		bool        m_bOrder;
		public string[] m_arrJoinExprs;
		CFile       m_oFile;

		/// <summary>
		/// Scratch text buffers placed in every ClaData block by InitParams; nAlloc1 to nAlloc3
		/// hold their allocated sizes as kept by mem.EnsureSize.
		/// </summary>
		unsafe sbyte* str1;
		unsafe sbyte* str2;
		unsafe sbyte* str3;

		int nAlloc1;
		int nAlloc2;
		int nAlloc3;
		/// <summary>
		/// Second native block built on first read of the ClaVCBBLK property; null until then.
		/// </summary>
		unsafe ClaVCBBLK *m_claVCBBLK = null;

		public unsafe CView(byte[] arrViewInfo, ICollection arrFilesKeys )
		{
			m_bFilter = false;
			m_bOrder  = false;

			m_arrFiles = new List<CFile>();

			// NewClaView fills m_arrFiles as it reads the components, so the list has to exist
			// before this call.
			m_pClaView = NewClaView(arrViewInfo, arrFilesKeys);

			// Move filter and order strings from the ClaView to more manageable storage
			if ((*m_pClaView).filter != null)
			{
				m_sFilter = new string((*m_pClaView).filter);
				// The native copy is freed and its pointer nulled, so the managed string alone
				// holds the text and the ClaView no longer points at freed memory.
				mem.free((*m_pClaView).filter);
				(*m_pClaView).filter = null;
			}		
			if ((*m_pClaView).order != null)
			{
				m_sOrder = new string((*m_pClaView).order);
				mem.free((*m_pClaView).order);
				(*m_pClaView).order = null;
			}

			str1 = null;
			str2 = null;
			str3 = null;
			nAlloc1  = 0;
			nAlloc2  = 0;
			nAlloc3  = 0;
			mem.EnsureSize(ref str1, ref nAlloc1, 16384);
			mem.EnsureSize(ref str2, ref nAlloc2, 16384);
			mem.EnsureSize(ref str3, ref nAlloc3, 16384);
		}

		/// <summary>
		/// Join expressions are kept for Open, which sends element i as PROP.JoinExpression index i
		/// + 1.
		/// </summary>
		public unsafe CView(byte[] arrViewInfo, ICollection arrFilesKeys, string[] arrJoinExprs ) : this (arrViewInfo, arrFilesKeys)
		{
			m_arrJoinExprs = arrJoinExprs;	
		}

		/// <summary>
		/// Releases the lazily built ClaVCBBLK copy first, then the native view with its
		/// descriptor, texts and key array, then the three scratch buffers; the view block is
		/// zeroed before its own free.
		/// </summary>
		~CView()
		{
			if (m_claVCBBLK != null)
			{
				mem.free((*m_claVCBBLK).ViewDescriptor);
				mem.free((*m_claVCBBLK).k);
				mem.free((*m_claVCBBLK).filter);
				mem.free((*m_claVCBBLK).order);
				mem.free(m_claVCBBLK);
				m_claVCBBLK = null;
			}

            mem.free((*m_pClaView).ViewDescriptor);
            mem.free((*m_pClaView).filter);
            mem.free((*m_pClaView).order);
            mem.free((*m_pClaView).k);
            mem.set(m_pClaView, 0, (uint)sizeof(ClaView));
			mem.free(m_pClaView);

			mem.free(str1);
			mem.free(str2);
			mem.free(str3);
		}

		public unsafe ClaVCBBLK *ClaVCBBLK
		{
			get 
			{
				if (m_claVCBBLK == null)
				{
					// Built once per view: descriptor bytes and component pointers are copied from
					// the ClaView, and filter and order come from m_sFilter and m_sOrder at that
					// moment. The block is not rebuilt, so later Filter or Order changes do not
					// appear in it.
					m_claVCBBLK = (ClaVCBBLK *)mem.alloc(sizeof(ClaVCBBLK));

					(*m_claVCBBLK).cbSize = (uint)sizeof(ClaVCBBLK);
					(*m_claVCBBLK).pipe = null;
					(*m_claVCBBLK).patcher = null;
					(*m_claVCBBLK).rblock = null;
				
					(*m_claVCBBLK).ViewDescriptor = (sbyte *)mem.alloc(mem.size((*m_pClaView).ViewDescriptor) );
					mem.cpy((*m_claVCBBLK).ViewDescriptor, (*m_pClaView).ViewDescriptor, mem.size((*m_pClaView).ViewDescriptor));
				
					(*m_claVCBBLK).k = (void **)mem.alloc(m_arrFiles.Count * sizeof(void *));
					// m_arrFiles.Count equals the component count, so this copies every slot of
					// the ClaView's k array.
					for (int i = 0, j = m_arrFiles.Count; i < j; i++)
					{
						(*m_claVCBBLK).k[i] = (*m_pClaView).k[i];
					}

					if (m_sFilter != null)
					{
						(*m_claVCBBLK).filter = mem.strdup(m_sFilter);
					}

					if (m_sOrder != null)
					{
						(*m_claVCBBLK).order = mem.strdup(m_sOrder);
					}		
				}

				return m_claVCBBLK; 
			}
		}

		public CFile Primary
		{
			get
			{
				if (m_oFile == null)
				{
					// The first component's file; with no components the list is empty and the
					// List indexer throws.
					m_oFile = m_arrFiles[0];
				}

				return m_oFile;
			}
		}

		public string Filter
		{
			get { return m_sFilter; }
			set 
			{ 
				// Marking the flag makes GetProperty return this text instead of the driver's
				// value.
				m_bFilter = true;
				m_sFilter = value; 
			}
		}

		public string Order
		{
			get { return m_sOrder; }
			set
			{
				m_bOrder = true;
				m_sOrder = value;
			}
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Buffer(int aBufSize,
							int nBehind,
							int nAhead,
							int nTimeout)
		{
			Primary.Buffer(this, 
							aBufSize, 
							nBehind,
							nAhead,
							nTimeout);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public unsafe void Close()
		{
			// After the driver closes, rblock is cleared and both flags dropped, so filter and
			// order reads go to the driver until the next Open.
			Primary.Close(this);

			(*m_pClaView).rblock = null;

			m_bFilter = false;
			m_bOrder  = false;
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Delete()
		{
			Primary.Delete(this);
		}

		[InternalProc]
		public void Flush() 
		{
			Primary.Flush(this);
		}

		[InternalProc]
		public object GetProperty(PROP nProp, int nIndex)
		{
			// Filter and order set on this object are answered from managed state, the order under
			// PROP.BevelStyle just as Open sends it. Any other property, or these two before their
			// flag is set, comes from the primary file's driver.
			if (nProp == PROP.Filter && m_bFilter)
			{
				return m_sFilter;
			}
			else
			if (nProp == PROP.BevelStyle && m_bOrder)
			{
				return m_sOrder;
			}

			return Primary.GetProperty(this, nProp, nIndex);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Hold()
		{
			Primary.Hold(this);
		}

		[InternalProc]
		public void Hold(int nSeconds)
		{
			Primary.Hold(this, nSeconds);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Next()
		{
			Primary.Next(this);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Open()
		{
			// The driver opens the view before the stored texts are sent, so the properties are
			// set on an open view.
			Primary.Open(this);

			if (m_sFilter != null)
			{
				m_bFilter = true;
				SetProperty(PROP.Filter, 0, m_sFilter);
			}
			
			if (m_sOrder != null)
			{
				m_bOrder = true;
				SetProperty(PROP.BevelStyle, 0, m_sOrder);
			}

			if (m_arrJoinExprs != null)
			{
				// The index counts every element, nulls included: for {null, "x"} only "x" is
				// sent, as join expression 2.
				int i = 0;
				foreach (string s in m_arrJoinExprs)
				{
					if (s != null)
					{
						SetProperty(PROP.JoinExpression, i + 1, s);
					}
					i++;
				}
			}
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public ClaString Position()
		{
			return Primary.Position(this);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Previous()
		{
			Primary.Previous(this);
		}
		
		//----------------------------------------------------------------------
		[InternalProc]
		public void Put()
		{
			Primary.Put(this);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public Int32 Records()
		{
			return (Int32)Primary.Records(this);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Reget(ClaString sPosition)
		{
			// An empty position returns at once without calling the driver.
			if (sPosition.Length == 0)
			{
				return;
			}

			Primary.Reget(this, sPosition);
		}

		[InternalProc]
		public void Release()
		{
			Primary.Release(this);
		}
		//----------------------------------------------------------------------
		[InternalProc]
		public void Reset(CFile pFile)
		{
			Primary.Reset(this, pFile);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Reset(ClaString sPosition)
		{
			if (sPosition.Length == 0)
			{
				return;
			}

			Primary.Reset(this, sPosition);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Set()
		{
			Primary.Set(this);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Set(Int32 nNumber)
		{
			Primary.Set(this, nNumber);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void SetProperty(PROP nProp, int nIndex, object o)
		{
			ClaString s = null;
			// Exact type checks: only ClaString or string values are passed on, a string being
			// wrapped in a ClaString first; any other value, such as a number, is dropped without
			// error.
			if (o.GetType() == typeof(ClaString))
			{
				s = (ClaString)o;
			}
			else
			if (o.GetType() == typeof(string))
			{
				s = new ClaString((string)o);
			}

			if (s != null)
			{
				Primary.SetProperty(this, nProp, nIndex, s);
			}
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Skip(Int32 nCount)
		{
			Primary.Skip(this, nCount);
		}

		//----------------------------------------------------------------------
		[InternalProc]
		public void Watch()
		{
			Primary.Watch(this);
		}

		public object this[PROP nProp]
		{
			get 
			{
				// The single-key form always uses index 0.
				return (this.GetProperty(nProp, 0));
			}
			set
			{
				this.SetProperty(nProp, 0, value);
			}
		}

		public object this[PROP nProp, int nIndex]
		{
			get
			{
				return (this.GetProperty(nProp, nIndex));
			}
			set
			{
				this.SetProperty(nProp, nIndex, value);
			}
		}

		public void StoreRec()
		{
			// Every component's file is called, so a file listed for several components is called
			// once per listing.
			for (int i = 0, j = m_arrFiles.Count; i < j; i++)
			{
				m_arrFiles[i].StoreRec();
			}
		}

		public void RetrieveRec()
		{
			for (int i = 0, j = m_arrFiles.Count; i < j; i++)
			{
				m_arrFiles[i].RetrieveRec();
			}
		}

		void AddFile(CFile pFile)
		{
			m_arrFiles.Add(pFile);
		}

		/// <summary>
		/// Linear search by native file pointer; returns the first match, or null if none matches.
		/// </summary>
		public unsafe CFile GetFile(ClaFile *pClaFile)
		{
			for (int i = 0; i < m_arrFiles.Count; i++)
			{
				if (m_arrFiles[i].GetClaFile() == pClaFile)
					return m_arrFiles[i];
			}

			return null;
		}

		/// <summary>
		/// A key component is represented in Files by the file that owns the key.
		/// </summary>
		void AddKey(CKey pKey)
		{
			m_arrFiles.Add(pKey.GetFile());
		}

		unsafe ClaView * NewClaView(byte[] pViewInfo, ICollection arrFilesKeys)
		{
			// pViewInfo is copied into native memory and its start read as an RtlView header,
			// whose sFilter, sOrder, TypeDesc and Comps fields are byte offsets into that same
			// buffer.
			sbyte *b = (sbyte *)mem.alloc((uint)pViewInfo.Length);
			RtlView* pRtlView = (RtlView*)b;
			
			ClaView *pClaView = (ClaView *)mem.alloc((uint)sizeof(ClaView));

			mem.ArrayCopy(b, pViewInfo);
			mem.set(pClaView, 0, (uint)sizeof(ClaView));
			pClaView->cbSize = (uint)sizeof(ClaView);

			// An offset of 0 marks an absent text; otherwise the null-terminated text is copied
			// out, using its length plus one byte for the terminator.
			if (pRtlView->sFilter != 0)
			{
				int nLen = mem.strlen((b + pRtlView->sFilter)) + 1;
				pClaView->filter = (sbyte *)mem.alloc((uint)nLen);
				mem.strcpy(pClaView->filter, (b + pRtlView->sFilter));
			}

			if (pRtlView->sOrder != 0)
			{
				int nLen = mem.strlen((b + pRtlView->sOrder)) + 1;
				pClaView->order = (sbyte *)mem.alloc((uint)nLen);
				mem.strcpy(pClaView->order, (b + pRtlView->sOrder));
			}

			// The nSize bytes starting at offset TypeDesc become the view descriptor.
			pClaView->ViewDescriptor = (sbyte *)mem.alloc((uint)pRtlView->nSize);
			mem.cpy(pClaView->ViewDescriptor, (b + pRtlView->TypeDesc), (uint)pRtlView->nSize );

			if (pRtlView->nCompNum > 0)
			{
				// arrFilesKeys is walked in step with the component bytes at Comps: byte 0 means
				// the next item is a CFile, any other value a CKey. For Comps {0,1} and items
				// {fileA, keyB}, k holds fileA's native file then keyB's native key, and Files
				// holds fileA then keyB's file.
				IEnumerator oEnum = arrFilesKeys.GetEnumerator();

				sbyte *b1 = b + pRtlView->Comps;
				pClaView->k = (ClaFile **)mem.alloc((uint)(sizeof(ClaFile *) * pRtlView->nCompNum));
				oEnum.Reset();

				for (int i = 0; i < pRtlView->nCompNum; i++)
				{
					oEnum.MoveNext();

					if (b1[i] == 0)
					{
						CFile pFile = (CFile)oEnum.Current;

						AddFile(pFile);
					
						pClaView->k[i] = pFile.GetClaFile();
					}
					else
					{
						CKey pKey = (CKey)oEnum.Current;

						AddKey(pKey);

						// The native key pointer is stored in the ClaFile* slot as it is.
						pClaView->k[i] = (ClaFile *)pKey.GetFile().GetClaKey(pKey);
					}
				}
			}

			// Every text and the descriptor were copied out above, so the header buffer can be
			// released.
			mem.free(b);

			return pClaView;
		}

		/// <summary>
		/// Prepares the parameter block of a view operation, as CFile.InitParams does for a file:
		/// the block is zeroed and the three scratch buffers are handed over.
		/// </summary>
		[InternalProc]
		public unsafe void InitParams(ClaData* p, eClaOp nOp)
		{
			// The block is zeroed on each call, so any field not set below reaches the driver as
			// zero.
			mem.set(p, 0, (uint)sizeof(ClaData));

			mem.EnsureSize(ref str1, ref nAlloc1, 16384);
			mem.EnsureSize(ref str2, ref nAlloc2, 16384);
			mem.EnsureSize(ref str3, ref nAlloc3, 16384);

			p->nOp = nOp;
			p->pView = m_pClaView;
			// Each text slot starts with length 16384 and its buffer's allocated size as maximum;
			// the overloads below overwrite slot 1 or 2 with an actual argument.
			p->nLen1 = 16384;
			p->maxLen1 = nAlloc1;
			p->s1 = str1;
			p->nLen2 = 16384;
			p->maxLen2 = nAlloc2;
			p->s2 = str2;
			p->nLen3 = 16384;
			p->maxLen3 = nAlloc3;
			p->s3 = str3;
		}

		[InternalProc]
		public unsafe void InitParams(ClaData* p, eClaOp nOp, int n)
		{
			// The number goes into slot 1 as decimal text: for n = -42 it is "-42" with nLen1 3,
			// followed by a terminating zero.
			var a = System.Convert.ToString(n, 10);

			InitParams(p, nOp);

			mem.EnsureSize(ref str1, ref nAlloc1, a.Length + 1);
			p->s1 = str1;
			StrCopy(p->s1, a);
			p->nLen1 = a.Length;
			p->maxLen1 = nAlloc1;
		}

		[InternalProc]
		public unsafe void InitParams(ClaData* p, eClaOp nOp, ClaString s)
		{
			InitParams(p, nOp);

			// The bytes are copied without a terminator and nLen1 alone gives the length, though
			// EnsureSize still reserves one extra byte.
			byte[] arrBytes = s.GetBytes();
			mem.EnsureSize(ref str1, ref nAlloc1, arrBytes.Length + 1);
			p->s1 = str1;
			for (int i = 0; i < arrBytes.Length; i++)
			{
				p->s1[i] = (sbyte)arrBytes[i];
			}
			p->nLen1 = arrBytes.Length;
			p->maxLen1 = nAlloc1;
		}

		[InternalProc]
		public unsafe void InitParams(ClaData* p, eClaOp nOp, int n, ClaString s)
		{
			// Slot 1 holds the number as decimal text and slot 2 holds the string; each is
			// null-terminated and has its length in characters.
			var a = System.Convert.ToString(n, 10);
			string z = (string)s;

			InitParams(p, nOp);

			mem.EnsureSize(ref str1, ref nAlloc1, a.Length + 1);
			mem.EnsureSize(ref str2, ref nAlloc2, z.Length + 1);
			p->s1 = str1;
			p->s2 = str2;
			StrCopy(p->s1, a);
			p->nLen1 = a.Length;
			p->maxLen1 = nAlloc1;
			StrCopy(p->s2, z);
			p->nLen2 = z.Length;
			p->maxLen2 = nAlloc2;
		}

		/// <summary>
		/// The files of the view in the order of its components, the primary file first.
		/// </summary>
		public List<CFile> Files
		{
			get { return m_arrFiles; }
		}

		public unsafe ClaView* GetClaView() { return m_pClaView; }

		/// <summary>
		/// Writes s.Length bytes, each character narrowed to one byte, then a zero byte, so p needs
		/// s.Length + 1 bytes; callers size the buffer with EnsureSize first.
		/// </summary>
		public unsafe void StrCopy(sbyte *p, string s)
		{
			int i = 0;
			int j = s.Length;

			while (i < j)
			{
				*p++ = (sbyte)s[i++];
			}

			*p++ = 0;
		}
	}
}
