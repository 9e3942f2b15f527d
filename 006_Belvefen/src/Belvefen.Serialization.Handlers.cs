/// <summary>
/// Serialization handlers for fill and cap styles save each optional property under a string name,
/// usually only when the object reports a non-default value, and restore it by switching on that
/// same name. They return false for names they do not own, and derived handlers call the base first
/// in both directions, so one handler chain covers a whole class hierarchy. The remaining classes
/// are linked nodes attached to elements. ElementTransform keeps a transformation and a reference
/// point, resolving that point lazily from the element's bounds. BoundedElementTransform adds a
/// mapping from base bounds to displayed bounds, while the other nodes hold a hosted control,
/// defaults, a site with removal handlers, bounds, or keyed delegates. Each Duplicate decides which
/// of this state a copy keeps.
/// </summary>
internal abstract class FillParentSerializer : Belvefen.Serialization.ObjectSerializationHandler
{
    protected FillParentSerializer()
    {
    }

    /// <summary>
    /// Fill is written only when FillIsSet, so an unset fill leaves no entry. The value is written
    /// as a nested object, which RestoreOptionalProperty reads back with ReadObject.
    /// </summary>
    public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object obj)
    {
        Belvefen.Drawing.Styles.FillParent parent = (Belvefen.Drawing.Styles.FillParent)obj;
        if (parent.FillIsSet)
            writer.WriteObject("Fill", parent.Fill);
    }

    /// <summary>
    /// Returns true only for a name this handler consumed. A null or unknown name returns false
    /// without reading from the reader, so a caller or derived handler can try it.
    /// </summary>
    public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object obj, string name)
    {
        Belvefen.Drawing.Styles.FillParent parent = (Belvefen.Drawing.Styles.FillParent)obj;
        if (name == null)
            return false;
        switch (name)
        {
            case "Fill":
                // The stored object is cast to Fill, so an entry holding any other type throws
                // InvalidCastException here.
                parent.Fill = (Belvefen.Drawing.Styles.Fill)reader.ReadObject();
                return true;

            default:
                return false;
        }
    }
}

internal abstract class GradientFillSerializer : Belvefen.Serialization.ObjectSerializationHandler
{
    protected GradientFillSerializer()
    {
    }

    public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object obj)
    {
        // Each enum is written as one byte and read back as one byte, so its values round-trip
        // only while they fit in 0 to 255.
        Belvefen.Drawing.Styles.GradientFill gradient = (Belvefen.Drawing.Styles.GradientFill)obj;
        if (gradient.ShouldSerializeCoordinateType())
            writer.Write("CoordinateType", (byte)gradient.CoordinateType);
        // Angle is the default by this inline check and is never written; a restored object keeps
        // whatever GradientType it started with.
        if (gradient.GradientType != Belvefen.Drawing.Styles.GradientType.Angle)
            writer.Write("GradientType", (byte)gradient.GradientType);
        if (gradient.ShouldSerializeStartColor())
            writer.WriteRGB("StartColor", gradient.StartColor);
        if (gradient.ShouldSerializeEndColor())
            writer.WriteRGB("EndColor", gradient.EndColor);
        if (gradient.ShouldSerializeStartOpacity())
            writer.Write("StartOpacity", gradient.StartOpacity);
        if (gradient.ShouldSerializeEndOpacity())
            writer.Write("EndOpacity", gradient.EndOpacity);
        if (gradient.ShouldSerializeGradientColors())
        {
            // BeginProperty writes only the name, and the collection writes its own value.
            // GradientColors.Restore on the read side must consume exactly what Serialize wrote
            // here.
            writer.BeginProperty("GradientColors");
            gradient.GradientColors.Serialize(writer);
        }
        if (gradient.ShouldSerializeBlendFactors())
        {
            writer.BeginProperty("BlendFactors");
            gradient.BlendFactors.Serialize(writer);
        }
        if (gradient.ShouldSerializeBlendFocus())
            writer.Write("BlendFocus", gradient.BlendFocus);
        if (gradient.ShouldSerializeBlendFocusScale())
            writer.Write("BlendFocusScale", gradient.BlendFocusScale);
        if (gradient.ShouldSerializeGammaCorrection())
            writer.Write("GammaCorrection", gradient.GammaCorrection);
        if (gradient.ShouldSerializeWrapMode())
            writer.Write("WrapMode", (byte)gradient.WrapMode);
    }

    /// <summary>
    /// Each name is matched on its own, so the order of stored entries does not matter to this
    /// handler.
    /// </summary>
    public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object obj, string name)
    {
        Belvefen.Drawing.Styles.GradientFill gradient = (Belvefen.Drawing.Styles.GradientFill)obj;
        if (name == null)
            return false;
        switch (name)
        {
            case "CoordinateType":
                gradient.CoordinateType = (Belvefen.Drawing.Styles.FillCoordinateType)reader.ReadByte();
                return true;
            
            case "GradientType":
                gradient.GradientType = (Belvefen.Drawing.Styles.GradientType)reader.ReadByte();
                return true;
            
            case "StartColor":
                gradient.StartColor = reader.ReadRGB();
                return true;
            
            case "EndColor":
                gradient.EndColor = reader.ReadRGB();
                return true;
            
            case "StartOpacity":
                gradient.StartOpacity = reader.ReadSingle();
                return true;
            
            case "EndOpacity":
                gradient.EndOpacity = reader.ReadSingle();
                return true;
            
            case "GradientColors":
                // The collection is filled in place rather than replaced, so
                // gradient.GradientColors must already exist on the new object.
                gradient.GradientColors.Restore(reader);
                return true;
            
            case "BlendFactors":
                gradient.BlendFactors.Restore(reader);
                return true;
            
            case "BlendFocus":
                gradient.BlendFocus = reader.ReadSingle();
                return true;
            
            case "BlendFocusScale":
                gradient.BlendFocusScale = reader.ReadSingle();
                return true;
            
            case "GammaCorrection":
                gradient.GammaCorrection = reader.ReadBoolean();
                return true;
            
            case "WrapMode":
                gradient.WrapMode = (System.Drawing.Drawing2D.WrapMode)reader.ReadByte();
                return true;
            
            default:
                return false;
        }
    }
}

