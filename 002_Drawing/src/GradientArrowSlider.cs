using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Belvefen.Drawing.Styles;
using System.Drawing.Drawing2D;

/// <summary>
/// Represents a control that selects a value from a range of values by moving a slider bar.
/// </summary>
[DefaultEvent("ValueChanged")]
internal sealed class GradientArrowSlider : Control
{
	private LinearGradientFill m_tag;
	private int m_arrowHeightEx;
	private int m_arrowHeight;
	private int m_designsPerTimeLength;
	private int m_colorWidth;
	private int m_colorHeight;
	private int m_colorBorderLeft;
	private int _colorButtonTop;
	private bool _valueChanging;
	private bool _isHotTracked;
	private float _value;

	/// <summary>
	/// Initializes a new instance of the <see cref="GradientArrowSlider"/> class.
	/// </summary>
	public GradientArrowSlider()
	{
		SetStyle(ControlStyles.ResizeRedraw, true);
		SetStyle(ControlStyles.UserPaint, true);
		SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		SetStyle(ControlStyles.DoubleBuffer, true);
	}

	private static float MapValue(float value)
	{
		// Rounds to three decimals, e.g. 0.12345 becomes (int)(123.95) / 1000 = 0.123. The int
		// cast assumes a non-negative input.
		return (int)(value * 1000f + 0.5f) / 1000f;
	}

	/// <summary>
	/// Occurs when the <see cref="Value"/> property changes.
	/// </summary>
	[Description("Occurs when the Value property changes."), Category("Action")]
	public event EventHandler ValueChanged;

