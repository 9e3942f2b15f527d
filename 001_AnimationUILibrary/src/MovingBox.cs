/*
 * Moves the box one unit per Update call clockwise around the inside of the frame: right along the
 * top, down the right side, left along the bottom and up the left. The direction field carries
 * state between calls, and each edge check clamps the new location and turns to the next
 * direction.
 */
using Belvefen.Drawing;

namespace Animation.UILibrary
{
    /// <summary>Moves a box around a frame.</summary>
    public partial class MovingBox : Picture
    {
        /// <summary>Initialize a new MovingBox.</summary>
        public MovingBox()
        {
            InitializeComponent();
        }

        /// <summary>Updates the graphic by one time step.</summary>
        public void Update()
        {
            Vector change = new Vector();

            switch (this.direction)
            {
                case Direction.Right:
                    change = new Vector(1, 0);
                    break;

                case Direction.Down:
                    change = new Vector(0, 1);
                    break;

                case Direction.Left:
                    change = new Vector(-1, 0);
                    break;

                case Direction.Up:
                    change = new Vector(0, -1);
                    break;
            }

            // The limits keep the 20-unit box 10 units inside the 200 by 60 frame. Example: from X
            // 170 moving Right, X becomes 171, is clamped back to 170 and direction becomes Down,
            // so the box holds still for that one call at each corner.
            Vector newLocation = this.box.Location + change;
            if (newLocation.X > 170)
            {
                newLocation.X = 170;
                this.direction = Direction.Down;
            }

            if (newLocation.Y > 30)
            {
                newLocation.Y = 30;
                this.direction = Direction.Left;
            }

            if (newLocation.X < 10)
            {
                newLocation.X = 10;
                this.direction = Direction.Up;
            }

            if (newLocation.Y < 10)
            {
                newLocation.Y = 10;
                this.direction = Direction.Right;
            }

            this.box.Location = newLocation;
        }

        /// <summary>
        /// Starts Right to match the box's initial position at (10,10), the top-left corner of the
        /// path.
        /// </summary>
        private MovingBox.Direction direction = MovingBox.Direction.Right;

        #region Nested type: Direction

        private enum Direction
        {
            Right,
            Down,
            Left,
            Up,
        }
        #endregion
    }
}
