using System.Collections.Generic;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Animation.UILibrary
{
	/// <summary>
	/// Represents a picture that consists of a shape that is scaled up and down
	/// to simulate the petals opening and closing.
	/// </summary>
	public class ScalingPicture : Picture
	{
		#region Private Data
		/// <summary>
		/// Each update moves the scale by this much; from 1 down to 0.25 takes 50 updates, then 50
		/// back up.
		/// </summary>
		private const float scaleDelta = 0.015f;
		private float scale = 1.0f;
		/// <summary>
		/// Starts false so the first update shrinks from full size.
		/// </summary>
		bool scaleUp = false;
		private Spline spline1;
		#endregion

		#region Constructors
		/// <summary>
		/// Instantiates a new ScalingPicture.
		/// </summary>
		public ScalingPicture()
		{
			InitializeComponent();
		}
		#endregion

		#region Public Members
		/// <summary>
		/// Called to update the picture.
		/// </summary>
		public void Update()
		{
			if( scaleUp )
			{
				scale += scaleDelta;
				if( scale >= 1 )
					scaleUp = false;
			}
			else
			{
				scale -= scaleDelta;
				if( scale <= .25 )
					scaleUp = true;
			}

			// Scaling is rebuilt from the current factor each update, so the picture never drifts
			// from the tracked value.
			this.Scaling = new Scaling( scale );
		}
		#endregion
		
		#region ISupportInitialize Members
	
		private void InitializeComponent()
		{
			this.spline1 = new Spline();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// spline1
			// 
			this.spline1.Closed = true;
			this.spline1.DrawAction = ShapeDrawAction.Fill;
			this.spline1.Fill = new SolidFill( Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(0)))), ((int)(((byte)(0))))));
			this.spline1.Points.AddRange( new Vector[] { new Vector(56.326f, 57.614f), new Vector(137.653f, 98.842f), new Vector(162.332f, 60.947f), new Vector(74.399f, 98.842f), new Vector(82.687f, 54.000f), new Vector(175.607f, 74.842f)} );
			this.Elements.AddRange(new Element[] {
													 this.spline1} );
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
	}
}
