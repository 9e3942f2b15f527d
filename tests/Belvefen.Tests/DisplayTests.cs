/*
 * Checks what reaches the screen and how picture streams load: helpers build a one-shape Picture,
 * show it on a Canvas in a form at a fixed screen place, pump the message loop and read single
 * screen pixels back, so each display check depends on the window being mapped and painted first.
 * The resize test drives TranslucentForm's protected mouse handlers through reflection and checks
 * the size and the anchored corner after each move. The serialization tests build a stream byte by
 * byte with Writer in SavedPicture, load it with Deserializer, inspect the missing-handler and
 * missing-file lists, and pass those lists to Serializer.Repair.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;
using Belvefen.Serialization;
using Xunit;
using Path = System.IO.Path;
using Rectangle = Belvefen.Drawing.Rectangle;

// Display is one static timer for the whole process: these tests run alone.
[CollectionDefinition("Display", DisableParallelization = true)]
public class DisplayCollection { }

[Collection("Display")]
public class DisplayTests
{
    /// <summary>
    /// Runs the message loop for about ms milliseconds, sleeping 5 ms between DoEvents calls, so
    /// that paints, timer ticks and layout queued by the previous step are handled before pixels
    /// are read; the wait is measured on the wall clock.
    /// </summary>
    static void Pump(int ms)
    {
        for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; System.Threading.Thread.Sleep(5))
            Application.DoEvents();
    }

    // The colour the X server shows at a point of the control. Away from the corner other tests' windows use.
    static readonly Point Place = new Point(700, 500);
    /// <summary>
    /// Copies the one screen pixel under client point (x, y) into a 1x1 bitmap and returns it as
    /// ARGB; it reads the screen, not the control's buffer, so any window covering that spot
    /// changes the result.
    /// </summary>
    static int At(Control control, int x, int y)
    {
        using (var bitmap = new Bitmap(1, 1))
        {
            using (var g = Graphics.FromImage(bitmap))
                g.CopyFromScreen(control.PointToScreen(new Point(x, y)), Point.Empty, new Size(1, 1));
            return bitmap.GetPixel(0, 0).ToArgb();
        }
    }

    /// <summary>
    /// Sets the shape's fill before adding it and returns a picture holding only that shape;
    /// callers keep the shape or its fill to change them later.
    /// </summary>
    static Picture PictureWith(Shape shape, Color color)
    {
        shape.Fill = new SolidFill(color);
        var picture = new Picture();
        picture.Elements.Add(shape);
        return picture;
    }

    /// <summary>
    /// Places a form with a 400x300 client area at Place, fills it with a Canvas, shows it and
    /// pumps 300 ms so the first paint is on screen; the caller owns and disposes the form.
    /// </summary>
    static Form ShowOnCanvas(Picture picture)
    {
        var form = new Form { StartPosition = FormStartPosition.Manual, Location = Place, ClientSize = new Size(400, 300) };
        form.Controls.Add(new Canvas { Dock = DockStyle.Fill, Picture = picture });
        form.Show();
        Pump(300);
        return form;
    }

    // A property change marks the picture dirty; the Display timer repaints it, only while animation runs.
    [Fact]
    public void ChangedPictureIsRepaintedByTheDisplayTimer()
    {
        var rect = new Rectangle { Bounds = new FRectangle(20, 20, 100, 80) };
        using (Form form = ShowOnCanvas(PictureWith(rect, Color.Red)))
        {
            // Controls[0] is the Canvas that ShowOnCanvas added.
            Control canvas = form.Controls[0];
            // Point (70, 60) lies inside the rectangle from (20, 20) to (120, 100), so it shows
            // red before any change.
            Assert.Equal(Color.Red.ToArgb(), At(canvas, 70, 60));
            try
            {
                // With the timer stopped, the colour change only marks the picture dirty; the red
                // read after pumping shows that nothing else repainted it.
                Display.StopAnimation();
                ((SolidFill)rect.Fill).Color = Color.Blue;
                Pump(200);
                Assert.Equal(Color.Red.ToArgb(), At(canvas, 70, 60));
                Display.StartAnimation();
                Pump(200);
                Assert.Equal(Color.Blue.ToArgb(), At(canvas, 70, 60));
            }
            finally
            {
                // Restarting in finally keeps the process-wide timer running for later tests even
                // when an assertion fails.
                Display.StartAnimation();
            }
        }
    }

    // A panned picture moves by whole pixels in its back buffer (BitmapUtility.Scroll); with no
    // window scroll under X11 the buffer must still reach the screen.
    [Fact]
    public void PannedPictureShowsItsNewPlace()
    {
        var rect = new Rectangle { Bounds = new FRectangle(20, 20, 100, 80) };
        using (Form form = ShowOnCanvas(PictureWith(rect, Color.Red)))
        {
            var canvas = (Canvas)form.Controls[0];
            // As the asserts read it, a pan of (-150, -40) shifts the drawing right 150 and down
            // 40: the rectangle then covers (170, 60) to (270, 140), so (70, 60) shows background
            // white and (220, 100) shows red.
            canvas.Pan = new Vector(-150, -40);
            Pump(300);
            Assert.Equal(Color.White.ToArgb(), At(canvas, 70, 60));
            Assert.Equal(Color.Red.ToArgb(), At(canvas, 220, 100));
        }
    }

    // Mono has no layered windows, so the form shows the picture as a plain window, sized to it.
    [Fact]
    public void TranslucentFormWithoutLayeredWindowsIsAPlainWindow()
    {
        Picture picture = PictureWith(new Ellipse { Bounds = new FRectangle(0, 0, 120, 80) }, Color.Red);
        using (var form = new TranslucentForm { StartPosition = FormStartPosition.Manual, Location = Place })
        {
            form.Picture = picture;
            Assert.True(form.Translucent);
            Assert.False(form.TranslucencyAvailable);
            Assert.NotEqual(FormBorderStyle.None, form.FormBorderStyle);
            Assert.Equal(new Size(131, 91), form.ClientSize); // picture, padding 5 on each side, one pixel
            form.Show();
            Pump(300);
            // (65, 45) is the ellipse's centre (60, 40) moved by the padding of 5.
            Assert.Equal(Color.Red.ToArgb(), At(form, 65, 45));

            // A resize from outside scales the picture into the new client area.
            form.Size += new Size(120, 80);
            Pump(200);
            // Size grows by 120x80, so the client area becomes 251x171; the picture fills it less
            // 5 on each side and the extra pixel: 251 - 10 - 1 = 240 wide and 171 - 10 - 1 = 160
            // high, at (5, 5).
            Assert.Equal(new Size(251, 171), form.ClientSize);
            Assert.Equal(new FRectangle(5, 5, 240, 160), picture.DeviceBounds);
        }
    }

    // Each resize corner, dragged out and back in through the form's own mouse handling,
    // resizes the form about the opposite corner.
    [Fact]
    public void TranslucentFormResizesFromEachCorner()
    {
        Picture picture = PictureWith(new Rectangle { Bounds = new FRectangle(0, 0, 300, 200) }, Color.Red);
        var corners = new[] { WindowOperation.ResizeLeftTop, WindowOperation.ResizeRightTop, WindowOperation.ResizeLeftBottom, WindowOperation.ResizeRightBottom };
        // Adds four 10x10 grips at the body's corners: i % 2 picks x 0 or 290 and i / 2 picks y 0
        // or 190, so i = 0 to 3 give left-top, right-top, left-bottom and right-bottom, the same
        // order as corners.
        for (int i = 0; i < 4; i++)
            picture.Elements.Add(new Rectangle { Bounds = new FRectangle(i % 2 * 290, i / 2 * 190, 10, 10), WindowOperation = corners[i] });
        using (var form = new TranslucentForm { StartPosition = FormStartPosition.Manual, Location = Place })
        {
            form.Picture = picture;
            form.Show();
            Pump(300);
            // Calls the protected Control handler named by handler through reflection, with a
            // left-button event at the screen point mapped to client coordinates, and a click
            // count of 0 for moves and 1 for down and up; CheckMouseIdle then runs the form's idle
            // check at once, and the pump lets the resulting resize settle.
            Action<string, Point> mouse = (handler, screen) =>
            {
                Point p = form.PointToClient(screen);
                typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, handler == "OnMouseMove" ? 0 : 1, p.X, p.Y, 0) });
                ((IIdleListener)form).CheckMouseIdle();
                Pump(100);
            };
            for (int i = 0; i < 4; i++)
            {
                FRectangle bounds = picture.DeviceBounds;
                // outX and outY give the outward direction of corner i: -1 for left or top, 1 for
                // right or bottom.
                int outX = i % 2 == 0 ? -1 : 1, outY = i / 2 == 0 ? -1 : 1;
                // The corner opposite the grip, read from the picture's current device bounds on
                // each call, so it follows the picture after every resize.
                Func<Point> fixedCorner = () => form.PointToScreen(Point.Round(new PointF(
                    outX < 0 ? picture.DeviceBounds.Right : picture.DeviceBounds.X, outY < 0 ? picture.DeviceBounds.Bottom : picture.DeviceBounds.Y)));
                // anchor is taken before the drag; grab lies 3 pixels inside the dragged corner,
                // within its 10x10 grip.
                Point anchor = fixedCorner(), grab = form.PointToScreen(new Point(
                    (int)(outX < 0 ? bounds.X + 3 : bounds.Right - 3), (int)(outY < 0 ? bounds.Y + 3 : bounds.Bottom - 3)));
                Size size = form.ClientSize;
                mouse("OnMouseDown", grab);
                // Dragging 30 by 20 pixels outward must grow both client dimensions while the
                // opposite corner stays within one pixel of anchor.
                mouse("OnMouseMove", grab + new Size(30 * outX, 20 * outY));
                Assert.True(form.ClientSize.Width > size.Width && form.ClientSize.Height > size.Height, corners[i] + " out: " + form.ClientSize);
                Assert.True(Math.Abs(fixedCorner().X - anchor.X) <= 1 && Math.Abs(fixedCorner().Y - anchor.Y) <= 1, corners[i] + " out moved the fixed corner");
                // This move ends 15 by 10 pixels inward of the starting grab point, so the form
                // must end up smaller than it began on both axes.
                mouse("OnMouseMove", grab - new Size(15 * outX, 10 * outY));
                Assert.True(form.ClientSize.Width < size.Width && form.ClientSize.Height < size.Height, corners[i] + " in: " + form.ClientSize);
                Assert.True(Math.Abs(fixedCorner().X - anchor.X) <= 1 && Math.Abs(fixedCorner().Y - anchor.Y) <= 1, corners[i] + " in moved the fixed corner");
                // Releasing ends this drag before the next corner is grabbed from the new bounds.
                mouse("OnMouseUp", grab - new Size(15 * outX, 10 * outY));
            }
        }
    }

    // ---- This edition loads and repairs picture streams; it does not save them.

    [Fact]
    public void SavingIsNotInThisEdition()
    {
        // Save is tried with an empty picture and an empty stream; the message is compared
        // exactly.
        var e = Assert.Throws<NotSupportedException>(() => new Serializer().Save(new MemoryStream(), new Picture()));
        Assert.Equal("The Lite version does not support serialization. It does support deserialization.", e.Message);
    }

    /// <summary>
    /// Each input is short ASCII text, including an empty stream, that Load must reject with
    /// InvalidDataException.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("<svg/>")]
    [InlineData("\u0006VG.net\u0003\u0004\u0000")] // a later serializer version
    public void StreamOfAnotherFormatIsRefused(string text)
    {
        var stream = new MemoryStream(Encoding.ASCII.GetBytes(text));
        Assert.Throws<InvalidDataException>(() => new Deserializer().Load(stream));
    }

    /// <summary>
    /// Type names that no loaded type answers to; SavedPicture writes them and the missing-handler
    /// tests look for them.
    /// </summary>
    const string OldShape = "Belvefen.Drawing.OldShape", OldFill = "Belvefen.Drawing.Styles.OldFill";

    // A stream as the full edition writes it: a Picture holding a Rectangle "r" (bounds, red SolidFill)
    // and an element of a type that no longer exists, whose fill is of another such type; the header
    // names the file "gone.png". In diagnostic mode a marker stands before each count, reference and type.
    static MemoryStream SavedPicture(SerializationDiagnosticMode mode = SerializationDiagnosticMode.Off, string root = "Belvefen.Drawing.Picture")
    {
        // Type ids in the stream are indexes into types, and property names are indexes into
        // strings; the Name value 5 written below is the index of "r".
        string[] types = { root, "Belvefen.Drawing.Rectangle", OldShape, "Belvefen.Drawing.Styles.SolidFill", OldFill };
        string[] strings = { "Elements", "Name", "Bounds", "Fill", "Color", "r" };
        // bytes runs an action on a fresh Writer in the given diagnostic mode and returns what it
        // wrote; reference writes a Reference marker and an object id; block writes a 7-bit length
        // and then the bytes; property writes a name index followed by its value as a block.
        Func<Action<Writer>, byte[]> bytes = write => { var s = new MemoryStream(); using (var w = new Writer(null, s)) { w.SetDiagnosticMode(mode); write(w); } return s.ToArray(); };
        Func<uint, Action<Writer>> reference = id => w => { w.WriteMarker(Marker.Reference); w.Write7BitEncodedUInt32(id); };
        Action<Writer, byte[]> block = (w, b) => { w.Write7BitEncodedUInt32((uint)b.Length); w.Write(b); };
        Func<uint, Action<Writer>, byte[]> property = (name, value) => bytes(w => { w.Write7BitEncodedUInt32(name); block(w, bytes(value)); });
        Action<Writer> bounds = w => w.Write(new FRectangle(10, 20, 30, 40));
        // One property block per object, in type order; object ids count from 1, so Elements
        // refers to 2 (the Rectangle) and 3 (the old shape), the Rectangle's Fill refers to 4 (the
        // SolidFill), the old shape's Fill to 5 (the old fill), and the old fill has no
        // properties.
        byte[][] optional =
        {
            property(0, w => { w.WriteCollectionCount(2); reference(2)(w); reference(3)(w); }),
            property(1, w => w.Write7BitEncodedUInt32(5)).Concat(property(2, bounds)).Concat(property(3, reference(4))).ToArray(),
            property(2, bounds).Concat(property(3, reference(5))).ToArray(),
            property(4, w => w.WriteRGB(Color.Red)),
            new byte[0],
        };
        // The object section: one type reference and an empty block for each of the five objects,
        // then the property blocks in the same order.
        byte[] data = bytes(w =>
        {
            for (ushort id = 0; id < types.Length; id++)
            {
                w.WriteTypeInfo(new TypeReference(0, id));
                block(w, new byte[0]);
            }
            foreach (byte[] properties in optional)
                block(w, properties);
        });
        var stream = new MemoryStream();
        using (var w = new Writer(null, stream))
        {
            // The header is the identifier, two fixed bytes, the diagnostic mode byte, and
            // metadata as a count followed by name and value pairs.
            w.WriteUniqueString(StreamProcessor.FileIdentifier);
            w.Write((byte)2);
            w.Write((byte)4);
            w.Write((byte)mode);
            w.WriteCollectionCount(1);
            w.WriteUniqueString("Author");
            w.WriteUniqueString("test");
            // Markers are switched on only after the header, which is always written without them.
            w.SetDiagnosticMode(mode);
            // Next come the type table under one assembly entry with no handlers, the string
            // table, the file-name table, and the object count with the length-prefixed object
            // data.
            AssemblyEntry.WriteAll(new[] { new AssemblyEntry("Belvefen.Drawing", 2, types.Select(t => new TypeHandlerEntry(t, null)).ToArray()) }, w, SerializationTraceMode.Off);
            StringSet.WriteStrings(strings, w, SerializationTraceMode.Off);
            UniqueStringEntry.WriteAll(new[] { new UniqueStringEntry("gone.png") }, w, SerializationTraceMode.Off);
            w.WriteCollectionCount((uint)types.Length);
            w.Write7BitEncodedUInt32((uint)data.Length);
            w.Write(data);
        }
        // Rewound so the caller can load it at once.
        stream.Position = 0;
        return stream;
    }

    // What the stream holds is read; types without a handler and missing files are listed, not thrown.
    [Fact]
    public void LoadReadsThePictureAndListsWhatIsMissing()
    {
        var deserializer = new Deserializer();
        var picture = (Picture)deserializer.Load(SavedPicture());

        // Single succeeds because the old shape has no handler and is not added, which leaves only
        // the Rectangle.
        var rect = (Rectangle)picture.Elements.Cast<Element>().Single();
        Assert.Equal("r", rect.Name);
        Assert.Equal(new FRectangle(10, 20, 30, 40), rect.Bounds);
        Assert.Equal(Color.Red.ToArgb(), ((SolidFill)rect.Fill).Color.ToArgb());
        Assert.Equal("test", deserializer.Metadata.Single(m => m.Name == "Author").Value);
        Assert.Equal(new[] { OldShape, OldFill }, deserializer.MissingHandlers.Select(m => m.Type));
        Assert.Equal("gone.png", deserializer.MissingFiles.Single().Name);
        // Changing only the root type name makes Load return that type, a Theme here.
        Assert.IsType<Theme>(deserializer.Load(SavedPicture(root: "Belvefen.Drawing.Theme")));
    }

    // A FindSerializationHandler subscriber supplies a handler by name; a type it does not answer stays missing.
    [Fact]
    public void HandlerFoundByTheEventIsUsedForThatTypeOnly()
    {
        var deserializer = new Deserializer();
        // The subscriber answers OldShape with Ellipse's handler, so that object's Bounds are read
        // into an Ellipse; OldFill gets no answer and stays missing.
        deserializer.FindSerializationHandler += (sender, e) =>
        {
            if (e.TypeName == OldShape)
                e.SerializationHandler = SerializationManager.FindHandler(typeof(Ellipse));
        };
        var picture = (Picture)deserializer.Load(SavedPicture());

        Assert.Equal(new FRectangle(10, 20, 30, 40), picture.Elements.OfType<Ellipse>().Single().Bounds);
        Assert.Equal(OldFill, deserializer.MissingHandlers.Single().Type);
    }

    // Repair writes the stream again with the replacement names, in the stream's own diagnostic mode;
    // it then loads with nothing missing.
    [Theory]
    [InlineData(SerializationDiagnosticMode.Off)]
    [InlineData(SerializationDiagnosticMode.On)]
    public void RepairReplacesMissingTypesAndFiles(SerializationDiagnosticMode mode)
    {
        var deserializer = new Deserializer();
        MemoryStream saved = SavedPicture(mode);
        // This first load only fills MissingHandlers and MissingFiles; its result is not used.
        deserializer.Load(saved);
        foreach (MissingHandler missing in deserializer.MissingHandlers)
            missing.ReplacementType = missing.Type == OldShape ? "Belvefen.Drawing.Ellipse" : "Belvefen.Drawing.Styles.SolidFill";
        // An existing temporary file is named as the replacement, so the reload finds no missing
        // file.
        string file = Path.GetTempFileName();
        try
        {
            deserializer.MissingFiles.Single().ReplacementName = file;
            var repaired = new MemoryStream();
            // Rewound because the first Load has already moved the stream's position.
            saved.Position = 0;
            new Serializer().Repair(saved, repaired, deserializer.MissingHandlers, deserializer.MissingFiles);
            repaired.Position = 0;
            // The same deserializer is reused, so the empty lists below come from this second
            // load.
            var picture = (Picture)deserializer.Load(repaired);

            // Both elements load now: the Rectangle, and the old shape read as an Ellipse whose
            // fill came in as a SolidFill.
            Assert.Equal(2, picture.Elements.Count);
            Assert.IsType<SolidFill>(picture.Elements.OfType<Ellipse>().Single().Fill);
            Assert.Empty(deserializer.MissingHandlers);
            Assert.Empty(deserializer.MissingFiles);
        }
        finally
        {
            File.Delete(file);
        }
    }

    // With nothing to repair, a file is left as it was.
    [Fact]
    public void RepairWithNothingToRepairKeepsTheFile()
    {
        string path = Path.GetTempFileName();
        try
        {
            File.WriteAllBytes(path, SavedPicture().ToArray());
            // Calls the path overload of Repair with empty collections; the file is compared with
            // a fresh SavedPicture, which matches because SavedPicture writes the same bytes on
            // every call.
            new Serializer().Repair(path, new MissingHandlerCollection(), new MissingFileCollection());
            Assert.Equal(SavedPicture().ToArray(), File.ReadAllBytes(path));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
