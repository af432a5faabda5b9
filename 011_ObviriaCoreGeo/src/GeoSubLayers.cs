/*
 * Records a display state per sublayer name and formats the whole map as a short text summary.
 * Names with no entry read as Undefined.
 */
using System.Collections.Generic;

namespace Obviria.CoreGeo
{
    public class GeoSubLayers
    {
        public enum State { Undefined, Shown, Hidden }
        Dictionary<string, State> _Map;

        public GeoSubLayers()
        {
            _Map = new Dictionary<string, State>();
        }

        /// <summary>
        /// Unknown names are not added to the map. They simply report Undefined.
        /// </summary>
        public State GetState(string subLayerName)
        {
            State st;
            if (!_Map.TryGetValue(subLayerName, out st))
            {
                st = State.Undefined;
            }
            return st;
        }

        /// <summary>
        /// Each entry becomes "{name mark} " with a trailing space. For example, a shown "roads"
        /// and a hidden "rivers" give "{roads V} {rivers X} ". An empty map gives "".
        /// </summary>
        public override string ToString()
        {
            string output = "";
            foreach (string key in _Map.Keys)
            {
                string s;
                switch (GetState(key))
                {
                    case State.Undefined: s = "-"; break;
                    case State.Shown: s = "V"; break;
                    case State.Hidden: s = "X"; break;
                    // Reached only for a State value outside the three declared members, which
                    // would come from a cast integer.
                    default: s = "?"; break;
                }
                output += "{" + key + " " + s + "} ";
            }
            return output;
        }
    }
}
