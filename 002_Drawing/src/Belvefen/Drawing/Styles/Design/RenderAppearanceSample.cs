/*
 * Sample picture drawn with an outlined triangle, circle and square, plus three overlapping
 * translucent red, green and blue rectangles. The constructor builds all of it once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Belvefen.Drawing;

namespace Belvefen.Drawing.Styles.Design
{
	public class RenderAppearanceSample : Picture
	{
		public RenderAppearanceSample()
		{
			this.InitializeComponent();
		}


		#region Designer Generated Code

		private Polyline polyline1;
		private Ellipse ellipse1;
		private Rectangle rectangle1;
		private Rectangle rectangle2;
		private Rectangle rectangle3;
		private Rectangle rectangle4;

		private void InitializeComponent()
		{
			// Initializations
			this.polyline1 = new Polyline();
			this.ellipse1 = new Ellipse();
			this.rectangle1 = new Rectangle();
			this.rectangle2 = new Rectangle();
			this.rectangle3 = new Rectangle();
			this.rectangle4 = new Rectangle();
			((ISupportInitialize)this).BeginInit();
			this.polyline1.Closed = true;
			this.polyline1.DrawAction = ShapeDrawAction.Edge;
			this.polyline1.Points.AddRange(new Vector[] {
				new Vector(32.0f, 0.0f),
				new Vector(0.0f, 64.0f),
				new Vector(64.0f, 64.0f)});
			this.ellipse1.DrawAction = ShapeDrawAction.Edge;
			this.ellipse1.Location = new Vector(64.0f, 0.0f);
			this.ellipse1.Size = new FSize(64.0f, 64.0f);
			this.rectangle1.DrawAction = ShapeDrawAction.Edge;
			this.rectangle1.Location = new Vector(136.0f, 0.0f);
			this.rectangle1.Size = new FSize(64.0f, 64.0f);
			this.rectangle2.DrawAction = ShapeDrawAction.Fill;
			this.rectangle2.Fill = new SolidFill(Color.FromArgb(64, 255, 0, 0));
			this.rectangle2.Location = new Vector(208.0f, 0.0f);
			this.rectangle2.Size = new FSize(48.0f, 40.0f);
			this.rectangle3.DrawAction = ShapeDrawAction.Fill;
			this.rectangle3.Fill = new SolidFill(Color.FromArgb(64, 0, 255, 0));
			this.rectangle3.Location = new Vector(220.0f, 12.0f);
			this.rectangle3.Size = new FSize(48.0f, 40.0f);
			this.rectangle4.DrawAction = ShapeDrawAction.Fill;
			this.rectangle4.Fill = new SolidFill(Color.FromArgb(64, 0, 0, 255));
			this.rectangle4.Location = new Vector(232.0f, 24.0f);
			this.rectangle4.Size = new FSize(48.0f, 40.0f);
			// CreateShapes
			this.Elements.AddRange(new Element[] {
			this.polyline1,
			this.ellipse1,
			this.rectangle1,
			this.rectangle2,
			this.rectangle3,
			this.rectangle4});
			((ISupportInitialize)this).EndInit();
		}

		#endregion
	}
}
