/*
 * Makes a tree of drawing elements into a root picture that can be hosted on a Windows Forms
 * control, or nested inside another picture. It keeps a page unit and page scale that rescale all
 * content when they change, local styles and image data that fall back to theme references, and an
 * optional clip rectangle that limits both drawing and hit testing. Attaching a control hooks its
 * paint and mouse events. Mouse input is turned into a chain of affected elements, from the hit or
 * capturing element out to its ancestors, which is handled in order until one sets Handled and
 * then passed to the IDisplaySurface. Enter and leave come from comparing each chain with the
 * previous one, and all mouse, hover and capture state is static, shared by every picture and
 * guarded by mouseSync. Painting runs through Render: a Draw pass, the clip-region event, the
 * background, a CanDraw pass, the overlay, and finally painting the collected clip region to the
 * control.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Threading;

using Belvefen.Drawing.Styles;

namespace Belvefen.Drawing
{
	// <summary>
	// A collection of shapes and text which can be displayed 
	// as a complete picture within a Window Form or User Control.
	// </summary>
	[Designer("Belvefen.Drawing.Design.PictureDesigner, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c")]
	[Designer("Belvefen.Drawing.Design.RootDesigner, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof(IRootDesigner))]
	[ToolboxItem("Belvefen.Drawing.Design.PictureToolboxItem, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c")]
	[ToolboxItemFilter("System.Windows.Forms", ToolboxItemFilterType.Allow)]
	public class Picture : Composite, ISupportInitialize
	{
		//************************************************************
		// Fields And Constructors

		public new const string ToolboxFilter = "Belvefen.Drawing.Picture";

		/// <summary>
		/// Static, so it affects every Picture at once: when true, the Reset* methods below do
		/// nothing for a picture that has no Default instead of falling back to the base reset.
		/// </summary>
		private static bool resetRequiresDefault;

		/// <summary>
		/// Allocated once per type; these ids are the keys AddHandler, RemoveHandler and GetHandler
		/// use for the three draw events declared further down.
		/// </summary>
		private static readonly int computeClipRegionEventId = DelegateList.AllocateId();
		private static readonly int drawBackgroundEventId = DelegateList.AllocateId();
		private static readonly int drawOverlayEventId = DelegateList.AllocateId();

		/// <summary>
		/// Resolution used whenever no control host supplies one (see GetDotsPerInch); it is
		/// computed once, during static initialization, from a throwaway bitmap.
		/// </summary>
		internal static readonly Scaling defaultScaling = GetScreenResolution();
		private static Scaling GetScreenResolution()
		{
			// The 1x1 bitmap exists only so its HorizontalResolution and VerticalResolution can be
			// read; the finally block disposes it even if reading throws.
			Bitmap bitmap = new Bitmap(1, 1);
			try
			{
				return new Scaling(bitmap.HorizontalResolution, bitmap.VerticalResolution);
			}
			finally
			{
				bitmap.Dispose();
			}
		}

		/// <summary>
		/// Null until the Styles getter first runs; every reader here checks for null, and Dispose
		/// releases the collection and nulls it again.
		/// </summary>
		Styles.StyleCollection styles;
		/// <summary>
		/// Held as a byte and cast back in PageUnit; GraphicsUnit values fit in a byte, so nothing
		/// is lost.
		/// </summary>
		byte pageUnit = (byte)GraphicsUnit.Display; // = 1;
		float pageScale = 1.0f;

		/// <summary>
		/// Null means no clip rectangle has been set; ClipState pairs the world clip bounds with
		/// the pixel clip that CanDraw captures for the next drawing pass.
		/// </summary>
		ClipState clippingRectangle;

		//************************************************************
		// Constructors

		public Picture()
		{
			// Restates the field initializers, so a new picture starts in Display units at scale
			// 1.
			this.pageUnit = (byte)GraphicsUnit.Display;
			this.pageScale = 1.0f;
		}

		// <summary>
		// Initialize a Picture as a clone of original.
		// </summary>
		public Picture(Picture original) : base(original, false)
		{
			// The page settings are copied straight into the fields, not through SetPageValues, so
			// the clone's copied content is not rescaled a second time.
			pageUnit = (byte)original.PageUnit;
			pageScale = original.PageScale;
			original.CopyStylesTo(this);
			base.OnParentDetached(original);
		}

		/// <summary>
		/// Static setting shared by all pictures; it is hidden from the designer and from
		/// IntelliSense.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public static bool ResetRequiresDefault
		{
			get
			{
				return resetRequiresDefault;
			}
			set
			{
				resetRequiresDefault = value;
			}
		}

		//************************************************************
		// Input Handling Fields and Methods

		// Static members used by mouse tracking and hover code
		private static System.Collections.Generic.List<ElementMouseEventArgs> mouseArgs = new System.Collections.Generic.List<ElementMouseEventArgs>();
		/// <summary>
		/// Pool of mouse args used as a stack: currentMaxDepthClicked indexes the top and -1 means
		/// empty, so a handler that sets off another mouse event gets its own args at the next
		/// depth instead of overwriting the outer one.
		/// </summary>
		private static int currentMaxDepthClicked = -1;
		private static readonly System.Collections.Generic.List<InputEventArgs> inputArgs = new System.Collections.Generic.List<InputEventArgs>();
		private static int currentMaxDepthInput = -1;
		private static readonly object mouseSync = new object();
		/// <summary>
		/// Time the hover timer last restarted; CheckHoverTimeout measures the elapsed time against
		/// MouseHoverTime from here.
		/// </summary>
		private static DateTime mouseTimeStart = DateTime.Now;
		/// <summary>
		/// Hover delay in milliseconds; the default of 400 means the pointer must stay over one
		/// element for 0.4 s before a hover is raised.
		/// </summary>
		private static int mouseHoverTime = 400;
		/// <summary>
		/// Tolerance box for hover: the pointer may drift up to half the width and half the height
		/// from lastMousePoint without restarting the timer, so with 8x8 that is 4 pixels each way.
		/// </summary>
		private static Size mouseHoverSize = new Size(8, 8);

		/// <summary>
		/// Element whose hover timer is running; CheckHoverTimeout moves it into mouseHoverElement
		/// once the delay has passed.
		/// </summary>
		private static Element mouseEnteredElement;
		/// <summary>
		/// Element that has already been given a hover, so further moves over it do not restart the
		/// timer or hover it again.
		/// </summary>
		private static Element mouseHoverElement;
		private static Point lastMousePoint;

		public static int MouseHoverTime
		{
			get
			{
				return mouseHoverTime;
			}
			set
			{
				mouseHoverTime = value;
			}
		}

		public static Size MouseHoverSize
		{
			get
			{
				return mouseHoverSize;
			}
			set
			{
				mouseHoverSize = value;
			}
		}

		/// <summary>
		/// While set, SetMouseEventArgs sends every mouse event to this element and its ancestors
		/// instead of hit-testing, and mouseClickControl is the control whose Capture was turned on
		/// for it.
		/// </summary>
		private static Element mouseClickElement;
		private static Control mouseClickControl;

		/// <summary>
		/// Only one element captures at a time: a capture already held by another element is ended
		/// first, and a null element or target, or the element that already captures, changes
		/// nothing.
		/// </summary>
		internal static void BeginCapture(Element element, Control target)
		{
			lock (mouseSync)
			{
				if (mouseClickElement == element || element == null || target == null)
					return;
				if (mouseClickElement != null)
				{
					EndCapture(mouseClickElement);
				}
				mouseClickElement = element;
				// Listening for Disposed lets a disposed element give up the capture and the
				// control's Capture flag without an explicit EndCapture.
				mouseClickElement.Disposed += new EventHandler(mouseClickElement_Disposed);
				mouseClickControl = target;
				// With Control.Capture on, the control keeps getting mouse messages while the
				// pointer is outside it, which is what lets a drag keep reaching the capturing
				// element.
				target.Capture = true;
			}
		}

		/// <summary>
		/// Clears the capture only when the disposed sender is still the capturer, since a later
		/// BeginCapture may already have replaced it.
		/// </summary>
		private static void mouseClickElement_Disposed(object sender, EventArgs e)
		{
			lock (mouseSync)
			{
				if (mouseClickElement == sender)
				{
					mouseClickElement = null;
					if (mouseClickControl != null)
					{
						mouseClickControl.Capture = false;
						mouseClickControl = null;
					}
				}
			}
		}

		/// <summary>
		/// A null element ends whatever capture exists; a non-null element that is not the current
		/// capturer is ignored, so an element cannot end another's capture.
		/// </summary>
		internal static void EndCapture(Element element)
		{
			lock (mouseSync)
			{
				if (element != null && mouseClickElement != element)
					return;
				if (mouseClickElement != null)
				{
					// A new EventHandler for the same static method compares equal to the one
					// added in BeginCapture, so this removes that subscription.
					mouseClickElement.Disposed -= new EventHandler(mouseClickElement_Disposed);
					mouseClickElement = null;
				}
				if (mouseClickControl != null)
				{
					mouseClickControl.Capture = false;
					mouseClickControl = null;
				}
			}
		}

		/// <summary>
		/// Takes no lock of its own; EndCapture locks mouseSync.
		/// </summary>
		internal static void ReleaseCapture()
		{
			if (mouseClickElement != null)
				EndCapture(mouseClickElement);
		}

		internal static bool IsCapturedBy(Element element)
		{
			return (mouseClickElement == element);
		}

		/// <summary>
		/// Raises MouseLeave on the args' affected elements in list order until one sets Handled,
		/// then tells the surface when the last entry is this picture, that is, when the pointer
		/// has left the picture itself.
		/// </summary>
		private void ProcessMouseLeave(InputEventArgs input)
		{
			try
			{
				ElementCollection affectedElements = input.AffectedElements;
				for (int i = 0; i < affectedElements.Count; i++)
				{
					Element element = affectedElements[i];
					element.OnMouseLeave(input);
					if (input.Handled)
						break;
				}

				if (!input.Handled)
				{
					// The last entry of a chain is its outermost element, so this test is true
					// only when the picture itself is among the elements left.
					if (affectedElements.Count > 0 && affectedElements[affectedElements.Count - 1] == this)
					{
						IDisplaySurface surface = this.Control as IDisplaySurface;
						if (surface != null)
						{
							surface.OnPictureMouseLeave(input);
						}
					}
				}
			}
			catch
			{
			}
			// Runs after the empty catch too, so a handler that throws still leaves the pooled
			// args cleared for the next use.
			input.ResetState();
		}

		/// <summary>
		/// Restarts the hover timer when the pointer moves onto a different element or drifts past
		/// half of MouseHoverSize; for example, from lastMousePoint (100,100) with 8x8, a move to
		/// (103,105) restarts because dy 5 &gt; 4.
		/// </summary>
		private static void SetMouseHover(Element element, MouseEventArgs e)
		{
			bool timeRestart = false;
			// Once an element has been hovered, moves over it change nothing, so it gets one hover
			// until the pointer moves to another element.
			if (element == mouseHoverElement)
				return;
			// Any other element clears the hovered one, so coming back later can raise a fresh
			// hover.
			mouseHoverElement = null;
			if (element != mouseEnteredElement)
			{
				mouseEnteredElement = element;
				timeRestart = true;
			}
			Point mousePoint = new Point(e.X, e.Y);
			if (!timeRestart)
			{
				if (Math.Abs(mousePoint.X - lastMousePoint.X) > (MouseHoverSize.Width/2) ||
					Math.Abs(mousePoint.Y - lastMousePoint.Y) > (MouseHoverSize.Height/2))
					timeRestart = true;
			}
			if (timeRestart)
			{
				mouseTimeStart = DateTime.Now;
				lastMousePoint = mousePoint;
			}
		}

		/// <summary>
		/// Fires the pending hover once the pointer has rested MouseHoverTime ms over
		/// mouseEnteredElement. TryEnter makes it skip this check when another thread holds
		/// mouseSync instead of blocking. An element with no Parent is dropped without a hover. The
		/// event is raised from the top-level picture, reached through PictureParent, and only when
		/// that picture's IsInitializingInternal is true.
		/// </summary>
		internal static void CheckHoverTimeout()
		{
			if (!Monitor.TryEnter(mouseSync))
				return;
			try
			{
				Element element = mouseEnteredElement;
				if (element == null)
					return;
				if (element.Parent == null)
				{
					mouseEnteredElement = null;
					return;
				}
				TimeSpan elapsed = DateTime.Now - mouseTimeStart;
				if (elapsed.TotalMilliseconds < MouseHoverTime)
					return;
				mouseEnteredElement = null;
				mouseHoverElement = element;
				Picture picture = element.PictureParent;
				// Walks PictureParent until it reaches a picture with no Parent; picture is null
				// if the chain runs out first, and then no hover is raised.
				while (picture != null && picture.Parent != null)
				{
					picture = picture.PictureParent;
				}
				if (picture == null || !picture.IsInitializingInternal())
					return;
				picture.ProcessMouseEvent(ElementMouseEvent.Hover);
			}
			finally
			{
				Monitor.Exit(mouseSync);
			}
		}

		/// <summary>
		/// Pushes a pooled InputEventArgs and grows the pool when the depth passes its size; for
		/// example, the first call moves depth from -1 to 0 and adds one entry, and a nested call
		/// moves to 1 and adds a second. Every call must be paired with FreeInputEventArgs in a
		/// finally block, or the depth drifts upward.
		/// </summary>
		private static InputEventArgs GetInputEventArgs()
		{
			currentMaxDepthInput++;
			if (currentMaxDepthInput+1 > inputArgs.Count)
				inputArgs.Add(new InputEventArgs());
			return inputArgs[currentMaxDepthInput];
		}

		/// <summary>
		/// Pops the top args after resetting them; on an empty stack it does nothing, so an extra
		/// call cannot push the index below -1.
		/// </summary>
		private static void FreeInputEventArgs()
		{
			if (currentMaxDepthInput < 0)
				return;
			inputArgs[currentMaxDepthInput--].ResetState();
		}

		/// <summary>
		/// Same stack discipline as GetInputEventArgs, applied to the mouse args pool.
		/// </summary>
		private static ElementMouseEventArgs GetMouseEventArgs()
		{
			currentMaxDepthClicked++;
				
			if (currentMaxDepthClicked+1 > mouseArgs.Count)
				mouseArgs.Add(new ElementMouseEventArgs());
				
			return mouseArgs[currentMaxDepthClicked];
		}

		private static void FreeMouseEventArgs()
		{
			if (currentMaxDepthClicked < 0)
				return;
			mouseArgs[currentMaxDepthClicked--].ResetState();
		}

		//************************************************************
		// System.Drawing Format Extensions

		// <summary>
		// Sets a Graphics transformation appropriately for a Picture at the top of the element hierarchy, 
		// which can contain page units or a scaling factor relative to the page size.
		// </summary>
		internal static Scaling ApplyPictureScaling(Graphics g, Picture picture, ref FRectangle bounds)
		{
			Scaling scaling = Scaling.Identity;
			if (picture != null)
			{
				g.PageUnit = picture.PageUnit;
				g.PageScale = picture.PageScale;
				scaling = picture.GetPageToDeviceScaling();
				bounds = bounds / scaling;
			}
			return scaling;
		}

		// <summary>
		// Resets the PageUnit and PageScale applied to the supplied Graphics object.
		// </summary>
		internal static void ResetTransformPageUnitScale(Graphics g)
		{
			// ResetTransform also clears any world transform, so g ends up in plain device
			// coordinates.
			g.ResetTransform();
			g.PageUnit = GraphicsUnit.Display;
			g.PageScale = 1.0f;
		}

		//************************************************************
		// Appearance and Theming

		public override void Dispose()
		{
			// Styles are released before base disposal; nulling them lets a later Styles read
			// create a fresh, empty collection.
			if (styles != null)
			{
				styles.Release();
				styles = null;
			}
			base.Dispose();
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PictureDefault Default
		{
			get
			{
				// Property node 22 stays absent until Default is first set, so a picture that
				// never had one reports null here.
				PictureDefaultHolder property = (PictureDefaultHolder)GetPropertyNode(22);
				if (property != null)
					return property.GetPictureDefault();
				return null;
			}
			set
			{
				// Null is rejected, so a Default once set can be replaced but not cleared through
				// this setter.
				Check.ArgumentNotNull(value, "value", "Cannot be null.");
				((PictureDefaultHolder)EnsurePropertyNode(22)).SetPictureDefault(value);
			}
		}

		internal override bool ShouldSerializeFill()
		{
			// With a Default present, the fill is serialized only when it differs from the
			// Default's fill; ShouldSerializeAppearance settles the cases where one side is null
			// or default before Equivalent compares them.
			PictureDefault defStyle = this.Default;
			if (defStyle != null)
			{
				Fill thisFill = this.Fill;
				Fill defFill = defStyle.Fill;
				bool special;
				if (ShouldSerializeAppearance(defFill, thisFill, out special))
					return special;
				return !defFill.Equivalent(thisFill);
			}
			return base.ShouldSerializeFill();
		}

		internal override void ResetFill()
		{
			PictureDefault defStyle = this.Default;
			if (resetRequiresDefault && defStyle == null)
				return;
			// Copying a clone, not the Default's own Fill, keeps later edits to this picture's
			// fill from changing the Default; a missing or default Default fill falls back to the
			// base reset.
			if (defStyle != null && !ReferenceEquals(defStyle.Fill, null) && !defStyle.Fill.IsDefault)
				this.Fill = (Fill)defStyle.Fill.Clone();
			else
				base.ResetFill();
		}

		internal override bool ShouldSerializeStroke()
		{
			PictureDefault defStyle = this.Default;
			if (defStyle != null)
			{
				Stroke thisStroke = this.Stroke;
				Stroke defStroke = defStyle.Stroke;
				bool special;
				if (ShouldSerializeAppearance(defStroke, thisStroke, out special))
					return special;
				return !defStroke.Equivalent(thisStroke);
			}
			return base.ShouldSerializeStroke();
		}

		internal override void ResetStroke()
		{
			PictureDefault defStyle = this.Default;
			if (resetRequiresDefault && defStyle == null)
				return;
			if (defStyle != null && !ReferenceEquals(defStyle.Stroke, null) && !defStyle.Stroke.IsDefault)
				this.Stroke = (Stroke)defStyle.Stroke.Clone();
			else
				base.ResetStroke();
		}

		internal override bool ShouldSerializeTextAppearance()
		{
			PictureDefault defStyle = this.Default;
			if (defStyle != null)
			{
				TextAppearance thisTextAppearance = this.TextAppearance;
				TextAppearance defTextAppearance = defStyle.TextAppearance;
				bool special;
				if (ShouldSerializeAppearance(defTextAppearance, thisTextAppearance, out special))
					return special;
				return !defTextAppearance.Equivalent(thisTextAppearance);
			}
			return base.ShouldSerializeTextAppearance();
		}

		internal override void ResetTextAppearance()
		{
			PictureDefault defStyle = this.Default;
			if (resetRequiresDefault && defStyle == null)
				return;
			if (defStyle != null && !ReferenceEquals(defStyle.TextAppearance, null) && !defStyle.TextAppearance.IsDefault)
				this.TextAppearance = (TextAppearance)defStyle.TextAppearance.Clone();
			else
				base.ResetTextAppearance();
		}

		internal override bool ShouldSerializeRenderAppearance()
		{
			PictureDefault defStyle = this.Default;
			if (defStyle != null)
			{
				RenderAppearance thisRenderState = this.RenderAppearance;
				RenderAppearance defRenderState = defStyle.RenderAppearance;
				bool special;
				if (ShouldSerializeAppearance(defRenderState, thisRenderState, out special))
					return special;
				return !defRenderState.Equivalent(thisRenderState);
			}
			return base.ShouldSerializeRenderAppearance();
		}

		internal override void ResetRenderAppearance()
		{
			PictureDefault defStyle = this.Default;
			if (resetRequiresDefault && defStyle == null)
				return;
			if (defStyle != null && !ReferenceEquals(defStyle.RenderAppearance, null) && !defStyle.RenderAppearance.IsDefault)
				this.RenderAppearance = (RenderAppearance)defStyle.RenderAppearance.Clone();
			else
				base.ResetRenderAppearance();
		}

		/// <summary>
		/// Returns true when the null and IsDefault states alone decide the answer, which is then
		/// put in value. A default Default with a non-default own value gives true; both default
		/// gives false; a non-default Default with a default own value gives true. When both are
		/// non-default it returns false and the caller compares with Equivalent.
		/// </summary>
		private static bool ShouldSerializeAppearance(Styles.Appearance defAppearance, Styles.Appearance thisAppearance, out bool value)
		{
			value = true;
			if (defAppearance==null || defAppearance.IsDefault)
			{
				if (!(thisAppearance==null || thisAppearance.IsDefault))
					return true;
				value = false;
				return true;
			}
			if (thisAppearance==null || thisAppearance.IsDefault)
				return true;
			return false;
		}

		// <summary>
		// Sets the properties destination to this instance's values.
		// </summary>
		public override void CopyAppearanceTo(Composite destination)
		{
			// Base appearance is always copied; theme references, styles and image data are copied
			// only when the destination is a Picture.
			base.CopyAppearanceTo(destination);
			Picture picture = destination as Picture;
			if (picture == null)
				return;
			if (this.HasThemeReferences)
				this.ThemeReferences.CopyTo(picture.ThemeReferences);
			CopyStylesTo(picture);
			CopyImageDataObjectsTo(picture);
		}

		private void CopyStylesTo(Picture picture)
		{
			// The destination's styles are cleared before copying, so a source with no styles
			// leaves the destination with none.
			if (picture.styles != null)
				picture.styles.Clear();
			if (this.styles == null)
				return;
			foreach (Belvefen.Drawing.Styles.Style item in this.styles)
				picture.Styles.Add(item.Clone());
		}

		private void CopyImageDataObjectsTo(Picture picture)
		{
			// Reading ImageDataObjects creates the image node on the destination, so it exists
			// even when nothing is copied.
			picture.ImageDataObjects.Clear();
			if (this.ImageDataObjects.Count == 0)
				return;
			foreach (ImageData item in this.ImageDataObjects)
				picture.ImageDataObjects.Add(item.Clone());
		}

		internal override void SetParent(Composite parent)
		{
			base.SetParent(parent);
			// Outside BeginInit/EndInit, reparenting brings this picture's page unit and scale
			// into line with the new parent picture; during initialization EndInit does this
			// instead.
			if (!Initializing)
			{
				ValidateProperties();
			}
		}

		// <summary>
		// Some shared style names may have changed, so clear 
		// any cached reference objects.
		// </summary>
		internal override void RefreshStyles()
		{
			// Passing true also tells the theme references that styles changed, which
			// OnStyleChangedOrAddedConditional leaves out.
			OnStyleChanged(true);
		}

		// <summary>
		// Some shared style names may have changed, so clear 
		// any cached reference objects.
		// </summary>
		private void OnStyleChanged(bool getPictureDefault)
		{
			// Clears each local style's binding so it looks up its shared style again the next
			// time it is used.
			base.RefreshStyles();

			// clear any references to shared styles
			if (styles != null)
			{
				foreach (Styles.Style style in styles)
				{
					style.ClearBinding();
				}
			}

			if (getPictureDefault)
			{
				// Node 21 is read with GetPropertyNode, not EnsurePropertyNode, so refreshing
				// never creates an empty theme reference list.
				ThemeReferenceHolder themeReferences = (ThemeReferenceHolder)GetPropertyNode(21);
				if (themeReferences != null)
					themeReferences.GetThemeReferences().OnStyleChanged();
			}
		}

		internal void SetTheme(Belvefen.Drawing.Theme theme)
		{
			// Does nothing when this picture has no theme references node.
			ThemeReferenceHolder themeReferences = (ThemeReferenceHolder)GetPropertyNode(21);
			if (themeReferences != null)
				themeReferences.GetThemeReferences().OnStyleChanged(theme);
		}

		// <summary>
		// Rebinds styles defined directly in this picture.
		// </summary>
		public void RebindOverridableStyles()
		{
			OnStylesRefreshed();
		}

		/// <summary>
		/// Calls ClearReference on each local style; a picture without a styles collection only
		/// runs the base refresh.
		/// </summary>
		internal override void OnStylesRefreshed()
		{
			base.OnStylesRefreshed();
			if (styles == null)
				return;
			foreach (Belvefen.Drawing.Styles.Style style in styles)
			{
				style.ClearReference();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Collections"),
		Description("A collection of Style objects, any of which can be referenced by any Element within this Picture.")]
		public Belvefen.Drawing.Styles.StyleCollection Styles
		{
			get
			{
				if (styles == null)
				{
					styles = new StyleCollection();
					// Reads back through the property, which is already non-null here, to link the
					// new collection to this picture.
					Styles.SetPicture(this);
				}
				return styles;
			}
		}
		// Browsable(false) - used by serialization.
		[Browsable(false)]
		public bool HasStyles
		{
			get
			{
				// Checks the field rather than the property so testing for styles does not create
				// an empty collection.
				return (this.styles!=null && this.styles.Count > 0);
			}
		}

		// <summary>
		// Finds a style by way of a string name reference.
		// </summary>
		internal Belvefen.Drawing.Styles.Style FindStyle(string name)
		{
			Belvefen.Drawing.Styles.Style styleReference = null;
			Belvefen.Drawing.Styles.Style style;
			if (this.styles!=null)
			{
				style = this.styles[name];
				if (style!=null)
				{
					if (style.Precedence == StylePrecedence.Primary)
						return style;
					styleReference = style;
				}
			}
			ThemeReferenceHolder themeReferences = (ThemeReferenceHolder)GetPropertyNode(21);
			if (themeReferences==null)
				return styleReference;
			style = themeReferences.GetThemeReferences().GetStyle(name);
			if (style==null)
				return styleReference;
			return style;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Collections")]
		[ReadOnly(true)]
		[Description("A collection of ThemeReferences. Each corresponding Theme contains common Styles and ImageData objects which can be referenced by name within this Picture. A Theme is similar to a style sheet in html.")]
		public ThemeReferenceCollection ThemeReferences
		{
			get
			{
				// Reading this creates node 21 on first access, which is why HasThemeReferences
				// and the lookups use GetPropertyNode instead.
				return ((ThemeReferenceHolder)EnsurePropertyNode(21)).GetThemeReferences();
			}
		}
		// Browsable(false) - used by serialization.
		[Browsable(false)]
		public bool HasThemeReferences
		{
			get
			{
				ThemeReferenceHolder p = (ThemeReferenceHolder)GetPropertyNode(21);
				// Uses GetPropertyNode so asking whether references exist does not create the
				// node.
				return (p!=null && p.GetThemeReferences().Count > 0);
			}
		}

		// <summary>
		// Some shared style names may have changed, so clear 
		// and rebind to new style properties.
		// </summary>
		internal void OnStyleChangedOrAddedConditional()
		{
			// Rebinds local styles without notifying theme references, then requests a layout pass
			// so elements pick up the new style values.
			OnStyleChanged(false);
			NotifyChange(ChangeKind.Layout);
		}

		internal void AddThemeReferences(ArrayList referenceNames)
		{
			// Both of these methods do nothing when the picture has no theme references node.
			ThemeReferenceHolder themeReferencesProp = (ThemeReferenceHolder)GetPropertyNode(21);
			if (themeReferencesProp == null)
				return;
			themeReferencesProp.GetThemeReferences().CheckReferences(referenceNames);
		}

		internal void RemoveThemeReferences(ArrayList referenceNames)
		{
			ThemeReferenceHolder themeReferencesProp = (ThemeReferenceHolder)GetPropertyNode(21);
			if (themeReferencesProp == null)
				return;
			themeReferencesProp.GetThemeReferences().CheckReferenced(referenceNames);
		}

		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Collections"),
		Description("A dictionary of ImageData objects. Each ImageData can be referenced by name within this Picture.")]
		public ImageDataCollection ImageDataObjects
		{
			get
			{
				// Reading the collection creates node 6 on first access; HasImageDataObjects and
				// FindImageData avoid that by using GetPropertyNode.
				ImageDataContainer imageDataProp = (ImageDataContainer)EnsurePropertyNode(6);
				if (imageDataProp == null)
					return null;
				return imageDataProp.GetImages();
			}
		}
		// Browsable(false) - used by serialization.
		[Browsable(false)]
		public bool HasImageDataObjects
		{
			get
			{
				ImageDataContainer imageDataProp = (ImageDataContainer)GetPropertyNode(6);
				return (imageDataProp!=null && imageDataProp.GetImages().Count > 0);
			}
		}

		// <summary>
		// Finds an ImageData object from its name reference.
		// </summary>
		internal ImageData FindImageData(string reference)
		{
			ImageDataContainer imageDataProp = (ImageDataContainer)GetPropertyNode(6);
			if (imageDataProp!=null)
			{
				ImageData imageData = imageDataProp.GetImages()[reference];
				if (imageData!=null)
					return imageData;
			}
			ThemeReferenceHolder themeReferences = (ThemeReferenceHolder)GetPropertyNode(21);
			if (themeReferences==null)
				return null;
			return themeReferences.GetThemeReferences().GetImage(reference);
		}

		[Description("The unit of measure used for coordinates.")]
		[TypeConverter("Belvefen.Drawing.Design.GraphicsUnitConverter, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c")]
		[DefaultValue(GraphicsUnit.Display)]
		[Category("Page")]
		public GraphicsUnit PageUnit
		{
			get
			{
				return (GraphicsUnit)pageUnit;
			}
			set
			{
				// Only a top-level picture may change its unit; nested pictures get theirs from
				// ValidateProperties. GraphicsUnit.World is rejected before SetPageValues runs.
				Check.Operation(Parent == null, "PageUnit cannot be set on a Picture which has a parent. It can only be set on top-level Pictures.");
				Check.Argument(value != GraphicsUnit.World, "GraphicsUnit.World is not a valid unit.");
				SetPageValues(value, pageScale);
			}
		}

		[Description("The scaling between world units and page units. Has no effect if PageUnit is set to Display.")]
		[Category("Page")]
		[DefaultValue(1.0f)]
		public float PageScale
		{
			get
			{
				return pageScale;
			}
			set
			{
				// Same top-level rule as PageUnit; the new scale goes through SetPageValues with
				// the current unit.
				Check.Operation(Parent == null, "PageScale cannot be set on a Picture which has a parent. It can only be set on top-level Pictures.");
				SetPageValues(this.PageUnit, value);
			}
		}

		/// <summary>
		/// Stores the new unit and scale, then rescales every measurement so the content keeps its
		/// device size. The conversion is the old page-to-device scaling divided by the new one: if
		/// one unit used to be 1 pixel and is now 2, the conversion is 0.5 and a coordinate of 100
		/// becomes 50.
		/// </summary>
		private void SetPageValues(GraphicsUnit unit, float scale)
		{
			bool changed = false;

			GraphicsUnit oldUnit = this.PageUnit;
			float oldScale = pageScale;

			if (this.PageUnit != unit)
			{
				this.pageUnit = (byte)unit;
				changed = true;
			}
			if (pageScale != scale)
			{
				pageScale = scale;
				changed = true;
			}
			// Nothing is rescaled when neither value changed, or while initializing unless
			// AlwaysScaleOnPageChange is set, so values loaded between BeginInit and EndInit are
			// kept as given.
			if (!changed || (Initializing && !AlwaysScaleOnPageChange))
				return;
			
			// apply the scaling factor to element measurements

			NotifyChange(ChangeKind.Layout);

			Scaling dpi = GetDotsPerInch();
			Scaling factor = CoordMath.GetPageToDeviceScaling(oldUnit, oldScale, dpi); 
			Scaling conversion = factor / CoordMath.GetPageToDeviceScaling(unit, scale, dpi);
			// The base conversion runs before the identity check; only the clip bounds and local
			// styles below are skipped when the conversion changes nothing.
			base.ConvertPage(unit, scale, conversion);
			if (conversion.IsIdentity)
				return;
			if (this.clippingRectangle != null)
				this.clippingRectangle.clipBounds *= conversion;
			if (this.styles != null)
			{
				foreach (Belvefen.Drawing.Styles.Style style in this.styles)
				{
					style.Validate(conversion);
				}
			}
		}

		/// <summary>
		/// The DPI comes from the control host of the top-level picture; a picture with no
		/// top-level picture or no host uses the screen resolution read at startup.
		/// </summary>
		public Scaling GetDotsPerInch()
		{
			Picture topPicture = this.GetTopLevelPicture();
			if (topPicture==null)
				return Picture.defaultScaling;
			ControlHost host = (ControlHost)topPicture.GetPropertyNode(1);
			if (host == null)
				return Picture.defaultScaling;
			return host.GetDpiScaling();
		}

		/// <summary>
		/// Returns this picture when it has no Parent, otherwise the nearest PictureParent that has
		/// none; it is null when the PictureParent chain ends before reaching a root.
		/// </summary>
		private Picture GetTopLevelPicture()
		{
			if (this.Parent == null)
				return this;
			for (Picture picture = this.PictureParent; picture != null; picture = picture.PictureParent)
			{
				if (picture.Parent == null)
					return picture;
			}
			return null;
		}

		public sealed override Scaling GetPageToDeviceScaling()
		{
			// Combines this picture's unit and scale with the DPI of its top-level host.
			return CoordMath.GetPageToDeviceScaling(this.PageUnit, this.pageScale, GetDotsPerInch());
		}

		/// <summary>
		/// The conversion argument is ignored: SetPageValues works out its own conversion from the
		/// old and new values.
		/// </summary>
		protected internal override void ConvertPage(GraphicsUnit unit, float scale, Scaling conversion)
		{
			SetPageValues(unit, scale);
		}

		public virtual void BeginInit()
		{
			// The tertiary mode flag is the storage behind Initializing, which keeps SetPageValues
			// and SetParent from rescaling or syncing during load.
			elementState.SetTertiaryModeChecked(true);
		}

		public virtual void EndInit()
		{
			elementState.SetTertiaryModeChecked(false);
			// After the flag is cleared, the page settings are synced with the parent picture,
			// which may rescale the content loaded during initialization.
			ValidateProperties();
		}

		[Browsable(false)]
		public bool Initializing
		{
			get
			{
				return elementState.IsTertiaryModeChecked();
			}
		}

		private void ValidateProperties()
		{
			// Only a nested picture has anything to sync; it takes on its parent picture's unit
			// and scale, rescaling its content when they differ.
			Picture p = this.PictureParent;
			if (p == null)
				return;
			if (this.PageScale != p.PageScale || this.PageUnit != p.PageUnit)
				this.SetPageValues(p.PageUnit, p.PageScale);
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AlwaysScaleOnPageChange
		{
			// Backed by the quaternary mode flag; when true, page changes rescale content even
			// during initialization.
			get
			{
				return elementState.IsQuaternaryModeChecked();
			}
			set
			{
				elementState.SetQuaternaryModeChecked(value);
			}
		}

		//************************************************************
		// Sizing and Geometry

		public sealed override Vector Location 
		{ 
			get
			{
				return GetTransformValue().Location; 
			}
			set
			{
				// Keeps the current Size and reports only a location change.
				SetBoundsWithRaiseEvent(new FRectangle(value, this.Size), BoundsChanges.Location);
			}
		}

		public void ResetLocation()
		{
			CreateTransformPropertyIfRequired().ResetLocation();
		}

		public sealed override FSize Size 
		{ 
			get
			{
				return GetTransformValue().Size; 
			}
			set 
			{
				SetBoundsWithRaiseEvent(new FRectangle(this.Location, value), BoundsChanges.Size);
			}
		}

		/// <summary>
		/// Found by designer serialization through the ShouldSerialize naming pattern: the size is
		/// written when there is no Default or when it differs from the Default's corrected size.
		/// </summary>
		private bool ShouldSerializeSize()
		{
			PictureDefault defStyle = this.Default;
			return (defStyle == null || defStyle.GetCorrectedSize(this) != Size);
		}

		/// <summary>
		/// Resets the stored size first, then applies the Default's corrected size when there is a
		/// Default; with resetRequiresDefault and no Default it does nothing.
		/// </summary>
		public void ResetSize()
		{
			PictureDefault defStyle = this.Default;
			if (resetRequiresDefault && defStyle == null)
				return;
			CreateTransformPropertyIfRequired().ResetSize();
			if (defStyle != null)
				this.Size = defStyle.GetCorrectedSize(this);
		}

		public sealed override FRectangle Bounds 
		{ 
			get
			{
				return GetTransformValue(); 
			}
			set 
			{
				SetBoundsWithRaiseEvent(value, BoundsChanges.All);
			}
		}

		private void SetBoundsWithRaiseEvent(FRectangle bounds, BoundsChanges changes)
		{
			// Negative width or height throws; a change notification is sent only when
			// SetBoundsCore reports that the bounds actually changed.
			Check.Argument(bounds.Width >= 0 && bounds.Height >= 0, "bounds", "Neither Height nor Width may be less than 0.");
			if (SetBoundsCore(bounds, changes))
				NotifyChange(ChangeKind.Bounds);
		}

		private FRectangle GetTransformValue()
		{
			// Makes sure the transform node holds real bounds, seeding them when the element is
			// locked, before they are read.
			this.CreateTransformPropertyIfRequired();
			return GetBoundsCore();
		}

		protected virtual bool SetBoundsCore(FRectangle newBounds, BoundsChanges changes)
		{
			return CreateTransformPropertyIfRequired().SetBoundsPart(newBounds, changes);
		}

		protected virtual FRectangle GetBoundsCore()
		{
			return GetCompositeTransformProperty().GetScaledBounds();
		}

		/// <summary>
		/// A valid clip rectangle replaces the children's extent: with includeClipRegion the result
		/// is the union of the incoming bounds and the clip rectangle, otherwise the clip rectangle
		/// alone. For example, (0,0,10,10) and a clip of (5,5,20,20) give (0,0,25,25). The base
		/// result, computed on a copy, is used only when there is no valid clip.
		/// </summary>
		internal sealed override bool UnionBounds(bool includeClipRegion, ref FRectangle bounds)
		{
			FRectangle copy = bounds;
			bool retVal = base.UnionBounds(includeClipRegion, ref copy);
			if (this.ClipRectangleIsValid)
			{
				if (includeClipRegion)
					bounds = FRectangle.Union(bounds, this.ClipRectangle);
				else
					bounds = this.ClipRectangle;
				return true;
			}
			bounds = copy;
			return retVal;
		}

		// Gets or sets the rectangle used to clip the children of this Picture.
		[Description("A rectangle used to clip this Sub Picture. If Width or Height are 0, the property is not used.")]
		[Category("Geometry")]
		public FRectangle ClipRectangle
		{
			get
			{
				// An unset clip reads as FRectangle.Empty.
				ClipState valueProperty = this.clippingRectangle;
				if (valueProperty == null)
					return FRectangle.Empty;
				return valueProperty.clipBounds;
			}
			// An all-zero rectangle removes the clip entirely, and an unchanged value sends no
			// notification.
			set
			{
				// if setting to empty rectange (=0,0,0,0) to reset
				if (value.X == 0 && value.Y == 0 && value.Width==0 && value.Height == 0)
				{
					ResetClipRectangle();
					return;
				}
				if (this.clippingRectangle == null)
				{
					this.clippingRectangle = new ClipState();
				}
				else if (this.clippingRectangle.clipBounds == value)
				{
					return;
				}
				this.clippingRectangle.clipBounds = value;
				// Changing the clip alters drawn and hit areas, so it requests a layout pass.
				NotifyChange(ChangeKind.Layout);
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ClipRectangleIsSet
		{
			// Any nonzero X or Y, or a positive size, counts as set; PointPassesClip uses this
			// test while drawing uses ClipRectangleIsValid, which also needs positive width and
			// height.
			get
			{
				if (this.clippingRectangle == null)
					return false;
				FRectangle clip = this.clippingRectangle.clipBounds;
				return clip.X != 0 || clip.Y != 0 || clip.Width > 0 || clip.Height > 0;
			}
		}

		/// <summary>
		/// Found by designer serialization through the ShouldSerialize naming pattern.
		/// </summary>
		internal bool ShouldSerializeClipRectangle()
		{
			return this.ClipRectangleIsSet;
		}

		public void ResetClipRectangle()
		{
			// Notifies only when a clip actually existed.
			if (this.clippingRectangle == null)
				return;
			this.clippingRectangle = null;
			NotifyChange(ChangeKind.Layout);
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ClipRectangleIsValid
		{
			// Drawing pushes and pops the clip only when this is true, so a rectangle with zero
			// width or height has no effect on painting.
			get
			{
				if (this.clippingRectangle == null)
					return false;
				FRectangle r = this.clippingRectangle.clipBounds;
				return (r.Width > 0 && r.Height > 0);
			}
		}

		// <summary>
		// A rectangle allows a Canvas or Designer to automatically manage scrolling like a form with scrollbars.
		// </summary>
		[Description("The area guaranteed to be scrollable when displayed in a Canvas or Designer. If set to (0, 0, 0, 0), the ScrollableArea property is not used.")]
		[Category("Geometry")]
		public FRectangle ScrollableArea
		{
			get
			{
				// Node 19 holds the scrollable area; when it is absent the area reads as empty.
				BoundsElement property = (BoundsElement)GetPropertyNode(19);
				if (property == null)
					return FRectangle.Empty;
				return property.GetBounds();
			}
			set
			{
				if (value == this.ScrollableArea)
					return;
				// All zeros removes node 19 rather than storing an empty rectangle, and an
				// unchanged value returns before the Canvas is told to recompute scrolling.
				if (value.X == 0 && value.Y == 0 && value.Width == 0 && value.Height == 0)
					ClearProperty(19);
				else
					((BoundsElement)EnsurePropertyNode(19)).SetBounds(value);
				Canvas canvas = this.Control as Canvas;
				if (canvas != null)
					canvas.InvalidateScrollableArea();
			}
		}

		[Browsable(false)]
		public bool ScrollableAreaIsSet
		{
			get
			{
				FRectangle area = this.ScrollableArea;
				return !(area.X == 0 && area.Y == 0 && area.Width == 0 && area.Height == 0);
			}
		}

		internal bool ShouldSerializeScrollableArea()
		{
			return this.ScrollableAreaIsSet;
		}

		public void ResetScrollableArea()
		{
			this.ScrollableArea = FRectangle.Empty;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FRectangle EraseRectangle
		{
			get
			{
				EmptyRectangleElement property = (EmptyRectangleElement)GetPropertyNode(9);
				if (property == null)
					return FRectangle.Empty;
				return property.GetBounds();
			}
			set
			{
				// Only width and height are tested, so a zero-size rectangle at any position
				// clears the node and unpins the picture.
				if (value.Width == 0 && value.Height == 0)
				{
					ClearProperty(9);
					elementState.SetPinned(false);
				}
				else
				{
					((EmptyRectangleElement)EnsurePropertyNode(9)).SetBounds(value);
					elementState.SetPinned(true);
				}
			}
		}

		//************************************************************
		// Matrix

		public override FMatrix GetChildToParentMatrix()
		{
			// A child's coordinates reach this picture's parent through the transform node's
			// translation alone.
			return GetCompositeTransformProperty().GetTranslation();
		}

		public override FMatrix GetParentToDeviceMatrix()
		{
			// A top-level picture maps its page units to device pixels; a nested one uses the base
			// chain through its parent.
			if (Parent == null)
				return GetPageToDeviceScaling();
			return base.GetParentToDeviceMatrix();
		}

		//************************************************************
		// Transform Holders

		internal sealed override ElementTransform GetTransformationHolder()
		{
			// Both holders resolve to node 0, which GetCompositeTransformProperty creates on
			// demand.
			return GetCompositeTransformProperty();
		}

		internal sealed override ElementTransform EnsureTransformationHolder()
		{
			return GetCompositeTransformProperty();
		}

		internal sealed override void EnsureBounds()
		{
			// Bounds need materializing only while the element is locked; otherwise the transform
			// already holds them.
			if (elementState.IsLocked())
				CreateTransformPropertyIfRequired();
		}

		/// <summary>
		/// When the element is locked, the transform's bounds are seeded from
		/// base.ResetTextAppearance2 and the lock is cleared, so this seeding happens once until
		/// the element is locked again. A missing node throws rather than returning null.
		/// </summary>
		private BoundedElementTransform CreateTransformPropertyIfRequired()
		{
			BoundedElementTransform property = GetCompositeTransformProperty();
			Check.Operation(property != null, "Cannot create CompositeTransformProperty.");
			if (elementState.IsLocked())
			{
				property.SetBounds(base.ResetTextAppearance2());
				elementState.SetLocked(false);
			}
			return property;
		}

		private BoundedElementTransform GetCompositeTransformProperty()
		{
			return (BoundedElementTransform)EnsurePropertyNode(0);
		}

		/// <summary>
		/// Converts a page offset to device pixels and rounds it. A result of 0,0 returns false and
		/// leaves offset unchanged. Otherwise offset becomes that whole-pixel shift in page units
		/// and the clip region, if any, shifts by the same pixels. With scaling 2, (1.3,0.2)
		/// becomes (2.6,0.4) in device units; rounding that to (3,0) sets offset to (1.5,0).
		/// </summary>
		internal bool TryRoundTranslation(ref Vector offset)
		{
			int x, y;
			ClipRegionState translation;
			Scaling pageSize = GetPageToDeviceScaling();
			Vector position = pageSize * offset;
			x = CoordMath.Round(position.X);
			y = CoordMath.Round(position.Y);
			if (x==0 && y==0)
				return false;
			offset = new Vector(x, y)/pageSize;
			translation = (ClipRegionState)GetPropertyNode(15);
			if (translation!=null)
				translation.Translate(x, y);
			return true;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ScrollingMode ScrollingMode
		{
			// Read by Render: FastNoFlicker is passed to PaintTo as its final argument.
			get
			{
				return elementState.GetScrollingMode();
			}
			set
			{
				elementState.SetScrollingMode(value);
			}
		}

		//************************************************************
		// Sub Picture Tools

		public void ZoomToParentRectangle(FRectangle parentRectangle)
		{
			if (parentRectangle.Width <= 0 && parentRectangle.Height <= 0)
				return;
			FRectangle parentAbsBounds;
			Vector center;
			FRectangle clipRect;
			FMatrix matrix = Matrix;
			matrix = matrix.Inverse;
			parentAbsBounds = matrix.TransformRectangle(parentRectangle);
			center = parentAbsBounds.Center;
			clipRect = this.ClipRectangle;
			if (clipRect.Width == 0 || clipRect.Height == 0)
				return;
			ScalingTranslation zoom = new ScalingTranslation(parentAbsBounds, clipRect);
			// Keeping the smaller scale means the whole rectangle fits inside the clip even when
			// their aspect ratios differ.
			if (zoom.ScaleX > zoom.ScaleY)
				zoom.ScaleX = zoom.ScaleY;
			else
				zoom.ScaleY = zoom.ScaleX;
			TransformationReference = Belvefen.Drawing.TransformationReference.CreateAbsolute(0, 0);
			ResetTransformation();
			Scaling = zoom.Scaling;
			// The translation maps the rectangle's center onto the clip's center: with center
			// (50,50), scale 2 and clip (0,0,200,100) it is (0,-50), and the center lands at
			// (100,50).
			Translation = -(center * zoom.Scaling - new Vector((SizeF)clipRect.Size) / 2f) + clipRect.Location;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Control Control
		{
			get
			{
				// The control is returned only while the overlay mode flag is set, even if the
				// host node holds one.
				if (elementState.IsOverlayMode())
				{
					ControlHost controlProperty = (ControlHost)GetPropertyNode(1);
					if (controlProperty!=null)
						return controlProperty.GetControl();
				}
				return null;
			}
			set
			{
				ControlHost controlProperty = (ControlHost)EnsurePropertyNode(1);
				// Assigning the control already held does nothing. Setting null also resets clip
				// region node 15, so Render and Invalidate stop working until a control is
				// attached again.
				if (controlProperty == null || object.ReferenceEquals(controlProperty.GetControl(), value))
					return;
				controlProperty.SetControl(value);
				if (value==null)
					ResetProperty(15);
				OnPropertyChanged("Control");
			}
		}

		internal bool IsInitializingInternal()
		{
			// Returns the same overlay mode flag that the Control getter tests.
			return elementState.IsOverlayMode();
		}

		internal void AttachControl(Control control)
		{
			// Attaching makes this picture top-level, because it is first removed from any parent.
			RemoveFromParent();
			control.Paint += new PaintEventHandler(control_Paint);
			control.Resize += new EventHandler(control_Resize);
			control.MouseEnter += new EventHandler(control_MouseEnter);
			control.MouseLeave += new EventHandler(control_MouseLeave);
			control.MouseDown += new MouseEventHandler(control_MouseDown);
			control.MouseUp += new MouseEventHandler(control_MouseUp);
			control.MouseWheel += new MouseEventHandler(control_MouseWheel);
			control.Click += new EventHandler(control_Click);
			control.DoubleClick += new EventHandler(control_DoubleClick);
			control.Disposed += new EventHandler(control_Disposed);
			IDisplaySurface surface = control as IDisplaySurface;
			if (surface != null)
			{
				// A surface reports moves through IdleMouseMove instead of the control's MouseMove
				// event, and its Picture is pointed back at this instance.
				surface.IdleMouseMove += new MouseEventHandler(control_MouseMove);
				surface.Picture = this;
			}
			else
				control.MouseMove += new MouseEventHandler(control_MouseMove);
				
			// Node 15 is the clip region that Render, Invalidate and TryRoundTranslation work on;
			// NotifyChange then schedules the first layout.
			EnsurePropertyNode(15);
			NotifyChange(ChangeKind.Layout);
		}

		/// <summary>
		/// Undoes AttachControl's subscriptions; the surface's Picture is cleared only if it still
		/// points here, and the picture is taken off Display's dirty list so no queued repaint
		/// targets the control.
		/// </summary>
		internal void DetachControl(Control control)
		{
			IDisplaySurface surface = control as IDisplaySurface;
			if (surface != null)
			{
				surface.IdleMouseMove -= new MouseEventHandler(control_MouseMove);
				if (surface.Picture == this)
					surface.Picture = null;
			}
			else
				control.MouseMove -= new MouseEventHandler(control_MouseMove);
			control.Paint -= new PaintEventHandler(control_Paint);
			control.Resize -= new EventHandler(control_Resize);
			control.MouseEnter -= new EventHandler(control_MouseEnter);
			control.MouseLeave -= new EventHandler(control_MouseLeave);
			control.MouseDown -= new MouseEventHandler(control_MouseDown);
			control.MouseUp -= new MouseEventHandler(control_MouseUp);
			control.MouseWheel -= new MouseEventHandler(control_MouseWheel);
			control.Click -= new EventHandler(control_Click);
			control.DoubleClick -= new EventHandler(control_DoubleClick);
			control.Disposed -= new EventHandler(control_Disposed);
			Display.RemoveDirtyPicture(this);
		}

		private void control_MouseEnter(object sender, EventArgs e)
		{
			lock (mouseSync)
			{
				// Entering starts clean: hover and click tracking are cleared, and any elements
				// still recorded as affected get MouseLeave.
				this.ResetMouseState();
				this.ResetAffectedElements();
			}
		}

		private void control_MouseLeave(object sender, EventArgs e)
		{
			lock (mouseSync)
			{
				this.ResetMouseState();
				// Leaving the control also ends any capture, whichever element holds it.
				EndCapture(null);
				this.ResetAffectedElements();
			}
		}

		/// <summary>
		/// Clears hover tracking and the recorded press list, but not capture or the affected
		/// chain.
		/// </summary>
		private void ResetMouseState()
		{
			mouseEnteredElement = null;
			mouseHoverElement = null;
			this.ResetClickList();
		}

		/// <summary>
		/// Builds the affected chain, which raises enter and leave, then gives OnMouseMove to each
		/// element in order until one sets Handled, passes an unhandled move to the surface, and
		/// updates hover tracking on the first element of the chain. TryEnter drops the move when
		/// another thread holds mouseSync; the same thread re-enters, since Monitor is reentrant.
		/// </summary>
		private void control_MouseMove(object sender, MouseEventArgs e)
		{
			ElementMouseEventArgs args = null;
			if (!Monitor.TryEnter(mouseSync))
				return;
			try
			{
				args = GetMouseEventArgs();

				if (!this.SetMouseEventArgs(e, args))
				{
					// With no hit and no capture, hover and click tracking are cleared.
					ResetMouseState();
					return;
				}
				for (int j=0; j<args.AffectedElements.Count; j++)
				{
					Element element = args.AffectedElements[j];
					if (element==null)
						continue;
					args.SetAffectedElement(element);
					element.OnMouseMove(args);
					if (args.Handled)
						break;
				}

				if (args.AffectedElements.Count == 0)
				{
					ResetMouseState();
					return;
				}

				if (!args.Handled)
				{
					IDisplaySurface surface = this.Control as IDisplaySurface;
					if (surface != null)
					{
						surface.OnPictureMouseMove(args);
					}
				}

				// The first entry is the innermost element of the chain, so hover timing follows
				// the deepest element under the pointer.
				Picture.SetMouseHover(args.AffectedElements[0], e);
			}
			finally
			{
				// Args are released only when they were taken, which keeps the pool depth
				// balanced.
				if (args!=null)
					FreeMouseEventArgs();
				Monitor.Exit(mouseSync);
			}
		}

		/// <summary>
		/// Same dispatch as a move, calling OnMouseUp and then OnPictureMouseUp when unhandled;
		/// hover and click tracking are left as they are.
		/// </summary>
		private void control_MouseUp(object sender, MouseEventArgs e)
		{
			ElementMouseEventArgs args = null;
			if (!Monitor.TryEnter(mouseSync))
				return;
			try
			{
				args = GetMouseEventArgs();
				if (!this.SetMouseEventArgs(e, args))
					return;
				for (int j=0; j<args.AffectedElements.Count; j++)
				{
					Element element = args.AffectedElements[j];
					if (element==null)
						continue;
					args.SetAffectedElement(element);
					element.OnMouseUp(args);
					if (args.Handled)
						break;
				}
				if (!args.Handled)
				{
					IDisplaySurface surface = this.Control as IDisplaySurface;
					if (surface != null)
					{
						surface.OnPictureMouseUp(args);
					}
				}
			}
			finally
			{
				if (args!=null)
					FreeMouseEventArgs();
				Monitor.Exit(mouseSync);
			}
		}

		/// <summary>
		/// Records which elements received the press: the list is cleared first, and after dispatch
		/// the whole affected chain is stored so that a later Click or DoubleClick reaches only
		/// those elements. Without a control host there is no list and the press is ignored.
		/// </summary>
		private void control_MouseDown(object sender, MouseEventArgs e)
		{
			ElementMouseEventArgs args = null;
			if (!Monitor.TryEnter(mouseSync))
				return;
			try
			{
				args = GetMouseEventArgs();
				ElementCollection clickedList = GetClickedList();
				if (clickedList==null)
					return;
				clickedList.Clear();
				if (!this.SetMouseEventArgs(e, args))
					return;
				for (int j=0; j<args.AffectedElements.Count; j++)
				{
					Element element = args.AffectedElements[j];
					if (element==null)
						continue;
					args.SetAffectedElement(element);
					element.OnMouseDown(args);
					if (args.Handled)
						break;
				}
				if (!args.Handled)
				{
					IDisplaySurface surface = this.Control as IDisplaySurface;
					if (surface != null)
					{
						surface.OnPictureMouseDown(args);
					}
				}
				clickedList.AddRange(args.AffectedElements);
			}
			finally
			{
				if (args!=null)
					FreeMouseEventArgs();
				Monitor.Exit(mouseSync);
			}
		}

		/// <summary>
		/// Same dispatch pattern, calling OnMouseWheel and then OnPictureMouseWheel when unhandled.
		/// </summary>
		private void control_MouseWheel(object sender, MouseEventArgs e)
		{
			ElementMouseEventArgs args = null;
			if (!Monitor.TryEnter(mouseSync))
				return;
			try
			{
				args = GetMouseEventArgs();
				if (!this.SetMouseEventArgs(e, args))
					return;
				for (int j=0; j<args.AffectedElements.Count; j++)
				{
					Element element = args.AffectedElements[j];
					if (element==null)
						continue;
					args.SetAffectedElement(element);
					element.OnMouseWheel(args);
					if (args.Handled)
						break;
				}
				if (!args.Handled)
				{
					IDisplaySurface surface = this.Control as IDisplaySurface;
					if (surface != null)
					{
						surface.OnPictureMouseWheel(args);
					}
				}
			}
			finally
			{
				if (args!=null)
					FreeMouseEventArgs();
				Monitor.Exit(mouseSync);
			}
		}

		//************************************************************
		// Raising events for tracked input variables - editors listen to these events.

		private void control_Click(object sender, EventArgs e)
		{
			this.ProcessMouseEvent(ElementMouseEvent.Click);
		}

		private void control_DoubleClick(object sender, EventArgs e)
		{
			this.ProcessMouseEvent(ElementMouseEvent.DoubleClick);
			// Clearing the press list means the next click must start with a new mouse down.
			this.ResetClickList();
		}

		/// <summary>
		/// Raises Click, DoubleClick or Hover over a copy of the current chain, so handlers that
		/// change the chain do not disturb the loop. For clicks, elements are skipped until one
		/// that appears in the press list; that one and every later, outer element receive the
		/// event. With chain [rect, group, picture] and presses on [group, picture], rect is
		/// skipped and group and picture get Click.
		/// </summary>
		private void ProcessMouseEvent(ElementMouseEvent mouseEvent)
		{
			if (!Monitor.TryEnter(mouseSync))
				return;
			try
			{
				InputEventArgs input;
				bool lastElementClicked;
				ElementCollection clickedList;
				IDisplaySurface surface;
				ElementCollection affectedElements = this.GetAffectedElements();
				if (affectedElements == null || affectedElements.Count == 0)
					return;
				try
				{
					input = GetInputEventArgs();
					input.CopyAffectedElements(affectedElements);
					lastElementClicked = false;
					clickedList = null;
					foreach (Element element in input.AffectedElements)
					{
						// clear all other click tracking if not hover and this element did not receive a mouse down
						if (mouseEvent == ElementMouseEvent.Click || mouseEvent == ElementMouseEvent.DoubleClick)
						{
							if (!lastElementClicked)
							{
								if (clickedList == null)
								{
									clickedList = this.GetClickedList();
									// No host means no press list; the inner finally still
									// releases the args.
									if (clickedList == null)
										return;
								}
								lastElementClicked = clickedList.IndexOf(element) >= 0;
								if (!lastElementClicked)
									continue;
							}
						}
						switch (mouseEvent)
						{
						case ElementMouseEvent.Click:
							element.OnClick(input);
							break;
						case ElementMouseEvent.DoubleClick:
							element.OnDoubleClick(input);
							break;
						case ElementMouseEvent.Hover:
							element.OnMouseHover(input);
							break;
						}
						if (input.Handled)
							break;
					}
					// Hover needs no preceding press; it reaches the surface like the elements.
					if ((lastElementClicked || mouseEvent == ElementMouseEvent.Hover) && !input.Handled)
					{
						surface = this.Control as IDisplaySurface;
						if (surface != null)
						{
							switch (mouseEvent)
							{
							default:
								return;
							case ElementMouseEvent.Click:
								surface.OnPictureClick(input);
								break;
							case ElementMouseEvent.DoubleClick:
								surface.OnPictureDoubleClick(input);
								break;
							case ElementMouseEvent.Hover:
								surface.OnPictureMouseHover(input);
								break;
							}
						}
					}
				}
				finally
				{
					FreeInputEventArgs();
				}
			}
			finally
			{
				Monitor.Exit(mouseSync);
			}
		}

		//************************************************************
		// Mouse Event Helpers

		private bool SetMouseEventArgs(MouseEventArgs e, ElementMouseEventArgs args)
		{
			// The device point is converted to page units before the chain is built.
			args.SetDataArguments(e, PointDeviceToPage(new Vector(e.X, e.Y)));
			if (mouseClickElement != null)
			{
				ElementCollection elements = args.AffectedElements;
				// During capture the chain is the capturer and its ancestors, whatever lies under
				// the pointer, so a drag keeps reaching it outside its shape.
				for (Element element = mouseClickElement; element != null; element = element.Parent)
				{
					elements.Add(element);
				}
				// Both branches go through SetAffectedElements, which raises enter and leave
				// before the caller dispatches the event itself.
				this.SetAffectedElements(args.AffectedElements);
				return true;
			}
			if (HitTestStack(args.DevicePoint, args.AffectedElements))
			{
				this.SetAffectedElements(args.AffectedElements);
				return true;
			}	
			// A miss with no capture raises MouseLeave for the whole previous chain and returns
			// false.
			this.ResetAffectedElements();
			return false;
		}

		private ElementCollection GetAffectedElements()
		{
			// The host's element list holds the chain from the previous event, and its secondary
			// list, read by GetClickedList, holds the elements that received the last press.
			ControlHost p = (ControlHost)this.GetPropertyNode(1);
			if (p == null)
				return null;
			return p.GetElement();
		}

		private ElementCollection GetClickedList()
		{
			ControlHost p = (ControlHost)this.GetPropertyNode(1);
			if (p == null)
				return null;
			return p.GetSecondaryElements();
		}

		private void ResetClickList()
		{
			ElementCollection clickedList = this.GetClickedList();
			if (clickedList != null)
				clickedList.Clear();
		}

		// <summary>
		// Compares the elements now affected by the mouse with the previous result,
		// raising mouse leave and mouse enter events to the affected parties.
		// </summary>
		private void SetAffectedElements(ElementCollection elements)
		{
			ElementCollection results = this.GetAffectedElements();
			if (results==null)
				return;
			try
			{
				InputEventArgs leaveArgs = GetInputEventArgs();
				ElementCollection leftElements = leaveArgs.AffectedElements;
				int i;
				bool match = true;
				int candidate = elements.Count-1;
				for (i=results.Count-1; i>=0; i--)
				{
					// add this old element to leftElements array if it is not in the new elements array
					Element element = results[i];
					if (match)
						match = candidate>=0 && ReferenceEquals(element, elements[candidate--]);
					if (!match)
					{
						leftElements.Insert(0, element);
					}
				}				
				ProcessMouseLeave(leaveArgs);
				// append the newly entered elements to raise their MouseEnter events
				foreach (Element element in elements)
				{
					if (results.IndexOf(element) < 0)
						leftElements.Add(element);
				}
				try
				{
					foreach (Element element in leftElements)
					{
						element.OnMouseEnter(leaveArgs);
						if (leaveArgs.Handled)
							break;
					}
					// The surface gets OnPictureMouseEnter only when the last entry of that list
					// is this picture and no element set Handled.
					if (!leaveArgs.Handled && leftElements.Count > 0 && leftElements[leftElements.Count-1] == this)
					{
						IDisplaySurface surface = this.Control as IDisplaySurface;
						if (surface != null)
						{
							surface.OnPictureMouseEnter(leaveArgs);
						}						
					}
				}
				catch
				{
				}
			}
			finally
			{
				// The args are released even if handlers throw, then the new chain is copied into
				// the host list to become the previous chain.
				FreeInputEventArgs();
			}

			// each mouse move input test removes old values and sets new ones
			results.Clear();
			((ListBase)elements).CopyStateTo(results);
		}

		private void ResetAffectedElements()
		{
			// Sends MouseLeave to every element of the previous chain, then empties it; without a
			// host it does nothing.
			ElementCollection results = this.GetAffectedElements();
			if (results==null)
				return;
			try
			{
				InputEventArgs leaveArgs = GetInputEventArgs();
				leaveArgs.CopyAffectedElements(results);
				ProcessMouseLeave(leaveArgs);
			}
			finally
			{
				FreeInputEventArgs();
			}
			results.Clear();
		}

		//************************************************************
		// Display Events

		[Description("Enables custom drawing code to expand the clip region during the display of a top-level Picture.")]
		public event DrawEventHandler ComputeClipRegion
		{
			add
			{
				// Handlers are stored in the element's handler list under the static ids rather
				// than in delegate fields.
				this.AddHandler(computeClipRegionEventId, value);
			}
			remove
			{
				this.RemoveHandler(computeClipRegionEventId, value);
			}
		}

		[Description("Raised to clear the background of a top-level Picture.")]
		public event DrawEventHandler DrawBackground
		{
			add
			{
				this.AddHandler(drawBackgroundEventId, value);
			}
			remove
			{
				this.RemoveHandler(drawBackgroundEventId, value);
			}
		}

		[Description("Enables custom drawing code to draw over a top-level Picture during the display pass.")]
		public event DrawEventHandler DrawOverlay
		{
			add
			{
				this.AddHandler(drawOverlayEventId, value);
			}
			remove
			{
				this.RemoveHandler(drawOverlayEventId, value);
			}
		}

		/// <summary>
		/// One static instance shared by every Render call; Render calls Initialize before each use
		/// and Reset afterwards.
		/// </summary>
		private static readonly DrawEventArgs drawArgs = new DrawEventArgs();

		protected override Element CloneCore()
		{
			return new Picture(this);
		}

		// <summary>
		// Creates a System.Windows.Forms.Form, embedding a Canvas from the base library
		// and displaying this Picture as the Canvas.Picture property.
		// </summary>
		// <param name="padding">The padding around the canvas.</param>
		public Form DisplayInForm(Size padding)
		{
			Form form;
			Canvas canvas;
			Picture picture = this;
			if (Parent != null)
			{
				picture = (Picture)this.Clone();
			}
			form = new Form();
			form.SuspendLayout();
			canvas = new Canvas();
			canvas.Dock = DockStyle.Fill;
			picture.Control = canvas;
			form.Controls.Add(canvas);
			
			// size
			RectangleF deviceBounds = (RectangleF)picture.DeviceBounds;
			Size formSize = new Size((int)Math.Ceiling(deviceBounds.Width + 2*padding.Width), (int)Math.Ceiling(deviceBounds.Height + 2*padding.Height));
			Size screenSize = Screen.FromControl(form).WorkingArea.Size;
			int frameWidth = 2 * SystemInformation.FrameBorderSize.Width;
			int frameHeight = 2 * SystemInformation.FrameBorderSize.Height;
			int captionHeight = SystemInformation.CaptionHeight;
			Size maxBounds = new Size(screenSize.Width - frameWidth, screenSize.Height - frameHeight - captionHeight);
			if (formSize.Width>maxBounds.Width)
				formSize.Width = maxBounds.Width;
			if (formSize.Height>maxBounds.Height)
				formSize.Height = maxBounds.Height;
			form.ClientSize = formSize;
		
			// picture
			canvas.PicturePadding = padding;
			canvas.PictureVerticalAlignment = VerticalAlignment.Center;

			form.ResumeLayout(true);

			// AutoSizePicture is turned on only after ResumeLayout, once the client size above has
			// been applied.
			canvas.AutoSizePicture = true;
			return form;
		}

		//************************************************************
        // Picture Overrides

		internal override void NotifyChange(ChangeKind change)
		{
            // Changes are refused while a display pass is running.
            ThrowIfInDisplayPass();

			BoundedElementTransform transform = null;
			// A translation or transform change on a complex transform is promoted to a bounds
			// change.
			if (change == ChangeKind.Translation || change == ChangeKind.Transform)
			{
				transform = GetCompositeTransformProperty();
				if (transform != null && ((ElementTransform)transform).HasComplexTransform())
					change = ChangeKind.Bounds;
			}
            bool wasLocked = elementState.IsLocked();
            ChangeKind parentChange;
            bool notifyParent, notifyDisplay;
            // AdvanceStateDetailed decides whether anything needs to spread: a nested picture
            // passes the change to its parent, and a root picture in overlay mode is queued on
            // Display's dirty list when notifyDisplay is set.
            if (elementState.AdvanceStateDetailed(change, out parentChange, out notifyParent, out notifyDisplay))
            {
                if (this.Parent != null)
                    this.Parent.ApplyChildChange(this, parentChange, notifyParent);
                else if (this.IsInitializingInternal() & notifyDisplay)
                    Display.AddDirtyPicture(this);
            }
			// When the change flipped the locked state, the transform node is looked up again and
			// GetElement is called on it.
			if (wasLocked != elementState.IsLocked())
			{
				if (transform == null)
					transform = GetCompositeTransformProperty();
				if (transform != null)
					((ElementTransform)transform).GetElement();
			}
		}

		//************************************************************
		// Display

		public void MakeElementsShareable()
		{
			FRectangle eraseRect;
			// Every child is marked shareable; the erase rectangle taken from the transform is
			// then grown by 4 and stored, which also pins the picture.
			foreach (Element element in this.Children)
			{
				element.Shareable = true;
			}
			eraseRect = CreateTransformPropertyIfRequired().HasComplexTransform();
			eraseRect.Inflate(4, 4);
			this.EraseRectangle = eraseRect;
		}

		public void Invalidate(System.Drawing.Rectangle rectangle)
		{
			// Without clip region node 15, meaning no control attached, invalidation does nothing.
			ClipRegionState p = (ClipRegionState)GetPropertyNode(15);
			if (p == null)
				return;
			// An empty rectangle adds no area but still sends a Redraw notification.
			if (!rectangle.IsEmpty)
				p.AddClipRect(rectangle);
			NotifyChange(ChangeKind.Redraw);
		}

		public void Invalidate()
		{
			Invalidate(System.Drawing.Rectangle.Empty);
		}

		private void control_Disposed(object sender, EventArgs e)
		{
			// Going through the Control setter also resets the clip region node.
			Control = null;
		}

		private void control_Resize(object sender, EventArgs e)
		{
		}

		private void control_Paint(object sender, PaintEventArgs e)
		{
			System.Windows.Forms.Control control = sender as System.Windows.Forms.Control;
			if (control == null)
				return;
			// Holding Display.SyncRoot keeps painting from running alongside other work that locks
			// the same object.
			lock (Display.SyncRoot)
			{
				this.Render(control, e);
			}
		}

		public bool AnimationUpdate()
		{
			// Draws to the attached control without a paint event; with no control, Render returns
			// true.
			return this.Render(this.Control, null);
		}

		/// <summary>
		/// Returns false, with nothing painted, for a zero-size client area, a display pass already
		/// in progress, a missing clip region, or any exception. Otherwise it runs Draw,
		/// ComputeClipRegion, the background, CanDraw and the overlay in that order, then paints
		/// the region.
		/// </summary>
		private bool Render(System.Windows.Forms.Control control, PaintEventArgs e)
		{
			if (control==null)
				return true;
			DrawContext drawContext;
			ClipRegionState clipRegion;
			bool draw;
			TranslucentForm translucentForm;
			DrawEventArgs drawArgs;
			Canvas canvas;
			Size controlSize = control.ClientSize;
			if (controlSize.Width == 0 || controlSize.Height == 0)
				return false;
			canvas = control as Canvas;
			if (canvas != null)
				canvas.UpdateScrollableArea();
			translucentForm = control as TranslucentForm;
			// A translucent form is treated as one only when translucency is both available and
			// switched on; otherwise it is painted like any other control.
			if (translucentForm!=null)
			{
				if (translucentForm.TranslucencyAvailable && translucentForm.Translucent)
					controlSize = translucentForm.ClientSize;
				else
					translucentForm = null;
			}
			drawContext = DrawContext.PrimaryContext;
			// rendering must not start inside a display pass.
			if (drawContext.InDisplayPass)
				return false;
			draw = true;
			try
			{
				clipRegion = (ClipRegionState)GetPropertyNode(15);
				if (clipRegion == null)
					return false;
				clipRegion.BeginDraw(drawContext, canvas, controlSize, false, elementState.IsSpanBound(), translucentForm != null);
				try
				{
					bool flagsSaved = false;
					// For an infinite clip region the flags are saved before Draw and cleared
					// after it.
					if (clipRegion.IsInfinite())
					{
						drawContext.SaveFlags();
						flagsSaved = true;
					}
					try
					{
						drawContext.PushPicture(this);
						// Fill stays suppressed only during this first Draw pass and is turned
						// back on in the finally block.
						drawContext.fillSuppressed = true;
						this.Draw(drawContext);
					}
					finally
					{
						drawContext.ResetPageUnitScale();
						drawContext.fillSuppressed = false;
					}
					if (flagsSaved)
						drawContext.ClearFlags();
					drawArgs = Picture.drawArgs;
					drawArgs.Initialize(drawContext, control, this);
					// Handlers run before the context is attached, so they can still widen the
					// region the rest of the pass will paint.
					OnComputeClipRegion(drawArgs);

					clipRegion.AttachContext(drawContext);

					bool backgroundDrawn = false;
					// Background drawing is skipped when nothing is left to clip to, and the flags
					// are restored only when it ran.
					if (!clipRegion.IsClipEmpty())
					{
						OnDrawBackground(drawArgs);
						drawContext.RestoreFlags();
						backgroundDrawn = true;
					}
					try
					{
						drawContext.PushPicture(this);
						// A CanDraw that throws counts as no draw, and the overlay is then
						// skipped.
						draw = this.CanDraw(drawContext);
					}
					catch
					{
						draw = false;
					}
					drawContext.ResetPageUnitScale();
					if (draw)
					{
						try
						{
							// The context is detached first so overlay drawing is not bound to the
							// clip region.
							clipRegion.DetachContext(drawContext);
							OnDrawOverlay(drawArgs);
						}
						catch
						{
							draw = false;
						}
					}
					drawArgs.Reset();
					if (backgroundDrawn)
						drawContext.ClearFlags();
				}
				finally
				{
					// Translucent forms get the region through PaintTranslucent; other controls
					// add the paint event's clip rectangle and then paint. When draw is false, the
					// region is reset so stale areas are dropped.
					if (translucentForm!=null)
					{
						if (draw)
							clipRegion.PaintTranslucent(drawContext, translucentForm);
						else
							clipRegion.Reset();
					}
					else
					{
						if (e!=null)
							clipRegion.AddClipRect(e.ClipRectangle);
						if (draw)
						{
							// A failed paint turns the result false, which AnimationUpdate callers
							// see.
							if (!clipRegion.PaintTo(drawContext, control, elementState.GetScrollingMode() == ScrollingMode.FastNoFlicker))
								draw = false;
						}
						else
							clipRegion.Reset();
					}
				}
			}
			catch
			{
				draw = false;
			}
			finally
			{
				// The shared primary context is always reset, even after an exception.
				drawContext.ResetState();
			}
			return draw;
		}

		protected virtual void OnComputeClipRegion(DrawEventArgs drawArgs)
		{
			DrawEventHandler eh;
			eh = GetHandler(computeClipRegionEventId) as DrawEventHandler;
			if (eh != null)
				eh(this, drawArgs);
		}

		/// <summary>
		/// Attaching a handler replaces the built-in background clear; without one,
		/// drawArgs.DrawBackground runs.
		/// </summary>
		protected virtual void OnDrawBackground(DrawEventArgs drawArgs)
		{
			Check.ArgumentNotNull(drawArgs, "drawArgs");
			DrawEventHandler eh;
			eh = GetHandler(drawBackgroundEventId) as DrawEventHandler;
			if (eh != null)
				eh(this, drawArgs);
			else
				drawArgs.DrawBackground();
		}

		protected virtual void OnDrawOverlay(DrawEventArgs drawArgs)
		{
			DrawEventHandler eh;
			eh = GetHandler(drawOverlayEventId) as DrawEventHandler;
			if (eh != null)
				eh(this, drawArgs);
		}

		/// <summary>
		/// Pushes this picture and its clip, lets the properties render, then draws either every
		/// child, when the outer boundary flag is set, or only the elements on the prepare list.
		/// Without a pending boundary, the prepared elements' draw state is cleared and nothing is
		/// drawn; the finally block still pops what was pushed.
		/// </summary>
		internal sealed override void Draw(DrawContext dc)
		{
			ElementGroup prepareList;
			int i, j, k, prepareCount, childCount, drawCount;
			System.Drawing.Rectangle groupBounds;
			ElementFlags flags = dc.ComposeFlags(elementState);
			((DrawContextBase)dc).PushPicture(this);
			dc.SetPrepareDrawList(null);
			SetClipping(dc);
			try
			{
				elementState.SetDetachedMode(true);
				this.RenderProperties(dc);
				prepareList = dc.GetPrepareDrawList();
				if (!flags.IsBoundaryPending())
				{
					if (prepareList != null)
					{
						for (prepareCount = prepareList.GetCount(), i = 0; i < prepareCount; i++)
						{
							prepareList[i].ClearDrawState();
						}
					}
					return;
				}
				if (flags.IsSpanBound() && !pixelBounds.IsEmpty)
				{
					// Span-bound pixel bounds are shifted by the context's device translation
					// before use.
					pixelBounds.Offset(dc.DeviceTranslationX, dc.DeviceTranslationY);
				}
				if (flags.IsSecondaryMode() && flags.IsInnerBoundary())
				{
					if (flags.IsPathBased())
					{
						dc.AddClipRectangle(pixelBounds);
					}
					dc.AddOuterClipRectangle(this.PaintData_EraseRect(dc));
				}
				if (flags.IsOuterBoundary())
				{
					for (childCount = Children.Count, j = 0; j < childCount; j++)
					{
						Children[j].Draw(dc);
					}
				}
				else if (prepareList != null)
				{
					for (drawCount = prepareList.GetCount(), k = 0; k < drawCount; k++)
					{
						prepareList[k].Draw(dc);
					}
				}
				if (prepareList != null && !prepareList.IsEmpty())
				{
					// The clip region is narrowed to the area the prepared group covers, offset
					// the same way when span-bound.
					groupBounds = prepareList.GetBounds();
					if (flags.IsSpanBound())
					{
						groupBounds.Offset(dc.DeviceTranslationX, dc.DeviceTranslationY);
					}
					dc.GetClipRegionState().ClipTo(groupBounds);
				}
			}
			finally
			{
				this.PrepareProperties(dc);
				// The pop mirrors SetClipping's push, which happens only when the clip is valid.
				if (ClipRectangleIsValid)
				{
					dc.PopClip();
				}
				((DrawContextBase)dc).PopPicture();
				elementState.ClearTransient();
				dc.ClearFlags();
			}
		}

		/// <summary>
		/// Second pass deciding whether children can draw; it returns false as soon as any child
		/// says no or throws. Path-based pictures collect their children's pixel bounds into
		/// pixelBounds and trim them to the clip rectangle. A primary region checks children only
		/// when pixelBounds meets the clip region. When children are not checked, those with
		/// primary work pending get EndPass.
		/// </summary>
		internal sealed override bool CanDraw(DrawContext dc)
		{
			int i, j;
			bool draw, useClipping;
			int count;
			FRectangle pixelClipRect;
			System.Drawing.Rectangle intersect;
			ElementFlags flags = dc.ComposeInverseFlags(elementState);
			((DrawContextBase)dc).PushPicture(this);
			SetClipping(dc);
			draw = true;
			try
			{
				elementState.SetDetachedMode(true);
				this.DrawProperties(dc);
				useClipping = true;
				if (flags.IsPathBased())
				{
					dc.EnterEmptyPixelBounds();
					if (flags.IsSecondaryMode())
					{
						dc.SetParentPixelBounds(this.PaintData_EraseRect(dc));
					}
				}
				else if (flags.IsPrimaryRegion())
				{
					// draw the list only if it is not wholly outside the clip region
					useClipping = dc.IntersectsClipRegion(pixelBounds);
				}

				count = this.Children.Count;
				// Parsed as (IsDetailRegion & useClipping) || IsPathBased, so path-based pictures
				// always check their children.
				if (flags.IsDetailRegion() & useClipping || flags.IsPathBased())
				{
					try
					{
						for (i=0; i<count; i++)
						{
							if (! Children[i].CanDraw(dc))
							{
								draw = false;
								break;
							}
						}
					}
					catch
					{
						draw = false;
					}
				}
				else if (elementState.HasAnyPrimaryPending())
				{
					for (j=0; j<count; j++)
					{
						Children[j].EndPass();
					}
				}

				if (flags.IsPathBased())
				{
					pixelBounds = dc.GetParentPixelBounds();
					if (ClipRectangleIsValid)
					{
						pixelClipRect = this.GetParentToDeviceMatrix().TransformRectangle(this.ClipRectangle);
						intersect = System.Drawing.Rectangle.Intersect(pixelBounds, CoordMath.RectangleToClipBounds(pixelClipRect));
						if (intersect.IsEmpty)
						{
							// An empty intersection keeps the location but gives zero size, so
							// nothing of this picture is painted.
							pixelBounds = new System.Drawing.Rectangle(pixelBounds.Location, System.Drawing.Size.Empty);
						}
						else
							pixelBounds = intersect;
					}
				}
			}
			finally
			{
				if (flags.IsPathBased())
				{
					dc.ExitPixelBounds();
				}
				if (flags.IsPartialPathBased())
				{
					dc.SetParentPixelBounds(pixelBounds);
				}
				this.FinishProperties(dc);
				if (ClipRectangleIsValid)
				{
					// The popped pixel clip is stored, and SetClipping pushes it in the next Draw
					// and CanDraw passes.
					this.clippingRectangle.pixelClip = dc.PopClip();
				}
				((DrawContextBase)dc).PopPicture();
				elementState.ClearHover();
				dc.ClearFlags();
			}
			return draw;
		}

		/// <summary>
		/// Pushes both the stored pixel clip and the world clip bounds, only when the clip
		/// rectangle is valid.
		/// </summary>
		private void SetClipping(DrawContext dc)
		{
			if (ClipRectangleIsValid)
				dc.PushClip(this.clippingRectangle.pixelClip, this.clippingRectangle.clipBounds);
		}

		private System.Drawing.Rectangle PaintData_EraseRect(DrawContext dc)
		{
			// The erase rectangle is mapped into device space and turned into clip bounds.
			return CoordMath.RectangleToClipBounds(dc.WorldToDeviceMatrix.TransformRectangle(EraseRectangle));
		}

		internal override bool DrawHit(DrawContext dc, ElementChain chain)
		{
			// Only a root picture applies its own page units during hit testing, and it resets
			// them in the finally block.
			if (this.Parent == null)
				dc.ApplyPictureUnits(this, true);
			((DrawContextBase)dc).PushPicture(this);
			if (ClipRectangleIsValid)
			{
				// Hit testing pushes only the world clip bounds, with an empty pixel rectangle.
				dc.PushClip(System.Drawing.Rectangle.Empty, this.clippingRectangle.clipBounds);
			}
			try
			{
				return base.DrawHit(dc, chain);
			}
			finally
			{
				if (ClipRectangleIsValid)
				{
					dc.PopClip();
				}
				((DrawContextBase)dc).PopPicture();
				if (this.Parent == null)
					dc.ResetPageUnitScale();
			}
		}

		internal override bool FindHitElement(Vector pixelLocation, out Element element)
		{
			// A point outside the clip rectangle misses at once, without testing any children.
			if (!PointPassesClip(new Vector(pixelLocation.X, pixelLocation.Y)))
			{
				element = null;
				return false;
			}
			return base.FindHitElement(pixelLocation, out element);
		}

		internal override bool CollectHits(Vector pixelLocation, ElementCollection affectedElements)
		{
			if (!PointPassesClip(new Vector(pixelLocation.X, pixelLocation.Y)))
			{
				return false;
			}
			return base.CollectHits(pixelLocation, affectedElements);
		}

		private bool PointPassesClip(Vector pixelLocation)
		{
			// The point is tested in parent coordinates because the clip rectangle is expressed
			// there; a clip that is not set lets every point through.
			if (ClipRectangleIsSet)
			{
				return this.ClipRectangle.Contains(PointDeviceToParent(pixelLocation));
			}
			return true;
		}

		private enum ElementMouseEvent
		{
			Click,
			DoubleClick,
			Hover
		}

		/// <summary>
		/// pixelClip is written by CanDraw and read by SetClipping; clipBounds is in this picture's
		/// page units and is scaled by SetPageValues.
		/// </summary>
		private sealed class ClipState
		{
			public System.Drawing.Rectangle pixelClip;
			public FRectangle clipBounds;

			public ClipState()
			{
			}
		}

	}

}
