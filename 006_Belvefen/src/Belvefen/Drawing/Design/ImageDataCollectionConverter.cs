namespace Belvefen.Drawing.Design
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	/// <summary>
	/// Shows an <see cref="ImageDataCollection"/> in the property grid as the number of images it
	/// holds, and expands it into one read-only entry per image, named after the image.
	/// </summary>
	public class ImageDataCollectionConverter : TypeConverter
	{
		public ImageDataCollectionConverter()
		{
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			ImageDataCollection collection = value as ImageDataCollection;
			if (collection != null && destinationType == typeof(string))
			{
				int count = collection.Count;
				if (count == 0)
					return "(none)";
				// The noun is never pluralized: 0 gives "(none)", 1 gives "1 ImageData", 3 gives
				// "3 ImageData".
				return count == 1 ? "1 ImageData" : count.ToString(CultureInfo.CurrentCulture) + " ImageData";
			}
			// Any other value or target type, null included, is left to the base converter.
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			ImageDataCollection collection = value as ImageDataCollection;
			// A null or foreign value expands to nothing rather than throwing.
			if (collection == null)
				return PropertyDescriptorCollection.Empty;
			PropertyDescriptor[] descriptors = new PropertyDescriptor[collection.Count];
			for (int i = 0; i < descriptors.Length; i++)
				descriptors[i] = new ImageDataDescriptor(collection[i], i);
			// The descriptor collection is made read-only, so the grid can't add or remove
			// entries.
			return new PropertyDescriptorCollection(descriptors, true);
		}

		/// <summary>
		/// One image of the collection, shown under its name.
		/// </summary>
		private sealed class ImageDataDescriptor : PropertyDescriptor
		{
			private readonly ImageData imageData;

			public ImageDataDescriptor(ImageData imageData, int index)
				: base(GetDisplayName(imageData, index), new Attribute[] { ReadOnlyAttribute.Yes })
			{
				this.imageData = imageData;
			}

			/// <summary>
			/// An unnamed image is shown by its position, so every entry has a distinct name.
			/// </summary>
			private static string GetDisplayName(ImageData imageData, int index)
			{
				string name = imageData == null ? null : imageData.Name;
				// Named images keep their names as they are, so two images with the same name show
				// twice under that name.
				return string.IsNullOrEmpty(name) ? "[" + index.ToString(CultureInfo.InvariantCulture) + "]" : name;
			}

			public override Type ComponentType
			{
				get { return typeof(ImageDataCollection); }
			}

			public override bool IsReadOnly
			{
				get { return true; }
			}

			public override Type PropertyType
			{
				get { return typeof(ImageData); }
			}

			public override bool CanResetValue(object component)
			{
				return false;
			}

			public override object GetValue(object component)
			{
				// Returns the image taken when GetProperties ran, whatever component is passed, so
				// a replaced item shows only after GetProperties runs again.
				return this.imageData;
			}

			public override void ResetValue(object component)
			{
			}

			public override void SetValue(object component, object value)
			{
				throw new NotSupportedException("The ImageData entries are read-only.");
			}

			public override bool ShouldSerializeValue(object component)
			{
				// False keeps designer serialization from writing the entries.
				return false;
			}
		}
	}
}
