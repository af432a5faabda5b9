/*
 * Holds a date and a name-keyed store of bool, float, int and double settings, shared through the
 * static Instance. It raises Changed after every Date assignment and every Set. A Get overload
 * succeeds only when the stored value's boxed type exactly matches its out type.
 */
using System;
using System.Collections.Generic;
using Obviria.Core;
using Obviria.Core.Data;

namespace Obviria.Charting
{
    /// <summary>
    /// Provides shared values for any chart.
    /// </summary>
    public class ChartingOptions
    {
        private DateTime _DateTime;

        /// <summary>
        /// Raised synchronously inside the setter or Set, even when the new value equals the old
        /// one.
        /// </summary>
        public event Action Changed;

        public DateTime Date
        {
            get { return _DateTime; }
            set
            {
                _DateTime = value;
                if (Changed != null)
                {
                    Changed();
                }
            }
        }

        public Dictionary<string, object> Dico
        {
            get; private set;
        }
        /// <summary>
        /// The shared instance. The constructor is public, so other instances with their own values
        /// and Changed handlers can still exist.
        /// </summary>
        public static ChartingOptions Instance = new ChartingOptions();
        public ChartingOptions()
        {
            Dico = new Dictionary<string, object>();
            // Starts at today's UTC date at midnight; no handler can be subscribed yet, so this
            // first assignment notifies no one.
            Date = DateTime.UtcNow.Date;
        }

        /// <summary>
        /// The type test is exact. Set(name, 1) stores an int, so Get(name, out double) returns
        /// false and leaves value at 0.
        /// </summary>
        public bool Get(string name, out bool value)
        {
            value = false;
            bool found = false;
            object v;
            if (Dico.TryGetValue(name, out v))
            {
                if (v is bool)
                {
                    value = (bool)v;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// A value stored as a double, such as Set(name, 1.5), is not found here; only a boxed
        /// float matches.
        /// </summary>
        public bool Get(string name, out float value)
        {
            value = 0;
            bool found = false;
            object v;
            if (Dico.TryGetValue(name, out v))
            {
                if (v is float)
                {
                    value = (float)v;
                    found = true;
                }
            }
            return found;
        }

        public bool Get(string name, out int value)
        {
            value = 0;
            bool found = false;
            object v;
            if (Dico.TryGetValue(name, out v))
            {
                if (v is int)
                {
                    value = (int)v;
                    found = true;
                }
            }
            return found;
        }

        public bool Get(string name, out double value)
        {
            value = 0;
            bool found = false;
            object v;
            if (Dico.TryGetValue(name, out v))
            {
                if (v is double)
                {
                    value = (double)v;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Replaces whatever value, of any type, was stored under the name before.
        /// </summary>
        public void Set(string name, bool value)
        {
            Dico[name] = value;
            if (Changed != null)
            {
                Changed();
            }
        }

        public void Set(string name, float value)
        {
            Dico[name] = value;
            if (Changed != null)
            {
                Changed();
            }
        }

        public void Set(string name, double value)
        {
            Dico[name] = value;
            if (Changed != null)
            {
                Changed();
            }
        }

        public void Set(string name, int value)
        {
            Dico[name] = value;
            if (Changed != null)
            {
                Changed();
            }
        }

    }
}
