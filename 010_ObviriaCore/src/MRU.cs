/*
 * Caches up to a set number of items by key and evicts the least recently used one. _Keys holds
 * recency order with the most recent first, and _Items holds the items. Every member that touches
 * them locks _Items, so the two stay in step across threads. Add places new keys first, and Get
 * moves a hit key back to first.
 */
using Obviria.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obviria.Core
{
    /// <summary>
    /// MRU = Most recently used; Cache with informations that are often accessed
    /// </summary>
    public class MRU<Item, Key> where Item : class
    {
        #region Members

        int _MaximumNumberOfElements;
        Dictionary<Key, Item> _Items;
        List<Key> _Keys;
        #endregion

        #region Methods
        public MRU(int maximumNumberOfElements)
        {
            _MaximumNumberOfElements = maximumNumberOfElements;
            _Items = new Dictionary<Key, Item>();
            _Keys = new List<Key>();
        }

        public void Add(Key key, Item item)
        {
            lock (_Items)
            {
                Item val;
                // An existing key is left as it is: its item is not replaced and its recency is
                // not refreshed.
                if (_Items.TryGetValue(key, out val)) return;

                if (_Keys.Count >= _MaximumNumberOfElements)
                {
                    // The last key is the least recently used one, and an IDisposable item is
                    // disposed on eviction. Delete and Clear drop items without disposing them.
                    int index = _Keys.Count - 1;
                    Key delKey = _Keys[index];
                    var delItem = _Items[delKey];
                    if (delItem is IDisposable)
                        (delItem as IDisposable).Dispose();
                    _Keys.RemoveAt(index);
                    _Items.Remove(delKey);
                }

                _Keys.Insert(0, key);
                _Items[key] = item;
            }
        }

        public bool Get(Key key, out Item item)
        {
            lock (_Items)
            {
                bool hasIt = _Items.TryGetValue(key, out item);
                if (!hasIt)
                {
                    item = default(Item);
                }
                else
                {
                    // Remove followed by Insert(0) takes time linear in the number of keys.
                    _Keys.Remove(key);
                    _Keys.Insert(0, key);
                }

                return hasIt;
            }
        }

        public List<Key> GetAllKeys()
        {
            List<Key> list;
            lock (_Items)
            {
                // A copy taken under the lock, in dictionary order rather than recency order.
                list = _Items.Keys.ToList();
            }
            return list;
        }

        public void Delete(Key key)
        {
            try
            {
                lock (_Items)
                {
                    bool b = _Items.Remove(key);
                    // Both removals run, and b stays true only if both succeeded; a missing key is
                    // logged rather than thrown.
                    b &= _Keys.Remove(key);
                    if (!b)
                        throw new Exception();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Dangerous exception in MRU when deleting an item; May lead in bad state", ex);
            }
        }

        public void Clear()
        {
            lock (_Items)
            {
                _Items.Clear();
                _Keys.Clear();
            }
        }

        #endregion
    }
}
