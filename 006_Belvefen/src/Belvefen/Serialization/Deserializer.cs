using System;
using System.Diagnostics;
using System.IO;
using Belvefen.Drawing;

using Path = System.IO.Path;

namespace Belvefen.Serialization
{
	/// <summary>
	/// Loads the object saved in a VG.Net stream by a <see cref="Serializer"/>.
	/// </summary>
	/// <remarks>
	/// Types with no <see cref="ISerializationHandler"/> and files named in the stream that do not
	/// exist do not stop a load: the objects of such types are read as null, and both are listed in
	/// <see cref="MissingHandlers"/> and <see cref="MissingFiles"/>, which
	/// <see cref="Serializer.Repair(string, MissingHandlerCollection, MissingFileCollection)"/> accepts.
	/// </remarks>
	public sealed class Deserializer : StreamProcessor
	{
		MetadataItemCollection metadata;
		MissingHandlerCollection missingHandlers;
		MissingFileCollection missingFiles;

		/// <summary>
		/// Initializes a new instance of the <see cref="Deserializer"/> class
		/// with a specified <see cref="StreamProcessor.TraceMode"/> for debugging.
		/// </summary>
		public Deserializer(SerializationTraceMode traceMode)
			: base(traceMode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Deserializer"/> class
		/// with a <see cref="SerializationTraceMode.Off"/>.
		/// </summary>
		public Deserializer()
			: this(SerializationTraceMode.Off) { }

		/// <summary>
		/// Clears the results of the last load, and calls base.Dispose.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			metadata = null;
			missingHandlers = null;
			missingFiles = null;
		}

		/// <summary>
		/// Gets the name-value pairs stored in the metadata of the last stream read, or null before a read.
		/// </summary>
		public MetadataItemCollection Metadata
		{
			get { return metadata; }
		}

		/// <summary>
		/// Gets the types in the last stream read for which no handler was found, or null before a read.
		/// </summary>
		public MissingHandlerCollection MissingHandlers
		{
			get { return missingHandlers; }
		}

		/// <summary>
		/// Gets the files named in the last stream read that do not exist, or null before a read.
		/// </summary>
		public MissingFileCollection MissingFiles
		{
			get { return missingFiles; }
		}

		/// <summary>
		/// Loads the object saved in the VG.Net file with the specified path.
		/// Relative file names in the file are taken from the file's directory.
		/// </summary>
		public object Load(string path)
		{
			Check.ArgumentNotNull(path, "path");

			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				return Load(path, Path.GetDirectoryName(Path.GetFullPath(path)), stream);
			}
		}

		/// <summary>
		/// Loads the object saved in a VG.Net file from the specified stream.
		/// Relative file names in the stream are taken from the current directory.
		/// </summary>
		public object Load(Stream stream)
		{
			Check.ArgumentNotNull(stream, "stream");

			return Load("", "", stream);
		}

		object Load(string fileName, string directory, Stream input)
		{
			FileCache file = ReadFileHeader(fileName, directory, input);
			if (file == null)
				throw new InvalidDataException("Not a VG.Net stream of a version this program reads.");
			return ReadObjects(file);
		}

		#region Header

