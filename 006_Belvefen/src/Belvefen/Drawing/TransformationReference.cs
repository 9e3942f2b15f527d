using System;
using System.ComponentModel;
using Belvefen.Drawing.Design;
using Belvefen.Serialization;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The reference point of an element's transformation: a type and, for the types that carry
	/// one, a location.
	/// </summary>
	/// <remarks>
	/// For the nine types tied to the bounds (Center, LeftTop, ...) the location is computed from
	/// the element's bounds. For Relative it holds fractions of the bounds' width and height; for
	/// the other types it is a point in parent coordinates.
	/// </remarks>
	[Serializable]
	[TypeConverter(typeof(TransformationReferenceConverter))]
	public struct TransformationReference : ICustomTypeDescriptor
	{
		private TransformationReferenceType type;
		private Vector location;

		/// <summary>The reference a new transformation starts with: the center of the bounds.</summary>
		public static readonly TransformationReference Default = new TransformationReference(TransformationReferenceType.Center);
		public static readonly TransformationReference Center = new TransformationReference(TransformationReferenceType.Center);
		public static readonly TransformationReference LeftTop = new TransformationReference(TransformationReferenceType.LeftTop);
		public static readonly TransformationReference CenterTop = new TransformationReference(TransformationReferenceType.CenterTop);
		public static readonly TransformationReference RightTop = new TransformationReference(TransformationReferenceType.RightTop);
		public static readonly TransformationReference LeftCenter = new TransformationReference(TransformationReferenceType.LeftCenter);
		public static readonly TransformationReference RightCenter = new TransformationReference(TransformationReferenceType.RightCenter);
		public static readonly TransformationReference LeftBottom = new TransformationReference(TransformationReferenceType.LeftBottom);
		public static readonly TransformationReference CenterBottom = new TransformationReference(TransformationReferenceType.CenterBottom);
		public static readonly TransformationReference RightBottom = new TransformationReference(TransformationReferenceType.RightBottom);
		/// <summary>The absolute point (0, 0).</summary>
		public static readonly TransformationReference Origin = new TransformationReference(TransformationReferenceType.Absolute, Vector.Empty);

		/// <summary>
		/// Initializes a reference of the given type with a zero location.
		/// </summary>
		public TransformationReference(TransformationReferenceType type)
		{
			this.type = type;
			this.location = Vector.Empty;
		}

		/// <summary>
		/// Initializes a reference of the given type and location.
		/// </summary>
		public TransformationReference(TransformationReferenceType type, float x, float y)
		{
			this.type = type;
			this.location = new Vector(x, y);
		}

		/// <summary>
		/// Initializes a reference of the given type and location.
		/// </summary>
		public TransformationReference(TransformationReferenceType type, Vector location)
		{
			this.type = type;
			this.location = location;
		}

		/// <summary>
		/// Returns an Absolute reference at the given point.
		/// </summary>
		public static TransformationReference CreateAbsolute(Vector location)
		{
			return new TransformationReference(TransformationReferenceType.Absolute, location);
		}

		/// <summary>
		/// Returns an Absolute reference at the point (x, y).
		/// </summary>
		public static TransformationReference CreateAbsolute(float x, float y)
		{
			return new TransformationReference(TransformationReferenceType.Absolute, x, y);
		}

		/// <summary>
		/// Returns a Relative reference; location holds fractions of the bounds' width and height.
		/// </summary>
		public static TransformationReference CreateRelative(Vector location)
		{
			return new TransformationReference(TransformationReferenceType.Relative, location);
		}

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		public TransformationReferenceType Type
		{
			get { return type; }
			set { type = value; }
		}

		/// <summary>
		/// Gets or sets the location.
		/// </summary>
		public Vector Location
		{
			get { return location; }
			set { location = value; }
		}

		/// <summary>
		/// True for the types whose location is computed from the bounds.
		/// </summary>
		internal bool IsBoundsPoint
		{
			get { return type >= TransformationReferenceType.Center && type <= TransformationReferenceType.RightBottom; }
		}

		/// <summary>
		/// True for the types whose location is part of the value and is edited and stored.
		/// </summary>
		internal bool HasOwnLocation
		{
			get { return !IsBoundsPoint && type != TransformationReferenceType.Unknown; }
		}

		/// <summary>
		/// Sets the location from the given bounds for the types tied to the bounds; other types
		/// keep their location.
		/// </summary>
		internal void SetLocationFromBounds(FRectangle bounds)
		{
			float left = bounds.X;
			float middle = bounds.X + bounds.Width / 2f;
			float right = bounds.X + bounds.Width;
			float top = bounds.Y;
			float center = bounds.Y + bounds.Height / 2f;
			float bottom = bounds.Y + bounds.Height;
			switch (type)
			{
				case TransformationReferenceType.Center: location = new Vector(middle, center); break;
				case TransformationReferenceType.LeftTop: location = new Vector(left, top); break;
				case TransformationReferenceType.CenterTop: location = new Vector(middle, top); break;
				case TransformationReferenceType.RightTop: location = new Vector(right, top); break;
				case TransformationReferenceType.LeftCenter: location = new Vector(left, center); break;
				case TransformationReferenceType.RightCenter: location = new Vector(right, center); break;
				case TransformationReferenceType.LeftBottom: location = new Vector(left, bottom); break;
				case TransformationReferenceType.CenterBottom: location = new Vector(middle, bottom); break;
				case TransformationReferenceType.RightBottom: location = new Vector(right, bottom); break;
			}
		}

		/// <summary>
		/// Writes the type as one byte, followed by the location for the types that carry their
		/// own.
		/// </summary>
		public void Serialize(Writer writer)
		{
			writer.Write((byte)type);
			if (HasOwnLocation)
				writer.Write(location);
		}

		/// <summary>
		/// Reads a reference written by <see cref="Serialize"/>.
		/// </summary>
		public static TransformationReference Deserialize(Reader reader)
		{
			TransformationReference result = new TransformationReference((TransformationReferenceType)reader.ReadByte());
			if (result.HasOwnLocation)
				result.location = reader.ReadVector();
			return result;
		}

		public static bool operator ==(TransformationReference a, TransformationReference b)
		{
			return a.type == b.type && a.location == b.location;
		}

		public static bool operator !=(TransformationReference a, TransformationReference b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is TransformationReference && this == (TransformationReference)obj;
		}

		public override int GetHashCode()
		{
			return ((int)type << 24) ^ location.GetHashCode();
		}

		public override string ToString()
		{
			return (string)new TransformationReferenceConverter().ConvertTo(null, null, this, typeof(string));
		}

		#region ICustomTypeDescriptor

		// The property grid shows Type and Location. Location is read-only for the types whose
		// location comes from the bounds.

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(TransformationReference), attributes);
			if (HasOwnLocation)
				return properties;
			PropertyDescriptor[] result = new PropertyDescriptor[properties.Count];
			for (int i = 0; i < properties.Count; i++)
			{
				PropertyDescriptor property = properties[i];
				if (property.Name == "Location")
					property = TypeDescriptor.CreateProperty(typeof(TransformationReference), property, ReadOnlyAttribute.Yes);
				result[i] = property;
			}
			return new PropertyDescriptorCollection(result);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return ((ICustomTypeDescriptor)this).GetProperties(null);
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(typeof(TransformationReference));
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return typeof(TransformationReference).FullName;
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return null;
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(typeof(TransformationReference));
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return null;
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return null;
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(typeof(TransformationReference), editorBaseType);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return EventDescriptorCollection.Empty;
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return EventDescriptorCollection.Empty;
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		#endregion
	}
}
