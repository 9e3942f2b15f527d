using System.Drawing;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

namespace Animation.UILibrary
{
    partial class Morpher
    {
        private void InitializeComponent()
        {
            LinearGradientFill fill = new LinearGradientFill(-0.1F, -0.1F, 1.1F, 1.1F, FillCoordinateType.RelativePercent, GradientType.Center);

            this.morphed = new Polyline();
            this.template1 = new Polyline();
            this.template2 = new Polyline();

            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // morphed
            // 
            this.morphed.Closed = true;
            this.morphed.DrawAction = ShapeDrawAction.Fill;
            fill.Angle = 45F;
            fill.EndColor = Color.FromArgb(0, 192, 0);
            fill.StartColor = Color.FromArgb(255, 255, 255);
            fill.WrapMode = WrapMode.Tile;
            this.morphed.Fill = fill;
            this.morphed.Points.AddRange(new Vector[] {
            new Vector(400F, 300F),
            new Vector(400F, 330F),
            new Vector(400F, 360F),
            new Vector(430F, 360F),
            new Vector(460F, 360F),
            new Vector(460F, 330F),
            new Vector(460F, 300F),
            new Vector(430F, 300F)});
            // 
            // template1
            // 
            this.template1.Closed = true;
            this.template1.Enabled = false;
            this.template1.Points.AddRange(new Vector[] {
            new Vector(400F, 318F),
            new Vector(418F, 300F),
            new Vector(442F, 300F),
            new Vector(460F, 318F),
            new Vector(460F, 342.0001F),
            new Vector(442F, 360F),
            new Vector(418F, 360F),
            new Vector(400F, 342.0001F)});
            this.template1.Visible = false;
            // 
            // template2
            // 
            this.template2.Closed = true;
            this.template2.Enabled = false;
            this.template2.Points.AddRange(new Vector[] {
            new Vector(500F, 330F),
            new Vector(525F, 325F),
            new Vector(530F, 300F),
            new Vector(535F, 325F),
            new Vector(560F, 330F),
            new Vector(535F, 335F),
            new Vector(530F, 360F),
            new Vector(525F, 335F)});
            this.template2.Visible = false;

            // 
            // this.Elements
            // 
            this.Elements.AddRange(new Element[] {
            this.morphed,
            this.template1,
            this.template2});

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        private Polyline morphed;
        private Polyline template1;
        private Polyline template2;
    }
}
