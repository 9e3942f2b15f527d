using System;

namespace Belvefen.Serialization
{
	/// <summary>
	/// Provides the type for which a <see cref="StreamProcessor"/> needs an <see cref="ISerializationHandler"/>,
	/// and takes the handler that a subscriber supplies.
	/// </summary>
	public class SerializationEventArgs : EventArgs
	{
		Type type;
		string assemblyName;
		string typeName;
		ISerializationHandler handler;

		/// <summary>
		/// Initializes a new instance of the <see cref="SerializationEventArgs"/> class for the specified type.
		/// </summary>
		public SerializationEventArgs(Type type)
		{
			SetType(type);
		}

		/// <summary>
		/// Gets the type to be written, or null when a stream is read and only the names are known.
		/// </summary>
		public Type Type
		{
			get { return type; }
		}

		/// <summary>
		/// Gets the simple name of the assembly that holds the type.
		/// </summary>
		public string AssemblyName
		{
			get { return assemblyName; }
		}

		/// <summary>
		/// Gets the "Namespace.ClassName" name of the type.
		/// </summary>
		public string TypeName
		{
			get { return typeName; }
		}

		/// <summary>
		/// Gets or sets the handler with which to save and load the type.
		/// </summary>
		public ISerializationHandler SerializationHandler
		{
			get { return handler; }
			set { handler = value; }
		}

		internal void SetType(Type type)
		{
			this.type = type;
			this.handler = null;
			if (type == null)
			{
				assemblyName = null;
				typeName = null;
			}
			else
			{
				assemblyName = SerializationManager.GetAssemblyName(type.Assembly);
				typeName = SerializationManager.GetTypeName(type);
			}
		}

		internal void SetSimpleTypeName(string assemblyName, string typeName)
		{
			this.type = null;
			this.handler = null;
			this.assemblyName = assemblyName;
			this.typeName = typeName;
		}
	}
}