		/// <summary>
		/// Reads the header in the order the Serializer writes it: identifier, versions, diagnostic
		/// mode, metadata, type table, strings, file names, object count and data length; then
		/// the data bytes. Returns null if the stream is not a VG.Net stream of a known version.
		/// </summary>
		/// <param name="fileName">The name of the stream for trace output, or "".</param>
		/// <param name="directory">The directory against which relative file names in the stream are checked, or "" for the current one.</param>
		/// <param name="input">The stream to read.</param>
		internal FileCache ReadFileHeader(string fileName, string directory, Stream input)
		{
			SerializationTraceMode traceMode = this.TraceMode;
			metadata = null;
			missingHandlers = new MissingHandlerCollection();
			missingFiles = new MissingFileCollection();

			if (traceMode == SerializationTraceMode.On)
			{
				Trace.WriteLine("-------------");
				Trace.WriteLine("Read " + fileName);
			}

			FileHeader header = new FileHeader();
			Reader reader = new Reader(input);
			reader.SetTraceMode(traceMode);

			byte serializerVersion, definitionVersion, diagnostic;
			try
			{
				if (reader.ReadUniqueString() != FileIdentifier)
					return null;
				serializerVersion = reader.ReadByte();
				definitionVersion = reader.ReadByte();
				diagnostic = reader.ReadByte();
			}
			catch (Exception e) when (e is IOException || e is FormatException)
			{
				// Too short for the header, or no string where the identifier stands.
				return null;
			}
			if (serializerVersion != 2 || definitionVersion > 4 || diagnostic > 1)
			{
				if (traceMode == SerializationTraceMode.On)
					Trace.WriteLine("Unknown versions " + serializerVersion + "." + definitionVersion + " or diagnostic mode " + diagnostic);
				return null;
			}
			header.DiagnosticMode = diagnostic == 1 ? SerializationDiagnosticMode.On : SerializationDiagnosticMode.Off;

			header.Metadata = ReadMetadata(reader, traceMode);
			metadata = header.Metadata;

			// The Serializer turns markers on only after the metadata.
			reader.SetDiagnosticMode(header.DiagnosticMode);
			if (traceMode == SerializationTraceMode.On && header.DiagnosticMode == SerializationDiagnosticMode.On)
				Trace.WriteLine("DiagnosticMode = On");

			header.AssemblyData = AssemblyEntry.ReadAll(reader, this, traceMode, ref missingHandlers);
			if (traceMode == SerializationTraceMode.On)
				Trace.WriteLine("\n* Strings:");
			header.Strings = StringSet.ReadStrings(reader, traceMode);
			if (traceMode == SerializationTraceMode.On)
				Trace.WriteLine("\n* FileNames:");
			header.FileNames = UniqueStringEntry.ReadAll(reader, traceMode);
			FindMissingFiles(header.FileNames, directory);

			// Slot 0 stands for null and is not counted in the stream.
			header.References = new object[checked(reader.ReadCollectionCount() + 1)];
			header.ReferenceOffset = reader.Read7BitEncodedUInt32();

			byte[] data = reader.ReadBytes((uint)header.ReferenceOffset);
			FileCache file = new FileCache();
			file.cache = header;
			// Visible, so Repair can copy the bytes out through GetBuffer.
			file.dataStream = new MemoryStream(data, 0, data.Length, false, true);
			return file;
		}

		static MetadataItemCollection ReadMetadata(Reader reader, SerializationTraceMode traceMode)
		{
			MetadataItemCollection items = new MetadataItemCollection();
			uint count = reader.ReadCollectionCount();
			if (count != 0 && traceMode == SerializationTraceMode.On)
				Trace.WriteLine("\n* Metadata:");
			for (uint i = 0; i < count; i++)
			{
				string name = reader.ReadUniqueString();
				string value = reader.ReadUniqueString();
				if (traceMode == SerializationTraceMode.On)
					Trace.WriteLine("\t " + name + ": " + value);
				items.Add(name, value);
			}
			return items;
		}

		void FindMissingFiles(UniqueStringEntry[] fileNames, string directory)
		{
			foreach (UniqueStringEntry entry in fileNames)
			{
				// The empty string stands for a null file name.
				if (entry.Name.Length == 0 || FileExists(directory, entry.Name))
					continue;
				if (TraceMode == SerializationTraceMode.On)
					Trace.WriteLine("Missing file " + entry.Name);
				missingFiles.Add(new MissingFile(entry.Name));
			}
		}

		static bool FileExists(string directory, string name)
		{
			try
			{
				return File.Exists(Path.Combine(directory, name));
			}
			catch (ArgumentException)
			{
				// Characters that are not allowed in a path: no such file.
				return false;
			}
		}

		#endregion Header

		#region Objects

		/// <summary>
		/// Reads the data bytes: first each object's type and mandatory data, creating the objects
		/// in ID order, then each object's optional properties, which may refer to any object.
		/// Returns the root, object 1.
		/// </summary>
		object ReadObjects(FileCache file)
		{
			FileHeader header = file.cache;
			object[] references = header.References;
			ISerializationHandler[] handlers = new ISerializationHandler[references.Length];

