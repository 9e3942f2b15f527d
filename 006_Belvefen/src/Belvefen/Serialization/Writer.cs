using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;
using Belvefen.Drawing.Styles;

namespace Belvefen.Serialization
{
	/// <summary>
	/// Provides methods to write data with the correct encoding
	/// and null-object references in a VG.Net stream for a <see cref="Serializer"/>.
	/// </summary>
	public class Writer : IDisposable
	{
		Serializer serializer;
		BinaryWriter writer;
		internal StringSet strings;
		ObjectHashSet references;
		StringSet fileCache;
		bool hasPositions;
		SerializationTraceMode traceMode;
		SerializationDiagnosticMode diagnosticMode;
		long lastSavedPosition;

		internal Writer(Serializer owner, Stream target)
		{
			this.serializer = owner;
			this.writer = new BinaryWriter(target);
		}

		internal Writer(Serializer owner, Stream target, StringSet strings, ObjectHashSet referenceIdentifierCache, StringSet fileCache)
			: this(owner, target)
		{
			this.strings = strings;
			this.references = referenceIdentifierCache;
			// Takes the first slot for a sentinel before any real object, so real references get
			// IDs after it.
			referenceIdentifierCache.GetSlot(ObjectHashSet.SyncRoot);
			this.fileCache = fileCache;
			// Non-seekable streams skip position tracking, and GetPositionDelta then returns 0.
			this.hasPositions = target.CanSeek;
		}

		/// <summary>
		/// Releases or disposes all resources used by this Writer, not the underlying streams.
		/// </summary>
		public void Dispose()
		{
			if (writer != null)
			{
				writer.Flush();
				writer = null;
			}
			// The reference and file tables passed in belong to the Serializer, and they are
			// emptied here.
			if (references != null)
			{
				references.Clear();
				references = null;
			}
			if (fileCache != null)
			{
				fileCache.Clear();
				fileCache = null;
			}

			serializer = null;
		}

		/// <summary>
		/// Gets the <see cref="Serializer"/> to whom this Writer belongs.
		/// </summary>
		public Serializer Serializer
		{
			get { return serializer; }
		}

		internal SerializationTraceMode GetTraceMode()
		{
			return traceMode;
		}

		internal void SetTraceMode(SerializationTraceMode traceMode)
		{
			this.traceMode = traceMode;
		}

		internal SerializationDiagnosticMode GetDiagnosticMode()
		{
			return diagnosticMode;
		}

		internal void SetDiagnosticMode(SerializationDiagnosticMode diagnosticMode)
		{
			this.diagnosticMode = diagnosticMode;
		}

		internal bool CanSeek()
		{
			return hasPositions;
		}

		internal void MarkPosition()
		{
			if (hasPositions)
				lastSavedPosition = writer.BaseStream.Position;
		}

		internal long GetPositionDelta()
		{
			if (hasPositions)
			{
				long position = writer.BaseStream.Position;
				long difference = position - lastSavedPosition;
				lastSavedPosition = position;
				return difference;
			}
			else
				return 0;
		}

		internal void WriteMarker(Marker typeSignature)
		{
			// Markers are 4-byte words written only in diagnostic mode, so the reader must use the
			// same mode the header states.
			if (GetDiagnosticMode() == SerializationDiagnosticMode.On)
				writer.Write((uint)typeSignature);
		}

		#region Protected Methods

		/// <summary>
		/// Gets an ID for the specified reference and writes it to the serialization stream.
		/// A null reference is written as ID 0.
		/// </summary>
		public virtual void WriteObject(object reference)
		{
			uint id;
			if (reference == null)
				id = 0;
			else
				id = references.GetSlot(reference);
			if (GetTraceMode() == SerializationTraceMode.On)
				Trace.WriteLine("\t\t\tObject " + id);

			WriteMarker(Marker.Reference);
			Write7BitEncodedUInt32(id);
		}

		/// <summary>
		/// Writes a file name reference to the serialization stream.
		/// </summary>
		public void WriteFileName(string fileName)
		{
			if (fileName == null)
				fileName = "";

			if (GetTraceMode() == SerializationTraceMode.On)
				Trace.WriteLine("\t\t\tFileName: " + fileName);

			WriteMarker(Marker.FileReference);
			// The empty string stands in for null, so both share one file slot.
			Write7BitEncodedUInt32(fileCache.GetSlot(fileName));
		}

		/// <summary>
		/// Writes a count value to the stream.
		/// Returns false if count was 0, otherwise true.
		/// If returns false, no items should follow.
		/// </summary>
		[CLSCompliant(false)]
		public bool WriteCollectionCount(uint count)
		{
			if (GetTraceMode() == SerializationTraceMode.On)
				Trace.WriteLine("\t\t\tCollection count: " + count);

			WriteMarker(Marker.CollectionCount);
			Write7BitEncodedUInt32(count);
			return count != 0;
		}

		/// <summary>
		/// Writes the red, green and blue components of the specified color to the stream.
		/// </summary>
		public void WriteRGB(Color value)
		{
			ColorUtility.WriteColor(this, value);
		}

		#endregion Protected Methods



		#region Write Methods

		/// <summary>
		/// Writes a 7-bit encoded uint to the stream.
		/// </summary>
		[CLSCompliant(false)]
		public void Write7BitEncodedUInt32(uint value)
		{
			// the 7bit encoding technique uses high bits to determine if another byte follows
			while (value >= 0x80)
			{
				writer.Write((byte)(value | 0x80));
				value >>= 7;
			}
			// save the remainder of the 7-bit encoded value
			writer.Write((byte)value);
		}

