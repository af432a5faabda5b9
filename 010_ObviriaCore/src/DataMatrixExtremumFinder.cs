/*
 * Finds peak cells in a DataMatrix grid and turns them into swell-eye records. FindExtremumsOcean7
 * smooths the input, searches the smoothed grid through FindExtremums, then reads each peak's raw
 * value back from the unsmoothed grid. FindExtremums builds a finder whose _Extremum flags are
 * shared state: FindExtremumsNewAge narrows them through three MarkWindowMaxima passes, then
 * FixCentroids wipes the same array and reuses it as a visited mask while it merges equal-valued
 * neighbours into single centroids. FixCentroids has to run after the passes, because it clears
 * the flags they produced.
 */
using System.Collections.Generic;
using System;
using Obviria.Core.Data;
using System.Diagnostics;
using System.Linq;

namespace Obviria.Core
{
    /// <summary>
    /// Pairs one matrix with a flag array of the same cell count; the instance methods read and
    /// overwrite these flags, so a search's result depends on the order in which they are called.
    /// </summary>
    public class DataMatrixExtremumFinder
    {
        public static int FindExtremumMaskSize = 30;
        public static int SmoothMaskSize = 5;

        public DataMatrix _DataMatrix;
        /// <summary>
        /// One flag per cell, indexed x + y * Size.Width. MarkWindowMaxima uses it as the set of
        /// surviving candidates, and FixCentroids and FloodFillEqualValue use it as the set of
        /// visited cells.
        /// </summary>
        public Boolean[] _Extremum;
        public DataMatrixExtremumFinder(DataMatrix dataMatrix)
        {
            _DataMatrix = dataMatrix;
            // Sized from TotalNumberOfCells but indexed as x + y * width everywhere else, so it
            // assumes that count equals Width * Height.
            _Extremum = new Boolean[dataMatrix.TotalNumberOfCells];
        }

        /// <summary>
        /// Returns one point per peak group: the three-pass window filter picks candidate cells,
        /// and FixCentroids collapses equal-valued touching candidates into their rounded mean
        /// position. maskSize is a half-width, so with 15 a cell at column x is compared with
        /// columns x-15 to x+14.
        /// </summary>
        public static List<Point2D> FindExtremums(DataMatrix dataMatrix, int maskSize = 15)
        {
            DataMatrix dtmodifiee2 = dataMatrix.Clone();
            ModifyValuesToMakeThemDifferent(dtmodifiee2);
            DataMatrixExtremumFinder finder = new DataMatrixExtremumFinder(dataMatrix);
            List<Point2D> xtremums = finder.FindExtremumsNewAge(maskSize);
            // The candidates from the final pass go into FixCentroids, which clears the flags they
            // set before flood-filling.
            return finder.FixCentroids(xtremums);
        }

        /// <summary>
        /// Builds the swell eyes for one forecast step. Smoothing with smoothMaskSize happens
        /// first, and findExtremumMaskSize sets the window half-width of the peak search. Every eye
        /// carries the matrix's Date.
        /// </summary>
        public static EcheanceSwellEyes FindExtremumsOcean7(DataMatrix waveDataMatrix, int findExtremumMaskSize, int smoothMaskSize)
        {
            DateTime date = waveDataMatrix.Date;
            Stopwatch watch = Stopwatch.StartNew();
            DataMatrix smoothed = waveDataMatrix.Smooth(smoothMaskSize);
            // Peaks are located on the smoothed grid, but the Value stored in each eye comes from
            // the original grid at the same cell.
            List<Point2D> extremums = DataMatrixExtremumFinder.FindExtremums(smoothed, findExtremumMaskSize);
            List<SwellEye> swellEyes = new List<SwellEye>();
            foreach (Point2D pt in extremums)
            {
                // Row-major index into the raw grid, using the raw grid's own width; the smoothed
                // grid is indexed with its own width a few lines below.
                float realValue = waveDataMatrix.Data[pt.X + pt.Y * waveDataMatrix.Size.Width];
                // Peaks that land on a NoData cell in the raw grid produce no eye.
                if (realValue != DataMatrix.NoData)
                {
                    float smoothedValue = smoothed.Data[pt.X + pt.Y * smoothed.Size.Width];
                    // A zero-size rectangle anchored on the peak cell.
                    Rectangle2DF rectangle = new Rectangle2DF((Point2DF)pt, new Size2DF(0, 0));
                    // Ratio of raw to smoothed value. For example, raw 3.0 over smoothed 2.5 gives
                    // 1.2, which is above 1 when the raw cell stands above its smoothed
                    // surroundings. A smoothed value of 0 gives infinity or NaN under float
                    // division and does not throw.
                    float sigma = realValue / smoothedValue;
                    SwellEye se = new SwellEye((Point2DF)pt, realValue, rectangle, sigma, date);
                    swellEyes.Add(se);
                }
            }
            return new EcheanceSwellEyes(swellEyes, date);
        }

