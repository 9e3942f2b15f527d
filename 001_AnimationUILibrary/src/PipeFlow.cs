using Belvefen.Drawing;

namespace Animation.UILibrary
{
    /// <summary>An animated dotted-line used on a pipe connecting two tanks.</summary>
    public partial class PipeFlow : Picture
    {
        /// <summary>Intialize a new PipeFlow.</summary>
        public PipeFlow()
        {
            InitializeComponent();
        }

        /// <summary>Updates the graphic by one time step.</summary>
        public void Update()
        {
            var stroke = this.flow.Stroke;
            // The stroke object is changed in place; its dash offset moves 0.07 per call.
            stroke.DashOffset += this.increment;

            // Reversing at 200 makes the dots run backwards; at 0.07 per call a leg lasts about
            // 2860 calls.
            if (stroke.DashOffset >= 200)
                this.increment = -this.increment;
            else if (stroke.DashOffset <= 0)
                this.increment = -this.increment;
        }

        private float increment = 0.07F;
    }
}
