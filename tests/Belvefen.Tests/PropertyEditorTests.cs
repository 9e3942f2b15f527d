using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Animation.UILibrary;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;
using Xunit;
using Rect = Belvefen.Drawing.Rectangle;

// Issue 7: the property editors of Belvefen.Drawing.Design driven as a PropertyGrid in a program
// drives them: the editor comes from the property's [Editor] string, EditValue gets a context and
// a provider with an IWindowsFormsEditorService (and no designer host), and the returned value is
// set back on the element. The editor service shows the form and lets the test use its controls.
public class PropertyEditorTests
{
    /// <summary>
    /// Runs once before any test in the class. The resolver returns null for any other assembly, so
    /// those resolve as usual.
    /// </summary>
    static PropertyEditorTests()
    {
        // As the example does (and Visual Studio): the version and key of the [Editor] strings
        // resolve to the built design-time assembly.
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            new AssemblyName(e.Name).Name == "Belvefen.Drawing.Design" ? typeof(Belvefen.Drawing.Design.RootDesigner).Assembly : null;
    }

    /// <summary>
    /// Plays both the property grid's context and its editor service. GetService offers nothing
    /// else, so editors run with no designer host.
    /// </summary>
    sealed class GridHost : ITypeDescriptorContext, IWindowsFormsEditorService
    {
        readonly Func<Form, DialogResult> user;
        public GridHost(object instance, PropertyDescriptor property, Func<Form, DialogResult> user)
        {
            Instance = instance;
            PropertyDescriptor = property;
            this.user = user;
        }
        public object Instance { get; }
        public PropertyDescriptor PropertyDescriptor { get; }
        public IContainer Container => null;
        /// <summary>
        /// Returning true lets the editor go ahead with the change.
        /// </summary>
        public bool OnComponentChanging() => true;
        public void OnComponentChanged() { }
        public object GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null;
        public void CloseDropDown() { }
        /// <summary>
        /// Edit asserts a Modal edit style, so no drop-down is ever shown.
        /// </summary>
        public void DropDownControl(Control control) { }
        /// <summary>
        /// The dialog is shown modeless so the test callback can use its controls. Its result
        /// stands in for the user's choice.
        /// </summary>
        public DialogResult ShowDialog(Form dialog)
        {
            dialog.Show();
            // Lets the shown form create its controls before the callback touches them.
            Application.DoEvents();
            try
            {
                return user(dialog);
            }
            finally
            {
                // Hidden in finally, so a failing assertion does not leave the dialog on screen.
                dialog.Hide();
            }
        }
    }

