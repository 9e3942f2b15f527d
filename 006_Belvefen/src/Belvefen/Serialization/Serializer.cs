using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;

using Path = System.IO.Path;


namespace Belvefen.Serialization
{
	/// <summary>
	/// Streams the VG.Net serialization stream in and out of particular references.
	/// </summary>
	/// <remarks>
	/// Use this class to save a reference rooted by a serializable object,
	/// or to repair a saved file.
	/// </remarks>
	public sealed class Serializer : StreamProcessor
	{
		/// <summary>
		/// Set only while Save runs; it is null again afterwards and during Repair.
		/// </summary>
		object root;

		/// <summary>
		/// Assigns IDs to serialized references.
		/// </summary>
		ObjectHashSet references;

		/// <summary>
		/// Caches written string data.
		/// </summary>
		StringSet strings;

		/// <summary>
		/// File names that were written, one slot per distinct name.
		/// </summary>
		StringSet files;
		TypeTableSerializer assemblyCaches;

		SerializationDiagnosticMode diagnosticMode;
		bool serializing;

		/// <summary>
		/// Initializes a new instance of the <see cref="Serializer"/> class
		/// with a specified <see cref="StreamProcessor.TraceMode"/> for debugging.
		/// </summary>
		public Serializer(SerializationTraceMode traceMode)
			: base(traceMode)
		{
			this.strings = new StringSet(4);
			this.references = new ObjectHashSet(4);
			this.files = new StringSet(2);
			this.assemblyCaches = new TypeTableSerializer();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Serializer"/> class
		/// with a <see cref="SerializationTraceMode.Off"/>.
		/// </summary>
		public Serializer()
			: this(SerializationTraceMode.Off) { }

		/// <summary>
		/// Resets all state in this Serializer, disposes, and calls base.Dispose.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			if (strings != null)
			{
				CleanResources();
				strings = null;
				references = null;
				assemblyCaches = null;
				files = null;
			}

			root = null;
		}

		void CleanResources()
		{
			strings.Clear();
			references.Clear();
			assemblyCaches.Clear();
			files.Clear();
		}

		/// <summary>
		/// Gets the root object currently being serialized.
		/// </summary>
		public object Root
		{
			get { return root; }
		}

		/// <summary>
		/// Gets or sets whether to write additional data to the streams about each reference value
		/// to ensure exact serialization of each reference.
		/// </summary>
		public SerializationDiagnosticMode DiagnosticMode
		{
			get { return diagnosticMode; }
			set
			{
				// The mode is fixed for a whole save, because it decides whether markers go into
				// the stream and the header records it.
				Check.Operation(!this.serializing, "DiagnosticMode cannot be changed during serialization.");
				diagnosticMode = value;
			}
		}



		//====//====//====//====//====//====//====//====//====//====//====//
		#region Serialize

		/// <summary>
		/// Saves the specified object into a VG.Net file with the specified path.
		/// </summary>
		public void Save(string path, object root)
		{
			Save(path, root, null);
		}

		/// <summary>
		/// Saves the specified object into a VG.Net file with the specified path.
		/// </summary>
		public void Save(string path, object root, MetadataItemCollection metadata)
		{
			Check.ArgumentNotNull(root, "root");
			Check.ArgumentNotNull(path, "path");

			// Trying to write directly to the file would overwrite the file we may still need to read from.

			string tempPath = Path.GetTempFileName(); // creates an empty file

			try
			{
				using (FileStream stream = new FileStream(tempPath, FileMode.Open, FileAccess.Write))
				{
					Save(stream, root, metadata);
				}

				FileInfo file = new FileInfo(tempPath);
				// The copy overwrites an existing file at path.
				file.CopyTo(path, true);
			}
			finally
			{
				// Runs on success and on failure, so no temp file is left behind either way.
				if (File.Exists(tempPath))
					File.Delete(tempPath);
			}
		}

		/// <summary>
		/// Saves the specified object into a VG.Net file through the specified stream.
		/// </summary>
		public void Save(Stream stream, object root)
		{
			Save(stream, root, null);
		}

