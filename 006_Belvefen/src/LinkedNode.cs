/*
 * Implements a singly linked list of extension nodes attached to an element, where each node
 * reports a kind number through GetKind. New nodes are cloned from a prototype table indexed by
 * kind. They can be inserted at the head, placed after particular kinds, or copied onto the tail,
 * and they are removed by kind with disposal. Static walkers pass a draw context along the chain;
 * by default Draw forwards to Layout and Render forwards to Arrange. Nodes deriving from
 * ElementLinkedNode are bound to the owning element whenever they are linked in.
 */
using System;
using Belvefen.Drawing;

abstract class LinkedNode:ICloneable,IDisposable{
LinkedNode next;
protected internal abstract int GetKind();
public abstract LinkedNode Duplicate();
protected LinkedNode(){}
/// <summary>
/// The array index is the kind passed to CreateCopy, so entry order matters. The 23 entries give
/// valid kinds 0 to 22; any other value throws IndexOutOfRangeException.
/// </summary>
static readonly LinkedNode[]prototypes=CreatePrototypes();
static LinkedNode[] CreatePrototypes()
{
return new LinkedNode[]{new BoundedElementTransform(),new ControlHost(),new ElementContainer(),new DelegateList(),new FillElement(),new PathHitRegion(),new ImageDataContainer(),new TaggedValue(),new ElementGroup(),new EmptyRectangleElement(),new RenderAppearanceHolder(),new StrokeAppearanceHolder(),new StyleReference(),new TextAppearanceNode(),new TextContentNode(),new ClipRegionState(),new ElementTransform(),new BitmapCache(),new PathInterpolatorElement(),new BoundsElement(),new WindowOperationState(),new ThemeReferenceHolder(),new PictureDefaultHolder()};
}
public static LinkedNode CreateCopy(int kind)
{
ICloneable prototype=prototypes[kind];
return prototype==null?null:(LinkedNode)prototype.Clone();
}
public static void PrependNode(ref LinkedNode head,LinkedNode node,Element element){if(head!=null)node.next=head;head=node;AttachElement(node,element);}
/// <summary>
/// Copies keep the source order and are linked to each other; the first copy becomes the head when
/// the list was empty, otherwise the chain is joined after the last existing node.
/// </summary>
public static void AppendCopies(ref LinkedNode head,Element element,LinkedNode source){if(source==null)return;LinkedNode first=null,last=null;for(var e=source.GetEnumerator();e.MoveNext();){var copy=e.Current().Duplicate();if(first==null)first=copy;if(last!=null)last.next=copy;last=copy;AttachElement(copy,element);}if(head==null){head=first;return;}LinkedNode tail=head;while(tail.next!=null)tail=tail.next;tail.next=first;}
/// <summary>
/// Inserts the node directly after the node of kind 12 if one is found, otherwise after kind 21,
/// and falls back to the head when neither kind is present.
/// </summary>
internal static void InsertAroundKinds(ref LinkedNode head,LinkedNode node,Element element){LinkedNode first,second;FindKinds(head,21,out first,12,out second);if(first == null && second == null){PrependNode(ref head,node,element);return;}LinkedNode anchor=second==null?first:second;LinkedNode after=anchor.next;anchor.next=node;node.next=after;AttachElement(node,element);}
static void AttachElement(LinkedNode node,Element element){var elementNode=node as ElementLinkedNode;if(elementNode!=null)elementNode.SetElement(element);}
/// <summary>
/// Each match overwrites the previous one, and the search stops once both kinds are set. A kind
/// seen before the other is therefore its last occurrence up to that point; for example, kinds 21,
/// 21, 12 yield the second 21 and the 12.
/// </summary>
static void FindKinds(LinkedNode node,int firstKind,out LinkedNode first,int secondKind,out LinkedNode second){for(first=null,second=null;node!=null;node=node.next){if(node.GetKind()==firstKind){first=node;if(first != null && second != null)return;}else if(node.GetKind()==secondKind){second=node;if(first != null && second != null)return;}}}
public static LinkedNode FindKind(LinkedNode node,int kind){for(;node!=null;node=node.next)if(node.GetKind()==kind)return node;return null;}
/// <summary>
/// Only the first node of the kind is removed; it is unlinked, its next link is cleared and it is
/// then disposed.
/// </summary>
public static void RemoveKind(ref LinkedNode head,int kind){LinkedNode previous=null;for(var node=head;node!=null;node=node.next){if(node.GetKind()==kind){if(previous==null)head=node.next;else previous.next=node.next;node.next=null;node.Dispose();return;}previous=node;}}
public static void DrawNodes(LinkedNode node,DrawContext context){for(;node!=null;node=node.next)node.Draw(context);}
public static void RenderNodes(LinkedNode node,DrawContext context){for(;node!=null;node=node.next)node.Render(context);}
public static void LayoutNodes(LinkedNode node,DrawContext context){for(;node!=null;node=node.next)node.Layout(context);}
public static void ArrangeNodes(LinkedNode node,DrawContext context){for(;node!=null;node=node.next)node.Arrange(context);}
 public static void DrawBaseNodes(LinkedNode node, Belvefen.Drawing.DrawContextBase context) { for(; node != null; node = node.next) node.DrawBase(context); } 
public static void FinishNodes(LinkedNode node,DrawContext context){for(;node!=null;node=node.next)node.Finish(context);}
object ICloneable.Clone(){return Duplicate();}
public virtual void Dispose(){}
public virtual void Reset(){}
protected internal virtual void Rescale(Scaling scaling){}
internal virtual void Refresh(){}
internal virtual void OnChange(ChangeKind change){}
/// <summary>
/// Through these defaults, DrawNodes reaches Layout and RenderNodes reaches Arrange unless a
/// subclass overrides Draw or Render.
/// </summary>
protected virtual void Draw(DrawContext context){Layout(context);}
protected virtual void Render(DrawContext context){Arrange(context);}
protected virtual void Layout(DrawContext context){}
protected virtual void Arrange(DrawContext context){}
protected virtual void DrawBase(Belvefen.Drawing.DrawContextBase context) { }
protected virtual void Finish(DrawContext context){}
public NodeEnumerator GetEnumerator(){return new NodeEnumerator(this);}
public struct NodeEnumerator{
LinkedNode first;LinkedNode current;
public NodeEnumerator(LinkedNode start){first=start;current=null;}
/// <summary>
/// The first call yields the start node itself; later calls follow next until it is null.
/// </summary>
public bool MoveNext(){if(current==null)current=first;else current=current.next;return current!=null;}
public LinkedNode Current(){return current;}
}
}
abstract class ElementLinkedNode:LinkedNode{
Element element;
protected ElementLinkedNode(){}
protected internal Element GetElement(){return element;}
/// <summary>
/// Rebinding to the same element is ignored, so OnElementChanged runs only on an actual change.
/// </summary>
protected internal void SetElement(Element value){if(ReferenceEquals(element,value))return;element=value;OnElementChanged();}
protected virtual void OnElementChanged(){}
/// <summary>
/// An element must already be attached; otherwise this throws NullReferenceException.
/// </summary>
public void NotifyChange(ChangeKind change){element.NotifyChange(change);}
}