    // What the grid does on "...": GetEditor, EditValue, SetValue.
    static object Edit(object instance, string property, Func<Form, DialogResult> user)
    {
        PropertyDescriptor pd = TypeDescriptor.GetProperties(instance)[property];
        var editor = (UITypeEditor)pd.GetEditor(typeof(UITypeEditor));
        Assert.NotNull(editor);
        var host = new GridHost(instance, pd, user);
        Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(host));
        // The value is set back only when the property is writable. A read-only collection
        // property must be changed in place by the editor.
        object value = editor.EditValue(host, host, pd.GetValue(instance));
        if (!pd.IsReadOnly)
            pd.SetValue(instance, value);
        return value;
    }

    /// <summary>
    /// Reads a dialog's field by name, so renaming that field breaks the tests that use it.
    /// </summary>
    static T Field<T>(object form, string name) =>
        (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

    /// <summary>
    /// Searches depth-first in control order and returns null when no button has the text.
    /// </summary>
    static Button FindButton(Control parent, string text) =>
        parent.Controls.Cast<Control>().Select(c => c as Button != null && c.Text == text ? (Button)c : FindButton(c, text))
            .FirstOrDefault(b => b != null);

    [Fact]
    public void EditorsAndConvertersNamedByStringResolve()
    {
        foreach (Type type in new[] { typeof(Stroke), typeof(Fill), typeof(TextAppearance), typeof(RenderAppearance),
            typeof(StyleCollection), typeof(ThemeReferenceCollection), typeof(ImageDataCollection), typeof(SegmentCollection) })
            Assert.True(TypeDescriptor.GetEditor(type, typeof(UITypeEditor))?.GetType().Assembly == typeof(Belvefen.Drawing.Design.RootDesigner).Assembly, type.Name);

        TypeConverter unit = TypeDescriptor.GetProperties(typeof(Picture))["PageUnit"].Converter;
        Assert.Equal("GraphicsUnitConverter", unit.GetType().Name);
        // World is left out of the offered units; Pixel is kept.
        Assert.DoesNotContain(GraphicsUnit.World, unit.GetStandardValues().Cast<GraphicsUnit>());
        Assert.Contains(GraphicsUnit.Pixel, unit.GetStandardValues().Cast<GraphicsUnit>());
    }

    [Fact]
    public void StrokeDialogWritesTheWidthChosenAndCancelKeepsTheStroke()
    {
        var rect = new Rect();
        Stroke before = rect.Stroke;
        Edit(rect, "Stroke", form =>
        {
            // While open, the shape draws the dialog's copy.
            Assert.NotSame(before, rect.Stroke);
            Field<ComboBox>(form, "_widthBox").SelectedIndex = 5;
            return DialogResult.Cancel;
        });
        // After Cancel the shape holds the very Stroke it had before, not an equal copy.
        Assert.Same(before, rect.Stroke);

        Edit(rect, "Stroke", form =>
        {
            ComboBox width = Field<ComboBox>(form, "_widthBox");
            // The last width offered is 8.
            width.SelectedIndex = width.Items.Count - 1;
            return DialogResult.OK;
        });
        Assert.Equal(8f, rect.Stroke.Width);
    }

    [Fact]
    public void TextAppearanceAndRenderAppearanceDialogsWriteTheirChoice()
    {
        var rect = new Rect();
        Edit(rect, "TextAppearance", form =>
        {
            Field<CheckBox>(form, "_boldBox").Checked = true;
            return DialogResult.Cancel;
        });
        // After Cancel the TextAppearance may still be null, which also counts as not bold.
        Assert.False(rect.TextAppearance != null && rect.TextAppearance.Bold);
        Edit(rect, "TextAppearance", form =>
        {
            Field<CheckBox>(form, "_boldBox").Checked = true;
            return DialogResult.OK;
        });
        Assert.True(rect.TextAppearance.Bold);

        Edit(rect, "RenderAppearance", form =>
        {
            ComboBox box = Field<ComboBox>(form, "_smoothingModeBox");
            // EnumValue is reached by reflection because the field is read here only as a
            // ComboBox.
            box.GetType().GetProperty("EnumValue").SetValue(box, SmoothingMode.AntiAlias);
            return DialogResult.OK;
        });
        Assert.True(rect.RenderAppearance.SmoothingModeIsSet);
        Assert.Equal(SmoothingMode.AntiAlias, rect.RenderAppearance.SmoothingMode);
    }

    [Fact]
    public void StyleCollectionEditorKeepsAnAddedStyleOnOkOnly()
    {
        var picture = new LedBar();
        int count = picture.Styles.Count;
        Edit(picture, "Styles", form =>
        {
            FindButton(form, "Add").PerformClick();
            ((Button)form.CancelButton).PerformClick();
            return form.DialogResult;
        });
        Assert.Equal(count, picture.Styles.Count);

        Edit(picture, "Styles", form =>
        {
            FindButton(form, "Add").PerformClick();
            ((Button)form.AcceptButton).PerformClick();
            return form.DialogResult;
        });
        Assert.Equal(count + 1, picture.Styles.Count);
    }

    [Fact]
    public void ImageDataCollectionEditorKeepsAnAddedImageDataOnOkOnly()
    {
        var picture = new LedBar();
        Edit(picture, "ImageDataObjects", form =>
        {
            // The text must match exactly, including the & mnemonic.
            FindButton(form, "Add D&ynamic").PerformClick();
            return DialogResult.Cancel;
        });
        Assert.Empty(picture.ImageDataObjects);

        // A style added before the edit must survive it. The dynamic entry is added under the name
        // "Temp".
        picture.ImageDataObjects.Add(new ImageData("kept"));
        Edit(picture, "ImageDataObjects", form =>
        {
            FindButton(form, "Add D&ynamic").PerformClick();
            return DialogResult.OK;
        });
        // Sorted, so the assertion does not depend on where the new entry is placed.
        Assert.Equal(new[] { "kept", "Temp" }, picture.ImageDataObjects.Cast<ImageData>().Select(d => d.Name).OrderBy(n => n));
    }

    [Fact]
    public void PointCollectionEditorAppliesOnOkWithoutADesignerHost()
    {
        var line = new Polyline();
        line.Points.Add(new Belvefen.Drawing.Vector(0, 0));
        line.Points.Add(new Belvefen.Drawing.Vector(10, 0));
        line.Points.Add(new Belvefen.Drawing.Vector(10, 10));
        Func<Form, DialogResult> deleteOne(DialogResult result) => form =>
        {
            Field<Button>(form, "DeleteBtn").PerformClick();
            return result;
        };
        Edit(line, "Points", deleteOne(DialogResult.Cancel));
        Assert.Equal(3, line.Points.Count);
        Edit(line, "Points", deleteOne(DialogResult.OK));
        Assert.Equal(2, line.Points.Count);
    }
    // The segment editor lies behind the Lite check of SegmentCollectionEditor; behind it, as the
    // point editor is given its shape's points, it is given a path's segments. The first shows as
    // the figure's start, and a point changed there comes back.
    [Fact]
    public void SegmentEditorShowsAPathsSegmentsAndHandsBackAChangedPoint()
    {
        var path = new Belvefen.Drawing.Path();
        path.Segments.Add(new Segment(new Belvefen.Drawing.Vector(0, 0)));
        path.Segments.Add(new Segment(new Belvefen.Drawing.Vector(50, 0), false));
        path.Segments.Add(new Segment(new Belvefen.Drawing.Vector(50, 50), false));
        path.Segments.Add(new Segment(new Belvefen.Drawing.Vector(40, 60), new Belvefen.Drawing.Vector(10, 60), new Belvefen.Drawing.Vector(0, 50), true));
        // The form lives in the design assembly's global namespace and has a non-public
        // constructor, hence the true argument.
        var type = typeof(Belvefen.Drawing.Design.RootDesigner).Assembly.GetType("SegmentListEditorForm");
        using (var editor = (Form)Activator.CreateInstance(type, true))
        {
            var segments = (SegmentCollection)type.GetMethod("GetSegments").Invoke(editor, null);
            // The editor receives copies of the path's segments in its own collection.
            path.Segments.CopyTo(segments);
            editor.Show();
            Application.DoEvents();
            // Reversed so that boxes[0] belongs to the first segment; the Start check and the row
            // of boxes[2] rely on this order.
            Control[] boxes = Enumerable.Reverse(editor.Controls.Find("_typeBox", true)).ToArray();
            Assert.Equal(4, boxes.Length);
            Assert.Equal(SegmentType.Start, boxes[0].GetType().GetProperty("EnumValue").GetValue(boxes[0]));
            TextBox x = (TextBox)boxes[2].Parent.Controls.Find("_pointX", true).Single();
            x.Focus();
            x.Text = "70";
            // Moving focus to another row lets the typed text be taken in, as tabbing away would.
            boxes[3].Focus();
            segments = (SegmentCollection)type.GetMethod("GetSegments").Invoke(editor, null);
            Assert.Equal(new[] { SegmentType.Start, SegmentType.Line, SegmentType.Line, SegmentType.Bezier }, segments.Cast<Segment>().Select(s => s.Type).ToArray());
            // The third segment's point (50, 50) comes back with X changed to 70.
            Assert.Equal(new Belvefen.Drawing.Vector(70, 50), segments[2].Point);
            // The Bezier segment's Closed flag survives the round trip through the editor.
            Assert.True(segments[3].Closed);
        }
    }
}
