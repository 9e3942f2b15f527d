using System;
using System.Windows.Forms;

/// <summary>
/// A radio button used as a single choice, such as the "(not set)" entry of the colour editors.
/// It is checked by clicking it and unchecked only by code.
/// </summary>
internal class ChoiceRadioButton : RadioButton
{
	/// <summary>
	/// Gets or sets whether the choice is checked.
	/// </summary>
	public bool IsChecked
	{
		get
		{
			return this.Checked;
		}
		set
		{
			this.Checked = value;
		}
	}

	/// <summary>
	/// Adds a handler called whenever the checked state changes, by a click or by code.
	/// </summary>
	public void AddCheckedChanged(EventHandler handler)
	{
		this.CheckedChanged += handler;
	}
}
