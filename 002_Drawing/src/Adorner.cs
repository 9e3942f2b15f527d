/// <summary>
/// Base for element adorners: keeps the element's rectangle, grown to a minimum size, and its
/// edit-capability flags, which the two queries test; Resize shifts the stored bounds by (x, y).
/// </summary>
abstract class Adorner : ElementHitTestBase
{
 protected System.Drawing.Rectangle bounds;
 protected AdornerKind flags;
 protected Adorner(Belvefen.Drawing.Element element, System.Drawing.Rectangle rect) : base(element)
 {
  bounds = ItemRendererBase.EnsureMinimumSize(rect);
  flags = Belvefen.Drawing.Design.ElementDesigner.GetEditCapabilities(element);
 }

 public bool IsResizable()
 {
  return (this.flags & (AdornerKind.ResizeWidth | AdornerKind.ResizeHeight)) != 0;
 }

 public bool IsMovable()
 {
  return (this.flags & AdornerKind.Move) != 0;
 }
 public override void Resize(int x, int y)
 {
  bounds.Offset(x, y);
 }
}
