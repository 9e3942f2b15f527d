/*
 * Owner-drawn combo box that puts each item's text in a right-hand column as wide as the widest
 * item and lets SampleDraw subscribers paint a sample in the space to its left. Each item is drawn
 * into a reused off-screen bitmap, optionally with a light background and a border around the
 * sample, and then copied to the screen. The column width is measured again on the first draw
 * after construction or after the list drops down.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal class SampleComboBox : ComboBox
{
	/// <summary>
	/// When true, the next OnDrawItem measures the widest item text again.
	/// </summary>
	private bool widthNeedsUpdating;
	private float sampleWidth;
	/// <summary>
	/// Reused across items and recreated only when the item bounds change size.
	/// </summary>
	private Bitmap buffer;
	private bool borderEnabled;
	private bool backgroundEnabled;
	private int sampleMargin;

	public SampleComboBox()
	{
		base.DrawMode = DrawMode.OwnerDrawFixed;
		this.widthNeedsUpdating = true;
		this.borderEnabled = true;
	}

	[Category("Behavior")]
	[Description("Used to draw a sample of the item selected, to the left of the text.")]
	public event CapSelectionHandler SampleDraw;

	[Description("Draw a border around the sample.")]
	[DefaultValue(true)]
	public bool DrawBorder
	{
		get
		{
			return this.borderEnabled;
		}
		set
		{
			this.borderEnabled = value;
		}
	}

	[Description("Draw sample background with a very light highlight.")]
	[DefaultValue(false)]
	public bool HighlightBackground
	{
		get
		{
			return this.backgroundEnabled;
		}
		set
		{
			this.backgroundEnabled = value;
		}
	}

	[Description("Pixel pad to left and right of sample.")]
	[DefaultValue(0)]
	public int SamplePadding
	{
		get
		{
			return this.sampleMargin;
		}
		set
		{
			this.sampleMargin = value;
		}
	}

	protected virtual void OnSampleDraw(ItemDrawArgs e)
	{
		if (this.SampleDraw != null)
		{
			try
			{
				// Exceptions from subscribers are swallowed so drawing carries on.
				this.SampleDraw(this, e);
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Returns 0 for an empty list.
	/// </summary>
	protected float MeasureMaxTextWidth(DrawItemEventArgs e)
	{
		Font font = e.Font;
		Graphics g = e.Graphics;
		float num = 0f;
		foreach (object item in this.Items)
		{
			SizeF sizeF = g.MeasureString(item.ToString(), font);
			if (sizeF.Width > num)
			{
				num = sizeF.Width;
			}
		}
		return num;
	}

	protected override void OnDropDown(EventArgs e)
	{
		// The items may have changed, so the width is measured again before the list is drawn.
		this.widthNeedsUpdating = true;
		base.OnDropDown(e);
	}

	protected override void OnDrawItem(DrawItemEventArgs e)
	{
		if (e == null)
		{
			return;
		}
		if (this.widthNeedsUpdating)
		{
			this.sampleWidth = this.MeasureMaxTextWidth(e);
			this.widthNeedsUpdating = false;
		}
		base.OnDrawItem(e);
		int index = e.Index;
		// A negative index has no item, so only the base drawing is done.
		if (index < 0)
		{
			return;
		}
		if (this.buffer == null || this.buffer.Size != e.Bounds.Size)
		{
			if (this.buffer != null)
			{
				this.buffer.Dispose();
			}
			// A zero-sized area cannot back a bitmap, so the buffer is dropped and nothing is
			// drawn.
			if (e.Bounds.Width == 0 || e.Bounds.Height == 0)
			{
				this.buffer = null;
				return;
			}
			this.buffer = new Bitmap(e.Bounds.Width, e.Bounds.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
		}
		using (Graphics graphics = Graphics.FromImage(this.buffer))
		{
			Rectangle rectangle = new Rectangle(0, 0, e.Bounds.Width, e.Bounds.Height);
			using (Brush brush = new SolidBrush(e.BackColor))
			{
				graphics.FillRectangle(brush, rectangle);
			}
			object obj = this.Items[e.Index];
			// A sample is drawn only with a subscriber, a non-null item and an item other than the
			// default string.
			bool flag = this.SampleDraw != null && obj != null && obj as string != Belvefen.Drawing.Design.Strings.DefaultString;
			// Example: a 200-pixel row with sampleWidth 80 puts the text at x 120.
			float x2 = flag ? rectangle.X + rectangle.Width - this.sampleWidth : rectangle.X;
			using (Brush brush2 = new SolidBrush(e.ForeColor))
			{
				graphics.DrawString(obj.ToString(), e.Font, brush2, new PointF(x2, rectangle.Y));
			}
			if (flag)
			{
				int num = rectangle.X + this.sampleMargin;
				// With SamplePadding 4 and text at x 120, the sample spans x 4 with width 112.
				int num2 = (int)(x2 - num - this.sampleMargin);
				Rectangle sampleRect = new Rectangle(num, rectangle.Y, num2, rectangle.Height);
				if (this.backgroundEnabled)
				{
					using (Brush brush3 = new SolidBrush(Color.FromArgb(192, SystemColors.Window)))
					{
						graphics.FillRectangle(brush3, sampleRect);
					}
				}
				this.OnSampleDraw(new ItemDrawArgs(e, graphics, obj, sampleRect));
				if (this.borderEnabled)
				{
					if ((e.State & DrawItemState.ComboBoxEdit) != DrawItemState.None)
					{
						// DrawRectangle reaches Y plus Height, one row past the buffer; in the
						// edit field the height is reduced so the bottom line shows.
						sampleRect.Height--;
					}
					graphics.DrawRectangle(SystemPens.WindowText, sampleRect);
				}
			}
		}
		// The finished row is copied in a single unscaled draw.
		e.Graphics.DrawImageUnscaled(this.buffer, e.Bounds.Location);
	}
}