internal abstract class CustomCapSerializer : Belvefen.Serialization.ObjectSerializationHandler
{
    protected CustomCapSerializer()
    {
    }

    public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object obj)
    {
        // Same pattern as the fills: each cap property is written only when its ShouldSerialize
        // check allows it, and enums go out as single bytes.
        Belvefen.Drawing.Styles.CustomCap cap = (Belvefen.Drawing.Styles.CustomCap)obj;
        if (cap.ShouldSerializeWidthScale())
            writer.Write("WidthScale", cap.WidthScale);
        if (cap.ShouldSerializeStrokeJoin())
            writer.Write("StrokeJoin", (byte)cap.StrokeJoin);
        if (cap.ShouldSerializeStartCap())
            writer.Write("StartCap", (byte)cap.StartCap);
        if (cap.ShouldSerializeEndCap())
            writer.Write("EndCap", (byte)cap.EndCap);
    }

    public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object obj, string name)
    {
        Belvefen.Drawing.Styles.CustomCap cap = (Belvefen.Drawing.Styles.CustomCap)obj;
        if (name == null)
            return false;
        switch (name)
        {
            case "WidthScale":
                cap.WidthScale = reader.ReadSingle();
                return true;
            
            case "StrokeJoin":
                cap.StrokeJoin = (System.Drawing.Drawing2D.LineJoin)reader.ReadByte();
                return true;
            
            case "StartCap":
                cap.StartCap = (System.Drawing.Drawing2D.LineCap)reader.ReadByte();
                return true;
            
            case "EndCap":
                cap.EndCap = (System.Drawing.Drawing2D.LineCap)reader.ReadByte();
                return true;
            
            default:
                return false;
        }
    }
}

/// <summary>
/// Adds unnamed mandatory data (width and height) ahead of the named optional properties that it
/// shares with CustomCapSerializer.
/// </summary>
internal sealed class ArrowCapSerializer : CustomCapSerializer
{
    public ArrowCapSerializer()
    {
    }

    /// <summary>
    /// Width then height are written with no names, and Create reads two singles in that exact
    /// order. Changing one method means changing the other.
    /// </summary>
    public override void SaveMandatoryProperties(Belvefen.Serialization.Writer writer, object obj)
    {
        Belvefen.Drawing.Styles.ArrowCap arrow = (Belvefen.Drawing.Styles.ArrowCap)obj;
        writer.Write(arrow.Width);
        writer.Write(arrow.Height);
    }

    public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object obj)
    {
        // Writes the CustomCap properties first, then the arrow-specific ones.
        base.SaveOptionalProperties(writer, obj);
        Belvefen.Drawing.Styles.ArrowCap arrow = (Belvefen.Drawing.Styles.ArrowCap)obj;
        // Filled is written only when false, so true is treated as the default. A stored entry
        // therefore always restores false.
        if (!arrow.Filled)
            writer.Write("Filled", arrow.Filled);
        if (arrow.ShouldSerializeMiddleInset())
            writer.Write("MiddleInset", arrow.MiddleInset);
    }

    public override object Create(Belvefen.Serialization.Reader reader)
    {
        // Reads the mandatory values in the order SaveMandatoryProperties wrote them: width first,
        // then height.
        float width = reader.ReadSingle();
        float height = reader.ReadSingle();
        return new Belvefen.Drawing.Styles.ArrowCap(width, height);
    }

    public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object obj, string name)
    {
        // The base gets the first chance at each name. For example, "WidthScale" is consumed by
        // CustomCapSerializer and never reaches the switch below.
        if (base.RestoreOptionalProperty(reader, obj, name))
            return true;
        Belvefen.Drawing.Styles.ArrowCap arrow = (Belvefen.Drawing.Styles.ArrowCap)obj;
        if (name == null)
            return false;
        switch (name)
        {
            case "Filled":
                arrow.Filled = reader.ReadBoolean();
                return true;
            
            case "MiddleInset":
                arrow.MiddleInset = reader.ReadSingle();
                return true;
            
            default:
                return false;
        }
    }
}

/// <summary>
/// Holds an element's transformation together with the reference point it is applied about. The
/// reference location is recomputed from the element's Bounds on demand whenever referenceDirty is
/// set.
/// </summary>
internal class ElementTransform : ElementLinkedNode
{
    private Belvefen.Drawing.Transformation transformation;
    private Belvefen.Drawing.TransformationReference reference;
    /// <summary>
    /// True means reference.Location must be resolved from the element's bounds before use. It is
    /// set by both constructors and by GetElement() for non-absolute references.
    /// </summary>
    private bool referenceDirty;

    public ElementTransform()
    {
        this.transformation = Belvefen.Drawing.Transformation.Identity;
        this.reference = Belvefen.Drawing.TransformationReference.Default;
        this.referenceDirty = true;
    }

