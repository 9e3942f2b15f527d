using System;
using System.Collections;
using System.ComponentModel;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Designer for Path. Closed is not serialized itself (it is stored on the last PathPoint), so
	/// designer edits of it are reported as a change of PathPoints.
	/// </summary>
	public class PathDesigner : MultiPointShapeDesigner
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public PathDesigner()
		{
		}

		private Path GetOwnerPath()
		{
			return (Path)Component;
		}

		/// <summary>
		/// Gets or sets whether the last figure of the path is closed.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Closed
		{
			get { return GetOwnerPath().Closed; }
			set
			{
				if (GetOwnerPath().Closed != value)
				{
					RaiseComponentChanging("PathPoints");
					GetOwnerPath().Closed = value;
					RaiseComponentChanged("PathPoints");
				}
			}
		}

		/// <exclude/>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			if (properties == null)
			{
				return;
			}

			// Rebinds Closed to this designer's property so designer edits pass through the
			// change notifications.
			properties["Closed"] = TypeDescriptor.CreateProperty(typeof(PathDesigner), (PropertyDescriptor)properties["Closed"]);
		}
	}
}
