using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;
using Xunit;
using Rect = Belvefen.Drawing.Rectangle;

public class InputTests
{
    // A Canvas that receives the control's mouse input as Windows Forms delivers it.
    class InputCanvas : Canvas
    {
        public void Move(int x, int y)
        {
            OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
            // A move is logged only after this wait, so each Move must pump before the log is
            // read.
            Pump(50); // moves reach the Picture when the application is idle
        }
        public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        public void Release(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        /// <summary>
        /// A delta of 120 is one wheel notch.
        /// </summary>
        public void Wheel(int x, int y) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, x, y, 120)); }
        public void RaiseClick() { OnClick(EventArgs.Empty); }
        /// <summary>
        /// Click comes between MouseDown and MouseUp, the order the expected logs rely on.
        /// </summary>
        public void ClickAt(int x, int y) { Press(x, y); RaiseClick(); Release(x, y); }
        public void DoubleClickAt(int x, int y) { Press(x, y); OnDoubleClick(EventArgs.Empty); Release(x, y); }
    }

    static void Pump(int ms)
    {
        var watch = Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < ms)
            Application.DoEvents();
    }

    readonly List<string> log = new List<string>();

    void Hook(Element e, string name)
    {
        e.MouseEnter += (s, a) => log.Add(name + " Enter");
        e.MouseLeave += (s, a) => log.Add(name + " Leave");
        e.MouseDown += (s, a) => log.Add(name + " Down");
        e.MouseUp += (s, a) => log.Add(name + " Up");
        e.MouseWheel += (s, a) => log.Add(name + " Wheel");
        e.MouseHover += (s, a) => log.Add(name + " Hover");
        e.Click += (s, a) => log.Add(name + " Click");
        e.DoubleClick += (s, a) => log.Add(name + " DoubleClick");
    }

    /// <summary>
    /// Returns the events logged since the last call, joined by ", ", and clears the log. It
    /// returns "" when nothing was raised.
    /// </summary>
    string Take()
    {
        string s = string.Join(", ", log);
        log.Clear();
        return s;
    }

    // A rectangle under an ellipse, and a group with one child; all filled, in a 400x300 Canvas.
    void Run(Action<InputCanvas, Picture, Rect, Ellipse, Group, Rect> body)
    {
        var picture = new Picture();
        var rect = new Rect { Bounds = new FRectangle(20, 20, 200, 150), Fill = new SolidFill(Color.LightBlue) };
        var ellipse = new Ellipse { Bounds = new FRectangle(150, 100, 150, 120), Fill = new SolidFill(Color.Orange) };
        var group = new Group();
        var child = new Rect { Bounds = new FRectangle(250, 30, 100, 60), Fill = new SolidFill(Color.Green) };
        group.Elements.Add(child);
        picture.Elements.Add(rect);
        picture.Elements.Add(ellipse);
        picture.Elements.Add(group);
        Hook(picture, "picture"); Hook(rect, "rect"); Hook(ellipse, "ellipse"); Hook(group, "group"); Hook(child, "child");
        using (var form = new Form { ClientSize = new Size(400, 300) })
        {
            var canvas = new InputCanvas { Dock = DockStyle.Fill, Picture = picture };
            form.Controls.Add(canvas);
            form.Show();
            canvas.Refresh(); // hit testing uses what the last paint drew
            Pump(50);
            // Drops any events raised while the form was being shown.
            Take();
            body(canvas, picture, rect, ellipse, group, child);
        }
    }

    [Fact]
    public void CanvasRaisesElementMouseEventsForTheTopmostElementHit()
    {
        Run((canvas, picture, rect, ellipse, group, child) =>
        {
            int clicks = 0, hovers = 0;
            canvas.PictureClick += (s, a) => clicks++;
            canvas.PictureMouseHover += (s, a) => hovers++;
            canvas.Move(100, 60);
            // Each event reaches the hit element first and then its ancestors, ending at the
            // picture.
            Assert.Equal("rect Enter, picture Enter", Take());
            canvas.Move(200, 150); // inside both: the ellipse is drawn on top
            // The picture stays entered, so only the hit element changes.
            Assert.Equal("rect Leave, ellipse Enter", Take());
            canvas.ClickAt(200, 150);
            // PictureClick is raised once per click, however many elements get Click.
            Assert.Equal("ellipse Down, picture Down, ellipse Click, picture Click, ellipse Up, picture Up", Take());
            Assert.Equal(1, clicks);
            canvas.DoubleClickAt(200, 150);
            Assert.Equal("ellipse Down, picture Down, ellipse DoubleClick, picture DoubleClick, ellipse Up, picture Up", Take());
            canvas.Wheel(200, 150);
            Assert.Equal("ellipse Wheel, picture Wheel", Take());
            canvas.Move(300, 60);
            // The child is hit, so its group is entered too.
            Assert.Equal("ellipse Leave, child Enter, group Enter", Take());
            int hoverTime = Picture.MouseHoverTime;
            // MouseHoverTime is static and shared by every Picture. It is restored in finally, so
            // a failure here leaves other tests at the usual delay.
            Picture.MouseHoverTime = 0;
            try { Pump(200); } finally { Picture.MouseHoverTime = hoverTime; }
            Assert.Equal("child Hover, group Hover, picture Hover", Take());
            Assert.Equal(1, hovers);
            // Where no element is hit, nothing is raised but the leaves.
            canvas.Move(50, 250);
            Assert.Equal("child Leave, group Leave, picture Leave", Take());
            canvas.ClickAt(50, 250);
            canvas.Wheel(50, 250);
            // With nothing hit, click and wheel log nothing and PictureClick does not fire.
            Assert.Equal("", Take());
            Assert.Equal(1, clicks);
        });
    }

    [Fact]
    public void HandledCaptureAndClickTargets()
    {
        Run((canvas, picture, rect, ellipse, group, child) =>
        {
            // A handler that marks the event handled stops it going outward.
            child.MouseDown += (s, a) => a.Handled = true;
            canvas.Move(300, 60);
            canvas.Press(300, 60);
            // The group and the picture get no Down, because the child's handler marked the event
            // handled.
            Assert.Equal("child Enter, group Enter, picture Enter, child Down", Take());
            canvas.Release(300, 60);
            Take();
            // Click reaches only the pressed elements: pressed on the rectangle, released on the ellipse.
            canvas.Move(100, 60);
            canvas.Press(100, 60);
            // The pointer is now over the ellipse and outside the rectangle.
            canvas.Move(250, 200);
            Take();
            canvas.RaiseClick();
            // The picture is the only element both pressed and under the pointer, so only the
            // picture gets the Click.
            Assert.Equal("picture Click", Take());
            // A captured element gets the input wherever the pointer is; a disabled one is not hit.
            Assert.True(child.CaptureMouse());
            canvas.Move(50, 250);
            canvas.Release(50, 250);
            // Capture routes Enter and Up to the child and its ancestors, although (50, 250) hits
            // nothing. The picture is already entered, so it logs no Enter.
            Assert.Equal("ellipse Leave, child Enter, group Enter, child Up, group Up, picture Up", Take());
            child.ReleaseMouseCapture();
            ellipse.Enabled = false;
            canvas.Move(200, 150);
            // With the ellipse disabled, (200, 150) hits the rectangle beneath it.
            Assert.Equal("child Leave, group Leave, rect Enter", Take());
        });
    }
}