		/// <summary>
		/// Saves the specified object into a VG.Net file through the specified stream.
		/// </summary>
		/// <param name="stream">The stream to write to.</param>
		/// <param name="root">The object to serialize to the file as the Root object.</param>
		/// <param name="metadata">The collection of name-value pairs to store in the Metadata of the file.</param>
		public void Save(Stream stream, object root, MetadataItemCollection metadata)
		{
			Check.ArgumentNotNull(root, "root");

			serializing = true;
			this.root = root;
			try
			{
				// then write all of the data to the target stream
				SerialWriteFile(stream, metadata);
			}
			finally
			{
				serializing = false;

				this.root = null;
				// Per-save tables are cleared even when the write throws, so the next Save or
				// Repair starts empty.
				CleanResources();
			}
		}

		#endregion Serialize

		public void Repair(string path, MissingHandlerCollection missingHandlers, MissingFileCollection missingFiles)
		{
			Check.ArgumentNotNull(path, "path");
			
			string tempPath = Path.GetTempFileName(); // creates an empty file

			try
			{
				using (FileStream inputStream = new FileStream(path, FileMode.Open, FileAccess.Read))
				using (FileStream outputStream = new FileStream(tempPath, FileMode.Open, FileAccess.Write))
				{
					// Input and output are different files, so the whole input is read before the
					// path is overwritten.
					Repair(inputStream, outputStream, missingHandlers, missingFiles);
				}

				FileInfo file = new FileInfo(tempPath);
				file.CopyTo(path, true);
			}
			finally
			{
				if (File.Exists(tempPath))
					File.Delete(tempPath);
			}
		}

		public void Repair(Stream input, Stream output, MissingHandlerCollection missingHandlers, MissingFileCollection missingFiles)
		{
			Check.ArgumentNotNull(input, "input");
			Check.ArgumentNotNull(output, "output");
			Check.Argument(input.CanRead, "input", "Must be able to read input stream.");
			Check.Argument(output.CanWrite, "output", "Must be able to write output stream.");

			serializing = true;
			this.root = null;
			try
			{
				RepairFile(input, output, missingHandlers, missingFiles);
			}
			finally
			{
				serializing = false;
				CleanResources();
			}
		}

		#region Repair

		void RepairFile(Stream input, Stream output, MissingHandlerCollection missingHandlers, MissingFileCollection missingFiles)
		{
			if (missingFiles == null)
				missingFiles = MissingFileCollection.Empty;
			if (missingHandlers == null)
				missingHandlers = MissingHandlerCollection.Empty;

			// With nothing to repair, the output gets the input unchanged, so the path overload
			// leaves the file as it was.
			if (missingFiles.Count == 0 && missingHandlers.Count == 0)
			{
				input.CopyTo(output);
				return;
			}

			if (TraceMode == SerializationTraceMode.On)
			{
				Trace.WriteLine("-------------");
				Trace.WriteLine("Repair");
				if (DiagnosticMode == SerializationDiagnosticMode.On)
					Trace.WriteLine("DiagnosticMode = On");
			}

			using (Deserializer deserializer = new Deserializer(this.TraceMode))
			{
				// Reading only the header keeps the object data as raw bytes, so Repair can
				// rewrite the tables without needing handlers for every type.
				Deserializer.FileCache fileCache = deserializer.ReadFileHeader("", "", input);
				Check.Operation(fileCache != null, "Failed to read data in input stream.");

				// Repairs change the header's arrays in place, and WriteFile then writes those
				// same arrays.
				ApplyRepairs(fileCache, missingHandlers, missingFiles);

				// The data bytes keep the input's markers, so the output states the input's mode.
				SerializationDiagnosticMode mode = diagnosticMode;
				diagnosticMode = fileCache.cache.DiagnosticMode;
				try
				{
					WriteFile(fileCache, output);
				}
				finally
				{
					diagnosticMode = mode;
				}
			}
		}

