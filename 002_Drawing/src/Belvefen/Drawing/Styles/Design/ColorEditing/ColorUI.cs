/*
 * Tabbed color picker with a custom palette tab, a web tab listing Color's named colors and a
 * system tab listing SystemColors. The color tables are static and shared: custom colors are read
 * from the registry at type initialization and written back by SaveCustomColors, while the web and
 * system lists are built on first use. List clicks, Enter, palette changes and the not-set buttons
 * update selectedColor and colorSelected, then raise SelectedColorChanged. Start should run before
 * showing so the control is sized and, on the first call, moved to the tab holding SelectedColor.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.CompilerServices;

#pragma warning disable 1591
#pragma warning disable 1573

#nullable disable
namespace Belvefen.Drawing.Styles.Design.ColorEditing
{
  using Rectangle = System.Drawing.Rectangle;
  public class ColorUI : Control
  {
    /// <summary>
    /// Sixteen entries shared by all instances; the same array reference is passed to the palette.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly Color[] customColors = ColorUI.LoadCustomColors();
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static Color[] webColors;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static Color[] systemColors;
    /// <summary>
    /// Cleared when a list's font changes so OnDrawColorItem resets that list's item height on its
    /// next draw.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool webItemHeightSet;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool systemItemHeightSet;
    /// <summary>
    /// True when a real color is chosen, false while the not-set option is in effect.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool colorSelected;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color selectedColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool allowNotSet;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool firstStart;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ColorUI.ColorTabControl tabControl;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TabPage customPage;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TabPage webPage;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private TabPage systemPage;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private global::ColorPalette palette;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ListBox webList;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ListBox systemList;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private global::ChoiceRadioButton systemNotSetButton;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private global::ChoiceRadioButton webNotSetButton;

    public ColorUI()
    {
      this.webItemHeightSet = false;
      this.systemItemHeightSet = false;
      this.allowNotSet = true;
      this.firstStart = true;
      this.InitializeTabs();
      this.UpdateItemHeights();
    }

    /// <summary>
    /// Defaults to SolidFill.DefaultColor followed by fifteen whites. The registry value must hold
    /// exactly sixteen space-separated hex ARGB values or the defaults stand; "ff000000" parses to
    /// -16777216, which Color.FromArgb makes opaque black. Any exception returns the array as
    /// filled so far.
    /// </summary>
    private static Color[] LoadCustomColors()
    {
      Color[] colorArray = new Color[16];
      try
      {
        colorArray[0] = SolidFill.DefaultColor;
        for (int index = 1; index < colorArray.Length; ++index)
          colorArray[index] = Color.White;
        string str;
        using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\Belvefen Software Corporation\\VG.net\\"))
        {
          if (registryKey == null)
            return colorArray;
          str = registryKey.GetValue("Colors", "") as string;
        }
        if (string.IsNullOrEmpty(str))
          return colorArray;
        string[] strArray = str.Split(' ');
        if (strArray.Length != colorArray.Length)
          return colorArray;
        for (int index = 0; index < colorArray.Length; ++index)
        {
          string s = strArray[index];
          int result;
          try
          {
            // Base-16 parsing reads all 32 bits as two's complement, matching how SaveCustomColors
            // writes negative ARGB values.
            result = Convert.ToInt32(s, 16 /*0x10*/);
          }
          catch (InvalidCastException)
          {
            continue;
          }
          colorArray[index] = Color.FromArgb(result);
        }
        return colorArray;
      }
      catch
      {
        return colorArray;
      }
    }

    /// <summary>
    /// Writes the shared colors as space-separated lowercase hex; a negative int formats as its
    /// two's complement, so opaque red (-65536) becomes "ffff0000", which LoadCustomColors reads
    /// back. Every failure is ignored.
    /// </summary>
    internal static void SaveCustomColors()
    {
      try
      {
        string str = "";
        for (int index = 0; index < ColorUI.GetCustomColors().Length; ++index)
        {
          str += ColorUI.GetCustomColors()[index].ToArgb().ToString("x", (IFormatProvider) CultureInfo.InvariantCulture);
          if (index != ColorUI.GetCustomColors().Length - 1)
            str += " ";
        }
        using (RegistryKey registryKey = Registry.LocalMachine.CreateSubKey("Software\\Belvefen Software Corporation\\VG.net\\"))
        {
          if (registryKey == null)
            return;
          registryKey.SetValue("Colors", str);
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Built once from Color's public static Color properties and sorted with ColorComparer, then
    /// reused.
    /// </summary>
    private static Color[] GetWebColors()
    {
      if (ColorUI.webColors == null)
      {
        ColorUI.webColors = ColorUI.GetStaticColors(typeof (Color));
        Array.Sort(ColorUI.webColors, new global::ColorComparer());
      }
      return ColorUI.webColors;
    }

    private static Color[] GetCustomColors() => ColorUI.customColors;

    private static Color[] GetSystemColors()
    {
      if (ColorUI.systemColors == null)
      {
        ColorUI.systemColors = ColorUI.GetStaticColors(typeof (SystemColors));
        Array.Sort(ColorUI.systemColors, new global::ColorNameComparer());
      }
      return ColorUI.systemColors;
    }

    /// <summary>
    /// The mask combines to Public plus Static, so only public static getters are read, each with a
    /// null target.
    /// </summary>
    private static Color[] GetStaticColors(Type type)
    {
      ArrayList arrayList = new ArrayList();
      MethodAttributes methodAttributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Static;
      foreach (PropertyInfo property in type.GetProperties())
      {
        if (property.PropertyType == typeof (Color))
        {
          MethodInfo getMethod = property.GetGetMethod();
          if (!(getMethod == (MethodInfo) null) && (getMethod.Attributes & methodAttributes) == methodAttributes)
            arrayList.Add(property.GetValue(null, null));
        }
      }
      return (Color[]) arrayList.ToArray(typeof (Color));
    }

    /// <summary>
    /// Replaces a color with the first web color of equal ARGB so palette picks carry a name, for
    /// example FromArgb(255, 255, 0, 0) becomes Color.Red. Among named colors sharing a value, the
    /// earliest in the sorted list wins; with no match the color is returned unchanged.
    /// </summary>
    private static Color ToKnownColor(Color color)
    {
      Color[] colorArray = ColorUI.GetWebColors();
      int num = color.ToArgb();
      for (int index = 0; index < colorArray.Length; ++index)
      {
        Color known = colorArray[index];
        if (known.ToArgb() == num)
          return known;
      }
      return color;
    }

    public event EventHandler SelectedColorChanged;

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        this.SelectedColorChanged = (EventHandler) null;
      base.Dispose(disposing);
    }

    /// <summary>
    /// The system tab starts selected until Start switches to the web tab. Both lists share click,
    /// draw and key handlers, but only the system list reports font changes. Each list is added
    /// before its not-set button, so it is its page's first child and receives focus from
    /// OnSelectedTabChanged.
    /// </summary>
    private void InitializeTabs()
    {
      this.customPage = new TabPage("Custom");
      this.webPage = new TabPage("Web");
      this.webPage.Layout += new LayoutEventHandler(this.OnWebPageLayout);
      this.systemPage = new TabPage("System");
      this.systemPage.Layout += new LayoutEventHandler(this.OnSystemPageLayout);
      this.tabControl = new ColorUI.ColorTabControl();
      this.tabControl.TabPages.Add(this.customPage);
      this.tabControl.TabPages.Add(this.webPage);
      this.tabControl.TabPages.Add(this.systemPage);
      this.tabControl.TabStop = false;
      this.tabControl.SelectedTab = this.systemPage;
      this.tabControl.SelectedIndexChanged += new EventHandler(this.OnSelectedTabChanged);
      this.tabControl.Dock = DockStyle.Fill;
      this.tabControl.Resize += new EventHandler(this.OnTabControlResize);
      this.systemList = new ColorUI.ColorListBox();
      this.systemList.Click += new EventHandler(this.OnListClick);
      this.systemList.DrawItem += new DrawItemEventHandler(this.OnDrawColorItem);
      this.systemList.KeyDown += new KeyEventHandler(this.OnListKeyDown);
      this.systemList.FontChanged += new EventHandler(this.OnListFontChanged);
      this.webList = new ColorUI.ColorListBox();
      this.webList.Click += new EventHandler(this.OnListClick);
      this.webList.DrawItem += new DrawItemEventHandler(this.OnDrawColorItem);
      this.webList.KeyDown += new KeyEventHandler(this.OnListKeyDown);
      this.systemNotSetButton = this.CreateNotSetButton();
      this.webNotSetButton = this.CreateNotSetButton();
      object[] items1 = new object[ColorUI.GetWebColors().Length];
      ColorUI.GetWebColors().CopyTo(items1, 0);
      this.webList.Items.AddRange(items1);
      object[] items2 = new object[ColorUI.GetSystemColors().Length];
      ColorUI.GetSystemColors().CopyTo(items2, 0);
      this.systemList.Items.AddRange(items2);
      this.palette = new global::ColorPalette(this, ColorUI.GetCustomColors());
      this.palette.AddSelectionChanged(new EventHandler(this.OnPaletteColorChanged));
      this.customPage.Controls.Add(this.palette);
      this.systemPage.Controls.Add(this.systemList);
      this.systemPage.Controls.Add(this.systemNotSetButton);
      this.webPage.Controls.Add(this.webList);
      this.webPage.Controls.Add(this.webNotSetButton);
      this.Controls.Add(this.tabControl);
    }

    private global::ChoiceRadioButton CreateNotSetButton()
    {
      global::ChoiceRadioButton radioButton = new global::ChoiceRadioButton();
      radioButton.Text = Belvefen.Drawing.Design.Strings.DefaultString;
      radioButton.Size = new Size(368, 64 /*0x40*/);
      radioButton.Location = new Point(16, 16);
      radioButton.IsChecked = false;
      global::ChoiceRadioButton button = radioButton;
      button.AddCheckedChanged(new EventHandler(this.OnNotSetChanged));
      return button;
    }

    public bool ColorSelected
    {
      get => this.colorSelected;
      // Keeps both not-set buttons and the palette open state in step with the flag; if setting
      // IsChecked raises OnNotSetChanged, its guard returns at once because the button already
      // matches.
      set
      {
        this.colorSelected = value;
        this.systemNotSetButton.IsChecked = !this.colorSelected;
        this.webNotSetButton.IsChecked = !this.colorSelected;
        this.palette.SetPaletteOpen(value);
      }
    }

    public Color SelectedColor
    {
      get => this.selectedColor;
      // Setting the color also moves the selection to the tab and entry that hold it.
      set
      {
        this.selectedColor = value;
        this.SelectCurrentColor();
      }
    }

    public bool AllowNotSet
    {
      get => this.allowNotSet;
      // Disallowing not-set forces ColorSelected to true so the control cannot stay in the not-set
      // state.
      set
      {
        this.allowNotSet = value;
        this.systemNotSetButton.Visible = value;
        this.webNotSetButton.Visible = value;
        this.palette.SetDefaultVisible(value);
        if (value)
          return;
        this.ColorSelected = true;
      }
    }

    /// <summary>
    /// Sizes the control to the palette plus the tab header: a 200 by 150 palette with 20-pixel
    /// tabs gives 200 by 170, and the tab control is matched to it.
    /// </summary>
    private void UpdateSize()
    {
      Size size = this.palette.Size;
      Rectangle tabRect = this.tabControl.GetTabRect(0);
      this.Size = new Size(size.Width, size.Height + tabRect.Height);
      this.tabControl.Size = this.Size;
    }

    private void UpdateItemHeights()
    {
      this.systemList.ItemHeight = this.Font.Height + 2;
      this.webList.ItemHeight = this.Font.Height + 2;
    }

    protected override void OnFontChanged(EventArgs e)
    {
      base.OnFontChanged(e);
      this.UpdateItemHeights();
      this.UpdateSize();
    }

    private void OnListFontChanged(object sender, EventArgs e)
    {
      this.systemItemHeightSet = false;
      this.webItemHeightSet = false;
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      this.OnSelectedTabChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// The guard returns when the button already agrees with ColorSelected, so the setter's own
    /// button changes cause no loop. When a color is turned back on, the web list selection wins if
    /// the web tab is shown, else the system list selection; with neither, the previous color is
    /// kept.
    /// </summary>
    private void OnNotSetChanged(object sender, EventArgs e)
    {
      global::ChoiceRadioButton radioButton = (global::ChoiceRadioButton) sender;
      if (radioButton.IsChecked == !this.ColorSelected)
        return;
      this.ColorSelected = !radioButton.IsChecked;
      if (this.ColorSelected)
      {
        if (this.tabControl.SelectedTab == this.webPage && this.webList.SelectedIndex >= 0)
          this.selectedColor = (Color) this.webList.SelectedItem;
        else if (this.systemList.SelectedIndex >= 0)
          this.selectedColor = (Color) this.systemList.SelectedItem;
      }
      this.OnSelectedColorChanged();
    }

    /// <summary>
    /// Clicks with nothing selected are ignored; otherwise the item becomes the color and the
    /// not-set option is cleared.
    /// </summary>
    private void OnListClick(object sender, EventArgs e)
    {
      if (!(sender is ListBox listBox) || listBox.SelectedItem == null)
        return;
      this.selectedColor = (Color) listBox.SelectedItem;
      this.ColorSelected = true;
      this.OnSelectedColorChanged();
    }

    private void OnSelectedColorChanged()
    {
      EventHandler selectedColorChanged = this.SelectedColorChanged;
      if (selectedColorChanged == null)
        return;
      selectedColorChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// On the first draw after the flag is cleared, the list's item height becomes its font height.
    /// Each row draws a swatch outline inset 2 pixels with the fill one pixel inside, then the name
    /// 26 pixels in using the control's font; a 16-pixel row gives a 21 by 11 outline and a 20 by
    /// 10 fill.
    /// </summary>
    private void OnDrawColorItem(object sender, DrawItemEventArgs e)
    {
      if (!(sender is ListBox listBox))
        return;
      Color color = (Color) listBox.Items[e.Index];
      Font font = this.Font;
      if (listBox == this.webList && !this.webItemHeightSet)
      {
        listBox.ItemHeight = listBox.Font.Height;
        this.webItemHeightSet = true;
      }
      else if (listBox == this.systemList && !this.systemItemHeightSet)
      {
        listBox.ItemHeight = listBox.Font.Height;
        this.systemItemHeightSet = true;
      }
      Graphics graphics = e.Graphics;
      e.DrawBackground();
      Rectangle bounds = e.Bounds;
      graphics.DrawRectangle(SystemPens.WindowText, new Rectangle(bounds.X + 2, bounds.Y + 2, 21, bounds.Height - 4 - 1));
      SolidBrush solidBrush1 = new SolidBrush(color);
      try
      {
        graphics.FillRectangle((Brush) solidBrush1, new Rectangle(bounds.X + 3, bounds.Y + 3, 20, bounds.Height - 4 - 2));
      }
      finally
      {
        solidBrush1.Dispose();
      }
      SolidBrush solidBrush2 = new SolidBrush(e.ForeColor);
      try
      {
        graphics.DrawString(color.Name, font, (Brush) solidBrush2, (float) bounds.X + 26f, (float) bounds.Y);
      }
      finally
      {
        solidBrush2.Dispose();
      }
    }

    /// <summary>
    /// Enter acts as a click; ColorListBox.IsInputKey lets Return reach this handler instead of
    /// being treated as a dialog key.
    /// </summary>
    private void OnListKeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode != Keys.Return)
        return;
      this.OnListClick(sender, EventArgs.Empty);
    }

    /// <summary>
    /// The palette color is mapped to a named web color where possible; colorSelected is written
    /// straight to the field, so the not-set buttons and palette state are not touched.
    /// </summary>
    private void OnPaletteColorChanged(object sender, EventArgs e)
    {
      this.selectedColor = ColorUI.ToKnownColor(this.palette.GetSelectedColor());
      this.colorSelected = this.palette.IsPaletteOpen();
      this.OnSelectedColorChanged();
    }

    private void OnTabControlResize(object sender, EventArgs e)
    {
      Rectangle clientRectangle = this.tabControl.TabPages[0].ClientRectangle;
      this.palette.Location = new Point(0, clientRectangle.Y);
    }

    private void OnWebPageLayout(object sender, LayoutEventArgs e) => this.LayoutColorList(this.webPage, this.systemNotSetButton, this.webList);

    private void OnSystemPageLayout(object sender, LayoutEventArgs e) => this.LayoutColorList(this.systemPage, this.webNotSetButton, this.systemList);

    /// <summary>
    /// Places the list 2 pixels from the left, 16 pixels below the button when not-set is allowed
    /// or at the button's top otherwise. For a 200 by 300 page and a button spanning 16 to 80, the
    /// list starts at 96 with height 300 - 96 + 2 = 206.
    /// </summary>
    private void LayoutColorList(TabPage page, Control button, ListBox listBox)
    {
      Rectangle clientRectangle = page.ClientRectangle;
      int x = 2;
      int width = clientRectangle.Width - x;
      int bottom = this.allowNotSet ? button.Bottom + 16 /*0x10*/ : button.Top;
      int height = clientRectangle.Height - bottom + x;
      listBox.SetBounds(x, bottom, width, height);
    }

    /// <summary>
    /// Sends focus to the page's first child, the palette or the color list, so keys go straight to
    /// it.
    /// </summary>
    private void OnSelectedTabChanged(object sender, EventArgs e)
    {
      TabPage selectedTab = this.tabControl.SelectedTab;
      if (selectedTab == null || selectedTab.Controls.Count <= 0)
        return;
      selectedTab.Controls[0].Focus();
    }

    /// <summary>
    /// Tab and Shift+Tab without Alt or Control cycle the tabs with wrap-around: with three tabs,
    /// forward from 2 gives (2 + 1) % 3 = 0 and back from 0 gives (0 + 3 - 1) % 3 = 2. Other keys,
    /// or no selected tab, go to the base.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
      if ((keyData & Keys.Alt) == Keys.None && (keyData & Keys.Control) == Keys.None && (keyData & Keys.KeyCode) == Keys.Tab)
      {
        bool flag = (keyData & Keys.Shift) == Keys.None;
        int selectedIndex1 = this.tabControl.SelectedIndex;
        if (selectedIndex1 != -1)
        {
          int count = this.tabControl.TabPages.Count;
          int selectedIndex2 = flag ? (selectedIndex1 + 1) % count : (selectedIndex1 + count - 1) % count;
          this.tabControl.SelectedTab = this.tabControl.TabPages[selectedIndex2];
          return true;
        }
      }
      return base.ProcessDialogKey(keyData);
    }

    /// <summary>
    /// The size is refreshed on every call; only the first call switches to the web tab and selects
    /// the current color.
    /// </summary>
    public void Start()
    {
      this.UpdateSize();
      if (!this.firstStart)
        return;
      this.tabControl.SelectedTab = this.webPage;
      this.SelectCurrentColor();
      this.firstStart = false;
    }

    /// <summary>
    /// An empty color selects nothing. The shown tab's list is searched first, then the other list,
    /// and failing both the palette gets the color and the custom tab is shown. On the custom tab
    /// the palette gets the color first, and the lists are tried only if it does not hold it.
    /// </summary>
    private void SelectCurrentColor()
    {
      if (this.selectedColor.IsEmpty)
        return;
      if (this.tabControl.SelectedTab == this.webPage)
      {
        if (this.SelectInList(ColorUI.GetWebColors(), this.webList, this.webPage) || this.SelectInList(ColorUI.GetSystemColors(), this.systemList, this.systemPage))
          return;
        this.palette.SetSelectedColor(this.selectedColor);
        this.tabControl.SelectedTab = this.customPage;
      }
      else if (this.tabControl.SelectedTab == this.systemPage)
      {
        if (this.SelectInList(ColorUI.GetSystemColors(), this.systemList, this.systemPage) || this.SelectInList(ColorUI.GetWebColors(), this.webList, this.webPage))
          return;
        this.palette.SetSelectedColor(this.selectedColor);
        this.tabControl.SelectedTab = this.customPage;
      }
      else
      {
        this.palette.SetSelectedColor(this.selectedColor);
        if (this.palette.HasColor(this.selectedColor) || this.SelectInList(ColorUI.GetWebColors(), this.webList, this.webPage) || this.SelectInList(ColorUI.GetSystemColors(), this.systemList, this.systemPage))
          return;
      }
    }

    /// <summary>
    /// Color equality compares name and state as well as ARGB, so an unnamed color with Red's value
    /// does not match Color.Red; on a match the entry is selected and its page shown.
    /// </summary>
    private bool SelectInList(Color[] colors, ListBox listBox, TabPage page)
    {
      for (int index = 0; index < colors.Length; ++index)
      {
        if (colors[index] == this.selectedColor)
        {
          listBox.SelectedItem = this.selectedColor;
          this.tabControl.SelectedTab = page;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Hides the parent container, not this control, so a parent must be set.
    /// </summary>
    internal void HideParentPanel() => this.Parent.Hide();

    /// <summary>
    /// IntegralHeight off lets the list fill the bounds LayoutColorList gives exactly, and Sorted
    /// off keeps the order of the already sorted color arrays.
    /// </summary>
    internal sealed class ColorListBox : ListBox
    {
      public ColorListBox()
      {
        this.DrawMode = DrawMode.OwnerDrawFixed;
        this.BorderStyle = BorderStyle.FixedSingle;
        this.IntegralHeight = false;
        this.Sorted = false;
      }

      protected override bool IsInputKey(Keys keyData) => keyData == Keys.Return || base.IsInputKey(keyData);
    }

    internal sealed class ColorTabControl : TabControl
    {
      public ColorTabControl()
      {
      }

      /// <summary>
      /// Forwards focus to the selected page's first control instead of the tab strip.
      /// </summary>
      protected override void OnGotFocus(EventArgs e)
      {
        TabPage selectedTab = this.SelectedTab;
        if (selectedTab == null || selectedTab.Controls.Count <= 0)
          return;
        selectedTab.Controls[0].Focus();
      }
    }
  }
}
