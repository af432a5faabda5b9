/*
 * Keeps a list of Swell series whose entries are SwellItem steps and runs operations across all of
 * them: the earliest and latest start dates, cutting every series after a time, turning all
 * directions by 180 degrees, and building text for display and the debugger.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Obviria.Core;
using System.Diagnostics;

namespace Obviria.BusinessObjects
{
  [DebuggerDisplay("{ToDebugString()}")]
  public class SwellList : List<Swell>
	{
    public SwellList(Swell swell)
    {
      this.Add(swell);
    }
    public SwellList(List<Swell> swells)
    {
      this.AddRange(swells);
    }
    public SwellList()
    {
    }
    public SwellList(int nb): base(nb)
    {
    }

    /// <summary>
    /// Null series are skipped, and each series' own text follows the count line.
    /// </summary>
    public override string ToString()
    {
      string s = "SwellList - Count=" + this.Count.ToString() + "\n";
      foreach (Swell sw in this)
	        if(sw!=null)
          s +=sw.ToString();
      return s;
    }
    /// <summary>
    /// Looks only at the first step of each non-null, non-empty series and keeps the smallest of
    /// those dates. With no such series, it returns the default DateTime.
    /// </summary>
    public DateTime GetFirstDate()
    {

      DateTime dt = new DateTime();
      bool first = true;
      foreach (Swell sw in this)
      {
        if (sw != null && sw.Count > 0)
        {
          if (first)
          {
            dt = sw[0].Date;
          }
          else if (sw[0].Date < dt)
          {
            dt = sw[0].Date;
          }
          first = false;
        }
      }
      return dt;
    }
    /// <summary>
    /// Also reads only each series' first step, so it returns the latest start date. For example,
    /// series starting at 06:00 and 12:00 give 12:00.
    /// </summary>
    public DateTime GetLastDate()
    {

      DateTime dt = new DateTime();
      bool first = true;
      foreach (Swell sw in this)
      {
        if (sw != null && sw.Count > 0)
        {
          if (first)
          {
            dt = sw[0].Date;
          }
          else if (sw[0].Date > dt)
          {
            dt = sw[0].Date;
          }
          first = false;
        }
      }
      return dt;
    }
    /// <summary>
    /// cut all swells after a certain time
    /// </summary>
    /// <param name="date"></param>
    /// <returns></returns>
    public SwellList CurAfterDate(DateTime date)
    {
      SwellList sl = new SwellList();
      foreach (Swell sw in this)
      {
        var nss =sw.CutAfterDate(date);
        if (nss!=null && nss.Count>0)
        {
          sl.Add(nss);
        }
      }
      return sl;

    }

    /// <summary>
    /// Changes the items in place, so every series sharing these SwellItem objects sees the turned
    /// directions.
    /// </summary>
    public void RotateDirection180()
    {
      foreach (Swell sw in this)
      {
        foreach (SwellItem item in sw)
        {
          item.RotateDirection180();
        }
      }
    }

    /// <summary>
    /// Gives the series count, then each series' debug text in brackets.
    /// </summary>
    public string ToDebugString()
    {
      string s = $"#Swells={this.Count}";
      if (Count > 0)s+=": ";
      foreach (Swell sw in this)
      {
        s  = s + "[" + sw.ToDebugString(false) + "] ";
      }
      return s;
    }

  }
}