    public ElementTransform(ElementTransform source)
    {
        // Copies the transformation and reference, but marks the reference dirty, so the copy
        // resolves its location from its own element's bounds on first use.
        this.transformation = source.transformation;
        this.reference = source.reference;
        this.referenceDirty = true;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected internal override int GetKind()
    {
        return 16;
    }

    public virtual bool IsIdentityTransform()
    {
        return this.transformation.IsIdentity;
    }

    public Belvefen.Drawing.Vector GetTranslation()
    {
        return this.transformation.Translation;
    }

    public void SetTranslation(Belvefen.Drawing.Vector translation)
    {
        // Equal values skip both the write and the change notice. Other values go through the
        // virtual ApplyTranslation, which BoundedElementTransform overrides to round scroll
        // offsets.
        if (this.transformation.Translation == translation)
            return;
        this.ApplyTranslation(translation);
    }

    protected virtual void ApplyTranslation(Belvefen.Drawing.Vector translation)
    {
        this.transformation.Translation = translation;
        this.NotifyChange(ChangeKind.Transformation);
    }

    /// <summary>
    /// Writes without NotifyChange, so the caller must raise whatever notice applies;
    /// BoundedElementTransform raises Scrolling after using it.
    /// </summary>
    protected void SetTranslationSilently(Belvefen.Drawing.Vector translation)
    {
        this.transformation.Translation = translation;
    }

    public Belvefen.Drawing.Scaling GetScaling()
    {
        return this.transformation.Scaling;
    }

    public void SetScaling(Belvefen.Drawing.Scaling scaling)
    {
        if (this.transformation.Scaling == scaling)
            return;
        this.transformation.Scaling = scaling;
        this.NotifyChange(ChangeKind.Transformation);
    }

    public float GetShearing()
    {
        return this.transformation.Shearing;
    }

    public void SetShearing(float shearing)
    {
        if (this.transformation.Shearing == shearing)
            return;
        this.transformation.Shearing = shearing;
        this.NotifyChange(ChangeKind.Transformation);
    }

    public float GetRotation()
    {
        return this.transformation.Rotation;
    }

    public void SetRotation(float rotation)
    {
        if (this.transformation.Rotation == rotation)
            return;
        this.transformation.Rotation = rotation;
        this.NotifyChange(ChangeKind.Transformation);
    }

    public Belvefen.Drawing.Transformation GetTransformation()
    {
        return this.transformation;
    }

    public void SetTransformation(Belvefen.Drawing.Transformation value)
    {
        if (this.transformation == value)
            return;
        this.transformation = value;
        this.NotifyChange(ChangeKind.Transformation);
    }

    public Belvefen.Drawing.FMatrix GetMatrix()
    {
        // The identity case returns early without resolving the reference point. Otherwise the
        // matrix is built about GetReferencePoint().
        if (this.transformation.IsIdentity)
            return Belvefen.Drawing.FMatrix.Identity;
        else
            return this.transformation.GetMatrix(this.GetReferencePoint());
    }

    public Belvefen.Drawing.TransformationReference GetReference()
    {
        // Resolves lazily, so reading the reference can touch the element's bounds the first time
        // after it was marked dirty.
        if (this.referenceDirty)
            this.ResolveReference();
        return this.reference;
    }

    public void SetReference(Belvefen.Drawing.TransformationReference value)
    {
        // Returns early when the type is unchanged and either the type is neither Absolute nor
        // Relative, or the location also matches. For example, Relative (0.5,0.5) to Relative
        // (0,0) proceeds, while re-setting a bounds-derived type does nothing.
        if (this.reference.Type == value.Type && (value.Type != Belvefen.Drawing.TransformationReferenceType.Absolute && value.Type != Belvefen.Drawing.TransformationReferenceType.Relative || !(value.Location != this.reference.Location)))
            return;
        // Absolute and Relative carry their own location, taken as given. Every other type keeps
        // only its Type and derives the location from bounds.
        if (value.Type == Belvefen.Drawing.TransformationReferenceType.Relative || value.Type == Belvefen.Drawing.TransformationReferenceType.Absolute)
            this.reference = value;
        else
        {
            this.reference.Type = value.Type;
            // Resolving here also clears referenceDirty, so the new type's location is ready
            // before the notice goes out.
            this.ResolveReference();
        }
        this.NotifyChange(ChangeKind.Transformation);
    }

    public Belvefen.Drawing.Vector GetReferencePoint()
    {
        if (this.referenceDirty)
            this.ResolveReference();
        // A Relative location is a fraction of the element's bounds. For bounds (10, 20, 100×50)
        // and location (0.5, 0.5), the result is (10+50, 20+25) = (60, 45). Other types return the
        // stored location unchanged.
        if (this.reference.Type == Belvefen.Drawing.TransformationReferenceType.Relative)
        {
            // base.GetElement() calls the inherited member that returns the element, not the void
            // GetElement declared on this class.
            Belvefen.Drawing.FRectangle fRectangle = base.GetElement().Bounds;
            return fRectangle.Location + new Belvefen.Drawing.Vector(fRectangle.Width * this.reference.Location.X, fRectangle.Height * this.reference.Location.Y);
        }
        else
            return this.reference.Location;
    }

    private void ResolveReference()
    {
        // Reads the element's Bounds, so it needs the node to be attached to an element.
        this.reference.SetLocationFromBounds(base.GetElement().Bounds);
        this.referenceDirty = false;
    }

    public override LinkedNode Duplicate()
    {
        return new ElementTransform(this);
    }

    /// <summary>
    /// Marks the reference for re-resolution unless it is Absolute, whose location does not depend
    /// on bounds. BoundedElementTransform.SetBounds calls this after its bounds change.
    /// </summary>
    public void GetElement()
    {
        if (this.reference.Type == Belvefen.Drawing.TransformationReferenceType.Absolute)
            return;
        this.referenceDirty = true;
    }

    public bool HasComplexTransform()
    {
        // Returns false while the reference is dirty or Absolute, even if the transformation is
        // scaled, sheared or rotated.
        return !this.referenceDirty && this.reference.Type != Belvefen.Drawing.TransformationReferenceType.Absolute && (this.transformation.IsScaled || this.transformation.IsSheared || this.transformation.IsRotated);
    }

    /// <summary>
    /// Each of these three methods folds a change into the transformation about the current
    /// reference point. Identity or zero input skips both the work and the notice.
    /// </summary>
    public void ApplyMatrix(Belvefen.Drawing.FMatrix matrix)
    {
        if (matrix.IsIdentity)
            return;
        this.transformation.Append(matrix, this.GetReferencePoint());
        this.NotifyChange(ChangeKind.Transformation);
    }

    public void RotateAround(float angle, Belvefen.Drawing.Vector center)
    {
        if (angle == 0f)
            return;
        this.transformation.Rotate(angle, center, this.GetReferencePoint());
        this.NotifyChange(ChangeKind.Transformation);
    }

    public void ScaleAround(Belvefen.Drawing.Scaling scaling, Belvefen.Drawing.Vector center)
    {
        if (scaling.IsIdentity)
            return;
        this.transformation.Scale(scaling, center, this.GetReferencePoint());
        this.NotifyChange(ChangeKind.Transformation);
    }

    protected internal override void Rescale(Belvefen.Drawing.Scaling scaling)
    {
        // Scales the translation and an Absolute reference location. A Relative reference is a
        // fraction of bounds and is left as is, as are rotation, shearing and scaling. A notice is
        // raised every time.
        this.transformation.Translation *= scaling;
        if (this.reference.Type == Belvefen.Drawing.TransformationReferenceType.Absolute)
            this.reference.Location *= scaling;
        this.NotifyChange(ChangeKind.Transformation);
    }

    protected override void Layout(Belvefen.Drawing.DrawContext context)
    {
        // Pushes transform data only for a non-identity transform. Arrange pops under the same
        // test, so the context stack stays balanced only if IsIdentityTransform gives the same
        // answer in both calls.
        if (!this.IsIdentityTransform())
            context.ApplyTransformInfo(this);
    }

    protected override void Arrange(Belvefen.Drawing.DrawContext context)
    {
        if (this.IsIdentityTransform())
            return;
        context.PopTransformation();
    }

    /// <summary>
    /// Keeps two forms in step: gdiMatrix is changed in place, while the combined FMatrix comes
    /// back as the return value.
    /// </summary>
    protected internal virtual Belvefen.Drawing.FMatrix ApplyToMatrix(System.Drawing.Drawing2D.Matrix gdiMatrix, Belvefen.Drawing.FMatrix matrix)
    {
        // Translate-only fast path: prepending makes the translation apply before whatever the
        // matrices already hold. An empty translation returns the matrix untouched.
        if (this.transformation.IsTranslatedOnly)
        {
            Belvefen.Drawing.Vector translation = this.transformation.Translation;
            if (translation.IsEmpty)
                return matrix;
            else
            {
                gdiMatrix.Translate(translation.X, translation.Y, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                return matrix.PrependTranslate(translation);
            }
        }
        else
        {
            // The general case updates the GDI+ matrix around the reference point and returns this
            // element's matrix times the given one; the order of the product matters.
            this.transformation.PrependTo(gdiMatrix, this.GetReferencePoint());
            Belvefen.Drawing.FMatrix fMatrix = this.GetMatrix();
            return fMatrix * matrix;
        }
    }
}

internal sealed class BoundedElementTransform : ElementTransform
{
    /// <summary>
    /// Unscaled bounds last passed to SetBounds; until then it holds the default FRectangle.
    /// </summary>
    private Belvefen.Drawing.FRectangle baseBounds;
    /// <summary>
    /// Maps baseBounds onto the displayed bounds with a scale plus offset; identity means the two
    /// are the same.
    /// </summary>
    private Belvefen.Drawing.ScalingTranslation boundsTransform;

    public BoundedElementTransform()
    {
        this.boundsTransform = Belvefen.Drawing.ScalingTranslation.Identity;
    }

    public BoundedElementTransform(BoundedElementTransform source)
        : base(source)
    {
        // Copies the bounds mapping. baseBounds keeps its default until SetBounds is called on the
        // copy.
        this.boundsTransform = source.boundsTransform;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected internal override int GetKind()
    {
        return 0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override bool IsIdentityTransform()
    {
        // Counts as identity only when both the inherited transformation and the bounds mapping
        // are identity.
        return base.IsIdentityTransform() && this.boundsTransform.IsIdentity;
    }

    /// <summary>
    /// Returns true when something changed. No notice is raised here, unlike the Reset methods, so
    /// the caller must notify. Any other BoundsChanges value returns false.
    /// </summary>
    public bool SetBoundsPart(Belvefen.Drawing.FRectangle bounds, Belvefen.Drawing.BoundsChanges changes)
    {
        switch (changes)
        {
            case Belvefen.Drawing.BoundsChanges.Location:
                return this.TrySetLocation(bounds.Location);

            case Belvefen.Drawing.BoundsChanges.Size:
                return this.TrySetSize(bounds.Size);

            case Belvefen.Drawing.BoundsChanges.All:
                return this.TrySetBounds(bounds);

            default:
                return false;
        }
    }

    private Belvefen.Drawing.Vector GetScaledLocation()
    {
        return (this.boundsTransform * this.baseBounds).Location;
    }

    private bool TrySetLocation(Belvefen.Drawing.Vector location)
    {
        Belvefen.Drawing.FRectangle fRectangle = this.boundsTransform * this.baseBounds;
        // The new offset is the distance from the current scaled location. For base (0,0,100×50)
        // with identity mapping, location (10,5) gives translation (10,5). Moving to the same
        // location returns false.
        Belvefen.Drawing.Vector translation = location - fRectangle.Location;
        if (translation.IsEmpty)
            return false;
        this.boundsTransform.Translate(translation);
        return true;
    }

    public void ResetLocation()
    {
        if (!this.TrySetLocation(this.baseBounds.Location))
            return;
        this.NotifyChange(ChangeKind.Bounds);
    }

    private Belvefen.Drawing.FSize GetScaledSize()
    {
        return this.boundsTransform.TransformRectangleNoTranslation(this.baseBounds).Size;
    }

    private bool TrySetSize(Belvefen.Drawing.FSize size)
    {
        Belvefen.Drawing.FSize fSize = this.GetScaledSize();
        // A zero width or height keeps the current scaled dimension, unless that is also zero. For
        // a current size of 200×100 and a request of (0, 80), the result is 200×80.
        if (size.Width == 0f && fSize.Width != 0f)
            size.Width = fSize.Width;
        if (size.Height == 0f && fSize.Height != 0f)
            size.Height = fSize.Height;
        if (size == fSize)
            return false;
        // Rebuilds the mapping from baseBounds to a rectangle at the current scaled location, so
        // resizing keeps the displayed position.
        this.boundsTransform = new Belvefen.Drawing.ScalingTranslation(this.baseBounds, new Belvefen.Drawing.FRectangle(this.GetScaledLocation(), size));
        return true;
    }

    public void ResetSize()
    {
        if (!this.TrySetSize(this.baseBounds.Size))
            return;
        this.NotifyChange(ChangeKind.Bounds);
    }

    public Belvefen.Drawing.FRectangle GetScaledBounds()
    {
        return this.boundsTransform * this.baseBounds;
    }

    private bool TrySetBounds(Belvefen.Drawing.FRectangle bounds)
    {
        // The zero test checks baseBounds, but the substitute comes from the scaled bounds, so the
        // displayed width or height is kept.
        if (bounds.Width == 0f && this.baseBounds.Width != 0f)
            bounds.Width = this.GetScaledBounds().Width;
        if (bounds.Height == 0f && this.baseBounds.Height != 0f)
            bounds.Height = this.GetScaledBounds().Height;
        Belvefen.Drawing.ScalingTranslation scalingTranslation = new Belvefen.Drawing.ScalingTranslation(this.baseBounds, bounds);
        // An identical mapping returns false, so callers can skip the notice.
        if (scalingTranslation == this.boundsTransform)
            return false;
        this.boundsTransform = scalingTranslation;
        return true;
    }

    public void ResetBounds()
    {
        // Resets the mapping to identity, dropping both scale and offset in one step, and raises a
        // notice only if it was not identity already.
        if (this.boundsTransform.IsIdentity)
            return;
        this.boundsTransform.Reset();
        this.NotifyChange(ChangeKind.Bounds);
    }

    public Belvefen.Drawing.FRectangle HasComplexTransform()
    {
        // Returns baseBounds, the unscaled bounds last given to SetBounds.
        return this.baseBounds;
    }

    internal void SetBounds(Belvefen.Drawing.FRectangle bounds)
    {
        if (this.baseBounds == bounds)
            return;
        this.baseBounds = bounds;
        // Marks the reference dirty through ElementTransform.GetElement(), so a bounds-derived
        // reference point re-resolves against the new bounds. Nothing happens when the bounds are
        // unchanged.
        base.GetElement();
    }

    protected override void ApplyTranslation(Belvefen.Drawing.Vector translation)
    {
        // The element must be a Picture; any other element makes this cast throw.
        Belvefen.Drawing.Picture picture = (Belvefen.Drawing.Picture)((ElementLinkedNode)this).GetElement();
        // While the picture is initializing, its scrolling mode is not Accurate, and
        // ManagedCodeOnly is off, the delta is rounded by the picture. An accepted delta is stored
        // silently and Scrolling is raised instead of Transformation. A rejected one changes
        // nothing.
        if (picture.IsInitializingInternal() && picture.ScrollingMode != Belvefen.Drawing.ScrollingMode.Accurate && !Belvefen.Drawing.Display.ManagedCodeOnly)
        {
            // base.GetTranslation() is ElementTransform's vector form, not the matrix method of
            // the same name declared below.
            Belvefen.Drawing.Vector delta = translation - base.GetTranslation();
            if (picture.TryRoundTranslation(ref delta))
            {
                this.SetTranslationSilently(base.GetTranslation() + delta);
                this.NotifyChange(ChangeKind.Scrolling);
            }
        }
        else
            base.ApplyTranslation(translation);
    }

    public Belvefen.Drawing.FMatrix GetTranslation()
    {
        // Returns the bounds mapping alone when the inherited transformation is identity.
        // Otherwise it returns that mapping multiplied by GetMatrix().
        if (base.IsIdentityTransform())
            return (Belvefen.Drawing.FMatrix)this.boundsTransform;
        else
            return (Belvefen.Drawing.FMatrix)this.boundsTransform * this.GetMatrix();
    }

    public override LinkedNode Duplicate()
    {
        return new BoundedElementTransform(this);
    }

    protected internal override void Rescale(Belvefen.Drawing.Scaling scaling)
    {
        // The base scales the translation and an absolute reference. This class then scales only
        // the offset of the bounds mapping, not its scale, and raises Bounds after the base's
        // Transformation notice.
        base.Rescale(scaling);
        this.boundsTransform.Translation *= scaling;
        this.NotifyChange(ChangeKind.Bounds);
    }

    protected internal sealed override Belvefen.Drawing.FMatrix ApplyToMatrix(System.Drawing.Drawing2D.Matrix gdiMatrix, Belvefen.Drawing.FMatrix matrix)
    {
        // The base runs first. The bounds mapping is then prepended to gdiMatrix and placed on the
        // same side of the FMatrix product, keeping the two forms in step.
        Belvefen.Drawing.FMatrix fMatrix = base.ApplyToMatrix(gdiMatrix, matrix);
        if (this.boundsTransform.IsIdentity)
            return fMatrix;
        this.boundsTransform.PrependTo(gdiMatrix);
        return (Belvefen.Drawing.FMatrix)this.boundsTransform * fMatrix;
    }
}

/// <summary>
/// Hosts a control for a Picture element and records the DPI scaling read from it. It also owns two
/// element collections.
/// </summary>
internal sealed class ControlHost : ElementLinkedNode
{
    private System.Windows.Forms.Control control;
    private Belvefen.Drawing.Scaling dpiScaling;
    private Belvefen.Drawing.ElementCollection elements;
    private Belvefen.Drawing.ElementCollection secondaryElements;

    public ControlHost()
    {
        // Starts from the picture default until a control is set.
        this.dpiScaling = Belvefen.Drawing.Picture.defaultScaling;
        this.elements = new Belvefen.Drawing.ElementCollection();
        this.secondaryElements = new Belvefen.Drawing.ElementCollection();
    }

    public override void Dispose()
    {
        // Clearing the control runs the same detach, overlay and animation-release path as
        // SetControl(null).
        this.SetControl(null);
        this.elements.Clear();
        this.secondaryElements.Clear();
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected internal override int GetKind()
    {
        return 1;
    }

    public System.Windows.Forms.Control GetControl()
    {
        return this.control;
    }

    public void SetControl(System.Windows.Forms.Control control)
    {
        if (this.control == control)
            return;
        System.Windows.Forms.Control previous = this.control;
        this.control = control;
        // The as-cast means a non-Picture element skips attach, detach and overlay changes, while
        // animation counting still happens.
        Belvefen.Drawing.Picture picture = base.GetElement() as Belvefen.Drawing.Picture;
        // Display.ReleaseAnimation runs when the control is cleared, and AcquireAnimation only when a control is set
        // where none was. Swapping one control for another calls neither.
        if (control == null)
            Belvefen.Drawing.Display.ReleaseAnimation();
        else if (previous == null)
            Belvefen.Drawing.Display.AcquireAnimation();
        if (picture != null)
        {
            // The previous control is detached before the new one is attached. Overlay mode
            // follows whether a control is present.
            if (previous != null)
                picture.DetachControl(previous);
            if (this.control == null)
                picture.elementState.SetOverlayMode(false);
            else
            {
                picture.elementState.SetOverlayMode(true);
                picture.AttachControl(this.control);
            }
        }
        // DPI is read only when a control is set; clearing the control keeps the last value. The
        // Graphics object is disposed by the using block.
        if (control == null)
            return;
        using (System.Drawing.Graphics graphics = this.control.CreateGraphics())
            this.dpiScaling = new Belvefen.Drawing.Scaling(graphics.DpiX, graphics.DpiY);
    }

    /// <summary>
    /// Returns the primary collection; this hides the inherited element getter that SetControl
    /// reaches through base.
    /// </summary>
    public Belvefen.Drawing.ElementCollection GetElement()
    {
        return this.elements;
    }

    public Belvefen.Drawing.ElementCollection GetSecondaryElements()
    {
        return this.secondaryElements;
    }

    public Belvefen.Drawing.Scaling GetDpiScaling()
    {
        return this.dpiScaling;
    }

    public override LinkedNode Duplicate()
    {
        // A duplicate starts with no control, empty collections and default DPI; none of this
        // host's state is carried over.
        return new ControlHost();
    }
}

/// <summary>
/// Holds one PictureDefault reference. A duplicate shares the same instance, and Dispose only drops
/// the reference.
/// </summary>
internal sealed class PictureDefaultHolder : LinkedNode
{
    private Belvefen.Drawing.PictureDefault pictureDefault;

    public PictureDefaultHolder()
    {
    }

    private PictureDefaultHolder(PictureDefaultHolder source)
    {
        this.pictureDefault = source.pictureDefault;
    }

    public override void Dispose()
    {
        this.pictureDefault = null;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected internal override int GetKind()
    {
        return 22;
    }

    public Belvefen.Drawing.PictureDefault GetPictureDefault()
    {
        return this.pictureDefault;
    }

    public void SetPictureDefault(Belvefen.Drawing.PictureDefault pictureDefault)
    {
        this.pictureDefault = pictureDefault;
    }

    public override LinkedNode Duplicate()
    {
        return new PictureDefaultHolder(this);
    }
}

/// <summary>
/// Saves hatch style, colors and opacities under their names when their ShouldSerialize checks
/// allow it; enums are stored as bytes.
/// </summary>
internal sealed class HatchFillSerializer : Belvefen.Serialization.ObjectSerializationHandler
{
    public HatchFillSerializer()
    {
    }

    public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object obj)
    {
        Belvefen.Drawing.Styles.HatchFill hatch = (Belvefen.Drawing.Styles.HatchFill)obj;
        if (hatch.ShouldSerializeHatchStyle())
            writer.Write("HatchStyle", (byte)hatch.HatchStyle);
        if (hatch.ShouldSerializeBackgroundColor())
            writer.WriteRGB("BackgroundColor", hatch.BackgroundColor);
        if (hatch.ShouldSerializeForegroundColor())
            writer.WriteRGB("ForegroundColor", hatch.ForegroundColor);
        if (hatch.ShouldSerializeBackgroundOpacity())
            writer.Write("BackgroundOpacity", hatch.BackgroundOpacity);
        if (!hatch.ShouldSerializeForegroundOpacity())
            return;
        writer.Write("ForegroundOpacity", hatch.ForegroundOpacity);
    }

    public override object Create(Belvefen.Serialization.Reader reader)
    {
        // No mandatory data is stored, so the reader is not used; properties arrive later through
        // RestoreOptionalProperty.
        Belvefen.Drawing.Styles.HatchFill hatchFill = new Belvefen.Drawing.Styles.HatchFill();

        return hatchFill;
    }

    public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object obj, string name)
    {
        Belvefen.Drawing.Styles.HatchFill hatch = (Belvefen.Drawing.Styles.HatchFill)obj;
        if (name == null)
            return false;
        switch (name)
        {
            case "HatchStyle":
                hatch.HatchStyle = (System.Drawing.Drawing2D.HatchStyle)reader.ReadByte();
                return true;

            case "BackgroundColor":
                hatch.BackgroundColor = reader.ReadRGB();
                return true;

            case "ForegroundColor":
                hatch.ForegroundColor = reader.ReadRGB();
                return true;

            case "BackgroundOpacity":
                hatch.BackgroundOpacity = reader.ReadSingle();
                return true;

            case "ForegroundOpacity":
                hatch.ForegroundOpacity = reader.ReadSingle();
                return true;

            default:
                return false;
        }
    }
}

/// <summary>
/// Links an element to a component site and to handlers that run once when the element is removed.
/// </summary>
internal sealed class ElementContainer : LinkedNode
{
    private System.ComponentModel.ISite site;
    private System.EventHandler removed;

    public ElementContainer()
    {
    }

    public void AddRemovedHandler(System.EventHandler handler)
    {
        // Lock-free add: reads the delegate, combines it with handler, and swaps only if the field
        // still holds what was read. If another thread changed it in between, the loop retries
        // with the newer value.
        System.EventHandler eventHandler = this.removed;
        while (true)
        {
            System.EventHandler comparand = eventHandler;
            eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.removed, (System.EventHandler)System.Delegate.Combine(comparand, handler), comparand);
            if (eventHandler == comparand)
                break;
        }
    }

    public void RemoveRemovedHandler(System.EventHandler handler)
    {
        // Same retry loop as AddRemovedHandler, but using Delegate.Remove. Removing a handler that
        // is not present leaves the list as it was.
        System.EventHandler eventHandler = this.removed;
        while (true)
        {
            System.EventHandler comparand = eventHandler;
            eventHandler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.removed, (System.EventHandler)System.Delegate.Remove(comparand, handler), comparand);
            if (eventHandler == comparand)
                break;
        }
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected internal override int GetKind()
    {
        return 2;
    }

    public System.ComponentModel.ISite GetSite()
    {
        return this.site;
    }

    public void SetSite(System.ComponentModel.ISite site)
    {
        this.site = site;
    }

    public void RaiseRemoved(Belvefen.Drawing.Element element)
    {
        // The element is removed from the site's container first, if both exist.
        if (this.site != null && this.site.Container != null)
            this.site.Container.Remove(element);
        if (this.removed == null)
            return;
        // Handlers get the element as sender and are then cleared, so a second call raises nothing
        // until new handlers are added.
        this.removed(element, System.EventArgs.Empty);
        this.removed = null;
    }

    public override LinkedNode Duplicate()
    {
        // A duplicate has no site and no handlers.
        return new ElementContainer();
    }
}

/// <summary>
/// Base for nodes that carry a bounds rectangle; SetBounds stores the value with no notice.
/// </summary>
internal abstract class RectangleElement : LinkedNode
{
    private Belvefen.Drawing.FRectangle bounds;

    protected RectangleElement(Belvefen.Drawing.FRectangle bounds)
    {
        this.bounds = bounds;
    }

    protected RectangleElement(RectangleElement source)
    {
        this.bounds = source.bounds;
    }

    public Belvefen.Drawing.FRectangle GetBounds()
    {
        return this.bounds;
    }

    public void SetBounds(Belvefen.Drawing.FRectangle bounds)
    {
        this.bounds = bounds;
    }
}

internal sealed class LinearGradientFillSerializer : GradientFillSerializer
{
    public LinearGradientFillSerializer()
    {
    }

    public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object obj)
    {
        base.SaveOptionalProperties(writer, obj);
        Belvefen.Drawing.Styles.LinearGradientFill linear = (Belvefen.Drawing.Styles.LinearGradientFill)obj;
        // Bounds and Points are exclusive. Points are written only when bounds are not, and only
        // if the fill is defined by points. The two unnamed vectors follow one name, start first.
        if (linear.ShouldSerializeBounds())
            writer.Write("Bounds", linear.Bounds);
        else if (linear.DefinedByPoints)
        {
            writer.BeginProperty("Points");
            writer.Write(linear.StartPoint);
            writer.Write(linear.EndPoint);
        }
        if (linear.ShouldSerializeAngleType())
            writer.Write("AngleType", (byte)linear.AngleType);
        if (!linear.ShouldSerializeAngle())
            return;
        writer.Write("Angle", linear.Angle);
    }

    public override object Create(Belvefen.Serialization.Reader reader)
    {
        return new Belvefen.Drawing.Styles.LinearGradientFill();
    }

    public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object obj, string name)
    {
        if (base.RestoreOptionalProperty(reader, obj, name))
            return true;
        Belvefen.Drawing.Styles.LinearGradientFill linear = (Belvefen.Drawing.Styles.LinearGradientFill)obj;
        if (name == null)
            return false;
        switch (name)
        {
            case "Bounds":
                linear.Bounds = reader.ReadFRectangle();
                return true;
            
            case "Points":
                // Reads start then end, the order SaveOptionalProperties wrote them.
                linear.StartPoint = reader.ReadVector();
                linear.EndPoint = reader.ReadVector();
                return true;
            
            case "AngleType":
                linear.AngleType = (Belvefen.Drawing.Styles.GradientAngleType)reader.ReadByte();
                return true;
            
            case "Angle":
                linear.Angle = reader.ReadSingle();
                return true;
            
            default:
                return false;
        }
    }
}

internal sealed class PathGradientFillSerializer : GradientFillSerializer
{
    public PathGradientFillSerializer()
    {
    }

