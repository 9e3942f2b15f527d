using System.Drawing;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

namespace Animation.UILibrary
{
    partial class ProgressBar
    {
        private void InitializeComponent()
        {
            Stroke frameStroke = new Stroke(Color.FromArgb(166, 163, 220));
            LinearGradientFill barFill = new LinearGradientFill();

            this.frame = new Belvefen.Drawing.Rectangle();
            this.bar = new Belvefen.Drawing.Rectangle();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // frame
            // 
            this.frame.CornerRadius = 5F;
            this.frame.DrawAction = ShapeDrawAction.Stroke;
            this.frame.Location = new Vector(0F, 0F);
            this.frame.Size = new FSize(240F, 20F);
            frameStroke.Width = 2F;
            this.frame.Stroke = frameStroke;
            // 
            // bar
            // 
            this.bar.CornerRadius = 5F;
            this.bar.DrawAction = ShapeDrawAction.Fill;
            barFill.EndColor = Color.FromArgb(128, 128, 255);
            barFill.StartColor = Color.FromArgb(0, 0, 0);
            this.bar.Fill = barFill;
            this.bar.Location = new Vector(5F, 3F);
            this.bar.Size = new FSize(230F, 14F);
            // 
            // this.Elements
            // 
            this.Elements.AddRange(new Element[] {
            this.frame,
            this.bar});
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        private Belvefen.Drawing.Rectangle frame;
        private Belvefen.Drawing.Rectangle bar;
    }
}
