/*
 * Groups weather forecast items into time series per data model. WeatherItemFlow holds one model's
 * items and can filter, compare, sort and thin them. It also extracts the temperature range and
 * derives a WindFlow from the U/V wind components. MultiWeatherItemFlow holds several flows,
 * forwards sorting to each one, and compares whole sets flow by flow in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Obviria.Core;

namespace Obviria.BusinessObjects;

public class MultiWeatherItemFlow {
    private List<WeatherItemFlow> _Items;


    public List<WeatherItemFlow> Items {
        get => _Items;
    }


    public MultiWeatherItemFlow() {
        _Items = new List<WeatherItemFlow>();
    }

    public void Add(WeatherItemFlow flow) {
        _Items.Add(flow);
    }

    /// <summary>
    /// Returns the first flow with that model, or null when none matches.
    /// </summary>
    public WeatherItemFlow Get(int dataModelFID) {
        return Items.Where(item => item.DataModelFID == dataModelFID).FirstOrDefault();
    }

    /// <summary>
    /// Flows are compared by position, so the same flows added in another order count as different.
    /// </summary>
    public bool IsAlmostSame(MultiWeatherItemFlow other) {

        if (_Items.Count != other._Items.Count) {
            return false;
        }

        for (int i = 0; i < _Items.Count; i++) {
            if (!_Items[i].IsAlmostSame(other._Items[i])) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Builds a sample set with two flows from WeatherItemFlow.CreateFake, passing it 5 and then
    /// 30.
    /// </summary>
    public static MultiWeatherItemFlow CreateFake() {

        MultiWeatherItemFlow r = new MultiWeatherItemFlow();

        for (int modelFID = 0; modelFID < 2; modelFID++) {
            int nbTrames = 5;
            if (modelFID == 1) {
                nbTrames = 30;
            }

            WeatherItemFlow wif = WeatherItemFlow.CreateFake(nbTrames);
            r.Add(wif);

        }

        return r;
    }

    public void OrderYourself() {
        foreach (WeatherItemFlow wif in this.Items) {
            wif.OrderYourself();
        }
    }
}

[DebuggerDisplay("{ToDebugString()}")]
public class WeatherItemFlow {

    public List<WeatherItem> Items { get; private set; }
    public int DataModelFID { get; private set; }

    public WeatherItemFlow(int dataModelFID) {
        this.Items = new List<WeatherItem>();
        this.DataModelFID = dataModelFID;
    }

    public WeatherItemFlow(int dataModelFID, List<WeatherItem> items) {
        if (items == null) {
            throw new Exception();
        }

        // Keeps the given list itself, so later changes to that list show in Items until
        // OrderYourself replaces it.
        this.Items = items;
        this.DataModelFID = dataModelFID;
    }

    /// <summary>
    /// Returns a new flow with the same DataModelFID that shares the matching item objects; this
    /// flow is left unchanged.
    /// </summary>
    public WeatherItemFlow FilterWhere(Func<WeatherItem, bool> predicate) {

        List<WeatherItem> items = new List<WeatherItem>();
        foreach (WeatherItem item in this.Items) {
            if (predicate(item)) {
                items.Add(item);
            }
        }

        return new WeatherItemFlow(this.DataModelFID, items);
    }

    public bool IsAlmostSame(WeatherItemFlow other) {
        if (this.DataModelFID != other.DataModelFID) {
            return false;
        }

        if (this.Items.Count != other.Items.Count) {
            return false;
        }

        // Items are compared pairwise in order, so calling OrderYourself on both flows first makes
        // the comparison follow dates.
        for (int i = 0; i < Items.Count; i++) {
            if (!Items[i].IsAlmostSame(other.Items[i])) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Creates items every three hours from a fixed production time, spanning seven days, or
    /// fifteen when dataModelFID is 1, which gives 56 or 120 items.
    /// </summary>
    public static WeatherItemFlow CreateFake(int dataModelFID) {
        WeatherItemFlow r = new WeatherItemFlow(dataModelFID);

        DateTime prod = new DateTime(1970, 1, 1);
        DateTime d = prod + new TimeSpan(7, 0, 0, 0);
        if (dataModelFID == 1) {
            d = prod + new TimeSpan(15, 0, 0, 0);
        }

        for (DateTime du = prod; du < d; du += new TimeSpan(3, 0, 0)) {
            WeatherItem wi = new WeatherItem() { 
                DataModelFID = dataModelFID,
                Production = prod,
                Date = du,
            };

            r.Add(wi);
        }

        return r;
    }

    public void Add(WeatherItem wi) {
        this.Items.Add(wi);
    }

    /// <summary>
    /// Items outside the optional inclusive date bounds are skipped. A Temperature that is not
    /// NoData updates both extremes. Otherwise TemperatureMin and TemperatureMax are used, falling
    /// back to Temperature, and a value of 0 or NoData is ignored. Example: temperatures 12 and 15
    /// give (12, 15).
    /// </summary>
    public (double MinAirTemp, double MaxAirTemp) GetTemperatureMinMax(DateTime? minDate, DateTime? maxDate) {
        double tempMin = 999999;
        double tempMax = -999999;

        foreach (WeatherItem item in Items) {
            if (minDate != null) {
                if (item.Date < minDate) {
                    continue;
                }
            }

            if (maxDate != null) {
                if (item.Date > maxDate) {
                    continue;
                }
            }

            float temp = item.Temperature;
            float tempMi;
            float tempMa;

            if (temp != DataMatrix.NoData) {
                if (temp < tempMin) {
                    tempMin = temp;
                }

                if (temp > tempMax) {
                    tempMax = temp;
                }

            } else {
                tempMi = item.TemperatureMin;
                if (tempMi == DataMatrix.NoData) {
                    tempMi = item.Temperature;
                }

                if (tempMi == 0 || tempMi == DataMatrix.NoData) {

                } else if (tempMi < tempMin) {
                    tempMin = tempMi;
                }

                tempMa = item.TemperatureMax;
                if (tempMa == DataMatrix.NoData) {
                    tempMa = item.Temperature;
                }

                if (tempMa == 0 || tempMa == DataMatrix.NoData) {

                } else if (tempMa > tempMax) {
                    tempMax = tempMa;
                }
            }


        }

        // Both extremes must have moved off their starting values; otherwise the result is (666,
        // 666).
        if (tempMin != 999999 && tempMax != -999999) {
            return (tempMin, tempMax);
        }

        return (666, 666);
    }

    public WindFlow ExtractWind() {
        WindFlow wf = new WindFlow();

        // An empty flow yields null, not an empty WindFlow.
        if (this.Items.Count() == 0) {
            return null;
        }

        foreach (WeatherItem item in this.Items) {

            // Heading is 90 - atan2(V, U) in degrees, and speed is the vector length. Example: U =
            // 0 and V = 5 give atan2 90, so heading 0 and speed 5. Headings range from -90 up to
            // 270 and are passed to WindItem as they are.
            double dangle = Math.Atan2(item.VentV, item.VentU) * 180 / Math.PI;
            dangle = 90 - dangle;
            double vitesse = Math.Sqrt(item.VentV * item.VentV + item.VentU * item.VentU);

            WindItem wi = new WindItem((float)dangle, (float)vitesse, item.Date);
            wf.Add(wi);
        }

        if (wf.Count == 0) {
            wf = null;
        }

        return wf;
    }

    /// <summary>
    /// Keeps items whose hour is 0, 3, 6 and so on up to 21, ignoring minutes, and refills the same
    /// list object in place.
    /// </summary>
    public void MakeOnly3Hours() {
        List<WeatherItem> newItems = new List<WeatherItem>();
        this.Items.ForEach((WeatherItem item) => {

            if ((item.Date.Hour % 3) == 0) {
                newItems.Add(item);
            }
        });

        if (newItems.Count != Items.Count) {
            Items.Clear();
            Items.AddRange(newItems);
        }


    }

    public void OrderYourself() {
        // Builds and assigns a new sorted list, with null entries first through DateTime.MinValue.
        // OrderBy is stable, so equal dates keep their order.
        this.Items = this.Items.OrderBy(x => x == null ? DateTime.MinValue : x.Date).ToList();
    }

    public string ToDebugString() {
        return $"ModelFID={DataModelFID} #items={this.Items.Count}";
    }
}