        /// <summary>
        /// Adds a small, position-dependent offset to every cell in place so that neighbouring
        /// cells rarely hold exactly equal values. The offset is (x + 2y + cos(counter)) / 2000,
        /// with counter rising by one per cell in row-major order. For example, the first cell
        /// (0,0) gets (0 + 0 + cos 0) / 2000 = 0.0005.
        /// </summary>
        private static void ModifyValuesToMakeThemDifferent(DataMatrix matrix)
        {
            int counter = 0;
            int width = matrix.Size.Width;
            int height = matrix.Size.Height;
            float[] data = matrix.Data;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    data[x + y * width] += (x + y * 2 + (float)Math.Cos(counter++)) / 2000.0f;
                    // Clamps the result at 255 so a cell near the top of the range is not pushed
                    // past it.
                    if (data[x + y * width] > 255.0f) data[x + y * width] = 255.0f;
                }
            }
        }

        /// <summary>
        /// Box-style smoothing that works in two stages. A horizontal mean is written into a
        /// scratch array, then a vertical mean of that scratch is written back into the matrix, but
        /// only for cells whose horizontal mean is below 20.
        /// </summary>
        private void MediumizeValuesBox(int maskSize = 4)
        {
            float[] data = _DataMatrix.Data;
            int width = _DataMatrix.Size.Width;
            int height = _DataMatrix.Size.Height;
            float[] copy = new float[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // NoData cells are skipped here, so their slot in copy keeps its initial 0.
                    // The second stage therefore treats them as below 20 and overwrites them with
                    // a vertical mean.
                    if (_DataMatrix.GetValueUnsafe(x, y) != DataMatrix.NoData)
                    {
                        int count = 0;
                        float vals = 0;
                        // The offsets run from -maskSize to maskSize-1 and exclude 0. With
                        // maskSize 4 that is 7 neighbours: -4, -3, -2, -1, 1, 2, 3.
                        for (int _x = -maskSize; _x < maskSize; _x++)
                        {
                            if (_x == 0) continue;
                            // The test uses <= 0, so column 0 is never sampled as a neighbour.
                            if (x + _x <= 0) continue;
                            if (x + _x >= width) continue;
                            float val = _DataMatrix.GetValueUnsafe(x + _x, y);
                            // Values of 254 and above are left out of the mean.
                            if (val < 254.0f)
                            {
                                vals += val;
                                count++;
                            }
                        }
                        if (count > 0)
                        {
                            copy[x + y * width] = vals / ((float)count);
                        }
                        else
                        {
                            // When no usable neighbour exists, the cell keeps its own value.
                            copy[x + y * width] = data[x + y * width];
                        }
                    }
                }
            }
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Only cells whose horizontal mean is under 20 get the vertical pass; all
                    // other cells keep their original data.
                    if (copy[x + y * width] < 20.0f)
                    {
                        int count = 0;
                        float vals = 0;
                        for (int _y = -maskSize; _y < maskSize; _y++)
                        {
                            if (_y == 0) continue;
                            if (y + _y <= 0) continue;
                            if (y + _y >= height) continue;
                            // Reads from the horizontal results in copy, not from the matrix, so
                            // the two stages do not feed into each other mid-pass.
                            float val = copy[x + (y + _y) * width];
                            if (val < 254.0f)
                            {
                                vals += val;
                                count++;
                            }
                        }
                        if (count > 0)
                        {
                            data[x + y * width] = vals / ((float)count);
                        }
                        else
                        {
                            data[x + y * width] = copy[x + y * width];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks cells that are strictly greater than every other cell in the box from -maskSize to
        /// maskSize-1 on both axes, and returns how many it marked. It sets flags but never clears
        /// them, so earlier marks stay in place.
        /// </summary>
        private int FindExtremums(int maskSize = 4)
        {
            int count = 0;
            int width = _DataMatrix.Size.Width;
            int height = _DataMatrix.Size.Height;
            // Cells closer than maskSize to any edge are never tested, so the box never leaves the
            // grid.
            for (int y = maskSize; y < height - maskSize; y++)
            {
                for (int x = maskSize; x < width - maskSize; x++)
                {
                    float val = _DataMatrix.GetValueUnsafe(x, y);
                    bool isExtremum = true;
                    for (int _y = -maskSize; _y < maskSize; _y++)
                    {
                        for (int _x = -maskSize; _x < maskSize; _x++)
                        {
                            if (_x == 0 && _y == 0) continue;
                            float other = _DataMatrix.GetValueUnsafe(x + _x, y + _y);
                            // Any equal neighbour disqualifies the cell, so a flat plateau yields
                            // no extremum here.
                            if (other >= val)
                            {
                                isExtremum = false;
                                // This break exits only the inner loop; the outer loop keeps
                                // running, but isExtremum is already false.
                                break;
                            }
                        }
                    }
                    if (isExtremum)
                    {
                        _Extremum[x + y * width] = true;
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Narrows candidates in three passes. The first tests every cell against its row window
        /// only. The second retests the flagged survivors against their column window. The third
        /// retests what remains against the full box. Only the third pass's list is returned.
        /// </summary>
        public List<Point2D> FindExtremumsNewAge(int maskSize = 4)
        {
            List<Point2D> pts = MarkWindowMaxima(maskSize, true, false, false);
            pts = MarkWindowMaxima(maskSize, false, true, true);
            return MarkWindowMaxima(maskSize, true, true, true);
        }

        /// <summary>
        /// Clears all flags, then flood-fills each candidate's touching cells of exactly equal
        /// value and returns the rounded mean position of each filled group.
        /// </summary>
        private List<Point2D> FixCentroids(List<Point2D> pts)
        {
            List<Point2D> cgs = new List<Point2D>();
            int width = _DataMatrix.Size.Width;
            int height = _DataMatrix.Size.Height;
            {
                int count = width * height;
                // The flags are wiped so they can serve as the visited mask for
                // FloodFillEqualValue.
                for (int i = 0; i < count; i++)
                {
                    _Extremum[i] = false;
                }
            }
            int nbCalls = 0;
            int maxDepth = 0;
            int zeDepth = 0;
            foreach (Point2D pt in pts)
            {
                float value = _DataMatrix.GetValueUnsafe(pt.X, pt.Y);
                List<Point2D> found = new List<Point2D>();
                // A candidate already absorbed by an earlier fill is skipped, so a plateau holding
                // several candidates yields one centroid.
                if (!_Extremum[pt.X + pt.Y * width])
                {
                    // zeDepth stays 0, so each fill starts at depth 1 and the depth limit applies
                    // per candidate.
                    FloodFillEqualValue(pt.X, pt.Y, value, found, ref nbCalls, zeDepth, ref maxDepth);
                    if (found.Count != 0)
                    {
                        Point2D cg = new Point2D(0, 0);
                        foreach (Point2D p in found)
                        {
                            cg.X += p.X;
                            cg.Y += p.Y;
                        }
                        // Math.Round rounds halves to even. Cells (10,4) and (11,4) give X = 21/2
                        // = 10.5, which rounds to 10, and Y = 4.
                        cg.X = (int)Math.Round((float)cg.X / (float)found.Count);
                        cg.Y = (int)Math.Round((float)cg.Y / (float)found.Count);
                        cgs.Add(cg);
                    }
                }
            }
            return cgs;
        }

        /// <summary>
        /// Depth-first, 8-connected fill that collects the unvisited cells equal to expectedValue.
        /// A cell is marked before its neighbours are visited, so no cell is added twice.
        /// </summary>
        private void FloodFillEqualValue(int xToCheck, int yToCheck, float expectedValue, List<Point2D> found, ref int countForDebug, int depth, ref int maxDepth)
        {
            int width = _DataMatrix.Size.Width;
            int height = _DataMatrix.Size.Height;
            // The depth is incremented before any other check, so even calls that fail the bounds
            // test count toward the limit and toward maxDepth.
            depth++;
            if (depth > maxDepth) maxDepth = depth;
            // Calls deeper than 10 stop. With the first call at depth 1, the fill reaches at most
            // 9 steps from its start, which is at most 19 x 19 cells.
            if (depth > 10) return;
            countForDebug++;
            if (xToCheck < 0) return;
            if (xToCheck >= width) return;
            if (yToCheck < 0) return;
            if (yToCheck >= height) return;
            // Uses exact float equality, so a cell that differs even slightly from expectedValue
            // ends the fill in that direction.
            if (_DataMatrix.GetValueUnsafe(xToCheck, yToCheck) != expectedValue) return;
            if (_Extremum[xToCheck + yToCheck * width]) return;
            found.Add(new Point2D(xToCheck, yToCheck));
            // The cell is marked before the recursion, which keeps the eight recursive calls from
            // bouncing back into it.
            _Extremum[xToCheck + yToCheck * width] = true;
            for (int y = -1; y <= 1; y++)
            {
                for (int x = -1; x <= 1; x++)
                {
                    if (x == 0 && y == 0) continue;
                    FloodFillEqualValue(x + xToCheck, y + yToCheck, expectedValue, found, ref countForDebug, depth, ref maxDepth);
                }
            }
        }

        /// <summary>
        /// Flags the cells that no usable cell in their window exceeds and that lie strictly above
        /// that window's mean. horiz and verti choose which axes the window spans; a disabled axis
        /// covers only the cell itself. With checkOnlyExtremum set, only cells flagged by an
        /// earlier pass are retested.
        /// </summary>
        private List<Point2D> MarkWindowMaxima(int maskSize, bool horiz, bool verti, bool checkOnlyExtremum)
        {
            int width = _DataMatrix.Size.Width;
            int height = _DataMatrix.Size.Height;
            List<Point2D> found = new List<Point2D>();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (checkOnlyExtremum)
                    {
                        if (!_Extremum[x + y * width]) continue;
                    }
                    // The flag is cleared before the test, so after this pass only cells that pass
                    // again stay set. A candidate that fails is dropped for later passes.
                    _Extremum[x + y * width] = false;
                    float value = _DataMatrix.GetValueUnsafe(x, y);
                    // Cells above 254 are never candidates and are also skipped as neighbours
                    // below.
                    if (value > 254.0f) continue;
                    int left;
                    int right;
                    if (horiz)
                    {
                        left = x - maskSize;
                        if (left < 0) left = 0;
                        right = x + maskSize;
                        // right is exclusive, so the window is asymmetric. With maskSize 15, x = 3
                        // gives left 0 and right 18, which covers columns 0 to 17.
                        if (right > width) right = width;
                    }
                    else
                    {
                        left = x;
                        right = x + 1;
                    }
                    int top;
                    int bottom;
                    if (verti)
                    {
                        top = y - maskSize;
                        if (top < 0) top = 0;
                        bottom = y + maskSize;
                        if (bottom > height) bottom = height;
                    }
                    else
                    {
                        top = y;
                        bottom = y + 1;
                    }
                    float somme = 0;
                    int somecount = 0;
                    bool isLocalMax = true;
                    for (int _y = top; _y < bottom; _y++)
                    {
                        for (int _x = left; _x < right; _x++)
                        {
                            float val = _DataMatrix.GetValueUnsafe(_x, _y);
                            if (val > 254.0f) continue;
                            // Only a strictly greater neighbour disqualifies the cell, so ties
                            // with the cell's own value are allowed.
                            if (val > value)
                            {
                                isLocalMax = false;
                                break;
                            }
                            somme += val;
                            somecount++;
                        }
                    }
                    if (isLocalMax && somecount > 0)
                    {
                        somme /= somecount;
                        // The mean includes the cell itself. For a window of 2, 5, 3 around a 5,
                        // the mean is 3.33 and the cell is kept. A perfectly flat window has a
                        // mean equal to the value, so it is rejected.
                        if (value > somme)
                        {
                            _Extremum[x + y * width] = true;
                            found.Add(new Point2D(x, y));
                        }
                    }
                }
            }
            return found;
        }
    }
}
