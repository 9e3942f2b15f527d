using System;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Security;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Base of the expandable converters for the structures made of two floats (Vector, FSize,
	/// Scaling, Radii). The text form is the two numbers separated by the culture's list
	/// separator; designer code calls the two-float constructor.
	/// </summary>
	public abstract class FloatPairConverter : TypeConverter
	{
		private readonly Type valueType;
		private readonly string firstName;
		private readonly string secondName;

		internal FloatPairConverter(Type valueType, string firstName, string secondName)
		{
			this.valueType = valueType;
			this.firstName = firstName;
			this.secondName = secondName;
		}

		/// <summary>
		/// Creates a value from its two parts.
		/// </summary>
		internal abstract object Create(float first, float second);

		/// <summary>
		/// Returns the two parts of a value, or false when value is of another type.
		/// </summary>
		internal abstract bool TryGetParts(object value, out float first, out float second);

		/// <summary>
		/// Formats two numbers with the culture's list separator and number format. A null
		/// culture means the invariant culture.
		/// </summary>
		internal static string FormatPair(CultureInfo culture, float first, float second)
		{
			if (culture == null)
				culture = CultureInfo.InvariantCulture;
			string separator = culture.TextInfo.ListSeparator;
			return first.ToString(culture.NumberFormat) + separator + " " + second.ToString(culture.NumberFormat);
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return TypeDescriptor.GetProperties(valueType, attributes).Sort(new string[] { firstName, secondName });
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return Create((float)propertyValues[firstName], (float)propertyValues[secondName]);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				if (culture == null)
					culture = CultureInfo.InvariantCulture;
				// Only the first character of the list separator splits the parts. One number
				// sets both parts; other part counts go to the base, which throws.
				string[] parts = ((string)value).Trim().Split(culture.TextInfo.ListSeparator[0]);
				if (parts.Length == 1)
				{
					float both = float.Parse(parts[0], culture.NumberFormat);
					return Create(both, both);
				}
				if (parts.Length == 2)
				{
					return Create(
						float.Parse(parts[0], culture.NumberFormat),
						float.Parse(parts[1], culture.NumberFormat));
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		[SecuritySafeCritical]
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			float first;
			float second;
			if (TryGetParts(value, out first, out second))
			{
				if (destinationType == typeof(string))
					return FormatPair(culture, first, second);

				if (destinationType == typeof(InstanceDescriptor))
				{
					Type floatType = typeof(float);
					ConstructorInfo ctor = valueType.GetConstructor(new Type[] { floatType, floatType });
					if (ctor != null)
						return new InstanceDescriptor(ctor, new object[] { first, second });
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
