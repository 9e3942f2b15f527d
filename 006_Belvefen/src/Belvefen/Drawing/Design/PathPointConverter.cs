/*
 * Generates the constructor call used to serialize a PathPoint in designer code, passing as few
 * arguments as the point's state allows; other conversions go to the expandable-object base.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.ComponentModel.Design.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Defines an expandable <see cref="TypeConverter"/> for <see cref="PathPoint"/>.
	/// </summary>
	public class PathPointConverter : ExpandableObjectConverter
	{
		public PathPointConverter()
		{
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
			if (value is PathPoint)
			{
				PathPoint point = (PathPoint)value;
				if (destinationType == typeof(InstanceDescriptor))
				{
					Type floatType = typeof(float);
					Type pointType = typeof(PointType);

					Type[] types;
					object[] values;
					// A closed point needs all four arguments. An open point whose type is neither
					// EndLine nor EndBezier needs X, Y and its type. An open EndLine or EndBezier
					// point is written with only X and Y, so its type is left to the two-float
					// constructor.
					if (point.Closed)
					{
						types = new Type[] { floatType, floatType, pointType, typeof(bool) };
						values = new object[] { point.X, point.Y, point.Type, point.Closed };
					}
					else if (point.Type != PointType.EndLine && point.Type != PointType.EndBezier)
					{
						types = new Type[] { floatType, floatType, pointType };
						values = new object[] { point.X, point.Y, point.Type };
					}
					else
					{
						types = new Type[] { floatType, floatType };
						values = new object[] { point.X, point.Y };
					}

					// The argument types must exactly match a public PathPoint constructor for
					// GetConstructor to find it.
					ConstructorInfo ctor = typeof(PathPoint).GetConstructor(types);
					return new InstanceDescriptor(ctor, values);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
