/*
 * Builds one 80x40 ellipse with a two-color linear gradient fill and a 5-wide gradient stroke.
 * Each Update call adds 3 degrees to the fill's angle, so repeated calls spin the gradient.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

namespace Animation.UILibrary
{
	/// <summary>
	/// Represents a picture that consists of a rotating gradient that makes it
	/// look like it was 3d.
	/// </summary>
	public class RotatingGradient : Belvefen.Drawing.Picture
	{
		#region Private Data
		private Ellipse ellipse;
		#endregion

		/// <summary>
		/// Instantiates a new RotatingGradient.
		/// </summary>
		public RotatingGradient()
		{
			InitializeComponent();
		}

		#region Public Methods
		/// <summary>
		/// Called to update the picture.
		/// </summary>
		public void Update()
		{
			// rotate the gradient
			((LinearGradientFill)ellipse.Fill).Angle += 3;
		}
		#endregion
		
		#region ISupportInitialize Members
		/// <summary>
		/// Update casts the ellipse fill to LinearGradientFill, so the fill assigned here must keep
		/// that type.
		/// </summary>
		private void InitializeComponent()
		{
            LinearGradientFill linearGradientFill1 = new LinearGradientFill(GradientType.Normal);
            LinearGradientFill linearGradientFill2 = new LinearGradientFill();
            Stroke stroke1 = new Stroke(linearGradientFill2);
            this.ellipse = new Ellipse();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // linearGradientFill1
            // 
            linearGradientFill1.Angle = 45F;
            linearGradientFill1.EndColor = Color.FromArgb(((Int32)(((Byte)(128)))), ((Int32)(((Byte)(128)))), ((Int32)(((Byte)(255)))));
            linearGradientFill1.BlendFocus = 0.65F;
            linearGradientFill1.BlendFocusScale = 0.6F;
            linearGradientFill1.StartColor = Color.FromArgb(((Int32)(((Byte)(255)))), ((Int32)(((Byte)(255)))), ((Int32)(((Byte)(255)))));
            linearGradientFill1.WrapMode = WrapMode.Tile;
            // 
            // ellipse
            // 
            this.ellipse.Fill = linearGradientFill1;
            this.ellipse.Location = new Vector(0F, 0F);
            this.ellipse.Size = new Belvefen.Drawing.FSize(80F, 40F);
            // 
            // linearGradientFill2
            // 
            linearGradientFill2.Angle = 45F;
            linearGradientFill2.BlendFactors.AddRange(new BlendFactor[] {
            new BlendFactor(0F, 0F),
            new BlendFactor(0.556F, 0.826F),
            new BlendFactor(0.674F, 0.174F),
            new BlendFactor(1F, 0.742F)});
            linearGradientFill2.EndColor = Color.FromArgb(((Int32)(((Byte)(0)))), ((Int32)(((Byte)(0)))), ((Int32)(((Byte)(128)))));
            linearGradientFill2.StartColor = Color.FromArgb(((Int32)(((Byte)(223)))), ((Int32)(((Byte)(223)))), ((Int32)(((Byte)(255)))));
            linearGradientFill2.WrapMode = WrapMode.Tile;
            stroke1.Width = 5F;
            this.ellipse.Stroke = stroke1;
            this.Elements.AddRange(new Element[] {
            this.ellipse});
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
	}
}