    public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object obj)
    {
        base.SaveOptionalProperties(writer, obj);
        Belvefen.Drawing.Styles.PathGradientFill pathGradient = (Belvefen.Drawing.Styles.PathGradientFill)obj;
        if (pathGradient.ShouldSerializeBounds())
            writer.Write("Bounds", pathGradient.Bounds);
        // Element is the default by this inline check and is not written.
        if (pathGradient.PathType != Belvefen.Drawing.Styles.PathType.Element)
            writer.Write("PathType", (byte)pathGradient.PathType);
        if (pathGradient.ShouldSerializePathPoints())
        {
            writer.BeginProperty("PathPoints");
            // Path points use Save/Restore as a pair; Restore must consume exactly what Save
            // wrote.
            pathGradient.PathPoints.Save(writer);
        }
        if (pathGradient.ShouldSerializeFocusPoint())
            writer.Write("FocusPoint", pathGradient.FocusPoint);
        if (pathGradient.ShouldSerializeFocusScaling())
            writer.Write("FocusScaling", pathGradient.FocusScaling);
        if (!pathGradient.ShouldSerializeQuality())
            return;
        writer.Write("Quality", (byte)pathGradient.Quality);
    }

    public override object Create(Belvefen.Serialization.Reader reader)
    {
        return new Belvefen.Drawing.Styles.PathGradientFill();
    }

