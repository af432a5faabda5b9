/*
 * Holds one swell component as (definition, date) pairs and converts it back to a Swell of
 * one-component items.
 */
using System;
using System.Diagnostics;
using Obviria.Core;
using Obviria.CoreGeo;
using System.Collections.Generic;
using System.Linq;
using ReefExplorer;

namespace Obviria.BusinessObjects {
    [DebuggerDisplay("{ToDebugString()}")]
    public class SingleSwell
        : List<(SwellDefinition, DateTime)> {


        public int Order { get; set; }

        public Swell ToSwell() {
            var ret = new Swell(-1, Swell.SwellType.Filtered, 0);
            foreach (var x in this) {
                // Each entry becomes an item with its height, direction and period. The date is
                // passed twice and the remaining fields are 0 or -1.
                SwellItem swell = new SwellItem(x.Item1.Height, (float)x.Item1.Direction.Degree, x.Item1.Period, 0, 0, 0, 0, 0, x.Item2, x.Item2, -1);
                ret.Add(swell);
            }
             return ret;
        }

        public string ToDebugString() {

            // First and Last need at least one item.
            return $"{this.Count} items, first:{this.First().Item1.Height:0.0}m@{this.First().Item1.Period:0.0}s Last:{this.Last().Item1.Height:0.0}m@{this.Last().Item1.Period:0.0}s";


        }





    }
}
