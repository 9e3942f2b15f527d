using System;
using System.Reflection;
using Belvefen.Drawing;
using Belvefen.Drawing.Serialization;
using Belvefen.Drawing.Styles;

using Path = Belvefen.Drawing.Path;

namespace Belvefen.Serialization
{
	/// <summary>
	/// Manages serialization of VG.Net.
	/// </summary>
	public sealed class SerializationManager
	{
		/// <summary>
		/// Set on the first registration or clear, so every public entry point can call Initialize
		/// cheaply and the built-in handlers are registered exactly once before any lookup.
		/// </summary>
		static bool initialized;

		SerializationManager()
		{
			// static only class
		}

		/// <summary>
		/// Checked before the per-assembly tables when loading by name, so a handler registered
		/// here wins over any assembly's handler with the same simple type name.
		/// </summary>
		static readonly StringDictionary obsoleteHandlers = new StringDictionary(2); // simple type name -> ISerializationHandler
		static readonly ObjectDictionary typeHandlers = new ObjectDictionary(4); // Type -> ISerializationHandler
		/// <summary>
		/// Keyed by the assembly's simple name without version, culture or key, so files written by
		/// any build of an assembly map to the same record.
		/// </summary>
		static readonly StringDictionary handlerAssemblies = new StringDictionary(3); // assembly name -> AssemblyRecord

		/// <summary>
		/// Registers or replaces a serialization handler for the specified type.
		/// </summary>
		/// <param name="type">The type for which to save and load.</param>
		/// <param name="handler">The handler with which to save and load instances of the specified type.</param>
		public static void RegisterHandler(Type type, ISerializationHandler handler)
		{
			Check.ArgumentNotNull(type, "type");
			Check.ArgumentNotNull(handler, "handler");
			// Only reference types are keyed here; struct data is written inline by the Writer's
			// overloads instead of through a handler.
			Check.Argument(type.IsClass, "type", "Only class Types can be registered. Value type data are read or written using static methods.");

			Initialize();

			// Two indexes of the same handler: by Type for writing, and by assembly name plus
			// simple type name for reading, where no Type may be loadable.
			typeHandlers[type] = handler;

			AssemblyRecord ah = GetAssemblyHandlers(type.Assembly);
			string name = GetTypeName(type);
			ah.Handlers[name] = handler;
		}

		/// <summary>
		/// Registers a serialization handler for the specified type name,
		/// which is the partial-typed version of the AssemblyQualifiedName.
		/// </summary>
		/// <remarks>
		/// This method is used to register a handler for an obsolete type name
		/// that was serialized with an earlier version of the program,
		/// but is no longer needed to be associated with (inheriting from) any type.
		/// </remarks>
		/// <param name="simpleTypeName">The "Namespace.ContainingClass.ClassName" of the obsolete type name or fully-qualified name.</param>
		/// <param name="handler">The handler with which to save and load instances of the specified type name.</param>
		public static void RegisterObsoleteHandler(string simpleTypeName, ISerializationHandler handler)
		{
			Check.ArgumentNotNull(simpleTypeName, "simpleTypeName");
			Check.ArgumentNotNull(handler, "handler");

			Initialize();

			obsoleteHandlers[simpleTypeName] = handler;
		}

		static void Initialize()
		{
			if (initialized)
				return;

			// ClearRegistrations sets the flag before it calls RegisterHandler, which calls
			// Initialize again; without that order the two would recurse.
			ClearRegistrations();
		}

		/// <summary>
		/// Clears all registrations and re-registers internal registrations.
		/// </summary>
		public static void ClearRegistrations()
		{
			if (!initialized)
				initialized = true;

			obsoleteHandlers.Clear();
			typeHandlers.Clear();
			handlerAssemblies.Clear();
			// The drawing assembly's file version must be set after the tables are cleared, or the
			// clear would drop it.
			SetFileVersion(typeof(Picture).Assembly, 2);

			RegisterHandler(typeof(object[]), new ObjectArraySerializationHandler());
			RegisterHandler(typeof(ArrowCap), new ArrowCapSerializer());
			RegisterHandler(typeof(HatchFill), new HatchFillSerializer());
			RegisterHandler(typeof(ImageFill), new ImageFillSerializer());
			RegisterHandler(typeof(LinearGradientFill), new LinearGradientFillSerializer());
			RegisterHandler(typeof(PathGradientFill), new PathGradientFillSerializer());
			RegisterHandler(typeof(RenderAppearance), new RenderAppearanceSerializationHandler());
			RegisterHandler(typeof(SolidFill), new SolidFillSerializationHandler());
			RegisterHandler(typeof(Stroke), new StrokeSerializationHandler());
			RegisterHandler(typeof(TextAppearance), new TextAppearanceSerializationHandler());
			RegisterHandler(typeof(Style), new StyleSerializationHandler());

			RegisterHandler(typeof(Arc), new ArcSerializationHandler());
			RegisterHandler(typeof(Pie), new PieSerializationHandler());
			RegisterHandler(typeof(Ellipse), new EllipseSerializationHandler());
			RegisterHandler(typeof(Rectangle), new RectangleSerializationHandler());
			RegisterHandler(typeof(ImageData), new ImageDataSerializationHandler());
			RegisterHandler(typeof(Image), new ImageElementSerializationHandler());
			RegisterHandler(typeof(Path), new PathSerializationHandler());
			RegisterHandler(typeof(PointText), new PointTextSerializationHandler());
			RegisterHandler(typeof(Polyline), new PolylineSerializationHandler());
			RegisterHandler(typeof(Spline), new SplineSerializationHandler());
			RegisterHandler(typeof(Group), new GroupSerializationHandler());

			RegisterHandler(typeof(Picture), new PictureSerializationHandler());
			RegisterHandler(typeof(Theme), new ThemeSerializationHandler());

			// Both GDI+ image kinds share one handler type, but each gets its own instance.
			RegisterHandler(typeof(System.Drawing.Bitmap), new ImageSerializationHandler());
			RegisterHandler(typeof(System.Drawing.Imaging.Metafile), new ImageSerializationHandler());
		}

