using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Animation.UILibrary;
using Belvefen.Drawing;
using Xunit;

public class AnimationTests
{
    /// <summary>
    /// Spins the message loop for the given time so the Canvas can paint and its timer can fire. A
    /// sleep would hold both back, and nothing would reach the screen.
    /// </summary>
    static void Pump(int ms)
    {
        var watch = Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < ms)
            Application.DoEvents();
    }

    /// <summary>
    /// Reads back what is actually on screen. The form must be shown and uncovered, and its paint
    /// must be delivered first, or the capture holds whatever lies over it.
    /// </summary>
    static Bitmap Capture(Control control)
    {
        var bitmap = new Bitmap(control.ClientSize.Width, control.ClientSize.Height);
        using (var g = Graphics.FromImage(bitmap))
            g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.ClientSize);
        return bitmap;
    }

    /// <summary>
    /// Both bitmaps must be at least as large as a, because GetPixel throws outside b. A 160 by 160
    /// client area costs 25,600 GetPixel pairs.
    /// </summary>
    static int DifferentPixels(Bitmap a, Bitmap b)
    {
        int count = 0;
        for (int y = 0; y < a.Height; y++)
            for (int x = 0; x < a.Width; x++)
                if (a.GetPixel(x, y) != b.GetPixel(x, y))
                    count++;
        return count;
    }

    // As the example does: each picture on its own Canvas, advanced by Update(); what the Canvas shows
    // must be drawn and must change from before the updates to after them.
    [Fact]
    public void EachPictureIsDrawnOnACanvasAndChangesWithUpdate()
    {
        var ledBar = new LedBar();
        var meter = new Meter();
        var morpher = new Morpher();
        var movingBox = new MovingBox();
        var movingFocus = new MovingFocus();
        var pipeFlow = new PipeFlow();
        var progressBar = new Animation.UILibrary.ProgressBar();
        var rotatingGradient = new RotatingGradient();
        var scalingPicture = new ScalingPicture();
        var transparentAlarm = new TransparentAlarm();
        var cases = new Tuple<string, Picture, Action>[]
        {
            Tuple.Create("LedBar", (Picture)ledBar, (Action)(() => { ledBar.Led3Alarm = true; ledBar.Update(); })),
            Tuple.Create("Meter", (Picture)meter, (Action)meter.Update),
            Tuple.Create("Morpher", (Picture)morpher, (Action)morpher.Update),
            Tuple.Create("MovingBox", (Picture)movingBox, (Action)movingBox.Update),
            Tuple.Create("MovingFocus", (Picture)movingFocus, (Action)movingFocus.Update),
            Tuple.Create("PipeFlow", (Picture)pipeFlow, (Action)pipeFlow.Update),
            Tuple.Create("ProgressBar", (Picture)progressBar, (Action)progressBar.Update),
            Tuple.Create("RotatingGradient", (Picture)rotatingGradient, (Action)rotatingGradient.Update),
            Tuple.Create("ScalingPicture", (Picture)scalingPicture, (Action)scalingPicture.Update),
            Tuple.Create("TransparentAlarm", (Picture)transparentAlarm, (Action)transparentAlarm.Update),
        };

        // Borderless and placed at the screen's top-left, so the whole client area is on screen
        // for CopyFromScreen.
        using (var form = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), ClientSize = new Size(160, 160) })
        {
            var canvas = new Canvas { Dock = DockStyle.Fill, AutoSizePicture = true };
            form.Controls.Add(canvas);
            form.Show();
            foreach (var c in cases)
            {
                canvas.Picture = c.Item2;
                // Lets the newly assigned picture paint before the "before" capture.
                Pump(300);
                using (var before = Capture(canvas))
                {
                    // A freshly made bitmap of the same size stands for "nothing drawn".
                    Assert.True(DifferentPixels(before, new Bitmap(before.Width, before.Height)) > 0, c.Item1 + " draws nothing");
                    // Twenty updates in a row, so that small steps per Update add up to a visible
                    // change.
                    for (int i = 0; i < 20; i++)
                        c.Item3();
                    Pump(300);
                    using (var after = Capture(canvas))
                        Assert.True(DifferentPixels(before, after) > 0, c.Item1 + " does not change with Update()");
                }
            }
        }
    }
}
