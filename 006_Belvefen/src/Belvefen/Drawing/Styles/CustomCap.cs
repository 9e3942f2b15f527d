using System;
using System.Drawing.Drawing2D;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// Base for the custom line caps a <see cref="Stroke"/> can draw at the start or end of its
	/// lines. A cap belongs to at most one stroke and reports its changes to it.
	/// </summary>
	[Serializable]
	public abstract class CustomCap
	{
		private float widthScale = 1f;
		private LineJoin strokeJoin = LineJoin.Miter;
		private LineCap startCap = LineCap.Flat;
		private LineCap endCap = LineCap.Flat;
		private Stroke owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomCap"/> class.
		/// </summary>
		protected CustomCap()
		{
		}

		/// <summary>
		/// Gets or sets the factor by which the cap is scaled relative to the stroke width.
		/// Default is 1.
		/// </summary>
		public float WidthScale
		{
			get { return widthScale; }
			set
			{
				if (value == widthScale)
					return;
				widthScale = value;
				OnChanged();
			}
		}

		internal bool ShouldSerializeWidthScale()
		{
			return widthScale != 1f;
		}

		/// <summary>
		/// Gets or sets how the lines that make up the cap are joined. Default is Miter.
		/// </summary>
		public LineJoin StrokeJoin
		{
			get { return strokeJoin; }
			set
			{
				if (value == strokeJoin)
					return;
				strokeJoin = value;
				OnChanged();
			}
		}

		internal bool ShouldSerializeStrokeJoin()
		{
			return strokeJoin != LineJoin.Miter;
		}

		/// <summary>
		/// Gets or sets the cap at the start of the lines that make up the cap. Default is Flat.
		/// </summary>
		public LineCap StartCap
		{
			get { return startCap; }
			set
			{
				if (value == startCap)
					return;
				startCap = value;
				OnChanged();
			}
		}

		internal bool ShouldSerializeStartCap()
		{
			return startCap != LineCap.Flat;
		}

		/// <summary>
		/// Gets or sets the cap at the end of the lines that make up the cap. Default is Flat.
		/// </summary>
		public LineCap EndCap
		{
			get { return endCap; }
			set
			{
				if (value == endCap)
					return;
				endCap = value;
				OnChanged();
			}
		}

		internal bool ShouldSerializeEndCap()
		{
			return endCap != LineCap.Flat;
		}

		/// <summary>
		/// Creates a copy of this cap that belongs to no stroke.
		/// </summary>
		public CustomCap Clone()
		{
			CustomCap clone = (CustomCap)MemberwiseClone();
			clone.owner = null;
			return clone;
		}

		/// <summary>
		/// Determines whether the specified cap is of the same kind and has the same settings.
		/// </summary>
		public virtual bool Equivalent(CustomCap cap)
		{
			return cap != null && cap.GetType() == GetType() &&
				cap.widthScale == widthScale && cap.strokeJoin == strokeJoin &&
				cap.startCap == startCap && cap.endCap == endCap;
		}

		/// <summary>
		/// Creates the GDI+ cap described by this instance. The caller disposes it.
		/// </summary>
		public CustomLineCap ToCustomLineCap()
		{
			CustomLineCap cap = CreateLineCap();
			cap.WidthScale = widthScale;
			cap.StrokeJoin = strokeJoin;
			cap.SetStrokeCaps(startCap, endCap);
			return cap;
		}

		/// <summary>
		/// Creates the GDI+ cap with the settings of the derived class; the base settings are
		/// applied afterwards by <see cref="ToCustomLineCap"/>.
		/// </summary>
		internal abstract CustomLineCap CreateLineCap();

		internal Stroke GetOwner()
		{
			return owner;
		}

		internal void SetOwner(Stroke owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Reports a change of any setting to the owning stroke.
		/// </summary>
		internal void OnChanged()
		{
			if (owner != null)
				owner.InvalidateStyle();
		}
	}
}
