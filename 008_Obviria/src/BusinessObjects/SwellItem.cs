/*
 * Holds the sea state for one forecast time as five wave components: a main one, three numbered
 * ones (suffixes 1 to 3) and a wind part (suffix W). Each component has Hs, Dir, Tp and Mc, which
 * DebugString shows in metres, degrees, seconds and as a percentage. Forecast date, production
 * date and a model ID are kept alongside. InterpolateWith blends two items in time, and
 * Interpolate merges a weighted set; both build the result through the private parameterless
 * constructor with object initializers. DataMatrix.NoData marks missing values, and the blending
 * helpers either skip it or pass it on. GetSwell and GetSwellDefs hand components to
 * ReefExplorer.SwellDefinition without their Mc.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ReefExplorer;
using GenDrawing;

using Obviria.Core;
using Obviria.CoreGeo;
using System.ComponentModel;
using System.Diagnostics;

namespace Obviria.BusinessObjects
{
    /// <summary>
    /// The class is mutable and its properties do no validation or wrapping. The copy constructor
    /// and InterpolateWith are the ways to derive a new item without touching the source.
    /// </summary>
    [DebuggerDisplay("{DebugString}")]
    public class SwellItem
    {
        /// <summary>
        /// Sets only the forecast time, production date and model ID. All twenty wave fields keep
        /// the float default 0, not NoData, so they read as 0 until set through the properties.
        /// </summary>
        public SwellItem(DateTime productionDate, DateTime forecastTime, int dataModelFID)
        {
            this._Date = forecastTime;
            this._DataModelFID = dataModelFID;
            this._ProductionDate = productionDate;
        }
        /// <summary>
        /// Fills the main and suffix-1 components only; components 2, 3 and W stay at 0. As in the
        /// three-argument constructor, forecastTime goes to Date and productionDate to
        /// ProductionDate.
        /// </summary>
        public SwellItem(float hs, float dir, float tp, float mc, float hs1, float dir1, float tp1, float mc1, DateTime productionDate, DateTime forecastTime, int dataModelFID)
        {

          
            this._Hs = hs;
            this._Dir = dir;
            this._Tp = tp;
            this._Mc = mc;

            this._Hs1 = hs1;
            this._Dir1 = dir1;
            this._Tp1 = tp1;
            this._Mc1 = mc1;

            this._Date = forecastTime;
            this._DataModelFID = dataModelFID;
            this._ProductionDate = productionDate;


        }
        /// <summary>
        /// Copies all twenty wave values plus Date, ProductionDate and the model ID, so the copy
        /// can be changed, for instance by RotateDirection180, without affecting other.
        /// </summary>
        public SwellItem(SwellItem other)
        {
            this._Hs = other.Hs;
            this._Dir = other.Dir;
            this._Tp = other.Tp;
            this._Mc = other.Mc;

            this._Hs1 = other.Hs1;
            this._Dir1 = other.Dir1;
            this._Tp1 = other.Tp1;
            this._Mc1 = other.Mc1;

            this._Hs2 = other.Hs2;
            this._Dir2 = other.Dir2;
            this._Tp2 = other.Tp2;
            this._Mc2 = other.Mc2;

            this._Hs3 = other.Hs3;
            this._Dir3 = other.Dir3;
            this._Tp3 = other.Tp3;
            this._Mc3 = other.Mc3;

            this._HsW = other.HsW;
            this._DirW = other.DirW;
            this._TpW = other.TpW;
            this._McW = other.McW;

            this._Date = other.Date;
            this._DataModelFID = other._DataModelFID;
            this._ProductionDate = other.ProductionDate;
        }

        /// <summary>
        /// Blends every field linearly between this item (coef 0) and other (coef 1). Hs 2 and 4 at
        /// coef 0.25 give 2.5. Model ID and production date come from this item, and Date moves the
        /// same fraction along the gap, so 12:00 to 15:00 at coef 0.5 gives 13:30. Mc values are
        /// blended as plain numbers, not as angles.
        /// </summary>
        public SwellItem InterpolateWith( SwellItem other, float coef)
        {
            // Directions take the shorter way round, so 350 and 10 at coef 0.5 give 0; a no-data
            // value on either side stays no-data.
            SwellItem item2 = new SwellItem
            {

                _Hs = Blend(_Hs, other.Hs, coef),
                _Dir = BlendDirection(_Dir, other.Dir, coef),
                _Tp = Blend(_Tp, other.Tp, coef),

                _Hs1 = Blend(_Hs1, other.Hs1, coef),
                _Dir1 = BlendDirection(_Dir1, other.Dir1, coef),
                _Tp1 = Blend(_Tp1, other.Tp1, coef),

                _Hs2 = Blend(_Hs2, other.Hs2, coef),
                _Dir2 = BlendDirection(_Dir2, other.Dir2, coef),
                _Tp2 = Blend(_Tp2, other.Tp2, coef),

                _Hs3 = Blend(_Hs3, other.Hs3, coef),
                _Dir3 = BlendDirection(_Dir3, other.Dir3, coef),
                _Tp3 = Blend(_Tp3, other.Tp3, coef),

                _HsW = Blend(_HsW, other.HsW, coef),
                _DirW = BlendDirection(_DirW, other.DirW, coef),
                _TpW = Blend(_TpW, other.TpW, coef),

                _Mc = Blend(_Mc, other.Mc, coef),
                _Mc1 = Blend(_Mc1, other.Mc1, coef),
                _Mc2 = Blend(_Mc2, other.Mc2, coef),
                _Mc3 = Blend(_Mc3, other.Mc3, coef),
                _McW = Blend(_McW, other.McW, coef),

                _DataModelFID = _DataModelFID,
                _ProductionDate = _ProductionDate,
                _Date = _Date + TimeSpan.FromSeconds(((other.Date - _Date).TotalSeconds * coef)),

            };

            return item2;
        }

        /// <summary>
        /// Linear mix, with an exact equality test against NoData. Coef is not clamped, so 2 and 4
        /// at coef 1.5 extrapolate to 5.
        /// </summary>
        static float Blend(float value, float otherValue, float coef)
        {
            if (value == DataMatrix.NoData || otherValue == DataMatrix.NoData) return DataMatrix.NoData;
            return value * (1 - coef) + otherValue * coef;
        }

        /// <summary>
        /// Hands the angle math to Angle.Interpolate and returns the Degree360 value of the result.
        /// A NoData on either side returns before any conversion, so the marker is never treated as
        /// an angle.
        /// </summary>
        static float BlendDirection(float dir, float otherDir, float coef)
        {
            if (dir == DataMatrix.NoData || otherDir == DataMatrix.NoData) return DataMatrix.NoData;
            return (float)Angle.Interpolate(Angle.FromDeg(dir), Angle.FromDeg(otherDir), coef).Degree360;
        }

        /// <summary>
        /// Weighted merge of several items, with each coef acting as a relative weight: Hs 1 at
        /// weight 1 and Hs 3 at weight 3 give (1 + 9) / 4 = 2.5. Secondary Hs and Tp go through
        /// InterpolateValue, which drops NoData entries. The main Hs, Tp and every Mc field are
        /// summed directly, so a NoData value there enters the average as a number.
        /// </summary>
        public static SwellItem Interpolate(List<(SwellItem swell, float coef)> items)
        {
            // If the weights sum to 0, the direct float divisions below give NaN or infinity
            // instead of throwing.
            var totCoef = items.Sum(x => x.coef);

            // Throws InvalidOperationException on an empty list. The identity fields and Date are
            // taken from this first entry, not averaged.
            SwellItem firstItem = items.First().swell;
            
            // Each direction is passed along with its own component's period, so
            // InterpolateDirection can weight it by period as well as by coef.
            SwellItem item = new SwellItem
            {
                _Hs = items.Sum(x => x.swell._Hs * x.coef) / totCoef,
                _Dir = InterpolateDirection(items.Select(x => (x.swell._Dir, x.swell._Tp ,x.coef)).ToList()),
                _Tp = items.Sum(x => x.swell._Tp * x.coef) / totCoef,

                _Hs1 = InterpolateValue(items.Select(x => (x.swell._Hs1, x.coef)).ToList()),
                _Dir1 = InterpolateDirection(items.Select(x => (x.swell._Dir1, x.swell._Tp1, x.coef)).ToList()),
                _Tp1 = InterpolateValue(items.Select(x => (x.swell._Tp1, x.coef)).ToList()),

                _Hs2 = InterpolateValue(items.Select(x => (x.swell._Hs2, x.coef)).ToList()),
                _Dir2 = InterpolateDirection(items.Select(x => (x.swell._Dir2, x.swell._Tp2, x.coef)).ToList()),
                _Tp2 = InterpolateValue(items.Select(x => (x.swell._Tp2, x.coef)).ToList()),

                _Hs3 = InterpolateValue(items.Select(x => (x.swell._Hs3, x.coef)).ToList()),
                _Dir3 = InterpolateDirection(items.Select(x => (x.swell._Dir3, x.swell._Tp3, x.coef)).ToList()),
                _Tp3 = InterpolateValue(items.Select(x => (x.swell._Tp3, x.coef)).ToList()),

                _HsW = InterpolateValue(items.Select(x => (x.swell._HsW, x.coef)).ToList()),
                _DirW = InterpolateDirection(items.Select(x => (x.swell._DirW, x.swell._TpW, x.coef)).ToList()),
                _TpW = InterpolateValue(items.Select(x => (x.swell._TpW, x.coef)).ToList()),

                _Mc = items.Sum(x => x.swell._Mc * x.coef) / totCoef,
                _Mc1 = items.Sum(x => x.swell._Mc1 * x.coef) / totCoef,
                _Mc2 = items.Sum(x => x.swell._Mc2 * x.coef) / totCoef,
                _Mc3 = items.Sum(x => x.swell._Mc3 * x.coef) / totCoef,
                _McW = items.Sum(x => x.swell._McW * x.coef) / totCoef,
                _DataModelFID = firstItem._DataModelFID,
                _ProductionDate = firstItem._ProductionDate,
                _Date = firstItem._Date,
            };

            return item;
        }
        
        /// <summary>
        /// Weighted mean that ignores NoData entries together with their weights and renormalises
        /// over the rest: (2, 0.5) and (NoData, 0.5) give 2. An empty list, all-NoData input or
        /// weights summing to 0 yield NoData.
        /// </summary>
        public static float InterpolateValue(List<(float valeur,float coef)> items)
        {
            float totCoef = 0;
            float totValue = 0;

            foreach (var item in items)
            {
                if (item.valeur != DataMatrix.NoData)
                {
                    totValue += item.valeur * item.coef;
                    totCoef += item.coef;
                }
            }

            float v;
            if (totCoef == 0)
                v = DataMatrix.NoData;
            else
            {
                v = (totValue / totCoef);
                // Stops in an attached debugger when the mean exceeds 1000; without a debugger the
                // value is returned unchanged.
                if (v > 1000 && Debugger.IsAttached)
                    Debugger.Break();

            }

            return v;
        }

        /// <summary>
        /// Averages directions as vectors so that wrap-around is handled. Each direction becomes a
        /// unit vector scaled by tp * coef, the vectors are summed, and Atan2 turns the sum back
        /// into degrees. Equal weights on 90 and 180 give Atan2(1, -1) = 135. The result lies in
        /// -180..180, so 350 and 340 come out as -15 rather than 345.
        /// </summary>
        public static float InterpolateDirection(List<(float dir, float tp,float coef)> items)
        {
            Point2DF sum = new Point2DF(0, 0);

            foreach (var item in items)
            {
                // Entries with a NoData direction or period add nothing. If every entry is
                // skipped, or the list is empty, the sum stays (0, 0) and Atan2 returns 0, not
                // NoData.
                if (DataMatrix.IsNoData(item.dir) || DataMatrix.IsNoData(item.tp))
                    continue;

                // The period multiplies the weight, so at equal coef a 12 s component pulls twice
                // as hard as a 6 s one.
                float coef = item.tp * item.coef;

                double a = item.dir * Math.PI / 180.0;
                float cosA = (float)Math.Cos(a);
                float sinA = (float)Math.Sin(a);
                sum.X += (cosA * coef);
                sum.Y += (sinA * coef);
            }
            float angle = (float)Math.Atan2(sum.Y, sum.X) * 180 / (float)Math.PI;

            return angle;
        }

        /// <summary>
        /// Index 0 is the main component, 1 to 3 the numbered ones and -1 the wind part, and Mc is
        /// not passed on. Any other index throws a plain Exception.
        /// </summary>
        public ReefExplorer.SwellDefinition GetSwell(int swellIndex)
        {
            switch (swellIndex)
            {
                case 0:
                   return new ReefExplorer.SwellDefinition(this.Hs, this.Tp, Angle.FromDeg(this.Dir));

                case -1:
                   return  new ReefExplorer.SwellDefinition(this.HsW, this.TpW, Angle.FromDeg(this.DirW));


                case 1:
                   return  new ReefExplorer.SwellDefinition(this.Hs1, this.Tp1, Angle.FromDeg(this.Dir1));


                case 2:

                   return  new ReefExplorer.SwellDefinition(this.Hs2, this.Tp2, Angle.FromDeg(this.Dir2));
                    

                case 3:
                   return new ReefExplorer.SwellDefinition(this.Hs3, this.Tp3, Angle.FromDeg(this.Dir3));

                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Builds the five definitions in the order main, 1, 2, 3, wind, so wind sits at index 4.
        /// NoData components are included as they are.
        /// </summary>
        public List<ReefExplorer.SwellDefinition> GetSwellDefs()
        {
            List<ReefExplorer.SwellDefinition> res = new List<ReefExplorer.SwellDefinition>(5);

            res.Add(this.GetSwell(0));
            res.Add(this.GetSwell(1));
            res.Add(this.GetSwell(2));
            res.Add(this.GetSwell(3));
            res.Add(this.GetSwell(-1));

            return res;
        }

        /// <summary>
        /// Writes random values into the main, 1, 2 and W components; for the main one, Hs falls in
        /// [0, 3) and Tp in [10, 13). Component 3, the dates and the model ID are left unchanged.
        /// </summary>
        public void FillWithFakeData (Random ran)
        {
            this.Hs = (float)(ran.NextDouble() * 3.0);
            this.Hs1 = (float)(ran.NextDouble() * 1.0);
            this.Hs2 = (float)(ran.NextDouble() * 0.5);
            this.HsW = (float)(ran.NextDouble() * 0.2);

            this.Tp = 10 + (float)(ran.NextDouble() * 3.0);
            this.Tp1 = 6 + (float)(ran.NextDouble() * 1.0);
            this.Tp2 = 3 + (float)(ran.NextDouble() * 0.5);
            this.TpW = 2 + (float)(ran.NextDouble() * 0.2);

            this.Dir = 270 + (float)(ran.NextDouble() * 45.0);
            this.Dir1 = 270 + (float)(ran.NextDouble() * 45.0);
            this.Dir2 = 250 + (float)(ran.NextDouble() * 85.0);
            this.DirW = 200 + (float)(ran.NextDouble() * 285.0);

            this.Mc = 0.5f + ((float)(ran.NextDouble() * 45.0));
            this.Mc1 = 0.5f + ((float)(ran.NextDouble() * 45.0));
            this.Mc2 = 0.5f + ((float)(ran.NextDouble() * 85.0));
            this.McW = 0.5f + ((float)(ran.NextDouble() * 285.0));
        }

        /// <summary>
        /// Used by the object initializers in InterpolateWith and Interpolate, which set every
        /// field themselves.
        /// </summary>
        private SwellItem() { }
        float _Hs;

        public float Hs
        {
            get { return _Hs; }
            set { _Hs = value; }
        }
        float _Dir;

        public float Dir
        {
            get { return _Dir; }
            set { _Dir = value; }
        }
        float _Tp;

        public float Tp
        {
            get { return _Tp; }
            set { _Tp = value; }
        }
        float _Mc;

        [DefaultValue(0)]
        public float Mc
        {
            get { return _Mc; }
            set { _Mc = value; }
        }
        float _Dir1;

        /// <summary>
        /// DefaultValue is metadata for designers and serializers and does not initialise _Dir1,
        /// which starts at 0 like every other field.
        /// </summary>
        [DefaultValue(9999.0)]
        public float Dir1
        {
            get { return _Dir1; }
            set { _Dir1 = value; }
        }
        float _Tp1;

        [DefaultValue(9999.0)]
        public float Tp1
        {
            get { return _Tp1; }
            set { _Tp1 = value; }
        }
        float _Hs1;

        [DefaultValue(9999.0)]
        public float Hs1
        {
            get { return _Hs1; }
            set { _Hs1 = value; }
        }
        float _Mc1;

        [DefaultValue(0)]
        public float Mc1
        {
            get { return _Mc1; }
            set { _Mc1 = value; }
        }
        float _Dir2;

        [DefaultValue(9999.0)]
        public float Dir2
        {
            get { return _Dir2; }
            set { _Dir2 = value; }
        }
        float _Tp2;

        [DefaultValue(9999.0)]
        public float Tp2
        {
            get { return _Tp2; }
            set { _Tp2 = value; }
        }
        float _Hs2;

        [DefaultValue(9999.0)]
        public float Hs2
        {
            get { return _Hs2; }
            set { _Hs2 = value; }
        }
        float _Mc2;

        [DefaultValue(0)]
        public float Mc2
        {
            get { return _Mc2; }
            set { _Mc2 = value; }
        }
        float _Dir3;

        [DefaultValue(9999.0)]
        public float Dir3
        {
            get { return _Dir3; }
            set { _Dir3 = value; }
        }
        float _Tp3;

        [DefaultValue(9999.0)]
        public float Tp3
        {
            get { return _Tp3; }
            set { _Tp3 = value; }
        }
        float _Hs3;

        [DefaultValue(9999.0)]
        public float Hs3
        {
            get { return _Hs3; }
            set { _Hs3 = value; }
        }
        float _Mc3;

        [DefaultValue(0)]
        public float Mc3
        {
            get { return _Mc3; }
            set { _Mc3 = value; }
        }
        float _DirW;

        [DefaultValue(9999.0)]
        public float DirW
        {
            get { return _DirW; }
            set { _DirW = value; }
        }
        float _TpW;

        [DefaultValue(9999.0)]
        public float TpW
        {
            get { return _TpW; }
            set { _TpW = value; }
        }
        float _HsW;

        [DefaultValue(9999.0)]
        public float HsW
        {
            get { return _HsW; }
            set { _HsW = value; }
        }
        float _McW;

        [DefaultValue(0)]
        public float McW
        {
            get { return _McW; }
            set { _McW = value; }
        }

        /// <summary>
        /// Date receives the constructors' forecastTime argument and ProductionDate their
        /// productionDate argument. InterpolateWith shifts Date but keeps ProductionDate.
        /// </summary>
        DateTime _Date;
        DateTime _ProductionDate;

        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }

        }
        public DateTime ProductionDate
        {
            get { return _ProductionDate; }
            set { _ProductionDate = value; }

        }

        /// <summary>
        /// Lists only the main component (Date, Hs, Tp, Dir, Mc), formatted with the current
        /// culture.
        /// </summary>
        public override string ToString()
        {
            return this.Date.ToString() + " " + this.Hs.ToString() + " " + this._Tp.ToString() + " " + this._Dir.ToString() + " "+ this._Mc.ToString();
        }
        /// <summary>
        /// Interpolate copies this from the first item and InterpolateWith from this item, and
        /// IsAlmostSame requires it to match exactly.
        /// </summary>
        int _DataModelFID;

        public int DataModelFID
        {
            get { return _DataModelFID; }
            set { _DataModelFID = value; }
        }

        /// <summary>
        /// Equality with tolerance. The three identity fields must match exactly, and each of the
        /// twenty wave values must lie within 0.01 of the other's. Directions are compared as plain
        /// numbers, so 0 and 360 count as different. A null other throws NullReferenceException.
        /// </summary>
        public bool IsAlmostSame(SwellItem other)
        {
            if (this.Date != other.Date) return false;
            if (this.ProductionDate != other.ProductionDate) return false;
            if (this.DataModelFID != other.DataModelFID) return false;

            if (Math.Abs(this.Hs - other.Hs) > 0.01) return false;
            if (Math.Abs(this.Hs1 - other.Hs1) > 0.01) return false;
            if (Math.Abs(this.Hs2 - other.Hs2) > 0.01) return false;
            if (Math.Abs(this.Hs3 - other.Hs3) > 0.01) return false;
            if (Math.Abs(this.HsW - other.HsW) > 0.01) return false;
            
            if (Math.Abs(this.Tp - other.Tp) > 0.01) return false;
            if (Math.Abs(this.Tp1 - other.Tp1) > 0.01) return false;
            if (Math.Abs(this.Tp2 - other.Tp2) > 0.01) return false;
            if (Math.Abs(this.Tp3 - other.Tp3) > 0.01) return false;
            if (Math.Abs(this.TpW - other.TpW) > 0.01) return false;

            if (Math.Abs(this.Dir - other.Dir) > 0.01) return false;
            if (Math.Abs(this.Dir1 - other.Dir1) > 0.01) return false;
            if (Math.Abs(this.Dir2 - other.Dir2) > 0.01) return false;
            if (Math.Abs(this.Dir3 - other.Dir3) > 0.01) return false;
            if (Math.Abs(this.DirW - other.DirW) > 0.01) return false;

            if (Math.Abs(this.Mc - other.Mc) > 0.01) return false;
            if (Math.Abs(this.Mc1 - other.Mc1) > 0.01) return false;
            if (Math.Abs(this.Mc2 - other.Mc2) > 0.01) return false;
            if (Math.Abs(this.Mc3 - other.Mc3) > 0.01) return false;
            if (Math.Abs(this.McW - other.McW) > 0.01) return false;


            return true;
        }

        /// <summary>
        /// Mc is printed as 100 × Mc truncated to an int, so 0.456 shows as 45%. The main block is
        /// always present; the others appear only when their Hs is not NoData.
        /// </summary>
        public string DebugString
        { 
            get {
                string main      = $" Main:[{this.Hs:0.0}m, {this.Dir:0}°, {this.Tp:0.0}s, {(int)(100 * this.Mc)}%]";
                string hs1 = "";
                if  (!DataMatrix.IsNoData(_Hs1))
                    hs1 = $" 2nd:[{this.Hs1:0.0}m, {this.Dir1:0}°, {this.Tp1:0.0}s, {(int)(100 * this.Mc1)}%]";

                string hs2 = "";
                if (!DataMatrix.IsNoData(_Hs2))
                    hs2 = $" 3rd:[{this.Hs2:0.0}m, {this.Dir2:0}°, {this.Tp2:0.0}s, {(int)(100 * this.Mc2)}%]";


                string hs3 = "";
                if (!DataMatrix.IsNoData(_Hs3))
                    hs3 = $" 3rd:[{this.Hs3:0.0}m, {this.Dir3:0}°, {this.Tp3:0.0}s, {(int)(100 * this.Mc3)}%]";


                string hsW = "";
                if (!DataMatrix.IsNoData(_HsW))
                    hsW = $" Wind:[{this.HsW:0.0}m, {this.DirW:0}°, {this.TpW:0.0}s, {(int)(100 * this.McW)}%]";

                return $"{Date} {this.DataModelFID}{main}{hs1}{hs2}{hs3}{hsW}";
                
                
           }
        }

        /// <summary>
        /// Adds 180 to each direction that is not NoData, without wrapping, so 270 becomes 450.
        /// Skipping NoData keeps the marker recognisable for later IsNoData checks. Calling it
        /// twice gives +360, not the original number.
        /// </summary>
        public void RotateDirection180()
        {
            if (!DataMatrix.IsNoData(Dir))
            {
                Dir += 180;
            }
            if (!DataMatrix.IsNoData(Dir1))
            {
                Dir1 += 180;
            }
            if (!DataMatrix.IsNoData(Dir2))
            {
                Dir2 += 180;
            }
            if (!DataMatrix.IsNoData(Dir3))
            {
                Dir3 += 180;
            }
            if (!DataMatrix.IsNoData(DirW))
            {
                DirW += 180;
            }
        }
    }
}
