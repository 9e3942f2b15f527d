using System;
using Belvefen.Drawing;

namespace Animation.UILibrary
{
    /// <summary>A moving arrow meter.</summary>
    public partial class Meter : Picture
    {
        /// <summary>Intialize a new Meter.</summary>
        public Meter()
        {
            InitializeComponent();
        }

        /// <summary>Updates the graphic by one time step.</summary>
        public void Update()
        {
            // Goes through the Value setter, so the result is clamped and the arrow may skip small
            // changes.
            this.Value += this.delta;

            // Reverses at either end; with delta 0.02 a full sweep from 0 to 1 takes about 50
            // calls.
            if (this.Value >= 1)
                this.delta = -this.delta;
            else if (this.Value <= 0)
                this.delta = -this.delta;
        }

        /// <summary>Gets or sets the value shown by the meter.</summary>
        /// <value>The value, in the range 0.0 to 1.0</value>
        public float Value
        {
            // The angle is limited to 0..90, so this always reads 0.0 to 1.0.
            get { return this.angle / 90.0F; }
            set
            {
                float newAngle = value * 90.0f;

                // Make sure value is inside the range.
                if (newAngle < 0)
                    newAngle = 0;
                else if (newAngle > 90)
                    newAngle = 90;

                // Compared with the arrow's drawn rotation, not the stored angle, so several small
                // steps add up until they pass 0.5 degrees; e.g. 0.02 per call is 1.8 degrees.
                if (Math.Abs(newAngle - this.arrow.Rotation) >= this.maxChange) // Only update the visual if the change is noticeable.
                    this.arrow.Rotation = newAngle;

                this.angle = newAngle;
            }
        }

        private float angle;
        private float delta = 0.02F;
        private readonly float maxChange = 0.5F;
    }
}
