using System;
using System.ComponentModel;
using System.Globalization;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Shows a <see cref="SegmentCollection"/> in a property grid as its number of segments.
	/// The segments themselves are edited in the collection's editor.
	/// </summary>
	public class SegmentCollectionConverter : CollectionConverter
	{
		public SegmentCollectionConverter()
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			SegmentCollection segments = value as SegmentCollection;
			if (segments != null && destinationType == typeof(string))
			{
				return string.Format(culture ?? CultureInfo.CurrentCulture,
					segments.Count == 1 ? "({0} Segment)" : "({0} Segments)", segments.Count);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
