/*
 * Holds one forecast time step of sea-state data: a main swell, three further swells and a set
 * that the debug text labels Wind. Each set has a height, direction, period and spectral width
 * value, and the step also carries the forecast time, production time and model id. Missing values
 * use the DataMatrix NoData marker. InterpolateWith blends two steps in time. The static
 * Interpolate mixes several weighted steps, mostly through InterpolateValue, which skips NoData
 * values, and InterpolateDirection, which averages direction vectors. GetSwell and GetSwellDefs
 * pass the sets to ReefExplorer as SwellDefinition objects, and SwellItemComparer orders steps by
 * date and then by the main set.
 */
using Obviria.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using Obviria.CoreUnits;
using System.ComponentModel;


namespace Obviria.BusinessObjects
{
  /// <summary>
  /// Diemnsions: m, s, degrees, %, m/s, degrees - nodata= 9999
  /// </summary>
  /// 
  [PreserveAttribute(AllMembers = true)]
  [DebuggerDisplay("{DebugString}")]
  public class SwellItem 
  {
    /// <summary>
    /// Main set: the height, direction, period and width values that GetSwell(0), ToString and
    /// SwellItemComparer read.
    /// </summary>
    private float _Hs;
    private float _Dir;
    private float _Tp;
    private float _Mc;

    /// <summary>
    /// Sets 1 to 3 and W repeat the main set's four values; GetSwell maps index 1, 2, 3 and -1 to
    /// them.
    /// </summary>
    private float _Dir1;
    private float _Tp1;
    private float _Hs1;
    private float _Mc1;
    
    private float _Dir2;
    private float _Tp2;
    private float _Hs2;
    private float _Mc2;

    private float _Dir3;
    private float _Tp3;
    private float _Hs3;
    private float _Mc3;
    
    private float _DirW;
    private float _TpW;
    private float _HsW;
    private float _McW;

    /// <summary>
    /// Forecast time of this step, exposed as Date and compared exactly by IsAlmostSame and first
    /// by SwellItemComparer.
    /// </summary>
    private DateTime _Date;
    private DateTime _ProductionDate;
    
    /// <summary>
    /// Copied unchanged by both interpolation paths, which take it from this item or from the first
    /// weighted item.
    /// </summary>
    private int _DataModelFID;

    /// <summary>
    /// Leaves every float at 0 and the dates at default; InterpolateWith and Interpolate use it
    /// with object initializers that then set each field directly.
    /// </summary>
    private SwellItem()
    {
    }



    /// <summary>
    /// Only the dates and model id are set here, so all twenty swell values start at 0 rather than
    /// NoData until their properties are assigned.
    /// </summary>
    public SwellItem(DateTime productionDate, DateTime forecastTime, int dataModelFID)
    {
      _Date = forecastTime;
      _DataModelFID = dataModelFID;
      _ProductionDate = productionDate;
    }

    /// <summary>
    /// Fills only the main set and set 1; sets 2, 3 and W keep 0.
    /// </summary>
    public SwellItem(float hs, float dir, float tp, float mc, float hs1, float dir1, float tp1, float mc1, 
      DateTime productionDate, DateTime forecastTime, int dataModelFID)
    {
      _Hs = hs;
      _Dir = dir;
      _Tp = tp;
      _Mc = mc;
      _Hs1 = hs1;
      _Dir1 = dir1;
      _Tp1 = tp1;
      _Mc1 = mc1;
      _Date = forecastTime;
      _DataModelFID = dataModelFID;
      _ProductionDate = productionDate;
    }

    /// <summary>
    /// Copies every field, including the private model id; a null argument throws
    /// NullReferenceException on the first property read.
    /// </summary>
    public SwellItem(SwellItem other)
    {
      _Hs = other.Hs;
      _Dir = other.Dir;
      _Tp = other.Tp;
      _Mc = other.Mc;
      _Hs1 = other.Hs1;
      _Dir1 = other.Dir1;
      _Tp1 = other.Tp1;
      _Mc1 = other.Mc1;
      _Hs2 = other.Hs2;
      _Dir2 = other.Dir2;
      _Tp2 = other.Tp2;
      _Mc2 = other.Mc2;
      _Hs3 = other.Hs3;
      _Dir3 = other.Dir3;
      _Tp3 = other.Tp3;
      _Mc3 = other.Mc3;
      _HsW = other.HsW;
      _DirW = other.DirW;
      _TpW = other.TpW;
      _McW = other.McW;
      _Date = other.Date;
      _DataModelFID = other._DataModelFID;
      _ProductionDate = other.ProductionDate;
    }

