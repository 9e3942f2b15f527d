using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using Belvefen.Drawing.Design;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A rectangle in floating-point drawing coordinates: a location and a size.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(FRectangleConverter))]
	public struct FRectangle
	{
		private float x;
		private float y;
		private float width;
		private float height;

		/// <summary>
		/// The rectangle (0, 0, 0, 0).
		/// </summary>
		public static readonly FRectangle Empty = new FRectangle(0f, 0f, 0f, 0f);

		/// <summary>
		/// Initializes a new rectangle with the given location and size.
		/// </summary>
		public FRectangle(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Initializes a new rectangle with the given location and size.
		/// </summary>
		public FRectangle(Vector location, FSize size)
			: this(location.X, location.Y, size.Width, size.Height)
		{
		}

		/// <summary>
		/// Initializes the rectangle between two opposite corners, given in any order.
		/// </summary>
		public FRectangle(Vector corner1, Vector corner2)
			: this(Math.Min(corner1.X, corner2.X), Math.Min(corner1.Y, corner2.Y),
				Math.Abs(corner2.X - corner1.X), Math.Abs(corner2.Y - corner1.Y))
		{
		}

		/// <summary>
		/// Returns the rectangle with the given edges.
		/// </summary>
		public static FRectangle FromLTRB(float left, float top, float right, float bottom)
		{
			return new FRectangle(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Gets or sets the x coordinate of the left edge.
		/// </summary>
		public float X
		{
			get { return x; }
			set { x = value; }
		}

		/// <summary>
		/// Gets or sets the y coordinate of the top edge.
		/// </summary>
		public float Y
		{
			get { return y; }
			set { y = value; }
		}

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		public float Width
		{
			get { return width; }
			set { width = value; }
		}

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		public float Height
		{
			get { return height; }
			set { height = value; }
		}

		/// <summary>
		/// Gets or sets the upper-left corner.
		/// </summary>
		[Browsable(false)]
		public Vector Location
		{
			get { return new Vector(x, y); }
			set
			{
				x = value.X;
				y = value.Y;
			}
		}

		/// <summary>
		/// Gets or sets the size.
		/// </summary>
		[Browsable(false)]
		public FSize Size
		{
			get { return new FSize(width, height); }
			set
			{
				width = value.Width;
				height = value.Height;
			}
		}

		[Browsable(false)]
		public float Left
		{
			get { return x; }
		}

		[Browsable(false)]
		public float Top
		{
			get { return y; }
		}

		[Browsable(false)]
		public float Right
		{
			get { return x + width; }
		}

		[Browsable(false)]
		public float Bottom
		{
			get { return y + height; }
		}

		[Browsable(false)]
		public Vector LeftTop
		{
			get { return new Vector(x, y); }
		}

		[Browsable(false)]
		public Vector RightTop
		{
			get { return new Vector(x + width, y); }
		}

		[Browsable(false)]
		public Vector RightBottom
		{
			get { return new Vector(x + width, y + height); }
		}

		[Browsable(false)]
		public Vector LeftBottom
		{
			get { return new Vector(x, y + height); }
		}

		/// <summary>
		/// Gets the midpoint.
		/// </summary>
		[Browsable(false)]
		public Vector Center
		{
			get { return new Vector(x + width / 2f, y + height / 2f); }
		}

		/// <summary>
		/// True when location and size are all zero, that is, the rectangle equals Empty.
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty
		{
			get { return x == 0f && y == 0f && width == 0f && height == 0f; }
		}

		/// <summary>
		/// Returns whether the point lies inside; the left and top edges count as inside, the
		/// right and bottom edges do not.
		/// </summary>
		public bool Contains(Vector point)
		{
			return point.X >= x && point.X < x + width && point.Y >= y && point.Y < y + height;
		}

		/// <summary>
		/// Returns whether the given rectangle lies entirely inside this one.
		/// </summary>
		public bool Contains(FRectangle rectangle)
		{
			return x <= rectangle.x && rectangle.x + rectangle.width <= x + width
				&& y <= rectangle.y && rectangle.y + rectangle.height <= y + height;
		}

		/// <summary>
		/// Returns whether the two rectangles overlap.
		/// </summary>
		public bool IntersectsWith(FRectangle rectangle)
		{
			return rectangle.x < x + width && x < rectangle.x + rectangle.width
				&& rectangle.y < y + height && y < rectangle.y + rectangle.height;
		}

		/// <summary>
		/// Grows the rectangle by dx on the left and right and by dy on the top and bottom.
		/// </summary>
		public void Inflate(float dx, float dy)
		{
			x -= dx;
			y -= dy;
			width += 2f * dx;
			height += 2f * dy;
		}

		/// <summary>
		/// Grows the rectangle by size.Width on the left and right and by size.Height on the top
		/// and bottom; negative values shrink it.
		/// </summary>
		public void Inflate(FSize size)
		{
			Inflate(size.Width, size.Height);
		}

		/// <summary>
		/// Moves the rectangle by the given displacement.
		/// </summary>
		public void Translate(Vector delta)
		{
			x += delta.X;
			y += delta.Y;
		}

		/// <summary>
		/// Treats this rectangle as fractions of the given bounds and returns the rectangle they
		/// give: (0, 0, 1, 1) gives the bounds themselves.
		/// </summary>
		public FRectangle RelativeToAbsoluteRectangle(FRectangle bounds)
		{
			return new FRectangle(bounds.X + x * bounds.Width, bounds.Y + y * bounds.Height,
				width * bounds.Width, height * bounds.Height);
		}

		/// <summary>
		/// Returns the point of the ellipse inscribed in this rectangle that lies in the given
		/// direction from the center, in degrees clockwise from the positive x axis; this is how
		/// GDI+ reads arc angles.
		/// </summary>
		public Vector EllipsePoint(float angle)
		{
			double a = width / 2d;
			double b = height / 2d;
			double radians = angle * (Math.PI / 180d);
			double cos = Math.Cos(radians);
			double sin = Math.Sin(radians);
			double divisor = Math.Sqrt(b * b * cos * cos + a * a * sin * sin);
			double distance = divisor == 0d ? 0d : a * b / divisor;
			return new Vector(x + a + distance * cos, y + b + distance * sin);
		}

		/// <summary>
		/// Moves the rectangle by the given amounts.
		/// </summary>
		public void Offset(float dx, float dy)
		{
			x += dx;
			y += dy;
		}

		/// <summary>
		/// Moves the rectangle by the given displacement.
		/// </summary>
		public void Offset(Vector delta)
		{
			x += delta.X;
			y += delta.Y;
		}

		/// <summary>
		/// Returns the smallest rectangle that contains both rectangles. Empty rectangles are not
		/// treated specially: their location counts as a point.
		/// </summary>
		public static FRectangle Union(FRectangle a, FRectangle b)
		{
			return FromLTRB(Math.Min(a.x, b.x), Math.Min(a.y, b.y),
				Math.Max(a.x + a.width, b.x + b.width), Math.Max(a.y + a.height, b.y + b.height));
		}

		/// <summary>
		/// Returns the overlap of the two rectangles, or Empty when they do not overlap.
		/// </summary>
		public static FRectangle Intersect(FRectangle a, FRectangle b)
		{
			float left = Math.Max(a.x, b.x);
			float top = Math.Max(a.y, b.y);
			float right = Math.Min(a.x + a.width, b.x + b.width);
			float bottom = Math.Min(a.y + a.height, b.y + b.height);
			if (right >= left && bottom >= top)
				return FromLTRB(left, top, right, bottom);
			return Empty;
		}

		/// <summary>
		/// Returns the rectangle moved by the displacement.
		/// </summary>
		public static FRectangle operator +(FRectangle rectangle, Vector delta)
		{
			return new FRectangle(rectangle.x + delta.X, rectangle.y + delta.Y, rectangle.width, rectangle.height);
		}

		public static bool operator ==(FRectangle a, FRectangle b)
		{
			return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
		}

		public static bool operator !=(FRectangle a, FRectangle b)
		{
			return !(a == b);
		}

		public static implicit operator RectangleF(FRectangle r)
		{
			return new RectangleF(r.x, r.y, r.width, r.height);
		}

		public static implicit operator FRectangle(RectangleF r)
		{
			return new FRectangle(r.X, r.Y, r.Width, r.Height);
		}

		public static implicit operator FRectangle(System.Drawing.Rectangle r)
		{
			return new FRectangle((float)r.X, (float)r.Y, (float)r.Width, (float)r.Height);
		}

		public override bool Equals(object obj)
		{
			return obj is FRectangle && this == (FRectangle)obj;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 1) ^ (width.GetHashCode() << 2) ^ (height.GetHashCode() << 3);
		}

		public override string ToString()
		{
			return (string)new FRectangleConverter().ConvertTo(null, CultureInfo.CurrentCulture, this, typeof(string));
		}
	}
}