    public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object obj, string name)
    {
        if (base.RestoreOptionalProperty(reader, obj, name))
            return true;
        Belvefen.Drawing.Styles.PathGradientFill pathGradient = (Belvefen.Drawing.Styles.PathGradientFill)obj;
        if (name == null)
            return false;
        switch (name)
        {
            case "Bounds":
                pathGradient.Bounds = reader.ReadFRectangle();
                return true;
            
            case "PathType":
                pathGradient.PathType = (Belvefen.Drawing.Styles.PathType)reader.ReadByte();
                return true;
            
            case "PathPoints":
                pathGradient.PathPoints.Restore(reader);
                return true;
            
            case "FocusPoint":
                pathGradient.FocusPoint = reader.ReadVector();
                return true;
            
            case "FocusScaling":
                pathGradient.FocusScaling = reader.ReadScaling();
                return true;
            
            case "Quality":
                pathGradient.Quality = (Belvefen.Drawing.Styles.PathGradientQuality)reader.ReadByte();
                return true;
            
            default:
                return false;
        }
    }
}

internal sealed class ImageFillSerializer : Belvefen.Serialization.ObjectSerializationHandler
{
    public ImageFillSerializer()
    {
    }

    public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object obj)
    {
        Belvefen.Drawing.Styles.ImageFill image = (Belvefen.Drawing.Styles.ImageFill)obj;
        // A null or empty string writes no entry, so a restored fill keeps its initial ImageData.
        if (!string.IsNullOrEmpty(image.ImageData))
            writer.Write("ImageData", image.ImageData);
        if (image.ShouldSerializeBoundsType())
            writer.Write("BoundsType", (byte)image.BoundsType);
        if (image.ShouldSerializeBounds())
            writer.Write("Bounds", image.Bounds);
        // Written only when false, so a stored entry always restores false.
        if (!image.MatchElementLocation)
            writer.Write("MatchElementLocation", image.MatchElementLocation);
        if (image.ShouldSerializeOpacity())
            writer.Write("Opacity", image.Opacity);
        if (!image.ShouldSerializeWrapMode())
            return;
        writer.Write("WrapMode", (byte)image.WrapMode);
    }

    public override object Create(Belvefen.Serialization.Reader reader)
    {
        Belvefen.Drawing.Styles.ImageFill imageFill = new Belvefen.Drawing.Styles.ImageFill();
        return imageFill;
    }

    public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object obj, string name)
    {
        Belvefen.Drawing.Styles.ImageFill image = (Belvefen.Drawing.Styles.ImageFill)obj;
        if (name == null)
            return false;
        switch (name)
        {
            case "ImageData":
                image.ImageData = reader.ReadString();
                return true;
            
            case "BoundsType":
                image.BoundsType = (Belvefen.Drawing.Styles.ImageBoundsType)reader.ReadByte();
                return true;
            
            case "Bounds":
                image.Bounds = reader.ReadFRectangle();
                return true;
            
            case "MatchElementLocation":
                image.MatchElementLocation = reader.ReadBoolean();
                return true;
            
            case "Opacity":
                image.Opacity = reader.ReadSingle();
                return true;
            
            case "WrapMode":
                image.WrapMode = (System.Drawing.Drawing2D.WrapMode)reader.ReadByte();
                return true;
            
            default:
                return false;
        }
    }
}

