/*
 * Writes an object graph to an indented UTF-8 XML file whose elements are named after types and
 * properties. Save makes two passes. AddType first walks every reachable value to register each
 * type's element name, namespace and prefix, so all xmlns declarations can go on the root element.
 * WriteObject then emits the elements. GetProperties decides, per object, which properties become
 * attributes, child elements or nested content. Type entries and prefixes live in static tables
 * shared by all instances, while the namespaces used by one save are tracked per instance and
 * cleared at its start.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Reflection;
using System.Globalization;
using System.ComponentModel;
using System.Collections.Specialized;

using Belvefen.Drawing.Design;


sealed class DesignXmlSerializer {

	string defaultNamespace;
	/// <summary>
	/// Maps each namespace met in the current save to its prefix.
	/// </summary>
	readonly Hashtable types = new Hashtable();

	/// <summary>
	/// Selects properties that are not design-only and are marked visible. These become attributes
	/// or child elements.
	/// </summary>
	static readonly Attribute[] PROPERTIES_FOR_SERIALIZATION = new Attribute[] {
		DesignOnlyAttribute.No,
		DesignerSerializationVisibilityAttribute.Visible
	};

	/// <summary>
	/// Selects non-design-only properties marked Content, whose values are written as nested
	/// content.
	/// </summary>
	static readonly Attribute[] CONTENT_PROPERTIES_FOR_SERIALIZATION = new Attribute[] {
		DesignOnlyAttribute.No,
		DesignerSerializationVisibilityAttribute.Content
	};

	/// <summary>
	/// Selects non-design-only hidden properties. They are considered only for non-component
	/// objects, and only when the XmlSerializationInfo includes them.
	/// </summary>
	static readonly Attribute[] MANUAL_SERIALIZATION_ATTRIBUTES = new Attribute[] {
		DesignOnlyAttribute.No,
		DesignerSerializationVisibilityAttribute.Hidden
	};

	static readonly Type Type_String = typeof(string);
	static readonly Type Type_XmlSerializationInfo = typeof(XmlSerializationInfo);
	static readonly Hashtable _typeData = new Hashtable(); // [type, TypeEntry]
	static readonly System.Collections.Specialized.StringDictionary namespaces = new System.Collections.Specialized.StringDictionary(); // namespaceHint, namespaceAlias

	/// <summary>
	/// Properties with these names sort first, in this order, ahead of the rest in alphabetical
	/// order. This fixes the attribute order in the output.
	/// </summary>
	static readonly string[] manualSerializationPropertyNames = new string[] {
		"Name",
		"Text",
		"Location",
		"Size",
		"CornerRadii",
		"StartAngle",
		"SweepAngle",
		"Tension",
		"Closed",
		"Style",
		"DrawAction",
		"Enabled",
		"Visible",
		"Scaling",
		"Shearing",
		"Rotation",
		"Translation"
	};

	static void ClassifyProperty(PropertyDescriptor property, ArrayList attributeList, ArrayList contentList) {

		// && binds before ||, so a value type needs a converter from string to become an
		// attribute, while a string property always becomes one. Everything else becomes a child
		// element.
		if (property.PropertyType.IsValueType && property.Converter.CanConvertFrom(Type_String) || property.PropertyType == Type_String) {
			attributeList.Add(property);
		} else {
			contentList.Add(property);
		}
	}

	static void WriteProperty(XmlTextWriter writer, object instance, PropertyDescriptor property) {
		var value = property.GetValue(instance);

		if (value == null) {
			return;
		}

		var text = property.Converter.ConvertToInvariantString(value);

		// Null values and values whose invariant text is empty produce no attribute.
		if (string.IsNullOrEmpty(text)) {
			return;
		}

		writer.WriteAttributeString(property.Name, text);
	}

	static string ConstructAlias(string namespaceHint, Type type) {

		if (namespaces.ContainsKey(namespaceHint)) {
			return namespaces[namespaceHint];
		}

		// The alias is the lowercased uppercase letters of the namespace, so System.Drawing gives
		// sd.
		var namespaceAlias = "";
		var hint = type.Namespace;

		for (var k = 0; k < hint.Length; k++) {
			if (char.IsUpper(hint, k)) {
				namespaceAlias += char.ToLower(hint[k], CultureInfo.InvariantCulture).ToString();
			}
		}

		// If another hint already owns the alias, a counter is appended: a second hint that also
		// yields sd gets sd1, a third gets sd2.
		if (namespaces.ContainsValue(namespaceAlias)) {
			var index = 1;
			var baseAlias = namespaceAlias;

			while (namespaces.ContainsValue(namespaceAlias)) {
				namespaceAlias = baseAlias + index.ToString();
				index++;
			}

			namespaces[namespaceHint] = namespaceAlias;

		} else {
			namespaces[namespaceHint] = namespaceAlias;
		}

		return namespaceAlias;
	}

	static void RegisterType(Type type) {
		// The hint combines namespace and assembly name, so the same namespace from two assemblies
		// gets two entries and two aliases.
		var namespaceHint = type.Namespace + ", " + type.Assembly.GetName().Name;
		var namespaceAlias = ConstructAlias(namespaceHint, type);
		// Array type names become usable element names, so Int32[] becomes Int32Array.
		var element = type.Name.Replace("[]", "Array");
		_typeData[type] = new TypeEntry(element, namespaceHint, namespaceAlias);
	}

	static PropertyGroups GetProperties(object instance) {

		var customized = XmlSerializationInfo.Default;
		var converter = TypeDescriptor.GetConverter(instance);

		// A type converter that can convert to XmlSerializationInfo supplies the Include filter;
		// otherwise the default one is used.
		if (converter.CanConvertTo(Type_XmlSerializationInfo)) {
			customized = converter.ConvertTo(instance, Type_XmlSerializationInfo) as XmlSerializationInfo;
		}

		var attributeList = new ArrayList();
		var contentList = new ArrayList();

		if (!(instance is IComponent)) {

			var manualProperty = TypeDescriptor.GetProperties(instance, MANUAL_SERIALIZATION_ATTRIBUTES).Sort(manualSerializationPropertyNames);

			foreach (PropertyDescriptor property in manualProperty) {
				if (customized.Include(property)) {
					ClassifyProperty(property, attributeList, contentList);
				}
			}
		}

		var properties = TypeDescriptor.GetProperties(instance, PROPERTIES_FOR_SERIALIZATION).Sort(manualSerializationPropertyNames);

		foreach (PropertyDescriptor property in properties) {
			
			// Read-only visible properties are never written through this group.
			if (property.IsReadOnly) {
				continue;
			}

			// A property is taken when ShouldSerializeValue reports it or when the filter includes
			// it.
			if (property.ShouldSerializeValue(instance) || customized.Include(property)) {
				ClassifyProperty(property, attributeList, contentList);
			}
		}

		// Content properties are taken unfiltered: neither read-only state, ShouldSerializeValue
		// nor the filter is checked.
		properties = TypeDescriptor.GetProperties(instance, CONTENT_PROPERTIES_FOR_SERIALIZATION);

		return new PropertyGroups(attributeList, contentList, properties);
	}

	public void Save(string path, object content, string comment) {

		using (var writer = new XmlTextWriter(path, Encoding.UTF8)) {

			writer.Formatting = Formatting.Indented;
			// Passing false writes standalone="no" in the XML declaration.
			writer.WriteStartDocument(false);
			writer.WriteComment(comment);
			writer.WriteStartElement("MyXaml");
			writer.WriteAttributeString("xml", "lang", null, CultureInfo.CurrentCulture.Name);

			// The type pass must finish before any xmlns attribute is written, because attributes
			// are only accepted before the root's first child element.
			types.Clear();
			AddType(content);

			// The root object's namespace becomes the unprefixed default namespace; every other
			// namespace is declared with its alias.
			defaultNamespace = ((TypeEntry)_typeData[content.GetType()]).NamespaceUri;

			writer.WriteAttributeString("xmlns", "def", null, "Definition");

			foreach (DictionaryEntry entry in types) {
				var namespaces = (string)entry.Key;

				if (namespaces == defaultNamespace) {
					writer.WriteAttributeString("xmlns", null, namespaces);
				} else {
					writer.WriteAttributeString("xmlns", (string)entry.Value, null, namespaces);
				}
			}

			WriteObject(writer, content);

			writer.WriteEndElement();
			writer.Flush();
		}
	}

	void AddType(object instance) {

		// A null adds no type; WriteObject writes it as a Null element instead.
		if (instance == null) {
			return;
		}

		var type = instance.GetType();

		if (!_typeData.Contains(type)) {
			RegisterType(type);
		}

		var typeData = (TypeEntry)_typeData[type];

		// Only the first object of a namespace records it for this save.
		if (!types.Contains(typeData.NamespaceUri)) {
			types.Add(typeData.NamespaceUri, typeData.AliasName);
		}

		var contents = GetProperties(instance);

		// Recursion follows the same complex and content properties that WriteObject later writes,
		// so their types are registered before they are looked up.
		foreach (PropertyDescriptor property in contents.ComplexProperties) {
			// A TargetException from a getter skips that property's subtree.
			try {
				AddType(property.GetValue(instance));
			} catch (TargetException) {
			}
		}

		foreach (PropertyDescriptor property in contents.ContentProperties) {
			try {
				AddContents(property.GetValue(instance));
			} catch (TargetException) {
			}
		}
	}

	void AddContents(object value) {

		if (value is ICollection collection) {

			// An empty collection registers nothing, and WriteContents writes nothing for it.
			if (collection.Count == 0) {
				return;
			}

			foreach (var item in collection) {
				AddType(item);
			}

		} else {
			AddType(value);
		}
	}

	void WriteObject(XmlTextWriter writer, object instance) {

		if (instance == null) {
			// A null value is written as an empty Null element.
			writer.WriteElementString("Null", null);
			return;
		}

		var type = instance.GetType();
		var typeData = (TypeEntry)_typeData[type];

		// The object must have been reached by AddType first; otherwise false is passed to
		// Check.Operation along with the type's full name.
		Belvefen.Drawing.Check.Operation(typeData != null, "Could not find TypeData for " + type.FullName);

		writer.WriteStartElement(typeData.ElementName, typeData.NamespaceUri);

		if (type == Type_String) {
			writer.WriteString(instance as string);
		} else if (instance is Bitmap) {
			using (var stream = new MemoryStream()) {

				var image = instance as Image;
				var rawFormat = image.RawFormat;

				// MemoryBmp is the format of bitmaps built in memory and has no encoder, so such
				// images are saved as PNG.
				if (rawFormat.Guid == ImageFormat.MemoryBmp.Guid) {
					rawFormat = ImageFormat.Png;
				}

				image.Save(stream, rawFormat);
				// The encoded bytes are stored in the element as Base64 text.
				var str = Convert.ToBase64String(stream.ToArray());
				writer.WriteString(str);
			}
		} else {

			var contents = GetProperties(instance);

			// Attributes are written before any child element, because XmlTextWriter only accepts
			// attributes right after a start tag.
			foreach (PropertyDescriptor pd in contents.SimpleProperties) {
				WriteProperty(writer, instance, pd);
			}

			foreach (PropertyDescriptor pd in contents.ComplexProperties) {
				// Each complex property becomes an element named after the property, in the parent
				// type's namespace, wrapping the value's own element. A null value yields a Null
				// element inside it.
				WriteProperty(writer, instance, pd, typeData);
			}

			foreach (PropertyDescriptor pd in contents.ContentProperties) {
				WriteContents(writer, instance, pd, typeData);
			}
		}

		writer.WriteEndElement();
	}

	void WriteProperty(XmlTextWriter writer, object instance, PropertyDescriptor pd, TypeEntry typeData) {
		var value = pd.GetValue(instance);
		writer.WriteStartElement(pd.Name, typeData.NamespaceUri);
		WriteObject(writer, value);
		writer.WriteEndElement();
	}

	void WriteContents(XmlTextWriter writer, object instance, PropertyDescriptor pd, TypeEntry typeData) {

		var value = pd.GetValue(instance);

		// Null values, empty collections and objects with no properties in any group are skipped,
		// so no empty wrapper element is written.
		if (value == null) {
			return;
		}

		var collection = value as ICollection;

		if (collection != null) {

			if (collection.Count == 0) {
				return;
			}

			writer.WriteStartElement(pd.Name, typeData.NamespaceUri);

			foreach (var item in collection) {
				WriteObject(writer, item);
			}

			writer.WriteEndElement();

		} else {

			var typeContents = GetProperties(value);

			if (typeContents.SimpleProperties.Count == 0 && typeContents.ComplexProperties.Count == 0 && typeContents.ContentProperties.Count == 0) {
				return;
			}

			writer.WriteStartElement(pd.Name, typeData.NamespaceUri);
			WriteObject(writer, value);
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Simple properties become attributes, complex ones become child elements, and content ones
	/// become nested collections or objects.
	/// </summary>
	readonly struct PropertyGroups {
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public readonly ArrayList SimpleProperties;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public readonly ArrayList ComplexProperties;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public readonly PropertyDescriptorCollection ContentProperties;

		public PropertyGroups(ArrayList simpleProperties, ArrayList complexProperties, PropertyDescriptorCollection contentProperties) {
			SimpleProperties = simpleProperties;
			ComplexProperties = complexProperties;
			ContentProperties = contentProperties;
		}
	}

	/// <summary>
	/// NamespaceUri holds the namespace-and-assembly hint used as the xmlns value, and AliasName
	/// holds its prefix.
	/// </summary>
	sealed class TypeEntry {
		public readonly string ElementName;
		public readonly string NamespaceUri;
		public readonly string AliasName;

		public TypeEntry(string elementName, string namespaceUri, string aliasName) {
			ElementName = elementName;
			NamespaceUri = namespaceUri;
			AliasName = aliasName;
		}
	}
}
