/*
 * Adds lookups, filtering, merging and consistency checks to a plain list of DataMatrix objects,
 * keyed mainly by each matrix's Type and Date. Most lookups scan the list in its current order and
 * return the first match, so calling OrderByTypeThenDate first makes those answers the earliest
 * date per type. The filters return new lists holding the same matrix objects;
 * ExtractMatricesFromAnyType also removes what it returns from this list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Obviria.Core.Data;

namespace Obviria.Core
{
    public class DataMatrixList : List<DataMatrix>
    {
        public void OrderByTypeThenDate()
        {
            // The sorted copy is built before Clear, so if ordering throws, the list is left
            // unchanged and the error is only logged.
            try
            {
                List<DataMatrix> lst = this.OrderBy(m => m.Type).ThenBy(m => m.Date).ToList();
                Clear();
                AddRange(lst);
            }
            catch
            {
                Logger.Error("DataMatrixList.OrderByTypeThenDate throwed an exception");
            }
        }

        public static DataMatrixList FromDataMatrices(List<DataMatrix> list)
        {
            DataMatrixList matrixList = new DataMatrixList();
            foreach (DataMatrix matrix in list)
            {
                matrixList.Add(matrix);
            }
            return matrixList;
        }

        /// <summary>
        /// Returns the first matrix in list order that matches both type and date, or null if none
        /// does.
        /// </summary>
        public DataMatrix GetMatrix(DataTypeAlternatives type, DateTime date)
        {
            DataMatrix res = null;
            foreach (DataMatrix matrix in this)
            {
                if (matrix.Date == date && matrix.Type == type)
                {
                    res = matrix;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Ignores the date and returns the first matrix of the type in list order, which is the
        /// earliest one only after sorting.
        /// </summary>
        public DataMatrix GetMatrix(DataTypeAlternatives type)
        {
            DataMatrix res = null;
            foreach (DataMatrix matrix in this)
            {
                if (matrix.Type == type)
                {
                    res = matrix;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Returns NoData when no matrix of the type exists. Otherwise it reads the point from the
        /// first such matrix.
        /// </summary>
        public float GetValue(DataTypeAlternatives type, Point2D pt)
        {
            float res = DataMatrix.NoData;
            DataMatrix matrix = GetMatrix(type);
            if (matrix!=null)
            {
                res=matrix.GetValue(pt);
            }
            return res;
        }

        /// <summary>
        /// Applies the replacement to every matrix of the type and returns the sum of their change
        /// counts.
        /// </summary>
        public int ReplaceValues(DataTypeAlternatives type, float valueToReplace, float newValue)
        {
            int countChanges = 0;
            IEnumerable<DataMatrix> matrices = this.Where(matrix => matrix.Type == type);
            foreach (DataMatrix matrix in matrices)
            {
                countChanges += matrix.ReplaceValues(valueToReplace, newValue);
            }
            return countChanges;
        }

        public DateTime FirstDate
        {
            get
            {
                // An empty list returns default(DateTime), which is DateTime.MinValue.
                DateTime firstDate = new DateTime();
                bool first = true;
                foreach (DataMatrix matrix in this)
                {
                    if (first)
                    {
                        firstDate = matrix.Date;
                        first = false;
                    }
                    else
                    {
                        if (matrix.Date < firstDate)
                        {
                            firstDate = matrix.Date;
                        }
                    }
                }
                return firstDate;
            }
        }

        /// <summary>
        /// Builds a new list holding the same matrix objects of the given type, in their current
        /// order.
        /// </summary>
        public DataMatrixList ExtractDataList(DataTypeAlternatives dataType)
        {
            DataMatrixList list = new DataMatrixList();
            foreach (DataMatrix matrix in this)
            {
                if (matrix.Type == dataType)
                {
                    list.Add(matrix);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the first matrix in list order whose date is strictly after the given date, not
        /// necessarily the nearest one unless the list is sorted by date.
        /// </summary>
        public DataMatrix GetFistAfter(DateTime date)
        {
            DataMatrix found = null;
            foreach (DataMatrix matrix in this)
            {
                if (matrix.Date > date)
                {
                    found = matrix;
                    break;
                }
            }
            return found;
        }

        public DataMatrixList Get(DateTime date)
        {
            DataMatrixList list = new DataMatrixList();
            foreach (DataMatrix matrix in this)
            {
                if (matrix.Date == date)
                {
                    list.Add(matrix);
                }
            }
            return list;
        }

        /// <summary>
        /// Lists match when their counts are equal and every matrix here has a counterpart in
        /// other, with the same type and date, for which IsSame(matrix, true) holds. Order does not
        /// matter.
        /// </summary>
        public bool IsSame(DataMatrixList other)
        {
            if (other == null) return false;
            if (Count != other.Count) return false;
            foreach (DataMatrix matrix in this)
            {
                DataTypeAlternatives dta = matrix.Type;
                // The counterpart is the first matrix in other with the same type and date.
                var find = other.Where(p => p.Type == dta && p.Date == matrix.Date);
                DataMatrix otherMatrix = find.FirstOrDefault();
                if (otherMatrix == null) return false;
                if (!otherMatrix.IsSame(matrix, true)) return false;
            }
            return true;
        }

        /// <summary>
        /// The scan order follows this list, not dtas, so the earliest matrix whose type appears
        /// anywhere in dtas wins.
        /// </summary>
        public DataMatrix GetFirstMatrixFromAnyType(List<DataTypeAlternatives> dtas)
        {
            foreach (DataMatrix matrix in this)
            {
                foreach (DataTypeAlternatives dta in dtas)
                {
                    if (matrix.Type == dta)
                    {
                        return matrix;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Moves matching matrices out of this list and returns them in their original order.
        /// </summary>
        public DataMatrixList ExtractMatricesFromAnyType(List<DataTypeAlternatives> dtas)
        {
            DataMatrixList list = new DataMatrixList();
            DataMatrixList toBeRemoved = new DataMatrixList();
            foreach (DataMatrix matrix in this)
            {
                DataTypeAlternatives dta = matrix.Type;
                DataTypeAlternatives found = dtas.Find(e => e == dta);
                if (found != null)
                {
                    list.Add(matrix);
                    toBeRemoved.Add(matrix);
                }
            }
            // Removal happens after the enumeration above, because changing a List while
            // enumerating it throws.
            while (toBeRemoved.Count > 0)
            {
                DataMatrix m = toBeRemoved.First();
                Remove(m);
                toBeRemoved.Remove(m);
            }
            return list;
        }

        /// <summary>
        /// The distinct dates; the set has no ordering.
        /// </summary>
        public HashSet<DateTime> Dates
        {
            get
            {
                HashSet<DateTime> set = new HashSet<DateTime>();
                foreach (DataMatrix matrix in this)
                {
                    set.Add(matrix.Date);
                }
                return set;
            }
        }

        public List<DateTime> OrderedDates
        {
            get
            {
                return Dates.OrderBy(x => x).ToList();
            }
        }

        /// <summary>
        /// True when all dates fall on one calendar day and their distinct hours form either the
        /// 3-hourly set 0, 3, ..., 21 or a full 24-hour set.
        /// </summary>
        public bool LooksLikeAFullAndConsistentDay
        {
            get
            {
                HashSet<DateTime> dates = Dates;
                // Enumerable.Min throws on an empty sequence, so the list must hold at least one
                // matrix.
                DateTime min = dates.Min();
                DateTime max = dates.Max();
                if (min.Date != max.Date) return false;

                HashSet<int> hours = new HashSet<int>();
                foreach (DateTime dt in dates)
                {
                    hours.Add(dt.Hour);
                }
                int nb = hours.Count();
                // Exactly 8 distinct hours must be 0, 3, 6, 9, 12, 15, 18 and 21. For example,
                // hours 0, 1, 3, ..., 18 (with 21 missing) fail.
                if (nb == 8)
                {
                    for (int i = 0; i < 23; i += 3)
                    {
                        if (!hours.Contains(i)) return false;
                    }
                    return true;
                }
                // With 24 distinct hours, every hour from 0 to 23 must be present, so the loop
                // over 0 to 22 cannot fail.
                if (nb == 24)
                {
                    for (int i = 0; i < 23; i += 1)
                    {
                        if (!hours.Contains(i)) return false;
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Distinct block coordinates parsed from each matrix's BlockX and BlockY metadata.
        /// Matrices lacking either key are skipped.
        /// </summary>
        public HashSet<Point2D> BlockIds
        {
            get
            {
                HashSet<Point2D> set = new HashSet<Point2D>();
                foreach (DataMatrix matrix in this)
                {
                    try
                    {
                        string sx, sy;
                        if (matrix.Metadata.TryGetValue("BlockX", out sx) && matrix.Metadata.TryGetValue("BlockY", out sy))
                        {
                            int ix = int.Parse(sx);
                            int iy = int.Parse(sy);
                            Point2D pt = new Point2D(ix, iy);
                            set.Add(pt);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                        // A value that does not parse makes the whole property null rather than
                        // returning a partial set.
                        return null;
                    }
                }
                return set;
            }
        }

        /// <summary>
        /// Returns the matrices whose parsed BlockX and BlockY equal blockId, compared after
        /// converting the integer pair to Point2DF. It returns null when any matrix's metadata
        /// fails to parse.
        /// </summary>
        public DataMatrixList GetFromBlockIds(Point2DF blockId)
        {
            DataMatrixList list = new DataMatrixList();
            foreach (DataMatrix matrix in this)
            {
                try
                {
                    string sx, sy;
                    if (matrix.Metadata.TryGetValue("BlockX", out sx) && matrix.Metadata.TryGetValue("BlockY", out sy))
                    {
                        int ix = int.Parse(sx);
                        int iy = int.Parse(sy);
                        Point2D pt = new Point2D(ix, iy);
                        if (blockId == (Point2DF)pt) list.Add(matrix);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    return null;
                }
            }
            return list;
        }

        public List<DataTypeAlternatives> Types
        {
            get
            {
                // Keys on the type name to remove duplicates, then sorts the names and rebuilds
                // each type with FromName.
                Dictionary<string, string> hashset = new Dictionary<string, string>();
                foreach (DataMatrix matrix in this)
                {
                    hashset[matrix.Type.Name] = matrix.Type.Name;
                }
                List<string> names = hashset.Keys.OrderBy(x => x).ToList();
                List<DataTypeAlternatives> types = new List<DataTypeAlternatives>();
                foreach (string s in names)
                {
                    types.Add(DataTypeAlternatives.FromName(s));
                }
                return types;
            }
        }

        /// <summary>
        /// Starts from a copy of this list; matrices from the other list are added only when no
        /// matrix of the same date and type is already present. If the other list is null, the
        /// result is just a copy.
        /// </summary>
        public DataMatrixList MergeWith(DataMatrixList otherWhichHasLessPriority)
        {
            DataMatrixList result = new DataMatrixList();
            result.AddRange(this);
            if (otherWhichHasLessPriority != null)
            {
                foreach (DataMatrix otherMatrix in otherWhichHasLessPriority)
                {
                    // The check runs against result, which includes matrices already taken from
                    // the other list, so duplicates inside the other list reduce to the first one.
                    if (!result.Where(m => m.Date == otherMatrix.Date && m.Type == otherMatrix.Type).Any())
                        result.Add(otherMatrix);
                }
            }
            return result;
        }
    }
}
