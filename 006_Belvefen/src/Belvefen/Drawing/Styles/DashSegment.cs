using System;

namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// One dash of a custom dash pattern and the space after it, both in multiples of the stroke
	/// width.
	/// </summary>
	[Serializable]
	public struct DashSegment
	{
		private float dash;
		private float space;

		/// <summary>
		/// Initializes a new instance of the <see cref="DashSegment"/> structure.
		/// </summary>
		/// <param name="dash">The length of the dash.</param>
		/// <param name="space">The length of the space after the dash.</param>
		public DashSegment(float dash, float space)
		{
			this.dash = dash;
			this.space = space;
		}

		/// <summary>
		/// Gets or sets the length of the dash.
		/// </summary>
		public float Dash
		{
			get { return dash; }
			set { dash = value; }
		}

		/// <summary>
		/// Gets or sets the length of the space after the dash.
		/// </summary>
		public float Space
		{
			get { return space; }
			set { space = value; }
		}
	}
}
