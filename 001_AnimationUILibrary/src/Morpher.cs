using Belvefen.Drawing;

namespace Animation.UILibrary
{
    /// <summary>Two shapes with the same number of points are morphed.</summary>
    public partial class Morpher : Picture
    {
        /// <summary>Intialize a new Morpher.</summary>
        public Morpher()
        {
            InitializeComponent();

            // Copy points from template
            PointCollection points = this.morphed.Points;
            // Assumes morphed has no more points than template1; both hold eight here.
            for (int index = 0; index < points.Count; index++)
            {
                points[index] = this.template1.Points[index];
            }
        }

        /// <summary>Updates the graphic by one time step.</summary>
        public void Update()
        {
            this.current += this.delta;

            // Reversal happens after the step, so current can overshoot 0 or 1 by up to delta
            // before turning back.
            if (this.current >= 1)
                this.delta = -this.delta;
            else if (this.current <= 0)
                this.delta = -this.delta;

            PointCollection points = this.morphed.Points;
            // Point index i of one template is paired with index i of the other, so both must list
            // their points in matching order and count.
            for (int index = 0; index < points.Count; index++)
            {
                Vector start = this.template1.Points[index];
                Vector end = this.template2.Points[index];
                Vector change = end - start;
                // Linear blend; at current 0.5 a point halfway between (400,318) and (500,330)
                // gives (450,324).
                points[index] = start + this.current * change;
            }
        }

        private float current;
        private float delta = 0.01F;
    }
}
