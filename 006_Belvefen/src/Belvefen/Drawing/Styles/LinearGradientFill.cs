namespace Belvefen.Drawing.Styles
{
	using System;
	using System.Drawing;
	using Belvefen.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;

	/// <summary>
	/// Represents a linear gradient fill style.
	/// </summary>
	[Serializable]
	[TypeConverterAttribute(typeof(Belvefen.Drawing.Styles.Design.LinearGradientFillConverter))]
	public sealed class LinearGradientFill : Belvefen.Drawing.Styles.GradientFill
	{
		/// <summary>
		/// Contains the default property value of <see cref="Bounds"/>: (0, 0, 1, 1).
		/// </summary>
		public static readonly FRectangle DefaultBounds = new FRectangle(0, 0, 1, 1);

		/// <summary>
		/// Shared by every instance and reused across calls; GetSourceBounds resets it after each
		/// use so the next shape starts from an empty path.
		/// </summary>
		static GraphicsPath flattenPath = new GraphicsPath();

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearGradientFill"/> class as a copy of another fill.
		/// </summary>
		/// <param name="fill">the fill to copy</param>
		internal LinearGradientFill(LinearGradientFill fill) : base(fill)
		{
			// Defaults come first, and then only the properties set on the source are copied, so
			// values left unset there stay unset here.
			SetDefaults();
			if(fill.BlendFocusIsSet)
				BlendFocus = fill.BlendFocus;
			if(fill.WrapModeIsSet)
				WrapMode = fill.WrapMode;
			// The point setters switch this copy into point mode themselves, so Bounds is assigned
			// only in the other branch.
			if(fill.DefinedByPoints)
			{
				StartPoint = fill.StartPoint;
				EndPoint = fill.EndPoint;
			}
			else
			{
				if(fill.AngleIsSet)
					Angle = fill.Angle;
				Bounds = fill.Bounds;
			}
			// AngleType is written straight into the bits last, because the setters above do not
			// touch those bits and the copy must match the source exactly.
			SetAngleType(fill.AngleType);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearGradientFill"/> class.
		/// </summary>
		public LinearGradientFill()
		{
			SetDefaults();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearGradientFill"/> class.
		/// </summary>
		/// <param name="gradientType">the GradientType property of the new fill</param>
		public LinearGradientFill(GradientType gradientType) : base(gradientType)
		{
			SetDefaults();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearGradientFill"/> class.
		/// </summary>
		/// <param name="x">the x component of the <see cref="Bounds"/> property of the new fill</param>
		/// <param name="y">the y component of the <see cref="Bounds"/> property of the new fill</param>
		/// <param name="width">the width component of the <see cref="Bounds"/> property of the new fill</param>
		/// <param name="height">the height component of the <see cref="Bounds"/> property of the new fill</param>
		/// <param name="coordinateType">the CoordinateType property of the new fill</param>
		/// <param name="gradientType">the GradientType property of the new fill</param>
		public LinearGradientFill(float x, float y, float width, float height, FillCoordinateType coordinateType, GradientType gradientType) : this(new FRectangle(x, y, width, height), coordinateType, gradientType)
		{
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		[ System.Obsolete("Obsolete; use constructors taking a FillCoordinateType instead. If this warning appears in generated code, you can eliminate it by regenerating the code.") ]
		public LinearGradientFill(float x, float y, float width, float height, FillBoundsType boundsType, GradientType gradientType) : this(x, y, width, height, (FillCoordinateType)boundsType, gradientType)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearGradientFill"/> class.
		/// </summary>
		/// <param name="bounds">a <see cref="FRectangle"/> specifying the OR relative bounds of the fill, i.e. the gradient gets stretched to fit the area. either the relative OR the absolute bounds must be greater than zero, e.g.<br/>CoordinateType = Absolute, Bounds = new FRectangle(0, 0, 10, 300)<br/>is ok, while<br/>CoordinateType = RelativeToNode, Bounds = new FRectangle(0, 0, 0, 1000)<br/>isn't.</param>
		/// <param name="coordinateType">the CoordinateType property of the new fill</param>
		/// <param name="gradientType">the GradientType property of the new fill</param>
		public LinearGradientFill(FRectangle bounds, FillCoordinateType coordinateType, GradientType gradientType) : base(coordinateType, gradientType)
		{
			// An area with both sides zero would give a gradient with no extent; one zero side is
			// allowed because CreateBrush replaces a zero width or height with a non-zero value.
			Check.Argument(bounds.Width > 0 || bounds.Height > 0, "bounds", "Either the width or the height must be greater than 0.");
			SetDefaults();
			// The field is set directly so that DefinedByPoints stays false and no change
			// notification is raised while the object is being built.
			this.bounds = bounds;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearGradientFill"/> class.
		/// </summary>
		/// <param name="bounds">a <see cref="FRectangle"/> specifying the OR relative bounds of the fill, i.e. the gradient gets stretched to fit the area. either the relative OR the absolute bounds must be greater than zero, e.g.<br/>CoordinateType = Absolute, Bounds = new FRectangle(0, 0, 10, 300)<br/>is ok, while<br/>CoordinateType = RelativeToNode, Bounds = new FRectangle(0, 0, 0, 1000)<br/>isn't.</param>
		/// <param name="coordinateType">the CoordinateType property of the new fill</param>
		/// <param name="startColor">the StartColor property of the new fill</param>
		/// <param name="endColor">the EndColor property of the new fill</param>
		LinearGradientFill(Belvefen.Drawing.FRectangle bounds, Belvefen.Drawing.Styles.FillCoordinateType coordinateType, Color startColor, Color endColor) : this(bounds, coordinateType, GradientType.TwoColor)
		{
			StartColor = startColor;
			EndColor = endColor;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearGradientFill"/> class.
		/// </summary>
		/// <param name="bounds">a <see cref="FRectangle"/> specifying the OR relative bounds of the fill, i.e. the gradient gets stretched to fit the area. either the relative OR the absolute bounds must be greater than zero, e.g.<br/>CoordinateType = Absolute, Bounds = new FRectangle(0, 0, 10, 300)<br/>is ok, while<br/>CoordinateType = RelativeToNode, Bounds = new FRectangle(0, 0, 0, 1000)<br/>isn't.</param>
		/// <param name="coordinateType">the CoordinateType property of the new fill</param>
		/// <param name="startColor">the StartColor property of the new fill</param>
		/// <param name="endColor">the EndColor property of the new fill</param>
		/// <param name="orientation">a <see cref="LinearGradientMode"/> constant clipping the Angle property to one that can be represented by LinearGradientMode, e.g. LinearGradientMode.Horizontal sets the Angle to 0</param>
		public LinearGradientFill(Belvefen.Drawing.FRectangle bounds, Belvefen.Drawing.Styles.FillCoordinateType coordinateType, System.Drawing.Color startColor, System.Drawing.Color endColor, System.Drawing.Drawing2D.LinearGradientMode orientation) : this(bounds, coordinateType, startColor, endColor)
		{
			// Any other LinearGradientMode value leaves the default angle of 0.
			switch(orientation)
			{
				case System.Drawing.Drawing2D.LinearGradientMode.Horizontal:
					Angle = 0;
					break;
				case System.Drawing.Drawing2D.LinearGradientMode.Vertical:
					Angle = 90;
					break;
				case System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal:
					Angle = 45;
					break;
				case System.Drawing.Drawing2D.LinearGradientMode.BackwardDiagonal:
					Angle = 135;
					break;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearGradientFill"/> class.
		/// </summary>
		/// <param name="bounds">a <see cref="FRectangle"/> specifying the OR relative bounds of the fill, i.e. the gradient gets stretched to fit the area. either the relative OR the absolute bounds must be greater than zero, e.g.<br/>CoordinateType = Absolute, Bounds = new FRectangle(0, 0, 10, 300)<br/>is ok, while<br/>CoordinateType = RelativeToNode, Bounds = new FRectangle(0, 0, 0, 1000)<br/>isn't.</param>
		/// <param name="coordinateType">the CoordinateType property of the new fill</param>
		/// <param name="startColor">the StartColor property of the new fill</param>
		/// <param name="endColor">the EndColor property of the new fill</param>
		/// <param name="angle">the Angle property of the new fill</param>
		/// <param name="angleType">the AngleType property of the new fill</param>
		public LinearGradientFill(Belvefen.Drawing.FRectangle bounds, Belvefen.Drawing.Styles.FillCoordinateType coordinateType, System.Drawing.Color startColor, System.Drawing.Color endColor, float angle, GradientAngleType angleType) : this(bounds, coordinateType, startColor, endColor)
		{
			Angle = angle;
			AngleType = angleType;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearGradientFill"/> class.
		/// </summary>
		/// <param name="bounds">a <see cref="FRectangle"/> specifying the OR relative bounds of the fill, i.e. the gradient gets stretched to fit the area. either the relative OR the absolute bounds must be greater than zero, e.g.<br/>CoordinateType = Absolute, Bounds = new FRectangle(0, 0, 10, 300)<br/>is ok, while<br/>CoordinateType = RelativeToNode, Bounds = new FRectangle(0, 0, 0, 1000)<br/>isn't.</param>
		/// <param name="coordinateType">the CoordinateType property of the new fill</param>
		/// <param name="startColor">the StartColor property of the new fill</param>
		/// <param name="endColor">the EndColor property of the new fill</param>
		/// <param name="angle">the Angle property of the new fill</param>
		/// <param name="angleType">the AngleType property of the new fill</param>
		/// <param name="blendFactors">a collection of BlendFactors to be added to the BlendFactors collection. the BlendFactors collection will define a series of transitions (up to 128)</param>
		public LinearGradientFill(Belvefen.Drawing.FRectangle bounds, Belvefen.Drawing.Styles.FillCoordinateType coordinateType, System.Drawing.Color startColor, System.Drawing.Color endColor, float angle, GradientAngleType angleType, params BlendFactor[] blendFactors) : this(bounds, coordinateType, startColor, endColor, angle, angleType)
		{
			BlendFactors.AddRange(blendFactors);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearGradientFill"/> class.
		/// </summary>
		/// <param name="bounds">a <see cref="FRectangle"/> specifying the OR relative bounds of the fill, i.e. the gradient gets stretched to fit the area. either the relative OR the absolute bounds must be greater than zero, e.g.<br/>CoordinateType = Absolute, Bounds = new FRectangle(0, 0, 10, 300)<br/>is ok, while<br/>CoordinateType = RelativeToNode, Bounds = new FRectangle(0, 0, 0, 1000)<br/>isn't.</param>
		/// <param name="coordinateType">the CoordinateType property of the new fill</param>
		/// <param name="angle">the Angle property of the new fill</param>
		/// <param name="angleType">the AngleType property of the new fill</param>
		/// <param name="gradientColors">a collection of GradientColors to be added to the GradientColors collection. the GradientColors collection will define a series of transitions (up to 128)</param>
		public LinearGradientFill(Belvefen.Drawing.FRectangle bounds, Belvefen.Drawing.Styles.FillCoordinateType coordinateType, float angle, GradientAngleType angleType, params GradientColor[] gradientColors) : this(bounds, coordinateType, GradientType.MultipleColor)
		{
			Angle = angle;
			AngleType = angleType;
			GradientColors.AddRange(gradientColors);
		}
	
		/// <summary>
		/// Initializes a new instance of the <see cref="LinearGradientFill"/> class.
		/// </summary>
		/// <param name="startOpacity">the StartOpacity property of the new color fill</param>
		/// <param name="endOpacity">the EndOpacity property of the new color fill</param>
		public LinearGradientFill(float startOpacity, float endOpacity) : this()
		{
			StartOpacity = startOpacity;
			EndOpacity = endOpacity;
		}

		/// <summary>
		/// Creates an instance of <see cref="LinearGradientFill"/> by defining the start and the end points of the gradient transition.
		/// </summary>
		/// <param name="startPoint">a <see cref="Vector"/> specifying the start point of the fill</param>
		/// <param name="endPoint">a <see cref="Vector"/> specifying the end point of the fill</param>
		/// <param name="coordinateType">the CoordinateType property of the new fill</param>
		/// <param name="gradientType">the GradientType property of the new fill</param>
		public LinearGradientFill(Belvefen.Drawing.Vector startPoint, Belvefen.Drawing.Vector endPoint, Belvefen.Drawing.Styles.FillCoordinateType coordinateType, GradientType gradientType) : base(coordinateType, gradientType)
		{
			// Two equal points have no direction, so no angle could be derived from them.
			Check.Argument(startPoint != endPoint, "startPoint and endPoint", "The startPoint and the endPoint arguments cannot be equal.");
			SetDefaults();
			StartPoint = startPoint;
			EndPoint = endPoint;
		}

		/// <summary>
		/// Returns the bounds the gradient points are relative to; a 100 by 100 square if none are available.
		/// </summary>
		static FRectangle GetRelativeToBounds(DrawContext dc, BoundsSource relativeTo, bool scaledByWorldMatrix)
		{
			// The fallback square is used when there is no draw context, no current element, or an
			// explicit rectangle with a zero side.
			switch(relativeTo)
			{
				case BoundsSource.ElementStroke:
				case BoundsSource.ElementFill:
				case BoundsSource.TextStroke:
				case BoundsSource.Text:
					if(dc != null && dc.GetCurrentLeaf() != null)
						return GetSourceBounds(dc, relativeTo, scaledByWorldMatrix);
					break;
				case BoundsSource.Explicit:
					// Set by ToBrush just before it calls CreateBrush.
					if(staticRelativeToBounds.Width != 0 && staticRelativeToBounds.Height != 0)
						return staticRelativeToBounds;
					break;
			}

			return new FRectangle(0, 0, 100, 100);
		}

		/// <summary>
		/// Returns the bounds of the current element or text taken from the draw context, optionally in device coordinates.
		/// </summary>
		static FRectangle GetSourceBounds(DrawContext dc, BoundsSource source, bool scaledByWorldMatrix)
		{
			switch(source)
			{
				case BoundsSource.ElementStroke:
					if(scaledByWorldMatrix)
						return dc.WorldToDeviceMatrix.TransformRectangle(dc.GetElementStrokeBounds());
					return dc.GetElementStrokeBounds();
				case BoundsSource.TextStroke:
					if(scaledByWorldMatrix)
						return dc.WorldToDeviceMatrix.TransformRectangle(dc.GetTextStrokeBounds());
					return dc.GetTextStrokeBounds();
				case BoundsSource.Text:
					if(scaledByWorldMatrix)
						return dc.WorldToDeviceMatrix.TransformRectangle(dc.GetDrawTextBounds());
					return dc.GetDrawTextBounds();
			}

			// Reached for ElementFill and for any other source not handled above.
			if(scaledByWorldMatrix)
			{
				Shape shape = dc.GetCurrentLeaf() as Shape;
				if(shape != null)
				{
					// For a shape, the bounds of the path flattened through the device matrix fit
					// the rotated or skewed outline more tightly than the transformed bounding box
					// of the fill bounds would.
					shape.AddToGraphicsPath(flattenPath);
					flattenPath.Flatten(dc.WorldToDeviceSystemMatrix);
					FRectangle pathBounds = (FRectangle)flattenPath.GetBounds();
					// The path is static and shared, so it must be emptied before the next caller
					// adds to it.
					flattenPath.Reset();
					return pathBounds;
				}
				return dc.WorldToDeviceMatrix.TransformRectangle(dc.GetElementFillBounds());
			}
			return dc.GetElementFillBounds();
		}

		/// <summary>
		/// Called by the constructors to set the default values.
		/// </summary>
		void SetDefaults()
		{
			// Fields are written directly so that constructors raise no change notifications and
			// mark no property as set.
			bounds = DefaultBounds;
			// the default angle will be 0
			angle = 0;
			blendFocus = 0.5f;
			SetAngleType(GradientAngleType.ScaledByBounds);
			SetWrapModeBits(WrapMode.TileFlipXY);
		}

		/// <summary>
		/// Returns the default value of the blendFocus field.
		/// </summary>
		internal override float GetDefaultBlendFocus()
		{
			return 0.5f;
		}

		/// <summary>
		/// In point mode this one rectangle holds both points: Location is StartPoint, and Width
		/// and Height hold the X and Y of EndPoint rather than a size.
		/// </summary>
		FRectangle bounds;

		/// <summary>
		/// Gets/Sets the bounds of the gradient.
		/// </summary>
		/// <exclude/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FRectangle Bounds
		{
			get
			{
				// In point mode the result is the start point plus the end point stored as a size,
				// not a real area.
				if(DefinedByPoints)
					return new FRectangle(bounds.Location, new Vector(bounds.Width, bounds.Height));
				else
					return bounds;
			}
			set
			{
				// When the fill is in point mode, assigning the same rectangle still goes through,
				// so that bounds mode is switched back on.
				if(value == bounds && !DefinedByPoints)	return;
				bounds = value;
				// Assigning Bounds always leaves point mode.
				SetDefinedByPoints(false);
				NotifyChildChanged(ChangeKind.Value);
			}
		}

		/// <summary>
		/// Returns a bool indicating whether the Bounds property is different from its default value.
		/// </summary>
		internal bool ShouldSerializeBounds()
		{
			// In point mode the field holds points, so it is never written out as bounds.
			return bounds != DefaultBounds && !DefinedByPoints;
		}


		/// <exclude/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ System.Obsolete("Obsolete; use CoordinateType instead. If this warning appears in generated code, you can eliminate it by regenerating the code.") ]
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public FillBoundsType BoundsType
		{
			get { return (FillBoundsType)CoordinateType; }
			set { CoordinateType = (FillCoordinateType)value; }
		}


		/// <summary>
		/// Gets/Sets the start point of the gradient. 
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Vector StartPoint
		{
			get
			{
				return bounds.Location;
			}
			set
			{
				// Even an unchanged value switches the fill into point mode when it is still in
				// bounds mode.
				if(value == bounds.Location && DefinedByPoints) return;
				bounds.Location = value;
				SetDefinedByPoints(true);
				// The angle is derived from the points; only the field changes, so AngleIsSet is
				// unaffected and stays false in point mode.
				SetAngleFromPoints();
				NotifyChildChanged(ChangeKind.Value);
			}
		}

		/// <summary>
		/// Gets/Sets the end point of the gradient. If the gradient is linear this refers to the end point of the unit gradient. 
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Vector EndPoint
		{
			// In bounds mode the end point is the bottom-right corner, so the first assignment of
			// EndPoint switches to point mode with this corner as the end.
			get
			{
				if(DefinedByPoints)
					return new Vector(bounds.Width, bounds.Height);
				else
					return bounds.RightBottom;
			}
			set
			{
				if(value == EndPoint && DefinedByPoints) return;
				// Width and Height store the end point's coordinates, not a size; see the bounds
				// field.
				bounds.Width = value.X;
				bounds.Height = value.Y;
				SetDefinedByPoints(true);
				SetAngleFromPoints();
				NotifyChildChanged(ChangeKind.Value);
			}
		}

		/// <summary>
		/// Sets angle to reflect the orientation of the start and end points.
		/// </summary>
		void SetAngleFromPoints()
		{
			// Example: start (0, 0) and end (3, 4) give the direction vector (3, 4), and the angle
			// is that vector's angle in degrees.
			Vector unitOrientation = EndPoint - bounds.Location;
			angle = (float)unitOrientation.DegreeAngle;
		}

		/// <summary>
		/// Gets a bool indicating whether the gradient gets its location from the StartPoint and EndPoint properties, otherwise it uses the Bounds property.
		/// </summary>
		/// <exclude/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DefinedByPoints
		{
			// Bit 64 of bits marks point mode; bits 4 and 5 (mask 48) hold AngleType.
			get { return ( bits & 64 ) != 0; }
		}

		/// <summary>
		/// Sets whether the gradient gets its location from the StartPoint and EndPoint properties, otherwise it uses the Bounds property.
		/// </summary>
		/// <param name="definedByPoints"></param>
		void SetDefinedByPoints(bool definedByPoints)
		{
			SetBit(64, definedByPoints);
		}

		float angle;

		/// <summary>
		/// Contains the gradient orientation in degrees. Angle 0 (default) sets the gradient going from left to right.
		/// </summary>
		public float Angle
		{
			get { return angle; }
			set
			{
				bool modified = false;
				if(value != angle)
				{
					angle = value;
					modified = true;
					// In point mode the end point moves so that its distance from the start stays
					// the same and it points along the new angle. Example: start (0, 0) and end
					// (3, 4) have length 5, so the new end is a vector of length 5 along X rotated
					// by the angle.
					if(DefinedByPoints)
					{
						Vector startToEnd = EndPoint - StartPoint;
						startToEnd = new Vector((float)startToEnd.Length, 0).Rotate(angle);
						// The EndPoint setter then recomputes angle from the points, so the field
						// agrees with the new end point.
						EndPoint = StartPoint + startToEnd;
					}
				}

				// SetFlag sets the Angle flag either way, and notifies when the value or the flag changed.
				SetFlag(SetFlags.Angle, modified);
			}
		}

		/// <summary>
		/// Returns a bool indicating whether the Angle property is set.
		/// </summary>
		internal bool ShouldSerializeAngle() { return AngleIsSet; }

		/// <exclude/>
		public bool AngleIsSet
		{
			get
			{
				// In point mode the angle is always derived from the points, so it never counts as
				// set.
				return !DefinedByPoints && IsFlagSet(SetFlags.Angle);
			}
		}

		/// <exclude/>
		public void ResetAngle()
		{
			Reset(SetFlags.Angle);
		}

		/// <summary>
		/// Gets/Sets the AngleType property reflecting how the Angle is calculated.
		/// </summary>
		public GradientAngleType AngleType
		{
			get
			{
				// AngleType takes bits 4 and 5 of bits; e.g. a stored value of 32 reads as 2.
				return (GradientAngleType)((bits & 48) >> 4);
			}
			set
			{
				if(value == AngleType) return;
				SetAngleType(value);
				NotifyChildChanged(ChangeKind.Value);
			}
		}

		void SetAngleType(GradientAngleType angleType)
		{
			// Only bits 4 and 5 are replaced; the point-mode bit and any other bits are kept.
			bits = (byte)(bits & ~48 | (((int)angleType) << 4 & 48));
		}

		internal bool ShouldSerializeAngleType() 
		{ 
			// ScaledByBounds is the default. In point mode, Normal also needs no serialization.
			return (AngleIsSet && AngleType != GradientAngleType.ScaledByBounds) ||
				(DefinedByPoints && AngleType != GradientAngleType.ScaledByBounds && AngleType != GradientAngleType.Normal);
		}

		void ResetAngleType()
		{
			AngleType = GradientAngleType.ScaledByBounds;
		}

		/// <exclude/>
		[ System.Obsolete("Obsolete; use BlendFocus instead.") ]
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float Focus 
		{
			get { return BlendFocus; } 
			set { BlendFocus = value; }
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		[ System.Obsolete("Obsolete; use BlendFocusIsSet instead.") ]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool FocusIsSet { 
			get { return BlendFocusIsSet; }
		}

		/// <exclude/>
		[ System.Obsolete("Obsolete; use ResetBlendFocus instead.") ]
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public void ResetFocus()	{ ResetBlendFocus(); }

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		[ System.Obsolete("Obsolete; use BlendFocusScale instead.") ]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float FocusScale 
		{
			get { return BlendFocusScale; }
			set { BlendFocusScale = value; }
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		[ System.Obsolete("Obsolete; use BlendFocusScaleIsSet instead.") ]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool FocusScaleIsSet{ 
			get { return BlendFocusScaleIsSet; }
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		[ System.Obsolete("Obsolete; use ResetBlendFocusScale instead.") ]
		public void ResetFocusScale() { ResetBlendFocusScale(); }

		/// <exclude/>
		public override System.Drawing.Drawing2D.WrapMode WrapMode
		{
			get { return base.WrapMode; }
			set
			{
				// Clamp is refused because GDI+ linear gradient brushes do not accept it.
				Check.Argument(value != WrapMode.Clamp, "value", "WrapMode can be set to any value except Clamp.");
				base.WrapMode = value;
			}
		}

		/// <summary>
		/// Returns a bool indicating whether the WrapMode property is different from its default value.
		/// </summary>
		internal new bool ShouldSerializeWrapMode() { return base.ShouldSerializeWrapMode(); }

		/// <exclude/>
		public override bool IsDefault
		{
			get
			{
				// A fill in point mode, with non-default bounds or with a set angle never counts
				// as default.
				return base.IsDefault && !DefinedByPoints && bounds == DefaultBounds && !AngleIsSet;
			}
		}

		/// <exclude/>
		internal override System.Drawing.Drawing2D.PenType GetPenType()
		{
			return System.Drawing.Drawing2D.PenType.LinearGradient;
		}

		/// <exclude/>
		public override Appearance Clone()
		{
			return new LinearGradientFill(this);
		}

		/// <exclude/>
		internal override Fill ResolveFill(Fill secondFill, DrawContextBase drawContext)
		{
			// A default fill adds nothing, so the second fill is taken as it is.
			if(IsDefault)	return (Fill)secondFill.Clone();

			LinearGradientFill second = secondFill as LinearGradientFill;
			// The second fill cannot contribute when it is a different kind of fill, so only this
			// fill is copied.
			if(second == null)	return new LinearGradientFill(this);

			LinearGradientFill interpolated = new LinearGradientFill();
			
			// Position and angle come from this fill; the angle of the second fill is used only
			// when this fill has none of its own.
			if(DefinedByPoints)
			{
				interpolated.StartPoint = StartPoint;
				interpolated.EndPoint = EndPoint;
				interpolated.AngleType = AngleType;
			}
			else
			{
				interpolated.Bounds = Bounds;
				if(AngleIsSet)
				{
					interpolated.Angle = Angle;
					interpolated.AngleType = AngleType;
				}
				else if(second.AngleIsSet)
				{
					interpolated.Angle = second.Angle;
					interpolated.AngleType = second.AngleType;
				}
			}

			// MergeInto is called after position and angle are set on the result.
			MergeInto(second, interpolated);

			return interpolated;
		}

		/// <exclude/>
		public override void Intersect(Appearance appearance)
		{
			LinearGradientFill intersect = appearance as LinearGradientFill;
			if(intersect == null)	{ Reset(); return; }

			base.Intersect(appearance);

			// Properties that differ between the two fills fall back to neutral values, so the
			// result keeps only what both fills share.
			if(DefinedByPoints != intersect.DefinedByPoints) // if one is defined by points and the other one by bounds
				Bounds = DefaultBounds;
			else if(DefinedByPoints)
			{
				if(StartPoint != intersect.StartPoint || EndPoint != intersect.EndPoint)
				{
					// In point mode the neutral value is a vertical unit gradient from (0, 0) to
					// (0, 1).
					StartPoint = new Vector(0, 0);
					EndPoint = new Vector(0, 1);
				}
			}
			else if(!DefinedByPoints)
			{
				if(Bounds != intersect.Bounds)
					Bounds = DefaultBounds;				
			}

			// The angle survives only when both fills set it to the same value with the same
			// AngleType.
			if(!AngleIsSet || !intersect.AngleIsSet || Angle != intersect.Angle || AngleType != intersect.AngleType)
			{
				ResetAngle();
				ResetAngleType();
			}
		}

		/// <summary>
		/// Resets all properties of this fill to their default values.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			// Assigning Bounds also leaves point mode.
			Bounds = DefaultBounds;
			ResetAngle();
			ResetAngleType();
		}

		/// <exclude/>
		public override bool Equivalent(Fill fill)
		{
			LinearGradientFill compareWith = fill as LinearGradientFill;
			if(compareWith == null || !base.Equivalent(fill))	return false;

			// The points are compared when the other fill is in point mode and the bounds when it
			// is not; DefinedByPoints itself is not compared.
			if(compareWith.DefinedByPoints)
			{
				if(compareWith.StartPoint != StartPoint || compareWith.EndPoint != EndPoint)
					return false;
			}
			if(!compareWith.DefinedByPoints)
			{
				if(compareWith.Bounds != Bounds)
					return false;
			}

			if(compareWith.AngleIsSet != AngleIsSet)	return false;
			if(AngleIsSet)
			{
				if(compareWith.Angle != Angle || compareWith.AngleType != AngleType)	return false;
			}

			// In point mode AngleIsSet is false on this fill, so AngleType is compared here
			// instead.
			if(DefinedByPoints)
			{
				if(compareWith.AngleType != AngleType)	return false;
			}
			return true;
		}

		/// <summary>
		/// Written only by ToBrush and kept until its next call; used as the reference area when
		/// there is no draw context.
		/// </summary>
		static FRectangle staticRelativeToBounds;

		/// <exclude/>
		internal override bool IsParentOwned()
		{
			// Relative coordinates depend on the owning element's bounds.
			return CoordinateType == FillCoordinateType.Relative;
		}

		/// <summary>
		/// Creates a <see cref="Brush"/> from this <see cref="Fill"/> and sizes it to fit the supplied rectangle.
		/// </summary>
		/// <param name="rectangle">
		/// a <see cref="FRectangle"/> that gives the bounds to fit in the region defined by the fill.</param>
		/// <returns>
		/// a new <see cref="Brush"/> object
		/// </returns>
		public override Brush ToBrush(FRectangle rectangle)
		{
			// Passes the rectangle to CreateBrush through the static field, since CreateBrush gets
			// no draw context here.
			staticRelativeToBounds = rectangle;
			bool shared;

			// The brush is never shared, so it is returned as it is.
			return CreateBrush(null, BoundsSource.Explicit, out shared);
		}

		/// <exclude/>
		internal override Brush CreateBrush(DrawContext dc, BoundsSource relativeTo, out bool shared)
		{
			shared = false;

			float startAngle = Angle;
			GradientAngleType angleType = AngleType;
			// Global angle types build the brush in device space; this needs a draw context, so
			// without one they are treated like the other types.
			bool scaledByWorldMatrix = (angleType == GradientAngleType.Global || angleType == GradientAngleType.GlobalScaledByBounds) && dc != null;

			LinearGradientBrush linearGradientBrush;
			if(DefinedByPoints)
			{
				Vector startPoint = StartPoint;
				Vector unitEndPoint = EndPoint;
				if(CoordinateType == FillCoordinateType.Relative)
				{
					FRectangle bounds = GetRelativeToBounds(dc, relativeTo, scaledByWorldMatrix);
					// GDI+ cannot build a gradient between identical points, so a short horizontal
					// step is used instead.
					if(startPoint == unitEndPoint)
						unitEndPoint = startPoint + new Vector(0.5f, 0);
					// The brush is built in unit space from the origin to (end - start), then
					// scaled by the bounds size and moved to the scaled start point. Example:
					// bounds (10, 20, 200, 100), start (0.5, 0) and end (1, 1) give the unit
					// vector (0.5, 1), which becomes (100, 100) from the point (110, 20).
					unitEndPoint = unitEndPoint - startPoint;

					linearGradientBrush = new LinearGradientBrush(Vector.Empty, unitEndPoint, StartColor, EndColor);

					// Append order matters: scaling must come before the translation, or the
					// offset would be scaled as well.
					linearGradientBrush.ScaleTransform(bounds.Width, bounds.Height, MatrixOrder.Append);
					startPoint = bounds.Location + new Scaling(StartPoint) * bounds.Size;
					linearGradientBrush.TranslateTransform(startPoint.X, startPoint.Y, MatrixOrder.Append);
				}
				else
				{
					if(scaledByWorldMatrix)
					{
						FMatrix matrix = dc.WorldToDeviceMatrix;
						startPoint = matrix.TransformPoint(startPoint);
						unitEndPoint = matrix.TransformPoint(unitEndPoint);

						// Only the length is taken from the transformed points; the direction
						// comes from Angle, so a skewing world matrix does not tilt the gradient.
						unitEndPoint = startPoint + (unitEndPoint - startPoint).Length*new Vector(1, 0).Rotate(startAngle);
					}

					// Identical points would not give a valid brush, so a 100-unit horizontal span
					// is used instead.
					if(startPoint == unitEndPoint)
						unitEndPoint = startPoint + new Vector(100f, 0);
					linearGradientBrush = new LinearGradientBrush(startPoint, unitEndPoint, StartColor, EndColor);
				}
			}
			else
			{
				FRectangle bounds;
				if(CoordinateType == FillCoordinateType.Relative)
				{
					bounds = GetAbsoluteBounds(dc, relativeTo, scaledByWorldMatrix);

					// GDI+ does not accept an empty rectangle. With a draw context, a zero side
					// becomes the world scale, which keeps it to about one device unit.
					if(bounds.Width == 0) bounds.Width = dc == null ? 1 : dc.GetWorldScale();
					if(bounds.Height == 0) bounds.Height = dc == null ? 1 : dc.GetWorldScale();
				}
				else
				{
					bounds = Bounds;
					if(scaledByWorldMatrix)
					{
						bounds = dc.WorldToDeviceMatrix.TransformRectangle(Bounds);
					}

					if(bounds.Width == 0)	bounds.Width = 1;
					if(bounds.Height == 0)	bounds.Height = 1;
				}

				bool scaleAngle = angleType == GradientAngleType.ScaledByBounds || angleType == GradientAngleType.GlobalScaledByBounds;

				// scaleAngle makes GDI+ stretch the angle with the rectangle's aspect ratio.
				linearGradientBrush = new LinearGradientBrush(bounds, StartColor, EndColor, startAngle, scaleAngle);
			}

			if(scaledByWorldMatrix)
			{
				// The brush was built in device coordinates. The inverse world-to-device matrix
				// brings it back to world space, because the graphics transform is applied again
				// when drawing. The matrix is cloned so that inverting it leaves the context's own
				// matrix untouched.
				Matrix baseTransform = dc.WorldToDeviceSystemMatrix.Clone();
				try
				{
					baseTransform.Invert();
					linearGradientBrush.MultiplyTransform(baseTransform, MatrixOrder.Append);
				}
				finally
				{
					if(baseTransform != null) ((System.IDisposable)baseTransform).Dispose();
				}
			}

			if(GammaCorrection)
				linearGradientBrush.GammaCorrection = GammaCorrection;

			// GDI+ brushes already default to Tile, so the property is written only for other
			// modes.
			if(WrapMode != WrapMode.Tile)
				linearGradientBrush.WrapMode = WrapMode;

			switch(GradientType)
			{
				case GradientType.TwoColor:
					// Blend factors are applied only when some are defined; otherwise the brush
					// keeps its plain two-colour blend.
					if(ShouldSerializeBlendFactors())	linearGradientBrush.Blend = BlendFactors.ToBlend();
					break;
				case GradientType.TwoColorBell:
					linearGradientBrush.SetSigmaBellShape(BlendFocus, BlendFocusScale);
					break;
				case GradientType.TwoColorTriangular:
					linearGradientBrush.SetBlendTriangularShape(BlendFocus, BlendFocusScale);
					break;
				case GradientType.MultipleColor:
					// With no gradient colours the brush keeps only StartColor and EndColor.
					if(ShouldSerializeGradientColors())
						linearGradientBrush.InterpolationColors = GradientColors.ToColorBlend();
					break;
			}

			return linearGradientBrush;
		}

		FRectangle GetAbsoluteBounds(DrawContext dc, BoundsSource relativeTo, bool scaledByWorldMatrix)
		{
			switch(relativeTo)
			{
				case BoundsSource.ElementStroke:
				case BoundsSource.ElementFill:
				case BoundsSource.TextStroke:
				case BoundsSource.Text:
					// Without a draw context the relative bounds are used as if absolute.
					if(dc == null)
						return Bounds;
					FRectangle sourceBounds = GetSourceBounds(dc, relativeTo, scaledByWorldMatrix);

					// The relative bounds are mapped into the source rectangle, e.g. (0, 0, 1, 1)
					// maps onto the whole element.
					return Bounds.RelativeToAbsoluteRectangle(sourceBounds);
			}

			if(staticRelativeToBounds.Width != 0 && staticRelativeToBounds.Height != 0)
				return Bounds.RelativeToAbsoluteRectangle(staticRelativeToBounds);

			return Bounds;
		}

		/// <exclude/>
		public override void ScaleCoordinates(Belvefen.Drawing.Scaling scaling)
		{
			// Relative coordinates are proportions of the element and do not change with scaling.
			if(CoordinateType == FillCoordinateType.Absolute)
			{
				if(DefinedByPoints)
				{
					StartPoint *= scaling;
					EndPoint *= scaling;
				}
				else
				{
					this.Bounds *= scaling;
				}
			}
		}
	}
}
