/*
 * Serialises a Path shape. On top of the base shape properties it writes the path points only when
 * there are any, and reads them back into the new Path's own collection.
 */
using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;
using Belvefen.Serialization;

internal sealed class PathSerializationHandler : ShapeSerializationHandler
{
	public PathSerializationHandler()
	{
	}

	public override void SaveOptionalProperties(OptionalWriter writer, object instance)
	{
		base.SaveOptionalProperties(writer, instance);

		Path obj = (Path)instance;

		// An empty collection is left out, so reading leaves the new Path with no points.
		if (obj.PathPoints.Count > 0)
		{
			writer.BeginProperty("PathPoints");
			obj.PathPoints.Save(writer);
		}
	}

	public override object Create(Reader reader)
	{
		return new Path();
	}

	public override bool RestoreOptionalProperty(Reader reader, object instance, string name)
	{
		if (base.RestoreOptionalProperty(reader, instance, name))
			return true;

		if (name == "PathPoints")
		{
			((Path)instance).PathPoints.Restore(reader);
			return true;
		}

		return false;
	}
}
