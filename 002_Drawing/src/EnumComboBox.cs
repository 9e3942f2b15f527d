using System;
using System.ComponentModel;
using System.Windows.Forms;
using Belvefen.Drawing.Design;

/// <summary>
/// A SampleComboBox listing the values of an enum. Unless IncludeEmptyValue is off, the list starts
/// with Strings.DefaultString, the entry that stands for an unset property and reads as null.
/// </summary>
internal class EnumComboBox : SampleComboBox
{
	private Type enumType;
	private bool includeEmptyValue;

	public EnumComboBox()
	{
		this.includeEmptyValue = true;
	}

	/// <summary>
	/// Whether the list starts with the "(not set)" entry. Changing it rebuilds the list and keeps
	/// the selected value where it is still listed.
	/// </summary>
	[Category("Behavior")]
	[Description("Start the list with an entry for an unset value.")]
	[DefaultValue(true)]
	public bool IncludeEmptyValue
	{
		get
		{
			return this.includeEmptyValue;
		}
		set
		{
			if (this.includeEmptyValue == value)
			{
				return;
			}
			this.includeEmptyValue = value;
			this.SetItems(this.GetListedValues());
		}
	}

	/// <summary>
	/// The enum whose values are listed. Setting it lists every value of the enum, once each (an
	/// alias such as HatchStyle.Min shows under its first name only).
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Type EnumType
	{
		get
		{
			return this.enumType;
		}
		set
		{
			if (value != null && !value.IsEnum)
			{
				throw new ArgumentException("The type must be an enum.", "value");
			}
			this.enumType = value;
			object[] values = new object[0];
			if (value != null)
			{
				Array all = Enum.GetValues(value);
				values = new object[all.Length];
				all.CopyTo(values, 0);
			}
			this.SetItems(values);
		}
	}

	/// <summary>
	/// The selected enum value, or null when the "(not set)" entry or nothing is selected. Setting
	/// null selects the "(not set)" entry if listed; a value not in the list clears the selection.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object EnumValue
	{
		get
		{
			object item = this.SelectedItem;
			return item is Enum ? item : null;
		}
		set
		{
			int index;
			if (value == null)
			{
				index = this.includeEmptyValue ? 0 : -1;
			}
			else
			{
				index = this.Items.IndexOf(value);
			}
			if (this.SelectedIndex != index)
			{
				this.SelectedIndex = index;
			}
		}
	}

	/// <summary>
	/// Replaces the listed values with the given ones, in their order, after the "(not set)" entry
	/// if it is included. The selected value stays selected if it is still listed.
	/// </summary>
	public void SetItems(object[] values)
	{
		object selected = this.EnumValue;
		bool emptySelected = selected == null && this.SelectedIndex >= 0;
		this.BeginUpdate();
		try
		{
			this.Items.Clear();
			if (this.includeEmptyValue)
			{
				this.Items.Add(Strings.DefaultString);
			}
			foreach (object value in values)
			{
				if (value != null && !this.Items.Contains(value))
				{
					this.Items.Add(value);
				}
			}
		}
		finally
		{
			this.EndUpdate();
		}
		if (selected != null || emptySelected)
		{
			this.EnumValue = selected;
		}
	}

	/// <summary>
	/// Takes the given values out of the list. If the selected value is removed, nothing is
	/// selected.
	/// </summary>
	public void RemoveItems(object[] values)
	{
		this.BeginUpdate();
		try
		{
			foreach (object value in values)
			{
				if (value != null)
				{
					this.Items.Remove(value);
				}
			}
		}
		finally
		{
			this.EndUpdate();
		}
	}

	private object[] GetListedValues()
	{
		System.Collections.ArrayList values = new System.Collections.ArrayList(this.Items.Count);
		foreach (object item in this.Items)
		{
			if (item is Enum)
			{
				values.Add(item);
			}
		}
		return values.ToArray();
	}
}