    /// <summary>
    /// Linear blend of this step (coef 0) towards other (coef 1). Directions take the shorter way
    /// round, so 350° and 10° at 0.5 give 0°. A value that is NoData (9999) on either side stays
    /// NoData. Model id and production date come from this step.
    /// </summary>
    public SwellItem InterpolateWith(SwellItem other, float coef)
    {
      // The new time lies the same fraction of the way between the two dates, e.g. 00:00 and 06:00
      // with coef 0.25 give 01:30; a coef outside 0–1 extrapolates.
      return new SwellItem() {
        _DataModelFID = _DataModelFID,_ProductionDate = _ProductionDate,
        _Date = _Date + TimeSpan.FromSeconds((other.Date-_Date).TotalSeconds* coef),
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
        _McW = Blend(_McW, other.McW, coef)
    };
    }

    // NoData on either side stays NoData instead of being mixed into the value.
    static float Blend(float value, float otherValue, float coef) =>
      value == DataMatrix.NoData || otherValue == DataMatrix.NoData ? DataMatrix.NoData : value * (1 - coef) + otherValue * coef;

    /// <summary>
    /// Converts both values to Angle, lets Angle.Interpolate do the blend and reads the result back
    /// through Degree360.
    /// </summary>
    static float BlendDirection(float dir, float otherDir, float coef) =>
      dir == DataMatrix.NoData || otherDir == DataMatrix.NoData ? DataMatrix.NoData
        : (float)ReefExplorer.Angle.Interpolate(ReefExplorer.Angle.FromDeg(dir), ReefExplorer.Angle.FromDeg(otherDir), coef).Degree360;


    /// <summary>
    /// Computed from the main set only, e.g. Hs 2 m and Tp 10 s give 2·2·10·10 = 400; it is not
    /// NoData-aware, so a NoData Hs gives a very large number.
    /// </summary>
    public float HsEnergy
    {
      get
      {
        //Hs_energy = Hs*Hs*Tp*10.0
        //where
        //Hs=height in metres
        //Tp=peak period in seconds
        return ((Hs * Hs) * Tp) * 10.0f;

      }
    }

    
    