		static void ApplyRepairs(Deserializer.FileCache fileCache, MissingHandlerCollection missingHandlers,
			MissingFileCollection missingFiles)
		{
			Deserializer.FileHeader cache = fileCache.cache;

			AssemblyEntry[] fileAssemblies = cache.AssemblyData;
			foreach (MissingHandler missingHandler in missingHandlers)
				ApplyRepair(fileAssemblies, missingHandler);

			{
				UniqueStringEntry[] sourceFiles = cache.FileNames;
				foreach (MissingFile missingFile in missingFiles)
					ApplyRepair(sourceFiles, missingFile);
			}
		}

		static void ApplyRepair(AssemblyEntry[] fileAssemblies, MissingHandler repair)
		{
			string type = repair.ReplacementType;
			if (string.IsNullOrEmpty(type))
				return;

			foreach (AssemblyEntry fileAssembly in fileAssemblies)
			{
				if (repair.Assembly != fileAssembly.AssemblyName)
					continue;

				// assembly found
				TypeHandlerEntry[] types = fileAssembly.Types;
				for (int i = 0; i < types.Length; i++)
				{
					TypeHandlerEntry directType = types[i];
					if (repair.Type != directType.Key)
						continue;

					// The new entry keeps the slot index, so type references in the data bytes now
					// resolve to the replacement type name.
					types[i] = new TypeHandlerEntry(type, null);
					break;
				}
				break;
			}
		}

		static void ApplyRepair(UniqueStringEntry[] fileNames, MissingFile repair)
		{
			if (string.IsNullOrEmpty(repair.ReplacementName))
				return;

			for (int i = 0; i < fileNames.Length; i++)
			{
				UniqueStringEntry fileName = fileNames[i];
				if (fileName.Name != repair.Name)
					continue;

				// File names are matched by exact, case-sensitive string equality; only the first
				// match is replaced.
				fileNames[i] = new UniqueStringEntry(repair.ReplacementName);
				break;
			}
		}

		#endregion Repair



		#region Write

		void SerialWriteFile(Stream stream, MetadataItemCollection metadata)
		{
			throw new NotSupportedException("The Lite version does not support serialization. It does support deserialization.");
		}

		void SerialReportObject(object value, int referenceID)
		{
			if (TraceMode == SerializationTraceMode.On)
			{
				Trace.WriteLine(string.Empty);
				Trace.WriteLine(referenceID.ToString(CultureInfo.InvariantCulture) + ": " + value.GetType().Name);
			}
		}

		ISerializationHandler FindHandlerAndAssemblyHeader(Type type, out TypeReference typeReference)
		{
			typeReference = this.assemblyCaches.GetTypeReference(type);
			ISerializationHandler handler = SerializationManager.FindHandler(type);
			if (handler == null)
				handler = FindHandlerForType(type); // can fire the FindSerializationHandler event
			return handler;
		}

		void CopyAll(MetadataItemCollection metadata,
			MemoryStream metadataStream, MemoryStream dataStream, Stream target)
		{
			AssemblyEntry[] directTypes = this.assemblyCaches.BuildTable();
			string[] strings = this.strings.GetKeys();
			UniqueStringEntry[] fileNames = this.files.GetItems();
			uint uniqueReferenceCount = this.references.Count();

			long mergedStreamLength64Bit = metadataStream.Length + dataStream.Length;
			// The merged length is written later as a 7-bit UInt32, and each buffer is copied with
			// an Int32 count, so all three limits apply.
			Check.Operation(mergedStreamLength64Bit <= uint.MaxValue, "Combined mandatory and optional data is too large (overflows UInt32).");
			Check.Operation(metadataStream.Length <= int.MaxValue, "Mandatory data too large (overflows Int32).");
			Check.Operation(dataStream.Length <= int.MaxValue, "Optional data too large (overflows Int32).");

			// GetBuffer returns the internal array, which can be longer than Length, so the counts
			// below bound the copy.
			byte[] metadataBytes = metadataStream.GetBuffer();
			int metadataBytesCount = (int)metadataStream.Length; // overflow already checked
			byte[] dataBytes = dataStream.GetBuffer();
			int dataBytesCount = (int)dataStream.Length; // overflow already checked

			CopyAll(target, metadata, directTypes, strings, fileNames,
				uniqueReferenceCount, mergedStreamLength64Bit,
				metadataBytes, metadataBytesCount, dataBytes, dataBytesCount);
		}

