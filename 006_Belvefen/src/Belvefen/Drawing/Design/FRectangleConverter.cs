/*
 * Converts FRectangle values for the designer. It exposes X, Y, Width and Height as editable
 * sub-properties and rebuilds the rectangle from them. It also parses and formats list-separated
 * text in the given culture, or the invariant culture when none is given. For code serialization
 * it produces an InstanceDescriptor that names the four-float constructor.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Defines an expandable <see cref="TypeConverter"/> for <see cref="FRectangle"/>.
	/// </summary>
	public class FRectangleConverter : TypeConverter
	{
		public FRectangleConverter()
		{
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Sorting by these names gives the property grid a fixed X, Y, Width, Height order.
			return TypeDescriptor.GetProperties(typeof(FRectangle), attributes).Sort(new string[] { "X", "Y", "Width", "Height" });
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// All four keys must hold boxed floats, as the sub-properties above supply them; a
			// missing key or any other type makes the cast fail.
			return new FRectangle((float)propertyValues["X"],
				(float)propertyValues["Y"],
				(float)propertyValues["Width"],
				(float)propertyValues["Height"]);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				if (culture == null) culture = CultureInfo.InvariantCulture;
				// The text is split only on the first character of the culture's list separator;
				// with the invariant culture that is a comma, so "1,2,3,4" yields four fields.
				string[] nums = ((string)value).Split(culture.TextInfo.ListSeparator[0]);

				// The field count picks the layout. "5" gives (0,0,5,5) and "4,3" gives (0,0,4,3).
				// "1,2,3" gives (1,1,2,3), because the first field fills both X and Y. Four fields
				// map in order, and any other count falls through to the base converter.
				if (nums.Length == 1)
				{
					// X, Y, Size
					return new FRectangle(0, 0, 
						float.Parse(nums[0], culture.NumberFormat),
						float.Parse(nums[0], culture.NumberFormat));
				}
				else if (nums.Length == 2)
				{
					// Width, Height
					return new FRectangle(0, 0,
						float.Parse(nums[0], culture.NumberFormat),
						float.Parse(nums[1], culture.NumberFormat));
				}
				else if (nums.Length == 3)
				{
					// X, Y|W, H|W, H
					return new FRectangle(
						float.Parse(nums[0], culture.NumberFormat),
						float.Parse(nums[0], culture.NumberFormat),
						float.Parse(nums[1], culture.NumberFormat),
						float.Parse(nums[2], culture.NumberFormat));
				}
				else if (nums.Length == 4)
				{
					// X, Y, W, H
					return new FRectangle(
						float.Parse(nums[0], culture.NumberFormat),
						float.Parse(nums[1], culture.NumberFormat),
						float.Parse(nums[2], culture.NumberFormat),
						float.Parse(nums[3], culture.NumberFormat));
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		[SecuritySafeCritical]
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is FRectangle)
			{
				FRectangle rect = (FRectangle)value;
				if (destinationType == typeof(string))
				{
					if (culture == null) culture = CultureInfo.InvariantCulture;

					string sep = culture.TextInfo.ListSeparator;
					// Always writes four fields joined by the full list separator, so the text has
					// the four-field shape that ConvertFrom reads.
					return rect.X.ToString(culture.NumberFormat)
						+ sep + rect.Y.ToString(culture.NumberFormat)
						+ sep + rect.Width.ToString(culture.NumberFormat)
						+ sep + rect.Height.ToString(culture.NumberFormat);
				}

				if (destinationType == typeof(InstanceDescriptor))
				{
					Type floatType = typeof(float);
					// If no constructor taking four floats is found, the request falls through to
					// the base converter.
					ConstructorInfo ctor = typeof(FRectangle).GetConstructor(new Type[] { floatType, floatType, floatType, floatType });
					if (ctor != null)
					{
						return new InstanceDescriptor(ctor, new object[] { rect.X, rect.Y, rect.Width, rect.Height });
					}
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
