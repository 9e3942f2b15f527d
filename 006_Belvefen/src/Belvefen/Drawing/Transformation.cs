using System;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The transformation of an element, in parts: scaling, horizontal shearing, rotation and
	/// translation. The first three work around a reference point that is given when the matrix
	/// is built.
	/// </summary>
	/// <remarks>
	/// Around a reference point r, a point p maps to r + Translation + (p - r) scaled, then
	/// sheared, then rotated. So the reference point itself is moved by Translation alone.
	/// </remarks>
	[Serializable]
	public struct Transformation
	{
		private Vector translation;
		private Scaling scaling;
		private float rotation;
		private float shearing;

		/// <summary>
		/// The transformation that changes nothing.
		/// </summary>
		public static readonly Transformation Identity = new Transformation(Vector.Empty, Scaling.Identity, 0f, 0f);

		/// <summary>
		/// Initializes a new transformation from its parts.
		/// </summary>
		public Transformation(Vector translation, Scaling scaling, float rotation, float shearing)
		{
			this.translation = translation;
			this.scaling = scaling;
			this.rotation = rotation;
			this.shearing = shearing;
		}

		/// <summary>
		/// Gets or sets the offset applied last.
		/// </summary>
		public Vector Translation
		{
			get { return translation; }
			set { translation = value; }
		}

		/// <summary>
		/// Gets or sets the scale factors.
		/// </summary>
		public Scaling Scaling
		{
			get { return scaling; }
			set { scaling = value; }
		}

		/// <summary>
		/// Gets or sets the clockwise rotation, in degrees.
		/// </summary>
		public float Rotation
		{
			get { return rotation; }
			set { rotation = value; }
		}

		/// <summary>
		/// Gets or sets the horizontal shear factor: x gains Shearing times y.
		/// </summary>
		public float Shearing
		{
			get { return shearing; }
			set { shearing = value; }
		}

		public bool IsIdentity
		{
			get { return IsTranslatedOnly && translation.IsEmpty; }
		}

		/// <summary>
		/// True when nothing but the translation may differ from the identity.
		/// </summary>
		public bool IsTranslatedOnly
		{
			get { return scaling.IsIdentity && rotation == 0f && shearing == 0f; }
		}

		public bool IsTranslated
		{
			get { return !translation.IsEmpty; }
		}

		public bool IsScaled
		{
			get { return !scaling.IsIdentity; }
		}

		public bool IsRotated
		{
			get { return rotation != 0f; }
		}

		public bool IsSheared
		{
			get { return shearing != 0f; }
		}

		/// <summary>
		/// Returns the linear part: scaling, then shearing, then rotation.
		/// </summary>
		private FMatrix GetLinearMatrix()
		{
			double radians = rotation * (Math.PI / 180d);
			double cos = Math.Cos(radians);
			double sin = Math.Sin(radians);
			double sx = scaling.X;
			double sy = scaling.Y;
			return new FMatrix(
				(float)(sx * cos), (float)(sx * sin),
				(float)(sy * (shearing * cos - sin)), (float)(sy * (shearing * sin + cos)),
				0f, 0f);
		}

		/// <summary>
		/// Returns the matrix of this transformation around the given reference point.
		/// </summary>
		public FMatrix GetMatrix(Vector reference)
		{
			if (IsTranslatedOnly)
				return new FMatrix(1f, 0f, 0f, 1f, translation.X, translation.Y);
			FMatrix linear = GetLinearMatrix();
			// The offset makes the reference point land on reference + translation.
			Vector moved = linear.TransformVector(reference);
			linear.OffsetX = reference.X + translation.X - moved.X;
			linear.OffsetY = reference.Y + translation.Y - moved.Y;
			return linear;
		}

		/// <summary>
		/// Adds a rotation around center, in degrees clockwise. The parts stay expressed around
		/// reference: the angle adds to Rotation and Translation absorbs the move of the
		/// reference point.
		/// </summary>
		public void Rotate(float angle, Vector center, Vector reference)
		{
			FMatrix total = GetMatrix(reference).Rotate(angle, center);
			rotation += angle;
			translation = total.TransformPoint(reference) - reference;
		}

		/// <summary>
		/// Adds a scaling around center, with the parts kept expressed around reference.
		/// </summary>
		public void Scale(Scaling factors, Vector center, Vector reference)
		{
			if (IsTranslatedOnly || (rotation == 0f && shearing == 0f))
			{
				// Without rotation or shear, the factors simply multiply.
				FMatrix total = GetMatrix(reference).Scale(factors, center);
				scaling = scaling * factors;
				translation = total.TransformPoint(reference) - reference;
				return;
			}
			Append(FMatrix.Identity.Scale(factors, center), reference);
		}

		/// <summary>
		/// Follows this transformation with the given matrix, and splits the result back into
		/// parts around reference. Rotation stays within a half turn of its previous value, and
		/// a negative horizontal scaling stays negative.
		/// </summary>
		internal void Append(FMatrix matrix, Vector reference)
		{
			FMatrix total = GetMatrix(reference) * matrix;
			double m11 = total.M11;
			double m12 = total.M12;
			double m21 = total.M21;
			double m22 = total.M22;

			double sx = Math.Sqrt(m11 * m11 + m12 * m12);
			if (scaling.X < 0f)
				sx = -sx;
			double cos;
			double sin;
			double angle;
			if (sx == 0d)
			{
				// The x axis collapsed: no rotation can be read from it.
				cos = 1d;
				sin = 0d;
				angle = 0d;
			}
			else
			{
				cos = m11 / sx;
				sin = m12 / sx;
				angle = Math.Atan2(sin, cos) * (180d / Math.PI);
				// Keeps the angle close to the previous one, so 350 + 20 gives 370, not 10.
				while (angle - rotation > 180d)
					angle -= 360d;
				while (rotation - angle > 180d)
					angle += 360d;
			}
			double sy = m22 * cos - m21 * sin;
			double shear = sy == 0d ? 0d : (m21 * cos + m22 * sin) / sy;

			scaling = new Scaling(sx, sy);
			shearing = (float)shear;
			rotation = (float)angle;
			// Scaling and rotation are exact unit values when the matrix leaves them unchanged.
			if (Math.Abs(scaling.X - 1f) < 1e-6f) scaling.X = 1f;
			if (Math.Abs(scaling.Y - 1f) < 1e-6f) scaling.Y = 1f;
			if (Math.Abs(shearing) < 1e-6f) shearing = 0f;
			if (Math.Abs(rotation) < 1e-5f) rotation = 0f;
			translation = total.TransformPoint(reference) - reference;
		}

		/// <summary>
		/// Prepends this transformation, around reference, to a GDI+ matrix, so it applies before
		/// what the matrix already holds.
		/// </summary>
		internal void PrependTo(Matrix matrix, Vector reference)
		{
			using (Matrix own = GetMatrix(reference).GetMatrix())
			{
				matrix.Multiply(own, MatrixOrder.Prepend);
			}
		}

		public static bool operator ==(Transformation a, Transformation b)
		{
			return a.translation == b.translation && a.scaling == b.scaling
				&& a.rotation == b.rotation && a.shearing == b.shearing;
		}

		public static bool operator !=(Transformation a, Transformation b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Transformation && this == (Transformation)obj;
		}

		public override int GetHashCode()
		{
			return translation.GetHashCode() ^ (scaling.GetHashCode() << 1)
				^ (rotation.GetHashCode() << 2) ^ (shearing.GetHashCode() << 3);
		}

		public override string ToString()
		{
			return "{Translation=" + translation.ToString() + ", Scaling=" + scaling.ToString()
				+ ", Rotation=" + rotation + ", Shearing=" + shearing + "}";
		}
	}
}
