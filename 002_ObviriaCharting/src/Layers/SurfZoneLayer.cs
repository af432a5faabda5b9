/*
 * Shows every surf zone that has a non-empty bounding box as a white outline, with the zone name
 * written inside its top-left corner. The shapes are built once in the constructor from the zone
 * DAL. The same list is then returned on every GetShapes call whatever the canvas, so zones added
 * later only appear in a newly built layer.
 */
using GenDrawing;
using Ninject;
using System.Collections.Generic;
using Obviria.BusinessObjects;
using Obviria.CoreGeo;
using Obviria.DAL;
using Obviria.CoreGeo.Shapes;
using Obviria.BusinessInterfaces;

namespace Obviria.Charting.Layers
{
    class SurfZoneLayer : GeoLayer
    {
        List<SurfZone> _Zones;
        List<IShape> _Shapes;

        public SurfZoneLayer()
        {
            ISurfZoneDAL surfZoneDal = MelnerioNinject.Get<ISurfZoneDAL>();

            _Zones = surfZoneDal.All;
            _Shapes = new List<IShape>();

            foreach(SurfZone zone in _Zones)
            {
                // Zones with an empty box get neither an outline nor a label.
                if ( zone.BoundingBox.IsEmpty == false)
                {
                    BoundingBoxShape bbShp = new BoundingBoxShape(zone.BoundingBox);
                    bbShp.LineColor= GenColor.White;
                    bbShp.LineWidth = 1.0f;
                    _Shapes.Add(bbShp);

                    TextShape tshp = new TextShape(zone.BoundingBox.TopLeft, zone.Name);
                    tshp.Color = GenColor.White;
                    tshp.HorizontalAlignment= GenStringAlignment.Near;
                    tshp.VerticalAlignment = GenStringAlignment.Near;
                    // The label carries the zone itself, so the shape can be traced back to it.
                    tshp.BusinessObject = zone;
                    _Shapes.Add(tshp);
                }
            }

            Group = "Zones";
        }

        public override ChartLayerPriority Priority
        {
            get { return ChartLayerPriority.Data; }
        }

        /// <summary>
        /// The canvas is ignored, and callers receive the layer's own list instance rather than a
        /// copy.
        /// </summary>
        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            return _Shapes;
        }
    }
}
