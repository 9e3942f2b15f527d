using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Diagnostics;

namespace Belvefen.Drawing.Design
{
	/// <exclude/>
	public class CanvasDesigner : ControlDesigner
	{
		#region Fields

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IToolboxService toolboxService;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IDesignerHost designerHost;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime dropPictureTime = DateTime.MinValue;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Picture sourcePicture;

		#endregion

		#region Factory Methods

		/// <summary>
		/// Default constructor.
		/// </summary>
		public CanvasDesigner()
		{
		}

		/// <summary>
		/// Null when the designed component is not a Canvas; every caller below checks for that.
		/// </summary>
		private Canvas GetOwnerCanvas()
		{
			return Component as Canvas;
		}

		#endregion

		#region ControlDesigner Overrides

		/// <exclude/>
		public override void Initialize(IComponent component)
		{			
			base.Initialize(component);

			// Both services are read once here. Drag handling and toolbox item creation depend on
			// them later.
			toolboxService = (IToolboxService)GetService(typeof(IToolboxService)); 
			designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
            var rootComponent = designerHost.RootComponent;
			// The drop hooks are attached only when the root component is a ContainerControl.
			// Otherwise toolbox pictures reach the canvas only through CreateToolboxPicture.
			if (rootComponent is System.Windows.Forms.ContainerControl)
			{
				(rootComponent as System.Windows.Forms.ContainerControl).DragDrop += new DragEventHandler(RootComponent_DragDrop);
				(GetService(typeof(IComponentChangeService)) as IComponentChangeService).ComponentAdded += new ComponentEventHandler(ComponentAdded);
			}
		}

		private void ComponentAdded(object sender, ComponentEventArgs e)
		{
            var c = e.Component as Picture;
            // Adds during designer load, and adds of anything that is not a Picture, clear the
            // pending state so a later drop does not assign a stale picture.
            if (c == null || designerHost.Loading)
            {
                dropPictureTime = DateTime.MinValue;
                sourcePicture = null;
            }
            else
            {
                sourcePicture = c;
                dropPictureTime = DateTime.Now;
            }
		}

		private void RootComponent_DragDrop(object sender, DragEventArgs e)
		{
			// A drop is ignored when nothing is pending, when there is no canvas, or when the
			// pending picture is already the canvas's picture.
			if (sourcePicture == null		   ||	
				GetOwnerCanvas() == null	   ||
				sourcePicture == GetOwnerCanvas().Picture)
			{
				sourcePicture = null;
				return;
			}

			//Make sure the drop was a result of a drag from an external control (Toolbox)
			//and not a move of an existing control.
			//By Observation: When we drag with a Picture button, the drop event is serviced within
			//milliseconds.  A move event gets serviced after the Picture designer has finished with the move, 
			//which tends to be over a second.

			if ((DateTime.Now - dropPictureTime).TotalMilliseconds > 300)
			{
				sourcePicture = null;
				return;
			}

			// DragEventArgs carries screen coordinates, so they are mapped to canvas client space
			// before the hit test.
			System.Drawing.Point cp  = GetOwnerCanvas().PointToClient(new System.Drawing.Point(e.X, e.Y));

			if (GetOwnerCanvas().ClientRectangle.Contains(cp))
			{
				// The value is set through the property descriptor so the designer-level Picture
				// setter runs, not the canvas property directly.
				TypeDescriptor.GetProperties(GetOwnerCanvas())["Picture"].SetValue(GetOwnerCanvas(), sourcePicture);
			}

			// The pending picture is cleared on every path, so one added picture drives at most
			// one drop.
			sourcePicture = null;
		}
		
		/// <exclude/>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);

			if (properties == null)
			{
				return;
			}

			Type type = typeof(CanvasDesigner);
            string[] names = new string[] { "Picture" };
			foreach (string name in names)
			{
				// Replaces the canvas's Picture descriptor with one on this designer. Grid edits
				// and descriptor sets then go through the setter below.
				properties[name] = TypeDescriptor.CreateProperty(type, (PropertyDescriptor)properties[name]);
			}
		}

		#endregion

		#region Properties

		// The Picture property of the canvas is replaced by a property
		// on this designer so we can detect when a new picture has been set.

