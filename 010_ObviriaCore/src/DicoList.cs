/*
 * Groups items under string keys, creating each key's list on its first Add; Get returns null both
 * for an unknown key and for a key whose list is empty.
 */
using System.Collections.Generic;

namespace Obviria.Core
{
    public class DicoList<T>
    {
        public Dictionary<string, List<T>> _DicoList
        {
            get;
            set;
        }
        public DicoList()
        {
            _DicoList = new Dictionary<string, List<T>>();
        }
        public List<T> Get(string key)
        {
            List<T> list;
            if (!_DicoList.TryGetValue(key, out list))
                return null;
            if (list?.Count == 0)
                return null;
            return list;
        }
        /// <summary>
        /// Add an item to the key dico
        /// </summary>
        public void Add(string key, T item)
        {
            List<T> list;
            if (!_DicoList.TryGetValue(key, out list))
            {
                list = new List<T>();
                // Storing the new list before adding to it lets later Adds for the same key append
                // to this one list.
                _DicoList[key] = list;
            }
            list.Add(item);
        }
    }
}
