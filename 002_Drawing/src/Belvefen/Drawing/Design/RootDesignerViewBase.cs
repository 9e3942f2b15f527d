/*
 * Keeps the rubber-band selection rectangle for a canvas-based root designer view, which also
 * accepts drag-and-drop. UpdateSelectionRectangle stores a new rectangle, the two getters read it,
 * and ResetSelectionRectangle clears it.
 */
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Belvefen.Drawing;

#pragma warning disable 1591
#pragma warning disable 1573

#nullable disable
namespace Belvefen.Drawing.Design
{
  using Rectangle = System.Drawing.Rectangle;
  public abstract class RootDesignerViewBase : Canvas
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Rectangle selectionRectangle;

    protected RootDesignerViewBase()
    {
      this.selectionRectangle = Rectangle.Empty;
      this.AllowDrop = true;
    }

    /// <summary>
    /// Builds the rectangle from the two points and stores it only when it differs, so changed is
    /// false when repeated mouse moves yield the same rectangle.
    /// </summary>
    internal Rectangle UpdateSelectionRectangle(Point start, Point end, out bool changed)
    {
      Rectangle rectangle = CoordMath.CreateRectangle(start, end);
      if (rectangle == this.selectionRectangle)
      {
        changed = false;
      }
      else
      {
        changed = true;
        this.selectionRectangle = rectangle;
      }
      return rectangle;
    }

    /// <summary>
    /// Size.IsEmpty is true only for 0 by 0, so a 0 by 5 rectangle still counts as a selection.
    /// </summary>
    internal bool HasSelection() => !this.selectionRectangle.Size.IsEmpty;

    internal Rectangle GetSelectionRectangle() => this.selectionRectangle;

    internal virtual void ResetSelectionRectangle()
    {
      this.selectionRectangle = Rectangle.Empty;
    }
  }
}
