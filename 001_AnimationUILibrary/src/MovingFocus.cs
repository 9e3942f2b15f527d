using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

namespace Animation.UILibrary
{
    /// <summary>A gradient that moves back and forth across its bounds.</summary>
    public partial class MovingFocus : Picture
    {
        /// <summary>Intialize a new MovingFocus.</summary>
        public MovingFocus()
        {
            InitializeComponent();
        }

        /// <summary>Updates the graphic by one time step.</summary>
        public void Update()
        {
            LinearGradientFill fill = (LinearGradientFill) this.bar.Fill;
            // The fill is changed in place; this assumes the designer set a LinearGradientFill on
            // the bar.
            fill.BlendFocus += this.delta;

            // The focus swings between about 0.1 and 0.9, 32 steps of 0.025 each way.
            if (fill.BlendFocus >= 0.9f)
                this.delta = -this.delta;
            else if (fill.BlendFocus <= 0.1f)
                this.delta = -this.delta;
        }

        private float delta = 0.025F;
    }
}
