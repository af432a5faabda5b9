/*
 * Bundles one spot with forecasts from several weather models and a list of swells, and derives
 * single mixed series from them. MixedWeather returns a lone flow already tagged FID -1 as it is,
 * otherwise merges the models of DataModel.WEATHER_MODELS through ComputeMixedWeather, falling
 * back to the first flow. MixedSwellFiltered and MixedSwellRaw chain Swell.Merge over the swells
 * of one type; Evaluateur reads both mixed series.
 */
using SkiaSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.Core.Drawing;
using Obviria.CoreGeo.DNS;
using Obviria.CoreUnits;


namespace Obviria.BusinessObjects
{
    public class SurfSpotData
    {
        private static int _SmoothOrder = 4;
        public MiniSurfSpot SurfSpot { get; private set; }

        public MultiWeatherItemFlow MultiWeatherFlow { get; private set; }

        public SwellList Swells { get; private set; }

        // Attention c'est STATIC !!!

        public static int SmoothOrder
        {
            set
            {
                _SmoothOrder = value;
            }
        }

        public WeatherItemFlow GetWeather(int dataModelFID)
        {
            return MultiWeatherFlow.Get(dataModelFID);
        }



        public SurfSpotData(MiniSurfSpot surfSpot,
            MultiWeatherItemFlow multiWeatherFlow,
           SwellList swells)
        {
            this.SurfSpot = surfSpot;
            MultiWeatherFlow = multiWeatherFlow;
            Swells = swells;
        }

        public WeatherItemFlow MixedWeather
        {
            get
            {
                if (MultiWeatherFlow?.Items.Count == 1)
                {
                    // -1 is the FID ComputeMixedWeather gives its result, so such a flow is taken
                    // as already mixed.
                    if (MultiWeatherFlow?.Items[0]?.DataModelFID == -1)
                    {
                        return MultiWeatherFlow?.Items[0];
                    }
                }
                
                WeatherItemFlow mixedFlow = ComputeMixedWeather(DataModel.WEATHER_MODELS);// ICON d'abords
                // Je savais pas quoi faire si la merge foirait
                // Autant prendre le premier
                if (mixedFlow == null)
                {
                    // Null when there are no flows at all.
                    mixedFlow = MultiWeatherFlow.Items.FirstOrDefault();
                }
                
                return mixedFlow;
            }
        }

        /// <summary>
        /// Models are read in the given order, and each adds only items dated after the latest date
        /// of the models read before it, so earlier models win on overlap and later ones only
        /// extend the end; their earlier items are dropped even where the previous models have
        /// gaps. Example: model 30 covering days 1 to 3 and model 32 covering days 1 to 5 give days
        /// 1 to 3 from 30 and the rest from 32. Returns null when no model has items.
        /// </summary>
        public WeatherItemFlow ComputeMixedWeather(int[] modelFIDs)
        {

            // Comme je devais remplir les trous par des data du modèle suivant finalement je prends des data de tout les modèles
            // je ne sais pas si le résultat est brillant mais il y aura moins de trous c'est sur...

            WeatherItemFlow mixedFlow;

            var dernièreDate = DateTime.MinValue;

            int nbFlows = 0;
            List<WeatherItem> newWeatherItems = new List<WeatherItem>();

            foreach (int modelFID in modelFIDs)
            {
                var weather = GetWeather(modelFID);

                if (weather != null && weather.Items != null && weather.Items.Count > 0)
                {
                    nbFlows++;
                    foreach (var item in weather.Items)
                    {
                        if (item.Date > dernièreDate)
                        {
                            newWeatherItems.Add(item);
                        }
                    }

                    // Latest date of this flow whatever its item order; it becomes the cutoff for
                    // the following models.
                    var lastWeatherDateOfFlow = weather.Items.OrderBy((item) => item.Date).Last().Date;
                    if (lastWeatherDateOfFlow > dernièreDate)
                    {
                        dernièreDate = lastWeatherDateOfFlow;
                    }
                }

            }
            if (newWeatherItems.Count == 0)
            {
                mixedFlow = null;
            }
            else
            {
                // Items are appended model by model, so with several contributing flows they are
                // re-sorted by date.
                if (nbFlows > 1)
                {
                    newWeatherItems = newWeatherItems.OrderBy(x => x.Date).ToList();
                }
                mixedFlow = new WeatherItemFlow(-1, newWeatherItems);
            }
            return mixedFlow;
        }
 

        public Swell MixedSwellFiltered
        {
            get
            {
                return GetMixedSwell(Swell.SwellType.Filtered);
       
            }
        }

        public Swell MixedSwellRaw
        {
            get
            {

                return GetMixedSwell(Swell.SwellType.Raw);
            }
        }
        

        /// <summary>
        /// Walks Swells in list order keeping only the requested Type: the first match is copied
        /// and later ones are merged in. The result is tagged FID -1, and null when Swells is null
        /// or nothing matches.
        /// </summary>
        private Swell GetMixedSwell(Swell.SwellType swellType)
        {
            Swell mixedSwells = null;
            
                if (Swells != null)
                {
                    foreach (Swell swell in Swells)
                    {
                        if (swell.Type == swellType)
                        {
                            if (mixedSwells == null)
                            {
                                if (swell != null)
                                {
                                    // Copied so that merging and SetDataModelFID(-1) leave the
                                    // swell stored in Swells unchanged.
                                    mixedSwells = new Swell(swell);
                                }
                            }
                            else if ((DateTime.UtcNow - mixedSwells.Last().ProductionDate).TotalHours > 72)
                            {
                                // Reached when the last item of the mix has a ProductionDate more
                                // than 72 hours before now: that mix is dropped and restarts from
                                // this swell.
                                mixedSwells = new Swell(swell);
                            }
                            else
                            {
                                mixedSwells = Swell.Merge(mixedSwells, swell);
                            }
                        }
                    }
                    if (mixedSwells!=null)
                    {
                        mixedSwells.SetDataModelFID(-1);// mix
                    }
                }
            return mixedSwells;
        }

    }
}