		/// <summary>
		/// Finds the ISerializationHandler for the specified type.
		/// </summary>
		/// <param name="type">The type for which to find the ISerializationHandler.</param>
		/// <returns>The found ISerializationHandler, or null if none was found.</returns>
		public static ISerializationHandler FindHandler(Type type)
		{
			Check.ArgumentNotNull(type, "type");

			Initialize();

			return (ISerializationHandler)typeHandlers[type];
		}

		/// <summary>
		/// Gets whether the specified value has an associated ISerializationHandler.
		/// </summary>
		public static bool ContainsHandler(object value)
		{
			if (value == null)
				return false;
			// A subclass of a registered type does not match, because the lookup is by exact Type.
			return FindHandler(value.GetType()) != null;
		}

		internal static ISerializationHandler FindHandlerByName(string assemblyName, string typeName)
		{
			SerializationManager.Initialize();
			// Start by checking in the given obsoletes list.
			ISerializationHandler handler = (ISerializationHandler)obsoleteHandlers[typeName];
			if (handler != null)
				return handler;

			AssemblyRecord ah = (AssemblyRecord)handlerAssemblies[assemblyName];
			if (ah == null)
				return null;

			return (ISerializationHandler)ah.Handlers[typeName];
		}

		/// <summary>
		/// Sets the serialized file version of the specified assembly.
		/// </summary>
		[CLSCompliant(false)]
		public static void SetFileVersion(Assembly assembly, uint version)
		{
			Initialize();
			GetAssemblyHandlers(assembly).Version = version;
		}

		/// <summary>
		/// Gets the serialized file version of the specified assembly.
		/// </summary>
		[CLSCompliant(false)]
		public static uint GetFileVersion(Assembly assembly)
		{
			Check.ArgumentNotNull(assembly, "assembly");

			Initialize();

			string key = GetAssemblyName(assembly);

			AssemblyRecord ah = (AssemblyRecord)handlerAssemblies[key];
			// Zero means no record exists for the assembly, so nothing was registered or versioned
			// for it.
			if (ah == null)
				return 0;

			return ah.Version;
		}

		internal static uint GetFileVersionByName(string assemblyName)
		{
			Initialize();

			AssemblyRecord ah = (AssemblyRecord)handlerAssemblies[assemblyName];
			if (ah == null)
				return 0;

			return ah.Version;
		}

		/// <summary>
		/// Creates the record on first use, so setting a version or registering a handler never
		/// fails for an unknown assembly.
		/// </summary>
		static AssemblyRecord GetAssemblyHandlers(Assembly assembly)
		{
			string name = GetAssemblyName(assembly);
			AssemblyRecord ah = (AssemblyRecord)handlerAssemblies[name];
			if (ah == null)
			{
				ah = new AssemblyRecord();
				handlerAssemblies[name] = ah;
			}
			return ah;
		}

		internal static string GetAssemblyName(Assembly assembly)
		{
			return assembly.GetName().Name;
		}

		internal static string GetTypeName(Type type)
		{
			string typeName = type.AssemblyQualifiedName;
			// Keeps the text before the first comma of the qualified name, such as
			// "Belvefen.Drawing.Arc" from "Belvefen.Drawing.Arc, VG.Net, Version=...". Generic types
			// carry commas inside their brackets and would be cut short.
			return typeName.Substring(0, typeName.IndexOf(','));
		}

		// Nested Types

		sealed class AssemblyRecord
		{
			public uint Version;
			/// <summary>
			/// Simple type name -> ISerializationHandler
			/// </summary>
			public readonly StringDictionary Handlers;
			public AssemblyRecord()
			{
				Handlers = new StringDictionary(4);
			}
		}
	}
}
