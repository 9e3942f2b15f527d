using System;
using System.Drawing;
using Belvefen.Serialization;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// One colour stop of a multiple-colour gradient: the colour found at Position along the
	/// gradient line (0 to 1). The colour's alpha is kept.
	/// </summary>
	[Serializable]
	public struct GradientColor
	{
		private float position;
		private Color color;

		/// <summary>
		/// Initializes a new instance of the <see cref="GradientColor"/> structure.
		/// </summary>
		/// <param name="position">The position along the gradient line, from 0 to 1.</param>
		/// <param name="color">The colour at that position.</param>
		public GradientColor(float position, Color color)
		{
			this.position = position;
			this.color = color;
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
		/// Gets or sets the colour at <see cref="Position"/>.
		/// </summary>
		public Color Color
		{
			get { return color; }
			set { color = value; }
		}

		/// <summary>
		/// Writes the position, then the colour as four bytes A, R, G, B, so the alpha survives.
		/// <see cref="Deserialize"/> reads them in the same order.
		/// </summary>
		internal void Serialize(Writer writer)
		{
			writer.Write(position);
			writer.Write(color.A);
			writer.Write(color.R);
			writer.Write(color.G);
			writer.Write(color.B);
		}

		/// <summary>
		/// Reads a gradient colour written by <see cref="Serialize"/>.
		/// </summary>
		internal static GradientColor Deserialize(Reader reader)
		{
			float position = reader.ReadSingle();
			int alpha = reader.ReadByte();
			int red = reader.ReadByte();
			int green = reader.ReadByte();
			int blue = reader.ReadByte();
			return new GradientColor(position, Color.FromArgb(alpha, red, green, blue));
		}
	}
}
