// Stand-in for the classic ClipperLib (Clipper 6.x API), which is not served: only the members that
// 004_GenDrawing calls, handing the work on to the served Clipper2 package. Compiled into
// 004_GenDrawing beside the project's own IntPoint and PolyTree.
using System.Collections.Generic;
using System.Linq;

using Clipper2Lib;

namespace ClipperLib
{
    public enum PolyType { ptSubject, ptClip }

    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }

    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }

    public class PolyNode
    {
        protected internal List<PolyNode> m_Childs = new List<PolyNode>();
    }

    public class Clipper
    {
        private static readonly FillRule[] FillRules = { FillRule.EvenOdd, FillRule.NonZero, FillRule.Positive, FillRule.Negative };

        private readonly Paths64 _Subjects = new Paths64();
        private readonly Paths64 _Clips = new Paths64();

        public bool AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            (polyType == PolyType.ptSubject ? _Subjects : _Clips).AddRange(paths.Select(ToPath64));
            return paths.Count > 0;
        }

        /// <summary>
        /// Clipper2 takes one fill rule for both inputs: the subject's is used.
        /// </summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            var clipper = new Clipper64();
            clipper.AddSubject(_Subjects);
            clipper.AddClip(_Clips);
            var result = new Paths64();
            bool ok = clipper.Execute(ToClipType(clipType), FillRules[(int)subjFillType], result);
            solution.Clear();
            solution.AddRange(result.Select(path => path.Select(pt => new IntPoint(pt.X, pt.Y)).ToList()));
            return ok;
        }

        /// <summary>
        /// 0 outside, 1 inside, -1 on the edge.
        /// </summary>
        public static int PointInPolygon(IntPoint pt, List<IntPoint> polygon)
        {
            switch (Clipper2Lib.Clipper.PointInPolygon(new Point64(pt.X, pt.Y), ToPath64(polygon)))
            {
                case PointInPolygonResult.IsInside: return 1;
                case PointInPolygonResult.IsOn: return -1;
                default: return 0;
            }
        }

        private static Path64 ToPath64(List<IntPoint> path)
        {
            return new Path64(path.Select(pt => new Point64(pt.X, pt.Y)));
        }

        private static Clipper2Lib.ClipType ToClipType(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.ctIntersection: return Clipper2Lib.ClipType.Intersection;
                case ClipType.ctUnion: return Clipper2Lib.ClipType.Union;
                case ClipType.ctDifference: return Clipper2Lib.ClipType.Difference;
                default: return Clipper2Lib.ClipType.Xor;
            }
        }
    }
}
