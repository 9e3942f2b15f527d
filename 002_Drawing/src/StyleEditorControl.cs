using System;
using System.Globalization;
using System.Windows.Forms;
using Belvefen.Drawing.Styles;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

/// <summary>
/// Base of the pages of the FillEditorForm: each page edits one kind of Fill. The form asks the
/// selected page for its fill, tells it to reload its controls (Reset2), and passes the sample
/// canvases and mouse actions on to it.
/// </summary>
internal class StyleEditorControl : UserControl
{
	public StyleEditorControl()
	{
	}

	/// <summary>
	/// Parses the text of a text box or combo box as a number in the current culture. Text that is
	/// not a number, or, when positive is set, a number not above 0, gives oldValue.
	/// </summary>
	internal static float ParseFloatOrDefault(object sender, float oldValue, bool positive)
	{
		Control control = sender as Control;
		if (control == null)
		{
			return oldValue;
		}
		float value;
		if (!float.TryParse(control.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out value) ||
			float.IsNaN(value) || float.IsInfinity(value))
		{
			return oldValue;
		}
		if (positive && value <= 0f)
		{
			return oldValue;
		}
		return value;
	}

	/// <summary>
	/// Gets the form this page is on, or null before it is placed on one.
	/// </summary>
	internal FillEditorForm GetParentEditor()
	{
		return this.FindForm() as FillEditorForm;
	}

	/// <summary>
	/// Whether the page sits on its editor form, so defaults may be shown in its controls.
	/// </summary>
	protected bool IsReady()
	{
		return this.GetParentEditor() != null;
	}

	/// <summary>
	/// Gets the fill edited by this page. The base page edits none.
	/// </summary>
	protected internal virtual Fill GetFill()
	{
		return null;
	}

	/// <summary>
	/// Gives the page the fill to edit.
	/// </summary>
	protected internal virtual void SetFill(Fill fill)
	{
	}

	/// <summary>
	/// Sets the tool tips of the page's controls.
	/// </summary>
	public virtual void SetToolTip(ToolTip toolTip)
	{
	}

	/// <summary>
	/// Loads the page's controls from its fill; pages override this and call it last.
	/// </summary>
	public virtual void Reset2()
	{
		this.Invalidate(true);
	}

	/// <summary>
	/// Called when the editor form closes, so the page shows its values cleanly the next time.
	/// </summary>
	protected internal virtual void RefreshDisplay()
	{
	}

	/// <summary>
	/// Called when the page becomes current, with the white and black sample canvases, so the page
	/// can put its editable items on them.
	/// </summary>
	internal virtual void OnRangeChanged(AntiAliasCanvas first, AntiAliasCanvas second)
	{
	}

	/// <summary>
	/// Called after the fill sample is drawn, so the page can place its items on the sample.
	/// </summary>
	internal virtual void ApplyChanges()
	{
	}

	/// <summary>
	/// Moves the dragged item to the point; returns true if that changed the fill.
	/// </summary>
	internal virtual bool HitTest(ItemRendererBase item, Point point)
	{
		return false;
	}

	/// <summary>
	/// Gets the item of this page at the point of a sample with the given client area, or null.
	/// </summary>
	internal virtual ItemRendererBase GetElementAt(Rectangle clip, Point point)
	{
		return null;
	}
}
