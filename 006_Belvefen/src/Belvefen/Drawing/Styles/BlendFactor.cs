using System;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// One point of a gradient's blend curve: at Position along the gradient line (0 to 1) the
	/// colour is Value of the way from StartColor to EndColor.
	/// </summary>
	[Serializable]
	public struct BlendFactor
	{
		private float position;
		private float value;

		/// <summary>
		/// Initializes a new instance of the <see cref="BlendFactor"/> structure.
		/// </summary>
		/// <param name="position">The position along the gradient line, from 0 to 1.</param>
		/// <param name="value">The fraction of the end colour at that position, from 0 to 1.</param>
		public BlendFactor(float position, float value)
		{
			this.position = position;
			this.value = value;
		}

		/// <summary>
		/// Gets or sets the position along the gradient line, from 0 (start) to 1 (end).
		/// </summary>
		public float Position
		{
			get { return position; }
			set { position = value; }
		}

		/// <summary>
		/// Gets or sets the fraction of the end colour at <see cref="Position"/>, from 0 to 1.
		/// </summary>
		public float Value
		{
			get { return value; }
			set { this.value = value; }
		}
	}
}
