/*
 * Finds local maxima in a DataMatrix and groups nearby ones into rectangles. Find runs several
 * stages in order. First it keeps cells that no radius-1 neighbour exceeds, then drops those
 * exceeded within neighboorhoodWatch. Next it repeats KillWrongExtremums until nothing changes,
 * then GroupExtremums until no merge happens, and finally recentres each merged point on its
 * rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Obviria.Core
{
    public static class DataMatrixLocalExtremumFinder
    {
        /// <summary>
        /// Returns an empty list when more than 10000 candidates remain before grouping. NoData
        /// cells are never candidates.
        /// </summary>
        public static List<ExtremumPoint> Find(DataMatrix matrix, int neighboorhoodWatch = 10)
        {
            bool isFullWorld = matrix.IsFullWorldInLongitude;
            int width = matrix.Size.Width;
            int height = matrix.Size.Height;
            float[] data = matrix.Data;
            bool[] potentialExtremums = new bool[width * height];
            Stopwatch watch = Stopwatch.StartNew();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    float value = data[x + y * width];
                    if (value != DataMatrix.NoData)
                    {
                        bool isExtremum = true;
                        // A cell survives this first pass unless some neighbour returned for
                        // radius 1 is strictly greater, so plateau cells all pass.
                        List<float> neighbours = matrix.GetNeighboors(new Point2D(x, y), 1);
                        foreach (float neighbourValue in neighbours)
                        {
                            if (neighbourValue > value)
                            {
                                isExtremum = false;
                                break;
                            }
                        }
                        if (isExtremum)
                        {
                            potentialExtremums[x + y * width] = true;
                        }
                    }
                }
            }
            int nbExtremums = CountExtremums(potentialExtremums);
            long first = watch.ElapsedMilliseconds;
            watch = Stopwatch.StartNew();

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (potentialExtremums[x + y * width])
                    {
                        float value = data[x + y * width];
                        // Only first-pass candidates are retested against the wider neighbourhood,
                        // which limits the number of large-radius neighbour scans.
                        List<float> neighboors = matrix.GetNeighboors(new Point2D(x, y), neighboorhoodWatch);
                        bool isExtremum = true;
                        foreach (float neighbourValue in neighboors)
                        {
                            if (neighbourValue > value)
                            {
                                isExtremum = false;
                                break;
                            }
                        }
                        if (!isExtremum)
                        {
                            potentialExtremums[x + y * width] = false;
                        }
                    }
                }
            }
            nbExtremums = CountExtremums(potentialExtremums);
            long second = watch.ElapsedMilliseconds;
            watch = Stopwatch.StartNew();
            while (KillWrongExtremums(matrix, potentialExtremums)) ;
            long third = watch.ElapsedMilliseconds;
            watch = Stopwatch.StartNew();
            List<ExtremumPoint> res = new List<ExtremumPoint>();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (potentialExtremums[x + y * width])
                    {
                        res.Add(new ExtremumPoint
                        {
                            Pt = new Point2DF(x, y),
                            Rect = new Rectangle2D(x, y, 0, 0),
                            Value = data[x + y * width]
                        });
                    }
                }
            }
            long fourth = watch.ElapsedMilliseconds;
            watch = Stopwatch.StartNew();
            // Above 10000 points the list is emptied and nothing is returned, instead of running
            // the pairwise grouping.
            if (res.Count > 10000)
            {
                res.Clear();
                return res;
            }
            while (GroupExtremums(res)) ;
            foreach (ExtremumPoint pt in res)
            {
                if (pt.Rect.Size.Width > 0 || pt.Rect.Size.Height > 0)
                {
                    // Only grouped points move. For example, a Rect with Left 10, Top 4, Width 4
                    // and Height 2 gives Pt (12, 5).
                    pt.Pt = new Point2DF(pt.Rect.Left + (pt.Rect.Width / 2f), pt.Rect.Top + (pt.Rect.Height / 2f));
                }
            }
            long fith = watch.ElapsedMilliseconds;
            watch = Stopwatch.StartNew();
            return res;
        }

        private static int CountExtremums(bool[] extremums)
        {
            int nb = 0;
            foreach (bool b in extremums)
            {
                if (b) nb++;
            }
            return nb;
        }

        /// <summary>
        /// Merges each later point whose Pt lies within 5 cells around an earlier point's Rect into
        /// that earlier point. The merged point's Rect grows to cover the absorbed point's corners,
        /// and the absorbed points are dropped from the list. Returns true when any point was
        /// absorbed.
        /// </summary>
        private static bool GroupExtremums(List<ExtremumPoint> res)
        {
            bool[] done = new bool[res.Count];
            for (int i = 0; i < res.Count; i++)
            {
                if (!done[i])
                {
                    // The watch area is taken once per i, so points near the rectangle's later
                    // growth in this call are left for the next call.
                    Rectangle2D watchArea = res[i].Rect.Inflate(5);
                    for (int j = i + 1; j < res.Count; j++)
                    {
                        if (!done[j])
                        {
                            if (watchArea.Contains(res[j].Pt))
                            {
                                res[i].Rect = res[i].Rect.Inflate(new Point2D(res[j].Rect.Left, res[j].Rect.Top)).Inflate(new Point2D(res[j].Rect.Right, res[j].Rect.Bottom));
                                done[j] = true;
                            }
                        }
                    }
                }
            }
            bool modif = false;
            List<ExtremumPoint> restmp = new List<ExtremumPoint>();
            restmp.AddRange(res);
            // The caller's list object is emptied and refilled with the unabsorbed points in their
            // original order.
            res.Clear();
            for (int i = 0; i < restmp.Count; i++)
            {
                if (!done[i])
                {
                    res.Add(restmp[i]);
                }
                else
                {
                    modif = true;
                }
            }
            res = restmp;
            return modif;
        }

        /// <summary>
        /// Clears a candidate that has an equal-valued, non-NoData 8-neighbour that is not itself a
        /// candidate, and reports whether any candidate was cleared. The cell compared with itself
        /// is still a candidate, so it never clears itself.
        /// </summary>
        private static bool KillWrongExtremums(DataMatrix matrix, bool[] extremums)
        {
            int width = matrix.Size.Width;
            int height = matrix.Size.Height;
            float[] data = matrix.Data;
            int nbKills = 0;

            int total = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (extremums[x + y * width])
                    {
                        total++;
                        float value = data[x + y * width];
                        for (int _y = y - 1; _y <= y + 1; _y++)
                        {
                            for (int _x = x - 1; _x <= x + 1; _x++)
                            {
                                if (_x < 0) continue;
                                if (_x >= width) continue;
                                if (_y < 0) continue;
                                if (_y >= height) continue;
                                float val = data[_x + _y * width];
                                if (val == DataMatrix.NoData) continue;
                                if (val == value)
                                {
                                    if (!extremums[_x + _y * width])
                                    {
                                        // Counts a kill only on the first equal neighbour found,
                                        // since later matches for the same cell find its flag
                                        // already false.
                                        if (extremums[x + y * width])
                                        {
                                            nbKills++;
                                        }
                                        extremums[x + y * width] = false;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            return nbKills > 0;
        }

        /// <summary>
        /// Dumps the grid row by row, each value formatted as 00.00000 and followed by a space.
        /// Because txt starts as null and concatenation treats null as empty, a height of 0 returns
        /// null.
        /// </summary>
        public static string ToString(float[] data, int width, int height)
        {
            string txt = null;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    float v = data[x + y * width];
                    txt += string.Format("{0:00.00000} ", v);
                }
                txt += Environment.NewLine;
            }
            return txt;
        }

        /// <summary>
        /// A grouped maximum. Pt is the cell, or the centre of Rect after merging; Value is the raw
        /// cell value; Rect starts at zero size and grows as points are absorbed.
        /// </summary>
        public class ExtremumPoint
        {
            public Point2DF Pt;
            public float Value;
            public Rectangle2D Rect;
        }
    }
}
