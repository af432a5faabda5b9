/*
 * Keeps the layers shown on a map, and funnels events from each added layer into one place. Add
 * subscribes the collection to the layer's PropertyChanged and Dirty events. Every layer's Dirty
 * is re-raised through the collection's own Dirty event, so one subscriber hears about all layers.
 * Enumeration follows insertion order, while OrderByPriority gives a sorted copy for drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obviria.CoreGeo
{
    public class GeoLayerCollection : System.Collections.Generic.IEnumerable<GeoLayer>
    {
        // Events.
        public event GeoLayer.DirtyHandler Dirty;
        public delegate void ItemVisibilityChangedHandler(GeoLayer geoLayer, bool newVisibility);
        private ItemVisibilityChangedHandler ItemVisibilityChanged;
        private List<GeoLayer> _Layers;
        private EventHandler Changed;

        /// <summary>
        /// Internal list of GeoLayer. This is where all layers are hold.
        /// </summary>
        public GeoLayerCollection()
        {
            _Layers = new List<GeoLayer>();
        }

        /// <summary>
        /// Add does not check for duplicates. A layer added twice is stored twice and subscribed
        /// twice, so each of its Dirty events is forwarded twice.
        /// </summary>
        public void Add(GeoLayer geoLayer)
        {
            _Layers.Add(geoLayer);
            geoLayer.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(GeoLayer_PropertyChanged);
            geoLayer.Dirty += new GeoLayer.DirtyHandler(GeoLayer_Dirty);
            if (Changed != null) Changed(this, new EventArgs());
        }

        private void GeoLayer_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to the property named exactly "Visible" is passed on, together with
            // the layer's current Visible value.
            if (e.PropertyName == "Visible" && ItemVisibilityChanged != null)
            {
                ItemVisibilityChanged((sender as GeoLayer), (sender as GeoLayer).Visible);
            }
        }

        /// <summary>
        /// Passes the originating layer through unchanged, so subscribers can tell which layer
        /// needs rebuilding.
        /// </summary>
        private void GeoLayer_Dirty(GeoLayer sender)
        {
            if (Dirty != null) Dirty(sender);
        }


        public System.Collections.Generic.IEnumerator<GeoLayer> GetEnumerator()
        {
            return _Layers.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _Layers.GetEnumerator();
        }

        /// <summary>
        /// OrderBy is a stable ascending sort, so lower Priority comes first and equal priorities
        /// keep insertion order. The result is a new list, and changing it leaves the collection
        /// untouched.
        /// </summary>
        public List<GeoLayer> OrderByPriority()
        {
            return _Layers.OrderBy(x => x.Priority).ToList();
        }
    }
}
