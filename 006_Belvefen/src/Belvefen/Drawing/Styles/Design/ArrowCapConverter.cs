/*
 * Converts an arrow cap into one of two forms: an InstanceDescriptor, which names a public
 * constructor and its arguments, or XML serialization info listing Width and Height. Only these
 * two targets are added. Every other value or target goes to the base TypeConverter.
 */
namespace Belvefen.Drawing.Styles.Design
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Security;
	using Belvefen.Drawing.Design;

	public class ArrowCapConverter : TypeConverter
	{
		public ArrowCapConverter()
		{
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor) || destinationType == typeof(XmlSerializationInfo))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		[SecuritySafeCriticalAttribute]
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			ArrowCap arrowCap = value as ArrowCap;
			if (arrowCap != null)
			{
				if (destinationType == typeof(InstanceDescriptor))
				{
					object[] args;
					Type[] argTypes;
					// Filled caps use the two-float constructor. Unfilled caps also pass Filled as
					// a third, bool argument, so the flag is carried in the constructor call.
					if (arrowCap.Filled)
					{
						args = new object[] { arrowCap.Width, arrowCap.Height };
						argTypes = new Type[] { typeof(float), typeof(float) };
					}
					else
					{
						args = new object[] { arrowCap.Width, arrowCap.Height, arrowCap.Filled };
						argTypes = new Type[] { typeof(float), typeof(float), typeof(bool) };
					}
					bool isComplete = true;
					// If any of these five properties would be serialized, the descriptor is
					// marked incomplete, so those properties are written beyond the constructor
					// arguments.
					if (arrowCap.ShouldSerializeMiddleInset() || arrowCap.ShouldSerializeWidthScale() || arrowCap.ShouldSerializeStartCap() || arrowCap.ShouldSerializeEndCap() || arrowCap.ShouldSerializeStrokeJoin())
					{
						isComplete = false;
					}
					return new InstanceDescriptor(typeof(ArrowCap).GetConstructor(argTypes), args, isComplete);
				}
				if (destinationType == typeof(XmlSerializationInfo))
				{
					return new XmlSerializationInfo("Width", "Height");
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
