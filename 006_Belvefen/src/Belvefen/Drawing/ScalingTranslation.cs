using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A transformation that scales about the origin and then translates: a point p maps to
	/// p * Scaling + Translation.
	/// </summary>
	/// <remarks>
	/// In a product a * b, a is applied first, as with <see cref="FMatrix"/>.
	/// </remarks>
	[Serializable]
	public struct ScalingTranslation
	{
		private Scaling scaling;
		private Vector translation;

		/// <summary>
		/// The transformation that changes nothing.
		/// </summary>
		public static readonly ScalingTranslation Identity = new ScalingTranslation(Scaling.Identity, Vector.Empty);

		/// <summary>
		/// Initializes a new transformation from its parts.
		/// </summary>
		public ScalingTranslation(Scaling scaling, Vector translation)
		{
			this.scaling = scaling;
			this.translation = translation;
		}

		/// <summary>
		/// Initializes a new transformation from its scale factors and translation.
		/// </summary>
		public ScalingTranslation(float scaleX, float scaleY, Vector translation)
		{
			this.scaling = new Scaling(scaleX, scaleY);
			this.translation = translation;
		}

		/// <summary>
		/// Initializes the transformation that maps the source rectangle onto the destination.
		/// An axis on which the source has no extent keeps the factor 1 and is only moved.
		/// </summary>
		public ScalingTranslation(FRectangle source, FRectangle destination)
			: this(source, destination, false)
		{
		}

		/// <summary>
		/// Initializes the transformation that maps the source rectangle onto the destination.
		/// With keepAspect, both axes use the smaller factor and the result is centered in the
		/// destination.
		/// </summary>
		public ScalingTranslation(FRectangle source, FRectangle destination, bool keepAspect)
		{
			float sx = source.Width == 0f ? 1f : destination.Width / source.Width;
			float sy = source.Height == 0f ? 1f : destination.Height / source.Height;
			if (keepAspect)
			{
				// An axis without extent does not limit the other.
				if (source.Width == 0f)
					sx = sy;
				else if (source.Height == 0f)
					sy = sx;
				float s = Math.Abs(sx) < Math.Abs(sy) ? sx : sy;
				sx = s;
				sy = s;
				// The source center lands on the destination center.
				Vector sourceCenter = source.Center;
				Vector destinationCenter = destination.Center;
				this.scaling = new Scaling(sx, sy);
				this.translation = new Vector(destinationCenter.X - sourceCenter.X * sx, destinationCenter.Y - sourceCenter.Y * sy);
			}
			else
			{
				this.scaling = new Scaling(sx, sy);
				this.translation = new Vector(destination.X - source.X * sx, destination.Y - source.Y * sy);
			}
		}

		/// <summary>
		/// Gets or sets the scale factors, applied first.
		/// </summary>
		public Scaling Scaling
		{
			get { return scaling; }
			set { scaling = value; }
		}

		/// <summary>
		/// Gets or sets the translation, applied after the scaling.
		/// </summary>
		public Vector Translation
		{
			get { return translation; }
			set { translation = value; }
		}

		/// <summary>
		/// Gets or sets the horizontal scale factor.
		/// </summary>
		[Browsable(false)]
		public float ScaleX
		{
			get { return scaling.X; }
			set { scaling.X = value; }
		}

		/// <summary>
		/// Gets or sets the vertical scale factor.
		/// </summary>
		[Browsable(false)]
		public float ScaleY
		{
			get { return scaling.Y; }
			set { scaling.Y = value; }
		}

		[Browsable(false)]
		public float TranslationX
		{
			get { return translation.X; }
		}

		[Browsable(false)]
		public float TranslationY
		{
			get { return translation.Y; }
		}

		/// <summary>
		/// True when the scaling is 1 and the translation is zero.
		/// </summary>
		[Browsable(false)]
		public bool IsIdentity
		{
			get { return scaling.IsIdentity && translation.IsEmpty; }
		}

		/// <summary>
		/// Gets the transformation that undoes this one.
		/// </summary>
		[Browsable(false)]
		public ScalingTranslation Inverse
		{
			get
			{
				Scaling inverse = scaling.Inverse;
				return new ScalingTranslation(inverse, new Vector(-translation.X * inverse.X, -translation.Y * inverse.Y));
			}
		}

		/// <summary>
		/// Makes this the identity.
		/// </summary>
		public void Reset()
		{
			scaling = Scaling.Identity;
			translation = Vector.Empty;
		}

		/// <summary>
		/// Adds an offset to the translation, moving the result by it.
		/// </summary>
		public void Translate(Vector offset)
		{
			translation += offset;
		}

		/// <summary>
		/// Maps a point: scaled, then translated.
		/// </summary>
		public Vector TransformPoint(Vector point)
		{
			return new Vector(point.X * scaling.X + translation.X, point.Y * scaling.Y + translation.Y);
		}

		/// <summary>
		/// Maps a displacement, which is scaled but not translated.
		/// </summary>
		public Vector TransformVector(Vector vector)
		{
			return new Vector(vector.X * scaling.X, vector.Y * scaling.Y);
		}

		/// <summary>
		/// Maps a direction given as an angle in degrees and returns the angle of the result.
		/// Unequal factors change angles other than multiples of 90 degrees.
		/// </summary>
		public float TransformAngle(float angle)
		{
			return (float)TransformVector(new Vector(1f, 0f).Rotate(angle)).DegreeAngle;
		}

		/// <summary>
		/// Maps a rectangle. A negative factor flips the rectangle, and the result is normalized
		/// so its width and height are not negative.
		/// </summary>
		public FRectangle TransformRectangle(FRectangle rectangle)
		{
			FRectangle result = TransformRectangleNoTranslation(rectangle);
			result.Offset(translation);
			return result;
		}

		/// <summary>
		/// Maps a rectangle by the scaling alone.
		/// </summary>
		public FRectangle TransformRectangleNoTranslation(FRectangle rectangle)
		{
			float x = rectangle.X * scaling.X;
			float y = rectangle.Y * scaling.Y;
			float width = rectangle.Width * scaling.X;
			float height = rectangle.Height * scaling.Y;
			if (width < 0f)
			{
				x += width;
				width = -width;
			}
			if (height < 0f)
			{
				y += height;
				height = -height;
			}
			return new FRectangle(x, y, width, height);
		}

		/// <summary>
		/// Returns a new GDI+ matrix with the same effect. The caller disposes it.
		/// </summary>
		public Matrix GetMatrix()
		{
			return new Matrix(scaling.X, 0f, 0f, scaling.Y, translation.X, translation.Y);
		}

		/// <summary>
		/// Prepends this transformation to a GDI+ matrix, so it applies before what the matrix
		/// already holds.
		/// </summary>
		internal void PrependTo(Matrix matrix)
		{
			matrix.Translate(translation.X, translation.Y, MatrixOrder.Prepend);
			matrix.Scale(scaling.X, scaling.Y, MatrixOrder.Prepend);
		}

		/// <summary>
		/// Returns the transformation that applies a, then b.
		/// </summary>
		public static ScalingTranslation operator *(ScalingTranslation a, ScalingTranslation b)
		{
			return new ScalingTranslation(a.scaling * b.scaling, b.TransformPoint(a.translation));
		}

		public static FRectangle operator *(ScalingTranslation transformation, FRectangle rectangle)
		{
			return transformation.TransformRectangle(rectangle);
		}

		public static FRectangle operator *(FRectangle rectangle, ScalingTranslation transformation)
		{
			return transformation.TransformRectangle(rectangle);
		}

		/// <summary>
		/// Maps a rectangle back through the inverse transformation.
		/// </summary>
		public static FRectangle operator /(FRectangle rectangle, ScalingTranslation transformation)
		{
			return transformation.Inverse.TransformRectangle(rectangle);
		}

		public static Vector operator *(ScalingTranslation transformation, Vector point)
		{
			return transformation.TransformPoint(point);
		}

		public static Vector operator *(Vector point, ScalingTranslation transformation)
		{
			return transformation.TransformPoint(point);
		}

		public static bool operator ==(ScalingTranslation a, ScalingTranslation b)
		{
			return a.scaling == b.scaling && a.translation == b.translation;
		}

		public static bool operator !=(ScalingTranslation a, ScalingTranslation b)
		{
			return !(a == b);
		}

		/// <summary>
		/// A scaling without translation.
		/// </summary>
		public static implicit operator ScalingTranslation(Scaling scaling)
		{
			return new ScalingTranslation(scaling, Vector.Empty);
		}

		public override bool Equals(object obj)
		{
			return obj is ScalingTranslation && this == (ScalingTranslation)obj;
		}

		public override int GetHashCode()
		{
			return scaling.GetHashCode() ^ (translation.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return "{Scaling=" + scaling.ToString() + ", Translation=" + translation.ToString() + "}";
		}
	}
}
