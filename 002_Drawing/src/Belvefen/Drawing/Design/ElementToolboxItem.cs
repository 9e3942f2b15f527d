using System;
using System.Runtime.Serialization;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Diagnostics;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Element specific Toolbox item.
	/// </summary>
	[Serializable()]
	public class ElementToolboxItem : ToolboxItem
	{
		#region Factory Methods
		
		/// <summary>
		/// Constructs a toolbox item from deserialized data.
		/// </summary>
		protected ElementToolboxItem(SerializationInfo info, StreamingContext context) : base()
		{
			Deserialize(info, context);
		}
		
		/// <summary>
		/// Constructs a toolbox item.
		/// </summary>
		protected ElementToolboxItem() : base()
		{
		}

		/// <summary>
		/// Constructs a toolbox item.
		/// </summary>
		public ElementToolboxItem(Type type) : this(type, (type == null) ? "" : type.Name)
		{
		}

		/// <summary>
		/// Constructs a toolbox item.
		/// </summary>
		public ElementToolboxItem(Type type, string displayName) : base(type)
		{
			DisplayName = displayName;
		}

		#endregion

		#region ToolboxItem Overrides

		/// <summary>
		/// Defines serialization for this toolbox item.
		/// </summary>
		protected override void Serialize(SerializationInfo info, StreamingContext context)
		{
			base.Serialize(info, context);
			
			if (info == null)
			{
				return;
			}

			// "closed" and "rounded" differ from the field names. Deserialize must read the same
			// keys, or items serialized earlier fail to load.
			info.AddValue("filled", filled);
			info.AddValue("multiPoint", multiPoint);
			info.AddValue("closed", pathClosed);
			info.AddValue("rounded", pathRounded);
		}

		/// <summary>
		/// Defines deserialization for this toolbox item.
		/// </summary>
		protected override void Deserialize(SerializationInfo info, StreamingContext context)
		{
			base.Deserialize(info, context);
			
			if (info == null)
			{
				return;
			}

			filled = info.GetBoolean("filled");
			multiPoint = info.GetBoolean("multiPoint");
			pathClosed = info.GetBoolean("closed");
			pathRounded = info.GetBoolean("rounded");
		}		
		#endregion

		#region Element Creation Parameters
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool filled = true;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool multiPoint;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool pathClosed;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool pathRounded;
		/// <summary>
		/// Gets or sets if the resulting graphical element can be filled.
		/// </summary>
		public bool Filled
        {
            get
            {
                return filled;
            }

            set
            {
                filled = value;
            }
        }
		/// <summary>
		/// Gets or sets if the resulting graphical element can be have multiple primary points.
		/// </summary>
		public bool MultiPoint
        {
            get
            {
                return multiPoint;
            }

            set
            {
                multiPoint = value;
            }
        }
		/// <summary>
		/// Gets or sets the inital value of the Closed property, if appropriate.
		/// </summary>
		public bool Closed
        {
            get
            {
                return pathClosed;
            }

            set
            {
                pathClosed = value;
            }
        }
		/// <summary>
		/// Gets or sets the inital value of the Rounded property, if appropriate.
		/// </summary>
		public bool Rounded
        {
            get
            {
                return pathRounded;
            }

            set
            {
                pathRounded = value;
            }
        }
		#endregion

		#region Element Creation
		/// <summary>
		/// Creates an unsite element described by this toolbox item.
		/// </summary>
		/// <param name="host">The designer host.</param>
		/// <returns>A new Element.</returns>
		protected internal virtual Element CreateUnsitedElement(IDesignerHost host)
		{
			// Passing true for the last argument asks the host to add a reference to the type's
			// assembly.
			Type type = GetType(host, AssemblyName, TypeName, true);
			
			if (type != null)
			{
				// Needs a public parameterless constructor. A type that is not an Element yields
				// null, and the result is not sited in any container.
				return Activator.CreateInstance(type) as Element;
			}

			return null;
		}
		#endregion
	}
}
