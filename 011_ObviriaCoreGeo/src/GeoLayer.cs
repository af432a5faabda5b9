/*
 * A base class for map layers whose virtual hooks return null or do nothing by default, so
 * subclasses override them to supply shapes, a navigation bitmap, cursor data and legend drawing.
 * PropertyChanged fires only when Visible actually changes, and Dirty fires only when OnDirty is
 * called. Priority, Threaded and Group change without notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obviria.Core;
using Obviria.GenDrawing;

namespace Obviria.CoreGeo {
    public class GeoLayer : INotifyPropertyChanged, IDisposable {
        GeoSubLayers _GeoSubLayers = new GeoSubLayers ();
        public GeoLayer () {

        }
        ChartLayerPriority _Priority = ChartLayerPriority.Medium;
        public virtual ChartLayerPriority Priority {
            get { return _Priority; }
            set {
                _Priority = value;
            }
        }
        bool _Threaded = true;
        public bool Threaded { get { return _Threaded; } set { _Threaded = value; } }
        /// <summary>
        /// Starts false, so a new layer is hidden until Visible is set.
        /// </summary>
        bool _Visible;
        public bool Visible {
            get { return _Visible; }
            set {
                // Assigning the current value raises no PropertyChanged.
                if (value != _Visible) {
                    _Visible = value;
                    if (PropertyChanged != null) {
                        PropertyChanged (this, new PropertyChangedEventArgs (nameof (Visible)));
                    }
                }
            }
        }

        public virtual string Group {
            get;
            set;
        }

        public delegate void DirtyHandler(GeoLayer sender);
        public event DirtyHandler Dirty;
         
        /// <summary>
        /// The base returns null, not an empty list, so callers must handle null.
        /// </summary>
        public virtual System.Collections.Generic.List<IShape> GetShapes(IGeoCanvas canvas) { return null; }
        public void OnDirty() {
            if (Dirty != null) {
                Dirty (this);
            }
        }
        public virtual GenBitmap GetNavDataBitmap() {
            return null;
        }

        public virtual List<Obviria.Core.TypedData> GetDataAtCursor (LatLon latLon) {
            return null;
        }
        public virtual DataMatrix GetDataMatrixForCursor () { return null; }

        /// <summary>
        /// The base leaves yPixel as passed in.
        /// </summary>
        public virtual void DrawLegendTopLeft(GenGraphics graphics, ref int yPixel) {
            
        }
        public virtual void Dispose () {
        }
        public event PropertyChangedEventHandler PropertyChanged;
        
    }
}
