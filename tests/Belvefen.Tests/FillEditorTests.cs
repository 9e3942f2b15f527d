using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Belvefen.Drawing.Styles;
using Xunit;

public class FillEditorTests
{
	// Stands in for the PropertyGrid: the context of the Fill property of one shape, and the
	// editor service whose ShowDialog shows the form and lets the test act in it while it is open.
	private sealed class Grid : ITypeDescriptorContext, IWindowsFormsEditorService
	{
		private readonly object instance;
		private readonly PropertyDescriptor property;
		private readonly Func<Form, DialogResult> user;

		public Grid(object instance, Func<Form, DialogResult> user)
		{
			this.instance = instance;
			this.property = TypeDescriptor.GetProperties(instance)["Fill"];
			this.user = user;
		}

		public IContainer Container => null;
		public object Instance => this.instance;
		public PropertyDescriptor PropertyDescriptor => this.property;
		public bool OnComponentChanging() => true;
		public void OnComponentChanged() { }
		public object GetService(Type t) => t == typeof(IWindowsFormsEditorService) ? this : null;
		public void CloseDropDown() { }
		public void DropDownControl(Control c) { }

		public DialogResult ShowDialog(Form form)
		{
			DialogResult result = DialogResult.None;
			form.Shown += (s, e) => { result = this.user(form); form.Close(); };
			form.ShowDialog();
			return result;
		}

		// What the grid does on a click of the "..." button.
		public object Edit()
		{
			var editor = (UITypeEditor)this.property.GetEditor(typeof(UITypeEditor));
			object value = editor.EditValue(this, this, this.property.GetValue(this.instance));
			this.property.SetValue(this.instance, value);
			return value;
		}
	}

	private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

	private static System.Collections.Generic.IEnumerable<Control> All(Control parent) =>
		parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

	private static LinearGradientFill RotatedGradient()
	{
		// 438 degrees, as the RotatingGradient picture leaves it after a few seconds.
		return new LinearGradientFill { StartColor = Color.White, EndColor = Color.Blue, Angle = 438f };
	}

	// The user opens the editor on a shape with a rotated gradient, picks the solid page, clicks
	// the colour button and chooses Red in the web list of the drop-down, then OK.
	[Fact]
	public void ColourChosenOnTheSolidPageIsTheShapesFillAfterOk()
	{
		var shape = new Belvefen.Drawing.Ellipse { Fill = RotatedGradient() };
		Point below = Point.Empty, shownAt = Point.Empty;
		var grid = new Grid(shape, form =>
		{
			var tabs = Find<TabControl>(form, "_tabControl");
			tabs.SelectedTab = Find<TabPage>(form, "_solidPage");
			var button = Find<Button>(form, "_colorButton");
			button.PerformClick();
			Form picker = Application.OpenForms.Cast<Form>().Single(f => f is ColorPickerForm && f.Visible);
			below = button.Parent.PointToScreen(new Point(button.Left, button.Bottom));
			shownAt = picker.Location;
			var web = ((TabControl)picker.Controls[0].Controls[0]).TabPages[1];
			var list = web.Controls.OfType<ListBox>().Single();
			list.SelectedItem = Color.Red;
			typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(list, new object[] { new KeyEventArgs(Keys.Return) });
			return DialogResult.OK;
		});

		grid.Edit();

		Assert.Equal(below, shownAt);
		var fill = Assert.IsType<SolidFill>(shape.Fill);
		Assert.Equal(Color.Red.ToArgb(), fill.Color.ToArgb());
	}

	[Fact]
	public void CancelKeepsTheFillThePageShowedMeanwhile()
	{
		var old = RotatedGradient();
		var shape = new Belvefen.Drawing.Ellipse { Fill = old };
		Fill shownWhileOpen = null;
		var grid = new Grid(shape, form =>
		{
			Find<TabControl>(form, "_tabControl").SelectedTab = Find<TabPage>(form, "_hatchPage");
			shownWhileOpen = shape.Fill;
			return DialogResult.Cancel;
		});

		grid.Edit();

		Assert.IsType<HatchFill>(shownWhileOpen);
		Assert.Same(old, shape.Fill);
		Assert.Equal(438f, ((LinearGradientFill)shape.Fill).Angle);
	}

