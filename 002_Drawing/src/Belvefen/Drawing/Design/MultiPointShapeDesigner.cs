using System;
using System.ComponentModel.Design;
using System.Diagnostics;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Designer for MultiPointShape: applies a pending transformation to the points and reverses
	/// the point order, as verbs and for the layout commands.
	/// </summary>
	public class MultiPointShapeDesigner : ElementDesigner
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DesignerVerbCollection verbs;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public MultiPointShapeDesigner()
		{
		}

		private MultiPointShape GetOwnerShape()
		{
			return (MultiPointShape)Component;
		}

		/// <summary>
		/// The name of the serialized property that holds the shape's points.
		/// </summary>
		private string PointsPropertyName
		{
			get { return GetOwnerShape() is Path ? "PathPoints" : "Points"; }
		}

		/// <exclude/>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				// Built once, like the base verbs: the save verb comes first when a root designer
				// exists at the first access.
				if (verbs == null)
				{
					verbs = new DesignerVerbCollection();
					verbs.AddRange(base.Verbs);
					verbs.Add(new DesignerVerb("Apply Transformation", ApplyTransformation));
					verbs.Add(new DesignerVerb("Reverse Points", ArrowReverse));
				}
				return verbs;
			}
		}

		#region Command State

		/// <summary>
		/// Points can be edited when the shape has any and no ancestor group's transformation
		/// keeps them from being edited in place.
		/// </summary>
		internal static bool CanEditPoints(MultiPointShape shape)
		{
			return shape != null && shape.AnchorPoints.Count > 0 && GetEditCapabilities(shape) != AdornerKind.None;
		}

		/// <summary>
		/// True for a Path with segments, the only shape whose geometry is made of segments.
		/// </summary>
		internal static bool HasSegments(MultiPointShape shape)
		{
			Path path = shape as Path;
			return path != null && path.Segments.Count > 0;
		}

		#endregion

		#region Commands

		/// <summary>
		/// Moves any pending transformation into the points, in a transaction of its own (nested
		/// when the caller has one open). An untransformed shape is left alone.
		/// </summary>
		internal void ApplyTransformation(object sender, EventArgs e)
		{
			MultiPointShape shape = GetOwnerShape();
			// The snapshot is taken before applying, so its flags show which properties changed
			// once the transformation becomes identity.
			Transformation transform = shape.Transformation;
			if (transform.IsIdentity)
			{
				return;
			}

			using (DesignerTransaction dT = CreateTransaction("Apply Transformation"))
			{
				RaiseComponentChanging();
				shape.ApplyTransformation();
				RaiseComponentChanged(PointsPropertyName);

				if (transform.IsRotated)
				{
					RaiseComponentChanged("Rotation");
				}
				if (transform.IsScaled)
				{
					RaiseComponentChanged("Scaling");
				}
				if (transform.IsSheared)
				{
					RaiseComponentChanged("Shearing");
				}
				if (transform.IsTranslated)
				{
					RaiseComponentChanged("Translation");
				}
				dT.Commit();
			}
		}

		/// <summary>
		/// Reverses the point order in a transaction of its own, so arrows at the ends of the
		/// shape point the other way.
		/// </summary>
		internal void ArrowReverse(object sender, EventArgs e)
		{
			using (DesignerTransaction dT = CreateTransaction("Reverse Points"))
			{
				ReverseSegmentsInPosition(sender, e);
				dT.Commit();
			}
		}

		/// <summary>
		/// Reverses the point order within the caller's transaction. The geometry stays in
		/// position; only its direction changes. A Path keeps its curves and closed figures.
		/// </summary>
		internal void ReverseSegmentsInPosition(object sender, EventArgs e)
		{
			MultiPointShape shape = GetOwnerShape();
			if (shape.AnchorPoints.Count < 2)
			{
				return;
			}

			string propertyName = PointsPropertyName;
			RaiseComponentChanging(propertyName);
			Path path = shape as Path;
			if (path != null)
			{
				path.PathPoints.Reverse();
			}
			else
			{
				PointCollection points = ((SimpleMultiPointShape)shape).Points;
				Vector[] reversed = points.ToArray();
				Array.Reverse(reversed);
				points.Clear();
				points.AddRange(reversed);
			}
			RaiseComponentChanged(propertyName);
		}

		#endregion
	}
}
