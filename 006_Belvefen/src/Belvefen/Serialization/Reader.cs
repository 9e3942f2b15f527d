using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

namespace Belvefen.Serialization
{
	/// <summary>
	/// Provides methods to read data in a VG.Net stream for a <see cref="Deserializer"/>,
	/// each the counterpart of the <see cref="Writer"/> method that wrote it.
	/// </summary>
	public class Reader : IDisposable
	{
		BinaryReader reader;
		string[] strings;
		UniqueStringEntry[] fileNames;
		object[] references;
		SerializationTraceMode traceMode;
		SerializationDiagnosticMode diagnosticMode;

		internal Reader(Stream source)
		{
			this.reader = new BinaryReader(source);
		}

		/// <summary>
		/// Releases the resources used by this Reader, not the underlying stream.
		/// </summary>
		public void Dispose()
		{
			reader = null;
			strings = null;
			fileNames = null;
			references = null;
		}

		/// <summary>
		/// Gives the tables from the file header, which string, file name and object indices refer to.
		/// </summary>
		internal void SetTables(string[] strings, UniqueStringEntry[] fileNames, object[] references)
		{
			this.strings = strings;
			this.fileNames = fileNames;
			this.references = references;
		}

		internal void SetTraceMode(SerializationTraceMode traceMode)
		{
			this.traceMode = traceMode;
		}

		internal void SetDiagnosticMode(SerializationDiagnosticMode diagnosticMode)
		{
			this.diagnosticMode = diagnosticMode;
		}

		internal long Position
		{
			get { return reader.BaseStream.Position; }
			set { reader.BaseStream.Position = value; }
		}

		/// <summary>
		/// Reads the 4-byte marker that the Writer puts before a value in diagnostic mode,
		/// and fails if it is not the expected one.
		/// </summary>
		internal void ReadMarker(Marker expected)
		{
			if (diagnosticMode != SerializationDiagnosticMode.On)
				return;
			uint found = reader.ReadUInt32();
			if (found != (uint)expected)
				throw new InvalidDataException("Expected marker " + expected + ", found 0x" + found.ToString("X8") + ".");
		}

		/// <summary>
		/// Reads an object ID and returns the object it stands for.
		/// ID 0 is null; an object whose type had no handler is also read as null.
		/// </summary>
		public object ReadObject()
		{
			ReadMarker(Marker.Reference);
			uint id = Read7BitEncodedUInt32();
			if (traceMode == SerializationTraceMode.On)
				Trace.WriteLine("\t\t\tObject " + id);
			if (id >= references.Length)
				throw new InvalidDataException("Object " + id + " is not in the stream, which holds " + (references.Length - 1) + ".");
			return references[id];
		}

		/// <summary>
		/// Reads a file name reference. The empty string stands for null.
		/// </summary>
		public string ReadFileName()
		{
			ReadMarker(Marker.FileReference);
			string fileName = fileNames[Read7BitEncodedUInt32()].Name;
			if (traceMode == SerializationTraceMode.On)
				Trace.WriteLine("\t\t\tFileName: " + fileName);
			return fileName;
		}

		/// <summary>
		/// Reads a count value. If it is 0, no items follow.
		/// </summary>
		[CLSCompliant(false)]
		public uint ReadCollectionCount()
		{
			ReadMarker(Marker.CollectionCount);
			uint count = Read7BitEncodedUInt32();
			if (traceMode == SerializationTraceMode.On)
				Trace.WriteLine("\t\t\tCollection count: " + count);
			return count;
		}

		/// <summary>
		/// Reads the red, green and blue components of an opaque color.
		/// </summary>
		public Color ReadRGB()
		{
			return ColorUtility.ReadColor(this);
		}

		/// <summary>
		/// Reads a 7-bit encoded uint: 7 bits a byte, low bits first, the high bit set when
		/// another byte follows.
		/// </summary>
		[CLSCompliant(false)]
		public uint Read7BitEncodedUInt32()
		{
			uint value = 0;
			for (int shift = 0; shift < 35; shift += 7)
			{
				byte b = reader.ReadByte();
				value |= (uint)(b & 0x7f) << shift;
				if ((b & 0x80) == 0)
					return value;
			}
			throw new InvalidDataException("Bad 7-bit encoded UInt32.");
		}

		/// <summary>
		/// Reads a UInt16 written as a 7-bit encoded UInt32.
		/// </summary>
		[CLSCompliant(false)]
		public ushort Read7BitEncodedUInt16()
		{
			uint value = Read7BitEncodedUInt32();
			if (value > ushort.MaxValue)
				throw new InvalidDataException("7-bit encoded value " + value + " overflows UInt16.");
			return (ushort)value;
		}

		internal TypeReference ReadTypeInfo()
		{
			ReadMarker(Marker.TypeMetadata);
			return new TypeReference(this);
		}

		/// <summary>
		/// Reads a boolean value: 1 byte, 0 for false.
		/// </summary>
		public bool ReadBoolean()
		{
			return reader.ReadBoolean();
		}

		/// <summary>
		/// Reads an unsigned byte.
		/// </summary>
		public byte ReadByte()
		{
			return reader.ReadByte();
		}

		/// <summary>
		/// Reads the specified number of bytes.
		/// </summary>
		[CLSCompliant(false)]
		public byte[] ReadBytes(uint count)
		{
			byte[] buffer = reader.ReadBytes(checked((int)count));
			if (buffer.Length != count)
				throw new EndOfStreamException();
			return buffer;
		}