internal sealed class EmptyRectangleElement : RectangleElement
{
    /// <summary>
    /// Starts with FRectangle.Empty. The copy constructor takes the bounds of any RectangleElement.
    /// </summary>
    public EmptyRectangleElement()
        : base(Belvefen.Drawing.FRectangle.Empty)
    {
    }

    public EmptyRectangleElement(RectangleElement source)
        : base(source)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected internal override int GetKind()
    {
        return 9;
    }

    public override LinkedNode Duplicate()
    {
        return new EmptyRectangleElement(this);
    }
}

/// <summary>
/// Stores multicast delegates keyed by int in a growable array, combining handlers that share a
/// key.
/// </summary>
internal sealed class DelegateList : LinkedNode
{
    /// <summary>
    /// Only entries[0..count) are live; slots past count hold default values.
    /// </summary>
    private DelegateList.KeyedDelegate[] entries;
    private int count;

    public DelegateList()
    {
        // Starts with capacity 4, and AddDelegate doubles it when full.
        this.entries = new DelegateList.KeyedDelegate[4];
    }

    private struct KeyedDelegate
    {
        public int key;
        public System.Delegate handler;

        public KeyedDelegate(int key, System.Delegate handler)
        {
            this.key = key;
            this.handler = handler;
        }
    }

