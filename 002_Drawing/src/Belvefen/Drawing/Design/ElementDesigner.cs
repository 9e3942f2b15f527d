/*
 * Designer for Element that stands between the property grid and serializer and the element
 * itself. PreFilterProperties swaps Name, Enabled, Visible and TransformationReference for this
 * designer's own properties and adds a hidden RawTransformationReference. Enabled and Visible keep
 * the designed value in fields, while the live element may be forced on when the root designer's
 * DisabledArePickable or InvisibleAreDisplayed option is set. Setters and SetRelativeBounds_
 * report edits through the RaiseComponentChanging and RaiseComponentChanged helpers. Those helpers
 * do nothing unless the designer host is inside a transaction, so callers open one first or work
 * inside one already open.
 */
using Belvefen.Drawing;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Designer for the Element class.  It provides programmatic
	/// transformation mechanisms.  Also it is the base class
	/// for other specialized designers.
	/// </summary>
	public class ElementDesigner : ComponentDesigner
	{
		#region Fields
		/// <summary>
		/// These hold the designed values that the property grid shows and the serializer writes.
		/// The live element can differ from them when the root designer forces elements enabled or
		/// visible.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool elementEnabled, elementVisible;
		
		/// <summary>
		/// Built on the first Verbs get and then cached. The root's save-bitmap verb is added only
		/// if a root designer exists at that moment.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DesignerVerbCollection verbs;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IComponentChangeService service;
		#endregion

		#region Factory Methods

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ElementDesigner()
		{
			// These match the DefaultValue(true) attributes on Enabled and Visible, so an element
			// left untouched is not serialized.
			elementEnabled = true;
			elementVisible = true;
		}

		#endregion

		#region Static Helpers

		/// <summary>
		/// Walks up the chain of parent Groups and stops at the first parent that is not a Group.
		/// It returns None as soon as an ancestor has a non-identity transformation that is
		/// rotated, scaled or sheared and whose reference type is not Translate. Otherwise it
		/// returns All, as it also does for a null element.
		/// </summary>
		internal static AdornerKind GetEditCapabilities(Element element)
		{
			AdornerKind flags = AdornerKind.All;

			if (element == null)
			{
				return flags;
			}

			for (Group g = element.Parent as Group; g != null; g = g.Parent as Group)
			{
			Transformation transformation = g.Transformation;
			TransformationReference reference = g.TransformationReference;
			
				// For example, an ancestor rotated about a Center reference yields None. An
				// ancestor whose reference type is Translate is skipped, however it is
				// transformed.
				if (!transformation.IsIdentity && reference.Type != TransformationReferenceType.Translate)
				{
					if (transformation.IsRotated || transformation.IsScaled || transformation.IsSheared)
					{
						return AdornerKind.None;
					}
				}
			}

			return flags;
		}

		#endregion

		#region IDesigner Overrides

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Initialize(IComponent component)
		{
			base.Initialize (component);

			SetAndListenToComponentChangeService(GetService(typeof(IComponentChangeService)) as IComponentChangeService);
			Element element = (Element)component;
			// The designed values are captured before the root options below may overwrite the
			// live flags.
			elementVisible = element.Visible;
			elementEnabled = element.Enabled;

			RootDesigner root = RootDesigner;

			if (root != null)
			{
				if (root.DisabledArePickable)
				{
					element.Enabled = true;
				}

				if (root.InvisibleAreDisplayed)
				{
					element.Visible = true;
				}
			}
		}

		#endregion

		#region ComponentChangeService

		/// <summary>
		/// Gets the component change service.
		/// </summary>
		protected IComponentChangeService ComponentChangeService => service;

        private void SetAndListenToComponentChangeService(IComponentChangeService value) => service = value;

        #endregion

        #region Common Services

        #region DesignerHost

        /// <summary>
        /// Gets the designer host.
        /// </summary>
        protected IDesignerHost DesignerHost => GetService(typeof(IDesignerHost)) as IDesignerHost;

        #endregion

        #region SelectionService

        /// <summary>
        /// Gets the selection service.
        /// </summary>
        protected ISelectionService SelectionService => GetService(typeof(ISelectionService)) as ISelectionService;

        #endregion

        #endregion

        #region Element Properties Access

        /// <summary>
        /// The cast throws if the designed component is not an Element. Every element property here
        /// goes through it.
        /// </summary>
        internal Element GetElement()
        {
            return (Element)Component;
        }
        #endregion

        #region Designer Verbs

        /// <exclude/>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                if (verbs == null)
                {
                    verbs = new DesignerVerbCollection();
                    RootDesigner r = RootDesigner;
                    if (r != null)
                    {
                        verbs.Add(r.saveBitmapVerb);
                    }
                }
                return verbs;
            }
        }

        #endregion

        #region Designer Services
        /// <summary>
        /// Helper property to fetch the root picture of the document.
        /// </summary>	
        protected Picture RootPicture => DesignerHost.RootComponent as Picture;


		/// <summary>
		/// Helper property to fetch the root designer.
		/// </summary>	
		protected RootDesigner RootDesigner => DesignerHost?.GetDesigner(DesignerHost?.RootComponent) as RootDesigner;

		#endregion

		#region Element Properties

		/// <summary>
		/// Gets or sets the Name of the element.
		/// </summary>
		public string Name
		{
			get
			{
				return GetElement().Name;
			}
			set
			{
				GetElement().Name = value;
			}
		}
		/// <summary>
		/// Name is serialized only when a root designer exists, its SerializeNames is true and the
		/// name is non-empty.
		/// </summary>
		private bool ShouldSerializeName()
		{
			RootDesigner d = RootDesigner;
			return d != null && d.SerializeNames && !String.IsNullOrEmpty(Name);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the element can respond to user interaction.
		/// </summary>
		[DefaultValue(true)]
		public bool Enabled
		{
			get
			{
				// This returns the stored designed value, which may differ from
				// GetElement().Enabled.
				return elementEnabled;
			}
			set
			{
				// The field is stored first, so the designed value follows the request even when
				// the live element is left unchanged.
				elementEnabled = value;
				
                if (GetElement().Enabled == value)
				{
					return;
				}
				
                RootDesigner d = RootDesigner;
				
                // Disabling while DisabledArePickable is set leaves the live element enabled so it
                // can still be picked. Only the designed value changes, and ResetEnabled later
                // copies it across.
                if (!value && d != null && d.DisabledArePickable)
				{
					return;
				}
				
                GetElement().Enabled = value;
			}
		}

		/// <summary>
		/// Copies the stored designed value onto the live element, undoing any override made by the
		/// root designer's options.
		/// </summary>
		internal void ResetEnabled()
		{
			GetElement().Enabled = elementEnabled;
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the element is displayed.
		/// </summary>
		[DefaultValue(true)]
		public bool Visible
		{
			get
            {
                return elementVisible; 
            }
			set
			{
                elementVisible = value;
				
                if (GetElement().Visible == value)
				{
					return;
				}

				RootDesigner d = RootDesigner;
				
                // This mirrors Enabled: hiding while InvisibleAreDisplayed is set keeps the
                // element drawn and records only the designed value.
                if (!value && d != null && d.InvisibleAreDisplayed)
				{
					return;
				}
				
                GetElement().Visible = value;
			}
		}

		internal void ResetVisible()
		{
			GetElement().Visible = elementVisible;
		}
		
		/// <summary>
		/// Gets or sets the base point of the element in the coordinate system of its parent Group.
		/// </summary>
		public virtual Vector Location
		{
			get
			{
                return GetElement().Location;
			}
			set
			{
                var element = GetElement();

                // An equal value raises no change events.
                if (element.Location != value)
				{
                    // The old value is captured between Changing and the assignment so that
                    // Changed can report both old and new values.
                    RaiseComponentChanging("Location");
					Vector old = element.Location;
					element.Location = value;
					RaiseComponentChanged("Location", old, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the TransformationReference used to calculate the Translation Transformation.
		/// </summary>
		public TransformationReference TransformationReference
		{
			get
			{
				return GetElement().TransformationReference;
			}
			set
			{
				// While loading, the incoming reference is assigned as is, with no type
				// conversion, no location change and no events.
				if (DesignerHost.Loading)
				{
					GetElement().TransformationReference = value;
					return;
				}

				if (value == GetElement().TransformationReference)
				{
					return;
				}

				// A value of another type is replaced by the element's equivalent reference of
				// that type. Only the type of the incoming value is kept.
				if (value.Type != GetElement().TransformationReference.Type)
				{
					value = GetElement().GetEquivalentTransformationReference(value.Type);
				}

				// Inside an open transaction the change is applied directly and no events are
				// raised here.
				if (DesignerHost.InTransaction)
				{
					GetElement().ChangeTransformationReferenceAndLocation(value);
				}
				else
				{
					// Outside a transaction one is opened. This lets the Raise helpers, which only
					// act inside a transaction, fire, and groups the edit into a single unit.
					using (DesignerTransaction dT = CreateTransaction("Change TransformationReference"))
					{
						RaiseComponentChanging("TransformationReference");
						GetElement().ChangeTransformationReferenceAndLocation(value);
						RaiseComponentChanged("TransformationReference");
						dT.Commit();
					}
				}
			}
		}

		/// <summary>
		/// Every reference except one of type Unknown is written.
		/// </summary>
		private bool ShouldSerializeTransformationReference()
		{
			return GetElement().TransformationReference.Type != TransformationReferenceType.Unknown;
		}

		/// <summary>
		/// Unlike ResetRawTransformationReference, this goes through
		/// ChangeTransformationReferenceAndLocation, so the location is adjusted together with the
		/// reference.
		/// </summary>
		internal void ResetTransformationReference()
		{
			GetElement().ChangeTransformationReferenceAndLocation(TransformationReference.Center);
		}

		/// <summary>
		/// Gets or sets the TransformationReference used to calculate the Translation Transformation
		/// without changing the transformation to produce the same projection.
		/// </summary>
		public TransformationReference RawTransformationReference
		{
			get
			{
				return GetElement().TransformationReference;
			}
			// The reference is written straight to the element, with no location adjustment, no
			// type conversion and no events.
			set
			{
				GetElement().TransformationReference = value;
			}
		}
		private bool ShouldSerializeRawTransformationReference()
		{
			// Returning false keeps the code serializer from writing this property by default.
			return false;
		}
		internal void ResetRawTransformationReference()
		{
			GetElement().TransformationReference = TransformationReference.Center;
		}

		#endregion

		#region Element Methods

		/// <summary>
		/// These bounds are taken relative to the root picture, in the same frame
		/// SetRelativeBounds_ uses.
		/// </summary>
		internal virtual FRectangle GetRelativeBounds2()
		{
			return GetElement().GetRelativeBounds(RootPicture);
		}

		/// <summary>
		/// Snapshots size, transformation, reference and location, raises one component-wide
		/// Changing, applies the bounds and then raises Changed only for each property that
		/// differs. Equal bounds cause no work.
		/// </summary>
		internal virtual void SetRelativeBounds_(FRectangle value)
		{
			FRectangle oldBounds = GetElement().GetRelativeBounds(RootPicture);
			
			if (value == oldBounds) 
			{
				return;
			}
			
			Vector oldLocation = GetElement().Location;
			FSize oldSize = GetElement().Size;
			Transformation oldTransformation = GetElement().Transformation;
			TransformationReference oldReference = GetElement().TransformationReference;

			// This uses a whole-component notification because several properties may change at
			// once.
			RaiseComponentChanging();
			GetElement().SetRelativeBounds(value, RootPicture);

			if (oldSize != GetElement().Size)
			{
				RaiseComponentChanged("Size");
			}
			if (oldTransformation.Scaling != GetElement().Scaling)
			{
				RaiseComponentChanged("Scaling");
			}
			if (oldTransformation.Shearing != GetElement().Shearing)
			{
				RaiseComponentChanged("Shearing");
			}
			if (oldTransformation.Rotation != GetElement().Rotation)
			{
				RaiseComponentChanged("Rotation");
			}
			// When the old reference was of type Translate and the transformation changed, the
			// translation delta is mapped through the inverse matrix and subtracted from the
			// reference point. For example, with an identity matrix and translation grown by (10,
			// 0), the new absolute reference is the old location minus (10, 0).
			if (oldReference.Type == TransformationReferenceType.Translate && oldTransformation != GetElement().Transformation)
			{
				FMatrix matrix = GetElement().Matrix;
				matrix = matrix.Inverse;
				Vector diff = matrix.TransformVector(GetElement().Translation - oldTransformation.Translation);
				TransformationReference refer = TransformationReference.CreateAbsolute(oldReference.Location - diff);
				if (refer != oldReference)
				{
					GetElement().ChangeTransformationReferenceAndLocation(refer);
					RaiseComponentChanged("RawTransformationReference");
				}
			}
			if (oldLocation != GetElement().Location)
			{
				RaiseComponentChanged("Location");
			}
			if (oldTransformation.Translation != GetElement().Translation)
			{
				RaiseComponentChanged("Translation");
			}
		}

		/// <summary>
		/// Hands off to the element with its parent and raises no change events itself.
		/// </summary>
		internal virtual void SetRelativeLocation_(Vector value)
		{
			GetElement().ChangeRelativeLocation(value, GetElement().Parent);
		}

		#endregion

		#region Customized Property Associations

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void PreFilterProperties(System.Collections.IDictionary properties)
		{
			// The null check comes before the base call here.
			if (properties == null)
			{
				return;
			}

			base.PreFilterProperties(properties);

			Type t = typeof(ElementDesigner);
			// Each listed property is rebuilt on this designer's type, so edits and serialization
			// run through the setters above.
			string[] names = new string[]{
					"Name", 
					"Enabled",
					"Visible",
                    "TransformationReference",
			};

			foreach (string name in names)
			{
				properties[name] = TypeDescriptor.CreateProperty(t, (PropertyDescriptor)properties[name]);
			}

			// Added as a non-browsable property that is still visible to serialization.
			// SetRelativeBounds_ reports changes to it under this name.
			properties["RawTransformationReference"] = TypeDescriptor.CreateProperty(typeof(ElementDesigner), "RawTransformationReference", typeof(TransformationReference), 
					DesignerSerializationVisibilityAttribute.Visible,
					BrowsableAttribute.No);
		}

		#endregion

		#region Commonly Used Operations

		/// <summary>
		/// Creates a new transaction.
		/// </summary>
		protected DesignerTransaction CreateTransaction(string description)
		{
			return DesignerHost.CreateTransaction(description);
		}
		/// <summary>
		/// Raises the ComponentChanging event.
		/// </summary>
		protected void RaiseComponentChanging()
		{
			RaiseComponentChanging(GetElement());
		}
		/// <summary>
		/// Raises the ComponentChanging event.
		/// </summary>
		protected void RaiseComponentChanging(string propertyName)
		{
			RaiseComponentChanging(GetElement(), propertyName);
		}
		/// <summary>
		/// Raises the ComponentChanging event.
		/// </summary>
		protected void RaiseComponentChanging(IComponent component, string propertyName)
		{
			// All Raise helpers are no-ops outside a transaction. A name missing from the
			// component yields a null descriptor from the collection indexer.
			if (DesignerHost.InTransaction)
			{
				ComponentChangeService.OnComponentChanging(component, TypeDescriptor.GetProperties(component)[propertyName]);
			}
		}
		/// <summary>
		/// Raises the ComponentChanging event.
		/// </summary>
		protected void RaiseComponentChanging(IComponent component)
		{
			if (DesignerHost.InTransaction)
			{
				ComponentChangeService.OnComponentChanging(component, null);
			}
		}
		/// <summary>
		/// Raises the ComponentChanged event.
		/// </summary>
		protected void RaiseComponentChanged(string propertyName)
		{
			RaiseComponentChanged(GetElement(), propertyName);
		}
		/// <summary>
		/// Raises the ComponentChanged event.
		/// </summary>
		protected void RaiseComponentChanged(IComponent component, string propertyName)
		{
			if (DesignerHost.InTransaction)
			{
				// The old and new values are passed as null, so listeners learn only which member
				// changed.
				ComponentChangeService.OnComponentChanged(component, TypeDescriptor.GetProperties(component)[propertyName], null, null);
			}
		}
		/// <summary>
		/// Raises the ComponentChanged event.
		/// </summary>
		protected void RaiseComponentChanged(IComponent component)
		{
			if (DesignerHost.InTransaction)
			{
				ComponentChangeService.OnComponentChanged(component, null, null, null);
			}
		}
		/// <summary>
		/// Raises the ComponentChanged event.
		/// </summary>
		protected void RaiseComponentChanged(string propertyName, object oldValue, object newValue)
		{
			if (DesignerHost.InTransaction)
			{
				// This uses the designer's Component directly and carries the old and new values,
				// unlike the other overloads.
				ComponentChangeService.OnComponentChanged(Component, TypeDescriptor.GetProperties(Component)[propertyName], oldValue, newValue);
			}
		}
		#endregion
	}
}
