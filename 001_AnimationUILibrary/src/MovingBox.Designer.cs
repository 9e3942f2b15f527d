using System.Drawing;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

namespace Animation.UILibrary
{
    partial class MovingBox
    {
        private void InitializeComponent()
        {
            Stroke frameStroke = new Stroke(Color.FromArgb(204, 204, 234));
            Stroke boxStroke = new Stroke(Color.FromArgb(192, 192, 255));

            this.frame = new Belvefen.Drawing.Rectangle();
            this.box = new Belvefen.Drawing.Rectangle();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // frame
            // 
            this.frame.CornerRadius = 5F;
            this.frame.DrawAction = ShapeDrawAction.Stroke;
            this.frame.Location = new Vector(0F, 0F);
            this.frame.Size = new FSize(200F, 60F);
            frameStroke.Width = 2F;
            this.frame.Stroke = frameStroke;
            // 
            // box
            // 
            this.box.CornerRadius = 5F;
            this.box.Enabled = false;
            this.box.Fill = new SolidFill(Color.FromArgb(125, 125, 221));
            this.box.Location = new Vector(10F, 10F);
            this.box.Size = new FSize(20F, 20F);
            boxStroke.Width = 2F;
            this.box.Stroke = boxStroke;
            // 
            // this.Elements
            // 
            this.Elements.AddRange(new Element[] {
            this.frame,
            this.box});

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        private Belvefen.Drawing.Rectangle frame;
        private Belvefen.Drawing.Rectangle box;
    }
}
