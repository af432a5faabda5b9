/*
 * Counts occurrences per key on a dictionary of ints. IncreaseCounter adds to a key's total,
 * starting from zero when the key is absent, and GetOrderedKeys lists keys from highest to lowest
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obviria.Core
{
    public class DicoOfCounter<key> : System.Collections.Generic.Dictionary<key,int>
    {
        public void IncreaseCounter(key item, int nbToIncrease = 1)
        {
            int count = 0;
            // When the key is missing, TryGetValue leaves count at 0, so IncreaseCounter(k, 3) on
            // a new key stores 3.
            this.TryGetValue(item, out count);

            count += nbToIncrease;

            // Just rewrite key 
            this[item] = count;
        }

        public bool Exists(key item)
        {
            int count;
            return this.TryGetValue(item, out count);
        }

        public void Delete( key item)
            { 
            Remove(item);
        }

        public void JustCreateIfNotExist(key item)
        {
            if (!TryGetValue(item, out _))
            {
                this[item] = 0;
            }
        }

        public int GetCount(key item)
        {
            // Any exception, such as one thrown for a missing key, is swallowed and reported as
            // -1.
            try
            {
                return this[item];
            }
            catch { }

            return -1;
        }


        public string ToDebugString()
        {
            string s = "";
            foreach (var key in Keys)
            {
                s +=  $"{this[key],2:D2} {key}" + Environment.NewLine;
            }

            return s;
        }

        public List<key> GetOrderedKeys()
        {
            // Sorting on the negated count gives descending order, and keys with equal counts keep
            // their enumeration order because OrderBy is stable.
            return this.OrderBy(x => -x.Value).Select(x => x.Key).ToList();
        }
    }
}
