using System.Collections;
using System.Drawing;

using Belvefen.Drawing.Styles;

namespace Belvefen.Drawing
{
    /// <summary>
    /// Provides a common base implementation for a DrawContext, associating drawing operations with a graphics context.
    /// </summary>
    public abstract class DrawContextBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        internal DrawContextBase()
        {
            pictures = new Stack();
        }

        /// <summary>
        /// Resets the context state
        /// </summary>
        internal virtual void ResetState()
        {
            // Drops every pushed picture, so lookups on a reset context find nothing until
            // pictures are pushed again.
            pictures.Clear();
        }

        internal void PushPicture(Picture picture)
        {
            pictures.Push(picture);
        }

        internal void PopPicture()
        {
            // Throws InvalidOperationException if the stack is empty, so every pop must follow a
            // matching PushPicture.
            pictures.Pop();
        }

        /// <summary>
        /// Gets a named Style by cascading through the picture stack
        /// </summary>
        /// <param name="name">The name of the style</param>
        /// <returns>The located Style or null</returns>
        internal Style FindStyle(string name)
        {
            Style found = null;
            foreach (object item in pictures)
            {
                Style style = ((Picture)item).FindStyle(name);

                if (style != null)
                {
                    if (style.Precedence == StylePrecedence.Inherited)
                        return style;

                    found = style;
                }
            }
            return found;
        }

        /// <summary>
        /// Gets a set Image by cascading through the picture stack
        /// </summary>
        /// <param name="name">The name of the image</param>
        /// <returns>The located ImageData or null</returns>
        internal ImageData FindImage(string name)
        {
            // The innermost picture that has the image wins. Unlike styles, no precedence rule
            // applies.
            foreach (object item in pictures)
            {
                ImageData image = ((Picture)item).FindImageData(name);
                if (image != null)
                {
                    return image;
                }
            }

            // Null means no picture on the stack has the image, including when the stack is empty.
            return null;
        }

        /// <summary>
        /// Holds only Picture instances. The lookups cast every item without checking.
        /// </summary>
        private Stack pictures;

        internal abstract void ValidateAppearance(Fill a);

        internal abstract void ValidateAppearance(Stroke a);

        internal abstract void ValidateAppearance(TextAppearance a);

        internal abstract void ValidateAppearance(RenderAppearance a);
    }
}
