/*
 * Filters wind items by ForecastTime. Clip returns a new list restricted to a time window and
 * leaves this one unchanged, while MakeOnly3Hours thins this list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obviria.BusinessObjects
{
    public class WindFlow : List<WindItem>
    {
        /// <summary>
        /// min is always inclusive; max is exclusive when exludeMax is true and inclusive
        /// otherwise. Item order is kept.
        /// </summary>
        public WindFlow Clip(DateTime min, DateTime max, bool exludeMax)
        {
            WindFlow newFlow = new WindFlow();

            foreach (var item in this)
            {
                if (item.ForecastTime >= min)
                {
                    if (exludeMax)
                    {
                        if (item.ForecastTime < max)
                            newFlow.Add(item);
                    }
                    else
                    {
                        if (item.ForecastTime <= max)
                            newFlow.Add(item);
                    }

                }
            }

            return newFlow;
        }

        /// <summary>
        /// Keeps items whose hour is divisible by 3, ignoring minutes, so 03:30 stays and 04:00
        /// goes. The list is only rewritten when something was removed.
        /// </summary>
        public void MakeOnly3Hours( )
        {
            var newItems =  new List<WindItem>();
            
            this.ForEach(item =>
            {
                if (item.ForecastTime.Hour %3 ==0)
                    newItems.Add(item);
            });

            if (newItems.Count != this.Count)
            {
                this.Clear();
                this.AddRange(newItems);
            }
        }
    }
}
