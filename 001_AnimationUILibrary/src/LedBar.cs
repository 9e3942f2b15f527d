using System.ComponentModel;
using Belvefen.Drawing;

namespace Animation.UILibrary
{
    /// <summary>A 4-Channel LED Style Indicator.</summary>
    public partial class LedBar : Picture
    {
        /// <summary>
        /// Drawn first in the designer's element list, so the four LEDs paint on top of it.
        /// </summary>
        private Rectangle bar;
        private Ellipse led1;
        private Ellipse led2;
        private Ellipse led3;
        private Ellipse led4;

        /// <summary>Intialize a new LedBar.</summary>
        public LedBar()
        {
            InitializeComponent();
        }

        /// <summary>Gets or sets the alarmed state of LED 1.</summary>
        /// <value>True, LED 1 is in an alarmed state; otherwise, false.</value>
        [DefaultValue(false)]
        public bool Led1Alarm { get; set; }

        /// <summary>Gets or sets the alarmed state of LED 2.</summary>
        /// <value>True, LED 2 is in an alarmed state; otherwise, false.</value>
        [DefaultValue(false)]
        public bool Led2Alarm { get; set; }

        /// <summary>Gets or sets the alarmed state of LED 3.</summary>
        /// <value>True, LED 3 is in an alarmed state; otherwise, false.</value>
        [DefaultValue(false)]
        public bool Led3Alarm { get; set; }

        /// <summary>Gets or sets the alarmed state of LED 4.</summary>
        /// <value>True, LED 4 is in an alarmed state; otherwise, false.</value>
        [DefaultValue(false)]
        public bool Led4Alarm { get; set; }

        /// <summary>Updates the graphic by one time step.</summary>
        public void Update()
        {
            // Every LED is restyled on each call, so a flag changed at any time shows on the next
            // update.
            this.UpdateStyle(this.led1, this.Led1Alarm);
            this.UpdateStyle(this.led2, this.Led2Alarm);
            this.UpdateStyle(this.led3, this.Led3Alarm);
            this.UpdateStyle(this.led4, this.Led4Alarm);
        }

        /// <summary>
        /// The style names must match those registered in the designer; "Alarm" paints red and "Ok"
        /// paints green.
        /// </summary>
        private void UpdateStyle(Element element, bool alarm)
        {
            // Either style name replaces whatever style the element held before.
            element.Style = alarm ? "Alarm" : "Ok";
        }
    }
}
