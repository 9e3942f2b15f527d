/*
 * Shows a Picture in a Windows Forms form, turning it into a borderless layered window
 * (WS_EX_LAYERED) when translucency is both requested and available, and keeping the form's client
 * area sized to the picture plus a padding margin. Size requests made through Bounds, ClientSize,
 * DesktopBounds and the SetDesktop methods are routed through GetBounds, which rescales the
 * picture and derives the form size from it. SetFormBoundsInternal records the last requested
 * rectangle as pending until ConsumeClientBounds takes it. Mouse events coming from the picture's
 * elements become window operations such as move, aspect-keeping corner resize, minimize,
 * maximize, restore and close, while raw mouse moves are coalesced into one IdleMouseMove per idle
 * cycle. The shared flag m_formSizing stops OnResize from refitting the picture while the form is
 * resizing itself, and BeginInit/EndInit defer applying translucency until initialization ends.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Belvefen.Drawing
{
    public partial class TranslucentForm : Form, ISupportInitialize, IDisplaySurface, IIdleListener
    {
        #region Events

        /// <summary>
        /// Keys into the component's Events list, one per picture event; each is a distinct object
        /// compared by reference, so every event gets its own handler slot.
        /// </summary>
        private static readonly object PictureMouseEnterEvent = new object();
        private static readonly object PictureMouseLeaveEvent = new object();
        private static readonly object PictureMouseDownEvent = new object();
        private static readonly object PictureMouseUpEvent = new object();
        private static readonly object PictureMouseWheelEvent = new object();
        private static readonly object PictureClickEvent = new object();
        private static readonly object PictureDoubleClickEvent = new object();
        private static readonly object PictureMouseHoverEvent = new object();

        #region Programming
        #region Mouse operations
        #region Move mouse event member variables

        /// <summary>
        /// Latest move arguments not yet delivered as IdleMouseMove; OnMouseMove sets them, while a
        /// press, a release or a delivery clears them, so a pending move is dropped once a button
        /// changes.
        /// </summary>
        private MouseEventArgs m_idleMouseMoveArgs;
        /// <summary>
        /// True while OnIdleMouseMove is hooked to Application.Idle and the form is registered with
        /// Display as an idle mouse provider; OnIdleMouseMove and Dispose use it to undo the hook.
        /// </summary>
        private bool m_idleMouseMoveRequested;
        /// <summary>
        /// Held in a field so that the -= in OnIdleMouseMove and Dispose removes the same delegate
        /// instance that OnMouseMove added.
        /// </summary>
        private EventHandler m_idleMouseMoveEventHandler;

        #endregion

        #region Form operations
        #region Drag op member variables

        /// <summary>
        /// None becomes Drag or Resize on a left press over a Move or Resize element, becomes
        /// DragDrag or DragResize once the pointer has travelled far enough, and returns to None in
        /// ResetState.
        /// </summary>
        private DragState m_dragState = DragState.None;
        /// <summary>
        /// Screen point of the press that started a drag; each move computes its offset from this
        /// point.
        /// </summary>
        private Point m_dragPointForm;
        /// <summary>
        /// Form bounds at the press; moving and resizing add offsets to this rectangle rather than
        /// to the current bounds, so rounding does not accumulate.
        /// </summary>
        private System.Drawing.Rectangle m_oldFormBounds;

        #endregion

        #region Resize op member variables

        /// <summary>
        /// Picture device bounds at the press; resize scales are applied to these, never to the
        /// bounds from the previous move.
        /// </summary>
        private FRectangle m_resizeInitialPictureBounds;
        /// <summary>
        /// Screen position of the picture corner opposite the grabbed one, the anchor the resize
        /// scale is measured from.
        /// </summary>
        private Point m_resizeInitialDeviceLocation;

        #endregion
        #endregion

        #region Close op member variables

        /// <summary>
        /// Operation of the first affected element that has one, recomputed by GetWindowOperations
        /// on a press, on a move with no drag in progress, and on a release.
        /// </summary>
        private WindowOperation m_windowOperation;
        /// <summary>
        /// Element pressed for a button operation such as Close; the release acts only when it
        /// lands on this same element, so releasing elsewhere cancels it.
        /// </summary>
        private Element m_closeElement;

        #endregion
        #endregion

        #region Event Invokers

        #region Mouse events

        /// <summary>
        /// Backing delegate for IdleMouseMove, updated with compare-and-swap in the event
        /// accessors.
        /// </summary>
        private MouseEventHandler m_idleMouseMove;
        /// <summary>
        /// Backing delegate for PictureMouseMove; unlike the other picture events it is held in a
        /// field instead of in the Events list.
        /// </summary>
        private ElementMouseEventHandler m_pictureMouseMoveEvent;

        #endregion
        #endregion

        #endregion

        #endregion

        #region Programming

        #region Static

        #region Constructors
        #endregion

        #endregion

        #region Construction

        #region Instance variables

        #endregion

        #region Construction/Destruction

        #endregion

        #region Properties

        #endregion

        #region Methods

        #endregion

        #endregion

        #region Support methods
        #endregion

        #region Draw

        /// <summary>
        /// Five device units on each side; GetClientRectangle adds twice this plus one, so a
        /// 200x100 picture needs a 211x111 client area.
        /// </summary>
        private static readonly Size s_defaultPicturePadding = new Size(5, 5);

        public static Size DefaultPicturePadding
        {
            get
            {
                return s_defaultPicturePadding;
            }
        }

        #endregion

        #region Support methods
        #region Static
        #endregion
        #region Instance
        #endregion
        #endregion

        #region Overrides

        #region OnPaint



        #endregion

        #region OnPaintBackground

        /// <summary>
        /// A layered translucent form gets no Form background fill; every other form paints its
        /// background as usual.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (!Translucent || !TranslucencyAvailable)
            {
                base.OnPaintBackground(pevent);
            }
        }

        #endregion

        #endregion

        #region Translucency

        #region Properties

        /// <summary>
        /// The setter clears m_translucencyApplied before calling ApplyTranslucency so the style
        /// change runs again; setting the current value returns without doing anything.
        /// </summary>
        [Description("Specifies if this Form will appear translucent, with opacity at each pixel defined by Picture."),
        Category("Appearance"),
        DefaultValue(true)]
        public bool Translucent
        {
            get
            {
                return m_translucent;
            }
            set
            {
                if (m_translucent == value)
                    return;
                m_translucent = value;
                m_translucencyApplied = false;
                ApplyTranslucency();
            }
        }

        [Browsable(false)]
        public bool TranslucencyAvailable
        {
            get
            {
                // All four must hold: platform support, Display not limited to managed code, not
                // in the designer, and not between BeginInit and EndInit. The result can therefore
                // change after EndInit even though Translucent does not.
                return s_trueTransparent && !Display.ManagedCodeOnly && !DesignMode && !m_translucencyLoading;
            }
        }

        /// <summary>
        /// A translucent form is a layered window; ApplyTranslucency's UpdateStyles reads this again.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // The layered bit is added only when translucency is wanted and available;
                // otherwise the base parameters pass through unchanged.
                CreateParams cp = base.CreateParams;
                if (Translucent && TranslucencyAvailable)
                    cp.ExStyle |= 0x00080000; // WS_EX_LAYERED
                return cp;
            }
        }

        #endregion

        #region Operations

        #endregion

        #region Static

        #region Constants

        #endregion

        #region Constructors

        #endregion

        #region Static member variables

        // Mono reports layered windows on X11, but the Win32 calls that show one are not there.
        private static readonly bool s_trueTransparent = System.Windows.Forms.OSFeature.Feature.IsPresent(System.Windows.Forms.OSFeature.LayeredWindows) && DIBSection.IsAvailable();
        /// <summary>
        /// Smallest picture size that GetMinimumFormSize allows; with the default padding of 5 it
        /// gives a form minimum of 1 + 10 + 1 = 12 by 12.
        /// </summary>
        private static readonly Size ms_minimumSize = new Size(1, 1);

        #endregion

        #region Support methods

        #region Static
        #endregion

        #region Instance
        #endregion

        #endregion

        #endregion

        #region Instance

        #region Construction

        #region Configuration
        #endregion

        #region Member variables

        /// <summary>
        /// Set to true by the constructor, so a new form asks for translucency by default.
        /// </summary>
        private bool m_translucent;
        /// <summary>
        /// True between BeginInit and EndInit; it makes TranslucencyAvailable false and stops the
        /// Picture setter from applying translucency early.
        /// </summary>
        private bool m_translucencyLoading;
        /// <summary>
        /// Set only when ApplyTranslucency actually changes the styles, so a call made while
        /// translucency is unavailable leaves it false, and a later call such as EndInit's can
        /// still apply it.
        /// </summary>
        private bool m_translucencyApplied;

        #endregion

        #region Properties

        #endregion

        #region Operations

        #region Update

        /// <summary>
        /// Stops Display animation, removes the border when the form is translucent, and calls
        /// UpdateStyles so that CreateParams is read again and the layered bit is added or dropped.
        /// The finally block puts the animation flag back even when the style change throws.
        /// Turning translucency off drops the layered bit but leaves the border style as it is.
        /// </summary>
        private void ApplyTranslucency()
        {
            if (m_translucencyApplied)
                return;
            if (TranslucencyAvailable)
            {
                // The flag is set before the styles change, so a nested call made during the
                // change returns at once.
                m_translucencyApplied = true;
                // The animation state is saved first so the finally block can restore it after
                // StopAnimation.
                bool animated = Display.Animated;
                try
                {
                    Display.StopAnimation();
                    SuspendLayout();
                    if (m_translucent)
                    {
                        FormBorderStyle = FormBorderStyle.None;
                    }
                    UpdateStyles();
                    // ResumeLayout(false) ends the suspension without forcing an immediate layout
                    // pass.
                    ResumeLayout(false);
                }
                finally
                {
                    Display.Animated = animated;
                }
            }
        }

        #endregion

        #endregion

        #region Computation

        #region Operations
        #endregion

        #endregion

        #region Support methods
        #endregion

        #endregion

        #endregion

        #endregion

        #region Picture

        #region Instance

        #region Configuration

        #endregion

        #region Overrides

        #endregion

        #region Construction/Destruction

        /// <summary>
        /// A new form is translucent, with the default picture padding.
        /// </summary>
        public TranslucentForm()
        {
            // The padding is stored in the field directly, so FitToPicture does not run before any
            // picture exists.
            m_translucent = true;
            m_picturePadding = DefaultPicturePadding;
            m_idleMouseMoveEventHandler = new EventHandler(OnIdleMouseMove);
        }

        /// <summary>
        /// On disposal, undoes the idle hook and the Display registration only if OnMouseMove made
        /// them, then disposes the Picture it holds; a Picture given to this form should therefore
        /// not be used elsewhere after the form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_idleMouseMoveRequested)
                {
                    Display.RemoveIdleMouseProvider(this);
                    Application.Idle -= m_idleMouseMoveEventHandler;
                    m_idleMouseMoveRequested = false;
                }
                if (null != m_picture)
                {
                    m_picture.Dispose();
                    m_picture = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Member variables

        private Picture m_picture;
        private Size m_picturePadding;

        #endregion

        #region Properties

        /// <summary>
        /// Assigning the current picture again does nothing. Otherwise the old picture is detached
        /// only when its Control is this form, and the new one is attached, placed at the padding
        /// offset and fitted; translucency is applied unless initialization is still running.
        /// </summary>
        [Category("Picture"),
        DefaultValue((string)null),
        TypeConverter(typeof(ReferenceConverter)),
        Description("The Picture displayed by this TranslucentForm.")]
        public Picture Picture
        {
            get
            {
                return m_picture;
            }
            set
            {
                if (ReferenceEquals(m_picture, value))
                    return;
                if (null != m_picture && ReferenceEquals(m_picture.Control, this))
                {
                    Picture oldPicture = m_picture;
                    // The field is cleared before the old picture's Control is reset, so anything
                    // that reaches this form during the detach sees no picture.
                    m_picture = null;
                    oldPicture.Control = null;
                }
                m_picture = value;
                if (null != m_picture)
                {
                    bool formSizing = m_formSizing;
                    try
                    {
                        // m_formSizing is raised while the picture attaches, so any resize this
                        // triggers does not make OnResize overwrite the picture's bounds.
                        m_formSizing = true;
                        m_picture.Control = this;
                    }
                    finally
                    {
                        m_formSizing = formSizing;
                    }
                    m_picture.TransformationReference = TransformationReference.Origin;
                    FitToPicture();
                    if (!m_translucencyLoading)
                    {
                        ApplyTranslucency();
                    }
                }
                // A layered form is not invalidated here; a form without layering is repainted so
                // that the new picture, or the background when the picture is null, appears.
                if (!Translucent || !TranslucencyAvailable)
                {
                    Invalidate();
                }
            }
        }

        [Category("Picture"),
        Description("Specifies, in device coordinates, the padding added around the Picture when computing the back buffer size. Increase if your Picture is clipped.")]
        public Size PicturePadding
        {
            get
            {
                return m_picturePadding;
            }
            set
            {
                // An unchanged value returns early; a new padding refits the form, because the
                // client size depends on twice the padding.
                if (m_picturePadding == value)
                    return;
                m_picturePadding = value;
                FitToPicture();
            }
        }

        /// <summary>
        /// Follows the Windows Forms ShouldSerialize pattern: the designer writes the padding only
        /// when it differs from the 5x5 default.
        /// </summary>
        private bool ShouldSerializePicturePadding()
        {
            return PicturePadding != DefaultPicturePadding;
        }

        /// <summary>
        /// Follows the Windows Forms Reset pattern; it goes through the property so the form is
        /// refitted.
        /// </summary>
        private void ResetPicturePadding()
        {
            PicturePadding = DefaultPicturePadding;
        }

        /// <summary>
        /// Hides Control.Padding and forwards both ways to PicturePadding, and it is kept out of
        /// the property grid and out of designer code.
        /// </summary>
        [Obsolete("Please use PicturePadding instead."),
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Size Padding
        {
            get
            {
                return PicturePadding;
            }
            set
            {
                PicturePadding = value;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Does nothing without a picture. It takes the working area of the form's screen, minus
        /// frame and caption when the form has a border, as the largest client size. It stores the
        /// matching MaximizedBounds, places the picture at the padding offset, and derives the
        /// client size from the picture size. If that size is too large, the picture is scaled down
        /// to fit before the client size is set.
        /// </summary>
        public void FitToPicture()
        {
            if (null == Picture)
                return;
            Size maximizedSize = Screen.FromControl(this).WorkingArea.Size;
            if (FormBorderStyle != FormBorderStyle.None)
            {
                Size border;
                int caption;
                FormBorders(out border, out caption);
                // The frame is counted on both sides, while the caption is counted once, at the
                // top.
                maximizedSize -= new Size((border.Width * 2), (border.Height * 2 + caption));
            }
            // With modify false, GetBounds restores the picture's bounds after its trial fit, so
            // computing MaximizedBounds leaves the picture unchanged.
            MaximizedBounds = GetBounds(0, 0, maximizedSize.Width, maximizedSize.Height, true, false);
            Picture.Location = new Vector((SizeF)m_picturePadding);
            FRectangle newBackBounds = GetDeviceBounds();
            // For example, a 200x100 picture with padding 5 gives a client size of 211x111.
            Size newClientSize = GetSize(newBackBounds.Size);
            if (newClientSize.Width > maximizedSize.Width || newClientSize.Height > maximizedSize.Height)
            {
                // The picture is rescaled to the largest bounds that fit, then the client size is
                // computed again from the new picture size.
                Picture.DeviceBounds = ComputeBoundsForClientSize(maximizedSize);
                newBackBounds = GetDeviceBounds();
                newClientSize = GetSize(newBackBounds.Size);
            }
            bool savedSizing = m_formSizing;
            try
            {
                // While the flag is up, OnResize does not rescale the picture from the rounded
                // client size it is being given.
                m_formSizing = true;
                ClientSize = newClientSize;
            }
            finally
            {
                m_formSizing = savedSizing;
            }
        }

        #endregion

        #endregion

        #endregion

        #region Code

        #region Form

        /// <summary>
        /// After base loading, the form is centered again for the two centering start positions; a
        /// Manual or default position is left as it is.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            switch (StartPosition)
            {
                case FormStartPosition.CenterScreen:
                    CenterToScreen();
                    break;
                case FormStartPosition.CenterParent:
                    CenterToParent();
                    break;
            }
        }

        /// <summary>
        /// True only when DesktopBounds equals MaximizedBounds exactly; WindowState is not
        /// consulted.
        /// </summary>
        public bool IsMaximized
        {
            get
            {
                return DesktopBounds == MaximizedBounds;
            }
        }

        #endregion

        #region Size/Position

        #region General

        #region Instance
        #endregion

        #endregion

        #region Helpers

        #region Instance

        /// <summary>
        /// Builds a ScalingTranslation from the picture's current device bounds to the client size
        /// minus padding, and applies it to those bounds. The resulting size is placed at the
        /// padding offset; for example, a 211x111 client with padding 5 offers a 200x100 area.
        /// </summary>
        private FRectangle ComputeBoundsForClientSize(Size clientSize)
        {
            FRectangle backBounds = Picture.DeviceBounds;
            ScalingTranslation st = new ScalingTranslation(backBounds,
                GetNonClientRectangle((FSize)clientSize), true);
            return new FRectangle(new Vector((SizeF)m_picturePadding), (st * backBounds).Size);
        }

        /// <summary>
        /// Client rectangle the picture needs at its present size.
        /// </summary>
        private FRectangle GetDeviceBounds()
        {
            return GetClientRectangle(Picture.DeviceBounds.Size);
        }

        /// <summary>
        /// Adds the padding on both sides plus one: 200x100 with padding 5 gives 211x111.
        /// </summary>
        private FRectangle GetClientRectangle(FSize backSize)
        {
            return new FRectangle(0, 0,
                backSize.Width + 2 * m_picturePadding.Width + 1,
                backSize.Height + 2 * m_picturePadding.Height + 1);
        }

        /// <summary>
        /// Exact inverse of GetClientRectangle: 211x111 with padding 5 gives back 200x100.
        /// </summary>
        private FRectangle GetNonClientRectangle(FSize formSize)
        {
            return new FRectangle(0, 0,
                formSize.Width - 2 * m_picturePadding.Width - 1,
                formSize.Height - 2 * m_picturePadding.Height - 1);
        }

        /// <summary>
        /// The explicit interface members forward to the protected virtual methods, so a subclass
        /// can extend initialization.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
            BeginInit();
        }

        void ISupportInitialize.EndInit()
        {
            EndInit();
        }

        protected virtual void BeginInit()
        {
            // While this flag is set, TranslucencyAvailable reports false and nothing is applied.
            m_translucencyLoading = true;
        }

        protected virtual void EndInit()
        {
            // The flag is cleared first so that TranslucencyAvailable can become true, then any
            // translucency deferred during initialization is applied.
            m_translucencyLoading = false;
            ApplyTranslucency();
        }

        #endregion

        #endregion

        #region Form

        /// <summary>
        /// Rounds each float dimension with CoordMath.Round to get a pixel size.
        /// </summary>
        static private Size GetSize(FSize size)
        {
            return new Size(CoordMath.Round(size.Width), CoordMath.Round(size.Height));
        }

        /// <summary>
        /// Frame thickness per side and caption height, read from the system metrics.
        /// </summary>
        static private void FormBorders(out Size border, out int caption)
        {
            border = new Size(SystemInformation.FrameBorderSize.Width,
                SystemInformation.FrameBorderSize.Height);
            caption = SystemInformation.CaptionHeight;
        }

        /// <summary>
        /// Every request is first recorded as pending. A form without layering, or one without a
        /// handle, sets its bounds the usual way. For a layered form the picture is invalidated
        /// when the bounds changed. A hidden layered form still takes the normal path. A visible
        /// one gets only UpdateBounds, which changes the control's recorded bounds without moving
        /// the native window, and the pending rectangle stays available through
        /// ConsumeClientBounds.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            bool newBounds = SetFormBoundsInternal(x, y, width, height);
            if (!TranslucencyAvailable || !Translucent || !IsHandleCreated)
            {
                base.SetBoundsCore(x, y, width, height, specified);
            }
            else
            {
                if (newBounds && null != Picture)
                {
                    Picture.Invalidate();
                }
                if (!Visible)
                {
                    base.SetBoundsCore(x, y, width, height, specified);
                }
                else
                {
                    UpdateBounds(x, y, width, height, width, height);
                }
            }
        }

        /// <summary>
        /// A resize that did not come from the form's own sizing code, such as one made by the
        /// user, rescales the picture to the new client size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (!m_formSizing && null != m_picture)
            {
                m_picture.DeviceBounds = ComputeBoundsForClientSize(ClientSize);
            }
        }

        /// <summary>
        /// Reports whether a requested rectangle is still waiting to be taken by
        /// ConsumeClientBounds.
        /// </summary>
        internal bool IsClientSizeOverridden()
        {
            return m_formBoundsPending;
        }

        #region Size

        /// <summary>
        /// Last requested rectangle. SetBoundsCore stores outer bounds in it, while
        /// SetClientSizeCore stores a client size at the last stored position.
        /// </summary>
        private System.Drawing.Rectangle m_formBounds;
        /// <summary>
        /// Set when a new rectangle is recorded, and cleared only by ConsumeClientBounds.
        /// </summary>
        private bool m_formBoundsPending;
        /// <summary>
        /// Raised around sizing done by this form itself so that OnResize does not rescale the
        /// picture as well; each site saves and restores the previous value, so nested sizing keeps
        /// the outer setting.
        /// </summary>
        private bool m_formSizing;

        /// <summary>
        /// While a layered form has a pending rectangle, the getter returns its size instead of the
        /// base client size, which may not reflect it yet. The setter ignores a value equal to the
        /// base client size.
        /// </summary>
        public new Size ClientSize
        {
            get
            {
                if (m_formBoundsPending && Translucent && TranslucencyAvailable)
                    return m_formBounds.Size;
                return base.ClientSize;
            }
            set
            {
                if (base.ClientSize == value)
                	return;
                base.ClientSize = value;
            }
        }

        /// <summary>
        /// Keeps the last recorded position and records the new size before base processing, which
        /// on a layered form reaches SetBoundsCore again.
        /// </summary>
        protected override void SetClientSizeCore(int width, int height)
        {
            SetFormBoundsInternal(m_formBounds.X, m_formBounds.Y, width, height);
            base.SetClientSizeCore(width, height);
        }

        /// <summary>
        /// Returns true and marks the rectangle pending only when it differs from the stored one; a
        /// repeated rectangle leaves the pending flag as it was.
        /// </summary>
        private bool SetFormBoundsInternal(int x, int y, int width, int height)
        {
            System.Drawing.Rectangle newFormBounds = new System.Drawing.Rectangle(x, y, width, height);
            if (newFormBounds == m_formBounds)
            {
                return false;
            }
            m_formBounds = newFormBounds;
            m_formBoundsPending = true;
            return true;
        }

        /// <summary>
        /// Hands out the pending rectangle once and clears the flag; later calls fall back to the
        /// current Bounds until a new request is recorded.
        /// </summary>
        internal System.Drawing.Rectangle ConsumeClientBounds()
        {
            if (m_formBoundsPending)
            {
                m_formBoundsPending = false;
                return m_formBounds;
            }
            return Bounds;
        }

        /// <summary>
        /// Control.UpdateBounds with no arguments reads the native window's rectangle back into the
        /// control's recorded bounds.
        /// </summary>
        internal void RefreshBounds()
        {
            UpdateBounds();
        }

        #endregion

        #region Window state

        #region Bounds

        /// <summary>
        /// Empty until SaveDesktopBounds runs; RestoreDesktopBounds does nothing while it is empty.
        /// </summary>
        private System.Drawing.Rectangle m_previousBounds;

        #endregion

        #region Change operations

        /// <summary>
        /// Saves the current bounds for RestoreDesktopBounds, switches to Manual start position so
        /// OnLoad will not recenter, and fits the form into the working area. If the picture-driven
        /// size is smaller than the working area, the form is centered in it.
        /// </summary>
        public virtual void FillScreen()
        {
            SaveDesktopBounds();
            StartPosition = FormStartPosition.Manual;
            System.Drawing.Rectangle screenBounds = Screen.FromControl(this).WorkingArea;
            SetDesktopBoundsCentered(screenBounds.X, screenBounds.Y, screenBounds.Width, screenBounds.Height);
        }

        public virtual void SaveDesktopBounds()
        {
            m_previousBounds = DesktopBounds;
        }

        public virtual void RestoreDesktopBounds()
        {
            if (m_previousBounds.IsEmpty)
            {
            	return;
            }
            DesktopBounds = m_previousBounds;
        }

        #region Defaults operations

        #endregion

        #region Status operations

        #endregion

        #endregion

        #region Move/Size/Center

        #region Operations

        /// <summary>
        /// Even a plain bounds request goes through the picture fit, so the resulting size can
        /// differ from the requested one.
        /// </summary>
        public void SetDesktopBounds(int x, int y, int width, int height)
        {
            ResizeFormToPicture(x, y, width, height, false);
        }

        public void SetDesktopBoundsCentered(int x, int y, int width, int height)
        {
            ResizeFormToPicture(x, y, width, height, true);
        }

        /// <summary>
        /// Returns early when the fitted rectangle already matches DesktopBounds. Otherwise it
        /// assigns Bounds under m_formSizing, because GetBounds has already given the picture its
        /// new bounds and OnResize must not rescale it again.
        /// </summary>
        private void ResizeFormToPicture(int x, int y, int width, int height, bool centerIfNeeded)
        {
            System.Drawing.Rectangle formBounds = GetBounds(x, y, width, height, centerIfNeeded, true);
            if (formBounds == DesktopBounds)
            {
            	return;
            }
            SuspendLayout();
            bool formSizing = m_formSizing;
            try
            {
                m_formSizing = true;
                Bounds = formBounds;
            }
            finally
            {
                m_formSizing = formSizing;
            }
            ResumeLayout();
        }

        /// <summary>
        /// Checks that width and height are positive and clamps them to the minimum form size. It
        /// then tries the picture in the requested size and reads the form size back from it. If
        /// the sizes differ and centering is asked for, the smaller form is centered in the
        /// request: a 300x300 request that fits as 211x111 moves X by (300-211)/2 = 44 and Y by
        /// (300-111)/2 = 94.
        /// </summary>
        private System.Drawing.Rectangle GetBounds(int x, int y, int width, int height, bool centerIfNeeded, bool modify)
        {
            Check.Argument(width > 0, "width", "Must be greater than 0.");
            Check.Argument(height > 0, "height", "Must be greater than 0.");
            Size minBounds = GetMinimumFormSize();
            if (width < minBounds.Width)
            {
                width = minBounds.Width;
            }
            if (height < minBounds.Height)
            {
                height = minBounds.Height;
            }
            System.Drawing.Rectangle formBounds = new System.Drawing.Rectangle(x, y, width, height);
            Size formSize = formBounds.Size;
            Picture picture = Picture;
            if (null != picture)
            {
                FRectangle originalDeviceBounds = picture.DeviceBounds;
                try
                {
                    picture.DeviceBounds = ComputeBoundsForClientSize(formBounds.Size);
                    formSize = GetSize(GetDeviceBounds().Size);
                }
                finally
                {
                    // With modify false the trial is undone, so the call only measures; with
                    // modify true the picture keeps its new bounds.
                    if (!modify)
                    {
                        picture.DeviceBounds = originalDeviceBounds;
                    }
                }
            }
            if (formSize != formBounds.Size)
            {
                if (centerIfNeeded)
                {
                    formBounds.X = x + (width - formSize.Width) / 2;
                    formBounds.Y = y + (height - formSize.Height) / 2;
                }
                formBounds.Size = formSize;
            }
            return formBounds;
        }

        /// <summary>
        /// Whichever is larger on each axis: the form's MinimumSize or the size that a 1x1 picture
        /// plus padding needs.
        /// </summary>
        private Size GetMinimumFormSize()
        {
            Size minSize = MinimumSize;
            Size minPictureFormSize = GetSize(GetClientRectangle((FSize)ms_minimumSize).Size);
            return new Size(Math.Max(minSize.Width, minPictureFormSize.Width),
                Math.Max(minSize.Height, minPictureFormSize.Height));
        }

        #endregion

        #endregion
        #endregion

        #region Position

        #region `Operations

        /// <summary>
        /// Assigning DesktopBounds goes through the picture fit, so reading it back can give a
        /// different size or position than was assigned.
        /// </summary>
        public new System.Drawing.Rectangle DesktopBounds
        {
            get
            {
                return base.DesktopBounds;
            }
            set
            {
                SetDesktopBounds(value.X, value.Y, value.Width, value.Height);
            }
        }

        /// <summary>
        /// Keeps the current size, but the move still passes through the picture fit.
        /// </summary>
        public void SetDesktopLocation(int x, int y)
        {
            Size size = DesktopBounds.Size;
            SetDesktopBounds(x, y, size.Width, size.Height);
        }

        public new Point DesktopLocation
        {
            get
            {
                return base.DesktopLocation;
            }
            set
            {
                // Like SetDesktopLocation, a move keeps the current size and goes through the same
                // fitting path.
                Size size = DesktopBounds.Size;
                SetDesktopBounds(value.X, value.Y, size.Width, size.Height);
            }
        }

        #endregion

        #endregion

        #endregion

        #region Mouse

        #region Events

        /// <summary>
        /// Adds and removes with a compare-and-swap loop: if another thread changed the field
        /// between the read and the exchange, the delegate is combined again from the new value, so
        /// no concurrent subscription is lost.
        /// </summary>
        [Category("Mouse"),
        Description("A mouse move event provider that filters out redundant and excessive mouse events, improving performance.")]
        public event MouseEventHandler IdleMouseMove
        {
            add
            {
                MouseEventHandler orig, test;
                do
                {
                    orig = m_idleMouseMove;
                    test = (MouseEventHandler)Delegate.Combine(orig, value);
                }
                while (orig != System.Threading.Interlocked.CompareExchange(ref m_idleMouseMove, test, orig));
            }
            remove
            {
                MouseEventHandler orig, test;
                do
                {
                    orig = m_idleMouseMove;
                    test = (MouseEventHandler)Delegate.Remove(orig, value);
                }
                while (orig != System.Threading.Interlocked.CompareExchange(ref m_idleMouseMove, test, orig));
            }
        }

        #region Element

        /// <summary>
        /// The picture events kept in the Events list use the standard add/remove accessors of the
        /// component's handler list.
        /// </summary>
        [Category("Mouse"),
        Description("Occurs when the mouse pointer enters the Picture.")]
        public event InputEventHandler PictureMouseEnter
        {
            add
            {
                Events.AddHandler(PictureMouseEnterEvent, value);
            }
            remove
            {
                Events.RemoveHandler(PictureMouseEnterEvent, value);
            }
        }

        [Category("Mouse"),
        Description("Occurs when the mouse pointer leaves the Picture.")]
        public event InputEventHandler PictureMouseLeave
        {
            add
            {
                Events.AddHandler(PictureMouseLeaveEvent, value);
            }
            remove
            {
                Events.RemoveHandler(PictureMouseLeaveEvent, value);
            }
        }

        [Category("Mouse"),
        Description("Occurs when the mouse pointer is over the Picture and a mouse button is pressed.")]
        public event ElementMouseEventHandler PictureMouseDown
        {
            add
            {
                Events.AddHandler(PictureMouseDownEvent, value);
            }
            remove
            {
                Events.RemoveHandler(PictureMouseDownEvent, value);
            }
        }

        /// <summary>
        /// Uses the same lock-free compare-and-swap scheme as IdleMouseMove, but on its own field.
        /// </summary>
        [Category("Mouse"),
        Description("Occurs when the mouse pointer is moved over the Picture.")]
        public event ElementMouseEventHandler PictureMouseMove
        {
            add
            {
                ElementMouseEventHandler orig, test;
                do
                {
                    orig = m_pictureMouseMoveEvent;
                    test = (ElementMouseEventHandler)Delegate.Combine(orig, value);
                }
                while (orig != System.Threading.Interlocked.CompareExchange(
                    ref m_pictureMouseMoveEvent, test, orig));
            }
            remove
            {
                ElementMouseEventHandler orig, test;
                do
                {
                    orig = m_pictureMouseMoveEvent;
                    test = (ElementMouseEventHandler)Delegate.Remove(orig, value);
                }
                while (orig != System.Threading.Interlocked.CompareExchange(ref m_pictureMouseMoveEvent, test, orig));
            }
        }

        [Category("Mouse"),
        Description("Occurs when the mouse pointer hovers over the Picture.")]
        public event InputEventHandler PictureMouseHover
        {
            add
            {
                Events.AddHandler(PictureMouseHoverEvent, value);
            }
            remove
            {
                Events.RemoveHandler(PictureMouseHoverEvent, value);
            }
        }

        [Category("Mouse"),
        Description("Occurs when the mouse pointer is over the Picture and a mouse button is released.")]
        public event ElementMouseEventHandler PictureMouseUp
        {
            add
            {
                Events.AddHandler(PictureMouseUpEvent, value);
            }
            remove
            {
                Events.RemoveHandler(PictureMouseUpEvent, value);
            }
        }

        [Category("Mouse"),
        Description("Occurs when the mouse pointer is over the Picture and the mouse wheel moves.")]
        public event ElementMouseEventHandler PictureMouseWheel
        {
            add
            {
                Events.AddHandler(PictureMouseWheelEvent, value);
            }
            remove
            {
                Events.RemoveHandler(PictureMouseWheelEvent, value);
            }
        }

        [Category("Action"),
        Description("Occurs when the Picture is clicked.")]
        public event InputEventHandler PictureClick
        {
            add
            {
                Events.AddHandler(PictureClickEvent, value);
            }
            remove
            {
                Events.RemoveHandler(PictureClickEvent, value);
            }
        }

        [Category("Action"),
        Description("Occurs when the Picture is double clicked.")]
        public event InputEventHandler PictureDoubleClick
        {
            add
            {
                Events.AddHandler(PictureDoubleClickEvent, value);
            }
            remove
            {
                Events.RemoveHandler(PictureDoubleClickEvent, value);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// A press drops any pending move, so no stale IdleMouseMove is raised after the button
        /// changes.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_idleMouseMoveArgs = null;
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Records only the newest arguments and hooks Application.Idle and Display once per batch,
        /// so a burst of moves produces one IdleMouseMove.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            m_idleMouseMoveArgs = e;
            if (!m_idleMouseMoveRequested)
            {
                m_idleMouseMoveRequested = true;
                Application.Idle += m_idleMouseMoveEventHandler;
                Display.AddIdleMouseProvider(this);
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// A release drops any pending move, just as a press does.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_idleMouseMoveArgs = null;
            base.OnMouseUp(e);
        }
        #endregion

        #endregion

        #region Idle

        /// <summary>
        /// Lets Display force delivery of a pending move outside Application.Idle; it does nothing
        /// when no move is hooked.
        /// </summary>
        void IIdleListener.CheckMouseIdle()
        {
            if (m_idleMouseMoveRequested)
                OnIdleMouseMove(null, EventArgs.Empty);
        }

        /// <summary>
        /// Unhooks first so the next OnMouseMove can hook again, then delivers the latest arguments
        /// if there are any. After a press or release the arguments are null, so nothing is raised.
        /// Display's provider registration is not removed here.
        /// </summary>
        private void OnIdleMouseMove(object sender, EventArgs e)
        {
            m_idleMouseMoveRequested = false;
            Application.Idle -= m_idleMouseMoveEventHandler;
            if (m_idleMouseMoveArgs != null)
            {
                OnIdleMouseMove(m_idleMouseMoveArgs);
                m_idleMouseMoveArgs = null;
            }
        }

        protected virtual void OnIdleMouseMove(MouseEventArgs e)
        {
            if (null != m_idleMouseMove)
                m_idleMouseMove(this, e);
        }

        #endregion

        #region Invokers

        #region Element

        /// <summary>
        /// Entering or leaving the picture ends any drag in progress before the handlers are
        /// raised.
        /// </summary>
        virtual public void OnPictureMouseEnter(InputEventArgs args)
        {
            ResetState();
            InputEventHandler eventHandler = Events[PictureMouseEnterEvent] as InputEventHandler;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        virtual public void OnPictureMouseLeave(InputEventArgs args)
        {
            ResetState();
            InputEventHandler eventHandler = Events[PictureMouseLeaveEvent] as InputEventHandler;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        /// <summary>
        /// Handlers run first, so a subscriber can set Handled to stop the built-in window
        /// behaviour; a button other than the left one also skips it. Button operations remember
        /// the pressed element for OnPictureMouseUp, Move starts a drag, and the four corner
        /// resizes start a resize.
        /// </summary>
        virtual public void OnPictureMouseDown(ElementMouseEventArgs args)
        {
            Check.ArgumentNotNull(args, "args");
            ElementMouseEventHandler eventHandler = Events[PictureMouseDownEvent] as ElementMouseEventHandler;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
            ResetState();
            if (args.Handled || (args.Button & MouseButtons.Left) == MouseButtons.None)
                return;
            // Cleared on each left press, so an earlier press cannot complete a button operation.
            m_closeElement = null;
            Element hitElement = GetWindowOperations(args);
            switch (m_windowOperation)
            {
                case WindowOperation.Close:
                case WindowOperation.Minimize:
                case WindowOperation.Maximize:
                case WindowOperation.Restore:
                    m_closeElement = hitElement;
                    break;
                case WindowOperation.Move:
                    m_dragState = DragState.Drag;
                    break;
                case WindowOperation.ResizeLeftTop:
                case WindowOperation.ResizeRightTop:
                case WindowOperation.ResizeLeftBottom:
                case WindowOperation.ResizeRightBottom:
                    m_dragState = DragState.Resize;
                    break;
            }
            if (m_dragState == DragState.Drag || m_dragState == DragState.Resize)
            {
                // Captures, in screen coordinates, the press point, the form bounds (the client
                // rectangle of a layered window; a window without layering keeps its border) and
                // the picture bounds. The move and resize math in OnPictureMouseMove is all
                // relative to these values.
                m_dragPointForm = PointToScreen(CoordMath.PointDeviceToPixel(args.DevicePoint));
                // Bounds, not the client area, is the base for moving and resizing; for a layered
                // borderless form the two coincide.
                m_oldFormBounds = Bounds;
                m_resizeInitialPictureBounds = Picture.DeviceBounds;
                if (m_dragState == DragState.Resize)
                {
                    // The anchor is the corner opposite the one being dragged: dragging the
                    // left-top corner keeps the right-bottom corner fixed.
                    Vector initialDeviceLocation = Vector.Empty;
                    switch (m_windowOperation)
                    {
                        case WindowOperation.ResizeLeftTop:
                            initialDeviceLocation = m_resizeInitialPictureBounds.RightBottom;
                            break;
                        case WindowOperation.ResizeRightTop:
                            initialDeviceLocation = m_resizeInitialPictureBounds.LeftBottom;
                            break;
                        case WindowOperation.ResizeLeftBottom:
                            initialDeviceLocation = m_resizeInitialPictureBounds.RightTop;
                            break;
                        case WindowOperation.ResizeRightBottom:
                            initialDeviceLocation = m_resizeInitialPictureBounds.Location;
                            break;
                    }
                    m_resizeInitialDeviceLocation = PointToScreen(CoordMath.PointDeviceToPixel(initialDeviceLocation));
                }
                // The drag states are reached only when an element reported an operation, so
                // hitElement is not null here; capturing keeps move events coming when the pointer
                // leaves that element.
                hitElement.CaptureMouse();
            }
        }

        #endregion

        /// <summary>
        /// Raises the handlers, then, while the left button is held and a drag is active, moves or
        /// resizes the form from the saved press state. With no drag, it only sets the cursor from
        /// the element under the pointer.
        /// </summary>
        virtual public void OnPictureMouseMove(ElementMouseEventArgs args)
        {
            Check.ArgumentNotNull(args, "args");
            if (null != m_pictureMouseMoveEvent)
            {
                m_pictureMouseMoveEvent(this, args);
            }
            if ((args.Button & MouseButtons.Left) != MouseButtons.None && m_dragState != DragState.None)
            {
                Point formScreenPoint = PointToScreen(new Point((int)args.DevicePoint.X, (int)args.DevicePoint.Y));
                int diffX = formScreenPoint.X - m_dragPointForm.X;
                int diffY = formScreenPoint.Y - m_dragPointForm.Y;
                if (m_dragState == DragState.Drag || m_dragState == DragState.Resize)
                {
                    // The drag starts once movement on either axis reaches half the system drag
                    // size; with a 4x4 drag size, a movement of 2 pixels is enough.
                    if (Math.Abs(2 * diffX) >= SystemInformation.DragSize.Width
                            || Math.Abs(2 * diffY) >= SystemInformation.DragSize.Height)
                    {
                        if (m_dragState == DragState.Drag)
                        {
                            m_dragState = DragState.DragDrag;
                        }
                        else
                        {
                            m_dragState = DragState.DragResize;
                        }
                    }
                }
                switch (m_dragState)
                {
                    case DragState.DragDrag:
                        // The form moves by the total offset from the press point, added to the
                        // bounds saved at the press.
                        Location = new Point(m_oldFormBounds.X + diffX, m_oldFormBounds.Y + diffY);
                        break;
                    case DragState.DragResize:
                        // Per axis, the scale is the pointer's current distance from the anchor
                        // divided by its distance at the press. For example, a press 100 pixels
                        // right of the anchor that is now 150 pixels away gives scaleX 1.5. A
                        // press level with the anchor on either axis would divide by zero, so that
                        // move is ignored.
                        Vector initialDiff = (Vector)m_dragPointForm - (Vector)m_resizeInitialDeviceLocation;
                        Vector diffDiff = (Vector)formScreenPoint - (Vector)m_resizeInitialDeviceLocation;
                        if (initialDiff.X == 0 || initialDiff.Y == 0)
                        {
                        	return;
                        }
                        float scaleX = Math.Abs(diffDiff.X / initialDiff.X);
                        float scaleY = Math.Abs(diffDiff.Y / initialDiff.Y);
                        System.Drawing.Rectangle formBounds;
                        if (GetFormBounds(new Scaling(scaleX, scaleY), out formBounds))
                        {
                            // The form's new Bounds are set under m_formSizing, because
                            // GetFormBounds has already given the picture its new size.
                            bool formSizing = m_formSizing;
                            try
                            {
                                m_formSizing = true;
                                Bounds = formBounds;
                            }
                            finally
                            {
                                m_formSizing = formSizing;
                            }
                        }
                        break;
                }
            }
            else
            {
                // With no drag in progress, the cursor shows what a press would do: diagonal
                // arrows for corners, a four-way arrow for Move, and the default cursor otherwise.
                GetWindowOperations(args);
                switch (m_windowOperation)
                {
                    case WindowOperation.ResizeRightTop:
                    case WindowOperation.ResizeLeftBottom:
                        Cursor = Cursors.SizeNESW;
                        break;
                    case WindowOperation.ResizeLeftTop:
                    case WindowOperation.ResizeRightBottom:
                        Cursor = Cursors.SizeNWSE;
                        break;
                    case WindowOperation.Move:
                        Cursor = Cursors.SizeAll;
                        break;
                    default:
                        Cursor = Cursors.Default;
                        break;
                }
            }
        }

        /// <summary>
        /// Walks the affected elements in the order given and returns the first one with an
        /// operation. If none has one, or the list is empty, m_windowOperation ends as None and
        /// null is returned.
        /// </summary>
        private Element GetWindowOperations(ElementMouseEventArgs args)
        {
            m_windowOperation = WindowOperation.None;
            foreach (Element element in args.AffectedElements)
            {
                m_windowOperation = element.WindowOperation;
                if (m_windowOperation != WindowOperation.None)
                    return element;
            }
            return null;
        }

        /// <summary>
        /// Chooses the dragged corner and its opposite anchor from the saved picture bounds, scales
        /// the dragged corner about the anchor, and applies the result. The picture keeps its
        /// location and takes the new size, while the form is offset by how far the top-left moved
        /// and grows by the size change. For example, picture (5,5) 200x100, left-top drag at scale
        /// 1.25: rectangle (-45,-20) to (205,105), offset (-50,-25), and a form at
        /// (100,100,211,111) becomes (50,75,261,136).
        /// </summary>
        private bool GetFormBounds(Scaling scale, out System.Drawing.Rectangle formBounds)
        {
            FRectangle formDeviceBounds = m_resizeInitialPictureBounds;
            FRectangle formBoundsF = FRectangle.Empty;
            switch (m_windowOperation)
            {
                case WindowOperation.ResizeLeftTop:
                    formBoundsF = GetFormBounds(formDeviceBounds.Location, formDeviceBounds.RightBottom, scale);
                    break;
                case WindowOperation.ResizeRightTop:
                    formBoundsF = GetFormBounds(formDeviceBounds.RightTop, formDeviceBounds.LeftBottom, scale);
                    break;
                case WindowOperation.ResizeLeftBottom:
                    formBoundsF = GetFormBounds(formDeviceBounds.LeftBottom, formDeviceBounds.RightTop, scale);
                    break;
                case WindowOperation.ResizeRightBottom:
                    formBoundsF = GetFormBounds(formDeviceBounds.RightBottom, formDeviceBounds.Location, scale);
                    break;
            }
            // An empty rectangle means the drag collapsed an axis or the operation was not a
            // resize; the form is then left unchanged.
            if (formBoundsF == FRectangle.Empty)
            {
                formBounds = System.Drawing.Rectangle.Empty;
                return false;
            }
            Picture.DeviceBounds = new FRectangle(m_resizeInitialPictureBounds.Location, formBoundsF.Size);
            Vector topLeftDiff = formBoundsF.Location - m_resizeInitialPictureBounds.Location;
            float diffWidth = formBoundsF.Size.Width - m_resizeInitialPictureBounds.Width;
            float diffHeight = formBoundsF.Size.Height - m_resizeInitialPictureBounds.Height;
            formBounds = new System.Drawing.Rectangle(CoordMath.Round(m_oldFormBounds.X + topLeftDiff.X),
                CoordMath.Round(m_oldFormBounds.Y + topLeftDiff.Y),
                CoordMath.Round(m_oldFormBounds.Width + diffWidth),
                CoordMath.Round(m_oldFormBounds.Height + diffHeight));
            return true;
        }

        /// <summary>
        /// Scales the dragged corner about the fixed one and clamps each axis to the primary
        /// display's working area, minus the form's extra width and height beyond the picture. It
        /// then constrains the corner to the picture's initial width/height ratio and enforces at
        /// least 20 device units per axis by scaling the whole offset. A zero offset on either axis
        /// returns Empty.
        /// </summary>
        private FRectangle GetFormBounds(Vector lastDeviceLocation, Vector fixedDeviceLocation, Scaling scale)
        {
            lastDeviceLocation = fixedDeviceLocation + (lastDeviceLocation - fixedDeviceLocation) * scale;
            FSize maxSize = (FSize)SystemInformation.WorkingArea.Size;
            // Subtracts the frame and padding that the form adds around the picture, so that the
            // form, not just the picture, fits in the working area.
            maxSize.Width -= (m_oldFormBounds.Width - m_resizeInitialPictureBounds.Width);
            maxSize.Height -= (m_oldFormBounds.Height - m_resizeInitialPictureBounds.Height);
            Vector lastDiff = lastDeviceLocation - fixedDeviceLocation;
            if (lastDiff.X == 0 || lastDiff.Y == 0)
            {
                return FRectangle.Empty;
            }
            if (Math.Abs(lastDiff.X) > maxSize.Width)
            {
                lastDeviceLocation.X = fixedDeviceLocation.X + Math.Sign(lastDiff.X) * maxSize.Width;
            }
            if (Math.Abs(lastDiff.Y) > maxSize.Height)
            {
                lastDeviceLocation.Y = fixedDeviceLocation.Y + Math.Sign(lastDiff.Y) * maxSize.Height;
            }
            if ((m_resizeInitialPictureBounds.Height != 0) && (m_resizeInitialPictureBounds.Width != 0))
            {
                CoordMath.ConstrainAspect(m_resizeInitialPictureBounds.Width / m_resizeInitialPictureBounds.Height,
                    fixedDeviceLocation, ref lastDeviceLocation);
                // Scaling the whole offset keeps the aspect ratio: an offset of (10,5) becomes
                // (20,10) after the X check, then (40,20) after the Y check.
                int diffThreshold = 20;
                lastDiff = lastDeviceLocation - fixedDeviceLocation;
                if (Math.Abs(lastDiff.X) < diffThreshold)
                {
                    lastDiff *= diffThreshold / Math.Abs(lastDiff.X);
                    lastDeviceLocation = fixedDeviceLocation + lastDiff;
                }
                if (Math.Abs(lastDiff.Y) < diffThreshold)
                {
                    lastDiff *= diffThreshold / Math.Abs(lastDiff.Y);
                    lastDeviceLocation = fixedDeviceLocation + lastDiff;
                }
            }
            return new FRectangle(lastDeviceLocation, fixedDeviceLocation);
        }

        /// <summary>
        /// Ends any drag and releases capture before raising the handlers, so subscribers see the
        /// drag already finished. A button operation runs only when the left button is released on
        /// the same element that was pressed and the event was not handled.
        /// </summary>
        virtual public void OnPictureMouseUp(ElementMouseEventArgs args)
        {
            Check.ArgumentNotNull(args, "args");
            ResetState();
            ElementMouseEventHandler eventHandler = Events[PictureMouseUpEvent] as ElementMouseEventHandler;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
            if (args.Handled || (args.Button & MouseButtons.Left) == MouseButtons.None)
                return;
            Element hitElement = GetWindowOperations(args);
            if (m_windowOperation == WindowOperation.None || hitElement != m_closeElement)
            {
                m_closeElement = null;
                return;
            }
            m_closeElement = null;
            switch (m_windowOperation)
            {
                case WindowOperation.Maximize:
                    // Maximize toggles: a form that fills its maximized bounds exactly goes back
                    // to the saved bounds, and any other form fills the working area.
                    if (IsMaximized)
                    {
                        RestoreDesktopBounds();
                    }
                    else
                    {
                        FillScreen();
                    }
                    break;
                case WindowOperation.Minimize:
                    WindowState = FormWindowState.Minimized;
                    break;
                case WindowOperation.Restore:
                    WindowState = FormWindowState.Normal;
                    break;
                case WindowOperation.Close:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Releases mouse capture through the picture only when a drag is active, which matches the
        /// capture taken in OnPictureMouseDown.
        /// </summary>
        private void ResetState()
        {
            if (m_dragState != DragState.None)
            {
                m_dragState = DragState.None;
                Picture.ReleaseCapture();
            }
        }

        /// <summary>
        /// Hover, wheel, click and double-click only raise their handlers; they do not change the
        /// drag state.
        /// </summary>
        virtual public void OnPictureMouseHover(InputEventArgs args)
        {
            InputEventHandler eventHandler = Events[PictureMouseHoverEvent] as InputEventHandler;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        virtual public void OnPictureMouseWheel(ElementMouseEventArgs args)
        {
            ElementMouseEventHandler eventHandler = Events[PictureMouseWheelEvent] as ElementMouseEventHandler;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        virtual public void OnPictureClick(InputEventArgs args)
        {
            InputEventHandler eventHandler = Events[PictureClickEvent] as InputEventHandler;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        virtual public void OnPictureDoubleClick(InputEventArgs args)
        {
            InputEventHandler eventHandler = Events[PictureDoubleClickEvent] as InputEventHandler;
            if (eventHandler != null)
            {
                eventHandler(this, args);
            }
        }

        #endregion

        #endregion

        #region Draw

        /// <summary>
        /// Without a picture, the canvas background is painted so that the client area is not left
        /// empty; with one, only the base Paint handling runs.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Check.ArgumentNotNull(e, "e");
            if (null == m_picture)
                Canvas.PaintBackground(this, e.Graphics);
            base.OnPaint(e);
        }
        #endregion

        #endregion

        #endregion

        #endregion
    }
}
