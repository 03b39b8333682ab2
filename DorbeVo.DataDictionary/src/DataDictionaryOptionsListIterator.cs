/*
 * Wraps a list of DDOption items so callers can read it as a string-to-string dictionary, with
 * each option's Property as the key and its Value rendered by ToString as the value. Key lookups
 * in ContainsKey, Remove and the indexer go through the list's DeepFind for Option items. Keys,
 * Values, CopyTo, TryGetValue and the generic enumerator walk the list in its own order instead.
 * The indexer setter and Remove change the wrapped list or its options in place. The index and
 * current fields are used only by MoveNext, Reset and Current, and GetEnumerator does not use
 * them.
 */
using System;
using System.Collections.Generic;

namespace DorbeVo.DataDictionary
{
  /// <summary>
  /// Adapts a DataDictionaryItemList&lt;DDOption&gt; to IDictionary&lt;string, string&gt;, keyed by
  /// each option's Property. The instance also implements IEnumerator, but GetEnumerator hands out a
  /// separate iterator for each walk.
  /// </summary>
  public  class DataDictionaryOptionsListIterator : IDictionary<string, string>, IEnumerator<KeyValuePair<string, string>>
    {
        /// <summary>
        /// Every member reads or changes the list passed to the constructor.
        /// </summary>
        DataDictionaryItemList<DDOption> list;
        KeyValuePair<string, string> current = new KeyValuePair<string, string>();
        /// <summary>
        /// Position of the next option MoveNext will read. It starts at 0 and is moved past the end
        /// once enumeration finishes.
        /// </summary>
        int index;

        public DataDictionaryOptionsListIterator(DataDictionaryItemList<DDOption> list)
        {
            this.list = list;
        }

        #region IDictionary<string,string> Members

        public void Add(string key, string value)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool ContainsKey(string key)
        {
            return list.DeepFind(key, DictionaryItemType.Option) != null;
        }

        public ICollection<string> Keys
        {
            get 
            {
                var col = new List<string>();
                // Each access builds a new list in enumeration order, so Keys and Values line up
                // index for index.
                foreach(DDOption option in this.list)
                {
                    col.Add(option.Property);
                }
                return col;
            }
        }

        public bool Remove(string key)
        {
            DataDictionaryItem item = list.DeepFind(key, DictionaryItemType.Option);
            // Removal happens only when DeepFind returns a labeled item whose Label also equals
            // the key. Any other result leaves the list unchanged and returns false.
            if (item != null && item is DDLabeledItem && ((DDLabeledItem)item).Label.Equals(key))
            {
                list.Remove((DDOption)item);
                return true;
            }
            return false;
        }

        public bool TryGetValue(string key, out string value)
        {
            // Unlike ContainsKey and the indexer, this scans the list's own enumeration and
            // compares Property with ==. On a miss it yields string.Empty and returns false.
            foreach (DDOption option in this.list)
            {
                if (option.Property == key)
                {
                    value = option.Value.ToString();
                    return true;
                }
            }
            value = string.Empty;
            return false;
        }

        public ICollection<string> Values
        {
            get
            {
                var col = new List<string>();
                foreach (DDOption option in this.list)
                {
                    col.Add(option.Value.ToString());
                }
                return col;
            }
        }

        public string this[string key]
        {
            get
            {
                // A missing key reads as string.Empty instead of throwing, and the setter below
                // silently ignores a missing key.
                var option = list.DeepFind(key, DictionaryItemType.Option) as DDOption;
                if (option != null)
                    return option.Value.ToString();
                return string.Empty;
            }
            set
            {
                var option = list.DeepFind(key, DictionaryItemType.Option) as DDOption;
                if (option != null)
                    option.Value = value;
            }
        }

        #endregion

        #region ICollection<KeyValuePair<string,string>> Members

        public void Add(KeyValuePair<string, string> item)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool Contains(KeyValuePair<string, string> item)
        {
            // Only the key is checked; the pair's value is ignored.
            return ContainsKey(item.Key);
        }

        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            // Writes one pair per option starting at arrayIndex. With 3 options and arrayIndex 1,
            // slots 1, 2 and 3 are filled, so the array needs a length of at least 4 or the array
            // store throws.
            var index = arrayIndex;
            foreach(DDOption option in this.list)
            {
                array[index] = new KeyValuePair<string, string>(option.Property, option.Value.ToString());
                index++;
            }
        }

        public bool Remove(KeyValuePair<string, string> item)
        {
            return Remove(item.Key);
        }
        #endregion

        #region IEnumerable<KeyValuePair<string,string>> Members

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            // Each call yields a fresh iterator over the list, so every foreach starts at the
            // beginning and nested loops keep their own position.
            foreach (DDOption option in this.list)
            {
                yield return new KeyValuePair<string, string>(option.Property, option.Value.ToString());
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion

        #region IEnumerator<KeyValuePair<string,string>> Members

        public KeyValuePair<string, string> Current
        {
            get { return current; }
        }
        #endregion

        #region IEnumerator Members
        object System.Collections.IEnumerator.Current
        {
            get { return current; }
        }

        public bool MoveNext()
        {
            // With 2 options, successive calls return true, true, then false, leaving index at 3.
            // Later calls keep returning false until Reset.
            if (index < list.Count)
            {
                var option = list[index];
                current = new KeyValuePair<string, string>(option.Property, option.Value.ToString());
                index++;
                return true;
            }
            else
            {
                index = list.Count + 1;
                current = new KeyValuePair<string, string>();
                return false;
            }
        }

        public void Reset()
        {
            // Restores the starting state so the next MoveNext reads the first option again.
            index = 0;
            current = new KeyValuePair<string, string>();
        }

        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
        }

        #endregion

        #region ICollection<KeyValuePair<string,string>> Members


        public void Clear()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }
        #endregion
    }
}
