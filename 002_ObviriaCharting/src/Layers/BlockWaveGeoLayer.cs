/*
 * A threaded layer that returns a single white point-cloud shape built from the WW3 data model's
 * day block at the canvas centre. It keeps only the global wave height matrix for the current UTC
 * hour.
 */
using System.Collections.Generic;
using System.Linq;
using Obviria.BusinessObjects;
using Obviria.BusinessObjects.Interfaces;
using Obviria.Charting;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.CoreGeo.Shapes;
using Obviria.DAL;
using GenDrawing;
using System;

namespace Obviria.Charting.Layers;

public class BlockWaveGeoLayer : GeoLayer
{
    public BlockWaveGeoLayer()
    {
        Threaded = true;
        Group = "Block Wave";
        Priority = ChartLayerPriority.BlockWave;
    }

    public override List<IShape> GetShapes(IGeoCanvas canvas)
    {
        var shapes = new List<IShape>();

        var blockDataAccessor = MelnerioNinject.Get<IBlockDataAccessor>();
        var dm = MelnerioNinject.Get<IDataModelDAL>().Get(DataModel.WW3);
        int modelWidth, modelHeight;
        // The model width returned here is passed on to the block read together with the
        // projection.
        var projection = dm.GetAffineProjection(out modelWidth, out modelHeight);

        BlockInfo blockInfo = default;

        // Today's UTC date plus the current whole hour, so 14:37 UTC gives 14:00; a matrix's Date
        // must equal this value exactly to be chosen.
        var now = DateTime.UtcNow.Date.AddHours(DateTime.UtcNow.Hour);
        // If no matrix matches, FirstOrDefault yields null, and that null is what the shape
        // receives.
        var pointCloudShape = new DataMatrixPointCloudShape(blockDataAccessor
            .GetDayBlock(dm.FID, canvas.BoundingBox.Center, now.Date, projection, modelWidth, out blockInfo)
            .Where(mat=>mat.Type == DataTypeAlternatives.GlobalWaveHeight && mat.Date== now).FirstOrDefault(), GenColor.White);

        shapes.Add(pointCloudShape);
        return shapes;
    }
}
