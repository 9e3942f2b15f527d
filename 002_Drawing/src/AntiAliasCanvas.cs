using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// Represents a control that paints its elements into an off-screen bitmap, optionally anti-aliased.
/// </summary>
internal sealed class AntiAliasCanvas : UserControl
{
	private System.Windows.Forms.ContextMenu contextMenu;

	private System.Windows.Forms.MenuItem m_antiAliasMenuItem;

	/// <summary>
	/// One-shot timer: any mouse move enables it, and each tick disables it again, so the throttled
	/// event fires at most once per 30 ms.
	/// </summary>
	private readonly Timer _mouseMoveProvider;

	private MouseEventArgs _mouseMoveEventArgs;

	private readonly System.Collections.Generic.List<ItemRendererBase> _children;

	private Bitmap _buffer;

	/// <summary>
	/// Initializes a new instance of the <see cref="AntiAliasCanvas"/> class.
	/// </summary>
	public AntiAliasCanvas()
	{
		this.InitializeComponent();
		// Opaque skips the background erase, since OnPaint fills every pixel of the back buffer
		// before copying it to the screen.
		SetStyle(ControlStyles.UserPaint
			| ControlStyles.Opaque
			| ControlStyles.ResizeRedraw
			| ControlStyles.AllPaintingInWmPaint, true);

		BackColor = Color.White;
		_children = new System.Collections.Generic.List<ItemRendererBase>();

		_mouseMoveProvider = new Timer();
		_mouseMoveProvider.Enabled = false;
		_mouseMoveProvider.Interval = 30;
		_mouseMoveProvider.Tick += this.OnMouseMoveProvider_Tick;
	}

