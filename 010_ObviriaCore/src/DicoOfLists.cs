/*
 * Groups values under keys, with each key owning a list that Add creates on first use, and can
 * render the groups as text sorted by key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obviria.Core
{
    public class DicoOfLists<key, val> : System.Collections.Generic.Dictionary<key, List<val>>
    {
        public void Add(key item, val value)
        {
            // A list is created and stored only for a new key, and later calls append to that same
            // list instance.
            if (!this.TryGetValue(item, out var liste))
            {
                liste = new List<val>();
                this[item] = liste;
            }

            liste.Add(value);
        }

        private string ToDebugString(bool details)
        {
            List<key> keysList = Keys.OrderBy(x => x).ToList();

            StringBuilder builder = new StringBuilder();
            foreach (var key in keysList)
            {
                builder.Append(string.Format("{0}:     ", key));

                if (!details)
                    builder.Append($"{this[key].Count} elements");
                else
                {
                    var valeurs = this[key];

                    bool firstItem = true;
                    // With details, values are joined by semicolons, so key "a" holding 1 and 2
                    // appends "a:     1;2". Without details, only the element count is written.
                    foreach (var item in valeurs)
                    {
                        if (!firstItem)
                        {
                            builder.Append(";");
                        }

                        builder.Append(item);
                        firstItem = false;
                    }
                }
            }

            return builder.ToString();
        }
    }
}
