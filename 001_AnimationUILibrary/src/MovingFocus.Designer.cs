using System.Drawing;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

namespace Animation.UILibrary
{
    partial class MovingFocus
    {
        private void InitializeComponent()
        {
            LinearGradientFill innerFill = new LinearGradientFill(GradientType.Ellipse);
            LinearGradientFill outerFill = new LinearGradientFill(0, 0, 0.5f, 0.5f, FillCoordinateType.RelativePercent, GradientType.Ellipse);
            Stroke stroke = new Stroke(outerFill);

            this.bar = new Belvefen.Drawing.Rectangle();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // bar
            // 
            this.bar.CornerRadius = 20F;
            innerFill.EndColor = Color.FromArgb(192, 255, 192);
            innerFill.StartColor = Color.FromArgb(0, 128, 0);
            innerFill.WrapMode = WrapMode.Tile;
            this.bar.Fill = innerFill;
            this.bar.Location = new Vector(80F, 100F);
            this.bar.Size = new FSize(200F, 20F);
            outerFill.Angle = 45F;
            outerFill.EndColor = Color.FromArgb(0, 128, 0);
            outerFill.BlendFocusScale = 0.66F;
            outerFill.StartColor = Color.FromArgb(192, 255, 192);
            outerFill.WrapMode = WrapMode.Tile;
            stroke.Width = 4F;
            this.bar.Stroke = stroke;
            // 
            // this.Elements
            // 
            this.Elements.AddRange(new Element[] {
            this.bar});

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        private Belvefen.Drawing.Rectangle bar;
    }
}
