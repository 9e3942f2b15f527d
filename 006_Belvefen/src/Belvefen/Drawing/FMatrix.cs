using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using Belvefen.Serialization;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A 3x2 affine transformation in floating-point drawing coordinates, laid out as a GDI+
	/// <see cref="Matrix"/>: a point (x, y) maps to (x * M11 + y * M21 + OffsetX,
	/// x * M12 + y * M22 + OffsetY).
	/// </summary>
	/// <remarks>
	/// In a product a * b, a is applied first. Translate, Rotate, Scale and Shear append their
	/// operation, so it is applied after what the matrix already holds.
	/// </remarks>
	[Serializable]
	public struct FMatrix
	{
		private float m11;
		private float m12;
		private float m21;
		private float m22;
		private float dx;
		private float dy;

		/// <summary>
		/// The matrix that changes nothing.
		/// </summary>
		public static readonly FMatrix Identity = new FMatrix(1f, 0f, 0f, 1f, 0f, 0f);

		/// <summary>
		/// Initializes a new matrix from its six elements, in GDI+ order.
		/// </summary>
		public FMatrix(float m11, float m12, float m21, float m22, float dx, float dy)
		{
			this.m11 = m11;
			this.m12 = m12;
			this.m21 = m21;
			this.m22 = m22;
			this.dx = dx;
			this.dy = dy;
		}

		/// <summary>
		/// Initializes a new matrix with the elements of a GDI+ matrix.
		/// </summary>
		public FMatrix(Matrix matrix)
		{
			float[] elements = matrix.Elements;
			this.m11 = elements[0];
			this.m12 = elements[1];
			this.m21 = elements[2];
			this.m22 = elements[3];
			this.dx = elements[4];
			this.dy = elements[5];
		}

		public float M11
		{
			get { return m11; }
			set { m11 = value; }
		}

		public float M12
		{
			get { return m12; }
			set { m12 = value; }
		}

		public float M21
		{
			get { return m21; }
			set { m21 = value; }
		}

		public float M22
		{
			get { return m22; }
			set { m22 = value; }
		}

		public float OffsetX
		{
			get { return dx; }
			set { dx = value; }
		}

		public float OffsetY
		{
			get { return dy; }
			set { dy = value; }
		}

		/// <summary>
		/// Gets the image of the unit x vector, without translation.
		/// </summary>
		[Browsable(false)]
		public Vector XBasis
		{
			get { return new Vector(m11, m12); }
		}

		/// <summary>
		/// Gets the image of the unit y vector, without translation.
		/// </summary>
		[Browsable(false)]
		public Vector YBasis
		{
			get { return new Vector(m21, m22); }
		}

		/// <summary>
		/// Gets or sets the translation part.
		/// </summary>
		[Browsable(false)]
		public Vector Translation
		{
			get { return new Vector(dx, dy); }
			set
			{
				dx = value.X;
				dy = value.Y;
			}
		}

		/// <summary>
		/// Gets the determinant of the linear part.
		/// </summary>
		[Browsable(false)]
		public double Determinant
		{
			get { return (double)m11 * m22 - (double)m12 * m21; }
		}

		[Browsable(false)]
		public bool IsIdentity
		{
			get { return m11 == 1f && m12 == 0f && m21 == 0f && m22 == 1f && dx == 0f && dy == 0f; }
		}

		/// <summary>
		/// True when the matrix only scales along the axes and translates.
		/// </summary>
		[Browsable(false)]
		public bool IsScaleTranslateOnly
		{
			get { return m12 == 0f && m21 == 0f; }
		}

		/// <summary>
		/// True when the matrix does not map a square onto a square: the images of the x and y
		/// unit vectors differ in length or are not at right angles.
		/// </summary>
		[Browsable(false)]
		public bool IsUnequalScale
		{
			get
			{
				const double tolerance = 1e-4;
				double lx = XBasis.Length;
				double ly = YBasis.Length;
				double scale = Math.Max(lx, ly);
				if (scale == 0d)
					return false;
				return Math.Abs(lx - ly) > tolerance * scale
					|| Math.Abs(XBasis.Dot(YBasis)) > tolerance * scale * scale;
			}
		}

		/// <summary>
		/// Gets the angle of the image of the x axis, in degrees (-180 to 180).
		/// </summary>
		[Browsable(false)]
		public double RotationAngle
		{
			get { return XBasis.DegreeAngle; }
		}

		/// <summary>
		/// Gets the angle of the perpendicular to the image of the y axis, in degrees (-180 to
		/// 180). It equals RotationAngle when the matrix does not shear, and differs from it by
		/// the arc tangent of the shear factor otherwise.
		/// </summary>
		[Browsable(false)]
		public double ShearAngle
		{
			get
			{
				double angle = YBasis.DegreeAngle - 90d;
				if (angle <= -180d)
					angle += 360d;
				return angle;
			}
		}

		/// <summary>
		/// Gets the matrix that undoes this one. A singular matrix has no inverse and gives the
		/// identity.
		/// </summary>
		[Browsable(false)]
		public FMatrix Inverse
		{
			get
			{
				double det = Determinant;
				if (det == 0d)
					return Identity;
				double i11 = m22 / det;
				double i12 = -m12 / det;
				double i21 = -m21 / det;
				double i22 = m11 / det;
				return new FMatrix((float)i11, (float)i12, (float)i21, (float)i22,
					(float)(-(dx * i11 + dy * i21)),
					(float)(-(dx * i12 + dy * i22)));
			}
		}

		/// <summary>
		/// Makes this the identity.
		/// </summary>
		public void Reset()
		{
			this = Identity;
		}

		/// <summary>
		/// Maps a point.
		/// </summary>
		public Vector TransformPoint(Vector point)
		{
			return new Vector(point.X * m11 + point.Y * m21 + dx, point.X * m12 + point.Y * m22 + dy);
		}

		/// <summary>
		/// Maps the first count points of the array in place.
		/// </summary>
		public void TransformPoints(Vector[] points, int count)
		{
			for (int i = 0; i < count; i++)
				points[i] = TransformPoint(points[i]);
		}

		/// <summary>
		/// Maps a displacement: the translation part is not applied.
		/// </summary>
		public Vector TransformVector(Vector vector)
		{
			return new Vector(vector.X * m11 + vector.Y * m21, vector.X * m12 + vector.Y * m22);
		}

		/// <summary>
		/// Maps a direction given as an angle in degrees and returns the angle of the result.
		/// </summary>
		public double TransformAngle(float angle)
		{
			return TransformVector(new Vector(1f, 0f).Rotate(angle)).DegreeAngle;
		}

		/// <summary>
		/// Maps a rectangle and returns the axis-aligned bounds of its four transformed corners.
		/// </summary>
		public FRectangle TransformRectangle(FRectangle rectangle)
		{
			if (IsIdentity)
				return rectangle;
			Vector p0 = TransformPoint(rectangle.LeftTop);
			Vector p1 = TransformPoint(rectangle.RightTop);
			Vector p2 = TransformPoint(rectangle.RightBottom);
			Vector p3 = TransformPoint(rectangle.LeftBottom);
			float left = Math.Min(Math.Min(p0.X, p1.X), Math.Min(p2.X, p3.X));
			float right = Math.Max(Math.Max(p0.X, p1.X), Math.Max(p2.X, p3.X));
			float top = Math.Min(Math.Min(p0.Y, p1.Y), Math.Min(p2.Y, p3.Y));
			float bottom = Math.Max(Math.Max(p0.Y, p1.Y), Math.Max(p2.Y, p3.Y));
			return FRectangle.FromLTRB(left, top, right, bottom);
		}

		/// <summary>
		/// Maps a size: the result is the size of the bounds of the mapped rectangle that has
		/// the given size, so it is never negative.
		/// </summary>
		public FSize TransformSize(FSize size)
		{
			return TransformVectorBounds(size.Width, size.Height).Size;
		}

		private FRectangle TransformVectorBounds(float width, float height)
		{
			FMatrix linear = this;
			linear.dx = 0f;
			linear.dy = 0f;
			return linear.TransformRectangle(new FRectangle(0f, 0f, width, height));
		}

		/// <summary>
		/// Returns this matrix followed by a translation.
		/// </summary>
		public FMatrix Translate(Vector offset)
		{
			return this * new FMatrix(1f, 0f, 0f, 1f, offset.X, offset.Y);
		}

		/// <summary>
		/// Returns a translation followed by this matrix.
		/// </summary>
		public FMatrix PrependTranslate(Vector offset)
		{
			return new FMatrix(1f, 0f, 0f, 1f, offset.X, offset.Y) * this;
		}

		/// <summary>
		/// Returns this matrix followed by a rotation around the origin, in degrees clockwise.
		/// </summary>
		public FMatrix Rotate(float angle)
		{
			return this * CreateRotation(angle);
		}

		/// <summary>
		/// Returns this matrix followed by a rotation around the given center.
		/// </summary>
		public FMatrix Rotate(float angle, Vector center)
		{
			return Translate(-center).Rotate(angle).Translate(center);
		}

		/// <summary>
		/// Returns this matrix followed by a scaling about the origin.
		/// </summary>
		public FMatrix Scale(Scaling scaling)
		{
			return this * new FMatrix(scaling.X, 0f, 0f, scaling.Y, 0f, 0f);
		}

		/// <summary>
		/// Returns this matrix followed by a scaling about the given center.
		/// </summary>
		public FMatrix Scale(Scaling scaling, Vector center)
		{
			return Translate(-center).Scale(scaling).Translate(center);
		}

		/// <summary>
		/// Returns this matrix followed by a shear: x gains shearX * y, and y gains shearY * x.
		/// </summary>
		public FMatrix Shear(float shearX, float shearY)
		{
			return this * new FMatrix(1f, shearY, shearX, 1f, 0f, 0f);
		}

		internal static FMatrix CreateRotation(float angle)
		{
			double radians = angle * (Math.PI / 180d);
			float cos = (float)Math.Cos(radians);
			float sin = (float)Math.Sin(radians);
			return new FMatrix(cos, sin, -sin, cos, 0f, 0f);
		}

		/// <summary>
		/// Returns a new GDI+ matrix with the same elements. The caller disposes it.
		/// </summary>
		public Matrix GetMatrix()
		{
			return new Matrix(m11, m12, m21, m22, dx, dy);
		}

		/// <summary>
		/// Writes the six elements in GDI+ order.
		/// </summary>
		public void Serialize(Writer writer)
		{
			writer.Write(m11);
			writer.Write(m12);
			writer.Write(m21);
			writer.Write(m22);
			writer.Write(dx);
			writer.Write(dy);
		}

		/// <summary>
		/// Reads a matrix written by <see cref="Serialize"/>.
		/// </summary>
		public static FMatrix Deserialize(Reader reader)
		{
			float m11 = reader.ReadSingle();
			float m12 = reader.ReadSingle();
			float m21 = reader.ReadSingle();
			float m22 = reader.ReadSingle();
			float dx = reader.ReadSingle();
			return new FMatrix(m11, m12, m21, m22, dx, reader.ReadSingle());
		}

		/// <summary>
		/// Returns the matrix that applies a, then b.
		/// </summary>
		public static FMatrix operator *(FMatrix a, FMatrix b)
		{
			return new FMatrix(
				a.m11 * b.m11 + a.m12 * b.m21,
				a.m11 * b.m12 + a.m12 * b.m22,
				a.m21 * b.m11 + a.m22 * b.m21,
				a.m21 * b.m12 + a.m22 * b.m22,
				a.dx * b.m11 + a.dy * b.m21 + b.dx,
				a.dx * b.m12 + a.dy * b.m22 + b.dy);
		}

		/// <summary>
		/// Maps a rectangle; see <see cref="TransformRectangle"/>.
		/// </summary>
		public static FRectangle operator *(FMatrix matrix, FRectangle rectangle)
		{
			return matrix.TransformRectangle(rectangle);
		}

		/// <summary>
		/// Maps a point.
		/// </summary>
		public static Vector operator *(FMatrix matrix, Vector point)
		{
			return matrix.TransformPoint(point);
		}

		public static bool operator ==(FMatrix a, FMatrix b)
		{
			return a.m11 == b.m11 && a.m12 == b.m12 && a.m21 == b.m21 && a.m22 == b.m22 && a.dx == b.dx && a.dy == b.dy;
		}

		public static bool operator !=(FMatrix a, FMatrix b)
		{
			return !(a == b);
		}

		public static implicit operator FMatrix(Scaling scaling)
		{
			return new FMatrix(scaling.X, 0f, 0f, scaling.Y, 0f, 0f);
		}

		public static implicit operator FMatrix(ScalingTranslation transformation)
		{
			return new FMatrix(transformation.Scaling.X, 0f, 0f, transformation.Scaling.Y,
				transformation.Translation.X, transformation.Translation.Y);
		}

		public override bool Equals(object obj)
		{
			return obj is FMatrix && this == (FMatrix)obj;
		}

		public override int GetHashCode()
		{
			return m11.GetHashCode() ^ (m12.GetHashCode() << 1) ^ (m21.GetHashCode() << 2)
				^ (m22.GetHashCode() << 3) ^ (dx.GetHashCode() << 4) ^ (dy.GetHashCode() << 5);
		}

		public override string ToString()
		{
			return "{" + m11 + ", " + m12 + ", " + m21 + ", " + m22 + ", " + dx + ", " + dy + "}";
		}
	}
}
