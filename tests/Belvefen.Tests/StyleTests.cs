using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Styles;
using Xunit;
using BImage = Belvefen.Drawing.Image;
using Rect = Belvefen.Drawing.Rectangle;

public class StyleTestTheme : Theme
{
    public StyleTestTheme()
    {
        Styles.Add(new Style("Themed", null, new SolidFill(Color.Blue), null, null));
        ImageDataObjects.Add(new ImageData("themed", StyleTests.Solid(Color.Purple)));
    }
}

// Styles and themes, images and property-grid converters. The drawing tests share
// the Display timer, so they run in its collection.
[Collection("Display")]
public class StyleTests
{
    public static Bitmap Solid(Color color)
    {
        var bitmap = new Bitmap(8, 8);
        using (var g = Graphics.FromImage(bitmap))
            g.Clear(color);
        return bitmap;
    }

    static void Pump(int ms)
    {
        for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; System.Threading.Thread.Sleep(5))
            Application.DoEvents();
    }

    // Shows the picture on a Canvas; At reads the colour the X server shows at a point of it.
    sealed class Shown : IDisposable
    {
        readonly Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 400), ClientSize = new Size(400, 300) };
        readonly Canvas canvas = new Canvas { Dock = DockStyle.Fill };

        public Shown(Picture picture)
        {
            canvas.Picture = picture;
            form.Controls.Add(canvas);
            form.Show();
            Pump(300);
        }

        public Color At(int x, int y)
        {
            Pump(250);
            using (var bitmap = new Bitmap(1, 1))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.CopyFromScreen(canvas.PointToScreen(new Point(x, y)), Point.Empty, new Size(1, 1));
                return Color.FromArgb(bitmap.GetPixel(0, 0).ToArgb());
            }
        }

        public void Dispose() { form.Dispose(); }
    }

    static Color C(Color color) { return Color.FromArgb(color.ToArgb()); }

    // Elements take their fill from the named style and from a referenced Theme; changing
    // the style repaints them on the Canvas, also one added while shown; removing the style
    // returns them to their own appearance.
    [Fact]
    public void NamedStylesAndThemesPaintTheElementsThatUseThem()
    {
        var picture = new Picture();
        var red = new Style("Red", null, new SolidFill(Color.Red), null, null);
        picture.Styles.Add(red);
        picture.ThemeReferences.Add(new ThemeReference(typeof(StyleTestTheme)));
        picture.Elements.Add(new Rect { Bounds = new FRectangle(10, 10, 100, 80), Style = "Red" });
        picture.Elements.Add(new Rect { Bounds = new FRectangle(150, 10, 100, 80), Style = "Themed" });
        using (var shown = new Shown(picture))
        {
            var green = new Style("Green", null, new SolidFill(Color.Green), null, null);
            picture.Styles.Add(green);
            picture.Elements.Add(new Rect { Bounds = new FRectangle(10, 120, 100, 80), Style = "Green" });
            Assert.Equal(C(Color.Red), shown.At(50, 50));
            Assert.Equal(C(Color.Blue), shown.At(200, 50));
            Assert.Equal(C(Color.Green), shown.At(50, 160));

            ((SolidFill)green.Fill).Color = Color.Cyan;
            Assert.Equal(C(Color.Cyan), shown.At(50, 160));
            ((SolidFill)red.Fill).Color = Color.Yellow;
            Assert.Equal(C(Color.Yellow), shown.At(50, 50));
            // A reset colour set again to the value it kept is set, and repaints.
            ((SolidFill)red.Fill).ResetColor();
            Assert.NotEqual(C(Color.Yellow), shown.At(50, 50));
            ((SolidFill)red.Fill).Color = Color.Yellow;
            Assert.Equal(C(Color.Yellow), shown.At(50, 50));

            picture.Styles.Remove(red);
            Assert.NotEqual(C(Color.Yellow), shown.At(50, 50));
        }
    }

    // Which style a name finds changes without the elements changing: added, renamed or
    // re-ranked styles, a base style, and Pictures nested in Pictures.
    [Fact]
    public void StyleLookupChangesReachTheElements()
    {
        var picture = new Picture();
        var baseStyle = new Style("Base", null, new SolidFill(Color.Cyan), null, null);
        picture.Styles.Add(baseStyle);
        picture.Styles.Add(new Style("Derived") { BaseStyle = "Base" });
        picture.ThemeReferences.Add(new ThemeReference(typeof(StyleTestTheme)));
        var inner = new Picture();
        inner.Styles.Add(new Style("N", null, new SolidFill(Color.Green), null, null));
        inner.Elements.Add(new Rect { Bounds = new FRectangle(150, 120, 100, 80), Style = "N" });
        var later = new Rect { Bounds = new FRectangle(10, 10, 100, 80), Style = "Later" };
        picture.Elements.Add(later);
        picture.Elements.Add(new Rect { Bounds = new FRectangle(150, 10, 100, 80), Style = "Themed" });
        picture.Elements.Add(new Rect { Bounds = new FRectangle(10, 120, 100, 80), Style = "Derived" });
        picture.Elements.Add(inner);
        using (var shown = new Shown(picture))
        {
            var added = new Style("Later", null, new SolidFill(Color.Orange), null, null);
            picture.Styles.Add(added);
            Assert.Equal(C(Color.Orange), shown.At(50, 50));
            added.Name = "Renamed";
            Assert.Equal("Renamed", later.Style);
            Assert.Equal(C(Color.Orange), shown.At(50, 50));

            ((SolidFill)baseStyle.Fill).Color = Color.Magenta;
            Assert.Equal(C(Color.Magenta), shown.At(50, 160));

            // A Theme's style wins over a Normal one of the Picture, not over a Primary one.
            var local = new Style("Themed", null, new SolidFill(Color.Gray), null, null);
            picture.Styles.Add(local);
            Assert.Equal(C(Color.Blue), shown.At(200, 50));
            local.Precedence = StylePrecedence.Primary;
            Assert.Equal(C(Color.Gray), shown.At(200, 50));

            // An outer Picture's style wins over an inner Normal one, not over an Inherited one.
            picture.Styles.Add(new Style("N", null, new SolidFill(Color.Navy), null, null));
            Assert.Equal(C(Color.Navy), shown.At(200, 160));
            inner.Styles["N"].Precedence = StylePrecedence.Inherited;
            Assert.Equal(C(Color.Green), shown.At(200, 160));
        }
    }

    // Named images drawn by Image elements and image fills, from the Picture and a Theme;
    // a changed image repaints its users; an image element and an image fill naming a missing image
    // draw the blank placeholders.
    [Fact]
    public void ImageDataIsDrawnByImageElementsAndImageFills()
    {
        var picture = new Picture();
        var red = new ImageData("red", Solid(Color.Red));
        var blue = new ImageData("blue", Solid(Color.Blue));
        picture.ImageDataObjects.Add(red);
        picture.ImageDataObjects.Add(blue);
        picture.ImageDataObjects.Add(new ImageData("yellow", Solid(Color.Yellow)));
        // An ImageData of another collection is refused, and the collection is left as it was.
        var other = new ImageDataCollection();
        Assert.ThrowsAny<Exception>(() => other.Insert(0, blue));
        Assert.Empty(other);
        picture.ThemeReferences.Add(new ThemeReference(typeof(StyleTestTheme)));
        var image = new BImage("red") { Bounds = new FRectangle(10, 10, 100, 80) };
        picture.Elements.Add(image);
        picture.Elements.Add(new Rect { Bounds = new FRectangle(150, 10, 100, 80), Fill = new ImageFill("blue") });
        picture.Elements.Add(new BImage("themed") { Bounds = new FRectangle(10, 120, 100, 80) });
        picture.Elements.Add(new Rect { Bounds = new FRectangle(150, 120, 200, 80), Fill = new SolidFill(Color.Red) });
        picture.Elements.Add(new BImage("missing") { Bounds = new FRectangle(150, 120, 100, 80) });
        picture.Elements.Add(new Rect { Bounds = new FRectangle(250, 120, 100, 80), Fill = new ImageFill("nowhere") });
        using (var shown = new Shown(picture))
        {
            Assert.Equal(C(Color.Red), shown.At(60, 50));
            Assert.Equal(C(Color.Blue), shown.At(200, 50));
            Assert.Equal(C(Color.Purple), shown.At(60, 160));
            Assert.Equal(C(Color.White), shown.At(200, 160));
            Assert.Equal(C(Color.White), shown.At(300, 160));

            red.SystemImage = Solid(Color.Green);
            blue.SystemImage = Solid(Color.Orange);
            Assert.Equal(C(Color.Green), shown.At(60, 50));
            Assert.Equal(C(Color.Orange), shown.At(200, 50));

            red.Name = "gone";
            Assert.NotEqual(C(Color.Green), shown.At(60, 50));
            image.ImageData = "yellow";
            Assert.Equal(C(Color.Yellow), shown.At(60, 50));
        }
    }

    // Values shown as text parse back, and designer code rebuilds them.
    [Fact]
    public void ConvertersShowParseAndDescribeValues()
    {
        TypeConverter rectangle = TypeDescriptor.GetConverter(typeof(FRectangle));
        var value = new FRectangle(1.5f, 2, 3, 4);
        foreach (CultureInfo culture in new[] { CultureInfo.InvariantCulture, new CultureInfo("de-DE") })
            Assert.Equal(value, rectangle.ConvertFromString(null, culture, rectangle.ConvertToString(null, culture, value)));
        Assert.Equal(value, Rebuild(value));

        Assert.Equal(new PathPoint(1, 2, PointType.EndBezier, true), Rebuild(new PathPoint(1, 2, PointType.EndBezier, true)));
        Assert.Equal(new PathPoint(1, 2, PointType.Control1), Rebuild(new PathPoint(1, 2, PointType.Control1)));
        TransformationReference relative = TransformationReference.CreateRelative(new Vector(0.25f, 0.5f));
        Assert.Equal("Relative 0.25, 0.5", TypeDescriptor.GetConverter(relative).ConvertToString(null, CultureInfo.InvariantCulture, relative));
        Assert.Equal(relative, Rebuild(relative));

        var style = (Style)Rebuild(new Style("S", null, new SolidFill(Color.Blue), null, null, "A", StylePrecedence.Primary));
        Assert.Equal(new object[] { "S", "A", StylePrecedence.Primary, Color.Blue },
            new object[] { style.Name, style.BaseStyle, style.Precedence, ((SolidFill)style.Fill).Color });
        var cap = (ArrowCap)Rebuild(new ArrowCap(3, 4, false));
        Assert.Equal(new object[] { 3f, 4f, false }, new object[] { cap.Width, cap.Height, cap.Filled });
        Assert.Equal(Color.Red, ((SolidFill)Rebuild(new SolidFill(Color.Red))).Color);
        // Opacity is no constructor argument, so designer code must also write it as a property.
        var hatch = new HatchFill(System.Drawing.Drawing2D.HatchStyle.Cross, Color.Red) { ForegroundOpacity = 0.5f };
        Assert.False(((InstanceDescriptor)TypeDescriptor.GetConverter(hatch).ConvertTo(hatch, typeof(InstanceDescriptor))).IsComplete);
        Assert.Equal("blue", ((ImageFill)Rebuild(new ImageFill("blue"))).ImageData);
        Assert.Equal("/tmp/a.png", ((ImageData)Rebuild(new ImageData("a", "/tmp/a.png"))).Location);
        Assert.Equal("1 ImageData", TypeDescriptor.GetConverter(typeof(ImageDataCollection)).ConvertToString(new Picture { ImageDataObjects = { new ImageData("a") } }.ImageDataObjects));
    }

    static object Rebuild(object value)
    {
        return ((InstanceDescriptor)TypeDescriptor.GetConverter(value).ConvertTo(value, typeof(InstanceDescriptor))).Invoke();
    }

    // The designer host whose root Picture offers the names; only RootComponent is asked for.
    sealed class Host : RealProxy
    {
        readonly Picture root;
        public Host(Picture root) : base(typeof(IDesignerHost)) { this.root = root; }
        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            return new ReturnMessage(call.MethodName == "get_RootComponent" ? root : null, null, 0, call.LogicalCallContext, call);
        }
    }

    sealed class Context : ITypeDescriptorContext
    {
        public object Host;
        public object Instance { get; set; }
        public IContainer Container { get { return null; } }
        public PropertyDescriptor PropertyDescriptor { get { return null; } }
        public void OnComponentChanged() { }
        public bool OnComponentChanging() { return true; }
        public object GetService(Type type) { return type == typeof(IDesignerHost) ? Host : null; }
    }

    // Style and image names are offered from the root Picture and its Themes; a style is
    // not offered the styles that derive from it.
    [Fact]
    public void NameConvertersOfferThePictureNames()
    {
        var picture = new Picture();
        picture.Styles.Add(new Style("A"));
        picture.Styles.Add(new Style("B") { BaseStyle = "A" });
        picture.Styles.Add(new Style("C") { BaseStyle = "B" });
        picture.Styles.Add(new Style("D"));
        picture.ImageDataObjects.Add(new ImageData("img"));
        picture.ThemeReferences.Add(new ThemeReference(typeof(StyleTestTheme)));
        object host = new Host(picture).GetTransparentProxy();
        var styles = new StyleReferenceConverter();
        Assert.Equal(new[] { "(not set)", "A", "B", "C", "D", "Themed" },
            styles.GetStandardValues(new Context { Host = host, Instance = new Rect() }).Cast<string>());
        Assert.Equal(new[] { "(not set)", "D", "Themed" },
            styles.GetStandardValues(new Context { Host = host, Instance = picture.Styles["A"] }).Cast<string>());
        Assert.Equal(new[] { "img", "themed" },
            new ImageNameConverter().GetStandardValues(new Context { Host = host }).Cast<string>());
    }
}
