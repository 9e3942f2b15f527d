/*
 * Designer for Rectangle that exposes a design-time Rounded property wrapping the component's own,
 * raising change notifications under the member name CornerRadii. PreFilterProperties swaps in a
 * descriptor bound to the designer, so grid edits run through this setter.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace Belvefen.Drawing.Design
{
	public class RectangleDesigner : ElementDesigner
	{
        public RectangleDesigner(): base()
		{
		}
	
		private Rectangle control()
		{
			return (Rectangle)Component;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Rounded {
			get { return control().Rounded; }
			set {
				// Setting the same value raises no notifications.
				if(control().Rounded != value) {
					RaiseComponentChanging("CornerRadii");
					control().Rounded = value;
					RaiseComponentChanged("CornerRadii");
				}
			}
		}

		protected override void PreFilterProperties(IDictionary properties) 
		{
			base.PreFilterProperties(properties);
			if(properties == null)
				return;
	
			Type t = typeof(RectangleDesigner);
			// The new descriptor keeps the attributes of the existing one.
			properties["Rounded"] = TypeDescriptor.CreateProperty(t, (PropertyDescriptor)properties["Rounded"]);
		}

	}
}
