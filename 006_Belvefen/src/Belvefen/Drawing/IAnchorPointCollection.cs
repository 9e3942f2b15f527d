using System;
using System.Collections;
using Belvefen.Collections;

namespace Belvefen.Drawing
{
	/// <summary>
	/// The anchor points of a multi-point geometry, as the designer edits them: one point per
	/// vertex or segment end, without control points.
	/// </summary>
	public interface IAnchorPointCollection : ICollection
	{
		/// <summary>
		/// Gets or sets the anchor point at the specified index.
		/// </summary>
		Vector this[int index] { get; set; }

		/// <summary>
		/// Gets or sets the first anchor point.
		/// </summary>
		Vector First { get; set; }

		/// <summary>
		/// Gets or sets the last anchor point.
		/// </summary>
		Vector Last { get; set; }

		/// <summary>
		/// Appends an anchor point and returns its index.
		/// </summary>
		int Add(Vector point);

		/// <summary>
		/// Inserts an anchor point at the specified index.
		/// </summary>
		void Insert(int index, Vector point);

		/// <summary>
		/// Removes the anchor point at the specified index.
		/// </summary>
		void RemoveAt(int index);

		/// <summary>
		/// Replaces every anchor point with the result of the operation applied to it.
		/// </summary>
		void Apply(VectorOperation operation);

		/// <summary>
		/// Returns the index nearest to selectedIndex that can be selected.
		/// </summary>
		int CorrectedSelection(int selectedIndex);

		/// <summary>
		/// Moves all points by the offset.
		/// </summary>
		void Translate(Vector offset);

		/// <summary>
		/// Scales and moves all points.
		/// </summary>
		void Scale(ScalingTranslation scalingTranslation);

		/// <summary>
		/// Transforms all points by the matrix.
		/// </summary>
		void Transform(FMatrix matrix);
	}
}