	/// <summary>
	/// Gets or sets a value from 0 to 1 that represents the position of the arrow.
	/// </summary>
	/// <value>
	/// The value that represents the current position of the slider.
	/// <para>
	/// The default value is 0.
	/// </para>
	/// </value>
	[Category("Behavior"), Description("A value from 0 to 1 that represents the position of the arrow."), DefaultValue(0.0f)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public float Value
	{
		// The stored value keeps full precision and only the reported value is rounded, so the
		// equality check in the setter compares unrounded values.
		get { return MapValue(_value); }
		set
		{
			if (value > 1)
			{
				value = 1;
			}
			if (value < 0)
			{
				value = 0;
			}
			if (_value == value)
			{
				return;
			}
			// The old arrow area is invalidated before the value changes and the new one after, so
			// both positions repaint.
			InvalidatePartially();
			_value = value;
			InvalidatePartially();
			OnValueChanged(EventArgs.Empty);
		}
	}

	/// <summary>
	/// Gets or sets the gradient drawn in the slider.
	/// </summary>
	/// <value>The gradient fill.</value>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[Browsable(false)]
	public LinearGradientFill GradientFill
	{
		get { return m_tag; }
		set
		{
			m_tag = value;
			// The gradient is forced to relative 0..1 coordinates, so ToBrush can stretch it over
			// whatever color rectangle it is given. Assigning null throws here.
			m_tag.CoordinateType = FillCoordinateType.Relative;
			m_tag.Bounds = new Belvefen.Drawing.FRectangle(0, 0, 1, 1);
		}
	}

	private bool IsHotTracked
	{
		get { return _isHotTracked; }
	}

	private void UpdateHotTracked(bool isHotTracked)
	{
		if (_isHotTracked != isHotTracked)
		{
			_isHotTracked = isHotTracked;
			Invalidate();
		}
	}

	/// <summary>
	/// Draws the slider, specifies the size and position of the arrow on the control, with the specified graphics.
	/// </summary>
	/// <param name="graphics">Specifies the <see cref="Graphics"/> object where the Track Bar is drawing.</param>
	private void Draw(Graphics graphics)
	{
		var rectColor = new Rectangle(
			m_colorBorderLeft, _colorButtonTop, m_colorWidth, m_colorHeight);

		Color color;
		if (Enabled)
		{
			//background
			graphics.FillRectangle(Brushes.White, rectColor);

			graphics.CompositingQuality = CompositingQuality.GammaCorrected;
			if (m_tag == null)
			{
				using (var linearBrush = new LinearGradientBrush(rectColor, Color.Transparent, Color.Black, LinearGradientMode.Horizontal))
				{
					graphics.FillRectangle(linearBrush, rectColor);
				}
			}
			else
			{
				using (var brush = m_tag.ToBrush(rectColor))
				{
					graphics.FillRectangle(brush, rectColor);
				}
			}
			color = IsHotTracked ? SystemColors.HotTrack : ForeColor;
		}
		else
		{
			color = SystemColors.GrayText;
			using (Brush backBrush = new SolidBrush(color))
			{
				graphics.FillRectangle(backBrush, rectColor);
			}
		}

		// draw border
		using (Pen colorPen = new Pen(color))
		{
			graphics.DrawRectangle(colorPen, m_colorBorderLeft, _colorButtonTop, m_colorWidth - 1, m_colorHeight - 1);

			DrawArrow(graphics, colorPen, color);

			float designsPerTimeTop = _colorButtonTop + m_colorHeight;

			// Tick marks need at least 4 pixels of width for the 4 gaps between 5 ticks.
			if (m_colorWidth < 4)
			{
				return;
			}

			float designTimeLeft;
			// Five ticks at 0, 25, 50, 75 and 100 percent. With a width of 101 the gap is 100 / 4
			// = 25 pixels.
			float sizePerDesign = (float)(m_colorWidth - 1) / 4;

			for (int designTimeIndex = 0; designTimeIndex < 5; designTimeIndex++)
			{
				designTimeLeft = m_colorBorderLeft + designTimeIndex * sizePerDesign;
				graphics.DrawLine(colorPen, designTimeLeft, designsPerTimeTop, designTimeLeft, designsPerTimeTop + m_designsPerTimeLength);
			}
		}
	}

	private void DrawArrow(Graphics graphics, Pen pen, Color color)
	{
		int selectedPos = GetPosition();

		//arrow position
		var arrowTop = new PointF(this.m_designsPerTimeLength + selectedPos, this.Height - this.m_designsPerTimeLength);
		var arrowMiddle = new PointF(this.m_designsPerTimeLength + (this.m_arrowHeight / 2) + selectedPos, this.Height - this.m_designsPerTimeLength - this.m_arrowHeightEx);
		var arrowLow = new PointF(this.m_designsPerTimeLength + this.m_arrowHeight + selectedPos, this.Height - this.m_designsPerTimeLength);
		var points = new PointF[] { arrowTop, arrowMiddle, arrowLow };

		// The previous smoothing mode is restored so the tick lines after the arrow are not
		// anti-aliased.
		var oldSmoothingMode = graphics.SmoothingMode;
		graphics.SmoothingMode = SmoothingMode.AntiAlias;

		using (Brush arrowBrush = new SolidBrush(color))
		{
			graphics.FillPolygon(arrowBrush, points);
			graphics.DrawPolygon(pen, points);

			graphics.SmoothingMode = oldSmoothingMode;
		}
	}

	/// <summary>
	/// Invalidates only the area of the arrow.
	/// </summary>
	private void InvalidatePartially()
	{
		int selectedPos = GetPosition();
		int triangleLeft = this.m_designsPerTimeLength + selectedPos;
		int triangleTop = this.Height - this.m_designsPerTimeLength - this.m_arrowHeightEx;
		// The +1 on width and height covers the pen stroke on the far edges of the arrow.
		this.Invalidate(new Rectangle(triangleLeft, triangleTop, this.m_arrowHeight + 1, this.m_arrowHeightEx + 1));
	}

	private int GetPosition()
	{
		// Maps 0..1 to 0..colorWidth-1 pixels, e.g. width 201 and value 0.5 give 100.
		return (int)(((float)(m_colorWidth - 1) / 1.0f) * _value + 0.5);
	}

	/// <summary>
	/// Raises the <see cref="Control.Paint"></see> event.
	/// </summary>
	/// <param name="pe">A <see cref="PaintEventArgs"/> that contains the event data.</param>
	protected override void OnPaint(PaintEventArgs pe)
	{
		// Before the first usable resize the sizes are zero, so nothing is drawn.
		if (m_colorWidth < 2 || m_colorHeight < 2 || pe == null)
		{
			return;
		}

		Draw(pe.Graphics);
		base.OnPaint(pe);
	}

	/// <summary>
	/// Raises the <see cref="Control.Resize" />event.
	/// </summary>
	/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
	[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
	protected override void OnResize(EventArgs e)
	{
		base.OnResize(e);

		// Height is split as 30 % color bar and 35 % arrow. The rest is divided by 4 into a margin
		// that is used as both the top padding and the tick length.
		this.m_colorHeight = (int)(Height * 0.3);
		this.m_arrowHeightEx = (int)(Height * 0.35);
		this.m_arrowHeight = this.m_arrowHeightEx;

		int designsPerTimeLength = Height - 1 - m_colorHeight - m_arrowHeightEx;
		// Under 4 leftover pixels the layout fields keep their previous values.
		if (designsPerTimeLength < 4)
		{
			return;
		}
		m_designsPerTimeLength = designsPerTimeLength / 4;

		// Width left after the arrow width and the two margins. Half an arrow sits on each side,
		// so the tip can reach both ends.
		m_colorWidth = Width - 1 - m_arrowHeight - m_designsPerTimeLength * 2;
		this.m_colorBorderLeft = m_designsPerTimeLength + m_arrowHeight / 2;
		this._colorButtonTop = m_designsPerTimeLength;
	}

	/// <summary>
	/// Raises the <see cref="Control.MouseDown"></see> event.
	/// </summary>
	/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		if (e == null)
		{
			return;
		}
		if (e.Button == MouseButtons.Left && IsInColorRect(e))
		{
			UserValueChanging(true, e);
			TrackPosition(e.X);
		}
		Focus();
	}

	private bool IsInColorRect(MouseEventArgs e)
	{
		if (e == null)
		{
			return false;
		}

		// This hit area is larger than the painted bar; it spans the whole control less the
		// margins, so clicks on the ticks and the arrow also count.
		int colorWidth = Width - this.m_designsPerTimeLength * 2;
		int colorHeight = Height - this.m_designsPerTimeLength * 2;

		var rectBorder = new Rectangle(m_designsPerTimeLength, this.m_designsPerTimeLength, colorWidth, colorHeight);
		return rectBorder.Contains(e.X, e.Y);
	}

	private void UserValueChanging(bool isPositionChanging, MouseEventArgs e)
	{
		_valueChanging = isPositionChanging;
		if (_valueChanging)
		{
			// Hot tracking is switched off while dragging and is evaluated again on release.
			UpdateHotTracked(false);
			return;
		}
		UpdateHotTracked(e);
	}

	private void UpdateHotTracked(MouseEventArgs e)
	{
		UpdateHotTracked(IsInColorRect(e));
	}

	/// <summary>
	/// Raises the <see cref="Control.MouseMove"></see> event.
	/// </summary>
	/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		if (e == null)
		{
			return;
		}
		if (!_valueChanging)
		{
			UpdateHotTracked(e);
			return;
		}

		// set the position of the tracker
		TrackPosition(e.X);
	}

