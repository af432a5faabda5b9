/*
 * Builds shapes from the global WW3 matrices for the date held in ChartingOptions: a white point
 * cloud of wave heights and a white arrow cloud of wave directions. Each shape is left out when
 * the DAL returns null for its matrix. The constructor subscribes to ChartingOptions.Changed and
 * marks the layer dirty, so a date change leads to a new GetShapes call that fetches the matrices
 * again.
 */
using System;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.CoreGeo.DNS;
using Obviria.DAL;
using Obviria.GenDrawing;
using GenDrawing;
using System.Collections.Generic;
using Obviria.CoreGeo.Shapes;
using ReefExplorer;
using Newtonsoft.Json;

namespace Obviria.Charting.Layers
{
    public class MatrixWaveGeoLayer : GeoLayer
    {
        public MatrixWaveGeoLayer()
        {
            this.Threaded = true;
            this.Group = "Matrix Wave";
            Priority = ChartLayerPriority.MIDLEARTH;
            ChartingOptions.Instance.Changed += ChartingOptionsChanged;
        }

        void ChartingOptionsChanged()
        {
            OnDirty();
        }

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            List<IShape> result = new List<IShape>();

            IDataMatrixDAL dal = MelnerioNinject.Get<IDataMatrixDAL>();
            DateTime date = ChartingOptions.Instance.Date;
            DataMatrix mx = dal.Get(DataModel.WW3, date, DataTypeAlternatives.GlobalWaveHeight);
            if (mx != null)
            {
                DataMatrixPointCloudShape sh = new DataMatrixPointCloudShape(mx, GenColor.White );
                result.Add(sh);
            }

            DataMatrix mx2 = dal.Get(DataModel.WW3, date, DataTypeAlternatives.GlobalWaveDirection);
            if (mx2 != null)
            {
                // Turns each direction by 180 degrees while passing no-data cells through as
                // NoData, so 90 becomes 270. No wrap is applied here, so 270 becomes 450.
                mx2.ModifyValues((float x) => DataMatrix.IsNoData(x) ? DataMatrix.NoData : x + 180.0f);
                // Arrows are 30 pixels long and drawn without an axis.
                DataMatrixArrowCloudShape sh2 = new DataMatrixArrowCloudShape(mx2, GenColor.White, null)
                {
                    VectorLengthPixel = 30,
                    DrawAxis = false
                };
                result.Add(sh2);
            }

            return result;
       }


        public override ChartLayerPriority Priority
        {
            get
            {
                return ChartLayerPriority.MIDLEARTH;
            }
        }
    }
}
