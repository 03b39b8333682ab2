/*
 * Chains dictionaries into nested scopes: each instance holds its own map and a link to an
 * enclosing scope. Lookups walk outward from the innermost map, so an inner entry shadows an outer
 * one with the same key, and a null previous ends the chain.
 */
using System.Collections.Generic;

namespace LINQToFileProvider.Data
{
    internal class ScopedDictionary<TKey, TValue>
    {
        private ScopedDictionary<TKey, TValue> previous;
        private Dictionary<TKey, TValue> map;

        public ScopedDictionary(ScopedDictionary<TKey, TValue> previous)
        {
            this.previous = previous;
            this.map = new Dictionary<TKey, TValue>();
        }

        public ScopedDictionary(ScopedDictionary<TKey, TValue> previous, IEnumerable<KeyValuePair<TKey, TValue>> pairs)
            : this(previous)
        {
            foreach (var p in pairs)
            {
                this.map.Add(p.Key, p.Value);
            }
        }

        /// <summary>
        /// Adds to this scope only. Dictionary.Add throws on a key already in this scope, but a key
        /// that exists only in an outer scope is accepted and shadows it.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            map.Add(key, value);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            for (ScopedDictionary<TKey, TValue> current = this; current != null; current = current.previous)
            {
                if (current.map.TryGetValue(key, out value))
                    return true;
            }
            value = default(TValue);
            return false;
        }

        public bool ContainsKey(TKey key)
        {
            for (ScopedDictionary<TKey, TValue> current = this; current != null; current = current.previous)
            {
                if (current.map.ContainsKey(key))
                    return true;
            }
            return false;
        }
    }
}
