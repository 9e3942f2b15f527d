using System;

namespace Belvefen.Drawing {
    public partial class DisplayTrace {
        /// <summary>
        /// The bits of the DisplayTrace switch setting, one per Trace property. Any holds them all.
        /// </summary>
        [Flags]
        private enum TraceOptions {
            Elements = 0x01,
            Flags = 0x02,
            PixelBounds = 0x04,
            Clippings = 0x08,
            BranchTaken = 0x10,
            Any = Elements | Flags | PixelBounds | Clippings | BranchTaken,
        }
    }
}