    /// <summary>
    /// Weighted mix of several steps; each tuple is a step and its weight. The list must not be
    /// empty, since First throws on an empty sequence. Time, model id and production date come from
    /// the first entry. The main Hs, Tp and every Mc field use a plain weighted sum over tot, which
    /// includes NoData values and divides by zero if the weights sum to 0. Sets 1 to 3 and W go
    /// through InterpolateValue. Directions go through InterpolateDirection with each set's period
    /// passed alongside.
    /// </summary>
    public static SwellItem Interpolate(List<(SwellItem, float)> items)
    {
      var tot = items.Sum(x => x.Item2);

      var first = items.First().Item1;

      return new SwellItem()
        {
          _DataModelFID = first._DataModelFID, _ProductionDate = first._ProductionDate, _Date = first._Date,
          _Hs = items.Sum(x => x.Item1._Hs * x.Item2) / tot,
          _Dir = InterpolateDirection( items.Select(x => ( x.Item1._Dir, x.Item1._Tp, x.Item2)).ToList()),
          _Tp = items.Sum(x => x.Item1._Tp * x.Item2) / tot,

          _Hs1 = InterpolateValue(items.Select(x => (x.Item1._Hs1, x.Item2)).ToList()),
          _Dir1 = InterpolateDirection(items.Select(x => (x.Item1._Dir1, x.Item1._Tp1, x.Item2)).ToList()),
          _Tp1 = InterpolateValue(items.Select(x => (x.Item1._Tp1, x.Item2)).ToList()),

          _Hs2 = InterpolateValue(items.Select(x => (x.Item1._Hs2, x.Item2)).ToList()),
          _Dir2 = InterpolateDirection(items.Select(x => (x.Item1._Dir2, x.Item1._Tp2, x.Item2)).ToList()),
          _Tp2 = InterpolateValue(items.Select(x => (x.Item1._Tp2, x.Item2)).ToList()),

          _Hs3 = InterpolateValue(items.Select(x => (x.Item1._Hs3, x.Item2)).ToList()),
          _Dir3 = InterpolateDirection(items.Select(x => (x.Item1._Dir3, x.Item1._Tp3, x.Item2)).ToList()),
          _Tp3 = InterpolateValue(items.Select(x => (x.Item1._Tp3, x.Item2)).ToList()),

          _HsW = InterpolateValue(items.Select(x => (x.Item1._HsW, x.Item2)).ToList()),
          _DirW = InterpolateDirection(items.Select(x => (x.Item1._DirW, x.Item1._TpW, x.Item2)).ToList()),
          _TpW = InterpolateValue(items.Select(x => (x.Item1._TpW, x.Item2)).ToList()),

          _Mc = items.Sum(x => x.Item1._Mc * x.Item2) / tot,
          _Mc1 = items.Sum(x => x.Item1._Mc1 * x.Item2) / tot,
          _Mc2 = items.Sum(x => x.Item1._Mc2 * x.Item2) / tot,
          _Mc3 = items.Sum(x => x.Item1._Mc3 * x.Item2) / tot,
          _McW = items.Sum(x => x.Item1._McW * x.Item2) / tot
      };
    }

    /// <summary>
    /// Weighted mean that ignores NoData entries, both in the sum and in the weight total. Example:
    /// (2, w1), (NoData, w1), (4, w3) give (2 + 12) / 4 = 3.5. If every value is NoData, or the
    /// kept weights sum to 0, the result is NoData.
    /// </summary>
    public static float InterpolateValue(List<(float, float)> items)
    {
      float tot = 0;
      float weightedSum = 0;
      foreach (var f in items)
      {
        if (f.Item1 != DataMatrix.NoData)
        {
          weightedSum += f.Item1 * f.Item2;
          tot += f.Item2;
        }
      }

      float ret;
      if (tot == 0)
      {
        ret = DataMatrix.NoData;
      }
      else
      {
        ret = weightedSum / tot;
        // Pauses in the debugger when a mean exceeds 1000; without an attached debugger the value
        // is returned unchanged.
        if (ret > 1000 && Debugger.IsAttached)
        {
          Debugger.Break();
        }
      }
      return ret;
    }

    /// <summary>
    /// Each tuple is (direction in degrees, period, weight). Every direction becomes a unit vector
    /// scaled by weight times period, so longer periods pull harder. Example: 0° with Tp 20 and 90°
    /// with Tp 10, weights 1, sum to (20, 10), and atan2 gives about 26.6°. Entries whose direction
    /// or period is NoData are skipped.
    /// </summary>
    public static float InterpolateDirection(List<(float, float, float)> items)
    {
      #region Calcul direction 
      var dirCombi = new Point2DF(0,0);
      float totCoef= 0;
      foreach (var f in items)
      {
        if (f.Item2 != DataMatrix.NoData && f.Item1 != DataMatrix.NoData)
        {
          var sEn =f.Item3 *f.Item2;
          double radDir = f.Item1 * Math.PI / 180.0;
          float coEn = (float)Math.Cos(radDir);
          float siEn = (float)Math.Sin(radDir);
          dirCombi.X += coEn * sEn;
          dirCombi.Y += siEn * sEn;
          totCoef += sEn;
        }
      }

      float directionCombi;
      // An exactly zero sum, e.g. when every entry was skipped or all weights were 0, has no
      // direction, so NoData is returned.
      if (dirCombi.X == 0 && dirCombi.Y == 0)
      {
        directionCombi = DataMatrix.NoData;
      }
      else
      {
        // Atan2 returns radians in (-π, π], so the degrees lie in (-180, 180]: a lone 270° input
        // comes out as about -90°.
        directionCombi = (float)Math.Atan2(dirCombi.Y, dirCombi.X);
        directionCombi *= (float)180.0 / (float)Math.PI;

      }
      #endregion
      return directionCombi;
    }

