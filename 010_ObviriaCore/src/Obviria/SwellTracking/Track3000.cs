/*
 * Follows one swell eye across successive time steps as a list of SwellEye detections, where a
 * null entry marks a step with no detection. Each track carries a probability level that rises on
 * hits and falls on misses. A per-step velocity taken from the newest detections drives
 * EstimateNextPosition. Track3000Collection groups tracks with the grid projection and a
 * data-model number, and writes or reads them as text: three header lines, then one line per
 * track. The ST_ classes are flat copies built for JSON output, with dates turned into epoch
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Obviria.Core;

namespace Obviria.SwellTracking
{
    public class Track3000
    {
        /// <summary>
        /// Shared by every track in the process, and each constructor takes the next value. Ids are
        /// therefore unique within a run, and tracks read from a stream get fresh ids rather than
        /// their saved ones.
        /// </summary>
        private static int _AutoIncId;

        private List<SwellEye> _Points;
        private int _ProbabilityLevel;
        private int _MaxProbabilityLevel;
        private int _Id;
        private DateTime _FirstDate;
        private DateTime _LastDate;

        public int ProbabilityLevel
        {
            get { return _ProbabilityLevel; }
        }

        public int MaxProbabilityLevel
        {
            get { return _MaxProbabilityLevel; }
        }

        public List<SwellEye> Points
        {
            get { return _Points; }
        }

        public int Id
        {
            get { return _Id; }
        }

        public DateTime FirstDate { get { return _FirstDate; } }
        public DateTime LastDate { get { return _LastDate; } }

        public Track3000(SwellEye point)
        {
            _Points = new List<SwellEye>();
            _Points.Add(point);
            _Id = _AutoIncId++;
            _FirstDate = point.Date;
            _LastDate = point.Date;
        }

        /// <summary>
        /// Takes the dates from the two ends of the list, so the points are expected in time order;
        /// an empty list makes First throw. The probability level starts at zero here too.
        /// </summary>
        public Track3000(List<SwellEye> points)
        {
            _Points = new List<SwellEye>();
            _Points.AddRange(points);
            _Id = _AutoIncId++;
            _FirstDate = points.First().Date;
            _LastDate = points.Last().Date;
        }

        public void AddPoint(SwellEye point)
        {
            // A hit adds 1 and a miss subtracts 4. For example, hit, hit, hit, miss gives levels
            // 1, 2, 3, -1, with a maximum of 3.
            if (point != null)
            {
                _ProbabilityLevel++;
            }
            else
            {
                _ProbabilityLevel -= 4;
            }
            if (_ProbabilityLevel > _MaxProbabilityLevel)
                _MaxProbabilityLevel = _ProbabilityLevel;
            if (point != null)
                _LastDate = point.Date;
            // Misses are stored as null so the list keeps one slot per step. ComputeVector and
            // EstimateNextPosition count these slots to scale motion by the elapsed steps.
            _Points.Add(point);
        }

        /// <summary>
        /// Scans back from the end. Returns null with index -1 when the list is empty or holds only
        /// nulls.
        /// </summary>
        public SwellEye GetLastValidPoint(out int index)
        {
            int count = _Points.Count;
            index = count - 1;
            while (index >= 0)
            {
                SwellEye pt = _Points[index];
                if (pt != null)
                    return pt;
                index--;
            }

            index = -1;
            return null;
        }

        public SwellEye LastValidPoint
        {
            get
            {
                int tmp;
                return GetLastValidPoint(out tmp);
            }
        }

        /// <summary>
        /// Walks from newest to oldest, taking the displacement from each older valid point to the
        /// next newer one. Each displacement is divided by the number of steps between the two
        /// points, and at most three of these per-step vectors are averaged.
        /// </summary>
        private Point2DF ComputeVector()
        {
            List<Point2DF> vectors = new List<Point2DF>();
            int numBlanks = 0;
            SwellEye last = null;

            for (int i = _Points.Count - 1; i >= 0; i--)
            {
                SwellEye pt = _Points[i];
                // Nulls after the newest valid point are skipped; gaps between valid points add to
                // numBlanks.
                if (pt != null || last != null)
                {
                    if (last == null)
                        last = pt;
                    else if (pt == null)
                        numBlanks++;
                    else
                    {
                        Point2DF v = new Point2DF(last.Pt.X - pt.Pt.X, last.Pt.Y - pt.Pt.Y);
                        if (numBlanks > 0)
                        {
                            // Spreads a displacement over the skipped steps. For example, A at
                            // (0,0), one null, then B at (4,2) gives (4,2)/2 = (2,1) per step.
                            float tmp = (float)(numBlanks + 1);
                            v.X /= tmp;
                            v.Y /= tmp;
                        }
                        numBlanks = 0;
                        last = pt;
                        vectors.Add(v);
                    }
                    if (vectors.Count >= 3)
                        break;
                }
            }

            // Stays at zero when fewer than two valid points exist, since no vector was collected.
            Point2DF vector = new Point2DF();
            if (vectors.Count > 0)
            {
                foreach (Point2DF v in vectors)
                {
                    vector.X += v.X;
                    vector.Y += v.Y;
                }
                vector.X /= vectors.Count;
                vector.Y /= vectors.Count;
            }
            return vector;
        }

        public int NumberOfValidPoints
        {
            get
            {
                int cpt = 0;
                foreach (SwellEye s in _Points)
                {
                    if (s != null)
                        cpt++;
                }
                return cpt;
            }
        }

        public float Distance(Point2DF pt)
        {
            // Returns 99999 when the track has no valid point.
            double dmin = 99999;
            foreach (SwellEye se in Points)
            {
                if (se != null)
                {
                    double d = se.Pt.Distance(pt);
                    if (d < dmin)
                        dmin = d;
                }
            }
            return (float)dmin;
        }

        public Point2DF EstimateNextPosition()
        {
            Point2DF vector = ComputeVector();
            Point2DF pt;
            int lastValid;
            SwellEye last = GetLastValidPoint(out lastValid);
            // With no motion to extrapolate, the estimate is the last valid position, or
            // Point2DF.Empty when there is none.
            if (vector.IsEmpty)
            {
                if (_Points.Count == 0)
                    pt = Point2DF.Empty;
                else if (last == null)
                    pt = Point2DF.Empty;
                else
                    pt = last.Pt;
            }
            else
            {
                // k counts the steps from the last valid slot to the next slot to be appended.
                // With six slots and the last valid at index 4 (one trailing miss), k is 2, so the
                // point moves by two step vectors.
                int k = _Points.Count - lastValid;
                pt = new Point2DF();
                pt.X = vector.X * k + last.Pt.X;
                pt.Y = vector.Y * k + last.Pt.Y;
            }

            return pt;
        }

        public List<Point2DF> GetValidPoints()
        {
            List<Point2DF> l = new List<Point2DF>();
            foreach (SwellEye se in _Points)
            {
                if (se != null)
                    l.Add(se.Pt);
            }
            return l;
        }

        public void Serialize(StreamWriter sw)
        {
            StringBuilder sb = new StringBuilder();
            // Null slots are not written, so gaps are lost and a reloaded track holds only its
            // valid points.
            foreach (SwellEye s in _Points)
            {
                if (s != null)
                {
                    // Each point becomes six tokens, each led by a space: a ten-digit date, X, Y,
                    // X and Y again, then the value. Numbers use the current culture, as does
                    // float.Parse in FromStream.
                    string ss = String.Format(" {0} {1} {2} {3} {4} {5}", DateTimeFormatter.Formatte10Digits(s.Date), s.Pt.X, s.Pt.Y, s.Pt.X, s.Pt.Y, s.Value);
                    sb.Append(ss);
                }
            }
            string line = sb.ToString();
            sw.WriteLine(line);
        }

        public static Track3000 FromStream(StreamReader sr)
        {
            try
            {
                string l = sr.ReadLine();
                // A blank line or the end of the stream returns null, which the collection reader
                // takes as the end of the tracks.
                if (string.IsNullOrWhiteSpace(l))
                    return null;
                string[] segs = l.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (segs.Length == 0)
                    return null;
                // A token count that is not a multiple of six throws into the catch, so the line
                // yields null.
                if ((segs.Length % 6) != 0)
                    throw new Exception();

                int n = segs.Length / 6;

                int k = 0;
                float x, y;
                float v;
                DateTime d;
                List<SwellEye> ll = new List<SwellEye>();
                for (int i = 0; i < n; i++)
                {
                    d = DateTimeFormatter.DateTimeFromDigits(segs[k++]);
                    x = float.Parse(segs[k++]);
                    y = float.Parse(segs[k++]);
                    // The fourth and fifth tokens are parsed only so that a malformed value fails
                    // the line; their values are discarded.
                    float.Parse(segs[k++]);
                    float.Parse(segs[k++]);
                    v = float.Parse(segs[k++]);
                    SwellEye pt = new SwellEye(new Point2DF(x, y), v, Rectangle2DF.Empty, 0, d);
                    ll.Add(pt);
                }

                return new Track3000(ll);
            }
            catch
            {
                return null;
            }
        }
    }

    public class Track3000Collection
    {
        List<Track3000> _Tracks;
        AffineProjection _Projection;
        int _DataModelFID;

        public Track3000Collection(AffineProjection projection, int dataModelFID)
        {
            _Tracks = new List<Track3000>();
            _Projection = projection;
            _DataModelFID = dataModelFID;
        }

        public List<Track3000> AllTracks
        {
            get
            {
                return _Tracks;
            }
        }

        public AffineProjection Projection
        {
            get
            {
                return _Projection;
            }
        }

        public int DataModelFID
        {
            get { return _DataModelFID; }
        }

        public List<Track3000> GetTracks(DateTime date)
        {
            // Both ends are inclusive: a track covers every date from its first point to its last.
            return _Tracks.Where((track) => { return track.FirstDate <= date && track.LastDate >= date; }).ToList();
        }

        public void AddTrack(Track3000 track)
        {
            _Tracks.Add(track);
        }

        public void Serialize(Stream stream)
        {
            // Disposing the StreamWriter also closes the given stream, so the caller cannot write
            // to it afterwards.
            using (StreamWriter sw = new StreamWriter(stream))
            {
                sw.WriteLine("[VERSION] 1.0");
                sw.WriteLine("[DATAMODEL] " + _DataModelFID.ToString());
                string prj;
                // A missing projection is written as an empty value. On reading, FromString finds
                // no tokens and returns null, so the collection gets a null projection.
                if (_Projection == null)
                    prj = "";
                else
                    prj = _Projection.ToString();
                sw.WriteLine("[PROJECTION] " + prj);
                foreach (Track3000 track in _Tracks)
                {
                    track.Serialize(sw);
                }
            }
        }

        public static Track3000Collection FromStream(Stream stream)
        {
            try
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    // The version line is read and ignored.
                    string l = sr.ReadLine();
                    l = sr.ReadLine().Replace("[DATAMODEL]", "");
                    // What remains after removing the tag still starts with a space, which
                    // int.Parse accepts.
                    int dataModelFID = int.Parse(l);
                    Track3000Collection ret = new Track3000Collection(AffineProjection.FromString(sr.ReadLine().Replace("[PROJECTION]", "")), dataModelFID);
                    Track3000 track;
                    // Reading stops at the first line that does not parse as a track, and the
                    // tracks read before it are kept.
                    do
                    {
                        track = Track3000.FromStream(sr);
                        if (track != null)
                            ret.AddTrack(track);
                    } while (track != null);
                    return ret;
                }
            }
            catch
            {
                // A malformed header returns null instead of a partial collection.
                return null;
            }
        }

        public string SerializeJSon()
        {
            return ObviriaJSonSerializer.Serialize(new ST_Track3000Collection(this));
        }
    }

    public class ST_Track3000Collection
    {
        public List<ST_Track3000> AllTracks { get; set; }
        public List<double> Projection { get; set; }
        public int DataModelFID { get; set; }

        public ST_Track3000Collection(Track3000Collection t)
        {
            // ToList copies the coefficients into a new list, so the JSON object does not share
            // the projection's array.
            Projection = t.Projection.Coefficients.ToList();
            DataModelFID = t.DataModelFID;
            AllTracks = new List<ST_Track3000>();
            foreach (Track3000 track in t.AllTracks)
            {
                AllTracks.Add(new ST_Track3000(track));
            }
        }
    }

    public class ST_Track3000
    {
        public List<ST_SwellEye> Points { get; set; }
        public int ProbabilityLevel { get; set; }
        public int MaxProbabilityLevel { get; set; }
        public int Id { get; set; }
        public long FirstDate { get; set; }
        public long LastDate { get; set; }

        public ST_Track3000(Track3000 t)
        {
            Points = new List<ST_SwellEye>();
            // Only non-null points are copied, so the JSON track has no gap markers.
            foreach (SwellEye s in t.Points)
            {
                if (s != null)
                    Points.Add(new ST_SwellEye(s));
            }
            ProbabilityLevel = t.ProbabilityLevel;
            MaxProbabilityLevel = t.MaxProbabilityLevel;
            Id = t.Id;
            FirstDate = SuperDate.ToEpoch(t.FirstDate);
            LastDate = SuperDate.ToEpoch(t.LastDate);
        }
    }
    public class ST_SwellEye
    {
        public ST_Point Pt { get; set; }
        public float Value { get; set; }
        public ST_Rectangle Rect { get; set; }
        public SwellEyeId Id { get; set; }
        public int Age { get; set; }
        public int LifeTime { get; set; }
        public float Peak { get; set; }
        public int EcheanceNumber { get; set; }
        public long Date { get; set; }

        public ST_SwellEye(SwellEye t)
        {
            Rect = new ST_Rectangle(t.Rect);
            Pt = new ST_Point(t.Pt);
            Value = t.Value;
            Age = t.Age;
            LifeTime = t.LifeTime;
            Peak = t.Peak;
            Id = t.Id;
            EcheanceNumber = t.EcheanceNumber;
            Date = SuperDate.ToEpoch(t.Date);
        }
    }
    public class ST_Rectangle
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public ST_Rectangle(Rectangle2DF t)
        {
            X = t.X;
            Y = t.Y;
            Width = t.Width;
            Height = t.Height;
        }
    }
    public class ST_Point
    {
        public float X { get; set; }
        public float Y { get; set; }

        public ST_Point(Point2DF t)
        {
            X = t.X;
            Y = t.Y;
        }
    }
    public class ST_SwellEyeId
    {
        public int MajorId { get; set; }
        public int MinorId { get; set; }

        public ST_SwellEyeId(SwellEyeId t)
        {
            MajorId = t.MajorId;
            MinorId = t.MinorId;
        }
    }
}
