using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using Belvefen.Drawing.Design;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A point or a displacement in floating-point drawing coordinates.
	/// </summary>
	/// <remarks>
	/// Angles are in degrees and, with the y axis pointing down, positive angles turn clockwise,
	/// as in System.Drawing.
	/// </remarks>
	[Serializable]
	[TypeConverter(typeof(VectorConverter))]
	public struct Vector
	{
		private float x;
		private float y;

		/// <summary>
		/// The vector (0, 0).
		/// </summary>
		public static readonly Vector Empty = new Vector(0f, 0f);

		/// <summary>
		/// Initializes a new vector with the given coordinates.
		/// </summary>
		public Vector(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Initializes a new vector with the given coordinates, rounded to float.
		/// </summary>
		public Vector(double x, double y)
		{
			this.x = (float)x;
			this.y = (float)y;
		}

		/// <summary>
		/// Initializes a new vector with the width and height of a size.
		/// </summary>
		public Vector(FSize size)
		{
			this.x = size.Width;
			this.y = size.Height;
		}

		/// <summary>
		/// Initializes a new vector with the width and height of a size.
		/// </summary>
		public Vector(SizeF size)
		{
			this.x = size.Width;
			this.y = size.Height;
		}

		/// <summary>
		/// Gets or sets the x coordinate.
		/// </summary>
		public float X
		{
			get { return x; }
			set { x = value; }
		}

		/// <summary>
		/// Gets or sets the y coordinate.
		/// </summary>
		public float Y
		{
			get { return y; }
			set { y = value; }
		}

		/// <summary>
		/// True when both coordinates are zero.
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty
		{
			get { return x == 0f && y == 0f; }
		}

		/// <summary>
		/// Gets the length of the vector.
		/// </summary>
		[Browsable(false)]
		public double Length
		{
			get { return Math.Sqrt((double)x * x + (double)y * y); }
		}

		/// <summary>
		/// Gets the squared length, which orders vectors by length without a square root.
		/// </summary>
		[Browsable(false)]
		public double LengthSquared
		{
			get { return (double)x * x + (double)y * y; }
		}

		/// <summary>
		/// Gets the vector of length 1 in the same direction; the zero vector stays zero.
		/// </summary>
		[Browsable(false)]
		public Vector Normal
		{
			get
			{
				double length = Length;
				if (length == 0d)
					return Empty;
				return new Vector(x / length, y / length);
			}
		}

		/// <summary>
		/// Gets the angle of the vector from the positive x axis, in degrees (-180 to 180).
		/// </summary>
		[Browsable(false)]
		public double DegreeAngle
		{
			get { return Math.Atan2(y, x) * (180d / Math.PI); }
		}

		/// <summary>
		/// Gets this vector turned by 90 degrees: (x, y) gives (-y, x).
		/// </summary>
		[Browsable(false)]
		public Vector Perpendicular
		{
			get { return new Vector(-y, x); }
		}

		/// <summary>
		/// Returns the vector with both coordinates negated.
		/// </summary>
		public Vector Negate()
		{
			return new Vector(-x, -y);
		}

		/// <summary>
		/// Returns the dot product with another vector.
		/// </summary>
		public double Dot(Vector other)
		{
			return (double)x * other.x + (double)y * other.y;
		}

		/// <summary>
		/// Returns the vector rotated around the origin by the given angle in degrees.
		/// </summary>
		public Vector Rotate(float angle)
		{
			double radians = angle * (Math.PI / 180d);
			double cos = Math.Cos(radians);
			double sin = Math.Sin(radians);
			return new Vector(x * cos - y * sin, x * sin + y * cos);
		}

		/// <summary>
		/// Returns the point rotated around center by the given angle in degrees.
		/// </summary>
		public Vector Rotate(float angle, Vector center)
		{
			return (this - center).Rotate(angle) + center;
		}

		/// <summary>
		/// Returns the horizontal shear factor that tilts an axis from the perpendicular of
		/// baseVector to the perpendicular of this vector: minus the tangent of the angle from
		/// baseVector to this vector. A vector along baseVector (either way) gives 0; (1, -s)
		/// against (1, 0) gives s.
		/// </summary>
		public float GetShear(Vector baseVector)
		{
			double along = Dot(baseVector);
			if (along == 0d)
				return float.PositiveInfinity;
			return (float)(((double)x * baseVector.y - (double)y * baseVector.x) / along);
		}

		/// <summary>
		/// Treats this vector as fractions of the given rectangle's width and height and returns
		/// the point they give: (0, 0) is the upper-left corner and (1, 1) the lower-right.
		/// </summary>
		public Vector RelativeToAbsolutePoint(FRectangle bounds)
		{
			return new Vector(bounds.X + x * bounds.Width, bounds.Y + y * bounds.Height);
		}

		/// <summary>
		/// Treats this point as lying in the given rectangle and returns it as fractions of the
		/// rectangle's width and height: the upper-left corner gives (0, 0), the lower-right
		/// (1, 1). An axis without extent gives 0.
		/// </summary>
		public Vector AbsoluteToRelativePoint(FRectangle bounds)
		{
			return new Vector(
				bounds.Width == 0f ? 0f : (x - bounds.X) / bounds.Width,
				bounds.Height == 0f ? 0f : (y - bounds.Y) / bounds.Height);
		}

		/// <summary>
		/// Returns a square rectangle centered on this point, extending amount in each direction.
		/// </summary>
		public FRectangle InflatePoint(float amount)
		{
			return new FRectangle(x - amount, y - amount, 2f * amount, 2f * amount);
		}

		/// <summary>
		/// Returns the smallest rectangle containing all the points of the array; an empty or
		/// null array gives FRectangle.Empty.
		/// </summary>
		public static FRectangle GetBounds(Vector[] points)
		{
			if (points == null || points.Length == 0)
				return FRectangle.Empty;
			int count = points.Length;
			float left = points[0].x;
			float top = points[0].y;
			float right = left;
			float bottom = top;
			for (int i = 1; i < count; i++)
			{
				Vector p = points[i];
				if (p.x < left) left = p.x;
				if (p.x > right) right = p.x;
				if (p.y < top) top = p.y;
				if (p.y > bottom) bottom = p.y;
			}
			return FRectangle.FromLTRB(left, top, right, bottom);
		}

		public static Vector operator +(Vector a, Vector b)
		{
			return new Vector(a.x + b.x, a.y + b.y);
		}

		public static Vector operator -(Vector a, Vector b)
		{
			return new Vector(a.x - b.x, a.y - b.y);
		}

		public static Vector operator -(Vector a)
		{
			return new Vector(-a.x, -a.y);
		}

		public static Vector operator *(Vector a, float factor)
		{
			return new Vector(a.x * factor, a.y * factor);
		}

		public static Vector operator *(float factor, Vector a)
		{
			return new Vector(a.x * factor, a.y * factor);
		}

		public static Vector operator *(Vector a, double factor)
		{
			return new Vector(a.x * factor, a.y * factor);
		}

		public static Vector operator *(double factor, Vector a)
		{
			return new Vector(a.x * factor, a.y * factor);
		}

		/// <summary>
		/// Adds the width and height of a size to the coordinates.
		/// </summary>
		public static Vector operator +(Vector a, FSize size)
		{
			return new Vector(a.x + size.Width, a.y + size.Height);
		}

		public static Vector operator /(Vector a, float divisor)
		{
			return new Vector(a.x / divisor, a.y / divisor);
		}

		/// <summary>
		/// Scales each coordinate by the matching factor.
		/// </summary>
		public static Vector operator *(Vector a, Scaling scaling)
		{
			return new Vector(a.x * scaling.X, a.y * scaling.Y);
		}

		/// <summary>
		/// Divides each coordinate by the matching factor.
		/// </summary>
		public static Vector operator /(Vector a, Scaling scaling)
		{
			return new Vector(a.x / scaling.X, a.y / scaling.Y);
		}

		public static bool operator ==(Vector a, Vector b)
		{
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(Vector a, Vector b)
		{
			return a.x != b.x || a.y != b.y;
		}

		public static implicit operator PointF(Vector v)
		{
			return new PointF(v.x, v.y);
		}

		public static implicit operator Vector(PointF p)
		{
			return new Vector(p.X, p.Y);
		}

		public static implicit operator Vector(Point p)
		{
			return new Vector((float)p.X, (float)p.Y);
		}

		public override bool Equals(object obj)
		{
			return obj is Vector && this == (Vector)obj;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 1);
		}

		public override string ToString()
		{
			return VectorConverter.ToString(CultureInfo.CurrentCulture, this);
		}
	}
}
