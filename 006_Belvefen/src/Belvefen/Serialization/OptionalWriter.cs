using System;
using System.Drawing;
using System.IO;
using Belvefen.Drawing;

namespace Belvefen.Serialization
{
	/// <summary>
	/// Writes the named optional properties of the objects in a VG.Net stream for a <see cref="Serializer"/>.
	/// </summary>
	/// <remarks>
	/// Each property is written as its name, the byte length of its value, and the value, so a
	/// reader can skip a name it does not know. The properties of one object are written as a
	/// block with its byte length first, so a reader without a handler for the type can skip the
	/// whole object. Values written through the inherited <see cref="Writer"/> methods after
	/// <see cref="BeginProperty"/> belong to that property.
	/// </remarks>
	public sealed class OptionalWriter : Writer
	{
		/// <summary>
		/// The value of the open property: the inherited Writer methods write here.
		/// </summary>
		readonly MemoryStream valueBuffer;

		/// <summary>
		/// The finished properties of the current object.
		/// </summary>
		readonly MemoryStream block;
		readonly Writer blockWriter;
		readonly Writer output;

		/// <summary>
		/// The name of the open property, or null when none is open.
		/// </summary>
		string propertyName;

		internal OptionalWriter(Serializer owner, Stream target, StringSet strings, ObjectHashSet references, StringSet fileCache)
			: this(owner, new MemoryStream(), target, strings, references, fileCache)
		{
		}

		OptionalWriter(Serializer owner, MemoryStream value, Stream target, StringSet strings, ObjectHashSet references, StringSet fileCache)
			: base(owner, value, strings, references, fileCache)
		{
			this.valueBuffer = value;
			this.block = new MemoryStream();
			// Names and lengths carry no references or file names, so these writers need only the
			// string table, and disposing them leaves the shared tables alone.
			this.blockWriter = new Writer(owner, block);
			this.blockWriter.strings = strings;
			this.output = new Writer(owner, target);
		}

		/// <summary>
		/// Starts a property with the specified name. The values written after this call,
		/// up to the next BeginProperty, are the value of the property.
		/// </summary>
		public void BeginProperty(string name)
		{
			Belvefen.Drawing.Check.ArgumentNotNull(name, "name");
			EndProperty();

			if (GetTraceMode() == SerializationTraceMode.On)
				System.Diagnostics.Trace.WriteLine("\t\t" + name);

			propertyName = name;
		}

		void EndProperty()
		{
			if (propertyName == null)
				return;

			blockWriter.Write(propertyName);
			CopyTo(valueBuffer, blockWriter);
			propertyName = null;
		}

		/// <summary>
		/// Ends the properties of the current object: writes them to the stream as one block.
		/// The Serializer calls this after <see cref="ISerializationHandler.SaveOptionalProperties"/>.
		/// </summary>
		internal void EndObject()
		{
			EndProperty();
			CopyTo(block, output);
		}

		/// <summary>
		/// Writes the length and the bytes of the buffer, then empties it.
		/// </summary>
		static void CopyTo(MemoryStream buffer, Writer target)
		{
			Belvefen.Drawing.Check.Operation(buffer.Length <= int.MaxValue, "Property data too large (overflows Int32).");
			int length = (int)buffer.Length;
			target.Write7BitEncodedUInt32((uint)length);
			target.Write(buffer.GetBuffer(), 0, length);
			buffer.SetLength(0);
		}

		/// <summary>
		/// Writes the specified property as an object reference.
		/// </summary>
		public void WriteObject(string name, object value)
		{
			BeginProperty(name);
			WriteObject(value);
		}

		/// <summary>
		/// Writes the specified property as the red, green and blue components of the color.
		/// </summary>
		public void WriteRGB(string name, Color value)
		{
			BeginProperty(name);
			WriteRGB(value);
		}

		/// <summary>
		/// Writes the specified boolean property.
		/// </summary>
		public void Write(string name, bool value)
		{
			BeginProperty(name);
			Write(value);
		}

		/// <summary>
		/// Writes the specified byte property.
		/// </summary>
		public void Write(string name, byte value)
		{
			BeginProperty(name);
			Write(value);
		}

		/// <summary>
		/// Writes the specified four-byte floating-point property.
		/// </summary>
		public void Write(string name, float value)
		{
			BeginProperty(name);
			Write(value);
		}

		/// <summary>
		/// Writes the specified string property through the string cache.
		/// </summary>
		public void Write(string name, string value)
		{
			BeginProperty(name);
			Write(value);
		}

		/// <summary>
		/// Writes the specified Vector property.
		/// </summary>
		public void Write(string name, Vector value)
		{
			BeginProperty(name);
			Write(value);
		}

		/// <summary>
		/// Writes the specified FSize property.
		/// </summary>
		public void Write(string name, FSize value)
		{
			BeginProperty(name);
			Write(value);
		}

		/// <summary>
		/// Writes the specified FRectangle property.
		/// </summary>
		public void Write(string name, FRectangle value)
		{
			BeginProperty(name);
			Write(value);
		}

		/// <summary>
		/// Writes the specified Radii property.
		/// </summary>
		public void Write(string name, Radii value)
		{
			BeginProperty(name);
			Write(value);
		}

		/// <summary>
		/// Writes the specified Scaling property.
		/// </summary>
		public void Write(string name, Scaling value)
		{
			BeginProperty(name);
			Write(value);
		}

		/// <summary>
		/// Writes the specified TransformationReference property.
		/// </summary>
		public void Write(string name, TransformationReference value)
		{
			BeginProperty(name);
			Write(value);
		}
	}
}
