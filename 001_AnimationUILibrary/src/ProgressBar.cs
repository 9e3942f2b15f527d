using Belvefen.Drawing;

namespace Animation.UILibrary
{
    /// <summary>A progress indicator.</summary>
    public partial class ProgressBar : Picture
    {
        /// <summary>Intialize a new ProgressBar.</summary>
        public ProgressBar()
        {
            InitializeComponent();

            // The width set by the designer (230) is read before the bar is shrunk to 1.
            this.maxWidth = this.bar.Width;
            this.bar.Width = 1;
        }

        /// <summary>Updates the graphic by one time step.</summary>
        public void Update()
        {
            this.bar.Width += 1;

            // Wraps back to 1 after about 229 calls, so the bar is never drawn at its full width.
            if (this.bar.Width >= this.maxWidth)
                this.bar.Width = 1;
        }

        private readonly float maxWidth;
    }
}
