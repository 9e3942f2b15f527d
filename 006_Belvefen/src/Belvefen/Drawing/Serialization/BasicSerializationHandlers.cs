/*
 * Serialization handler bases for shapes, composites and custom elements. Each save override first
 * lets the base handler write its properties, then writes Stroke, Fill and TextAppearance only
 * when the element's own ShouldSerialize method allows. Composites also write their child
 * Elements. Each restore override gives the base handler the first chance at a property name, then
 * matches the name here and reads the value as an object. It returns true only when one of the two
 * consumed the name, so a further derived handler can chain the same way.
 */
namespace Belvefen.Drawing.Serialization {
    using System.ComponentModel.Design.Serialization;

    using Belvefen.Serialization;
    using Belvefen.Drawing.Styles;

    
    
    public abstract class BoundedShapeSerializationHandler : ShapeSerializationHandler {
        protected BoundedShapeSerializationHandler() : base() {
        }
     
        /// <summary>
        /// Sealed, so every handler derived from this one writes bounds, and no subclass can turn
        /// that off.
        /// </summary>
        internal sealed override bool ShouldSerializeBounds(Element element, Serializer serializer) {
            return true;
        }
    }
    
    public abstract class CompositeSerializationHandler : ElementSerializationHandler {
        protected CompositeSerializationHandler() : base() {
        }
        
        public override void SaveOptionalProperties(OptionalWriter writer, object value) {
            base.SaveOptionalProperties(writer, value);
            Composite composite = (Composite) value;
            Serializer serializer = writer.Serializer;
			if(composite.ShouldSerializeStroke()) {
				writer.WriteObject("Stroke", composite.Stroke);
			}
			if(composite.ShouldSerializeFill()) {
				writer.WriteObject("Fill", composite.Fill);
			}
			if(composite.ShouldSerializeTextAppearance()) {
				writer.WriteObject("TextAppearance", composite.TextAppearance);
			}
			// Children are written only when the collection is non-empty and
			// ShouldSerializeChildren agrees. BeginProperty opens the named "Elements" block, and
			// the collection then saves its own items into it. On load, the "Elements" case hands
			// the same reader back to the collection's Restore.
			if (composite.Elements.Count > 0 && ShouldSerializeChildren(composite, serializer)) {
				writer.BeginProperty("Elements");
				composite.Elements.Save(writer);
			}
        }
        
        /// <summary>
        /// Defaults to true; internal derived handlers can override it to leave children out of the
        /// output.
        /// </summary>
        internal virtual bool ShouldSerializeChildren(Composite composite, Serializer serializer) {
            return true;
        }
        
        
        public override bool RestoreOptionalProperty(Reader reader, object value, string name) {
            // The base handler is asked first, and a name it has already consumed is not matched
            // again below.
            if (base.RestoreOptionalProperty(reader, value, name)) {
                return true;
            }
            Composite composite = (Composite) value;
            switch (name) {
                case "Stroke":
                    composite.Stroke = (Stroke) reader.ReadObject();
                    break;
                case "Fill":
                    composite.Fill = (Fill) reader.ReadObject();
                    break;
                case "TextAppearance":
                    composite.TextAppearance = (TextAppearance) reader.ReadObject();
                    break;
                case "Elements":
                    composite.Elements.Restore(reader);
                    break;
                // Unmatched names return false, reporting that this handler did not consume the
                // property.
                default:
                    return false;
            }
            return true;
        }
    }
    
    
    
    public abstract class CustomElementSerializationHandler : ElementSerializationHandler {
        
        protected CustomElementSerializationHandler() : base() {
        }
        
        public override void SaveOptionalProperties(OptionalWriter writer, object value) {
            base.SaveOptionalProperties(writer, value);
            CustomElement customElement = (CustomElement) value;
            
			if(customElement.ShouldSerializeStroke()) {
				writer.WriteObject("Stroke", customElement.Stroke);
			}
			if(customElement.ShouldSerializeFill()) {
				writer.WriteObject("Fill", customElement.Fill);
			}
			if(customElement.ShouldSerializeTextAppearance()) {
				writer.WriteObject("TextAppearance", customElement.TextAppearance);
			}
        }

        public override bool RestoreOptionalProperty(Reader reader, object value, string name) {
            if (base.RestoreOptionalProperty(reader, value, name)) {
                return true;
            }
            CustomElement customElement = (CustomElement) value;
            switch (name) {
                case "Stroke":
                    customElement.Stroke = (Stroke) reader.ReadObject();
                    break;
                case "Fill":
                    customElement.Fill = (Fill) reader.ReadObject();
                    break;
                case "TextAppearance":
                    customElement.TextAppearance = (TextAppearance) reader.ReadObject();
                    break;
                default:
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// Location and size decisions are delegated to the custom element's own
        /// ShouldSerializeLocation and ShouldSerializeSize methods.
        /// </summary>
        internal override bool ShouldSerializeLocation(Element element, Serializer serializer) {
            return ((CustomElement) element).ShouldSerializeLocation();
        }
        
        internal override bool ShouldSerializeSize(Element element, Serializer serializer) {
            return ((CustomElement) element).ShouldSerializeSize();
        }
    }
}