		void WriteFile(Deserializer.FileCache fileCache, Stream target)
		{
			Deserializer.FileHeader cache = fileCache.cache;

			MetadataItemCollection metadata = cache.Metadata;
			AssemblyEntry[] directTypes = cache.AssemblyData;
			string[] strings = cache.Strings;
			UniqueStringEntry[] fileNames = cache.FileNames;
			uint uniqueReferenceCount = (uint)cache.References.Length;
			// In Repair the reference offset takes the place of the merged length, and the raw
			// data bytes are passed through unchanged.
			long dataBytesCount = cache.ReferenceOffset;

			byte[] dataBytes = fileCache.dataStream.GetBuffer();
			int dataBytesCount32 = (int)fileCache.dataStream.Length;

			CopyAll(target, metadata, directTypes, strings, fileNames,
				uniqueReferenceCount, dataBytesCount, dataBytes, dataBytesCount32, null, 0);
		}

		void CopyAll(Stream target,
			MetadataItemCollection metadata,
			AssemblyEntry[] directTypes, string[] strings, UniqueStringEntry[] fileNames,
			uint uniqueReferenceCount, long dataBytesCount,
			byte[] dataBytes, int dataBytesCount32, byte[] metadataBytes, int metadataBytesCount32)
		{
			using (Writer writer = new Writer(this, target))
			{
				WriteMetadata(writer, metadata);
				writer.SetDiagnosticMode(this.DiagnosticMode);

				// Header order is fixed and must match the reader: metadata, type table, strings,
				// file names, reference count, data length, then data.
				AssemblyEntry.WriteAll(directTypes, writer, TraceMode);
				ReportSerializedStrings();
				StringSet.WriteStrings(strings, writer, TraceMode);
				ReportFileNames();
				UniqueStringEntry.WriteAll(fileNames, writer, TraceMode);

				// Written as one less than the count; slot 0 stands for null and is never written
				// as an object. A count of zero would wrap around to UInt32.MaxValue.
				writer.WriteCollectionCount(uniqueReferenceCount - 1);
				writer.Write7BitEncodedUInt32((uint)dataBytesCount);
				// The dataBytes and metadataBytes parameters are filled in the opposite order from
				// how the first CopyAll collects them.
				writer.Write(dataBytes, 0, dataBytesCount32);
				if (metadataBytes != null)
					writer.Write(metadataBytes, 0, metadataBytesCount32);
			}
		}

		void ReportSerializedStrings()
		{
			if (TraceMode == SerializationTraceMode.On)
				Trace.WriteLine("\n* Strings:");
		}

		void ReportFileNames()
		{
			if (TraceMode == SerializationTraceMode.On)
				Trace.WriteLine("\n* FileNames:");
		}

		void WriteMetadata(Writer writer, MetadataItemCollection metadata)
		{
			SerializationTraceMode traceMode = this.TraceMode;

			// The reader checks this identifier and the two version bytes after it before reading
			// anything else.
			writer.WriteUniqueString(FileIdentifier);

			writer.Write((byte)2); // serializer version
			writer.Write((byte)4); // definition version

			// Diagnostic mode
			byte data = (byte)(this.diagnosticMode == SerializationDiagnosticMode.On ? 1 : 0);
			// One byte, 1 or 0, so a reader knows whether marker words come before the values.
			writer.Write(data);

			// write count of all metadatas in the file

			if (metadata == null)
			{
				writer.WriteCollectionCount(0);
				return;
			}

			// write metadata

			writer.WriteCollectionCount((uint)metadata.Count);

			if (traceMode == SerializationTraceMode.On)
				Trace.WriteLine("\n* Metadata:");

			foreach (MetadataItem item in metadata)
			{
				if (traceMode == SerializationTraceMode.On)
					Trace.WriteLine("\t " + item.Name + ": " + item.Value);

				// write count of all bytes in the item name string
				// then write the item name, encoded via Encoding.UTF8
				writer.WriteUniqueString(item.Name);

				// write count of all bytes in the item value string
				// then write the item value, encoded via Encoding.UTF8
				writer.WriteUniqueString(item.Value);
			}
		}

		#endregion Write
	}
}
