/*
 * Turns an argument array into a case-insensitive key/value table, built once in the constructor,
 * and answers lookups from it. Every method that takes a key upper-cases it first, to match the
 * upper-cased keys stored while parsing. The typed getters all read through GetValue, so a missing
 * key comes back as null from the list getters and as false from GetAsInt. Parse problems are
 * logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core.Data;

namespace Obviria.Core
{
    /// <summary>
    /// Parses arguments of the form key=value. Keys are trimmed of dashes, spaces and tabs, values
    /// of spaces and tabs, and both are upper-cased, so "--Mode=fast" and "mode=FAST" both give
    /// MODE -&gt; FAST.
    /// </summary>
    public class CommandLineHandler
    {
        /// <summary>
        /// Maps upper-cased keys to upper-cased values; a bare argument without '=' maps to an
        /// empty string, so ContainsKey can still detect flags.
        /// </summary>
        private Dictionary<string, string> _Args;

        public int Count
        {
            get { return _Args.Count; }
        }

        public List<string> Keys
        {
            // Returns a fresh list rather than the live key collection, so a caller may call
            // RemoveKey while looping over it.
            get {
                List<string> keys = new List<string>();
                foreach (string key in _Args.Keys)
                {
                    keys.Add(key);
                }
                return keys;
            }
        }

        public CommandLineHandler(string[] args)
        {
            try
            {
                _Args = new Dictionary<string, string>();

                if (args != null)
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        string arg = args[i];
                        int index = arg.IndexOf('=');
                        string key, value;
                        // Only the first '=' splits the argument; for "a=b=c" the key is "a" and
                        // the value is "b=c".
                        if (index == -1)
                        {
                            key = arg;
                            value = "";
                        }
                        else
                        {
                            int len = arg.Length - (index + 1);
                            key = arg.Substring(0, index);
                            value = arg.Substring(index + 1, len);
                        }

                        // Dashes are trimmed from both ends of the key only, so a value such as
                        // "-5" stays negative.
                        key = key.TrimStart(new char[] { '-', ' ', '\t' });
                        key = key.TrimEnd(new char[] { '-', ' ', '\t' });
                        key = key.ToUpper();

                        value = value.TrimStart(new char[] { ' ', '\t' });
                        value = value.TrimEnd(new char[] { ' ', '\t' });
                        value = value.ToUpper();

                        // On a duplicate key the first occurrence is kept and later ones are only
                        // logged.
                        if (_Args.ContainsKey(key))
                        {
                            Logger.Error("Bad commandLine : key " + key + " is defined more than once");
                        }
                        else
                        {
                            _Args[key] = value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A null element in args throws inside the loop; ending up here keeps the entries
                // parsed before it and drops the rest.
                Logger.Error("Error in CommandeLine constructor", ex);
            }
        }

        public void RemoveKey(string key)
        {
            try
            {
                // A null key throws here and the empty catch swallows it, so the call then does
                // nothing.
                key = key.ToUpper();
                _Args.Remove(key);
            }
            catch { }
        }

        public bool ContainsKey(string key)
        {
            key = key.ToUpper();
            return _Args.ContainsKey(key);
        }

        public string GetValue(string key)
        {
            key = key.ToUpper();
            string Value = null;
            // Missing keys give null, while a flag given without '=' gives an empty string.
            if (!_Args.TryGetValue(key.ToUpper(), out Value))
            {
                Value = null;
            }
            return Value;
        }

        public bool GetAsInt(string key, out int value)
        {
            key = key.ToUpper();
            bool result = false;
            value = 0;
            string valueString = GetValue(key);
            if (valueString != null)
            {
                // Parses with the current culture; when the key is absent or parsing fails, the
                // method returns false with value 0.
                result = int.TryParse(valueString, out value);
            }

            return result;

        }

        public List<double> GetAsDoubles(string key)
        {
            key = key.ToUpper();
            bool result = false;
            List<double> values = new List<double>();
            try
            {
                string valueString = GetValue(key);
                if (valueString != null)
                {
                    result= true;
                    // Empty pieces are dropped, so "1.5,,2" yields [1.5, 2], and an empty value
                    // yields an empty list rather than null.
                    string[] elems = valueString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var elem in elems)
                    {
                        double val;
                        if(!double.TryParse(elem, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture,  out val))
                        {
                            // The loop keeps going, but one bad element such as "abc" in "1.5,abc"
                            // makes the whole call return null rather than a partial list.
                            result = false;
                        }
                        else
                        {
                            values.Add(val);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                Logger.Error("CommandLineHAndler", e);
                result = false;
            }

            if (!result) values = null;
            return values;

        }

        public List<int> GetAsInts(string key)
        {
            key = key.ToUpper();
            bool result = false;
            List<int> values = new List<int>();
            try
            {
                string valueString = GetValue(key);
                if (valueString != null)
                {
                    result = true;
                    string[] elems = valueString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var elem in elems)
                    {
                        int val;
                        // Follows the same rules as GetAsDoubles: empty pieces are skipped, and
                        // any unparsable piece turns the whole result into null.
                        if (!int.TryParse(elem, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
                        {
                            result = false;
                        }
                        else
                        {
                            values.Add(val);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                Logger.Error("CommandLineHAndler", e);
                result = false;
            }

            if (!result) values = null;
            return values;

        }
    }
}
