using System;
using System.Drawing;
using Belvefen.Drawing.Styles;

namespace Belvefen.Drawing
{
	/// <summary>
	/// A leaf element that can measure and paint its own fill, edge or text, so that appearance
	/// samples and text fitting use the element's real geometry.
	/// </summary>
	internal interface ElementSource
	{
		/// <summary>
		/// Draws the parts selected by boundsMethod into bounds on the Graphics, fitting them to
		/// bounds, and returns the drawn area in device units.
		/// </summary>
		FRectangle GetShapeMeasuredBounds(TextFlags boundsMethod, Graphics g, FRectangle bounds, Picture docRoot, bool includeTransformations, out ScalingTranslation transform);

		/// <summary>
		/// Returns the bounds, in the element's coordinates, of the parts selected by boundsMethod.
		/// </summary>
		FRectangle GetShapeMeasuredTextBounds(DrawContext ctx, TextFlags boundsMethod, string text);

		/// <summary>
		/// Paints the parts selected by boundsMethod with the context.
		/// </summary>
		void ShapeClipAndPaint(DrawContext context, TextFlags boundsMethod, string text, FRectangle renderBounds);
	}
}
