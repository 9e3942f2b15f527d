using System;

namespace Belvefen.Drawing
{
	/// <summary>
	/// Specifies where the reference point of an element's transformation lies.
	/// </summary>
	/// <remarks>
	/// The values are stored as one byte when a picture is saved, so they must not change.
	/// </remarks>
	public enum TransformationReferenceType
	{
		/// <summary>The center of the bounds. This is the default.</summary>
		Center = 0,
		/// <summary>The upper-left corner of the bounds.</summary>
		LeftTop = 1,
		/// <summary>The middle of the top edge.</summary>
		CenterTop = 2,
		/// <summary>The upper-right corner of the bounds.</summary>
		RightTop = 3,
		/// <summary>The middle of the left edge.</summary>
		LeftCenter = 4,
		/// <summary>The middle of the right edge.</summary>
		RightCenter = 5,
		/// <summary>The lower-left corner of the bounds.</summary>
		LeftBottom = 6,
		/// <summary>The middle of the bottom edge.</summary>
		CenterBottom = 7,
		/// <summary>The lower-right corner of the bounds.</summary>
		RightBottom = 8,
		/// <summary>A fixed point in parent coordinates, given by Location.</summary>
		Absolute = 9,
		/// <summary>A point given by Location as fractions of the bounds' width and height.</summary>
		Relative = 10,
		/// <summary>A fixed point, given by Location, that the designer keeps in place when only
		/// the translation changes.</summary>
		Translate = 11,
		/// <summary>A fixed point, given by Location, measured in the coordinates of the owning
		/// picture.</summary>
		OwnerPicture = 12,
		/// <summary>No reference type is known.</summary>
		Unknown = 13,
	}
}
