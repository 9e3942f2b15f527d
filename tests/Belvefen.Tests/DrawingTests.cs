/*
 * Draws pictures on a borderless Canvas window at the screen origin and checks captured screen
 * pixels against what each element, fill, stroke and Canvas setting should produce. Show runs the
 * optional setup before the picture is assigned, shows the form, pumps the message loop, hands the
 * canvas to the body and disposes the form afterwards. Near checks single points within a
 * per-channel tolerance, and Count is used for areas where antialiasing or patterns make single
 * points unreliable. One test uses DrawContext directly on a bitmap, with no window.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;
using Xunit;
using BImage = Belvefen.Drawing.Image;
using Rect = Belvefen.Drawing.Rectangle;

/// <summary>
/// Being in the Display collection keeps these tests from running alongside DisplayTests' windows
/// and its changes to the Display timer.
/// </summary>
[Collection("Display")]
public class DrawingTests
{
    /// <summary>
    /// Busy-waits with DoEvents until a Stopwatch shows ms milliseconds, with no sleep between
    /// calls.
    /// </summary>
    static void Pump(int ms)
    {
        var watch = Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < ms)
            Application.DoEvents();
    }

    /// <summary>
    /// Copies the control's whole client area from the screen; the caller disposes the bitmap.
    /// </summary>
    static Bitmap Capture(Control control)
    {
        var bitmap = new Bitmap(control.ClientSize.Width, control.ClientSize.Height);
        using (var g = Graphics.FromImage(bitmap))
            g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.ClientSize);
        return bitmap;
    }

    /// <summary>
    /// Each channel must be within 39 of the target, so a target of 128 accepts 89 to 167.
    /// </summary>
    static bool Near(Color c, int r, int g, int b) =>
        Math.Abs(c.R - r) < 40 && Math.Abs(c.G - g) < 40 && Math.Abs(c.B - b) < 40;

    // Pixels in an area of the capture that are near the colour.
    static int Count(Bitmap bitmap, System.Drawing.Rectangle area, Color color)
    {
        int n = 0;
        for (int y = area.Top; y < area.Bottom; y++)
            for (int x = area.Left; x < area.Right; x++)
                if (Near(bitmap.GetPixel(x, y), color.R, color.G, color.B))
                    n++;
        return n;
    }

    // Shows the picture on a Canvas in a 400x300 window, lets the body look, then closes the window.
    static void Show(Picture picture, Action<Canvas> body, Action<Canvas> setup = null)
    {
        using (var form = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), ClientSize = new Size(400, 300) })
        {
            var canvas = new Canvas { Dock = DockStyle.Fill, BackColor = Color.White };
            // setup runs before Picture is set, so options such as AutoSizePicture already apply
            // when the picture is first placed.
            setup?.Invoke(canvas);
            canvas.Picture = picture;
            form.Controls.Add(canvas);
            form.Show();
            Pump(300);
            body(canvas);
        }
    }

    /// <summary>
    /// Builds a 20x20 bitmap of four 10x10 squares: red where x / 10 + y / 10 is even (top-left and
    /// bottom-right), blue elsewhere.
    /// </summary>
    static Bitmap Checker()
    {
        var b = new Bitmap(20, 20);
        for (int y = 0; y < 20; y++)
            for (int x = 0; x < 20; x++)
                b.SetPixel(x, y, (x / 10 + y / 10) % 2 == 0 ? Color.Red : Color.Blue);
        return b;
    }

    // Each element kind with each fill kind, a stroke, text, opacity and transformations, drawn as
    // its code describes; Canvas zoom, auto size with padding and alignment, and auto scroll change what is shown.
    [Fact]
    public void PictureOnACanvasDrawsItsElementsAndTheCanvasPlacesIt()
    {
        var picture = new Picture();
        picture.ImageDataObjects.Add(new ImageData("checker", Checker()));
        var solid = new Rect { Bounds = new FRectangle(10, 10, 60, 40), Fill = new SolidFill(Color.Red) };
        var rounded = new Rect { Bounds = new FRectangle(80, 10, 60, 40), Rounded = true, CornerRadius = 15, Fill = new SolidFill(Color.Blue) };
        var gradient = new Ellipse { Bounds = new FRectangle(150, 10, 80, 40),
            Fill = new LinearGradientFill(new FRectangle(0, 0, 1, 1), FillCoordinateType.Relative, Color.White, Color.Black, 0, GradientAngleType.Normal) };
        var hatch = new Pie { Bounds = new FRectangle(240, 10, 60, 60), StartAngle = 0, SweepAngle = 270, Fill = new HatchFill(HatchStyle.Cross, Color.Yellow, Color.Black) };
        var path = new Belvefen.Drawing.Path { Fill = new ImageFill("checker") };
        path.Segments.Add(new Segment(new Vector(310, 10)));
        path.Segments.Add(new Segment(new Vector(390, 10), false));
        path.Segments.Add(new Segment(new Vector(390, 70), new Vector(310, 70), new Vector(310, 10), true));
        var image = new BImage("checker") { Bounds = new FRectangle(10, 100, 60, 60) };
        var half = new Rect { Bounds = new FRectangle(80, 100, 60, 60), Fill = new SolidFill(Color.Blue, 0.5f), Stroke = new Stroke(Color.Green, 6) { DashStyle = DashStyle.Dash } };
        var group = new Group();
        group.Elements.Add(new Rect { Bounds = new FRectangle(160, 100, 60, 60), Fill = new SolidFill(Color.Lime) });
        group.Rotation = 45;
        var text = new PointText { Text = "Hi", Location = new Vector(280, 130), TextAppearance = new TextAppearance(Color.Magenta, 24) { Bold = true } };
        picture.Elements.AddRange(new Element[] { solid, rounded, gradient, hatch, path, image, half, group, text });

        Show(picture, canvas =>
        {
            using (var shot = Capture(canvas))
            {
                // (40, 30) is the middle of the solid rectangle from (10, 10) to (70, 50).
                Assert.True(Near(shot.GetPixel(40, 30), 255, 0, 0), "solid fill");
                // With a corner radius of 15, the corner pixel (81, 11) lies outside the rounded
                // outline and stays white.
                Assert.True(Near(shot.GetPixel(81, 11), 255, 255, 255) && Near(shot.GetPixel(110, 30), 0, 0, 255), "rounded corner");
                // Red at x 160 must exceed red at x 220 by more than 80, so the colour darkens
                // from left to right.
                Assert.True(shot.GetPixel(160, 30).R > shot.GetPixel(220, 30).R + 80, "linear gradient runs white to black");
                var hatchArea = new System.Drawing.Rectangle(250, 45, 40, 20);
                Assert.True(Count(shot, hatchArea, Color.Yellow) > 0 && Count(shot, hatchArea, Color.Black) > 0, "hatch fill");
                var pathArea = new System.Drawing.Rectangle(320, 15, 60, 30);
                // More than 100 pixels of each checker colour inside the path's area show that the
                // checker image fills the path.
                Assert.True(Count(shot, pathArea, Color.Red) > 100 && Count(shot, pathArea, Color.Blue) > 100, "image fill on a path");
                // The 60x60 image scales the 20x20 checker by 3, so (20, 110) maps to source (3,
                // 3), which is red, and (60, 110) maps to (16, 3), which is blue.
                Assert.True(Near(shot.GetPixel(20, 110), 255, 0, 0) && Near(shot.GetPixel(60, 110), 0, 0, 255), "image element");
                // Blue at 0.5 opacity over white comes to about (128, 128, 255).
                Assert.True(Near(shot.GetPixel(110, 130), 128, 128, 255), "half-opaque fill over white");
                // The strip from y 98 to 101 crosses the 6-wide stroke centred on the top edge at
                // y 100; both green dashes and white gaps must show in it.
                Assert.True(Count(shot, new System.Drawing.Rectangle(78, 98, 64, 4), Color.Green) > 10
                    && Count(shot, new System.Drawing.Rectangle(78, 98, 64, 4), Color.White) > 10, "dashed stroke");
                // A 60x60 square rotated 45 degrees about its centre (190, 130), as this check
                // expects, reaches half a diagonal, about 42 pixels, upward to y 88; unrotated,
                // its top is at y 100.
                Assert.True(Near(shot.GetPixel(190, 92), 0, 255, 0), "rotated group reaches above its untransformed square");
                Assert.True(Count(shot, new System.Drawing.Rectangle(250, 110, 60, 40), Color.Magenta) > 30, "point text");
            }

            // Zoom keeps the viewport centre still and draws the picture twice as large around it.
            canvas.Zoom = new Scaling(2f);
            Pump(300);
            // half is 60 wide, so at zoom 2 its device width must be 120, within 1.
            FRectangle zoomed = half.DeviceBounds;
            Assert.Equal(120, zoomed.Width, 1);
            using (var shot = Capture(canvas))
                Assert.True(Near(shot.GetPixel((int)(zoomed.Left + zoomed.Right) / 2, (int)(zoomed.Top + zoomed.Bottom) / 2), 128, 128, 255), "zoomed rectangle");
        });

        // A wide picture is fitted inside the padding and sits at the bottom; a large one gets scroll bars and pans.
        var wide = new Picture();
        wide.Elements.Add(new Rect { Bounds = new FRectangle(0, 0, 200, 50), Fill = new SolidFill(Color.Red) });
        Show(wide, canvas =>
        {
            // The 200x50 picture is scaled to 380 wide between the 10-pixel paddings, which makes
            // it 95 high; bottom alignment puts its bottom at 300 - 10 = 290.
            FRectangle placed = wide.DeviceBounds;
            Assert.Equal(10, placed.Left, 0);
            Assert.Equal(390, placed.Right, 0);
            Assert.Equal(290, placed.Bottom, 0);
            using (var shot = Capture(canvas))
                Assert.True(Near(shot.GetPixel(200, 280), 255, 0, 0) && Near(shot.GetPixel(200, 20), 255, 255, 255), "bottom alignment");
        }, c => { c.AutoSizePicture = true; c.PicturePadding = new Size(10, 10); c.PictureVerticalAlignment = VerticalAlignment.Bottom; });

        var large = new Picture();
        large.Elements.Add(new Rect { Bounds = new FRectangle(0, 0, 1000, 1000), Fill = new SolidFill(Color.Red) });
        large.Elements.Add(new Rect { Bounds = new FRectangle(500, 500, 100, 100), Fill = new SolidFill(Color.Blue) });
        Show(large, canvas =>
        {
            // A 1000x1000 picture in a 400x300 view needs visible scroll bars once
            // AutoScrollPicture is on.
            Assert.Contains(canvas.Controls.Cast<Control>(), c => c is ScrollBar && c.Visible);
            // With a pan of (450, 450), screen point (100, 100) shows picture point (550, 550),
            // inside the blue square from 500 to 600.
            canvas.Pan = new Vector(450, 450);
            Pump(300);
            using (var shot = Capture(canvas))
                Assert.True(Near(shot.GetPixel(100, 100), 0, 0, 255), "panned to the blue square");
        }, c => c.AutoScrollPicture = true);
    }

    // Outlined text measures and draws through the text appearance's font family: it is drawn, and the rest
    // of the picture with it (a failure there used to leave the whole Canvas unpainted).
    [Fact]
    public void OutlinedTextIsDrawnWithThePicture()
    {
        var picture = new Picture();
        picture.Elements.Add(new Rect { Bounds = new FRectangle(10, 10, 60, 40), Fill = new SolidFill(Color.Red) });
        picture.Elements.Add(new PointText { Text = "Outline", Location = new Vector(200, 150),
            TextAppearance = new TextAppearance(Color.Yellow, 28) { Bold = true, StrokeVisible = true, Stroke = new Stroke(Color.Blue, 2) } });
        Show(picture, canvas =>
        {
            using (var shot = Capture(canvas))
            {
                Assert.True(Near(shot.GetPixel(40, 30), 255, 0, 0), "the rest of the picture");
                var area = new System.Drawing.Rectangle(100, 120, 200, 60);
                // Both the yellow fill and the blue outline must appear in the area around the
                // text's location (200, 150).
                Assert.True(Count(shot, area, Color.Yellow) > 30 && Count(shot, area, Color.Blue) > 30, "filled and outlined text");
            }
        });
    }

    // Resetting a context pops the clip frames still pushed and gives the surface its clip back.
    [Fact]
    public void ResetContextRestoresTheClipOfItsSurface()
    {
        using (var bitmap = new Bitmap(100, 100))
        using (var g = Graphics.FromImage(bitmap))
        {
            var context = new DrawContext();
            context.PushGraphics(g);
            context.PushClip(System.Drawing.Rectangle.Empty, new FRectangle(0, 0, 10, 10));
            context.PushClip(System.Drawing.Rectangle.Empty, new FRectangle(0, 0, 5, 5));
            context.ResetState();
            // The two pushed clips, the inner one 5x5, would hide (50, 50); after ResetState the
            // Graphics must report it visible again.
            Assert.True(g.IsVisible(50, 50));
        }
    }

    // A segment inserted into a path widens what is drawn, and a custom dash style whose pattern is
    // still empty draws as a plain line instead of failing the paint.
    [Fact]
    public void InsertedSegmentsAndPatternlessCustomDashesDraw()
    {
        var path = new Belvefen.Drawing.Path { Stroke = new Stroke(Color.Blue, 6) };
        path.Segments.Add(new Segment(new Vector(20, 20)));
        path.Segments.Add(new Segment(new Vector(60, 20), false));
        // Bounds span the segment points: the line from (20, 20) to (60, 20) has zero height.
        Assert.Equal(new FRectangle(20, 20, 40, 0), path.Bounds);
        path.Segments.Insert(1, new Segment(new Vector(300, 200), false));
        // Inserting (300, 200) between the two points extends the bounds to a right edge of 300
        // and a bottom of 200, giving 280 by 180.
        Assert.Equal(new FRectangle(20, 20, 280, 180), path.Bounds);
        var picture = new Picture();
        picture.Elements.Add(path);
        picture.Elements.Add(new Rect { Bounds = new FRectangle(10, 220, 60, 40), Fill = new SolidFill(Color.Red),
            Stroke = new Stroke(Color.Green, 2) { DashStyle = DashStyle.Custom } });
        Show(picture, canvas =>
        {
            using (var shot = Capture(canvas))
            {
                Assert.True(Near(shot.GetPixel(40, 240), 255, 0, 0), "the dashed rectangle");
                // (290, 193) lies on the lines that meet at the inserted point (300, 200), within
                // the 6-wide pen and far outside the original two-point line.
                Assert.True(Near(shot.GetPixel(290, 193), 0, 0, 255), "the inserted segment");
            }
        });
    }
}
