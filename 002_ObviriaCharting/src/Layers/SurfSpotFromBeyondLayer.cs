/*
 * Builds all shapes once in the constructor from ISurfSpotFromBeyondDAL2. Each spot gets a centred
 * name label and a 3-pixel point that carries the spot as its BusinessObject. Both are gold for
 * Allosurf, red for MSW and white otherwise. GetShapes returns that same list on every call,
 * whatever the canvas.
 */
using Obviria.BusinessObjects;
using Obviria.BusinessInterfaces;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.CoreGeo.DNS;
using Obviria.DAL;
using Obviria.GenDrawing;
using GenDrawing;
using System.Collections.Generic;
using Obviria.CoreGeo.Shapes;
using ReefExplorer;

namespace Obviria.Charting.Layers
{
    internal class SurfSpotFromBeyondLayer : GeoLayer
    {
        ISurfSpotFromBeyondDAL2 _DAL;
        List<SurfSpotFromBeyond> _Spots;
        List<IShape> _Shapes;

        public SurfSpotFromBeyondLayer()
        {
            _DAL = MelnerioNinject.Get<ISurfSpotFromBeyondDAL2>();
            _Spots = _DAL.All;
            _Shapes = new List<IShape>();

            foreach (SurfSpotFromBeyond spot in _Spots)
            {
                TextShape sh = new TextShape(spot.Position, spot.Name);
                if (spot.Provider == SurfSpotFromBeyond.BeyondProvider.Allosurf)
                {
                    sh.Color = GenColor.Gold;
                }
                else if (spot.Provider == SurfSpotFromBeyond.BeyondProvider.MSW)
                {
                    sh.Color = GenColor.Red;
                }
                else
                {
                    sh.Color = GenColor.White;
                }
                sh.HorizontalAlignment = GenStringAlignment.CENTER;
                _Shapes.Add(sh);
                PointShape sh2 = new PointShape(spot.Position);
                // The point copies the label colour so each pair matches.
                sh2.Color = sh.Color;
                sh2.SizePixel = 3;
                sh2.BusinessObject = spot;
                _Shapes.Add(sh2);
            }
            Group = "Spots From Beyond";
        }

        public override ChartLayerPriority Priority
        {
            get
            {
                return ChartLayerPriority.MIDLEARTH;
            }
        }

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            return _Shapes;
        }
    }
}
