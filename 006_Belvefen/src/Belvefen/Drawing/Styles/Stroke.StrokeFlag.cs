using System;

namespace Belvefen.Drawing.Styles
{
	public sealed partial class Stroke
	{
		/// <summary>
		/// One bit per packed property of a Stroke, marking it as explicitly set. The flags are
		/// kept in bits 19..27 of the packed data, so the values use nine bits.
		/// </summary>
		[Flags]
		private enum StrokeFlag : uint
		{
			Width = 1 << 0,
			TransformWidth = 1 << 1,
			Alignment = 1 << 2,
			DashStyle = 1 << 3,
			DashOffset = 1 << 4,
			StartCap = 1 << 5,
			EndCap = 1 << 6,
			DashCap = 1 << 7,
			LineJoin = 1 << 8,
		}
	}
}
