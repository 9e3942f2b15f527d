using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing
{
    /// <summary>
    /// Represents a series of connected line segments; when closed, a polygon.
    /// </summary>
    public sealed class Polyline : SimpleMultiPointShape
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Polyline">Polyline</see> class without any points.
        /// </summary>
        public Polyline()
        {
        }

        Polyline(Polyline original)
            : base(original)
        {
        }

        /// <summary>
        /// Creates a new element that is a deep copy of the current instance.
        /// </summary>
        protected override Element CloneCore()
        {
            return new Polyline(this);
        }

        /// <summary>
        /// Rebuilds the graphics path from the points: a polygon or connected lines for three or
        /// more points, a single line for two, and nothing for fewer.
        /// </summary>
        protected override void UpdatePath(ref GraphicsPath path)
        {
            PointCollection points = Points;
            int count = points.Count;
            if (count > 2)
            {
                PointF[] vertices = GetVertices(points);
                if (Closed)
                    path.AddPolygon(vertices);
                else
                    path.AddLines(vertices);
            }
            else if (count == 2)
                path.AddLine((PointF)points[0], (PointF)points[1]);
        }

        internal static PointF[] GetVertices(PointCollection points)
        {
            PointF[] vertices = new PointF[points.Count];
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = points[i];
            return vertices;
        }

        internal override ShapeGeometry CreateGeometry()
        {
            return new PolylineShape(Points, Bounds, Closed);
        }
    }
}
