/*
 * A list of SwellItem for one weather model, tagged Raw or Filtered with a smoothing order. It
 * gives the maximum and mean Hs, clips to a date window, merges two swells by date and
 * interpolates an item at a given date. Merge and GetInterpolated expect items in ascending date
 * order; Clip and the copy constructor carry over FID, Type and SmoothOrder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obviria.Core;
using Obviria.Core.Math;
using Obviria.CoreGeo.DNS;

namespace Obviria.BusinessObjects
{
    [DebuggerDisplay("{ToDebugString()}")]
    public class Swell : List<SwellItem>
    {
        int _BullSwellIndex;

        public enum SwellType { Raw, Filtered }
        public SwellType Type { get; set; }
        public int SmoothOrder { get; set; }
        public int DataModelFID { get; set; }
        public Swell(
            int dataModelFID,
            SwellType type,
            int smoothOrder
            )
        {
            Type = type;
            SmoothOrder = smoothOrder;
            DataModelFID = dataModelFID;
        }

        /// <summary>
        /// New list holding the same SwellItem references, so changing an item through one swell
        /// shows in the other, while the lists and their FIDs stay separate.
        /// </summary>
        public Swell(Swell other)
        {
            _BullSwellIndex = other._BullSwellIndex;
            Type = other.Type;
            SmoothOrder = other.SmoothOrder;
            DataModelFID = other.DataModelFID;
            AddRange(other);
        }

        public void SetDataModelFID(int dataModelFID)
        {
            DataModelFID = dataModelFID;
        }

        

        /// <summary>
        /// Starts at 0, so an empty swell or one with no positive Hs gives 0.
        /// </summary>
        public float GetSwellHeightMaximum()
        {
            float maximum = 0;
            foreach (SwellItem swellItem in this)
            {
                if (swellItem.Hs > maximum)
                {
                    maximum = swellItem.Hs;
                }
            }
            return maximum;
        }

        /// <summary>
        /// Mean Hs, 0 for an empty swell; e.g. 1.0, 1.4 and 1.6 give 1.33.
        /// </summary>
        public float GetSwellHeightMedium()
        {
            float medium = 0;
            if (this.Count > 0)
            {
                foreach (SwellItem swellItem in this)
                {
                    medium += swellItem.Hs;
                }
                medium = medium / Count;
            }
            return medium;
        }

        /// <summary>
        /// Both bounds inclusive; returns an empty swell, never null, when nothing falls in the
        /// window.
        /// </summary>
        public Swell Clip(DateTime min, DateTime max)
        {
            Swell subSwell = new Swell(this.DataModelFID, this.Type, this.SmoothOrder);
            foreach (SwellItem item in this)
            {
                if (item.Date >= min && item.Date <= max)
                {
                    subSwell.Add(item);
                }
            }
            return subSwell;
        }


        /// <summary>
        /// Two-pointer merge as in merge sort: the output is in date order only if both inputs are.
        /// Metadata comes from swellA, and on equal dates swellA's item is kept and swellB's
        /// dropped. Example: A at 0h, 6h, 12h and B at 6h, 9h give 0h A, 6h A, 9h B, 12h A.
        /// </summary>
        public static Swell Merge(Swell swellA, Swell swellB)
        {
            Swell mergedSwell = new Swell(swellA.DataModelFID, swellA.Type, swellA.SmoothOrder);

            int a = 0;
            int b = 0;

            int a_count = swellA.Count;
            int b_count = swellB.Count;


            while (a < a_count || b < b_count)
            {
                if (a == a_count)
                {
                    mergedSwell.Add(swellB[b++]);
                }
                else if (b == b_count)
                {
                    mergedSwell.Add(swellA[a++]);
                }
                else
                {
                    SwellItem itemA = swellA[a];
                    SwellItem itemB = swellB[b];

                    if (itemA.Date < itemB.Date)
                    {
                        mergedSwell.Add(itemA);
                        a++;
                    }
                    else if (itemA.Date > itemB.Date)
                    {
                        mergedSwell.Add(itemB);
                        b++;
                    }
                    else
                    {
                        // On s'en moque la taille des vagues c'est tombé aléatoirement ici
                        mergedSwell.Add(itemA);
                        a++;
                        b++;
                    }
                }
            }
            return mergedSwell;

        }

        // Difícil se comprende y casi es magia negra
        public SwellItem GetInterpolated(DateTime date)
        {
            // index becomes the first item strictly after date; null follows when date precedes
            // the first item or is at or after the last, so nothing is extrapolated.
            int index = 0;
            bool found = false;
            for (index = 0; index < this.Count; index++)
            {
                if (this[index].Date > date)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                return null;
            }
            if (index == 0)
            {
                return null;
            }


            SwellItem after = this[index];
            DateTime afterDate = after.Date;
            SwellItem before = this[index - 1];
            DateTime beforeDate = before.Date;
            // ratio places date between its two neighbours: before at 6h, after at 12h and date at
            // 8h give 2 / 6 = 0.33. It leaves [0, 1] only when items are out of date order, where
            // Debugger.Break is called.
            TimeSpan rangeSugar = date - beforeDate;
            TimeSpan range = afterDate - beforeDate;

            double ratio = rangeSugar.TotalMilliseconds / range.TotalMilliseconds;
            if (ratio < 0)
            {
                Debugger.Break();
            }
            if (ratio > 1)
            {
                Debugger.Break();
            }

            //C'est quoi ces vagues en millimètre
            return before.InterpolateWith(after, (float)ratio);
        }


    }
}
