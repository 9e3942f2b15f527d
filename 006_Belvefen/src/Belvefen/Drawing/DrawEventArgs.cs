using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belvefen.Drawing
{
    /// <summary>
    /// Provides arguments associated with a drawing operation
    /// </summary>
    /// <remarks>
    /// Please refer to Canvas.Draw for more information on how these are used
    /// </remarks>
    /// <seealso cref="Belvefen.Drawing.Canvas"/>
    /// <seealso cref="Belvefen.Drawing.DrawEventHandler"/>
    /// <seealso cref="Belvefen.Drawing.Canvas.Draw"/>
    public class DrawEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        internal DrawEventArgs()
        {
        }

        /// <summary>
        /// Gets the background color of the associated Canvas
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                // Read live from the control on each access, so changes to the control show up
                // here immediately.
                return control.BackColor;
            }
        }

        /// <summary>
        /// Gets the background image of the associated Canvas
        /// </summary>
        public System.Drawing.Image BackgroundImage
        {
            get
            {
                return control.BackgroundImage;
            }
        }

        /// <summary>
        /// Gets the Graphics context for drawing on the associated Canvas
        /// </summary>
        /// <remarks>
        /// This graphics context is, by default, clipped appropriately and translated to the appropriate device offset.  You may save and restore state on this graphics, however you may not destroy it, or call its Dispose
        /// method.
        /// </remarks>
        public Graphics Graphics
        {
            get
            {
                // The graphics is fetched from the context on every access rather than cached
                // here. Handlers should not dispose it, as the summary above notes.
                return context.GetClipRegionState().GetGraphics();
            }
        }

        /// <summary>
        /// Gets the X device translation of the current picture, if any.
        /// </summary>
        public int DeviceTranslationX
        {
            get
            {
                return context.DeviceTranslationX;
            }
        }

        /// <summary>
        /// Gets the Y device translation of the current picture, if any.
        /// </summary>
        public int DeviceTranslationY
        {
            get
            {
                return context.DeviceTranslationY;
            }
        }

        /// <summary>
        /// Gets the clipping rectangle (in device coordinates) inside the currently active Graphics context
        /// </summary>
        /// <remarks>
        /// This is a Device coordinate clipping rectangle, and when drawing, it is very typical to use this rectangle to optimize drawing.
        /// <example>
        /// This code displays a message box that indicates the current visible drawing area, which can be used to cull
        /// what gets redrawn during the Draw method.
        ///
        /// <code>
        /// void DrawMyCustomCanvas(object sender, DrawEventArgs args)
        /// {
        /// 	Rectangle clip = args.ClipRectangle;
        /// 	MessageBox.Show(string.Format("Left: {0} Right: {1}\nTop: {2} Bottom: {3}", clip.Left, clip.Right, clip.Top, clip.Bottom));
        /// }
        /// </code>
        /// </example>
        /// </remarks>
        public System.Drawing.Rectangle ClipRectangle
        {
            get
            {
                // This is in device coordinates. It is not adjusted by DeviceTranslationX or
                // DeviceTranslationY, so logical geometry must be offset by those values before
                // comparing.
                return context.GetClipRegionState().GetClipBounds();
            }
        }

        /// <summary>
        /// Gets the current picture being drawn
        /// </summary>
        /// <remarks>
        /// This may return null if no picture is being drawn.
        /// </remarks>
        public Picture Picture
        {
            get
            {
                // Null when no picture is being drawn.
                return this.picture;
            }
        }

        /// <summary>
        /// Must run before any property or method is used. Until then, and after Reset, the context
        /// and control are null and every member except Picture throws NullReferenceException.
        /// </summary>
        internal void Initialize(DrawContext context, Control control, Picture picture)
        {
            this.context = context;
            this.control = control;
            this.picture = picture;
        }

        /// <summary>
        /// Extends the Clip rectangle to include the specified device rectangle.
        /// </summary>
        /// <param name="deviceRectangle">The rectangle, in device coordinates, to include in the clipping region.</param>
        /// <remarks>
        /// This method can be used to designate a very small cull rectangle for detecting hit testing, using TestPicture, and/or used
        /// optimize drawing.  
        /// </remarks>
        public void UnionClipRegion(System.Drawing.Rectangle deviceRectangle)
        {
            context.AddClipRectangle(deviceRectangle);
            context.AddOuterClipRectangle(deviceRectangle);
        }

        /// <summary>
        /// Determines if a device rectangle intersects the current clipping region
        /// </summary>
        /// <param name="deviceRectangle">The rectangle to check for intersection</param>
        /// <returns>true if the device rectangle is either wholly or partially visible in the current clipping region</returns>
        public bool IntersectsClipRegion(System.Drawing.Rectangle deviceRectangle)
        {
            return context.IntersectsClipRegion(deviceRectangle);
        }

        /// <summary>
        /// Draws the control's background using the drawing context's graphics.
        /// </summary>
        public void DrawBackground()
        {
            // This paints through the Graphics property, so it is clipped and translated the same
            // way as the handler's own drawing.
            Canvas.PaintBackground(control, Graphics);
        }

        /// <summary>
        /// Resets the arguments object for the next picture
        /// </summary>
        internal void Reset()
        {
            // Clearing the references lets one arguments object be reused for the next picture
            // without holding the previous context, control or picture alive. Members other than
            // Picture fail until Initialize is called again.
            context = null;
            this.control = null;
            this.picture = null;
        }

        private DrawContext context;
        private Control control;
        private Picture picture;
    }
}