    /// <summary>
    /// Index 0 is the main set, 1 to 3 the numbered sets and -1 the W set; any other index throws a
    /// plain Exception. NoData values are passed through as they are.
    /// </summary>
    public ReefExplorer.SwellDefinition GetSwell(int swellIndex)
    {
      switch (swellIndex)
      {
        case 0: return new ReefExplorer.SwellDefinition(_Hs, _Tp, ReefExplorer.Angle.FromDeg(_Dir));
        case -1: return new ReefExplorer.SwellDefinition(_HsW, _TpW, ReefExplorer.Angle.FromDeg(_DirW));
        case 1: return new ReefExplorer.SwellDefinition(_Hs1, _Tp1, ReefExplorer.Angle.FromDeg(_Dir1));
        case 2: return new ReefExplorer.SwellDefinition(_Hs2, _Tp2, ReefExplorer.Angle.FromDeg(_Dir2));
        case 3: return new ReefExplorer.SwellDefinition(_Hs3, _Tp3, ReefExplorer.Angle.FromDeg(_Dir3));
        default: throw new Exception();
      }
    }

    public List<ReefExplorer.SwellDefinition> GetSwellDefs()
    {
      // Always five definitions, in the order main, 1, 2, 3, then W last.
      return new List<ReefExplorer.SwellDefinition>() { GetSwell(0), GetSwell(1), GetSwell(2), GetSwell(3), GetSwell(-1) };
    }


    /// <summary>
    /// Sets random values for the main set, sets 1 and 2 and the W set within fixed ranges, e.g. Tp
    /// from 10 to 13 s and Tp1 from 6 to 7 s. Set 3 and Mc3 keep their current values.
    /// </summary>
    public void FillWithFakeData(Random ran)
    {
      Hs = (float)(ran.NextDouble() * 3);
      Hs1 = (float)(ran.NextDouble() * 1);
      Hs2 = (float)(ran.NextDouble() * 0.5);
      HsW = (float)(ran.NextDouble() * 0.2);
      
      Tp = (float)(10 + ran.NextDouble() * 3);
      Tp1 =(float)( 6 + ran.NextDouble() * 1);
      Tp2 =(float)( 3 + ran.NextDouble() * 0.5);
      TpW = (float)(2 + ran.NextDouble() * 0.2);
      Dir = (float)(270 + ran.NextDouble() * 45);
      Dir1 = (float)(270 + ran.NextDouble() * 45);
      Dir2 = (float)(250 + ran.NextDouble() * 85);
      DirW = (float)(200 + ran.NextDouble() * 285);

      Mc = (float)(0.5 + ran.NextDouble() * 45);
      Mc1 = (float)(0.5 + ran.NextDouble() * 45);
      Mc2 = (float)(0.5 + ran.NextDouble() * 85);
      McW = (float)(0.5 + ran.NextDouble() * 285);
    }



    public float Hs
    {
      get { return _Hs; }
      set { _Hs = value; }
    }

    public float Dir
    {
      get { return _Dir; }
      set { _Dir = value; }
    }

    public float Tp
    {
      get { return _Tp; }
      set { _Tp = value; }
    }

    /// <summary>
    /// Largeur spectrale en %
    /// </summary>
    [DefaultValue(0d)]
    public float Mc
    {
      get { return _Mc; }
      set { _Mc = value; }
    }





    /// <summary>
    /// DefaultValue only informs code that reads the attribute; the field still starts at 0 from
    /// every constructor.
    /// </summary>
    [DefaultValue(9999d)]
    public float Dir1
    {
      get { return _Dir1; }
      set { _Dir1 = value; }
    }


    [DefaultValue(9999d)]
    public float Tp1
    {
      get { return _Tp1; }
      set { _Tp1 = value; }
    }


