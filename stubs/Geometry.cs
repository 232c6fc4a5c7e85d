// Stand-in for the Rhino/Grasshopper host: the part of RhinoCommon's Rhino.Geometry that Dragonfly3D
// calls, written from those callers. Rhino is a CAD host program and cannot run here.
using System;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        /// <summary>
        /// This stub uses NaN; RhinoCommon's Point3d.Unset uses RhinoMath.UnsetValue in each
        /// coordinate, a finite sentinel that IsValid also rejects.
        /// </summary>
        public static Point3d Unset => new(double.NaN, double.NaN, double.NaN);
        public bool IsValid => Vector3d.Finite(X, Y, Z);

        public static Vector3d operator -(Point3d a, Point3d b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Point3d operator +(Point3d p, Vector3d v) => new(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object obj) => obj is Point3d p && this == p;
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
        public override string ToString() => $"{X},{Y},{Z}";
    }

    public struct Vector3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static Vector3d Zero => new(0, 0, 0);
        public static Vector3d YAxis => new(0, 1, 0);
        public static Vector3d ZAxis => new(0, 0, 1);
        /// <summary>
        /// This differs from RhinoCommon in the same way as Point3d.Unset: NaN here,
        /// RhinoMath.UnsetValue there.
        /// </summary>
        public static Vector3d Unset => new(double.NaN, double.NaN, double.NaN);

        public bool IsValid => Finite(X, Y, Z);
        public bool IsZero => X == 0 && Y == 0 && Z == 0;
        public double Length => Math.Sqrt(Dot(this, this));
        /// <summary>
        /// Any index other than 0 or 1 gives Z in this stub, whereas RhinoCommon throws
        /// IndexOutOfRangeException for an index outside 0 to 2.
        /// </summary>
        public double this[int index] => index == 0 ? X : index == 1 ? Y : Z;

        /// <summary>
        /// Scales to length one; a zero or invalid vector is left as it is and false returned.
        /// </summary>
        public bool Unitize()
        {
            var length = Length;
            if (length == 0 || !IsValid) return false;
            this = this * (1 / length);
            return true;
        }

        public static Vector3d operator +(Vector3d a, Vector3d b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator *(Vector3d v, double f) => new(v.X * f, v.Y * f, v.Z * f);
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
        public override bool Equals(object obj) => obj is Vector3d v && this == v;
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
        public override string ToString() => $"{X},{Y},{Z}";

        internal static double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        internal static bool Finite(params double[] values) => Array.TrueForAll(values, d => !double.IsNaN(d) && !double.IsInfinity(d));
    }

    public struct Line
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }

        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d start, Vector3d span) : this(start, start + span) { }

        public double Length => (To - From).Length;
        public override string ToString() => $"{From} -> {To}";
    }

    public abstract class GeometryBase { }

    public class Point : GeometryBase
    {
        public Point3d Location { get; set; }
        public Point(Point3d location) { Location = location; }
    }

    public abstract class Curve : GeometryBase
    {
        public abstract bool ClosestPoint(Point3d testPoint, out double t);
        public abstract Point3d PointAt(double t);
    }

    /// <summary>
    /// The segment between two points, with parameter 0 at the start and 1 at the end.
    /// </summary>
    public class LineCurve : Curve
    {
        public Line Line { get; }

        public LineCurve(Line line) { Line = line; }
        public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }

        public override bool ClosestPoint(Point3d testPoint, out double t)
        {
            var span = Line.To - Line.From;
            var squared = Vector3d.Dot(span, span);
            t = squared == 0 ? 0 : Math.Max(0, Math.Min(1, Vector3d.Dot(testPoint - Line.From, span) / squared));
            return true;
        }

        public override Point3d PointAt(double t) => Line.From + (Line.To - Line.From) * t;
    }

    public abstract class Surface : GeometryBase
    {
        public abstract bool ClosestPoint(Point3d testPoint, out double u, out double v);
        public abstract Point3d PointAt(double u, double v);
    }

    /// <summary>
    /// The unbounded plane origin + u·xAxis + v·yAxis; the two axes must be perpendicular.
    /// </summary>
    public class PlaneSurface : Surface
    {
        public Point3d Origin { get; }
        public Vector3d XAxis { get; }
        public Vector3d YAxis { get; }

        public PlaneSurface(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin;
            XAxis = xAxis;
            YAxis = yAxis;
        }

        public override bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            var offset = testPoint - Origin;
            // The plane is unbounded in this stub, so u and v are never clamped; a RhinoCommon
            // PlaneSurface has finite extents, and its closest point stays within them.
            u = Vector3d.Dot(offset, XAxis) / Vector3d.Dot(XAxis, XAxis);
            v = Vector3d.Dot(offset, YAxis) / Vector3d.Dot(YAxis, YAxis);
            return true;
        }

        public override Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;
    }
}

namespace Rhino.Display
{
    using System.Collections.Generic;
    using System.Drawing;
    using Rhino.Geometry;

    /// <summary>
    /// The renderer is not rebuilt: the pipeline keeps what it was asked to draw.
    /// </summary>
    public class DisplayPipeline
    {
        public List<(Line Line, Color Colour, int Thickness, double ArrowSize)> Arrows { get; } = new();

        public void DrawLineArrow(Line line, Color colour, int thickness, double arrowSize) => Arrows.Add((line, colour, thickness, arrowSize));
    }
}
