using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Belvefen.Drawing;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

/// <summary>
/// Base of the stroke and text appearance dialogs. ShowDialog takes the unit and scale of the
/// picture being designed, lets the dialog build its unit lists and load its controls, and shows
/// it through the designer's editor service.
/// </summary>
internal class AppearanceEditorBase : DesignerFormBase
{
	/// <summary>
	/// Set while the controls are being loaded, so their change handlers do not write back into
	/// the edited appearance. It starts set, and derived dialogs clear it once their controls are
	/// built.
	/// </summary>
	protected bool _updating;

	private GraphicsUnit defaultUnit;
	private float defaultScale;
	private Scaling scaling;

	public AppearanceEditorBase()
	{
		this._updating = true;
		this.defaultUnit = GraphicsUnit.Display;
		this.defaultScale = 1f;
		this.scaling = Scaling.Identity;
	}

	/// <summary>
	/// The PageUnit of the picture being designed; Display when there is none.
	/// </summary>
	protected GraphicsUnit DefaultUnit
	{
		get
		{
			return this.defaultUnit;
		}
	}

	/// <summary>
	/// The PageScale of the picture being designed; 1 when there is none.
	/// </summary>
	protected float DefaultScale
	{
		get
		{
			return this.defaultScale;
		}
	}

	/// <summary>
	/// Device pixels per world unit of the picture being designed, so samples can be drawn at
	/// their size on screen; identity when there is no picture.
	/// </summary>
	protected Scaling Scaling
	{
		get
		{
			return this.scaling;
		}
	}

	/// <summary>
	/// Shows the dialog for the designer that provides the services.
	/// </summary>
	public DialogResult ShowDialog(IServiceProvider provider)
	{
		this.SetServiceProvider(provider);
		try
		{
			Picture picture = provider == null ? null : this.GetRootPicture();
			GraphicsUnit unit = picture == null ? GraphicsUnit.Display : picture.PageUnit;
			float scale = picture == null || picture.PageScale <= 0f ? 1f : picture.PageScale;
			using (Graphics g = this.CreateGraphics())
			{
				this.scaling = CoordMath.GetPageToDeviceScaling(unit, scale, new Scaling(g.DpiX, g.DpiY));
			}
			// Change handlers are held off while the lists are rebuilt and errors and unaccepted
			// text left from an earlier showing are cleared; then the controls are loaded.
			bool updating = this._updating;
			this._updating = true;
			try
			{
				// The unit lists are rebuilt only when the picture's unit or scale differ from
				// the ones they were built for.
				if (unit != this.defaultUnit || scale != this.defaultScale)
				{
					this.defaultUnit = unit;
					this.defaultScale = scale;
					this.PopulateWidthUnits();
				}
				this.ClearInputErrors();
			}
			finally
			{
				this._updating = updating;
			}
			this.RefreshControls();

			IWindowsFormsEditorService service = provider == null ? null : this.GetEditorService();
			if (service != null)
			{
				return service.ShowDialog(this);
			}
			return base.ShowDialog();
		}
		finally
		{
			this.SetServiceProvider(null);
		}
	}

	/// <summary>
	/// Loads every control from the edited appearance, with change handlers held off.
	/// </summary>
	protected void RefreshControls()
	{
		bool updating = this._updating;
		this._updating = true;
		try
		{
			this.LoadFromStroke();
		}
		finally
		{
			this._updating = updating;
		}
	}

	/// <summary>
	/// Builds the lists of sizes offered in DefaultUnit and DefaultScale.
	/// </summary>
	protected virtual void PopulateWidthUnits()
	{
	}

	/// <summary>
	/// Loads every control from the edited appearance.
	/// </summary>
	protected virtual void LoadFromStroke()
	{
	}

	/// <summary>
	/// Clears input errors and text that was typed but not accepted.
	/// </summary>
	protected virtual void ClearInputErrors()
	{
	}

	/// <summary>
	/// Sizes the form to its property table, with the sample panel below it taking all the width
	/// and the button panel under that at the right. The sample panel then takes up any change of
	/// the form's height.
	/// </summary>
	protected void LayoutTwoColumns(Control table, Control samplePanel, Control buttonPanel)
	{
		this.SuspendLayout();
		try
		{
			Size tableSize = table.PreferredSize;
			int width = Math.Max(tableSize.Width, buttonPanel.Width);
			int sampleHeight = Math.Max(samplePanel.Height, samplePanel.MinimumSize.Height);

			table.Location = new Point(0, 0);
			samplePanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			buttonPanel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			samplePanel.Bounds = new Rectangle(0, tableSize.Height, width, sampleHeight);
			buttonPanel.Location = new Point(width - buttonPanel.Width, samplePanel.Bottom);
			this.ClientSize = new Size(width, buttonPanel.Bottom);

			samplePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			buttonPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		}
		finally
		{
			this.ResumeLayout();
		}

		// A form that would reach below the working area is moved up by the overlap.
		Rectangle area = Screen.FromControl(this).WorkingArea;
		if (this.Bottom > area.Bottom)
		{
			this.Top = Math.Max(area.Top, this.Top - (this.Bottom - area.Bottom));
		}
	}
}