		/// <summary>
		/// Reads a Unicode character.
		/// </summary>
		public char ReadChar()
		{
			return reader.ReadChar();
		}

		/// <summary>
		/// Reads the specified number of Unicode characters.
		/// </summary>
		public char[] ReadChars(int count)
		{
			char[] buffer = reader.ReadChars(count);
			if (buffer.Length != count)
				throw new EndOfStreamException();
			return buffer;
		}

		/// <summary>
		/// Reads a decimal.
		/// </summary>
		public decimal ReadDecimal()
		{
			return reader.ReadDecimal();
		}

		/// <summary>
		/// Reads an 8-byte floating-point value.
		/// </summary>
		public double ReadDouble()
		{
			return reader.ReadDouble();
		}

		/// <summary>
		/// Reads a 2-byte signed integer.
		/// </summary>
		public short ReadInt16()
		{
			return reader.ReadInt16();
		}

		/// <summary>
		/// Reads a 4-byte signed integer.
		/// </summary>
		public int ReadInt32()
		{
			return reader.ReadInt32();
		}

		/// <summary>
		/// Reads an 8-byte signed integer.
		/// </summary>
		public long ReadInt64()
		{
			return reader.ReadInt64();
		}

		/// <summary>
		/// Reads a signed byte.
		/// </summary>
		[CLSCompliant(false)]
		public sbyte ReadSByte()
		{
			return reader.ReadSByte();
		}

		/// <summary>
		/// Reads a 4-byte floating-point value.
		/// </summary>
		public float ReadSingle()
		{
			return reader.ReadSingle();
		}

		/// <summary>
		/// Reads a length-prefixed string written by <see cref="Writer.WriteUniqueString"/>.
		/// </summary>
		public string ReadUniqueString()
		{
			return reader.ReadString();
		}

		/// <summary>
		/// Reads the index of a cached string and returns the string.
		/// </summary>
		public string ReadString()
		{
			uint index = Read7BitEncodedUInt32();
			if (index >= strings.Length)
				throw new InvalidDataException("String " + index + " is not in the stream, which holds " + strings.Length + ".");
			return strings[index];
		}

		/// <summary>
		/// Reads a 2-byte unsigned integer.
		/// </summary>
		[CLSCompliant(false)]
		public ushort ReadUInt16()
		{
			return reader.ReadUInt16();
		}

		/// <summary>
		/// Reads a 4-byte unsigned integer.
		/// </summary>
		[CLSCompliant(false)]
		public uint ReadUInt32()
		{
			return reader.ReadUInt32();
		}

		/// <summary>
		/// Reads an 8-byte unsigned integer.
		/// </summary>
		[CLSCompliant(false)]
		public ulong ReadUInt64()
		{
			return reader.ReadUInt64();
		}

		/// <summary>
		/// Reads a Vector: X, Y.
		/// </summary>
		public Vector ReadVector()
		{
			float x = reader.ReadSingle();
			return new Vector(x, reader.ReadSingle());
		}

		/// <summary>
		/// Reads an FSize: Width, Height.
		/// </summary>
		public FSize ReadFSize()
		{
			float width = reader.ReadSingle();
			return new FSize(width, reader.ReadSingle());
		}

		/// <summary>
		/// Reads a matrix.
		/// </summary>
		public FMatrix ReadFMatrix()
		{
			return FMatrix.Deserialize(this);
		}

		/// <summary>
		/// Reads an FRectangle: X, Y, Width, Height.
		/// </summary>
		public FRectangle ReadFRectangle()
		{
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			float width = reader.ReadSingle();
			return new FRectangle(x, y, width, reader.ReadSingle());
		}

		/// <summary>
		/// Reads PathPoint data.
		/// </summary>
		public PathPoint ReadPathPoint()
		{
			return PathPoint.Deserialize(this);
		}

		/// <summary>
		/// Reads radii: X, Y.
		/// </summary>
		public Radii ReadRadii()
		{
			float x = reader.ReadSingle();
			return new Radii(x, reader.ReadSingle());
		}

		/// <summary>
		/// Reads a scaling: X, Y.
		/// </summary>
		public Scaling ReadScaling()
		{
			float x = reader.ReadSingle();
			return new Scaling(x, reader.ReadSingle());
		}

		/// <summary>
		/// Reads a scaling translation: the scaling, then the translation.
		/// </summary>
		public ScalingTranslation ReadScalingTranslation()
		{
			Scaling scaling = ReadScaling();
			return new ScalingTranslation(scaling, ReadVector());
		}

		/// <summary>
		/// Reads a transformation reference.
		/// </summary>
		public TransformationReference ReadTransformationReference()
		{
			return TransformationReference.Deserialize(this);
		}

		/// <summary>
		/// Reads a BlendFactor: Position, Value.
		/// </summary>
		public BlendFactor ReadBlendFactor()
		{
			float position = reader.ReadSingle();
			return new BlendFactor(position, reader.ReadSingle());
		}

		/// <summary>
		/// Reads a DashSegment: Dash, Space.
		/// </summary>
		public DashSegment ReadDashSegment()
		{
			float dash = reader.ReadSingle();
			return new DashSegment(dash, reader.ReadSingle());
		}

		/// <summary>
		/// Reads a gradient color.
		/// </summary>
		public GradientColor ReadGradientColor()
		{
			return GradientColor.Deserialize(this);
		}
	}
}