    /// <summary>
    /// One counter is shared by every DelegateList; the first AllocateId call returns 1, and each
    /// call returns the next value.
    /// </summary>
    private static int nextId = 1;

    public static int AllocateId()
    {
        return DelegateList.nextId++;
    }

    public override void Dispose()
    {
        // A second Dispose returns here. After Dispose, entries is null, so the list must not be
        // used again.
        if (this.entries == null)
            return;
        System.Array.Clear(this.entries, 0, this.entries.Length);
        this.entries = null;
        this.count = 0;
    }

    [System.Runtime.CompilerServices.SpecialName]
    protected internal override int GetKind()
    {
        return 3;
    }

    public void AddDelegate(int key, System.Delegate handler)
    {
        // An existing key gets the handler combined into its delegate, and no new slot is used.
        for (int index = 0; index < this.count; ++index)
        {
            if (this.entries[index].key == key)
            {
                this.entries[index].handler = System.Delegate.Combine(this.entries[index].handler, handler);
                return;
            }
        }
        // Grows by doubling when full. For example, a fifth key with capacity 4 copies the 4
        // entries into a new array of 8.
        if (this.count == this.entries.Length)
        {
            int length = this.entries.Length;
            DelegateList.KeyedDelegate[] grown = new DelegateList.KeyedDelegate[length * 2];
            System.Array.Copy(this.entries, 0, grown, 0, length);
            this.entries = grown;
        }
        this.entries[this.count++] = new DelegateList.KeyedDelegate(key, handler);
    }