    [DefaultValue(9999d)]
    public float Hs1
    {
      get { return _Hs1; }
      set { _Hs1 = value; }
    }

    /// <summary>
    /// Largeur spectrale en %
    /// </summary>
    [DefaultValue(0d)]
    public float Mc1
    {
      get { return _Mc1; }
      set { _Mc1 = value; }
    }



    [DefaultValue(9999d)]
    public float Dir2
    {
      get { return _Dir2; }
      set { _Dir2 = value; }
    }


    [DefaultValue(9999d)]
    public float Tp2
    {
      get { return _Tp2; }
      set { _Tp2 = value; }
    }


    [DefaultValue(9999d)]
    public float Hs2
    {
      get { return _Hs2; }
      set { _Hs2 = value; }
    }


    [DefaultValue(0d)]
    public float Mc2
    {
      get { return _Mc2; }
      set { _Mc2 = value; }
    }




    [DefaultValue(9999d)]
    public float Dir3
    {
      get { return _Dir3; }
      set { _Dir3 = value; }
    }


    [DefaultValue(9999d)]
    public float Tp3
    {
      get { return _Tp3; }
      set { _Tp3 = value; }
    }


    [DefaultValue(9999d)]
    public float Hs3
    {
      get { return _Hs3; }
      set { _Hs3 = value; }
    }


    [DefaultValue(0d)]
    public float Mc3
    {
      get { return _Mc3; }
      set { _Mc3 = value; }
    }



    [DefaultValue(9999d)]
    public float DirW
    {
      get { return _DirW; }
      set { _DirW = value; }
    }

    [DefaultValue(9999d)]
    public float TpW
    {
      get { return _TpW; }
      set { _TpW = value; }
    }

    /// <summary>
    /// Wave height in meter
    /// </summary>
    [DefaultValue(9999d)]
    public float HsW
    {
      get { return _HsW; }
      set { _HsW = value; }
    }

    /// <summary>
    /// Wspectral wideness in %
    /// </summary>
    [DefaultValue(0d)]
    public float McW
    {
      get { return _McW; }
      set { _McW = value; }
    }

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
    /// Data Model Object ID
    /// </summary>
    public int DataModelFID
    {
      get { return _DataModelFID; }
      set { _DataModelFID = value; }
    }

    /// <summary>
    /// Writes only the date and the main set's Hs, Tp, Dir and Mc, separated by spaces.
    /// </summary>
    public override string ToString()
    {
      return Date.ToString() + " " + Hs.ToString() + " " + _Tp.ToString() + " " + _Dir.ToString() + " " + _Mc.ToString();
    }

    /// <summary>
    /// Dates and model id must match exactly, and each of the twenty floats must differ by at most
    /// 0.01. For example, Hs 1.234 against 1.240 passes, and 1.234 against 1.250 fails. Two NoData
    /// values count as equal.
    /// </summary>
    public bool IsAlmostSame(SwellItem other)
    {
      if (this.Date != other.Date) return false;
      if (this.ProductionDate != other.ProductionDate) return false;
      if (this.DataModelFID != other.DataModelFID) return false;
      if (Math.Abs(Hs - other.Hs) > 0.01) return false;
      if (Math.Abs(Hs1 - other.Hs1) > 0.01) return false;
      if (Math.Abs(Hs2 - other.Hs2) > 0.01) return false;
      if (Math.Abs(Hs3 - other.Hs3) > 0.01) return false;
      if (Math.Abs(HsW - other.HsW) > 0.01) return false;
      if (Math.Abs(Tp - other.Tp) > 0.01) return false;
      if (Math.Abs(Tp1 - other.Tp1) > 0.01) return false;
      if (Math.Abs(Tp2 - other.Tp2) > 0.01) return false;
      if (Math.Abs(Tp3 - other.Tp3) > 0.01) return false;
      if (Math.Abs(TpW - other.TpW) > 0.01) return false;
      if (Math.Abs(Dir - other.Dir) > 0.01) return false;
      if (Math.Abs(Dir1 - other.Dir1) > 0.01) return false;
      if (Math.Abs(Dir2 - other.Dir2) > 0.01) return false;
      if (Math.Abs(Dir3 - other.Dir3) > 0.01) return false;
      if (Math.Abs(DirW - other.DirW) > 0.01) return false;
      if (Math.Abs(Mc - other.Mc) > 0.01) return false;
      if (Math.Abs(Mc1 - other.Mc1) > 0.01) return false;
      if (Math.Abs(Mc2 - other.Mc2) > 0.01) return false;
      if (Math.Abs(Mc3 - other.Mc3) > 0.01) return false;
      if (Math.Abs(McW - other.McW) > 0.01) return false;
      return true;
    }

