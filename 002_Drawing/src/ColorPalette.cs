/*
 * Draws an 8 × 8 color grid: six rows of 48 standard colors built once from eight base hues, then
 * two rows of 16 caller-owned custom colors that the Win32 color dialog can edit. Mouse and
 * keyboard move a focused cell (_cellLocation, kept within 0..7) and select its color, and
 * committed picks raise the selection event through UpdateColorsCollectionLimit. The grid's top
 * edge, lastColorRow_, depends on whether the default toggle above it is shown, so hit testing,
 * cell rectangles and painting are all offset by it. The More Colors button, a right-click or F2
 * on a custom cell open the dialog.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;


sealed class ColorPalette : Control
{
    #region Construction
    /// <summary>
    /// The default toggle starts checked, which means the palette starts closed (_shouldLimitColors
    /// false); toggling it runs the event-handler overload of UpdateColorsCollectionLimit.
    /// customColors stores the caller's array reference, so dialog edits write straight into it.
    /// </summary>
    public ColorPalette(Belvefen.Drawing.Styles.Design.ColorEditing.ColorUI colorUI, Color[] colors)
    {
        _shouldLimitColors = false;
        _cellLocation = new Point(0, 0);
        ownerControl = colorUI;
        SetStyle(ControlStyles.Opaque, true);
        BackColor = SystemColors.Control;
        // 412 × 572 is the same size SetDefaultVisible(true) computes: 412 + 2 × 80.
        Size = new Size(412, 572);
        customColors = colors;
        this._colorsToggleButton = new ChoiceRadioButton
        {
            Text = Belvefen.Drawing.Design.Strings.DefaultString,
            Size = new Size(368, 64),
            Location = new Point(16, 16),
            IsChecked = true
        };
        this._colorsToggleButton.AddCheckedChanged(new EventHandler(this.UpdateColorsCollectionLimit));
        Controls.Add(_colorsToggleButton);
        // The grid starts below the toggle: Bottom = 16 + 64 = 80, so row 0 cells sit at y = 96.
        lastColorRow_ = _colorsToggleButton.Bottom;
        this._moreColorsButton = new Button
        {
            Text = "More Colors...",
            Size = new Size(368, 64),
            Location = new Point(16, 480),
            FlatStyle = FlatStyle.Popup
        };
        this._moreColorsButton.Click += new EventHandler(this.ShowCustomColorsButtonClick);
        Controls.Add(_moreColorsButton);
    }
    #endregion

    #region Colors
    /// <summary>
    /// Column hues for the standard grid; index 0 is a gray that ColorsFactory replaces with a
    /// fixed white-to-black column except in the middle row.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly Color[] baseColors = new[]{ Color.Silver,
                                                Color.Red,
                                                Color.FromArgb (255, 128, 0),
                                                Color.Yellow,
                                                Color.Lime,
                                                Color.Aqua,
                                                Color.Blue,
                                                Color.Magenta };
    /// <summary>
    /// Blend weights for ColorsFactory: toward white in updateColor, toward black in darkenColor.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly double[] factors = { .251, .502, .753 };
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly Color[] standardColors = ColorsFactory();

    /// <summary>
    /// Fills 6 rows of 8, row r and column i landing at i + 8r to match ToColorIndex. Rows are
    /// lighten .753, lighten .502, base, darken .753, darken .502, darken .251; column 0 is a fixed
    /// gray ramp. Example for Red (255,0,0): lighten .753 gives G = B = Clamp(255 × .753 = 192.015)
    /// = 192, so (255,192,192); darken .502 gives R = Clamp(128.01) = 128, so (128,0,0).
    /// </summary>
    private static Color[] ColorsFactory()
    {
        var ret = new Color[48];
        var baseColorsLength = baseColors.Length;
        for (var i = 0; i < baseColorsLength; i++)
        {
            if (i == 0)
            {
                ret[i] = Color.White;
                ret[i + baseColorsLength] = Color.FromArgb(224, 224, 224);
                ret[i + 2 * baseColorsLength] = baseColors[i];
                ret[i + 3 * baseColorsLength] = Color.FromArgb(128, 128, 128);
                ret[i + 4 * baseColorsLength] = Color.FromArgb(64, 64, 64);
                ret[i + 5 * baseColorsLength] = Color.Black;
                continue;
            }
            ret[i] = updateColor(i, factors[2]);
            ret[i + baseColorsLength] = updateColor(i, factors[1]);
            ret[i + 2 * baseColorsLength] = baseColors[i];
            ret[i + 3 * baseColorsLength] = darkenColor(i, factors[2]);
            ret[i + 4 * baseColorsLength] = darkenColor(i, factors[1]);
            ret[i + 5 * baseColorsLength] = darkenColor(i, factors[0]);
        }
        return ret;
    }
    /// <summary>
    /// Moves each channel the given fraction of the way toward 255: c + (255 − c) × factor.
    /// </summary>
    private static Color updateColor(int color, double factor)
    {
        var c = baseColors[color];
        return Color.FromArgb(
                            Clamp(c.R + (255 - c.R) * factor),
                            Clamp(c.G + (255 - c.G) * factor),
                            Clamp(c.B + (255 - c.B) * factor));
    }
    /// <summary>
    /// Scales each channel toward 0 by multiplying it by factor.
    /// </summary>
    private static Color darkenColor(int color, double factor)
    {
        var c = baseColors[color];
        return Color.FromArgb(
                            Clamp(c.R * factor),
                            Clamp(c.G * factor),
                            Clamp(c.B * factor));
    }
    /// <summary>
    /// Rounds half up (192.5 becomes 193) and caps the result at 255 both before and after
    /// rounding.
    /// </summary>
    private static int Clamp(double value)
    {
        if (value > 255)
            return 255;
        var rounded = (int)Math.Floor(value + .5);
        if (rounded <= 255)
            return rounded;
        return 255;
    }
    /// <summary>
    /// Row-major index with 8 columns; −1 in either coordinate, the miss value from
    /// getCellLocation, stays −1. Indices 0–47 are standard colors, 48–63 custom.
    /// </summary>
    private static int ToColorIndex(int column, int row)
    {
        if (column == -1 || row == -1)
            return -1;
        return column + 8 * row;
    }
    private static int ToColorIndex(Point point)
    {
        return ToColorIndex(point.X, point.Y);
    }
    /// <summary>
    /// Inverse of ToColorIndex: index 50 gives column 2, row 6.
    /// </summary>
    private static Point FromColorIndex(int colorIndex)
    {
        return new Point(colorIndex % 8, colorIndex / 8);
    }
    private static void FillRectangle(Color color, Graphics graphics, Rectangle rect)
    {
        using (var brush = new SolidBrush(color))
        {
            graphics.FillRectangle(brush, rect);
        }
    }

    #endregion

    #region Events
    /// <summary>
    /// Compare-and-swap loop: combines the handler into a snapshot and retries if another thread
    /// replaced _colorSelected meanwhile, so no concurrent add or remove is lost. Null handlers are
    /// ignored.
    /// </summary>
    public void AddSelectionChanged(EventHandler value)
    {
        if (value == null)
            return;
        var current = _colorSelected;
        EventHandler expected;
        do
        {
            expected = current;
            var changed = (EventHandler)Delegate.Combine(expected, value);
            current = System.Threading.Interlocked.CompareExchange(ref _colorSelected, changed, expected);
        }
        while (current != expected);
    }

    /// <summary>
    /// Same retry loop as AddSelectionChanged, using Delegate.Remove instead of Combine.
    /// </summary>
    public void RemoveSelectionChanged(EventHandler value)
    {
        if (value == null)
            return;
        var current = _colorSelected;
        EventHandler expected;
        do
        {
            expected = current;
            var changed = (EventHandler)Delegate.Remove(expected, value);
            current = System.Threading.Interlocked.CompareExchange(ref _colorSelected, changed, expected);
        }
        while (current != expected);
    }

    /// <summary>
    /// Dropping the handler list on dispose releases this control's references to its subscribers.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
            _colorSelected = null;
        base.Dispose(disposing);
    }
    #endregion

    #region Methods
    /// <summary>
    /// The open flag is _shouldLimitColors; OnPaint draws the selection border only while it is
    /// true.
    /// </summary>
    public bool IsPaletteOpen()
    {
        return _shouldLimitColors;
    }
    /// <summary>
    /// Keeps the toggle's checked state the inverse of the flag; because the flag is set first, a
    /// checked-changed callback fired by IsChecked finds the two already agreeing and returns
    /// early.
    /// </summary>
    public void SetPaletteOpen(bool arg)
    {
        _shouldLimitColors = arg;
        _colorsToggleButton.IsChecked = !arg;
    }
    public bool IsDefaultVisible()
    {
        return _colorsToggleButton.Visible;
    }
    /// <summary>
    /// Hiding the toggle moves the grid up: lastColorRow_ becomes Top − 16 = 0, height 412 + 80 =
    /// 492 and the More Colors button moves to y = 400; showing it restores 80, 572 and 480.
    /// </summary>
    public void SetDefaultVisible(bool arg)
    {
        _colorsToggleButton.Visible = arg;

        int newVisible;
        if (arg)
        {
            lastColorRow_ = _colorsToggleButton.Bottom;
            newVisible = 2;
        }
        else
        {
            lastColorRow_ = _colorsToggleButton.Top - 16;
            newVisible = 1;
        }
        var newHeight = 80;
        Size = new Size(412, 412 + newVisible * newHeight);
        _moreColorsButton.Location = new Point(16, (newVisible - 1) * newHeight + 400);
    }
    public Color GetSelectedColor()
    {
        return _selectedColor;
    }
    /// <summary>
    /// Invalidates around the old selection before the change and the new one after, so both
    /// repaint. The focus cell moves to the color's first grid match, or to (0,0) when the color is
    /// absent, since FindColorLocation then returns Point.Empty. This method never raises the
    /// selection event itself.
    /// </summary>
    public void SetSelectedColor(Color value)
    {
        if (value == _selectedColor)
        { return; }

        InvalidateSelectedColor();
        _selectedColor = value;
        setCurrentCellAddress(FindColorLocation(value));
        InvalidateSelectedColor();
    }
    /// <summary>
    /// Point.Empty is both the miss result and cell (0,0), so the extra GetColor(0,0) test tells a
    /// real match at the first cell from a miss.
    /// </summary>
    public bool HasColor(Color value)
    {
        return !FindColorLocation(value).IsEmpty || GetColor(0, 0) == value;
    }
    /// <summary>
    /// Cells are 32 px squares on a 48 px pitch, 16 px in from the left and 16 px below
    /// lastColorRow_; column 2, row 1 with lastColorRow_ 80 gives (112, 144).
    /// </summary>
    private void GetCellRectangle(int column, int row, ref Rectangle rect)
    {
        rect.X = 16 + column * 48;
        rect.Y = lastColorRow_ + 16 + row * 48;
        rect.Width = 32;
        rect.Height = 32;
    }
    /// <summary>
    /// Maps client coordinates to a cell after making y relative to lastColorRow_; points outside
    /// the 8 × 8 grid or rejected by the offset test give (−1, −1).
    /// </summary>
    private Point getCellLocation(int x, int y)
    {
        y -= lastColorRow_;

        var column = x / 48;
        var row = y / 48;
        if (column < 0 || row < 0 || column >= 8 || row >= 8)
            return new Point(-1, -1);
        if (x - 24 * column < 8 || (y - 24 * row) < 8)
            return new Point(-1, -1);
        return new Point(column, row);
    }
    /// <summary>
    /// The outer variable is passed as the row, so indices are scanned 0..63 in order and the first
    /// match is returned as (column, row).
    /// </summary>
    private Point FindColorLocation(Color color)
    {
        for (var column = 0; column < 8; column++)
        {
            for (var row = 0; row < 8; row++)
            {
                if (GetColor(row, column) == color)
                    return new Point(row, column);
            }
        }
        return Point.Empty;
    }
    private int GetColorIndexAt(int x, int y)
    {
        return ToColorIndex(getCellLocation(x, y));
    }
    /// <summary>
    /// Indices 48–63 map to customColors[0–15] (index − 64 + 16 = index − 48); lower ones read the
    /// shared standard table.
    /// </summary>
    private Color GetColor(int colorIndex)
    {
        if (colorIndex >= 48)
        { return customColors[colorIndex - 64 + 16]; }
        return standardColors[colorIndex];
    }
    private Color GetColor(int column, int row)
    {
        return GetColor(ToColorIndex(column, row));
    }
    /// <summary>
    /// Inflating by 5 covers the focus rectangle OnPaint draws 5 px outside the cell.
    /// </summary>
    private void InvalidateFocusedCell()
    {
        var rect = default(Rectangle);
        GetCellRectangle(_cellLocation.X, _cellLocation.Y, ref rect);
        Invalidate(Rectangle.Inflate(rect, 5, 5));
    }
    /// <summary>
    /// break only leaves the inner loop, so the first matching cell in each grid row is
    /// invalidated; the 5 px inflation covers the 3 px selection border.
    /// </summary>
    private void InvalidateSelectedColor()
    {
        for (var column = 0; column < 8; column++)
        {
            for (var row = 0; row < 8; row++)
            {
                if (GetSelectedColor() == GetColor(row, column))
                {
                    var rect = default(Rectangle);
                    GetCellRectangle(row, column, ref rect);
                    Invalidate(Rectangle.Inflate(rect, 5, 5));
                    break;
                }
            }
        }
    }

    #endregion

    #region Events
    /// <summary>
    /// Return and the arrows are claimed as input so OnKeyDown receives them instead of dialog
    /// navigation; F2 is excluded so it reaches ProcessDialogKey.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
        if (keyData == Keys.Return)
        {
            return true;
        }
        switch (keyData)
        {
            case Keys.Left:
            case Keys.Up:
            case Keys.Right:
            case Keys.Down:
                return true;
            case Keys.F2:
                return false;
            default:
                return base.IsInputKey(keyData);
        }
    }

    /// <summary>
    /// Hides the owner's panel, seeds the dialog with the custom colors as Win32 COLORREF ints and
    /// the current selection, and on any result but Cancel copies the custom slots back, saves
    /// them, selects the dialog color and opens the palette with a selection event. The Win32 focus
    /// window is captured before the dialog and restored after it; the dialog is disposed in every
    /// case.
    /// </summary>
    protected void ShowMoreColors()
    {
        Invalidate();
        ownerControl.HideParentPanel();
        var dialog = new ColorDialog();
        try
        {
            int i;
            var win32ColorArray = new int[16];
            for (i = 0; i < customColors.Length; i++)
            {
                win32ColorArray[i] = ColorTranslator.ToWin32(customColors[i]);
            }
            dialog.CustomColors = win32ColorArray;

            dialog.FullOpen = true;
            dialog.AnyColor = true;
            dialog.Color = _selectedColor;
            System.IntPtr hFocusHWnd;
            try
            {
                hFocusHWnd = NativeFocus.GetFocus();
            }
            catch (TypeLoadException)
            {
                // No Win32 GetFocus (Mono on Linux raises EntryPointNotFoundException): there is
                // no handle to save, and none is restored.
                hFocusHWnd = System.IntPtr.Zero;
            }
            try
            {
                if (dialog.ShowDialog() != DialogResult.Cancel)
                {
                    for (i = 0; i < customColors.Length; i++)
                    {
                        customColors[i] = ColorTranslator.FromWin32(dialog.CustomColors[i]);
                    }
                    Belvefen.Drawing.Styles.Design.ColorEditing.ColorUI.SaveCustomColors();
                    SetSelectedColor(dialog.Color);
                    UpdateColorsCollectionLimit();
                }
            }
            finally
            {
                if (hFocusHWnd != (System.IntPtr)0)
                {
                    NativeFocus.SetFocus(hFocusHWnd);
                }
            }
        }
        finally
        {
            dialog.Dispose();
        }
    }

    protected override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);
        InvalidateFocusedCell();
    }
    /// <summary>
    /// Return and Space both select the focused cell's color, but only Return also opens the
    /// palette and raises the selection event. Up from row 0 and Down from row 7 hand focus to the
    /// buttons above and below the grid; Left and Right are kept in range by setCurrentCellAddress.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e == null)
            return;

        base.OnKeyDown(e);
        switch (e.KeyCode)
        {
            case Keys.Return:
                SetSelectedColor(GetColor(_cellLocation.X, _cellLocation.Y));
                InvalidateFocusedCell();
                UpdateColorsCollectionLimit();
                break;
            case Keys.Space:
                SetSelectedColor(GetColor(_cellLocation.X, _cellLocation.Y));
                InvalidateFocusedCell();
                break;
            case Keys.Left:
                setCurrentCellAddress(new Point(_cellLocation.X - 1, _cellLocation.Y));
                break;
            case Keys.Right:
                setCurrentCellAddress(new Point(_cellLocation.X + 1, _cellLocation.Y));
                break;
            case Keys.Up:
                if (_cellLocation.Y == 0)
                {
                    _colorsToggleButton.Focus();
                    break;
                }
                setCurrentCellAddress(new Point(_cellLocation.X, _cellLocation.Y - 1));
                break;
            case Keys.Down:
                if (_cellLocation.Y >= 7)
                {
                    _moreColorsButton.Focus();
                    break;
                }
                setCurrentCellAddress(new Point(_cellLocation.X, _cellLocation.Y + 1));
                break;
        }
    }
    protected override void OnLostFocus(EventArgs e)
    {
        base.OnLostFocus(e);
        InvalidateFocusedCell();
    }
    /// <summary>
    /// Pressing only moves the focus cell; the color is selected on release in OnMouseUp.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e == null)
            return;
        if (e.Button != MouseButtons.Left)
            return;
        var location = getCellLocation(e.X, e.Y);
        if (location.X != -1 && location.Y != -1 && location != _cellLocation)
        {
            setCurrentCellAddress(location);
        }
    }
    /// <summary>
    /// Dragging with the left button held moves the focus cell across the grid.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        if (e == null)
            return;
        if (e.Button != MouseButtons.Left)
            return;
        if (Bounds.Contains(e.X, e.Y))
        {
            var point = getCellLocation(e.X, e.Y);
            if (point.X != -1 && point.Y != -1 && point != _cellLocation)
            {
                setCurrentCellAddress(point);
            }
        }
    }
    /// <summary>
    /// Left release selects the cell's color and opens the palette with a selection event; right
    /// release on a custom cell (48–63) focuses it and opens the color dialog. Misses (−1) are
    /// ignored.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        if (e == null)
            return;

        if (e.Button == MouseButtons.Left)
        {
            var point = getCellLocation(e.X, e.Y);
            if (point.X == -1 || point.Y == -1)
                return;

            setCurrentCellAddress(point);
            SetSelectedColor(GetColor(_cellLocation.X, _cellLocation.Y));
            UpdateColorsCollectionLimit();
            return;
        }
        if (e.Button == MouseButtons.Right)
        {
            var index = GetColorIndexAt(e.X, e.Y);
            if (index != -1 && index >= 48 && index < 64)
            {
                setCurrentCellAddress(FromColorIndex(index));
                ShowMoreColors();
            }
        }
    }
    private void ShowCustomColorsButtonClick(object sender, EventArgs e)
    {
        ShowMoreColors();
    }
    /// <summary>
    /// Repaints the whole grid each time. flag limits the selection border to the first cell
    /// matching the selected color, and only while the palette is open; the focus rectangle appears
    /// only while the control has focus. Each outline is drawn 1 px outside its cell before the
    /// fill.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        if (e == null)
            return;

        var graphics = e.Graphics;
        using (var brush = new SolidBrush(BackColor))
        {
            graphics.FillRectangle(brush, ClientRectangle);
        }
        var pen = SystemPens.ControlDark;

        var rect = new Rectangle(16, 16, 32, 32);
        var flag = false;
        for (var column = 0; column < 8; column++)
        {
            for (var row = 0; row < 8; row++)
            {
                var color = GetColor(ToColorIndex(row, column));
                GetCellRectangle(row, column, ref rect);
                if (color == GetSelectedColor() && !flag && _shouldLimitColors)
                {
                    ControlPaint.DrawBorder(graphics, Rectangle.Inflate(rect, 3, 3), SystemColors.ControlText, ButtonBorderStyle.Solid);
                    flag = true;
                }
                if (_cellLocation.X == row && _cellLocation.Y == column && Focused)
                {
                    ControlPaint.DrawFocusRectangle(graphics, Rectangle.Inflate(rect, 5, 5), SystemColors.ControlText, SystemColors.Control);
                }
                graphics.DrawRectangle(pen, rect.X - 1, rect.Y - 1, rect.Width + 1, rect.Height + 1);
                FillRectangle(color, graphics, rect);
            }
        }
    }
    /// <summary>
    /// Used after a committed pick (Return, left click, dialog OK): opens the palette if closed and
    /// raises the selection event every time.
    /// </summary>
    private void UpdateColorsCollectionLimit()
    {
        if (!IsPaletteOpen())
        {
            SetPaletteOpen(true);
        }
        OnSelectionChanged(EventArgs.Empty);
    }
    /// <summary>
    /// Toggle handler: returns when the toggle already agrees with the flag (checked means closed),
    /// which absorbs the callback caused by SetPaletteOpen; otherwise syncs the flag and raises the
    /// event.
    /// </summary>
    private void UpdateColorsCollectionLimit(object sender, EventArgs e)
    {
        if (_colorsToggleButton.IsChecked == !IsPaletteOpen())
            return;

        SetPaletteOpen(!_colorsToggleButton.IsChecked);
        OnSelectionChanged(EventArgs.Empty);
    }
    /// <summary>
    /// Copies the delegate to a local before the null test so a concurrent removal cannot null it
    /// between the test and the call.
    /// </summary>
    protected void OnSelectionChanged(EventArgs e)
    {
        var handler = _colorSelected;
        if (handler != null)
            handler(this, e);
    }
    /// <summary>
    /// F2 opens the color dialog only when the focused cell is a custom one; otherwise default
    /// dialog-key handling applies.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
        if (keyData == Keys.F2)
        {
            var colorIndex = ToColorIndex(_cellLocation.X, _cellLocation.Y);
            if (colorIndex >= 48 && colorIndex < 64)
            {
                ShowMoreColors();
                return true;
            }
        }
        return base.ProcessDialogKey(keyData);
    }
    /// <summary>
    /// Clamps the target into 0..7 on both axes, so arrow keys stop at the edges. On a real change
    /// it invalidates the old focus cell, takes keyboard focus if needed, then invalidates the new
    /// one.
    /// </summary>
    private void setCurrentCellAddress(Point location)
    {
        if (location.X < 0)
            location.X = 0;
        if (location.Y < 0)
            location.Y = 0;
        if (location.X >= 8)
            location.X = 7;
        if (location.Y >= 8)
            location.Y = 7;
        if (_cellLocation != location)
        {
            InvalidateFocusedCell();
            if (!Focused)
                Focus();
            _cellLocation = location;
            InvalidateFocusedCell();
        }
    }
    #endregion

    #region Privates

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EventHandler _colorSelected;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Belvefen.Drawing.Styles.Design.ColorEditing.ColorUI ownerControl;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Color[] customColors;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Point _cellLocation;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Color _selectedColor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _shouldLimitColors;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly ChoiceRadioButton _colorsToggleButton;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Button _moreColorsButton;
    /// <summary>
    /// Y coordinate the grid rows are measured from: 80 with the toggle shown, 0 without.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int lastColorRow_;

    /// <summary>
    /// Win32 focus calls used to restore the previously focused window after the modal color
    /// dialog.
    /// </summary>
    private static class NativeFocus
    {
        [DllImport("User32.dll", EntryPoint = "GetFocus")]
        public static extern System.IntPtr GetFocus();
        [DllImport("User32.dll", EntryPoint = "SetFocus")]
        public static extern System.IntPtr SetFocus(System.IntPtr hWnd);
    }
    #endregion
}
