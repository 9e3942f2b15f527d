/*
 * Lets the property grid edit a TransformationReference as an expandable object with Type and
 * Location children, rebuild it from those values, show it as text and emit constructor calls in
 * generated code. CreateInstance maps the chosen kind either to a static preset or to a located
 * reference, taking the location from the edited Element when none is given. ConvertTo turns the
 * same kind and location into either a display string or a constructor descriptor.
 */
namespace Belvefen.Drawing.Design {
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Globalization;
	using System.Reflection;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Security;

    /// <internalonly/>
    /// <summary>
    /// Performs conversion of TransformationReference objects between
    /// various data types.
    /// </summary>
    public class TransformationReferenceConverter : TypeConverter
    {
        /// <internalonly/>
        /// <summary>
        /// Initializes a new instance of the TransformationReferenceConverter class.
        /// </summary>
        public TransformationReferenceConverter() {}

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
            // The value must implement ICustomTypeDescriptor; the sort lists Type first and
            // Location second, ahead of any other properties.
            return ((ICustomTypeDescriptor)value).GetProperties(attributes).Sort(new string[] { "Type", "Location" });
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) {
			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) {
			// Only Absolute and Relative carry a location. The nine anchor kinds return shared
			// static presets and ignore Location, and a value outside these cases yields null.
			switch ((TransformationReferenceType)propertyValues["Type"]) {
			case TransformationReferenceType.Absolute:
				return TransformationReference.CreateAbsolute(GetLocation(context, propertyValues));
			case TransformationReferenceType.Relative:
				return TransformationReference.CreateRelative(GetLocation(context, propertyValues));
			case TransformationReferenceType.LeftTop:
				return TransformationReference.LeftTop;
			case TransformationReferenceType.CenterTop:
				return TransformationReference.CenterTop;
			case TransformationReferenceType.RightTop:
				return TransformationReference.RightTop;
			case TransformationReferenceType.LeftCenter:
				return TransformationReference.LeftCenter;
			case TransformationReferenceType.Center:
				return TransformationReference.Center;
			case TransformationReferenceType.RightCenter:
				return TransformationReference.RightCenter;
			case TransformationReferenceType.LeftBottom:
				return TransformationReference.LeftBottom;
			case TransformationReferenceType.CenterBottom:
				return TransformationReference.CenterBottom;
			case TransformationReferenceType.RightBottom:
				return TransformationReference.RightBottom;
			}
			return null;
		}

		/// <summary>
		/// When no Location is supplied, the point comes from the edited object, which must be an
		/// Element; its current TransformationReferencePoint becomes the location.
		/// </summary>
		private static Vector GetLocation(ITypeDescriptorContext context, IDictionary values) {
			if (values["Location"] == null)
				return ((Element)context.Instance).TransformationReferencePoint;
			return (Vector)values["Location"];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            if (destinationType == typeof(InstanceDescriptor))
                return true;
        
            return base.CanConvertTo(context, destinationType);
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
		[SecuritySafeCritical]
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            if (value is TransformationReference) {
                TransformationReference reference = (TransformationReference)value;
                // Without a culture, the invariant one formats the location. For example, a Center
                // reference gives "Center", while an Absolute one gives "Absolute " followed by
                // its location as VectorConverter formats it.
                if (destinationType == typeof(string)) {
					if (culture == null)
						culture = CultureInfo.InvariantCulture;
					
					String s = reference.Type.ToString();
					if (reference.Type == TransformationReferenceType.Absolute || reference.Type == TransformationReferenceType.Relative)
						return s + " " + VectorConverter.ToString(culture, reference.Location);
					return s;
                }

                if (destinationType == typeof(InstanceDescriptor)) {
		            Type[] types;
		            object[] args;
					Type tType = typeof(TransformationReferenceType);
                    // The argument types must match a public TransformationReference constructor:
                    // (TransformationReferenceType, Single, Single) for the located kinds, and
                    // (TransformationReferenceType) alone for the anchors, with the location
                    // passed as its separate X and Y.
                    if (reference.Type == TransformationReferenceType.Absolute || reference.Type == TransformationReferenceType.Relative) {
						Type sType = typeof(Single);
				    	types = new Type[] { tType, sType, sType };
				    	args = new object[] {
				    							reference.Type,
				    							reference.Location.X, reference.Location.Y,
				    						};
				    } else {
				    	types = new Type[] { tType };
				    	args = new object[] { reference.Type };
				    }
                    
                    ConstructorInfo ci = typeof(TransformationReference).GetConstructor(types);
            	    return new InstanceDescriptor(ci, args);
                }
            }

            // Values that are not a TransformationReference, and destinations other than string or
            // InstanceDescriptor, are handed to the base converter.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
