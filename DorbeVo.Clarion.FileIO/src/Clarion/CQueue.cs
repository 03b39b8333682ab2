/*
 * An in-memory queue of records whose rows are clones of the buffer record returned by
 * __GetRecord. Up to m_nMaxSorts CQKey orderings hold the same row objects: slot 0 is the main
 * order that positional ADD, GET, POINTER and POSITION use, and slots 1 and up are extra orders
 * kept in step by adding or deleting the same object in each. Key-based calls first run UsingKey
 * or FindMatchKey to pick or build an ordering. m_CurRecord and m_nCurPos remember the last row
 * touched so that PUT and DELETE act on it. The IList and ITypedList members expose slot 0 for
 * data binding and drop the extra orders first.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Clarion.File;
using Clarion.RTL;

namespace Clarion
{
	//
	// QUEUE object
	//
	public abstract class CQueue : IList, ITypedList
	{
		/// <summary>
		/// When all slots are in use, ShiftKey overwrites the last slot instead of adding one.
		/// </summary>
		public const int m_nMaxSorts=16;
			
		/// <summary>
		/// FindNameInType reads a static Hashtable with this name from the record type by
		/// reflection, mapping field names to integer ids.
		/// </summary>
		const string m_fldExtNamesIDName="__CLA____FldExtNamesID";
		const string m_fldNamesName="__CLA____FldNames";

		/// <summary>
		/// Seeded with the current tick count in Init and incremented by each ADD, PUT, DELETE and
		/// SORT, so callers compare two __CHANGES results to detect a change.
		/// </summary>
		long		m_nChanges;
		/// <summary>
		/// Slot 0 is the main order; positions reported to callers are indexes into it.
		/// </summary>
		CQKey[] 	m_Sorts;
		/// <summary>
		/// Number of live slots; it stays 0 until the first add even though slot 0 already holds an
		/// empty key, which is why __RECORDS checks it.
		/// </summary>
		int			m_nSorts;
		IQRecord	m_CurRecord;  // current record in View
		/// <summary>
		/// Zero-based, and -1 when unknown; __POINTER and __DELETE then recover it with FindExact
		/// on m_CurRecord.
		/// </summary>
		int 		m_nCurPos=-1;  // current position of record in main 'main' list

		//
		// final field of row object
		//
		protected IQRecord m_rec;

		public CQueue()
		{
			Init();
		}

		private void Init()
		{
			// Only slot 0 is filled; the other slots stay null until ShiftKey assigns them.
			m_Sorts=new CQKey[m_nMaxSorts];

			//create a default sort
			m_Sorts[0]=new CQKey();

			m_nSorts=0;
			m_nChanges=DateTime.Now.Ticks;
		}

		public virtual void __CLA_CopyFrom(object obj)
		{
			CQueue	objQue=(CQueue)obj;
			// References are assigned, so both queues then share the same record and CQKey objects
			// rather than copies.
			m_nSorts  =objQue.m_nSorts;
			m_nChanges=objQue.m_nChanges;
			m_rec	  =objQue.m_rec;
			int nKeys=0;

			foreach(CQKey key in objQue.m_Sorts)
			{
				m_Sorts[nKeys]=key;
				nKeys++;
			}

		}

		public IQRecord __GetRecord(){
			return m_rec;
		}

		//---
		public int __RECORDS()
		{
			lock(this)
			{
				err(0);
				if ( m_nSorts==0 )
					return 0;
				return m_Sorts[0].Count;
			}
		}

		//---
		public void __ADD(int pos)
		{
			lock(this)
			{
				err(0);
			    // pos is 1-based; 0 or a value past the count means append (-1). With 5 records,
			    // pos 3 becomes index 2.
			    if ( pos==0 || pos > __RECORDS() )
			        pos=-1;
			    else
			        pos--;

				IQRecord rec;
				// Storing a clone lets the caller keep changing the buffer without altering the
				// stored row.
				rec=__GetRecord().__CLA___Clone();

				if ( m_nSorts==0 )
					m_nSorts=1;

				// Only the main order takes the explicit position; each other order places the row
				// by its own key.
				int nOutPos=m_Sorts[0].QAdd(rec, pos);
				for (int i=1;i<m_nSorts;i++)
					m_Sorts[i].QAdd(rec);
				m_nCurPos=nOutPos;
				m_CurRecord=rec;
				m_nChanges++;
			}
		}

		//---
		public void __ADD(string name)
		{
			// ParseKeys returns null when any name is unknown, which is reported as error 75.
			int [] keys=ParseKeys(name);
			if ( keys==null )
			{
				err(75);
				return;
			}
			__ADD(keys);
		}

        // clear out a table for reuse
        public void __FREE()
        {
            lock (this)
            {
                // Clearing every slot and then running Init leaves one empty main key, a zero
                // count and a fresh change counter.
                Array.Clear(m_Sorts, 0, m_Sorts.Length);
                this.m_nSorts = 0;
                this.m_CurRecord = null;
                this.m_nCurPos = -1;
                this.Init();
            }
        }

        //---
		public void __ADD(int[] keys)
		{
			lock(this)
			{
				err(0);
				
				// UsingKey puts the requested ordering into slot 0 or 1 so _Add inserts through
				// it.
				UsingKey(keys);
				_Add();
			}
		}

		public void __ADD(QueCompareFunc cf)
		{
			lock(this)
			{
				err(0);
				
				UsingKey(cf);
				_Add();
			}
		}

		private void _Add()
		{
			//
			// We need to clone the record so that we don't destroy the current key
			//
			IQRecord rec=(IQRecord)__GetRecord().__CLA___Clone();

			//if main sort API exists insert by it, otherwise just append
			if ( m_Sorts[0].IsSorted() )
				m_nCurPos=m_Sorts[0].QAdd(rec);
			else
				m_nCurPos=m_Sorts[0].QAdd(rec, -1);
			m_CurRecord=rec;

			// The same clone object goes into every order, so a later PUT edits one shared row.
			for (int i=1;i<m_nSorts;i++)
				m_Sorts[i].QAdd(rec);
			m_nChanges++;
		}

		//---
		public void __GET(int pos)
		{
			lock(this)
			{
				err(0);
				// The current row is cleared first so a failed GET leaves nothing for PUT or
				// DELETE to act on.
				m_nCurPos=-1;
				m_CurRecord=null;

				//if no records
				if ( pos==0 || pos > __RECORDS() )
				{
					err(30);
					return;
				}

				pos--;
				
				//
				// We keep the reference to the current row, so that PUT / DELETE can work on
				// this particular row, even if the key has changed.
				//
				m_CurRecord=(IQRecord)m_Sorts[0][pos];
				m_nCurPos=pos;
				// The stored row is copied into the buffer; the buffer itself is never stored.
				__GetRecord().__CLA___CopyFrom(m_CurRecord);
			}
		}

		//---
		public void __GET(string name)
		{
			int [] keys=ParseKeys(name);
			if ( keys==null )
			{
				err(75);
				return;
			}
			__GET(keys);
		}

		//---
		public void __GET(int [] keys)
		{
			lock(this)
			{
				// nKey is the slot chosen by UsingKey: 0 for the main order, otherwise 1.
				int nKey=UsingKey(keys);
				_Get(nKey);
			}
		}

		//---
		public void __GET(QueCompareFunc cf)
		{
			lock(this)
			{
				int nKey=UsingKey(cf);
				_Get(nKey);
			}
		}

		private void _Get(int nKey)
		{
			err(0);
			m_nCurPos=-1;
			m_CurRecord=null;
			CQKey key=(CQKey)m_Sorts[nKey];
			IQRecord rec=__GetRecord();
			// FindFirst returns a negative value when no row matches the buffer's key values.
			int nPos=key.FindFirst(rec);
			if ( nPos < 0 )
			{
				err(30);
				return;
			}
			// Only an index in the main order is a valid pointer; for other slots it stays -1 and
			// __POINTER looks it up later.
			if ( nKey==0 )
				m_nCurPos=nPos;

			//
			// We keep the reference to the current row, so that PUT / DELETE can work on
			// this particular row, even if the key has changed.
			//
			m_CurRecord=(IQRecord)key[nPos];
			__GetRecord().__CLA___CopyFrom(m_CurRecord);
		}

		//---
		public void __DELETE()
		{
			lock(this)
			{
				err(0);
				if ( m_CurRecord==null )
				{
					err(30);
					return;
				}
			
				// After a key-based GET on a secondary order the main index is unknown, so it is
				// found by object identity.
				if ( m_nCurPos==-1 )
					m_nCurPos=m_Sorts[0].FindExact(m_CurRecord);
				m_Sorts[0].QDelete(m_nCurPos);
				
				for (int i=1;i<m_nSorts;i++)
				{
					// Each secondary order holds the row at its own index, so the row is located
					// separately in each.
					int nPos=m_Sorts[i].FindExact(m_CurRecord);
					m_Sorts[i].QDelete(nPos);
				}
				m_CurRecord=null;
				m_nChanges++;
			}
		}

		//---
		public int __POINTER()
		{
			lock(this)
			{
				if ( m_nCurPos < 0 )
				{
					if ( m_CurRecord==null  )
						return 0;
					// The looked-up index is cached so repeated calls skip the search.
					m_nCurPos=m_Sorts[0].FindExact(m_CurRecord);
					return m_nCurPos+1;
				}
				return m_nCurPos+1;
			}
		}

		//---
		public int __POSITION ()
		{
			lock(this)
			{
				if ( __RECORDS()==0 ) 
				{
					err(35);
					return 0;
				}
				
				// Without a main sort the buffer has no defined place, so error 35 is raised.
				if ( ! m_Sorts[0].IsSorted() )
				{
					err( 35);
					return 0;
				}
				IQRecord rec=__GetRecord();
				int nPos=m_Sorts[0].FindFirst(rec);
				// A negative result is the complement of the insertion point: -3 becomes 2, so 3
				// is returned.
				if ( nPos < 0 )
					nPos=~nPos;
				nPos++;
				return nPos;
			}
		}

		//---
		public long __CHANGES()
		{
			return m_nChanges;
		}

		//---
		public void __PUT()
		{
			lock(this)
			{
				err(0);
				if ( m_CurRecord==null )
				{
					err(30);
					return;
				}

				// The index is taken before the values change so CheckSorted can reposition the
				// row in the main order.
				int nPos=-1;
				if ( m_Sorts[0].IsSorted() )
					nPos=__POINTER()-1;

				// Secondary orders drop the row before its values change and take it back
				// afterwards, so each places it by the new values.
				for (int i=1;i<m_nSorts;i++)
					m_Sorts[i].QDelete(m_CurRecord);

				m_CurRecord.__CLA___CopyFrom(__GetRecord());
				if ( nPos!=-1 )
					m_Sorts[0].CheckSorted(nPos);

				for (int i=1;i<m_nSorts;i++)
					m_Sorts[i].QAdd(m_CurRecord);
				m_nChanges++;
			}
		}

		//---
		public void __PUT(string name)
		{
			int [] keys=ParseKeys(name);
			if ( keys==null )
			{
				err(75);
				return;
			}
			__PUT(keys);
		}

		//---
		public void __PUT(int [] keys)
		{
			lock(this)
			{
				err(0);
				UsingKey(keys);
				__Put();
			}
		}

		//---
		public void __PUT(QueCompareFunc cf)
		{
			lock(this)
			{
				err(0);
				UsingKey(cf);
				__Put();
			}
		}

		private int [] ParseKeys(string name)
		{
			// Each comma-separated entry is an optional + or - followed by a field name; the
			// result holds signed 1-based ids, so "-Price" with id 2 becomes -3.
			string [] keyStr=name.Split(',');
			int [] keys=new int[keyStr.Length];
			string newKey=null;

			int i=0;
			foreach ( string key in keyStr )
			{
				bool bAsc;
				if ( key[0]=='+' )
				{
					newKey=key.Substring(1);
					bAsc=true;
				}
				else 
				if ( key[0]=='-' )
				{
					newKey=key.Substring(1);
					bAsc=false;
				}
				else
				{
					newKey=key;
					bAsc=true;
				}

				int nPos=FindName(newKey);
				if ( nPos < 0 )
					return null;

				nPos++;
				if ( bAsc==false )
					nPos=-nPos;
				keys[i]=nPos;
				i++;
			}
			return keys;
		}

		private int FindNameInType(string name, Type tp)
		{
			// get the hashtable with the field names and ids from the record
			FieldInfo nm=tp.GetField(m_fldExtNamesIDName);
			if ( nm==null )
				return -1;

			// The field is static, hence the null instance.
			Hashtable nmHash=(Hashtable)nm.GetValue(null);
			object objID=nmHash[name];
			if ( objID==null )
				return -1;

			return (int)objID;
		}

		private int FindName(string name)
		{
			Type tp=__GetRecord().GetType();
			int nPos=FindNameInType(name,tp);
			return nPos;
		}

		private void __Put()
		{
			// With no main sort the key has no effect, so this becomes a plain positional PUT.
			if ( ! m_Sorts[0].IsSorted() )
			{
				__PUT();
				return ;
			}

			if ( m_CurRecord==null )
			{
				err(30); // No current record (RTE No. 30)
				return;
			}

			//
			// We first delete the rec in all the views, then we copy the record from the file, and then re-add it to the
			// view. This way there is only 1 copy.
			//
			for (int i=0;i<m_nSorts;i++)
			{
				m_Sorts[i].QDelete(m_CurRecord);
			}

			m_CurRecord.__CLA___CopyFrom(__GetRecord());

			for (int i=0;i<m_nSorts;i++)
			{
				m_Sorts[i].QAdd(m_CurRecord);
			}
			// The row may have moved in the main order, so the cached index is dropped and
			// __POINTER recomputes it.
			m_nCurPos=-1;

			m_nChanges++;
		}

		//---
		public void __SORT(string name)
		{
			int [] keys=ParseKeys(name);
			if ( keys==null )
			{
				err(75);
				return;
			}
			__SORT(keys);
		}

		//---
		public void __SORT(int [] keys)
		{
			lock(this)
			{
				if ( __RECORDS()==0 )
					return;

				// A matching existing ordering is reused; otherwise a new key is built over the
				// main order's rows.
				int nPos=FindMatchKey(keys);
				CQKey key=null;
				if ( nPos < 0 )
					key=new CQKey(keys, m_Sorts[0]);

				__AuxSort(nPos, key);
			}
		}

		//---
		public void __SORT(QueCompareFunc cf)
		{
			lock(this)
			{
				if ( __RECORDS()==0 )
					return;

				int nPos=FindMatchKey(cf);
				CQKey key=null;
				if ( nPos < 0 )
					key=new CQKey(cf, m_Sorts[0]);

				__AuxSort(nPos, key);
			}
		}

		/// <summary>
		/// The chosen ordering becomes slot 0; a new key replaces the old main order, while an
		/// existing one moves from slot nKey and that slot is closed up.
		/// </summary>
		private void __AuxSort(int nKey, CQKey key)
		{
			m_nCurPos=-1;
			if ( nKey < 0 )
			{
				m_Sorts[0]=key;
			}
			else
			{
				m_Sorts[0]=m_Sorts[nKey];
				// RemoveKey shifts later slots down one and reduces the count, leaving no
				// duplicate of the new main order.
				RemoveKey(nKey);
			}
			m_nChanges++;
		}

		private void err(int nCode)
		{
			// Code 0 clears the shared error state; other codes set it with a short description.
			if ( nCode==0 )
				ErrData.ClearError();
			else
			{
				string sDesc="An error occured";
				switch(nCode)
				{
					case 30:
						sDesc="Entry not found";
					break;

					case 35:
						sDesc="Record not found";
					break;

					case 75:
						sDesc="Invalid Field Type Descriptor";
						break;

					default:
						break;
				}

				ErrData.SetError(nCode,sDesc);
			}
		}

		/// <summary>
		/// Returns the slot holding the requested ordering after rearranging: 0 when it is or
		/// replaces the main order, otherwise 1.
		/// </summary>
		private int UsingKey(int [] keys)
		{
			//
			// search all sorts to find a match
			//
			int nKeyPos=FindMatchKey(keys);

			//
			// create a sort wrapper
			//
			CQKey key=null;
			if ( nKeyPos < 0 )
			{
				ArrayList al;
				
				if ( m_nSorts>0 )
					al=m_Sorts[0];
				else
					al=new ArrayList();

				// The new key is built over the main order's row list, or an empty list when
				// nothing has been added yet.
				key=new CQKey(keys, al);
			}
			//
			// if the main sort is not a sorted list ( no SORT done )
			// then use the sort we just created. It will never be used to fetch data
			// only to move data
			//
			if ( m_nSorts==1 && ! m_Sorts[0].IsSorted() )
			{
				m_Sorts[0]=key;
				nKeyPos=0;
			}
			else
				nKeyPos=ShiftKey(nKeyPos, key);

			// ShiftKey moves the chosen ordering into slot 1 or installs a new one.
			return nKeyPos;
		}

		private int UsingKey(QueCompareFunc cf)
		{
			//
			// search all sorts to find a match
			//
			int nKeyPos=FindMatchKey(cf);

			//
			// create a sort wrapper
			//
			CQKey key=null;
			if ( nKeyPos < 0 )
			{
				ArrayList al;
				
				if ( m_nSorts>0 )
					al=m_Sorts[0];
				else
					al=new ArrayList();

				key=new CQKey(cf, al);
			}
			//
			// if the main sort is not a sorted list ( no SORT done )
			// then use the sort we just created. It will never be used to fetch data
			// only to move data
			//
			if ( m_nSorts==1 && ! m_Sorts[0].IsSorted() )
			{
				m_Sorts[0]=key;
				nKeyPos=0;
			}
			else
				nKeyPos=ShiftKey(nKeyPos, key);

			return nKeyPos;
		}


		/// <summary>
		/// Slots 0 and 1 are left in place. A new key is appended, or overwrites the last slot when
		/// full, and is then moved to slot 1. With keys in slots 0 to 4, a match at 3 moves slots 1
		/// and 2 to 2 and 3 and puts the old slot 3 in slot 1.
		/// </summary>
		private int ShiftKey(int nKey, CQKey key)
		{
			if ( nKey==0 ) return 0;
			if ( nKey==1 ) return 1;

			if ( nKey < 0 )
			{
				if ( m_nSorts > 0 && m_Sorts[0].Count>0 )
				{
					//Can still add a sort
					if ( m_nSorts < m_nMaxSorts )
					{
						m_Sorts[m_nSorts]=key;
						m_nSorts++;
					}
					else // Use last sort.... no other way
						m_Sorts[m_nSorts-1]=key;		

					nKey=m_nSorts-1;
				}
				else
				{
		
					//No file records, so forget the sorts, reset the keys and use the new sort
					m_Sorts[0]=key;
		
					// With no records the new key simply becomes the main order.
					if ( m_nSorts==0 )
						m_nSorts=1;

					return 0;
				}
			}
		
			MakeFirstKey(nKey);

			return 1;
		}


		private void RemoveKey(int nKey)
		{
			if ( nKey==0 )
				return;

			// Slots after nKey move down one; the now-extra last slot keeps its old reference but
			// lies past m_nSorts.
			for ( int i=nKey ; i < m_nSorts-1 ; i++ )
			{
				m_Sorts[i]=m_Sorts[i+1];
			}
			m_nSorts--;
		}
		
		/// <summary>
		/// IList edits touch only slot 0, so secondary orders are dropped. Inserts and sets can
		/// break the main order, so callers pass true to mark it unsorted; removals keep the order
		/// intact and pass false.
		/// </summary>
		private void DestroySorts(bool bDestroyMainSort)
		{
			for (int i=1 ; i < m_nSorts ; i++ )
				m_Sorts[i]=null;

			m_nSorts=1;
			
			if ( bDestroyMainSort ) 
				m_Sorts[0].SetNotSorted();
		}
		
		private void MakeFirstKey(int nKey)
		{
			CQKey key=m_Sorts[nKey];
			// Slots 1 to nKey-1 move up one to make room at slot 1.
			for ( int i=nKey ; i > 1 ; i-- )
				m_Sorts[i]=m_Sorts[i-1];
			m_Sorts[1]=key;
		}

		//Returns -1 if no key match
		private int FindMatchKey(int [] keys)
		{
			for ( int i=0 ; i < m_nSorts ; i++ )
			{
				CQKey key=(CQKey)m_Sorts[i];
				if ( key.MatchKey(keys) )
					return i;
			}
			return -1;
		}

		private int FindMatchKey(QueCompareFunc cf)
		{
			for ( int i=0 ; i < m_nSorts ; i++ )
			{
				CQKey key=(CQKey)m_Sorts[i];
				if ( key.MatchKey(cf) )
					return i;
			}
			return -1;
		}

		#region IList Members/IEntities

		public bool IsReadOnly
		{
			get { return false; }
		}

		public object this[System.Int32 index]
		{
			get
			{
				// Even a read collapses the sorts and marks the main order unsorted before
				// indexing it.
				DestroySorts(true);
				return m_Sorts[0][index];
			}
			set
			{
				DestroySorts(true);
				m_Sorts[0][index] = value;
			}
		}

		public void RemoveAt(System.Int32 index)
		{
			DestroySorts(false);
			m_Sorts[0].RemoveAt(index);
		}

		Type GetRecordType()
		{
			return __GetRecord().GetType();
		}

		public void Insert(System.Int32 index, System.Object value)
		{
			Type vieType = GetRecordType();
			// Only objects of the buffer record's type or a subtype are accepted.
			if (vieType.IsAssignableFrom(value.GetType()))
			{
				DestroySorts(true);
				m_Sorts[0].Insert(index, value);
				return;
			}

			throw new ArgumentException("Type of value incompatible with item's type of the list");
		}

		public void Remove(System.Object value)
		{
			DestroySorts(false);
			m_Sorts[0].Remove(value);
		}

		public bool Contains(System.Object value)
		{
			return m_Sorts[0].Contains(value);
		}

		public void Clear()
		{
			DestroySorts(false);
			m_Sorts[0].Clear();
			// Any remembered current row is forgotten because it is no longer in the list.
			m_CurRecord=null;
			m_nCurPos=-1;
		}

		public System.Int32 IndexOf(System.Object value)
		{
			return m_Sorts[0].IndexOf(value);
		}

		public System.Int32 Add(System.Object value)
		{
			Type vieType = GetRecordType();
			if (vieType.IsAssignableFrom(value.GetType()))
			{
				DestroySorts(true);
				return m_Sorts[0].Add(value);
			}
			throw new ArgumentException("Type of value incompatible with item's type of the list");
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public System.Int32 Count
		{
			get { return m_Sorts[0].Count; }
		}

		public void CopyTo(System.Array array, System.Int32 index)
		{
			m_Sorts[0].CopyTo(array, index);
		}

		public object SyncRoot
		{
			get { return m_Sorts[0].SyncRoot; }
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			// Enumeration sees the main order's list after the extra orders are dropped.
			DestroySorts(true);
			return m_Sorts[0].GetEnumerator();
		}
		#endregion

		#region ITypedList Members

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			// With no accessors the columns are the buffer record's properties.
			if (listAccessors == null || listAccessors.Length == 0)
				return TypeDescriptor.GetProperties(__GetRecord());

			PropertyDescriptor pd = listAccessors[listAccessors.Length - 1];

			Type pt = pd.PropertyType;
			Type t = pt;
			// Array types bind to their element type; a sub-queue binds to the type of its
			// __Record property.
			if (pt.HasElementType)
				t = pt.GetElementType();
			else
				if (pt.IsSubclassOf(typeof(CQueue)))
			{
				// this is a sub queue
				PropertyInfo pi = pt.GetProperty("__Record",
					BindingFlags.Instance | BindingFlags.Public);

				t = pi.PropertyType;

			}
			else
				if (pt.GetInterface("System.Collections.IList") != null)
			{
				// this is an embedded list
				PropertyInfo pi = pt.GetProperty("Item", 
						BindingFlags.Instance | BindingFlags.Public);
				// For a list with no public Item property, the contained type comes from a
				// CSimplePropertyDescriptor if available, else the collection is empty.
				if (pi == null)
				{
					t = null;
					if (pd is CSimplePropertyDescriptor)
						t = ((CSimplePropertyDescriptor)pd).GetContainedType();
					if (t == null)
						return new PropertyDescriptorCollection(null);
				}
				else
					t = pi.PropertyType;
			}

			// The base class returns null here; derived queues override it to describe the type.
			return __CLA___GetTypeProperties(t);
		}

		public virtual PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
		{
			return null;
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			// Without accessors the list is named after the queue's own class.
			if (listAccessors == null || listAccessors.Length == 0)
				return GetType().Name;

			PropertyDescriptor pd = listAccessors[listAccessors.Length - 1];

			return pd.Name;
		}

		#endregion
	}
}