    /// <summary>
    /// The main set is always shown; each other set appears only when its height is not NoData.
    /// Width is printed as (int)(100 × value), so 0.35 shows as 35%.
    /// </summary>
    public string DebugString
    {
      get
      {
        var s1 = string.Format(" Main:[{0:0.0}m, {1:0}°, {2:0.0}s, {3}%]", Hs, Dir, Tp, (int)(100 * Mc));
        string s2 = "";
        if (!DataMatrix.IsNoData(_Hs1))
        {
          s2 = string.Format(" 2nd:[{0:0.0}m, {1:0}°, {2:0.0}s, {3}%]", Hs1, Dir1, Tp1, (int)(100 * Mc1));
        }
        string s3 = "";
        if (!DataMatrix.IsNoData(_Hs2))
        {
          s3 = string.Format(" 3rd:[{0:0.0}m, {1:0}°, {2:0.0}s, {3}%]", Hs2, Dir2, Tp2, (int)(100 * Mc2));
        }
        string s4 = "";
        if (!DataMatrix.IsNoData(_Hs3))
        {
          s4 = string.Format(" 3rd:[{0:0.0}m, {1:0}°, {2:0.0}s, {3}%]", Hs3, Dir3, Tp3, (int)(100 * Mc3));
        }
        string s5 = "";

        if (!DataMatrix.IsNoData(_HsW))
        {
          s5 = string.Format(" Wind:[{0:0.0}m, {1:0}°, {2:0.0}s, {3}%]", HsW, DirW, TpW, (int)(100 * McW));
        }
        return string.Format("{0} {1}{2}{3}{4}{5}{6}",this.Date, DataModelFID, s1,s2,
          s3,s4,s5);
      }
    }

    /// <summary>
    /// Adds 180 to every direction that is not NoData, without wrapping, so 270 becomes 450 and a
    /// second call adds a further 180.
    /// </summary>
    public void RotateDirection180()
    {
      if(!Obviria.Core.DataMatrix.IsNoData(this.Dir))
      this.Dir = this.Dir + 180;
      if (!Obviria.Core.DataMatrix.IsNoData(this.Dir1))
        this.Dir1 = this.Dir1 + 180;
      if (!Obviria.Core.DataMatrix.IsNoData(this.Dir2))
        this.Dir2 = this.Dir2 + 180;
      if (!Obviria.Core.DataMatrix.IsNoData(this.Dir3))
        this.Dir3 = this.Dir3 + 180;
      if (!Obviria.Core.DataMatrix.IsNoData(this.DirW))
        this.DirW = this.DirW + 180;

    }
  }


  /// <summary>
  /// Ties on date are broken by the main set's Hs, then Tp, Mc and finally Dir, so only fully equal
  /// main sets compare as 0.
  /// </summary>
  class SwellItemComparer : IComparer<SwellItem>
  {
    // Compare items a1 and a2,  sorted by date
    public int Compare(SwellItem x, SwellItem y)
    {
      if (x.Date != y.Date)
      {
        return x.Date.CompareTo(y.Date);
      }

      if (x.Hs != y.Hs)
      {
        return x.Hs.CompareTo(y.Hs);
      }
      if (x.Tp != y.Tp)
      {
        return x.Tp.CompareTo(y.Tp);
      }
      if (x.Mc != y.Mc)
      {
        return x.Mc.CompareTo(y.Mc);
      }
      return x.Dir.CompareTo(y.Dir);
    }
  }
}
