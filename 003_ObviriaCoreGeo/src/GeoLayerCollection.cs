/*
 * Keeps layers in insertion order and relays their events: adding a layer subscribes to its
 * PropertyChanged and Dirty events and raises Changed, a Visible change is re-raised as
 * ItemVisibilityChanged, and Dirty is forwarded unchanged. Removal unsubscribes and disposes the
 * layer, so the collection owns what it holds. Enumeration follows insertion order; only
 * OrderByPriority sorts.
 */
using System.Collections;
using System.ComponentModel;

namespace Obviria.CoreGeo
{
    /// <summary>
    /// Collection of GeoLayer, sorted by priority, and looking like a Generic.List
    /// </summary>
    public class GeoLayerCollection : IEnumerable<GeoLayer>
    {
        /// <summary>
        /// Event, triggered when a GeoLayer is Added or removed from this collection
        /// </summary>
        public event System.EventHandler Changed = default!;

        /// <summary>
        /// Receives the layer and the value its Visible property has just taken.
        /// </summary>
        public delegate void ItemVisibilityChangedHandler(GeoLayer geoLayer, bool newVisibility);

        public event ItemVisibilityChangedHandler ItemVisibilityChanged = default!;
        public event GeoLayer.DirtyHandler Dirty = default!;

        List<GeoLayer> _Layers;

        /// <summary>
        /// Constructor
        /// </summary>
        public GeoLayerCollection()
        {
            _Layers = new List<GeoLayer>();
        }

        public void Add(GeoLayer geoLayer)
        {
            _Layers.Add(geoLayer);
            geoLayer.PropertyChanged += GeoLayer_PropertyChanged;
            geoLayer.Dirty += GeoLayer_Dirty;

            //Raise the Changed event
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Calls Add per layer, so Changed fires once for every layer in the list.
        /// </summary>
        public void AddRange(List<GeoLayer> geoLayers)
        {
            foreach (var layer in geoLayers)
            {
                Add(layer);
            }
        }

        /// <summary>
        /// Subscribes each layer only to PropertyChanged and raises Changed once for the whole
        /// batch.
        /// </summary>
        public void Add(ICollection<GeoLayer> geoLayers)
        {
            _Layers.AddRange(geoLayers);

            // subscribe visibility changed event to propagate the event a level under
            foreach (GeoLayer geoLayer in geoLayers)
            {
                geoLayer.PropertyChanged += GeoLayer_PropertyChanged;
            }

            //Raise the Changed event
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }


        private void GeoLayer_PropertyChanged(Object? sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored; the GeoLayer base raises PropertyChanged only for
            // Visible.
            if (e.PropertyName == "Visible")
            {
                if (ItemVisibilityChanged != null)
                    ItemVisibilityChanged(sender! as GeoLayer, (sender! as GeoLayer)!.Visible);
            }
        }

        private void GeoLayer_Dirty(GeoLayer sender)
        {
            if (Dirty != null)
                Dirty(sender);
        }

        /// <summary>
        /// A layer not in the list is still unsubscribed and disposed, and Changed still fires.
        /// </summary>
        public void Remove(GeoLayer geoLayer)
        {
            _Layers.Remove(geoLayer);
            geoLayer.PropertyChanged -= GeoLayer_PropertyChanged;
            geoLayer.Dirty -= GeoLayer_Dirty;
            geoLayer.Dispose();
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        public void RemoveByName(String geoLayerName)
        {
            foreach (var geoLayer in this)
            {
                if (geoLayer.Group == geoLayerName)
                {
                    Remove(geoLayer);
                    // Returning right after removing the first match keeps the foreach from
                    // advancing over a list it has just modified, which would throw.
                    return;
                }
            }
        }


        /// <summary>
        /// Matches on Group, not Name; a null argument matches the first layer whose Group is null.
        /// </summary>
        public GeoLayer? GetByName(String geoLayerName)
        {
            foreach (var geoLayer in this)
            {
                if (geoLayer.Group == geoLayerName)
                {
                    return geoLayer;
                }
            }

            return null;
        }


        #region IEnumerable<GeoLayer> Members

        public IEnumerator<GeoLayer> GetEnumerator()
        {
            return ((IEnumerable<GeoLayer>)_Layers).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<GeoLayer>)_Layers).GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Returns a List (not a GeoLayerCollection !) of GeoLayers sorted by their Priority property
        /// </summary>
        public List<GeoLayer> OrderByPriority()
        {
            // OrderBy is stable, so layers with equal Priority keep their insertion order; the
            // result is a new list.
            return _Layers.OrderBy(x => x.Priority).ToList();
        }
    }
}
