using System.Drawing;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

namespace Animation.UILibrary
{
    partial class Meter
    {
        private void InitializeComponent()
        {
            Stroke backgroundStroke = new Stroke(Color.FromArgb(191, 192, 219));
            LinearGradientFill backgroundFill = new LinearGradientFill();
            LinearGradientFill coverFill = new LinearGradientFill();
            Stroke arrowStroke = new Stroke(Color.FromArgb(130, 0, 0, 192));
            ArrowCap arrowCap = new ArrowCap(3.3F, 3.6F);
            Stroke tickStroke = new Stroke(Color.FromArgb(192, 192, 192));

            this.background = new Belvefen.Drawing.Rectangle();
            this.arrow = new Belvefen.Drawing.Polyline();
            this.cover = new Pie();
            this.ticks = new Belvefen.Drawing.Path();

            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            
            // 
            // background
            // 
            this.background.CornerRadius = 5F;
            this.background.Location = new Vector(0F, 0F);
            this.background.Size = new FSize(70F, 65F);
            this.background.Style = "Background";
            // 
            // arrow
            // 
            this.arrow.DrawAction = ShapeDrawAction.Stroke;
            this.arrow.Enabled = false;
            this.arrow.Points.AddRange(new Vector[] {
            new Vector(35F, 60F),
            new Vector(10F, 35F)});
            this.arrow.Style = "Arrow";
            this.arrow.TransformationReference = Belvefen.Drawing.TransformationReference.CreateAbsolute(35F, 60F);
            // 
            // cover
            // 
            this.cover.DrawAction = ShapeDrawAction.Fill;
            this.cover.Location = new Vector(25F, 55F);
            this.cover.Size = new FSize(21F, 21.75F);
            this.cover.Style = "Cover";
            this.cover.SweepAngle = 180F;
            // 
            // ticks
            // 
            this.ticks.DrawAction = ShapeDrawAction.Stroke;
            this.ticks.PathPoints.AddRange(new PathPoint[] {
            new PathPoint(0F, 25F, PointType.Line),
            new PathPoint(10F, 35F),
            new PathPoint(35F, 16.97917F, PointType.Line),
            new PathPoint(35.11464F, 5F),
            new PathPoint(60F, 35F, PointType.Line),
            new PathPoint(70F, 25F)});
            this.ticks.Style = "Tick";
            // 
            // this.Elements
            // 
            this.Elements.AddRange(new Element[] {
            this.background,
            this.arrow,
            this.cover,
            this.ticks});
            // 
            // this.Styles
            // 
            backgroundStroke.Width = 2F;
            backgroundFill.Angle = 90F;
            backgroundFill.BlendFactors.AddRange(new BlendFactor[] {
                new BlendFactor(0F, 0F),
                new BlendFactor(0.551F, 0.25F),
                new BlendFactor(1F, 1F)});
            backgroundFill.EndColor = Color.FromArgb(192, 192, 255);
            this.Styles.Add(new Style("Background", backgroundStroke, backgroundFill, null, null));

            coverFill.Angle = 45F;
            coverFill.BlendFactors.AddRange(new BlendFactor[] {
                new BlendFactor(0F, 0F),
                new BlendFactor(0.59F, 0.236F),
                new BlendFactor(1F, 1F)});
            coverFill.EndColor = Color.FromArgb(134, 138, 208);
            this.Styles.Add(new Style("Cover", null, coverFill, null, null));

            arrowCap.MiddleInset = 0.6F;
            arrowStroke.CustomEndCap = arrowCap;
            arrowStroke.EndCap = LineCap.Custom;
            arrowStroke.Width = 3F;
            this.Styles.Add(new Style("Arrow", arrowStroke, null, null, null));

            tickStroke.Width = 2F;
            this.Styles.Add(new Style("Tick", tickStroke, null, null, null));

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        private Belvefen.Drawing.Rectangle background;
        private Belvefen.Drawing.Polyline arrow;
        private Pie cover;
        private Belvefen.Drawing.Path ticks;
    }
}
