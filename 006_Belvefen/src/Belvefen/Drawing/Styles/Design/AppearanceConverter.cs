namespace Belvefen.Drawing.Styles.Design
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Globalization;
	using System.Security;
	using Belvefen.Drawing.Design;

	/// <summary>
	/// Base converter of the appearance types. It shows an appearance as text in the property
	/// grid, expands its properties, and describes it for code and XML serialization; the
	/// derived converters supply the parts that depend on the type.
	/// </summary>
	public class AppearanceConverter : ExpandableObjectConverter
	{
		public AppearanceConverter()
		{
		}

		/// <summary>
		/// Describes the constructor call that recreates the value. By default the parameterless
		/// constructor is used and the set properties are written after it.
		/// </summary>
		internal virtual InstanceDescriptor GetInstanceDescriptor(Appearance value)
		{
			return new InstanceDescriptor(value.GetType().GetConstructor(Type.EmptyTypes), null, false);
		}

		/// <summary>
		/// Names the hidden properties that the XML serializer must write. By default none.
		/// </summary>
		internal virtual XmlSerializationInfo GetSerializationInfo(Appearance value)
		{
			return XmlSerializationInfo.Default;
		}

		/// <summary>
		/// Returns the text shown for the value, or null to show the name of its type.
		/// </summary>
		internal virtual string GetValueString(Appearance value)
		{
			return null;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor) || destinationType == typeof(XmlSerializationInfo) || destinationType == typeof(string))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		[SecuritySafeCriticalAttribute]
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			Appearance appearance = value as Appearance;
			if (appearance != null)
			{
				if (destinationType == typeof(InstanceDescriptor))
				{
					return this.GetInstanceDescriptor(appearance);
				}
				if (destinationType == typeof(XmlSerializationInfo))
				{
					return this.GetSerializationInfo(appearance);
				}
				if (destinationType == typeof(string))
				{
					string text = this.GetValueString(appearance);
					return text ?? appearance.GetType().Name;
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Wraps the descriptors so a change to a nested value is written back through its
			// owner.
			return WrappedPropertyDescriptor.WrapNonComponentDescriptors(TypeDescriptor.GetProperties(value, attributes));
		}
	}
}
