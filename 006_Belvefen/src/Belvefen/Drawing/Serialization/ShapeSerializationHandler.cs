using System;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;
using Belvefen.Serialization;
using Belvefen.Drawing.Serialization;

namespace Belvefen.Drawing.Serialization
{
	/// <summary>
	/// Abstract base class for all Shape SerializationHandlers. Serializes the members
	/// defined on the Shape type.
	/// </summary>
	public abstract class ShapeSerializationHandler : ElementSerializationHandler
	{
		/// <summary>
		/// Initializes a new instance of the ShapeSerializationHandler class.
		/// </summary>
		protected ShapeSerializationHandler()
		{
		}

		/// <summary>
		/// Writes the properties that are considered optional. Optional properties are
		/// elements in the object graph whose values are either null or the same as the
		/// default value of the corresponding property or field. Only elements with non-default
		/// values are saved to the file.
		/// </summary>
		/// <param name="writer">The OptionalWriter used to save optional properties.</param>
		/// <param name="value">The object to be saved.</param>
		/// <remarks>
		/// Writer.BeginProperty can be invoked multiple times, thereby saving multiple subproperties.
		/// </remarks>
		public override void SaveOptionalProperties(OptionalWriter writer, object value)
		{
			// Element properties go first, then Shape's own; the order of names in the file
			// follows the order of these calls.
			base.SaveOptionalProperties(writer, value);
			Shape shape = (Shape) value;
			// EdgeAndFill is the default from the parameterless Shape constructor, so only other
			// actions are stored, as a single byte.
			if (shape.DrawAction != ShapeDrawAction.EdgeAndFill)
				writer.Write("DrawAction", (byte) shape.DrawAction);

			if (!String.IsNullOrEmpty(shape.Text))
				writer.Write("Text", shape.Text);

			// Themed defaults are left out of the file so that a parent Picture's Theme can supply
			// them when the file is loaded.
			if (shape.ShouldSerializeStroke())
				writer.WriteObject("Stroke", shape.Stroke);

			if (shape.ShouldSerializeFill())
				writer.WriteObject("Fill", shape.Fill);

			if (shape.ShouldSerializeTextAppearance())
				writer.WriteObject("TextAppearance", shape.TextAppearance);
		}


		/// <summary>
		/// Restores a property (attribute) of an object that was just loaded from a file.
		/// </summary>
		/// <param name="reader">The Reader to read the property from.</param>
		/// <param name="value">The object that the property should belong to.</param>
		/// <param name="name">The property name.</param>
		/// <returns>true if the subproperty is recognized, false otherwise.</returns>
		public override bool RestoreOptionalProperty(Reader reader, object value, string name)
		{
			// Any name neither the base nor this switch recognizes returns false, so the caller
			// decides how to handle it.
			if (base.RestoreOptionalProperty(reader, value, name))
				return true;

			Shape shape = (Shape) value;
			switch (name)
			{
				case "Text":
					shape.Text = reader.ReadString();
					return true;

				case "Stroke":
					shape.Stroke = (Stroke) reader.ReadObject();
					return true;

				case "Fill":
					shape.Fill = (Fill) reader.ReadObject();
					return true;

				case "TextAppearance":
					shape.TextAppearance = (TextAppearance) reader.ReadObject();
					return true;

				case "DrawAction":
					shape.DrawAction = (ShapeDrawAction) reader.ReadByte();
					return true;
			}

			return false;
		}
	}
}