		/// <summary>
		/// Writes a UInt16 as a 7-bit Encoded UInt32 value to the stream.
		/// </summary>
		[CLSCompliant(false)]
		public void Write7BitEncodedUInt16(ushort value)
		{
			this.Write7BitEncodedUInt32(value);
		}

		internal void WriteTypeInfo(TypeReference meta)
		{
			WriteMarker(Marker.TypeMetadata);

			meta.Write(this);
		}

		/// <summary>
		/// Writes a boolean value to the stream, 1 byte for true, 0 byte for false.
		/// </summary>
		public void Write(bool value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes an unsigned byte to the stream.
		/// </summary>
		public void Write(byte value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes a byte array to the stream.
		/// </summary>
		public void Write(byte[] buffer)
		{
			writer.Write(buffer);
		}

		/// <summary>
		/// Writes a Unicode character to the stream and advances the stream position.
		/// </summary>
		public void Write(char value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes a character array to the stream.
		/// </summary>
		public void Write(char[] buffer)
		{
			writer.Write(buffer);
		}

		/// <summary>
		/// Writes a decimal to the stream.
		/// </summary>
		public void Write(decimal value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes a floating-point value to the stream.
		/// </summary>
		public void Write(double value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes a 2-byte signed integer to the stream.
		/// </summary>
		public void Write(short value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes a 4-byte signed integer to the stream.
		/// </summary>
		public void Write(int value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes an 8-byte signed integer to the stream.
		/// </summary>
		public void Write(long value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes a signed byte to the stream.
		/// </summary>
		[CLSCompliant(false)]
		public void Write(sbyte value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes a four-byte floating-point value to the stream,
		/// and advances the stream position.
		/// </summary>
		public void Write(float value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes a Unicode string directly to the stream.
		/// </summary>
		/// <remarks>This can only be used for text known not to repeat.</remarks>
		public void WriteUniqueString(string value)
		{
			// Written with a length prefix by BinaryWriter; it is not added to the string table.
			writer.Write(value);
		}

		/// <summary>
		/// Caches a Unicode string and writes its index.
		/// Equal strings write the same index on subsequent calls.
		/// Use only for data expected to repeat.
		/// </summary>
		public void Write(string value)
		{
			// Null and repeated strings go through the shared table, and only the slot index is
			// written.
			this.Write7BitEncodedUInt32(strings.GetSlot(value));
		}

		/// <summary>
		/// Writes a 2-byte unsigned integer to the stream, and advances the position of the stream by two bytes.
		/// </summary>
		[CLSCompliant(false)]
		public void Write(ushort value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes a 4-byte unsigned integer to the stream, and advances the position of the stream by four bytes.
		/// </summary>
		[CLSCompliant(false)]
		public void Write(uint value)
		{
			writer.Write(value);
		}

		/// <summary>
		/// Writes an 8-byte unsigned integer to the current stream and advances the stream position by eight bytes.
		/// </summary>
		[CLSCompliant(false)]
		public void Write(ulong value)
		{
			writer.Write(value);
		}

		/// <summary>
		///  Writes a region of a byte array to the stream and advances the current position by that number of bytes.
		/// </summary>
		public void Write(byte[] buffer, int index, int count)
		{
			writer.Write(buffer, index, count);
		}

		/// <summary>
		/// Writes the specified Vector to the stream.
		/// </summary>
		public void Write(Vector value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
		}

		/// <summary>
		/// Writes the specified FSize to the stream.
		/// </summary>
		public void Write(FSize value)
		{
			writer.Write(value.Width);
			writer.Write(value.Height);
		}

		/// <summary>
		/// Writes the specified matrix to the stream.
		/// </summary>
		public void Write(FMatrix value)
		{
			value.Serialize(this);
		}

		/// <summary>
		/// Writes the specified FRectangle to the stream.
		/// </summary>
		public void Write(FRectangle value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			writer.Write(value.Width);
			writer.Write(value.Height);
		}

		/// <summary>
		/// Writes the specified PathPoint data to the stream.
		/// </summary>
		public void Write(PathPoint value)
		{
			value.Serialize(this);
		}

		/// <summary>
		/// Writes the specified radii to the stream:
		/// Radii.X, Radii.Y.
		/// </summary>
		public void Write(Radii value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
		}

		/// <summary>
		/// Writes the specified scaling to the stream:
		/// Scaling.X, Scaling.Y.
		/// </summary>
		public void Write(Scaling value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
		}

		/// <summary>
		/// Writes the specified scaling translation to the stream.
		/// </summary>
		public void Write(ScalingTranslation value)
		{
			Write(value.Scaling);
			Write(value.Translation);
		}

		/// <summary>
		/// Writes the specified reference to the stream.
		/// </summary>
		public void Write(TransformationReference value)
		{
			value.Serialize(this);
		}

		/// <summary>
		/// Writes the specified BlendFactor to the stream.
		/// </summary>
		public void Write(BlendFactor value)
		{
			writer.Write(value.Position);
			writer.Write(value.Value);
		}

		/// <summary>
		/// Writes the specified DashSegment to the stream.
		/// </summary>
		public void Write(DashSegment value)
		{
			writer.Write(value.Dash);
			writer.Write(value.Space);
		}

		/// <summary>
		/// Writes the specified gradient color to the stream.
		/// </summary>
		public void Write(GradientColor value)
		{
			value.Serialize(this);
		}

		#endregion Write Methods
	}
}