	/// <summary>
	/// Initializes the component.
	/// </summary>
	private void InitializeComponent()
	{
		this.contextMenu = new System.Windows.Forms.ContextMenu();
		this.m_antiAliasMenuItem = new System.Windows.Forms.MenuItem();
		this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.m_antiAliasMenuItem});
		//
		// antiAliasMenuItem
		//
		this.m_antiAliasMenuItem.Checked = true;
		this.m_antiAliasMenuItem.Index = 0;
		this.m_antiAliasMenuItem.Text = "Anti-alias";
		this.m_antiAliasMenuItem.Click += new System.EventHandler(this.OnAntiAliasClick);
		//
		// SampleControl
		//
		this.ContextMenu = this.contextMenu;
		this.Name = "SampleControl";
		this.Size = new System.Drawing.Size(150, 25);
	}

	/// <summary>
	/// Occurs at most once per timer interval with the latest pending mouse move.
	/// </summary>
	[Category("Mouse"), Description("A mouse move event provider that filters out redundant and excessive mouse events, improving performance.")]
	public event MouseEventHandler FilteredMouseMove;

	// Releases unmanaged and - optionally - managed resources
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Stopping the timer here keeps a pending tick from raising FilteredMouseMove on a
			// disposed control.
			_mouseMoveProvider.Enabled = false;

			if (Buffer != null)
			{
				Buffer.Dispose();
				Buffer = null;
			}
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Gets and sets a value indicating whether the anti alias menu item is checked.
	/// </summary>
	[DefaultValue(true)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool AntiAlias
	{
		get { return m_antiAliasMenuItem.Checked; }
		set { m_antiAliasMenuItem.Checked = value; }
	}

	/// <summary>
	/// Gets and sets a value indicating whether the context menu is enabled.
	/// </summary>
	[DefaultValue(true)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool ContextMenuEnabled
	{
		get { return ContextMenu != null; }
		set { ContextMenu = (value ? contextMenu : null); }
	}

	/// <summary>
	/// Gets the elements painted on the control.
	/// </summary>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Browsable(false)]
	public System.Collections.Generic.List<ItemRendererBase> Elements
	{
		get { return _children; }
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Browsable(false)]
	public Bitmap Buffer
	{
		get { return _buffer; }
		private set { _buffer = value; }
	}

	/// <summary>
	/// Raises the <see cref="Control.MouseDown"></see> event.
	/// </summary>
	/// <param name="e">An <see cref="MouseEventArgs"/> that contains the event data.</param>
	protected override void OnMouseDown(MouseEventArgs e)
	{
		// A button press or release drops any pending move, so a throttled move is never delivered
		// after the click that followed it.
		_mouseMoveEventArgs = null;
		base.OnMouseDown(e);
	}

	/// <summary>
	/// Raises the <see cref="Control.MouseMove"></see> event.
	/// </summary>
	/// <param name="e">An <see cref="MouseEventArgs"/> that contains the event data.</param>
	protected override void OnMouseMove(MouseEventArgs e)
	{
		// Only the latest move is kept; earlier moves in the same interval are overwritten and
		// never raised.
		_mouseMoveEventArgs = e;
		_mouseMoveProvider.Enabled = true;
		base.OnMouseMove(e);
	}

	/// <summary>
	/// Raises the <see cref="OnMouseUp"></see> event.
	/// </summary>
	/// <param name="e">An <see cref="MouseEventArgs"/> that contains the event data.</param>
	protected override void OnMouseUp(MouseEventArgs e)
	{
		_mouseMoveEventArgs = null;
		base.OnMouseUp(e);
	}

	private void OnMouseMoveProvider_Tick(object sender, EventArgs e)
	{
		// The timer is disabled before the handler runs, so a move during the handler starts a new
		// interval instead of being lost.
		_mouseMoveProvider.Enabled = false;
		if (_mouseMoveEventArgs != null)
		{
			if (FilteredMouseMove != null)
			{
				FilteredMouseMove(this, _mouseMoveEventArgs);
			}
			_mouseMoveEventArgs = null;
		}
	}

	/// <summary>
	/// Tests elements from last to first, the reverse of paint order, so the topmost element wins.
	/// Child is set only when the primary handle of the hit is Move or Resize; for any other hit it
	/// stays null while the hit kind is still returned.
	/// </summary>
	public ElementKind HitTest(Point point, out ItemRendererBase child)
	{
		child = null;
		int index = Elements.Count;
		while (index-- > 0)
		{
			var actor = Elements[index] as ElementHitTestBase;
			if (actor != null)
			{
				var hitTest = actor.HitTest(point);
				if (hitTest != ElementKind.None)
				{
					// A handle hit has the Resize kind (its cursor state tells which handle), as
					// the PointHandle of the path gradient samples gives; it is dragged too.
					if (hitTest.GetPrimary() == HandleKind.Move || hitTest.GetPrimary() == HandleKind.Resize)
					{
						child = actor;
					}
					return hitTest;
				}
			}
		}
		return ElementKind.None;
	}

	/// <summary>
	/// Raises the <see cref="Control.Paint"></see> event.
	/// </summary>
	/// <param name="pe">An <see cref="PaintEventArgs"/> that contains the event data.</param>
	protected override void OnPaint(PaintEventArgs pe)
	{
		if (pe == null)
		{
			return;
		}
		// The buffer is recreated whenever the control size changes, and the old bitmap is
		// disposed first so it is not left to the finalizer.
		if (Buffer == null || Buffer.Size != Size)
		{
			if (Buffer != null)
			{
				Buffer.Dispose();
			}
			Buffer = new Bitmap(Size.Width, Size.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
		}

		// get the graphic interface from the bitmap
		try
		{
			using (Graphics g = Graphics.FromImage(Buffer))
			{
				// paint the background and set the pen color
				Pen penColor;
				if (Enabled)
				{
					using (Brush back = new SolidBrush(BackColor))
					{
						g.FillRectangle(back, 0, 0, Size.Width, Size.Height);
					}
					penColor = SystemPens.ControlDark;
				}
				else
				{
					// When disabled, the fill starts at 1,1 because the border drawn afterwards
					// covers the outer pixel row and column.
					g.FillRectangle(SystemBrushes.Control, 1, 1, Size.Width - 1, Size.Height - 1);
					penColor = SystemPens.GrayText;
				}

				if (m_antiAliasMenuItem.Checked)
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;
				}

				// let the control draw it's client area
				base.OnPaint(new PaintEventArgs(g, pe.ClipRectangle));

				if (Elements != null)
				{
					for (int i = 0; i < Elements.Count; i++)
					{
						Elements[i].Paint(g);
					}
				}

				// reset the modes
				g.CompositingQuality = CompositingQuality.Default;
				g.SmoothingMode = SmoothingMode.None;
				g.PixelOffsetMode = PixelOffsetMode.Default;

				// draw the border
				g.DrawRectangle(penColor, 0, 0, Size.Width - 1, Size.Height - 1);

				// draw the image to the graphic interface
				pe.Graphics.DrawImageUnscaled(Buffer, 0, 0);
			}
		}
		catch
		{ }
	}

	private void OnAntiAliasClick(object sender, EventArgs e)
	{
		m_antiAliasMenuItem.Checked = !m_antiAliasMenuItem.Checked;
		Invalidate();
	}
}
