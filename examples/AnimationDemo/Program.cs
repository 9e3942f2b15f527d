using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Animation.UILibrary;
using Belvefen.Drawing;

// The library's example: each of the ten pictures on its own Canvas, all advanced by one timer;
// the element clicked on shows in the PropertyGrid.
static class Program
{
    [STAThread]
    static void Main()
    {
        // The [Editor] and [TypeConverter] strings name Belvefen.Drawing.Design with its version and key;
        // as Visual Studio does, the host hands them the built design-time assembly.
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            new AssemblyName(e.Name).Name == "Belvefen.Drawing.Design" ? typeof(Belvefen.Drawing.Design.RootDesigner).Assembly : null;
        Application.EnableVisualStyles();

        var form = new Form { Text = "Animation.UILibrary", Width = 1000, Height = 640 };
        var grid = new PropertyGrid { Dock = DockStyle.Right, Width = 300 };
        var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
        form.Controls.Add(panel);
        form.Controls.Add(grid);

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
        var updates = new Action[]
        {
            ledBar.Update, meter.Update, morpher.Update, movingBox.Update, movingFocus.Update, pipeFlow.Update,
            progressBar.Update, rotatingGradient.Update, scalingPicture.Update, transparentAlarm.Update
        };
        foreach (var picture in new Picture[] { ledBar, meter, morpher, movingBox, movingFocus, pipeFlow,
            progressBar, rotatingGradient, scalingPicture, transparentAlarm })
        {
            var canvas = new Canvas { Picture = picture, Size = new Size(150, 150), BorderStyle = BorderStyle.FixedSingle, AutoSizePicture = true };
            canvas.PictureMouseDown += (sender, e) => grid.SelectedObject = e.AffectedElements[0];
            // A press on no element shows the canvas's Picture itself (its Styles, ImageDataObjects, ...).
            canvas.MouseDown += (sender, e) => { if (!canvas.Picture.HitTest(new Vector(e.X, e.Y), out Element hit)) grid.SelectedObject = canvas.Picture; };
            panel.Controls.Add(canvas);
        }

        int step = 0;
        var timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            ledBar.Led2Alarm = (++step / 20) % 2 == 1;
            foreach (var update in updates)
                update();
        };
        timer.Start();
        Application.Run(form);
    }
}
