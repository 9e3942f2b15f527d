/*
 * Draws three rounded 50x40 rectangles side by side, with a 170x40 rounded gradient rectangle over
 * them whose fill opacity Update fades up and down. Only every second Update call steps the
 * opacity, by 0.03, and the direction reverses at 1 or 0.
 */
using System.Collections.Generic;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;
using System.Drawing;


namespace Animation.UILibrary
{
	/// <summary>
	/// Represents a picture that fades in and out of transparency when animated.
	/// </summary>
	public class TransparentAlarm : Picture
	{
		#region Private Data
		private float increment = 0.03f;
		private float opacity = 0;
		private bool skip = false;
		private Belvefen.Drawing.Rectangle rectangle1;
		private Belvefen.Drawing.Rectangle rectangle2;
		private Belvefen.Drawing.Rectangle rectangle3;
		private Belvefen.Drawing.Rectangle fadingShape;
		#endregion
		
		#region Constructors
		/// <summary>
		/// Instantiates a new TransparentAlarm
		/// </summary>
		public TransparentAlarm()
		{
			InitializeComponent();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Called to update the picture.
		/// </summary>
		public void Update()
		{
			if( skip == true)
			{
				skip = false;
				return;
			}
			

			// Makes the next call return early, so opacity moves once per two calls.
			skip = true;
			Fill fill = fadingShape.Fill;
			opacity += increment;
			fill.Opacity = opacity;
			// The flip comes after an overshoot: 34 steps of 0.03 reach about 1.02.
			if( opacity >= 1.0f || opacity <= 0 )
				increment = -increment;
		}
		#endregion

		#region ISupportInitialize Members
		private void InitializeComponent()
		{
			LinearGradientFill linearGradientFill1 = new LinearGradientFill();
			rectangle1 = new Belvefen.Drawing.Rectangle();
			rectangle2 = new Belvefen.Drawing.Rectangle();
			rectangle3 = new Belvefen.Drawing.Rectangle();
			fadingShape = new Belvefen.Drawing.Rectangle();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rectangle1
			// 
			rectangle1.Fill = new SolidFill( Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(232)))), ((int)(((byte)(202))))));
			rectangle1.CornerRadius = 7;
			rectangle1.DrawAction = ShapeDrawAction.Fill;
			rectangle1.Location = new Vector(0f, 0f);
			rectangle1.Size = new Belvefen.Drawing.FSize(50f, 40f);
			// 
			// rectangle2
			// 
			rectangle2.Fill = new SolidFill( Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(248)))), ((int)(((byte)(156))))));
			rectangle2.CornerRadius = 7;
			rectangle2.DrawAction = ShapeDrawAction.Fill;
			rectangle2.Location = new Vector(60f, 0f);
			rectangle2.Size = new Belvefen.Drawing.FSize(50f, 40f);
			// 
			// rectangle3
			// 
			rectangle3.Fill = new SolidFill( Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(174)))), ((int)(((byte)(174))))));
			rectangle3.CornerRadius = 7;
			rectangle3.DrawAction = ShapeDrawAction.Fill;
			rectangle3.Location = new Vector(120f, 0f);
			rectangle3.Size = new Belvefen.Drawing.FSize(50f, 40f);
			// 
			// linearGradientFill1
			// 
			linearGradientFill1.Angle = 90F;
			linearGradientFill1.EndColor = Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(128)))));
			linearGradientFill1.EndOpacity = 0F;
			linearGradientFill1.StartColor = Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
			linearGradientFill1.StartOpacity = 0F;
			// 
			// fadingShape
			// 
			fadingShape.Fill = linearGradientFill1;
			fadingShape.CornerRadius = 7;
			fadingShape.DrawAction = ShapeDrawAction.Fill;
			fadingShape.Location = new Vector(0f, 0f);
			fadingShape.Size = new Belvefen.Drawing.FSize(170f, 40f);
			this.Elements.AddRange(new Element[] {
			rectangle1,
			rectangle2,
			rectangle3,
			fadingShape});
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
	}
}
