/*
 * Keeps a "Drawing" toolbox category in step with the image data of open Picture documents. It
 * holds one locked PictureToolboxItem2 per image-data name, each listing the Pictures that contain
 * that name; an item is added when a name first appears and removed once no Picture lists it.
 * Designers registered with RegisterDesigner are synced on the next Application.Idle through
 * UpdateRealtime, which uses the static NewImageDataObjects table as a name-to-item scratch map.
 * When an item creates an Image element, FixImageData copies the named image into the target
 * Picture if that Picture lacks it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Rectangle = System.Drawing.Rectangle;

[Serializable]
internal sealed class PictureToolboxItem2 : ElementToolboxItem
{
    /// <summary>
    /// Toolbox category name used by every lookup, add and remove.
    /// </summary>
    private const string ProductName = "Drawing";

    /// <summary>
    /// Neither this field nor pictures is serialized, so an item built by the serialization
    /// constructor has both unset.
    /// </summary>
    [NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string imageName;

    [NonSerialized, DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ArrayList pictures;

    private PictureToolboxItem2(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// Builds a 16x16 premultiplied-alpha icon with a transparent background and draws the given
    /// image into it.
    /// </summary>
    public PictureToolboxItem2(string displayName, System.Drawing.Image icon)
        : base(typeof(Belvefen.Drawing.Image))
    {
        pictures = new ArrayList();
        DisplayName = displayName;
        imageName = displayName;
        if (icon != null)
        {
            var toolIcon = new System.Drawing.Bitmap(16, 16, PixelFormat.Format32bppPArgb);
            using (var g = System.Drawing.Graphics.FromImage(toolIcon))
            {
                g.Clear(System.Drawing.Color.Transparent);
                ImageDataEditor.DrawImage(g, icon,
                    new Rectangle(0, 0, toolIcon.Width, toolIcon.Height), false);
            }
            Bitmap = toolIcon;
        }
        // ToolboxItem.Lock makes the item's properties read-only, so the display name and bitmap
        // must be set before this call.
        Lock();
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly Hashtable NewImageDataObjects = new Hashtable();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly ArrayList RealtimeRootDesigners = new ArrayList();

    public static void AddPictureToToolbox(Picture picture, ImageData imageData, IToolboxService service)
    {
        // Reuses the item with the same name in the category, or adds a new one, then lists the
        // picture at most once.
        var toolItem = FindToolItem(imageData.Name, service);
        if (toolItem == null)
        {
            toolItem = new PictureToolboxItem2(imageData.Name, imageData.SystemImage);
            AddToolboxItem(service, toolItem);
        }
        if (toolItem.ContainsPicture(picture))
            return;
        toolItem.pictures.Add(picture);
    }

    public static void RegisterDesigner(RootDesigner designer)
    {
        if (RealtimeRootDesigners.Count == 0)
            Application.Idle += OnUpdateOverrideRootDesignerAvailableImages;

        if (!RealtimeRootDesigners.Contains(designer))
            RealtimeRootDesigners.Add(designer);
    }

    static void OnUpdateOverrideRootDesignerAvailableImages(object sender, EventArgs e)
    {
        // Detached first so the sync runs once per batch; RegisterDesigner reattaches it when the
        // list is empty again.
        Application.Idle -= OnUpdateOverrideRootDesignerAvailableImages;
        foreach (RootDesigner designer in RealtimeRootDesigners)
        {
            var series = designer.GetToolboxService();
            var picture = designer.Picture;
            if (picture != null)
                UpdateRealtime(picture, series);
        }
        RealtimeRootDesigners.Clear();
    }

    private static void UpdateRealtime(Picture picture, IToolboxService service)
    {
        NewImageDataObjects.Clear();

        // In the first pass, the picture leaves every item whose name it no longer has, and
        // surviving items are indexed by name. In the second pass, each available name gets an
        // item, created if missing, that lists the picture.
        IEnumerable tools = service.GetToolboxItems(ProductName);
        var imageDataObjects = picture.ImageDataObjects.GetAvailableImageDataObjects();
        foreach (ToolboxItem tool in tools)
        {
            var toolItem = tool as PictureToolboxItem2;
            if (toolItem != null)
            {
                if (FindNewImageData(imageDataObjects, toolItem.imageName) == null)
                    RemoveFromolboxItem(toolItem, picture, service);
                else
                    NewImageDataObjects[toolItem.imageName] = toolItem;
            }
        }

        foreach (var newImageData in imageDataObjects)
        {
            var toolItem = NewImageDataObjects[newImageData.Name] as PictureToolboxItem2;
            if (toolItem == null)
            {
                toolItem = new PictureToolboxItem2(newImageData.Name, newImageData.SystemImage);
                AddToolboxItem(service, toolItem);
            }
            if (!toolItem.ContainsPicture(picture))
                toolItem.pictures.Add(picture);
        }

        NewImageDataObjects.Clear();
    }

    private static ImageData FindNewImageData(ImageData[] imageDataObjects, string name)
    {
        foreach (var imageData in imageDataObjects)
        {
            if (name == imageData.Name)
                return imageData;
        }
        return null;
    }

    private static void AddToolboxItem(IToolboxService service, PictureToolboxItem2 toolItem)
    {
        // The current selection is remembered and restored after adding; if nothing was selected,
        // SelectedToolboxItemUsed is called instead.
        var toolItemCache = service.GetSelectedToolboxItem();
        service.AddToolboxItem(toolItem, ProductName);
        if (toolItemCache == null)
            service.SelectedToolboxItemUsed();
        else
            service.SetSelectedToolboxItem(toolItemCache);
    }

    private static PictureToolboxItem2 FindToolItem(string name, IToolboxService service)
    {
        foreach (var o in service.GetToolboxItems(ProductName))
        {
            var imageToolboxItem = o as PictureToolboxItem2;
            if (imageToolboxItem != null && imageToolboxItem.imageName == name)
                return imageToolboxItem;
        }
        return null;
    }

    public static void AddAllPicturesToToolbox(Picture picture, IToolboxService service)
    {
        // Detaches the picture from every item of this type and removes those left with no
        // picture; no items are added.
        foreach (var o in service.GetToolboxItems(ProductName))
        {
            var toolItem = o as PictureToolboxItem2;
            if (toolItem != null)
                RemoveFromolboxItem(toolItem, picture, service);
        }
    }

    private static void RemoveFromolboxItem(PictureToolboxItem2 toolItem, Picture picture, IToolboxService service)
    {
        toolItem.pictures.Remove(picture);
        // An item leaves the toolbox only when its last picture is gone.
        if (toolItem.pictures.Count == 0)
            service.RemoveToolboxItem(toolItem);
    }

    public static void RemoveAllFromToolbox(IToolboxService service)
    {
        foreach (var o in service.GetToolboxItems(ProductName))
        {
            var toolItem = o as PictureToolboxItem2;
            // Removes every item of this type, whatever pictures it lists.
            if (toolItem != null)
                service.RemoveToolboxItem(toolItem, ProductName);
        }
    }

    public bool ContainsPicture(Picture picture)
    {
        return pictures.Contains(picture);
    }

    protected override IComponent[] CreateComponentsCore(IDesignerHost host)
    {
        var components = base.CreateComponentsCore(host);
        // Cast throws if the base creates a component that is not the drawing library's Image.
        foreach (var component in components.Cast<Belvefen.Drawing.Image>())
            FixImageData(host, component);
        return components;
    }

    protected internal override Element CreateUnsitedElement(IDesignerHost host)
    {
        var defaultElement = new Belvefen.Drawing.Image();
        FixImageData(host, defaultElement);
        return defaultElement;
    }

    private void FixImageData(IDesignerHost host, Belvefen.Drawing.Image image)
    {
        // The element always gets the name, but image data is copied only when the host's Picture
        // lacks that name.
        image.ImageData = imageName;
        var picture = host.RootComponent as Picture;
        var imageData = FindNewImageData(picture.ImageDataObjects.GetAvailableImageDataObjects(), imageName);
        if (imageData != null)
            return;

        // Searches the pictures listing this item for image data of that name with a non-null
        // image, stopping at the first match.
        foreach (var p in pictures)
        {
            imageData = FindNewImageData(((Picture) p).ImageDataObjects.
                                                       GetAvailableImageDataObjects(), imageName);
            if (imageData != null && imageData.SystemImage != null)
                break;
        }
        if (imageData == null || imageData.SystemImage == null)
            return;
        var designer = host.GetDesigner(picture) as RootDesigner;
        // A clone is added through the root designer, so the host's Picture gets its own image
        // object.
        var image2 = imageData.SystemImage.Clone() as System.Drawing.Image;
        designer.AddImageData(imageName, image2);
    }

}