		/// <summary>
		/// Gets or sets the picture to be displayed by the canvas.
		/// </summary>
		public Picture Picture
		{
			get
			{
                var c = GetOwnerCanvas();
				return c == null ? null : c.Picture;
			}
			set
			{
                var c = GetOwnerCanvas();
                // Without a canvas, the value is ignored.
                if (c == null)
                {
                    return;
                }

                //The following section hands the canvas's current picture to the display surface
                //of the new picture before the picture gets changed.

				if (value != null && value.Control != c) 
				{
					IDisplaySurface d = value.Control as IDisplaySurface;
					if (d != null) 
					{
						d.Picture = c.Picture;
					}
				}

                c.Picture = value;
			}
		}

		#endregion

		#region ControlDesigner Mouse Drag Overrides
		// We override the mouse begin, move, and end so we can detect when
		// a Picture or Canvas toolbox item is selected. We calculate
		// a rectangle for these events.

		/// <exclude/>
		protected override bool EnableDragRect
		{
			// The rubber-band rectangle is shown only while a picture toolbox item is selected.
			get { return GetSelectedToolboxItem() != null; }
		}
		
		/// <exclude/>
		protected override void OnMouseDragBegin(int x, int y)
		{
			// The base drag is skipped while a picture tool is active, so the drag sizes a new
			// picture rather than moving the canvas.
			if (GetSelectedToolboxItem() == null)
			{
				base.OnMouseDragBegin(x, y);
			}
		}
		
		/// <exclude/>
		protected override void OnMouseDragMove(int x, int y)
		{
			if (GetSelectedToolboxItem() == null)
			{
				base.OnMouseDragMove(x, y);
			}
		}

		/// <exclude/>
		protected override void OnMouseDragEnd(bool cancel)
		{
			PictureToolboxItem pictureToolboxItem = GetSelectedToolboxItem();
			
			if (cancel || pictureToolboxItem == null)
			{
				base.OnMouseDragEnd(cancel);
			}
			else
			{
				// The drag ended with a picture tool selected and was not cancelled, so a picture
				// is created instead of finishing a base drag.
				CreateToolboxPicture(pictureToolboxItem);
			}
		}
		#endregion

		#region Helper Methods
		
		private PictureToolboxItem GetSelectedToolboxItem()
		{
			if (toolboxService == null)
			{
				return null;
			}
			
			ToolboxItem toolboxItem = toolboxService.GetSelectedToolboxItem(designerHost);
			PictureToolboxItem pictureToolboxItem = toolboxItem as PictureToolboxItem;
				
			// When the selected item is not a PictureToolboxItem, it is looked up again from its
			// type. Returns null when there is no service, no selection, or the type does not
			// resolve.
			if (toolboxItem != null && pictureToolboxItem == null)
			{
				Type toolType = toolboxItem.GetType(designerHost);

				if (toolType != null)
				{
					toolboxItem = ToolboxService.GetToolboxItem(toolType);
					pictureToolboxItem = toolboxItem as PictureToolboxItem;
				}
			}
		
			return pictureToolboxItem;
		}
		
		private void CreateToolboxPicture(PictureToolboxItem tool)
		{
			try
			{
				ISelectionService selSvc = GetService(typeof(ISelectionService)) as ISelectionService;
				string description = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Create {0}", RootDesigner.GetShortTypeName(tool.TypeName));
				// Creation and assignment share one transaction, so they undo as a single step. A
				// transaction disposed without Commit is cancelled.
				using (DesignerTransaction dT = designerHost.CreateTransaction(description))
				{
					IComponent[] components = tool.CreateComponents(designerHost);

					if (components == null || components.Length == 0)
					{
						dT.Cancel();
						return;
					}

					selSvc.SetSelectedComponents(components);
					// Tells the toolbox the tool was consumed, so it can reset its selection.
					toolboxService.SelectedToolboxItemUsed();

					// Only the first created component is assigned to the canvas, and only if it
					// is a Picture.
					if (components[0] is Picture clonedPicture)
                    {
                        TypeDescriptor.GetProperties(GetOwnerCanvas())["Picture"].SetValue(GetOwnerCanvas(), clonedPicture);
                    }

                    dT.Commit();
				}
			}
			catch (Exception e)
			{
                // Exceptions are reported to the user instead of propagating into the designer.
                DisplayError(e);
			}
		}
		
		#endregion
	}
}