    public void RemoveDelegate(int key, System.Delegate handler)
    {
        int index = this.IndexOf(key);
        if (index == -1)
            return;
        // Delegate.Remove takes out the last matching entry of handler's invocation list. It returns
        // null once nothing is left, and only then is the key dropped.
        this.entries[index].handler = System.Delegate.Remove(this.entries[index].handler, handler);
        if (this.entries[index].handler != null)
            return;
        // Later entries shift left one slot to keep the live range contiguous and in order. For
        // count 3, removing index 0 copies slots 1 and 2 down to 0 and 1.
        --this.count;
        if (index < this.count)
            System.Array.Copy(this.entries, index + 1, this.entries, index, this.count - index);
        // Clears the vacated slot so it no longer holds the delegate.
        this.entries[this.count] = new DelegateList.KeyedDelegate(0, null);
    }

    private int IndexOf(int key)
    {
        for (int index = 0; index < this.count; ++index)
        {
            if (this.entries[index].key == key)
                return index;
        }
        return -1;
    }

    internal System.Delegate this[int key]
    {
        get
        {
            int index = this.IndexOf(key);
            // An unknown key returns null rather than throwing.
            if (index == -1)
                return null;
            return this.entries[index].handler;
        }
    }

    public override LinkedNode Duplicate()
    {
        // A duplicate starts empty; no handlers are copied.
        return new DelegateList();
    }
}
