/*
 * Stores a time-ordered series of swell items from one data model, with a type and a smoothing
 * order, and derives new series from it. Most operations return a fresh Swell carrying the same
 * metadata. Some of these share item objects with the source, while others copy each item before
 * changing it. CutIntoSeparateSwellsAndFilter splits the series at time gaps, optionally applies a
 * polar and fills hourly holes. Merge, GetNearDate and GetInterpolated rely on ascending dates.
 * ExtractSingleSwells turns the per-item components into runs of non-zero height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obviria.Core;
using Obviria.CoreGeo;
using ReefExplorer;

namespace Obviria.BusinessObjects {
    [DebuggerDisplay("{ToDebugString()}")]
    public class Swell : List<SwellItem> {
        public enum SwellType {
            Raw,
            Filtered
        }

        public SwellType Type { get; set; }
        public int SmoothOrder { get; set; }
        public int DataModelFID { get; set; }


        public Swell(int dataModelFID, SwellType type, int smoothOrder) {
            this.Type = type;
            this.SmoothOrder = smoothOrder;
            this.DataModelFID = dataModelFID;
        }


        /// <summary>
        /// Copies the metadata, including BullSwellIndex, and the item references, so a change to
        /// an item through either list is seen by both.
        /// </summary>
        public Swell(Swell other) {
            this._BullSwellIndex = other._BullSwellIndex;
            this.Type = other.Type;
            this.SmoothOrder = other.SmoothOrder;
            this.DataModelFID = other.DataModelFID;
            this.AddRange(other);
        }

        /// <summary>
        /// The result shares item objects with this list. It keeps the metadata but not
        /// BullSwellIndex.
        /// </summary>
        public Swell FilterWhere(Func<SwellItem, bool> predicate) {
            var items = new List<SwellItem>();
            foreach (var item in this) {
                if (predicate(item)) {
                    items.Add(item);
                }
            }

            var ret = new Swell(DataModelFID, Type, SmoothOrder);
            ret.AddRange(items);
            return ret;
        }

        /// <summary>
        /// Every item is copied, but BullSwellIndex starts at 0 in the clone.
        /// </summary>
        public Swell Clone() {
            var items = new List<SwellItem>();
            foreach (var item in this) {
                var newItem = new SwellItem(item);
                items.Add(newItem);
            }

            var ret = new Swell(DataModelFID, Type, SmoothOrder);
            ret.AddRange(items);
            return ret;
        }

        /// <summary>
        /// Hs is scaled on copies, so 2.0 m × 1.5 gives 3.0 m and this list stays unchanged.
        /// </summary>
        public Swell MultiplyHs(float multilication) {
            var items = new List<SwellItem>();
            foreach (var item in this) {
                var newItem = new SwellItem(item);
                newItem.Hs = newItem.Hs * multilication;
                items.Add(newItem);
            }

            var ret = new Swell(DataModelFID, Type, SmoothOrder);
            ret.AddRange(items);
            return ret;
        }


        public string ToDebugString(bool includeHs = true) {
            string s = Type == SwellType.Filtered ? "Filtered" : "Raw";
            string str = $"Swell [Model:{DataModelFID}, Type:{s}, #items:{Count}] \n";
            if (includeHs) {
                foreach (var item in this) {
                    str += $"{item.Hs:0.00}m ";
                }
            }
            return str;
        }

        public void SetDataModelFID(int dataModelFID) {
            DataModelFID = dataModelFID;
        }


        #region PSEUDO BULL

        /// <summary>
        /// Only the copy constructor carries this value over; every other derived series starts
        /// from 0.
        /// </summary>
        private int _BullSwellIndex;
        public int BullSwellIndex {
            get {
                return _BullSwellIndex;
            }
            set {
                _BullSwellIndex = value;
            }
        }



        #endregion

        #region CUT INTO SEPARATE SWELLS


        /// <summary>
        /// Items closer together than delayToDecideToSeparateSwells stay in one piece, and a larger
        /// gap closes the piece. Pieces with fewer than minimalNumberOfItemsInASwell items are
        /// dropped, including the last one. With a polar, each item is replaced by a copy whose Hs
        /// and Mc come from the polar applied to its height, period and direction. Pieces take the
        /// polar's DataModelFID, or -1 when there is no polar.
        /// </summary>
        public SwellList CutIntoSeparateSwellsAndFilter(SwellPolar swellPolar,
            TimeSpan delayToDecideToSeparateSwells,
            int minimalNumberOfItemsInASwell) {

            var swells = new SwellList();
            var currentPiece = new Swell(swellPolar == null ? -1 : swellPolar.DataModelFID, Swell.SwellType.Filtered, 0);
            SwellItem previousItem = null;
            foreach (var item in this) {
                // The first item starts the first piece and sets the reference date.
                if (previousItem == null) {
                    if (swellPolar != null) {
                        var item_ = new SwellItem(item);
                        var ss = new SwellDefinition(item.Hs, item.Tp, Angle.FromDeg((double)item.Dir));
                        var newSwell = swellPolar.Apply(ss);

                        item_.Hs = newSwell.Height;
                        item_.Mc = newSwell.MagnetCoef;

                        currentPiece.Add(item_);
                    }
                    else {
                        currentPiece.Add(item);
                    }
                    previousItem = item;
                    continue;
                }

                // After a cut, the current item begins the new piece and is the reference for the
                // next step.
                if (item.Date - previousItem.Date > delayToDecideToSeparateSwells) {
                    if (currentPiece.Count >= minimalNumberOfItemsInASwell) {
                        swells.Add(currentPiece);
                    }
                    currentPiece = new Swell(swellPolar == null ? -1 : swellPolar.DataModelFID, Swell.SwellType.Filtered, 0);
                    previousItem = item;
                }
                else {
                    previousItem = item;
                }

                if (swellPolar != null) {
                    var item_ = new SwellItem(item);
                    var ss = new SwellDefinition(item.Hs, item.Tp, Angle.FromDeg((double)item.Dir));
                    var newSwell = swellPolar.Apply(ss);

                    item_.Hs = newSwell.Height;
                    item_.Mc = newSwell.MagnetCoef;

                    currentPiece.Add(item_);
                }
                else {
                    currentPiece.Add(item);
                }
                // Refilling after each add keeps the piece hourly. With a 6-hour delay, items at
                // 00:00 and 03:00 stay together, and copies of the 00:00 item are inserted at
                // 01:00 and 02:00.
                currentPiece = currentPiece.FillHoles();
            }

            if (currentPiece.Count >= minimalNumberOfItemsInASwell) {
                swells.Add(currentPiece);
            }

            return swells;
        }


        /// <summary>
        /// For each gap of more than one whole hour, hourly copies of the earlier item are
        /// inserted. The gap is truncated to whole hours, so 2.5 hours counts as 2 and gives one
        /// copy at +1 hour. The original items themselves are reused.
        /// </summary>
        Swell FillHoles() {
            var ret = new Swell(DataModelFID, Type, SmoothOrder);

            for (int i = 0; i < Count; i++) {
                var item = this[i];
                ret.Add(item);

                if (i != Count - 1) {
                    int diffHours = (int)(this[i + 1].Date - item.Date).TotalHours;
                    if (diffHours > 1) {
                        for (int j = 1; j < diffHours; j++) {
                            var item2 = new SwellItem(item);
                            item2.Date += TimeSpan.FromHours(j);
                            ret.Add(item2);
                        }
                    }
                }
            }

            return ret;
        }

        #endregion




        /// <summary>
        /// FirstDate, LastDate, FirstItem and LastItem index the list directly and throw on an
        /// empty series.
        /// </summary>
        public DateTime FirstDate {
            get {
                return this[0].Date;
            }
        }

        public DateTime LastDate {
            get {
                return this[Count - 1].Date;
            }
        }

        /// <summary>
        /// Items dated exactly at date are kept.
        /// </summary>
        public Swell CutAfterDate(DateTime date) {
            var ret = new Swell(DataModelFID, Type, SmoothOrder);

            foreach (var item in this) {
                if (item.Date <= date) {
                    ret.Add(item);
                }
            }
            return ret;
        }

        public SwellItem LastItem {
            get {
                return this[Count - 1];
            }
        }

        public SwellItem FirstItem {
            get {
                return this[0];
            }
        }

        public List<SwellItem> GetLocalSwellHeightExtremums(int order, MinOrMax minOrMax) {
            return GetLocalSwellHeightExtremums(order, minOrMax, null, null);
        }

        /// <summary>
        /// An item qualifies when no item within order positions on either side is strictly lower
        /// (Minimum) or strictly higher (Maximum), so ties do not disqualify it. An order below 1
        /// throws.
        /// </summary>
        public List<SwellItem> GetLocalSwellHeightExtremums(int order, MinOrMax minOrMax, DateTime? firstDate, DateTime? endTime) {
            if (order < 1) { throw new Exception(); }

            var ret = new List<SwellItem>();
            for (int i = 0; i < Count; i++) {
                float hs = this[i].Hs;
                bool inhib = false;
                for (int j = i - order; j <= i + order; j++) {
                    if (j == i) {
                        continue;
                    }
                    if (j < 0) {
                        continue;
                    }
                    else if (j >= Count) {
                        continue;
                    }

                    switch (minOrMax) {
                        case MinOrMax.Minimum:
                            if (this[j].Hs < hs) {
                                inhib = true;
                            }
                            break;
                        case MinOrMax.Maximum:
                            if (this[j].Hs > hs) {
                                inhib = true;
                            }
                            break;
                    }

                }


                if (inhib == false) {
                    // The date window applies only when firstDate is given; a null endTime makes
                    // the comparison false, which leaves no upper bound.
                    if (firstDate != null) {

                        if (this[i].Date < firstDate) {
                            continue;
                        }

                        if (this[i].Date > endTime) {
                            continue;
                        }
                    }

                    // An item equal to its predecessor is skipped, so a plateau reports at most
                    // its first item: Hs 1, 3, 3, 2 with order 1 and Maximum yields only the first
                    // 3.
                    if (i == 0) {
                        ret.Add(this[i]);
                    }
                    else if (this[i - 1].Hs != this[i].Hs) {
                        ret.Add(this[i]);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Starts from 0, so an empty series, or one with no positive Hs, returns 0.
        /// </summary>
        public float GetSwellHeightMaximum() {
            float max = 0;
            foreach (var item in this) {
                if (item.Hs > max) {
                    max = item.Hs;
                }
            }
            return max;
        }

        /// <summary>
        /// Arithmetic mean of Hs, or 0 for an empty series.
        /// </summary>
        public float GetSwellHeightMedium() {
            float medium = 0;

            if (this.Count > 0) {
                foreach (var item in this) {
                    medium += item.Hs;
                }
                medium /= this.Count;
            }
            return medium;
        }

        /// <summary>
        /// Triangular weighted moving average of Tp and Hs with weight order+1-|j-i|, so order 2
        /// uses weights 1, 2, 3, 2, 1 over a total of 9. At the edges the window is cut and the
        /// weights renormalised: at i=0 they are 3, 2, 1 over 6. Other fields come from a copy of
        /// the centre item. Order 0 returns a list sharing the same items, and SmoothOrder is
        /// copied unchanged.
        /// </summary>
        public Swell Smooth(int order) {
            var cpy = new Swell(this);

            if (order == 0) {
                return cpy;
            }

            // Clearing keeps only the copied metadata, which the smoothed items then fill.
            cpy.Clear();

            for (int i = 0; i < this.Count; i++) {
                var currSwellItems = new List<SwellItem>();
                var factorList = new List<float>();
                float factor = 0;

                for (int j = i - order; j <= i + order; j++) {
                    if (j < 0) {
                        continue;
                    }

                    if (j >= this.Count) {
                        continue;
                    }

                    currSwellItems.Add(this[j]);
                    var newFact = order + 1 - Math.Abs(j - i);
                    factorList.Add(newFact);
                    factor += newFact;
                }

                var item = new SwellItem(this[i]);
                item.Tp = 0;
                item.Hs = 0;

                for (int j = 0; j < currSwellItems.Count; j++) {
                    var newItem = currSwellItems[j];
                    var factor_ = factorList[j];
                    item.Tp += newItem.Tp * factor_;
                    item.Hs += newItem.Hs * factor_;
                }

                item.Tp /= factor;
                item.Hs /= factor;

                cpy.Add(item);
            }

            return cpy;
        }

        public Swell Clip(DateTime min, DateTime max) {
            var ret = new Swell(DataModelFID, Type, SmoothOrder);

            foreach (var item in this) {
                if (item.Date >= min && item.Date <= max) {
                    ret.Add(item);
                }
            }
            return ret;
        }

        /// <summary>
        /// A new piece starts whenever an item's DataModelFID differs from the previous item's. The
        /// boundary item goes into both pieces, so FIDs 3, 3, 13, 13 give [3,3,13] and [13,13]. The
        /// final piece is kept only if it has more than one item, and every piece carries this
        /// list's metadata rather than its items'.
        /// </summary>
        public List<Swell> CutAccordingToType() {
            var ret = new List<Swell>();

            if (this.Count == 0) {
                return ret;
            }

            var last = this[0];

            var swell = new Swell(DataModelFID, Type, SmoothOrder);

            foreach (var item in this) {

                if (item.DataModelFID != last.DataModelFID) {
                    swell.Add(item);
                    ret.Add(swell);
                    swell = new Swell(DataModelFID, Type, SmoothOrder);

                }
                swell.Add(item);
                last = item;
            }

            if (swell.Count > 1) {
                ret.Add(swell);
            }

            return ret;
        }

        /// <summary>
        /// A linear scan for an exact date match; returns null when there is none.
        /// </summary>
        public SwellItem FindSwellItem(DateTime date) {
            foreach (var item in this) {
                if (item.Date == date) {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Merges two date-ordered series. On equal dates A's item is kept and B's is dropped, so A
        /// at 00 and 03 with B at 03 and 06 gives A00, A03, B06. The result takes A's metadata.
        /// </summary>
        public static Swell Merge(Swell swellA, Swell swellB) {
            var ret = new Swell(swellA.DataModelFID, swellA.Type, swellA.SmoothOrder);

            int ia = 0, ib = 0;
            int ca = swellA.Count, cb = swellB.Count;

            while (ia < ca || ib < cb) {
                if (ia == ca) {
                    ret.Add(swellB[ib++]);
                    continue;
                }
                if (ib == cb) {
                    ret.Add(swellA[ia++]);
                    continue;
                }

                var itemA = swellA[ia];
                var itemB = swellB[ib];
                if (itemA.Date < itemB.Date) {
                    ret.Add(itemA);
                    ia++;
                }
                else if (itemA.Date > itemB.Date) {
                    ret.Add(itemB);
                    ib++;
                }
                else {
                    ret.Add(itemA);
                    ia++;
                    ib++;
                }
            }

            return ret;
        }


        /// <summary>
        /// Returns null when no item is strictly later than date, however close the last item is,
        /// and returns the first item for dates before it. Otherwise it returns the nearer
        /// neighbour, with ties and exact matches going to the earlier item.
        /// </summary>
        public SwellItem GetNearDate(DateTime date, TimeSpan maxDelay) {
            int i = 0;
            bool found = false;
            for (i = 0; i < Count; i++) {
                if (this[i].Date > date) {
                    found = true;
                    break;
                }
            }
            if (found == false) {
                return null;
            }

            if (i == 0) {
                return this[0];
            }

            var next = this[i];
            var last = this[i - 1];

            if (next.Date - date < date - last.Date) {
                return next;
            }
            else {
                return last;
            }
        }

        public SwellItem Get(DateTime date) {
            return this.Where(x => x.Date == date).FirstOrDefault();
        }

        /// <summary>
        /// Interpolates between the items on either side of date: with items at 00:00 and 03:00, a
        /// date of 01:00 passes a fraction of 1/3 to InterpolateWith. Returns null before the first
        /// item and at or after the last one. A date equal to any earlier item's date gives a
        /// fraction of 0.
        /// </summary>
        public SwellItem GetInterpolated(DateTime date) {
            int i = 0;
            bool found = false;
            for (i = 0; i < Count; i++) {
                if (this[i].Date > date) {
                    found = true;
                    break;
                }
            }
            if (found == false) {
                return null;
            }

            if (i == 0) {
                return null;
            }

            var next = this[i];
            var nextDate = next.Date;

            var previous = this[i - 1];
            var previousDate = previous.Date;

            var diff = date - previousDate;
            var diff2 = nextDate - previousDate;

            var diffPercent = diff.TotalMilliseconds / diff2.TotalMilliseconds;

            // With ascending dates the fraction lies in [0, 1), so these breaks only trigger on
            // out-of-order items.
            if (diffPercent < 0) {
                Debugger.Break();
            }

            if (diffPercent > 1) {
                Debugger.Break();
            }

            var ret = previous.InterpolateWith(next, (float)diffPercent);

            return ret;
        }




        /// <summary>
        /// Two series match only when their metadata and counts agree and their items match
        /// pairwise in order; BullSwellIndex is not compared.
        /// </summary>
        public bool IsAlmostSame(Swell other) {
            if (this.DataModelFID != other.DataModelFID) {
                return false;
            }

            if (this.Type != other.Type) {
                return false;
            }

            if (this.SmoothOrder != other.SmoothOrder) {
                return false;
            }

            if (this.Count != other.Count) {
                return false;
            }

            int count = this.Count;
            for (int i = 0; i < count; i++) {
                if (this[i].IsAlmostSame(other[i]) == false) {
                    return false;
                }
            }
            return true;
        }




        /// <summary>
        /// to debug
        /// </summary>
        /// <returns></returns>
        public static List<Swell> CreateFake() {
            // Builds two 3-hourly series: FID 3 Raw over 7 days (56 items) and FID 13 Filtered
            // over 10 days (80 items), both with SmoothOrder 2. They are filled from an unseeded
            // Random, so the values differ on each call.
            var ret = new List<Swell>();
            var r = new Random();
            for (int j = 0; j < 2; j++) {
                var dataModelFID = 3;
                if (j == 1) {
                    dataModelFID = 13;
                }


                var startDate = new DateTime(1970, 1, 1);
                var endTime = startDate.AddDays(7);
                if (j == 1) {
                    endTime = startDate.AddDays(10);
                }


                var ret2 = new Swell(dataModelFID, j == 1 ? SwellType.Filtered : SwellType.Raw, 2);

                for (var i = startDate; i < endTime; i = i.AddHours(3)) {
                    var item = new SwellItem(startDate, i, dataModelFID);
                    item.FillWithFakeData(r);
                    ret2.Add(item);
                }
                ret.Add(ret2);
            }
            return ret;
        }


        /// <summary>
        /// Scans components 1, 2, 3 and then -1. Each run of consecutive items with non-zero height
        /// becomes one SingleSwell, and a zero height ends the run. Any open run is closed at the
        /// end of each component's pass, so runs never cross components. Order is not set here.
        /// </summary>
        public List<SingleSwell> ExtractSingleSwells() {
            var ret = new List<SingleSwell>();

            SingleSwell single = null;

            for (int swellIndex = 1; swellIndex <= 4; swellIndex++) {
                foreach (var item in this) {
                    var swell = item.GetSwell(swellIndex == 4 ? -1 : swellIndex);

                    if (swell.Height == 0) {
                        if (single != null) {
                            ret.Add(single);
                            single = null;
                        }
                        continue;
                    }

                    if (single == null) {
                        single = new SingleSwell();
                    }

                    single.Add((swell, item.Date));
                }

                if (single != null) {
                    ret.Add(single);
                    single = null;
                }
            }
            return ret;
        }
    }
}
