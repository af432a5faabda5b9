/*
 * A time-ordered list of wind items with lookup by date, clipping to a range, and thinning to
 * three-hour steps.
 */
using System;
using System.Collections.Generic;

namespace Obviria.BusinessObjects;

public class WindFlow : List<WindItem> {

    /// <summary>
    /// Assumes ForecastTime ascends. It takes the first item at or after the date and steps back
    /// one unless the times match exactly. Example: times 00, 03 and 06 with date 04 give index 1.
    /// It returns -1 when the date precedes the first item or follows every item.
    /// </summary>
    public int FindIndexFromDate(DateTime date) {

        int idx = -1;

        for (int i = 0; i < Count; i++) {
            if (this[i].ForecastTime >= date) {
                idx = i;
                break;
            }
        }

        if (idx != -1 && this[idx].ForecastTime != date) {
            idx = idx - 1;
        }

        return idx;
    }

    public WindItem FindFromDate(DateTime date) {
        int idx = FindIndexFromDate(date);
        if (idx == -1) {
            return null;
        }

        return this[idx];
    }

    /// <summary>
    /// min is always inclusive, and exludeMax decides whether max is excluded. The result shares
    /// item objects with this flow.
    /// </summary>
    public WindFlow Clip(DateTime min, DateTime max, bool exludeMax) {
        WindFlow r = new WindFlow();
        foreach (WindItem item in this) {
            if (item.ForecastTime >= min) {
                if (exludeMax) {
                    if (item.ForecastTime < max) {
                        r.Add(item);
                    }
                } else {
                    if (item.ForecastTime <= max) {
                        r.Add(item);
                    }
                }
            }
        }

        return r;
    }

    /// <summary>
    /// Keeps items whose hour is a multiple of three and refills this list in place only when
    /// something was removed.
    /// </summary>
    public void MakeOnly3Hours() {
        List<WindItem> newItems = new List<WindItem>();
        this.ForEach((WindItem item) => {

            if ((item.ForecastTime.Hour % 3) == 0) {
                newItems.Add(item);
            }
        });

        if (newItems.Count != Count) {
            Clear();
            AddRange(newItems);
        }


    }
}
