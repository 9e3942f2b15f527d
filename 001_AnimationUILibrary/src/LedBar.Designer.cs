using System.Drawing;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

namespace Animation.UILibrary
{
    partial class LedBar
    {
        private void InitializeComponent()
        {
            LinearGradientFill gradientFill = new LinearGradientFill();

            this.bar = new Belvefen.Drawing.Rectangle();
            this.led1 = new Ellipse();
            this.led2 = new Ellipse();
            this.led3 = new Ellipse();
            this.led4 = new Ellipse();

            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // bar
            // 
            this.bar.CornerRadius = 20F;
            this.bar.DrawAction = ShapeDrawAction.Fill;
            this.bar.Location = new Vector(0F, 0F);
            this.bar.Size = new FSize(80F, 20F);
            this.bar.Style = "Bar";
            // 
            // led1
            // 
            this.led1.DrawAction = ShapeDrawAction.Fill;
            this.led1.Location = new Vector(7F, 4F);
            this.led1.Size = new FSize(12F, 12F);
            this.led1.Style = "Ok";
            // 
            // led2
            // 
            this.led2.DrawAction = ShapeDrawAction.Fill;
            this.led2.Location = new Vector(25F, 4F);
            this.led2.Size = new FSize(12F, 12F);
            this.led2.Style = "Ok";
            // 
            // led3
            // 
            this.led3.DrawAction = ShapeDrawAction.Fill;
            this.led3.Location = new Vector(43F, 4F);
            this.led3.Size = new FSize(12F, 12F);
            this.led3.Style = "Ok";
            // 
            // led4
            // 
            this.led4.DrawAction = ShapeDrawAction.Fill;
            this.led4.Location = new Vector(61F, 4F);
            this.led4.Size = new FSize(12F, 12F);
            this.led4.Style = "Ok";
            // 
            // this.Elements
            // 
            this.Elements.AddRange(new Element[] {
            this.bar,
            this.led1,
            this.led2,
            this.led3,
            this.led4});
            // 
            // this.Styles
            // 
            gradientFill.Angle = 90F;
            gradientFill.StartColor = Color.FromArgb(128, 128, 255);
            this.Styles.Add(new Style("Bar", null, gradientFill, null, null));

            this.Styles.Add(new Style("Ok", null, new SolidFill(Color.FromArgb(50, 205, 50)), null, null));
            this.Styles.Add(new Style("Alarm", null, new SolidFill(Color.FromArgb(255, 0, 0)), null, null));

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
