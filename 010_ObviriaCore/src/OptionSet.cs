/*
 * Holds named on/off flags parsed from text such as "FAST-!SLOW", where '-' separates options and
 * a leading '!' turns one off. FromString, Set, Has and GetCheckedAsBool upper-case keys, while
 * GetAsBool and Merge use keys as given. ToString writes the same form back, so
 * FromString(ToString()) gives the same flags.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Obviria.Core
{
    [DebuggerDisplay("{ToString()}")]
    public class OptionSet
    {
        protected Dictionary<string, bool> _Set = new Dictionary<string, bool>();

        public List<string> Keys { get { return _Set.Keys.ToList(); } }
        #region Methods
        public bool? GetAsBool(string key)
        {
            // No upper-casing here, so "fast" misses a stored "FAST"; an absent key gives null.
            if (!_Set.ContainsKey(key)) return null;
            return _Set[key];
        }

        public bool GetCheckedAsBool(string key)
        {
            string key2 = key.ToUpper();
            if (!_Set.ContainsKey(key2)) return false;
            return _Set[key2];
        }


        public static OptionSet FromString(string options)
        {
            var optionset = new OptionSet();
            if (!string.IsNullOrEmpty(options))
            {
                // "fast-!slow--x" splits into "fast", "!slow" and "x", with the empty piece
                // dropped, giving FAST=true, SLOW=false and X=true. TrimStart drops every leading
                // '!', so "!!a" gives A=false. A later repeat of a key overrides the earlier one.
                string[] ops = options.Split(new char[] { '-' }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (string o in ops)
                {
                    string o2 = o;
                    bool val = true;
                    if (o2.StartsWith("!"))
                    {
                        o2 = o2.TrimStart('!');
                        val = false;
                    }
                    optionset._Set[o2.ToUpper()] = val;
                }
            }
            return optionset;
        }

        /// <summary>
        /// Merge with another optionset, the said optionset will prevail
        /// </summary>
        public void Merge(OptionSet other)
        {
            foreach (string k in other._Set.Keys)
            {
                // Keys are copied as stored, and values from other overwrite existing ones.
                _Set[k] = other._Set[k];
            }
        }

        public void Add(string options)
        {
            OptionSet os = FromString(options);

            foreach (string s in os._Set.Keys)
            {
                _Set[s] = os._Set[s];
            }
        }

        public override string ToString()
        {
            // Entries come out in dictionary order; the flags from the example above give
            // "FAST-!SLOW-X".
            string options = "";
            bool first = true;
            foreach (string k in _Set.Keys)
            {
                bool value = _Set[k];
                if (!first)
                    options += "-";
                string o2 = k;
                if (!value)
                    o2 = "!" + o2;
                options += o2;
                first = false;
            }
            return options;
        }

        public string ToHumanString()
        {
            string options = "";
            bool first = true;
            foreach (string k in _Set.Keys)
            {
                // Only options set to true are listed, separated by spaces.
                if (_Set[k])
                {
                    if (!first)
                        options += " ";
                    options += k;
                    first = false;
                }
            }
            return options;
        }

        /// <summary>
        /// Check whether the option is set or not (False if not present)
        /// </summary>
        public bool Has(string option)
        {
            bool ret;

            // Returns false both when the option is absent and when it is stored as false.
            return _Set.TryGetValue(option.ToUpper(), out ret) && ret;
        }

        /// <summary>
        /// Set an option
        /// </summary>
        /// <param name="value">Whether present or not</param>
        public void Set(string option, bool value = true)
        {
            _Set[option.ToUpper()] = value;
        }

        #endregion
    }
}