	private void TrackPosition(int mx)
	{
		// Divides by the full colorWidth, while GetPosition uses colorWidth - 1, so the click
		// point and the drawn arrow can be off by one pixel. Out-of-range results are clamped by
		// the Value setter.
		this.Value = (float)((mx - m_colorBorderLeft) / (m_colorWidth * 1.0f));
	}

	/// <summary>
	/// Raises the <see cref="Control.MouseUp"></see> event.
	/// </summary>
	/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
	protected override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);
		if (e == null)
		{
			return;
		}
		if (e.Button == MouseButtons.Left)
		{
			UserValueChanging(false, e);
		}
	}

	/// <summary>
	/// Raises the <see cref="Control.MouseLeave"></see> event.
	/// </summary>
	/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
	protected override void OnMouseLeave(EventArgs e)
	{
		base.OnMouseLeave(e);
		// Leaving the control ends a drag; a null argument makes IsInColorRect return false, which
		// clears hot tracking.
		UserValueChanging(false, null);
	}

	/// <summary>
	/// Overrides the <see cref="System.Windows.Forms.Control.IsInputKey(System.Windows.Forms.Keys)"></see> 
	/// method to specify that the arrow keys and the page keys trigger events affecting the bar.
	/// </summary>
	/// <param name="keyData">A <see cref="Keys"/> method that contains the data for the key.</param>
	/// <returns><b>true</b> if if the specified key is needed for the control, <b>false</b> otherwise.</returns>
	protected override bool IsInputKey(Keys keyData)
	{
		// Without this the arrow and page keys would be taken for focus navigation and never reach
		// OnKeyDown.
		var key = keyData & Keys.KeyCode;
		if (key == Keys.Prior
		|| key == Keys.Next
		|| key == Keys.Left
		|| key == Keys.Right
		|| key == Keys.Up
		|| key == Keys.Down)
		{
			return true;
		}
		return base.IsInputKey(keyData);
	}

	/// <summary>
	/// Sets the increment of the slider if Up, Right, Down, or Left arrow keys are pressed,
	/// and sets the jump if the PageUp or PageDown keys are pressed.
	/// </summary>
	/// <param name="e">A <see cref="KeyEventHandler"/> that supplies the method with data required for the method to take place.</param>
	[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
	protected override void OnKeyDown(KeyEventArgs e)
	{
		if (e == null)
		{
			return;
		}

		//The value that sets the time the slider moves by
		const float increment = 0.01f;
		const float jump = 0.25f;

		base.OnKeyDown(e);
		switch (e.KeyCode)
		{
			case Keys.Left:
			case Keys.Down:
				// Rounding to three decimals keeps repeated 0.01 steps from drifting in float.
				Value = MapValue(Value - increment);
				break;
			case Keys.Up:
			case Keys.Right:
				Value = MapValue(Value + increment);
				break;
			case Keys.PageDown:
				Value = MapValue(Value - jump);
				break;
			case Keys.PageUp:
				Value = MapValue(Value + jump);
				break;
		}
	}

	/// <summary>
	/// Raises the <see cref="Control.GotFocus" /> event.
	/// </summary>
	/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
	protected override void OnGotFocus(EventArgs e)
	{
		base.OnGotFocus(e);
		Invalidate();
	}

	/// <summary>
	/// Raises the <see cref="Control.LostFocus" /> event.
	/// </summary>
	/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
	protected override void OnLostFocus(EventArgs e)
	{
		base.OnLostFocus(e);
		Invalidate();
	}

	/// <summary>
	/// Raises the <see cref="ValueChanged"/> event.
	/// </summary>
	/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
	protected void OnValueChanged(EventArgs e)
	{
		if (ValueChanged != null)
		{
			ValueChanged(this, e);
		}
	}
}
