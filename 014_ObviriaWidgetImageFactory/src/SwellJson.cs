/*
 * Converts the surf forecast business objects into serializable shapes and back. Each time step of
 * a swell series or weather flow becomes one semicolon-separated string of invariant-culture
 * numbers, with dates stored as epoch values. The matching ToBO methods split and parse those
 * strings by field position. SurfSpotDataJson composes the swell, weather and spot converters into
 * one object for a whole spot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Globalization;


using Obviria.BusinessObjects;
using Obviria.Core;

using Obviria.CoreGeo;
using ReefExplorer;

namespace Obviria.WidgetImageFactory
{
    /// <summary>
    /// A swell series with its model id, type and smoothing order, plus one packed string per item.
    /// </summary>
    public class SwellJson
    {
        public Swell.SwellType Type { get; set; }
        public int SmoothOrder { get; set; }
        public int DataModelFID { get; set; }

        public List<string> Items { get; set; }

        public static SwellJson FromBO(Swell bo)
        {
            // A null series maps to null, which lets SurfSpotDataJson pass an absent mixed swell
            // straight through.
            if (bo == null) return null;

            var s = new SwellJson { DataModelFID = bo.DataModelFID, SmoothOrder = bo.SmoothOrder, Type = bo.Type };
            s.Items = new List<string>();

            foreach (var swl in bo)
            {
                // Fields in order: model id; epoch date; epoch production date; Hs; Dir; Tp; Dir1;
                // Tp1. The invariant culture keeps a '.' decimal separator, so the ';' split in
                // ToBO stays unambiguous.
                string str = FormattableString.Invariant($"{swl.DataModelFID};{SuperDate.ToEpochFast(swl.Date)};{SuperDate.ToEpochFast(swl.ProductionDate)};{swl.Hs};{swl.Dir};{swl.Tp};{swl.Dir1};{swl.Tp1}");
                s.Items.Add(str);
            }

            return s;
        }

        public Swell ToBO()
        {
            var b = new Swell(DataModelFID,Type,SmoothOrder);

            foreach( var str in Items)
            {
                // Parses by position in the same order FromBO writes, so a string with fewer than
                // eight fields throws on indexing.
                string[] ms = str.Split(';');
                int mdb = int.Parse(ms[0],CultureInfo.InvariantCulture);

                DateTime dt = SuperDate.EpochToDateTime( long.Parse(ms[1], CultureInfo.InvariantCulture));
                DateTime prod =SuperDate.EpochToDateTime( long.Parse(ms[2], CultureInfo.InvariantCulture));

                float hs = float.Parse(ms[3], CultureInfo.InvariantCulture);
                float dir = float.Parse(ms[4], CultureInfo.InvariantCulture);
                float tp = float.Parse(ms[5], CultureInfo.InvariantCulture);

                float dir1 = float.Parse(ms[6], CultureInfo.InvariantCulture);
                float tp1 = float.Parse(ms[7], CultureInfo.InvariantCulture);

                // The constants 1, 0 and 1 fill constructor slots that the string does not carry.
                var swl = new SwellItem(hs
                    , dir
                    , tp
                    , 1
                    , 0
                    , dir1
                    , tp1
                    , 1
                    , prod
                    , dt
                    , mdb);


                b.Add(swl);

            }

            return b;
        }
    
    }


    public class WeatherItemFlowJSon
    {

        #region

        /// <summary>
        /// Items starts empty so FromBO can append directly.
        /// </summary>
        public WeatherItemFlowJSon(int dataModelFID)
        {
            DataModelFID = dataModelFID;
            Items = new List<string>();

        }

        public int DataModelFID { get; set; }
        public List<string> Items { get; set; }


        #endregion

        public  WeatherItemFlow  ToBO()
        {
            var bo = new WeatherItemFlow(DataModelFID);

            foreach ( string itemDescr in Items)
            {
                // Indices 0–9 are required; 10–14 fall back to DataMatrix.NoData when absent, so
                // strings of just ten fields still parse.
                var strs = itemDescr.Split(';');

                var w = new WeatherItem()
                {
                    Date =  SuperDate.EpochToDateTime(long.Parse(strs[0], CultureInfo.InvariantCulture))
                    ,SpotFID = int.Parse(strs[1], CultureInfo.InvariantCulture) 
                    ,DataModelFID = int.Parse(strs[2], CultureInfo.InvariantCulture)
                    ,Production = SuperDate.EpochToDateTime(long.Parse(strs[3], CultureInfo.InvariantCulture))
                    ,VentU = float.Parse(strs[4], CultureInfo.InvariantCulture)
                    ,VentV = float.Parse(strs[5], CultureInfo.InvariantCulture)
                    ,CloudCover = float.Parse(strs[6], CultureInfo.InvariantCulture)
                    ,Precipitation = float.Parse(strs[7], CultureInfo.InvariantCulture)
                    ,TemperatureMin = float.Parse(strs[8], CultureInfo.InvariantCulture)
                    ,TemperatureMax = float.Parse(strs[9], CultureInfo.InvariantCulture)
                    ,Temperature = (strs.Length > 10) ? float.Parse(strs[10], CultureInfo.InvariantCulture) : DataMatrix.NoData
                    ,CloudLow = (strs.Length > 11) ? float.Parse(strs[11], CultureInfo.InvariantCulture) : DataMatrix.NoData
                    ,CloudMiddle = (strs.Length > 12) ? float.Parse(strs[12], CultureInfo.InvariantCulture) : DataMatrix.NoData
                    ,CloudHigh = (strs.Length > 13) ? float.Parse(strs[13], CultureInfo.InvariantCulture) : DataMatrix.NoData
                    ,CloudConvective = (strs.Length > 14) ? float.Parse(strs[14], CultureInfo.InvariantCulture) : DataMatrix.NoData
                };



                bo.Add(w);

            }
            return bo;
             

        }

        public static  WeatherItemFlowJSon FromBO(WeatherItemFlow bo)
        {
            var f = new WeatherItemFlowJSon(bo.DataModelFID);

            foreach (WeatherItem item in bo.Items)
            {
                long adte = SuperDate.ToEpochFast(item.Production);

                long bde = SuperDate.ToEpoch(item.Production);




                // Writes fifteen fields: date, spot id, model id, production date, wind U, wind V,
                // cloud cover, precipitation, min, max and current temperature, then low, middle,
                // high and convective cloud. The first format ends with ';' so the two parts join
                // into one list. Wind, cover and temperatures round to three decimals (3.14159
                // becomes 3.142), cloud layers to one, and precipitation is left as is.
                string sb = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0};{1};{2};{3};{4};{5};{6};{7};",
                    SuperDate.ToEpochFast(item.Date),  //date de référence de la projection
                    item.SpotFID,
                    item.DataModelFID,

                    SuperDate.ToEpochFast(item.Production),

                    Math.Round(item.VentU, 3),
                    Math.Round(item.VentV, 3),

                    Math.Round(item.CloudCover, 3),
                    item.Precipitation
                    )
                +
                    string.Format(
                 CultureInfo.InvariantCulture,
                 "{0};{1};{2};{3};{4};{5};{6}",

                  Math.Round(item.TemperatureMin, 3),
                  Math.Round(item.TemperatureMax, 3),
                  Math.Round(item.Temperature, 3),
                  Math.Round(item.CloudLow, 1),
                  Math.Round(item.CloudMiddle, 1),
                  Math.Round(item.CloudHigh, 1),
                  Math.Round(item.CloudConvective, 1)

                    );



                f.Items.Add(sb);

            }

            return f;
        }

    }

    public class MiniSurfSpotJSon
    {
        public int FID { get; set; }

        public string TimeZoneWindows { get; set; }

        public string TimeZoneIana { get; set; }

        public LatLon Position { get; set; }

        public Angle OffshoreWindHeading { get; set; }


        /// <summary>
        /// Copies the five properties one-to-one; FromBO below is the exact inverse.
        /// </summary>
        public  MiniSurfSpot ToBO()
        {
            return new MiniSurfSpot
            {
                FID = FID,
                OffshoreWindHeading = OffshoreWindHeading,
                Position = Position,
                TimeZoneIana = TimeZoneIana,
                TimeZoneWindows = TimeZoneWindows
            };


        }


        public static MiniSurfSpotJSon FromBO(MiniSurfSpot spot)
        {
            return new MiniSurfSpotJSon
            {
                FID = spot.FID,
                OffshoreWindHeading = spot.OffshoreWindHeading,
                Position = spot.Position,
                TimeZoneIana = spot.TimeZoneIana,
                TimeZoneWindows = spot.TimeZoneWindows
            };
        }
    }

    public class SurfSpotDataJson
    {
        /// <summary>
        /// Model id that GfsWeatherFlow uses to pick its flow out of MultiWeatherFlow.
        /// </summary>
        const int GfsDataModelFID = 1;

        #region

        public SurfSpotDataJson()
        {
            // Only MultiWeatherFlow is initialized; Swells and MixedSwellCorrected stay null until
            // set.
            MultiWeatherFlow = new List<WeatherItemFlowJSon>();
        }

        public MiniSurfSpotJSon SurfSpot { get; set; }

        public WeatherItemFlowJSon GfsWeatherFlow {
            get
            {
                // Returns the first flow with model id 1, or null when none exists.
                return MultiWeatherFlow.Where((item) => item.DataModelFID == GfsDataModelFID).FirstOrDefault();
            }
            set
            {
                // Setting merges rather than replaces: value's items are appended to an existing
                // model-1 flow, or to a new one that is added to the list, so setting twice
                // accumulates items.
                var f = MultiWeatherFlow.Where((item) => item.DataModelFID == GfsDataModelFID).FirstOrDefault();
                if (f == null)
                {
                    f = new WeatherItemFlowJSon(GfsDataModelFID);
                    MultiWeatherFlow.Add(f);
                };
                f.Items.AddRange(value.Items);

            }
            }

        List<WeatherItemFlowJSon> _MultiWeatherFlows;
        public List<WeatherItemFlowJSon>  MultiWeatherFlow { 
            get
                {
                return _MultiWeatherFlows;
                }
            set
                    {
                _MultiWeatherFlows = value;
                    }
        }
        

        List<SwellJson>  _Swells;

        public List<SwellJson> Swells {
            get
                {
                return _Swells;
                }
            set
                    {
                _Swells = value;
                    }
                }

        SwellJson _MixedSwellCorrected;

        public SwellJson MixedSwellCorrected
        {
            get
            {
                return _MixedSwellCorrected;
            }
            set
            {
                _MixedSwellCorrected = value;
            }
        }
        
        #endregion

        /// <summary>
        /// Converts every swell series and weather flow in source order; the filtered mixed swell
        /// is stored as MixedSwellCorrected.
        /// </summary>
        public static  SurfSpotDataJson FromBO(SurfSpotData bo)
        {
            var ss = new List<SwellJson>();

            foreach( Swell b in bo.Swells)
            {
                ss.Add(SwellJson.FromBO(b));
            }

            var gg = new List<WeatherItemFlowJSon>();

            foreach (WeatherItemFlow item in bo.MultiWeatherFlow.Items)
            {
                gg.Add(WeatherItemFlowJSon.FromBO(item));
            }



            return new SurfSpotDataJson
            {
                 MultiWeatherFlow = gg
                ,Swells = ss,
                 MixedSwellCorrected = SwellJson.FromBO(bo.MixedSwellFiltered),
                 SurfSpot = MiniSurfSpotJSon.FromBO(bo.SurfSpot)
            };
        }

        public SurfSpotData  ToBO()
        {            
            // SurfSpot, Swells and MixedSwellCorrected are dereferenced directly, so each must be
            // set before calling.
            var mss = SurfSpot.ToBO();

            var  SwlList = new SwellList();
            foreach( SwellJson s in Swells)
            SwlList.Add(s.ToBO());

            var mixs = MixedSwellCorrected.ToBO();



            var mm = new MultiWeatherItemFlow();
            foreach( WeatherItemFlowJSon whj in MultiWeatherFlow)
            {
                mm.Add(whj.ToBO());

            }

            // The result is built from the spot, the weather flows and the swell list.
            return new SurfSpotData(mss, mm, SwlList);
            
        }
    }
}
