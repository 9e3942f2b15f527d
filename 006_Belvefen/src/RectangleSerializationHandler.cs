/*
 * Serialises a rectangle shape and adds corner rounding only for rounded rectangles: one radius
 * when both axes match, a radius pair otherwise.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;

internal sealed class RectangleSerializationHandler : BoundedShapeSerializationHandler
{
	public RectangleSerializationHandler()
	{
	}

	public override void SaveOptionalProperties(Belvefen.Serialization.OptionalWriter writer, object instance)
	{
		base.SaveOptionalProperties(writer, instance);

		Rectangle rect = (Rectangle)instance;
		if(rect.Rounded)
		{
			// Radii of 5 and 5 are stored as CornerRadius 5, while 5 and 3 need CornerRadii.
			if(rect.CornerRadiusX == rect.CornerRadiusY)
			{
				writer.Write("CornerRadius", rect.CornerRadius);
			}
			else
			{
				writer.Write("CornerRadii", rect.CornerRadii);
			}
		}
	}

	public override object Create(Belvefen.Serialization.Reader reader)
	{
		return new Rectangle();
	}

	public override bool RestoreOptionalProperty(Belvefen.Serialization.Reader reader, object instance, string name)
	{
		if(base.RestoreOptionalProperty(reader, instance, name))
			return true;

		Rectangle rect = (Rectangle)instance;

		// Either name may appear, since saving writes at most one of them.
		switch(name)
		{
			case "CornerRadius":
				rect.CornerRadius = reader.ReadSingle();
				return true;
			case "CornerRadii":
				rect.CornerRadii = reader.ReadRadii();
				return true;
		}

		return false;
	}
}
