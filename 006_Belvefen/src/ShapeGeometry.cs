using System.Drawing.Drawing2D;
using Belvefen.Drawing;

// Represents a bounded shape, such as Rectangle or Ellipse
internal abstract class ShapeGeometry
{
	protected FRectangle Bounds;

	public abstract byte Kind{get;}
	public abstract void AppendTo(GraphicsPath path);

	protected ShapeGeometry(FRectangle bounds)
	{
		Bounds = bounds;
	}

	/// <summary>
	/// Points are close when both coordinates differ by at most half a unit, e.g. 0.5 apart is
	/// close and 0.51 is not.
	/// </summary>
	public static bool AreClose(Vector p1, Vector p2)
	{
		float deltaX = p1.X - p2.X;
		float deltaY = p1.Y - p2.Y;

		if (deltaX > 0.5f || deltaX < -0.5f
			|| deltaY > 0.5f || deltaY < -0.5f)
			return false;

		return true;
	}

	/// <summary>
	/// The bounds of the geometry.
	/// </summary>
	public FRectangle GetBounds()
	{
		return Bounds;
	}

	/// <summary>
	/// Applies a transformation to the geometry.
	/// </summary>
	/// <param name="m">The transformation.</param>
	public virtual void Transform(ScalingTranslation m)
	{
		Bounds = m.TransformRectangle(Bounds);
	}

	public virtual bool IsFillable
	{
		get{return true;}
	}

	/// <summary>
	/// Compares location and size with the same half-unit tolerance as AreClose; subclasses add
	/// their own checks.
	/// </summary>
	public virtual bool MatchesShape(ShapeGeometry g)
	{
		FRectangle bounds = g.GetBounds();
		float dx = Bounds.X - bounds.X;
		float dy = Bounds.Y - bounds.Y;

		if (dx > 0.5f || dx < -0.5f
			|| dy > 0.5f || dy < -0.5f)
			return false;

		dx = Bounds.Width - bounds.Width;
		dy = Bounds.Height - bounds.Height;

		if (dx > 0.5f || dx < -0.5f
			|| dy > 0.5f || dy < -0.5f)
			return false;

		return true;
	}


	public virtual void EnsureUnshared()
	{
	}
}
