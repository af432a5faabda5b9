/*
 * Wraps List<Swell> with a constructor that copies another list's entries and a ToString for text
 * dumps.
 */
using Ninject.Infrastructure.Language;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obviria.BusinessObjects
{
    [DebuggerDisplay("{ToDebugString()}")]
    public class SwellList : List<Swell>
    {
        public SwellList(List<Swell> swells) 
        {
            this.AddRange(swells);
        }
        public SwellList()
        { }

        /// <summary>
        /// Writes a count header line, then each entry's ToString back to back with no separator,
        /// skipping null entries.
        /// </summary>
        public override string ToString()
        {
            string res = "SwellList - Count=" + this.Count.ToString() + "\n";
            foreach (var item in this)
            {
                if (item != null)
                    res += item.ToString();
            }

            return res;
        }
    }
}
