/*
 * Keeps string pairs parsed from and written back to text of the form "key:value;key:value;". The
 * constructor keeps only entries with exactly one ':'. ToString writes every pair whose value is
 * not empty, so a key set to "" disappears on the next round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obviria.Core
{
    public class KeyValueMap
    {
        #region Members
        #region properties
        Dictionary<string, string> Map { get; set; }
        #endregion
        #endregion

        #region constructor
        public KeyValueMap(string serialized)
        {
            Map = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(serialized))
                return;
            char[] sep = { ';' };
            char[] sep2 = { ':' };

            try
            {
                foreach (var entry in serialized.Split(sep))
                {
                    try
                    {
                        var parts = entry.Split(sep2);
                        // Entries with no ':' or with several are dropped. A repeated key makes
                        // Add throw, which the inner catch swallows, so the first occurrence wins.
                        if (parts.Count() == 2)
                        {
                            Map.Add(parts[0], parts[1]);
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }
        #endregion

        #region methods
        #region publics
        public string GetValue(string key)
        {
            string res = string.Empty;
            try
            {
                // A missing key makes TryGetValue set res to null, so callers get null rather than
                // string.Empty.
                Map.TryGetValue(key, out res);
            }
            catch
            {
            }
            return res;
        }

        public void SetValue(string key, string val)
        {
            try
            {
                // The indexer adds or overwrites, so here the last value wins, unlike in the
                // constructor.
                Map[key] = val;
            }
            catch
            {
            }
        }

        public override string ToString()
        {
            string str = string.Empty;
            foreach (var key in Map.Keys)
            {
                var v = GetValue(key);
                if (!string.IsNullOrEmpty(v))
                {
                    str += key + ":" + v + ";";
                }
            }
            return str;
        }
        #endregion
        #endregion
    }

}
