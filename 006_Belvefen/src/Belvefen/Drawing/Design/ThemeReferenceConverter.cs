/*
 * Lets designers show and pick a ThemeReference as a string and write it into generated code.
 * Reading a string searches the theme types that the design-time type discovery service reports
 * for a concrete one with a matching full name, and wraps a new instance of it. Writing gives
 * either the theme's Key or a reference to a static Reference property on the theme's own type. A
 * lookup that cannot finish yields ThemeReference.Empty or falls back to the base converter.
 */
namespace Belvefen.Drawing.Design {
    using System;
    using System.ComponentModel;
    using System.Globalization;
	using System.Reflection;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Security;

    public class ThemeReferenceConverter : TypeConverter {
        public ThemeReferenceConverter() {}
    
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            if (destinationType == typeof(string))
                return true;
        
            return base.CanConvertTo(context, destinationType);
        }

		[SecuritySafeCritical]
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            ThemeReference theme = (ThemeReference)value;

            // Code generation needs a public static property named Reference, declared directly on
            // the theme type and typed ThemeReference; the descriptor is marked complete, so the
            // serializer emits that property access instead of building the value.
            if (destinationType == typeof(InstanceDescriptor)) {
                Type t = theme.ThemeType;
                if (t == null)
                    return base.ConvertTo(context, culture, value, destinationType);
                    
                PropertyInfo p = t.GetProperty("Reference", BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.Static, null, typeof(ThemeReference), Type.EmptyTypes, null);
                if (p == null)
                    return base.ConvertTo(context, culture, value, destinationType);
                    
				return new InstanceDescriptor(p, null, true);
            }
            
            if (destinationType == typeof(string)) 
				return theme.Key;

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            string s = value as string;
            if (s != null) {
                // Without a context there is no service provider to find types, so any string,
                // even a valid type name, gives Empty.
                if (context == null)
                    return ThemeReference.Empty;
            
                if (String.IsNullOrEmpty(s))
                    return ThemeReference.Empty;
                
                ITypeDiscoveryService tds = context.GetService(typeof(ITypeDiscoveryService)) as ITypeDiscoveryService;
                if (tds == null)
                    return ThemeReference.Empty;
                
                // Passing false keeps global-assembly types in the search. The string must equal
                // the type's FullName exactly, so "MyThemes.Dark" matches only a non-abstract type
                // with that namespace and name; abstract or unmatched names fall through to Empty.
                foreach (Type t in tds.GetTypes(typeof(Theme), false)) {
                    if (t.FullName == s && !t.IsAbstract) 
                        return new ThemeReference(CreateTheme(t));
                }
                
                return ThemeReference.Empty;
            }
            
                
            return base.ConvertFrom(context, culture, value);
        }
        
        
        /// <summary>
        /// Needs a public parameterless constructor; any exception during creation is swallowed and
        /// null is returned, and the caller then wraps that null in a ThemeReference.
        /// </summary>
        private static Theme CreateTheme(Type type) {
            Theme reference = null;
            try {
                reference = Activator.CreateInstance(type) as Theme;
            }
            catch {
            }
            return reference;
        }
    }
}
