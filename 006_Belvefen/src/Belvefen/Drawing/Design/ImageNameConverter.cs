/*
 * Offers image names as a drop-down list of standard values while still storing a plain string.
 * The names come from the available image data objects of the Picture that is the designer's root
 * component.
 */
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Provides the type converter for image resource names that must be stored as string properties.
	/// </summary>
	public class ImageNameConverter : StringConverter
	{
		public ImageNameConverter()
		{ }

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Without a context, a designer host or a root Picture there is nothing to list, so an
			// empty collection built from null is returned.
			if (context == null) return new System.ComponentModel.TypeConverter.StandardValuesCollection(null);

			IDesignerHost host = context.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null) return new System.ComponentModel.TypeConverter.StandardValuesCollection(null);

			Picture picture = host.RootComponent as Picture;
			if (picture == null) return new System.ComponentModel.TypeConverter.StandardValuesCollection(null);

			ImageData[] availableImages = picture.ImageDataObjects.GetAvailableImageDataObjects();
			ArrayList names = new ArrayList(availableImages.Length);
			foreach (ImageData data in availableImages)
			{
				names.Add(data.Name);
			}

			return new System.ComponentModel.TypeConverter.StandardValuesCollection(names);
		}
	}
}
