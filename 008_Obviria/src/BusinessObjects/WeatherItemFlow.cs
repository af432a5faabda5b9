/*
 * Groups forecast steps into per-data-model flows and derives summaries from them.
 * MultiWeatherItemFlow holds several flows and finds one by data model id. WeatherItemFlow holds
 * the ordered WeatherItem list for one model, computes a temperature range over an optional date
 * window, and converts the wind components into a WindFlow of direction and speed items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core;

namespace Obviria.BusinessObjects
{
    public class MultiWeatherItemFlow
    {
        private List<WeatherItemFlow> _Items;
        public List<WeatherItemFlow> Items => _Items;

        public MultiWeatherItemFlow()
        {
            _Items = new List<WeatherItemFlow>();
        }

        public void Add(WeatherItemFlow flow)
        {
            _Items.Add(flow);
        }

        /// <summary>
        /// Returns the first flow added with that id, or null if there is none, so later duplicates
        /// are never returned.
        /// </summary>
        public WeatherItemFlow Get(int dataModelFID)
        {
            return Items.Where(item => item.DataModelFID == dataModelFID).FirstOrDefault();
        }
    }

    /// <summary>
    /// The list passed to the second constructor is kept as the same reference, so Add also changes
    /// the caller's list.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{ToDebugString()}")]
    public class WeatherItemFlow
    {
        public List<WeatherItem> Items { get; private set; }
        public int DataModelFID { get; private set; }

        public WeatherItemFlow(int dataModelFID)
        {
            Items = new List<WeatherItem>();
            DataModelFID = dataModelFID;
        }

        public WeatherItemFlow(int dataModelFID, List<WeatherItem> items)
        {
            if (items == null)
            {
                throw new Exception();
            }
            Items = items;
            DataModelFID = dataModelFID;
        }

        public void Add(WeatherItem wi)
        {
            Items.Add(wi);
        }

        /// <summary>
        /// Null bounds mean no limit. Items dated exactly on a bound are kept, since only items
        /// strictly outside the window are skipped.
        /// </summary>
        public (double Min, double Max) GetTemperatureMinMax(DateTime? minDate, DateTime? maxDate)
        {
            double min = 999999;
            double max = -999999;
            foreach (var item in Items)
            {
                if (minDate != null && item.Date < minDate)
                {
                    continue;
                }
                if (maxDate != null && item.Date > maxDate)
                {
                    continue;
                }

                var tempMin = item.TemperatureMin;
                // 9999 marks a missing bound; the step's Temperature is then used instead. For
                // example, a TemperatureMin of 9999 with a Temperature of 12 contributes 12 to the
                // minimum.
                if (tempMin == 9999)
                {
                    tempMin = item.Temperature;
                }
                // Values of 0 and 9999 are left out, so an exact 0 degrees never counts toward the
                // range.
                if (tempMin != 0 && tempMin != 9999)
                {
                    if (tempMin < min)
                    {
                        min = tempMin;
                    }
                }

                var tempMax = item.TemperatureMax;
                if (tempMax == 9999)
                {
                    tempMax = item.Temperature;
                }
                if (tempMax != 0 && tempMax != 9999)
                {
                    if (tempMax > max)
                    {
                        max = tempMax;
                    }
                }
            }

            // If either the minimum or the maximum was never found, (666, 666) is returned in
            // place of both values.
            if (min == 999999 || max == -999999)
            {
                return (666, 666);
            }

            return (min, max);
        }


        /// <summary>
        /// Returns null for an empty flow. Otherwise it adds one WindItem per step, in list order.
        /// </summary>
        public WindFlow ExtractWind()
        {
            WindFlow flow = new WindFlow();
            if (Items.Count() == 0)
            {
                return null;
            }

            foreach (var item in Items)
            {
                // Atan2(V, U) gives the angle from the U axis; 90 minus it gives the angle from
                // the V axis. For example, U=0 and V=1 give 90-90=0, and U=1 and V=0 give 90. The
                // result can fall in -90 to 270, so U=-1 and V=0 give -90.
                double dir = Math.Atan2(item.VentV, item.VentU) * 180.0 / Math.PI;
                dir = 90 - dir;

                double speed = Math.Sqrt(item.VentV * item.VentV + item.VentU * item.VentU);

                WindItem wind = new WindItem((float)dir, (float)speed, item.Date);
                flow.Add(wind);
            }

            if (flow.Count == 0)
            {
                flow = null;
            }

            return flow;
        }
    }
}