			using (Reader reader = new Reader(file.dataStream))
			{
				reader.SetTraceMode(TraceMode);
				reader.SetDiagnosticMode(header.DiagnosticMode);
				reader.SetTables(header.Strings, header.FileNames, references);

				for (int id = 1; id < references.Length; id++)
				{
					TypeReference type = reader.ReadTypeInfo();
					long end = ReadBlockEnd(reader);
					TypeHandlerEntry entry = GetTypeEntry(header.AssemblyData, type);
					if (TraceMode == SerializationTraceMode.On)
					{
						Trace.WriteLine(string.Empty);
						Trace.WriteLine(id + ": " + entry.Key);
					}
					// With no handler the object stays null; the type is already in MissingHandlers.
					if (entry.Handler != null)
					{
						references[id] = entry.Handler.Create(reader);
						handlers[id] = entry.Handler;
						CheckBlockEnd(reader, end, entry.Key, "mandatory data");
					}
					reader.Position = end;
				}

				for (int id = 1; id < references.Length; id++)
				{
					long end = ReadBlockEnd(reader);
					ISerializationHandler handler = handlers[id];
					if (handler != null)
						RestoreOptionalProperties(reader, handler, references[id], end);
					reader.Position = end;
				}
			}

			return references.Length > 1 ? references[1] : null;
		}

		void RestoreOptionalProperties(Reader reader, ISerializationHandler handler, object value, long end)
		{
			while (reader.Position < end)
			{
				string name = reader.ReadString();
				long propertyEnd = ReadBlockEnd(reader);
				if (TraceMode == SerializationTraceMode.On)
					Trace.WriteLine("\t\t" + name);
				if (handler.RestoreOptionalProperty(reader, value, name))
					CheckBlockEnd(reader, propertyEnd, value.GetType().Name, "property " + name);
				else if (TraceMode == SerializationTraceMode.On)
					Trace.WriteLine("\t\tSkipped unknown property " + name);
				// An unknown property is skipped, so files from newer versions still load.
				reader.Position = propertyEnd;
			}
		}

		/// <summary>
		/// Reads a block length and returns the position where the block ends.
		/// </summary>
		static long ReadBlockEnd(Reader reader)
		{
			uint length = reader.Read7BitEncodedUInt32();
			return reader.Position + length;
		}

		/// <summary>
		/// A handler must read exactly what its Save methods wrote.
		/// </summary>
		static void CheckBlockEnd(Reader reader, long end, string type, string what)
		{
			if (reader.Position != end)
				throw new InvalidDataException("The handler for " + type + " read " + (reader.Position > end ? "past" : "less than") + " the " + what + ".");
		}

		static TypeHandlerEntry GetTypeEntry(AssemblyEntry[] assemblies, TypeReference type)
		{
			if (type.AssemblyIndex >= assemblies.Length || type.TypeIndex >= assemblies[type.AssemblyIndex].Types.Length)
				throw new InvalidDataException("Type " + type.AssemblyIndex + "." + type.TypeIndex + " is not in the type table.");
			return assemblies[type.AssemblyIndex].Types[type.TypeIndex];
		}

		#endregion Objects

		#region Nested Types

		/// <summary>
		/// The tables of a stream's header. Repair changes the type and file name tables in place.
		/// </summary>
		internal sealed class FileHeader
		{
			public SerializationDiagnosticMode DiagnosticMode;
			public MetadataItemCollection Metadata;
			public AssemblyEntry[] AssemblyData;
			public string[] Strings;
			public UniqueStringEntry[] FileNames;
			/// <summary>
			/// One slot per object ID; slot 0 is null.
			/// </summary>
			public object[] References;
			/// <summary>
			/// The length of the data bytes, as stored in the header.
			/// </summary>
			public long ReferenceOffset;
		}

		/// <summary>
		/// A stream's header and its data bytes, not yet read into objects.
		/// </summary>
		internal sealed class FileCache
		{
			public FileHeader cache;
			public MemoryStream dataStream;
		}

		#endregion Nested Types
	}
}
