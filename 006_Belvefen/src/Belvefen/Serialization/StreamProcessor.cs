using System;
using System.Threading;

namespace Belvefen.Serialization
{
	/// <summary>
	/// Streams VG.Net serialization data.
	/// </summary>
	public abstract class StreamProcessor : IDisposable
	{
		/// <summary>
		/// Gets the string at the start of VG.Net files: "VG.net".
		/// </summary>
		public const string FileIdentifier = "VG.net";

		SerializationEventHandler eventHandler;
		SerializationEventArgs args;
		SerializationTraceMode traceMode;

		internal StreamProcessor(SerializationTraceMode traceMode)
		{
			this.traceMode = traceMode;
			// One args object is reused for every lookup, so a processor must not run lookups from
			// more than one thread at a time.
			this.args = new SerializationEventArgs((Type)null);
		}

		/// <summary>
		/// <i>Occurs whenever the serializer cannot find an <see cref="ISerializationHandler"/>
		/// for a particular type that is required to write or read data.</i> (Event)
		/// </summary>
		public event SerializationEventHandler FindSerializationHandler
		{
			add
			{
				// A lock-free add: it retries if another thread changed the delegate between the
				// read and the compare-exchange.
				SerializationEventHandler oldHandler = eventHandler, currentHandler;
				do
				{
					currentHandler = oldHandler;
					SerializationEventHandler newHandler = (SerializationEventHandler)System.Delegate.Combine(currentHandler, value);
					oldHandler = Interlocked.CompareExchange(ref eventHandler, newHandler, currentHandler);
				}
				while ((object)oldHandler != (object)currentHandler);
			}
			remove
			{
				SerializationEventHandler oldHandler = eventHandler, currentHandler;
				do
				{
					currentHandler = oldHandler;
					SerializationEventHandler newHandler = (SerializationEventHandler)System.Delegate.Remove(currentHandler, value);
					oldHandler = Interlocked.CompareExchange(ref eventHandler, newHandler, currentHandler);
				}
				while ((object)oldHandler != (object)currentHandler);
			}
		}

		/// <summary>
		/// Releases all resources used by this <see cref="StreamProcessor"/>: clears the FindSerializationHandler event.
		/// </summary>
		public virtual void Dispose()
		{
			eventHandler = null;
		}

		/// <summary>
		/// Gets or sets a <see cref="SerializationTraceMode"/> value indicating whether to
		/// produce debug trace output for all of the .NET Trace listeners.
		/// </summary>
		public SerializationTraceMode TraceMode
		{
			get { return traceMode; }
			set { traceMode = value; }
		}

		internal ISerializationHandler FindHandlerForType(Type type)
		{
			// Setting the type clears the handler of the previous lookup.
			args.SetType(type);
			OnFindSerializationHandler(args);
			return args.SerializationHandler;
		}

		internal ISerializationHandler FindHandlerByName(string assemblyName, string typeName)
		{
			args.SetSimpleTypeName(assemblyName, typeName);
			OnFindSerializationHandler(args);
			return args.SerializationHandler;
		}

		/// <summary>
		/// Fires the <see cref="FindSerializationHandler"/> event with the specified arguments.
		/// </summary>
		protected virtual void OnFindSerializationHandler(SerializationEventArgs e)
		{
			// Raises the event only if there are any registered event handlers.
			if (eventHandler != null)
				eventHandler(this, e);
		}
	}
}