	// OK on the linear gradient page hands back the angle typed there, still defined by bounds; in
	// points mode a new length moves the end point.
	[Fact]
	public void LinearGradientPageHandsBackWhatWasEditedOnOk()
	{
		Func<Fill, string, string, Fill> edit = (fill, box, text) =>
		{
			var shape = new Belvefen.Drawing.Ellipse { Fill = fill };
			new Grid(shape, form =>
			{
				var page = Find<TabPage>(form, "_linearGradientPage");
				Find<TabControl>(form, "_tabControl").SelectedTab = page;
				Control typed = Find<Control>(page, box), ok = Find<Button>(form, "_okButton");
				typed.Focus();
				typed.Text = text;
				ok.Focus();
				((Button)ok).PerformClick();
				return DialogResult.OK;
			}).Edit();
			return shape.Fill;
		};
		var angled = Assert.IsType<LinearGradientFill>(edit(RotatedGradient(), "_angleBox", "30"));
		Assert.Equal(30f, angled.Angle);
		Assert.False(angled.DefinedByPoints);

		// Points and back to bounds: the angle type shown is the one the fill has again.
		var toggled = new Belvefen.Drawing.Ellipse { Fill = RotatedGradient() };
		object shownType = null;
		new Grid(toggled, form =>
		{
			var page = Find<TabPage>(form, "_linearGradientPage");
			Find<TabControl>(form, "_tabControl").SelectedTab = page;
			Find<RadioButton>(page, "_pointsRadio").Checked = true;
			Find<RadioButton>(page, "_boundsRadio").Checked = true;
			shownType = ((EnumComboBox)Find<Control>(page, "_angleTypeBox")).EnumValue;
			return DialogResult.OK;
		}).Edit();
		Assert.Equal(((LinearGradientFill)toggled.Fill).AngleType, shownType);

		var points = new LinearGradientFill { StartPoint = new Belvefen.Drawing.Vector(0, 0), EndPoint = new Belvefen.Drawing.Vector(3, 4) };
		var longer = Assert.IsType<LinearGradientFill>(edit(points, "_lengthBox", "10"));
		Assert.True(longer.DefinedByPoints);
		Assert.Equal(6, longer.EndPoint.X, 4);
		Assert.Equal(8, longer.EndPoint.Y, 4);
	}

	// Each page has room for its controls, and the hatch list offers every style once.
	[Fact]
	public void PagesShowAllTheirControls()
	{
		var shape = new Belvefen.Drawing.Ellipse { Fill = RotatedGradient() };
		new Grid(shape, form =>
		{
			foreach (TabPage page in Find<TabControl>(form, "_tabControl").TabPages)
				Assert.True(page.Controls[0].PreferredSize.Height <= page.ClientSize.Height, page.Text);
			var styles = Find<ComboBox>(form, "_hatchStyleBox").Items.OfType<HatchStyle>().ToList();
			Assert.Contains(HatchStyle.Horizontal, styles);
			Assert.Contains(HatchStyle.Cross, styles);
			Assert.Equal(styles.Count, styles.Distinct().Count());
			return DialogResult.Cancel;
		}).Edit();
	}

	// "More Colors..." in the drop-down opens the colour dialog; closing it leaves the editor open.
	[Fact]
	public void MoreColorsOpensTheColourDialog()
	{
		var shape = new Belvefen.Drawing.Ellipse { Fill = new SolidFill(Color.Red) };
		bool dialogShown = false;
		new Grid(shape, form =>
		{
			Find<Button>(form, "_colorButton").PerformClick();
			Form picker = Application.OpenForms.Cast<Form>().Single(f => f is ColorPickerForm && f.Visible);
			((TabControl)picker.Controls[0].Controls[0]).SelectedIndex = 0;
			var known = Application.OpenForms.Cast<Form>().ToList();
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !known.Contains(f));
				if (dialog == null)
					return;
				timer.Stop();
				dialogShown = true;
				dialog.DialogResult = DialogResult.Cancel;
			};
			timer.Start();
			((Button)All(picker).Single(c => c.Text == "More Colors...")).PerformClick();
			timer.Dispose();
			return DialogResult.Cancel;
		}).Edit();
		Assert.True(dialogShown);
	}

	// The focus point handle in the path gradient samples is picked up for dragging.
	[Fact]
	public void PathGradientHandleIsDragged()
	{
		using (var canvas = new AntiAliasCanvas())
		{
			var handle = new PointHandle();
			handle.SetPosition(new Belvefen.Drawing.Vector(20f, 20f));
			canvas.Elements.Add(handle);
			canvas.HitTest(new Point(22, 21), out ItemRendererBase child);
			Assert.Same(handle, child);
		}
	}
}
