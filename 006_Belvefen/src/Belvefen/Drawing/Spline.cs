using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing
{
    /// <summary>
    /// Represents a cardinal spline that passes through each of its points.
    /// </summary>
    public sealed class Spline : SimpleMultiPointShape
    {
        /// <summary>
        /// The default tension, the same as GDI+ uses for a curve without an explicit tension.
        /// </summary>
        public const float DefaultTension = 0.5f;

        private float tension = DefaultTension;

        /// <summary>
        /// Initializes a new instance of the <see cref="Spline">Spline</see> class without any points.
        /// </summary>
        public Spline()
        {
        }

        Spline(Spline original)
            : base(original)
        {
            this.tension = original.tension;
        }

        /// <summary>
        /// Creates a new element that is a deep copy of the current instance.
        /// </summary>
        protected override Element CloneCore()
        {
            return new Spline(this);
        }

        /// <summary>
        /// Gets or sets how tightly the curve bends through its points; 0 gives straight lines.
        /// </summary>
        [Category("Geometry")]
        [Description("How tightly the curve bends through its points. 0 gives straight lines.")]
        public float Tension
        {
            get
            {
                return this.tension;
            }
            set
            {
                if (this.tension == value)
                    return;
                this.tension = value;
                UpdateGraphicsPath(ChangeKind.Geometry);
            }
        }

        /// <summary>
        /// Serialized only when different from DefaultTension.
        /// </summary>
        internal bool ShouldSerializeTension()
        {
            return this.tension != DefaultTension;
        }

        private void ResetTension()
        {
            Tension = DefaultTension;
        }

        /// <summary>
        /// Rebuilds the graphics path from the points. A closed curve needs at least three points
        /// and an open one at least two; anything less adds nothing.
        /// </summary>
        protected override void UpdatePath(ref GraphicsPath path)
        {
            PointCollection points = Points;
            int count = points.Count;
            if (Closed && count > 2)
                path.AddClosedCurve(Polyline.GetVertices(points), this.tension);
            else if (count > 1)
                path.AddCurve(Polyline.GetVertices(points), this.tension);
        }

        internal override ShapeGeometry CreateGeometry()
        {
            return new CurveShape(Points, Bounds, Closed, this.tension);
        }
    }
}
