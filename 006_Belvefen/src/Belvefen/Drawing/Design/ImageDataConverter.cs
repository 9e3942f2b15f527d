/*
 * Lets the designer serialize an ImageData as a constructor call, choosing the constructor from
 * its load type; all other conversions go to the expandable-object base.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Provides the type converter for the ImageData that supports expanding of sub properties.
	/// </summary>
	public class ImageDataConverter : ExpandableObjectConverter
	{
		public ImageDataConverter()
		{
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Declaring InstanceDescriptor support is what lets code serialization ask ConvertTo
			// for one.
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		[SecuritySafeCritical]
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			ImageData data = value as ImageData;
			if (data != null)
			{
				if (destinationType == typeof(InstanceDescriptor))
				{
					// Dynamic images are recreated from the name alone and static ones from the
					// name plus the Image object. Every other load type uses the name plus its
					// location string.
					if (data.LoadType == ImageLoadType.Dynamic)
					{
						return new InstanceDescriptor(typeof(ImageData).GetConstructor(new Type[] { typeof(string) }),
							new object[] { data.Name });
					}

					if (data.LoadType == ImageLoadType.Static)
					{
						return new InstanceDescriptor(typeof(ImageData).GetConstructor(new Type[] { typeof(string),
							typeof(System.Drawing.Image) }), new object[] { data.Name, data.SystemImage });
					}

					return new InstanceDescriptor(typeof(ImageData).GetConstructor(new Type[] { typeof(string),
						typeof(string) }), new object[] { data.Name, data.Location });
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
