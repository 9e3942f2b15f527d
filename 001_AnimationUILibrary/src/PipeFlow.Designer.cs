using System.Drawing;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

namespace Animation.UILibrary
{
    partial class PipeFlow
    {
        private void InitializeComponent()
        {
            Stroke flowStroke = new Stroke(Color.FromArgb(192, 192, 255));
            LinearGradientFill tankFill = new LinearGradientFill(GradientType.Ellipse);
            LinearGradientFill pipeFill = new LinearGradientFill(GradientType.Ellipse);

            this.leftTank = new Belvefen.Drawing.Rectangle();
            this.rightTank = new Belvefen.Drawing.Rectangle();
            this.flow = new Polyline();
            this.pipe = new Belvefen.Drawing.Rectangle();
            this.tanks = new Group();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // leftTank
            // 
            this.leftTank.CornerRadius = 4F;
            this.leftTank.DrawAction = ShapeDrawAction.Fill;
            this.leftTank.Location = new Vector(0F, 0F);
            this.leftTank.Size = new FSize(40F, 50F);
            // 
            // rightTank
            // 
            this.rightTank.CornerRadius = 4F;
            this.rightTank.DrawAction = ShapeDrawAction.Fill;
            this.rightTank.Location = new Vector(280F, 0F);
            this.rightTank.Size = new FSize(40F, 50F);
            // 
            // flow
            // 
            this.flow.DrawAction = ShapeDrawAction.Stroke;
            this.flow.Points.AddRange(new Vector[] {
            new Vector(300F, 25F),
            new Vector(20F, 25F)});
            flowStroke.DashCap = DashCap.Round;
            flowStroke.DashStyle = DashStyle.Dot;
            flowStroke.Width = 16F;
            this.flow.Stroke = flowStroke;
            // 
            // pipe
            // 
            this.pipe.DrawAction = ShapeDrawAction.Fill;
            this.pipe.Location = new Vector(40F, 15F);
            this.pipe.Size = new FSize(240F, 20F);
            this.pipe.Style = "Pipe";
            // 
            // tanks.Elements
            // 
            this.tanks.Elements.AddRange(new Element[] {
            this.leftTank,
            this.rightTank});
            this.tanks.Style = "Tank";
            // 
            // this.Elements
            // 
            this.Elements.AddRange(new Element[] {
            this.flow,
            this.pipe,
            this.tanks});
            // 
            // this.Styles
            // 
            tankFill.EndColor = Color.FromArgb(255, 255, 255);
            tankFill.BlendFocus = 0.33f;
            tankFill.StartColor = Color.FromArgb(0, 0, 128);
            tankFill.WrapMode = WrapMode.Tile;
            this.Styles.Add(new Style("Tank", null, tankFill, null, null));

            pipeFill.Angle = 90f;
            pipeFill.EndColor = Color.FromArgb(0, 255, 255, 255);
            pipeFill.EndOpacity = 0f;
            pipeFill.BlendFocus = 0.33f;
            pipeFill.StartColor = Color.FromArgb(0, 0, 128);
            pipeFill.WrapMode = WrapMode.Tile;
            this.Styles.Add(new Style("Pipe", null, pipeFill, null, null));

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        private Belvefen.Drawing.Rectangle leftTank;
        private Belvefen.Drawing.Rectangle rightTank;
        private Polyline flow;
        private Belvefen.Drawing.Rectangle pipe;
        private Group tanks;
    }
}
