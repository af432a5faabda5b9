/*
 * Supports handling of dated forecast values: it classifies DataTypeAlternatives values, provides
 * disposable scratch file and folder paths under LocalFilesAndFolders.Work, and wraps a float
 * value with its type and timestamp. DatedDataList holds these records and answers queries over
 * them: filtering by type, date or both, listing distinct types, finding the earliest date and
 * taking a minimum or maximum. Its parameterless Sort relies on DatedDataComparer. The query
 * methods only read the list, and the filtered lists they return hold the same DatedData
 * instances, so changing an item through one list shows in the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Obviria.Core.Data;

namespace Obviria.Core
{
    #region Utility objects
    public static class DataTypeTools
    {
        /// <summary>
        /// Returns true only for the two wind components, VentU and VentV, and false for every
        /// other type.
        /// </summary>
        public static bool IsWind(DataTypeAlternatives type)
        {
            if (type == DataTypeAlternatives.VentU || type == DataTypeAlternatives.VentV)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only for GlobalWaveHeight.
        /// </summary>
        public static bool IsWave(DataTypeAlternatives type)
        {
            if (type == DataTypeAlternatives.GlobalWaveHeight)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only for Swell1Period.
        /// </summary>
        public static bool IsWavePeriod(DataTypeAlternatives type)
        {
            if (type == DataTypeAlternatives.Swell1Period)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Reserves a file path that is named from the current UTC time and removes that file on
    /// Dispose; the constructor does not create the file.
    /// </summary>
    public class DynamicTemporaryFile : IDisposable
    {
        private string _FileName;

        public string FileName
        {
            get { return _FileName; }
        }

        public DynamicTemporaryFile()
        {
            // The name is the OLE Automation day count in a custom format: "F" is copied as a
            // literal, then at least five integer digits and ten decimals, so 45000.25 becomes
            // "F45000.2500000000".
            _FileName = Path.Combine(LocalFilesAndFolders.Work, DateTime.UtcNow.ToOADate().ToString("F00000.0000000000"));
            try
            {
                if (File.Exists(_FileName))
                {
                    File.Delete(_FileName);
                }
            }
            catch (Exception)
            {
                // If an existing file with that name cannot be removed, FileName becomes null, so
                // callers must check it before use.
                _FileName = null;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            try
            {
                // Any exception is swallowed, including one raised when the file was never created
                // or FileName is null.
                File.Delete(_FileName);
            }
            catch (Exception)
            {

            }
        }

        #endregion
    }

    public class DynamicTemporaryFolder : IDisposable
    {
        private string _FolderName;

        public string FolderName
        {
            get { return _FolderName; }
        }

        /// <summary>
        /// Builds the default folder name from the UTC day count with a literal "D" and eight
        /// decimals, e.g. 45000.25 gives "D45000.25000000".
        /// </summary>
        public DynamicTemporaryFolder(bool cleanAfterUsing = true) : this(DateTime.UtcNow.ToOADate().ToString("D00000.00000000"), cleanAfterUsing) { }
        private bool _CleanAfterUsing = true;
        public DynamicTemporaryFolder(string folderName, bool cleanAfterUsing = true)
        {
            _FolderName = Path.Combine(LocalFilesAndFolders.Work, folderName);
            _CleanAfterUsing = cleanAfterUsing;
            try
            {
                // Appends underscores until the path is unused, so two instances built within the
                // same tick still get separate folders, e.g. "D…" then "D…_".
                while (Directory.Exists(_FolderName))
                {
                    _FolderName += "_";
                }
                Directory.CreateDirectory(_FolderName);
            }
            catch (Exception)
            {
                // A failure while probing or creating the folder leaves FolderName null.
                _FolderName = null;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            try
            {
                // When cleanAfterUsing was false, the folder and its contents stay on disk after
                // disposal.
                if (_CleanAfterUsing)
                {
                    // The recursive delete removes every file the caller put in the folder; errors
                    // are swallowed.
                    Directory.Delete(_FolderName, true);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }

    ////////////////////////////////////////////////////////
    //
    /// обёртка для данных и типа данных и даты
    ///
    //////////////////////////////////////////////////////////
    public class DatedData : IEquatable<DatedData>
    {
        private float _Data;
        private DataTypeAlternatives _Type;
        private DateTime _Date;
        private DatedData() { }
        public DatedData(float data, DataTypeAlternatives type, DateTime date)
        {
            _Data = data;
            _Type = type;
            _Date = date;
        }

        public DateTime Date
        {
            set { _Date = value; }
            get { return _Date; }
        }

        public float Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        public DataTypeAlternatives Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public override string ToString()
        {
            return this.Data.ToString() + " " + this.Type;
        }

        #region IEquatable<DatedData> Members

        /// <summary>
        /// All three fields must match exactly: the float value, the type and the full DateTime
        /// value.
        /// </summary>
        public bool Equals(DatedData other)
        {
            if (_Data != other.Data)
            {
                return false;
            }

            if ( this.Type != other.Type)
            {
                return false;
            }

            if ( this.Date.CompareTo(other.Date) != 0)
            {
                return false;
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Orders records by type, then by date, then by value, so a sorted list groups each type in
    /// chronological order.
    /// </summary>
    class DatedDataComparer : IComparer<DatedData>
    {
        public int Compare(DatedData x, DatedData y)
        {
            if (x.Type != y.Type)
            {
                return x.Type.CompareTo(y.Type);
            }

            if (x.Date != y.Date)
            {
                return x.Date.CompareTo(y.Date);
            }

            if (x.Data != y.Data)
            {
                return x.Data.CompareTo(y.Data);
            }
            return 0;
        }
    }

    public class DatedDataComparerByValue : IComparer<DatedData>
    {
        public int Compare(DatedData x, DatedData y)
        {
            // Compares values only, so records with equal values rank as equal whatever their type
            // or date.
            return x.Data.CompareTo(y.Data);
        }
    }

    //////////////////////
    ///
    /// обёртка DatedData для Листа
    /// методы выборки из листа по типу, по дате.
    /// методы поиска minMax в листе
    /// Сортировка
    ////////////////////////////////////////
    public class DatedDataList : List<DatedData> 
    {
        /// <summary>
        /// Sorting without an argument uses DatedDataComparer rather than the default comparer,
        /// giving type, then date, then value order.
        /// </summary>
        public void Sort()
	    {
            this.Sort(new DatedDataComparer());
	    }

        public DateTime FirstDate
        {
            get
            {
                // For an empty list, the loop never runs and default(DateTime) is returned.
                DateTime finalDate = default(DateTime);
                bool first = true;
                foreach (DatedData item in this)
                {
                    // The first item seeds the minimum, and each later item replaces it only when
                    // strictly earlier.
                    if (first)
                    {
                        finalDate = item.Date;
                    }
                    else
                    {
                        if (item.Date < finalDate)
                        {
                            finalDate = item.Date;
                        }
                    }

                    first = false;
                }

                return finalDate;
            }
        }

        public List<DataTypeAlternatives> GetDataTypes()
        {
            // The dictionary acts as a set, keeping each type once however many records share it.
            Dictionary<DataTypeAlternatives, DataTypeAlternatives> list = new Dictionary<DataTypeAlternatives, DataTypeAlternatives>();
            DataTypeAlternatives finalType;
            foreach (DatedData item in this)
            {
                if (!list.TryGetValue(item.Type, out finalType))
                {
                    list.Add(item.Type, item.Type);
                }
            }

            List<DataTypeAlternatives> finalList = new List<DataTypeAlternatives>();
            foreach (DataTypeAlternatives item in list.Values)
            {
                finalList.Add(item);
            }

            return finalList;
        }

        public DatedDataList ExtractType(DataTypeAlternatives type)
        {
            DatedDataList result = new DatedDataList();
            // Adds references to the existing items to the result list, not copies of them.
            foreach (DatedData item in this)
            {
                if (item.Type == type)
                {
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first record whose date equals forecastTime exactly and whose type matches,
        /// or null when none does.
        /// </summary>
        public DatedData ExtractData(DataTypeAlternatives type, DateTime forecastTime)
        {
            foreach (DatedData item in this)
            {
                if (item.Date == forecastTime && item.Type == type)
                {
                    return item;
                }
            }

            return null;
        }

        public DatedDataList ExtractDataList(DateTime minDate, DateTime maxDate)
        {
            DatedDataList result = new DatedDataList();
            foreach (DatedData item in this)
            {
                // Both bounds are inclusive and the type is ignored, so every type in the range is
                // kept.
                if (item.Date >= minDate && item.Date <= maxDate)
                {
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Scans only records of the given type whose date lies within the inclusive range, and
        /// returns null when none match. The float values are widened to double.
        /// </summary>
        public double? GetMinMaxValue(MinOrMax minOrMax, DataTypeAlternatives type, DateTime firstDate, DateTime lastDate)
        {
            double? result = null;

            foreach ( DatedData datedData in this)
            {
                if (!(datedData.Type == type && datedData.Date >= firstDate && datedData.Date <= lastDate))
                {
                    continue;
                }

                // The first matching record seeds the result; for values 3, 1, 5, Maximum returns
                // 5 and any other MinOrMax value returns 1.
                if (!result.HasValue)
                {
                    result = datedData.Data;
                }
                else
                {
                    // Every MinOrMax value other than Maximum is treated as a request for the
                    // minimum.
                    if (minOrMax == MinOrMax.Maximum)
                    {
                        if (datedData.Data > result && result.HasValue)
                        {
                            result = datedData.Data;
                        }
                    }
                    else
                    {
                        if (datedData.Data < result && result.HasValue)
                        {
                            result = datedData.Data;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Does the same scan as the overload above but with no date filter, so it covers every
        /// record of the type.
        /// </summary>
        public double? GetMinMaxValue(MinOrMax minOrMax, DataTypeAlternatives type)
        {
            double? result = null;

            foreach (DatedData datedData in this)
            {
                if (!(datedData.Type == type))
                {
                    continue;
                }

                if (!result.HasValue)
                {
                    result = datedData.Data;
                }
                else
                {
                    if (minOrMax == MinOrMax.Maximum)
                    {
                        if (datedData.Data > result && result.HasValue)
                        {
                            result = datedData.Data;
                        }
                    }
                    else
                    {
                        if (datedData.Data < result && result.HasValue)
                        {
                            result = datedData.Data;
                        }
                    }
                }
            }

            return result;
        }
    }
    #endregion
}
