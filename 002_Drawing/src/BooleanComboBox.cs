/*
 * Presents a default entry, true and false as a fixed drop-down list and maps the selected index
 * to a nullable boolean: 0 is null, 1 true, 2 false.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;
using Belvefen.Drawing.Styles;
using Belvefen.Drawing.Styles.Design;

[Designer(typeof(BooleanComboBoxDesigner))]
internal sealed class BooleanComboBox : SampleComboBox {
    public BooleanComboBox() {
        this.DropDownStyle = ComboBoxStyle.DropDownList;
        if (!this.DesignMode) {
            this.Items.Clear();
            this.Items.Add((object)Strings.DefaultString);
            this.Items.Add((object)true);
            this.Items.Add((object)false);
        }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object BooleanValue {
        get {
            int index = this.SelectedIndex;
            // A negative index, meaning nothing is selected, reads as null just like the default
            // entry at index 0.
            if (index < 0 || index == 0) {
                return null;
            } 
            if (index == 1) {
                return true;
            } 
            return false;
        }
        set {
            if (value == null) {
                this.SelectedIndex = 0;
            } else {
                // The cast throws for any non-null value that is not a bool.
                this.SelectedIndex = (bool)value ? 1 : 2;
            }
        }
    }
}
