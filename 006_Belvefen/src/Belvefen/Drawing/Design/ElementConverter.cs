using System;
using System.ComponentModel;
using System.Globalization;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Provides the type converter for Element: its sub properties can be expanded, and it is
	/// shown by its name, or by its type name when it has none.
	/// </summary>
	public class ElementConverter : ExpandableObjectConverter
	{
		public ElementConverter()
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			Element element = value as Element;
			if (element != null && destinationType == typeof(string))
			{
				string name = element.Name;
				if (string.IsNullOrEmpty(name))
					return element.GetType().Name;
				return name;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
