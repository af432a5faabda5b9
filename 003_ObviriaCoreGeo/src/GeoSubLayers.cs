#pragma warning disable 1591 //undocumented, no need documentation

namespace Obviria.CoreGeo
{
    /// <summary>
    /// Per-layer map from sub-layer name to an explicit Shown or Hidden state; names never added
    /// read back as Undefined.
    /// </summary>
    public class GeoSubLayers
    {
        /// <summary>
        /// The three possible states for a sub-layer
        /// </summary>
        public enum State
        {
            /// <summary>
            /// Unknown state : it is therefore the same state as the parent layer, and can change depending on the parent layer
            /// You better use GetState to get the V/X/- state of a sub-layer too
            /// </summary>
            Undefined,

            /// <summary>
            /// State of a sub-layer that is shown when its parent is shown
            /// </summary>
            Shown,

            /// <summary>
            /// The state of a sub-layer that is hidden, even when its parent is shown
            /// </summary>
            Hidden,

            SHOW = Shown,
            HIDDEN = Hidden
        };

        Dictionary<string, State> _Map;


        public GeoSubLayers()
        {
            _Map = new Dictionary<string, State>();
        }

        /// <summary>
        /// Setting or overriding a sub-layer state
        /// </summary>
        public void Add(string subLayerName, State state)
        {
            // Undefined is never stored, so it always means absent from the map, and a stored
            // state cannot be set back to Undefined.
            if (state == State.Undefined)
                throw new InvalidOperationException();

            _Map[subLayerName] = state;
        }

        /// <summary>
        /// Setting or overriding a sub-layer state
        /// </summary>
        public void Set(string subLayerName, State state)
        {
            if (state == State.Undefined)
                throw new InvalidOperationException();

            _Map[subLayerName] = state;
        }

        /// <summary>
        /// Returns the state for the specified sub-layer
        /// </summary>
        public State GetState(string subLayerName)
        {
            // Unknown names return Undefined instead of throwing.
            State retState;
            if (!_Map.TryGetValue(subLayerName, out retState))
                retState = State.Undefined;

            return retState;
        }

        /// <summary>
        /// output formatting
        /// </summary>
        public override string ToString()
        {
            // Produces text such as "{roads V} {labels X} " with a trailing space. Entries follow
            // dictionary order, which is not guaranteed.
            string str = "";
            foreach (string key in _Map.Keys)
            {
                string c;
                switch (GetState(key))
                {
                    case State.Undefined: c = "-"; break;
                    case State.Shown: c = "V"; break;
                    case State.Hidden: c = "X"; break;
                    default: c = "?"; break;
                }
                str += "{" + key + " " + c + "} ";
            }
            return str;
        }
    }
}
