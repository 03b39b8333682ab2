/*
 * Keeps records in one main order plus up to fifteen secondary orders, each a CQKey, and offers
 * queue operations (add, get, put, delete, sort, pointer, position) alongside IList and ITypedList
 * so the queue can also be bound as a list. Callers exchange data through the record buffer
 * returned by __GetRecord: adds store a clone of it, gets copy a found record into it, and puts
 * copy it back into the current record. Keyed calls first make the requested order active through
 * UsingKey, which leaves it in slot 0 or 1, while IList edits drop the secondary orders. Queue
 * operations that touch the orders lock on the instance and set or clear the ErrData error state.
 */
namespace Clarion
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Reflection;
    using Clarion.RTL;


	public abstract class CQueue : IList, ITypedList
	{
        //private members
		private long m_nChanges = 0;
		public const int m_nMaxSorts = 16;
		/// <summary>
		/// Slot 0 is the main order, which holds every record and defines the 1-based positions;
		/// slots 1 to m_nSorts-1 are secondary orders over the same record objects.
		/// </summary>
		private CQKey[] m_Sorts = null;
		private int m_nSorts = 0;
		/// <summary>
		/// Zero-based index of the current record in the main order, or -1 when unknown; __POINTER
		/// can recover it from m_CurRecord.
		/// </summary>
		private int m_nCurPos = -1;
		/// <summary>
		/// Record last added, fetched or put, which __DELETE and __PUT act on; null when there is
		/// none.
		/// </summary>
		private IQRecord m_CurRecord = null;
        protected IQRecord m_rec = null;
        private const string m_fldExtNamesIDName = "__CLA____FldExtNamesID";
        private const string m_fldNamesName = "__CLA____FldNames";

        /// <summary>
        /// Codes passed to ErrData through err; 0 clears the error.
        /// </summary>
        private const int errNoError = 0;
        private const int errEntryNotFound = 30;
        private const int errRecordNotFound = 35;
        private const int errInvalidKeyDescr = 75;

        //constructor
        public CQueue()
        {
            Init();
        }

        //auxiliarry functions
        //private methods

        private void Init()
		{
            m_Sorts = new CQKey[m_nMaxSorts];
            m_Sorts[0] = new CQKey();
			m_nSorts = 1;
			// The counter starts from the current ticks rather than zero, so it is reseeded each
			// time __FREE calls Init.
			m_nChanges = System.DateTime.Now.Ticks;
		}

        //functions used by compiler generated code

        public virtual void __CLA_CopyFrom(object obj)
		{
			// Any object that is not a CQueue fails this cast with InvalidCastException.
			CQueue q = (CQueue)obj;
			m_nSorts = q.m_nSorts;
			m_nChanges = q.m_nChanges;
			// The buffer and the CQKey orders are assigned by reference, so both queues then share
			// the same orders; the current record and position are not copied.
			m_rec = q.m_rec;
			int j = 0;
			foreach (CQKey k in q.m_Sorts)
			{
				m_Sorts[j] = k;				
				j++;
			}
		}

		public IQRecord __GetRecord()
		{
			return m_rec;
		}


		public int __RECORDS()
		{
			lock(this)
			{
				err(errNoError);
				// Without a main order there are no records to count.
				if (m_nSorts == 0) return 0;
				return m_Sorts[0].Count;
				
			}
		}

		public void __ADD(int pos)
		{
			lock(this)
			{

				err(errNoError);
				// pos is 1-based: with 5 records, pos 3 becomes index 2, while pos 0 or pos 7
				// becomes -1, which is what QAdd is given in place of an index.
				if (pos == 0 || pos > __RECORDS())
					pos = -1;
				else
					pos--;
				// A clone is stored so that later changes to the buffer do not alter the queued
				// record.
				IQRecord rec = __GetRecord().__CLA___Clone();
				int npos = m_Sorts[0].QAdd(rec, pos);
				for (int i = 1; i<m_nSorts; i++)
				{
					// Each secondary order receives the same record object and places it by its
					// own key.
					m_Sorts[i].QAdd(rec);
				}
				m_nCurPos = npos;
				m_CurRecord = rec;
				m_nChanges++;


			}

		}
        public void __ADD(string name)
        {


            // The name string is converted into numeric key codes; an unknown field name sets the
            // key error and nothing is added.
            int[] keys = ParseKeys(name);
            if (keys == null)
            {
                err(errInvalidKeyDescr);
                return;
            };
		
            __ADD(keys);
        }
		public void __FREE()
        {
			lock(this)
			{

                // All slots are emptied and Init then builds a fresh, empty main order, so every
                // secondary order is lost.
                System.Array.Clear(m_Sorts, 0, m_Sorts.Length);
				m_nSorts = 0;
				m_CurRecord = null;
				m_nCurPos = -1;
                Init();


			}

			
		}

        //Queue functions implementations
        public void __ADD(int[] keys)
        {
            lock (this)
            {
                err(errNoError);
                // The requested order becomes slot 0 or 1 before the add, which matters when the
                // queue is empty, because the key then replaces the main order.
                UsingKey(keys);
                _Add();


            }
        }
        public void __ADD(QueCompareFunc cf)
        {
            lock (this)
            {
                err(errNoError);
                UsingKey(cf);
                _Add();


            }
        }
        private void _Add()
        {
            IQRecord rec = __GetRecord().__CLA___Clone();
            // A sorted main order places the record by its key; otherwise -1 is passed in place of
            // an index, as in __ADD(int).
            if (m_Sorts[0].IsSorted())
            {
                m_nCurPos = m_Sorts[0].QAdd(rec);
            }
            else
            {
                m_nCurPos = m_Sorts[0].QAdd(rec, -1);
            }
            m_CurRecord = rec;
            for (int i = 1; i < m_nSorts; i++)
            {
                m_Sorts[i].QAdd(rec);
            }
            m_nChanges++;


        }



		public void __GET(int pos)
		{
			lock(this)
			{

				err(errNoError);
				// The current record is cleared first, so a failed get leaves none for __PUT or
				// __DELETE.
				m_nCurPos = -1;
				m_CurRecord = null;
				if (pos == 0 || pos > __RECORDS())
				{
					err(errEntryNotFound);
					return;
				}
				else
					pos--;
				// The stored record is kept as current and only its values are copied into the
				// buffer.
				m_CurRecord = (IQRecord)m_Sorts[0][pos];
				m_nCurPos = pos;
				__GetRecord().__CLA___CopyFrom(m_CurRecord);


			}

		}
        public void __GET(string name)
        {
            int[] keys = ParseKeys(name);
            if (keys == null)
            {
                err(errInvalidKeyDescr);
                return;
            };
            __GET(keys);


        }
        public void __GET(int[] keys)
        {
            lock (this)
            {
                // UsingKey returns 0 when the key is the main order and 1 otherwise, and _Get
                // searches that slot.
                int key = UsingKey(keys);
                _Get(key);


            }
        }
        public void __GET(QueCompareFunc cf)
        {
            lock (this)
            {
                int key = UsingKey(cf);
                _Get(key);


            }
        }
        private void _Get(int nKey)
        {
            err(errNoError);
            m_nCurPos = -1;
            m_CurRecord = null;
            CQKey key = m_Sorts[nKey];
            IQRecord rec = __GetRecord();
            // The buffer's key values are searched for; a negative result means no match.
            int n = key.FindFirst(rec);
            if (n < 0)
            {
                err(errEntryNotFound);
                return;
            }
            // An index found in a secondary order is not a main-order position, so m_nCurPos stays
            // -1 and __POINTER later looks the record up.
            if (nKey == 0)
                m_nCurPos = n;
            m_CurRecord = (IQRecord)key[n];
            __GetRecord().__CLA___CopyFrom(m_CurRecord);
        }



		public void __DELETE()
		{
			lock(this)
			{

				err(errNoError);
				if (m_CurRecord == null)
				{
					err(errEntryNotFound);
					return;
				}
				if (m_nCurPos == -1)
					m_nCurPos = m_Sorts[0].FindExact(m_CurRecord);
				m_Sorts[0].QDelete(m_nCurPos);
				for (int i = 1; i<m_nSorts; i++)
				{
					// Secondary orders are sorted by other keys, so the record's index is looked
					// up separately in each one.
					int n = m_Sorts[i].FindExact(m_CurRecord);
					m_Sorts[i].QDelete(n);
				}
				m_CurRecord = null;
				m_nChanges++;


			}

		}

		public int __POINTER()
		{
			lock(this)
			{

				// The result is 1-based; a current record found at main-order index 4 gives 5, and
				// with no current record the result is 0.
				if (m_nCurPos < 0) {
					if (m_CurRecord != null) {
						m_nCurPos = m_Sorts[0].FindExact(m_CurRecord);
						return m_nCurPos + 1;
					}
					return 0;
				}
				return m_nCurPos + 1;


			}

		}
		public int __POSITION()
		{
			lock(this)
			{

				// An empty queue or an unsorted main order sets the record-not-found error and
				// returns 0.
				if (__RECORDS() == 0)
				{
					err(errRecordNotFound);
					return 0;
				}
				if (!m_Sorts[0].IsSorted())
				{
					err(errRecordNotFound);
					return 0;
				}
                IQRecord rec = __GetRecord();
				int npos = m_Sorts[0].FindFirst(rec);
				// A negative search result is complemented into an index, then made 1-based: -3
				// becomes 2, then 3.
				if (npos < 0)
					npos = ~npos;
				npos ++;
				return npos;


			}

		}
		
	
		/// <summary>
		/// Read without taking the lock.
		/// </summary>
		public long __CHANGES()
		{
			return m_nChanges;
		}

		public void __PUT()
		{
			lock(this)
			{

				err(errNoError);
				if (m_CurRecord == null)
				{
					err(errEntryNotFound);
					return;
				}
				int position = -1;
				// The position is only needed when the main order is sorted, where CheckSorted is
				// handed it after the values change.
				if (m_Sorts[0].IsSorted())
					position = __POINTER()-1;
				for (int i = 1; i<m_nSorts; i++)
				{
					// The record is taken out of the secondary orders before its values change,
					// because each order places it by its current values; the main order keeps it
					// where it is.
					m_Sorts[i].QDelete(m_CurRecord);
				}

                m_CurRecord.__CLA___CopyFrom(__GetRecord());

				if (position!=-1)
					m_Sorts[0].CheckSorted(position);
				for (int i = 1; i<m_nSorts; i++)
				{
					m_Sorts[i].QAdd(m_CurRecord);
				}
				m_nChanges++;


			}

		}
        public void __PUT(string name)
        {
            int[] keys = ParseKeys(name);
            if (keys == null)
            {
                err(errInvalidKeyDescr);
                return;
            };
            __PUT(keys);
        }
        public void __PUT(int[] keys)
        {
            lock (this)
            {
                err(errNoError);
                // The named order is made active, then __Put moves the changed record within every
                // order.
                UsingKey(keys);
                __Put();


            }
        }
        public void __PUT(QueCompareFunc cf)
        {
            lock (this)
            {
                err(errNoError);
                UsingKey(cf);
                __Put();


            }
        }

        private int[] ParseKeys(string name)
        {
            string [] keys;
            int []co;
            string currk = null;
            // Each comma-separated field may start with '+' (ascending, the default) or '-'
            // (descending).
            keys = name.Split(',');
            co = new int[keys.Length];
            int i = 0;
            foreach (string k in keys)
            {
                bool asc;
                if (k[0] == '+')
                {
                    currk = k.Substring(1);
                    asc = true;
                }
                else if (k[0] == '-')
                {
                    currk = k.Substring(1);
                    asc = false;
                }
                else
                {
                    currk = k;
                    asc = true;
                }
                int index = FindName(currk);
                if (index < 0)
                    return null;
                // Field indexes become 1-based and descending fields negative, so "+a,-b" with a
                // at index 0 and b at index 2 gives {1, -3}.
                index++;
                if (!asc) index = -index;
                co[i] = index;
                i++;
   
            }
            return co;

         }
        private int FindNameInType(string name, Type tp)
        {
            // The record type holds a static Hashtable from field name to index; a missing field
            // or an unknown name gives -1.
            FieldInfo fi = tp.GetField(m_fldExtNamesIDName);
            if (fi == null) return -1;
            Hashtable ht = (Hashtable)fi.GetValue(null);
            object o = ht[name];
            if (o == null) return -1;
            return (int)o;
        }
        private int FindName(string name)
        {
            Type tp = __GetRecord().GetType();
            return FindNameInType(name, tp);
        }

        private void __Put()
        {
            // With an unsorted main order the plain __PUT is used instead; it runs under the same
            // lock, which C# lets a thread take again.
            if (!m_Sorts[0].IsSorted())
            {
                __PUT();
                return;
            }
            if (m_CurRecord == null)
            {
                err(errEntryNotFound);
                return;
            }
            // The record is removed from every order, including slot 0, before its fields change,
            // and then added back to each of them by its new values.
            for (int i = 0; i<m_nSorts; i++)
            {
                m_Sorts[i].QDelete(m_CurRecord);
            }
            

            m_CurRecord.__CLA___CopyFrom(__GetRecord());
            
            for (int i = 0; i<m_nSorts; i++)
            {
                m_Sorts[i].QAdd(m_CurRecord);
            }
            // The record may have moved within the main order, so the position is reset and
            // __POINTER recomputes it on demand.
            m_nCurPos = -1;
            m_nChanges++;

        }
        public void __SORT(string name)
        {
            int[] keys = ParseKeys(name);
            if (keys == null)
            {
                err(errInvalidKeyDescr);
                return;
            };
            __SORT(keys);
        }
        public void __SORT(int[] keys)
        {
			lock(this)
			{

				// Sorting an empty queue does nothing and leaves the orders as they were.
				if (__RECORDS() == 0)
					return;
				int nKey = FindMatchKey(keys);
				CQKey key = null;
				if (nKey < 0) {
					// An order not yet kept is built with the main order as its collection and
					// then replaces it.
					key = new CQKey(keys, m_Sorts[0]);
				}
				__AuxSort(nKey, key);


			}
        }
        public void __SORT (QueCompareFunc cf)
        {
			lock(this)
			{

				if (__RECORDS() == 0)
					return;
				int nKey = FindMatchKey(cf);
				CQKey key = null;
				if (nKey < 0) {
					key = new CQKey(cf, m_Sorts[0]);
				}
				__AuxSort(nKey, key);


			}
        }
        private void __AuxSort (int nKey, CQKey key)
		{
			// Positions change with the new main order, so the cached index is dropped.
			m_nCurPos = -1;
			if (nKey < 0) {
				m_Sorts[0] = key;
			}
			else {
				// An existing secondary order is promoted to slot 0 and its old slot removed; for
				// nKey 0, RemoveKey does nothing.
				m_Sorts[0] = m_Sorts[nKey];
				RemoveKey(nKey);
			}
			m_nChanges ++;
        }

		private void err(int nCode)
		{
			if (nCode == 0)
			{
				ErrData.ClearError();
				return;
			}
			// Unlisted codes get this generic message.
			string sMessage = "An error occured";
			switch (nCode)
			{
				case errEntryNotFound:
					sMessage = "Entry not found";
					break;
				case errRecordNotFound:
					sMessage = "Record not found";
					break;
				case errInvalidKeyDescr:
					sMessage = "Invalid Field Type Descriptor";
					break;
                default:
                    break;
			}
			ErrData.SetError(nCode, sMessage);
            return;
		}

        int 
        UsingKey (int[] keys)
        {
			int nKey = FindMatchKey(keys);
			CQKey key = null;
			// A key matching no kept order is built over the main order, or over an empty list
			// when no main order exists.
			if (nKey < 0) {
				ArrayList col;
				if (m_nSorts>0)
					col = m_Sorts[0];
				else
					col = new ArrayList ();

						key = new CQKey (keys, col);
			}
            return ShiftKey(nKey, key);
		}
		
		int UsingKey (QueCompareFunc cf)
		{
			int nKey = FindMatchKey (cf);
			CQKey key = null;
			if (nKey < 0) {
				ArrayList col;
				if (m_nSorts>0)
					col = m_Sorts[0];
				else
					col = new ArrayList ();
						key = new CQKey(cf, col);
			}
                
			return ShiftKey(nKey, key);
		}


		/// <summary>
		/// Returns the slot the key ends up in: 0 when it is or becomes the main order, otherwise
		/// 1.
		/// </summary>
		private int ShiftKey(int nKey , CQKey key)
		{
			if (nKey == 0) return 0;
			if (nKey == 1) return 1;
			if (nKey < 0) {
				// A new key becomes a secondary order only when records exist; on an empty queue
				// it replaces the main order instead.
				if (m_nSorts>0 && m_Sorts[0].Count>0) {
					if (m_nSorts < m_nMaxSorts) {
						m_Sorts[m_nSorts] = key;
						m_nSorts++;
					}
					else {
						// When all 16 slots are used, the last slot, which MakeFirstKey has moved
						// furthest from the front, is overwritten.
						m_Sorts[m_nSorts - 1] = key;
					}
					nKey = m_nSorts - 1;
				}
				else {
					m_Sorts[0] = key;
					if (m_nSorts == 0)
						m_nSorts = 1;
					return 0;
				}
			}
			MakeFirstKey (nKey);
			return 1;
		}

		/// <summary>
		/// Shifts later orders down one slot: with 4 orders, RemoveKey(1) moves slots 2 and 3 into
		/// 1 and 2 and leaves 3 orders.
		/// </summary>
		void RemoveKey (int nKey)
		{
			if (nKey == 0) return ;
			for (int i = nKey; i < (m_nSorts-1); i ++)
			{
                m_Sorts[i] =  m_Sorts[i+1];
			}
			m_nSorts --;
		}

		/// <summary>
		/// Keeps only the main order; with bDestroyMainSort it is also marked unsorted, so later
		/// adds take the unsorted path.
		/// </summary>
		private void DestroySorts(bool bDestroyMainSort) {
			for (int i = 1; i < m_nSorts; i ++) {
     m_Sorts[i] = null;
			}
			
			m_nSorts = 1; 
			if (bDestroyMainSort) {
				m_Sorts[0].SetNotSorted();
			}
		}


        /// <summary>
        /// Moves the order at nKey to slot 1 and shifts slots 1 to nKey-1 up one: for nKey 3, slot
        /// 1 goes to 2, slot 2 to 3, and the old slot 3 becomes 1.
        /// </summary>
        private void MakeFirstKey(int nKey)	
		{
			CQKey key = m_Sorts[nKey];
			for (int i = nKey; i > 1; i --) {
				m_Sorts [i] = m_Sorts [i-1];
			}
			m_Sorts [1] =key;
		}

		private int FindMatchKey(int[] keys)
		{
			for (int i = 0; i < m_nSorts; i ++) {
				if (m_Sorts [i].MatchKey(keys))
					return i;
			}
			return -1;
		}
		private int FindMatchKey(QueCompareFunc cf)
		{
			for (int i = 0; i < m_nSorts; i ++) {
				if (m_Sorts [i].MatchKey(cf))
					return i;
			}
			return -1;
		}



        //ITypedList Implementation
        public virtual PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
        {
            // Returns null here; GetItemProperties hands its result on unchanged, so derived
            // queues supply the property descriptors.
            return null;
        }

        //IList Implementation
        #region IList Members

        public bool IsReadOnly
        {
            get { return false; }
        }

        public object this[int index]
        {
            get
            {
                // Reading and writing by index both drop the secondary orders and mark the main
                // order unsorted.
                DestroySorts(true);
				return m_Sorts[0][index];
            }
            set
            {
                DestroySorts(true);
				m_Sorts[0][index] = value;
           }
        }

        public void RemoveAt(int index)
        {
            // Removing items leaves the rest in order, so only the secondary orders are dropped
            // and the main order keeps its sorted state.
            DestroySorts(false);
			m_Sorts[0].RemoveAt(index);
        }
		private Type GetRecordType()
		{
			return __GetRecord().GetType();
		}

        public void Insert(int index, object value)
        {
			Type tp = GetRecordType();
			// Values must be assignable to the buffer's record type; a null value fails at GetType
			// with NullReferenceException.
			if (tp.IsAssignableFrom(value.GetType()))
			{
				DestroySorts(true);
				m_Sorts[0].Insert(index, value);
				return;
			}
			throw new ArgumentException("Type of value incompatible with item's type of the list");
        }

        public void Remove(object value)
        {
            DestroySorts(false);
			m_Sorts[0].Remove(value);
        }

        public bool Contains(object value)
        {
			// Lookups use the main order directly and leave the secondary orders in place.
			return m_Sorts[0].Contains(value);
        }

        public void Clear()
        {
            DestroySorts(false);
			m_Sorts[0].Clear();
			// The current record and position are cleared with the items, so __PUT and __DELETE
			// then report entry not found.
			m_CurRecord = null;
			m_nCurPos = -1;
        }

        public int IndexOf(object value)
        {
			return m_Sorts[0].IndexOf(value);
        }

        public int Add(object value)
        {
			Type tp = GetRecordType();
			if (tp.IsAssignableFrom(value.GetType()))
			{
				DestroySorts(true);
				return m_Sorts[0].Add(value);
			}
			throw new ArgumentException("Type of value incompatible with item's type of the list");
        }
        #endregion

        #region ICollection Members

        public bool IsFixedSize
        {
            get { return false; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public int Count
        {
            // Unlike __RECORDS, this neither locks nor clears the error state.
            get { return m_Sorts[0].Count; }
        }

        public void CopyTo(Array array, int index)
        {
			m_Sorts[0].CopyTo(array, index);
        }

        public object SyncRoot
        {
            get { return m_Sorts[0].SyncRoot; }
        }

        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            // Enumeration drops the secondary orders and marks the main order unsorted, as
            // indexing does.
            DestroySorts(true);
			return m_Sorts[0].GetEnumerator();
        }

        #endregion
  
        #region ITypedList Members

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Without accessors the properties are those of the buffer record itself.
            if (listAccessors == null || listAccessors.Length == 0)
            {
              return TypeDescriptor.GetProperties(__GetRecord());
            }

            // Only the last accessor decides the item type: an array property of Foo[] gives Foo,
            // a CQueue subclass gives the type of its public __Record property, and another IList
            // gives the type of its Item indexer.
            PropertyDescriptor pr = listAccessors[listAccessors.Length -1];
            Type tp = pr.PropertyType;

            Type tpm = tp;
            if (tp.HasElementType)
            {
                tpm = tp.GetElementType();
            }
            else if (tp.IsSubclassOf(typeof(CQueue)))
            {
                PropertyInfo pri = tp.GetProperty("__Record", BindingFlags.Instance | BindingFlags.Public);
                tpm = pri.PropertyType;
            }
            else if (tp.GetInterface("System.Collections.IList") != null)
            {
                PropertyInfo pri = tp.GetProperty("Item", BindingFlags.Instance | BindingFlags.Public); 
                if (pri == null)
                {
                    tpm = null;
                    if (pr is CSimplePropertyDescriptor)
                    {
                        // An IList without an Item property falls back to the type a
                        // CSimplePropertyDescriptor reports; if that is null, an empty collection
                        // is returned.
                        tpm = ((CSimplePropertyDescriptor)pr).GetContainedType();
                    }
                    if (tpm == null)
                        return new PropertyDescriptorCollection(null);
                }
                else
                    tpm = pri.PropertyType;
            }
            return __CLA___GetTypeProperties(tpm);
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            if (listAccessors == null || listAccessors.Length == 0)
            {
                // The top-level list is named by the runtime class name; nested lists by the last
                // accessor's name.
                return GetType().Name;
            }

            PropertyDescriptor pr = listAccessors[listAccessors.Length - 1];
            return pr.Name;
        }

        #endregion
    }
}
