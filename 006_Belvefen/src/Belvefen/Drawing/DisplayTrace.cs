#define TRACE

namespace Belvefen.Drawing {
    using System.Diagnostics;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Globalization;

    //
    //	Static/global properties to control tracing in the engine.
    //
    //	The purpose of this class is to provide a very light weight
    //	way to do tracing in the display pipeline so that when
    //	specific flags are not set, there will be no impact on
    //	performance.
    //
    //	The conditional attributes become effectively no-ops
    //	if the TRACE_DISPLAY symbol is not defined.  The intent is to
    //	turn it off in production code and enable it for
    //	debug or testing purpoess.
    //
    //	All properties just read from static state.
    //
    public partial class DisplayTrace : Switch {
        /// <summary>
        /// System.Diagnostics reads this switch's initial setting from the application
        /// configuration under the name DisplayTrace. Every Trace property reads and writes bits of
        /// that one setting.
        /// </summary>
        private DisplayTrace() : base("DisplayTrace", "Traces flag operations and display pass.") { }
        private static readonly DisplayTrace trace = new DisplayTrace();
        /// <summary>
        /// Reused by every ElementFlags print. Slot 1 holds ElementFlags.EmptyState when only one set is
        /// passed.
        /// </summary>
        private static readonly object[] printArgs = new object[2];
        private static int indent;

        //
        //	All properties read from a static DisplayTrace member.
        //
        public static bool TraceElements {
            get { return trace.GetFlag(TraceOptions.Elements); }
            set { trace.SetFlag(TraceOptions.Elements, value); }
        }
        public static bool TraceFlags {
            get { return trace.GetFlag(TraceOptions.Flags); }
            set { trace.SetFlag(TraceOptions.Flags, value); }
        }
        public static bool TracePixelBounds {
            get { return trace.GetFlag(TraceOptions.PixelBounds); }
            set { trace.SetFlag(TraceOptions.PixelBounds, value); }
        }
        public static bool TraceClipping {
            get { return trace.GetFlag(TraceOptions.Clippings); }
            set { trace.SetFlag(TraceOptions.Clippings, value); }
        }
        public static bool TraceBranches {
            get { return trace.GetFlag(TraceOptions.BranchTaken); }
            set { trace.SetFlag(TraceOptions.BranchTaken, value); }
        }
        public static bool TraceAny {
            // TraceAny is true when any bit of Any is set. TraceAll needs every bit, and setting
            // TraceAll sets or clears all of them together.
            get { return trace.TestFlag(TraceOptions.Any); }
        }
        public static bool TraceAll {
            get { return trace.GetFlag(TraceOptions.Any); }
            set { trace.SetFlag(TraceOptions.Any, value); }
        }

        //
        //	Trace indent management.  Assumes calls are stictly nested.
        //
        [Conditional("TRACE_DISPLAY")]
        internal static void IndentTrace() {
            // Calls must pair with UnindentTrace. Each level adds two spaces of padding, and a
            // negative level makes the padding in Print throw.
            indent++;
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void UnindentTrace() {
            indent--;
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void ResetIndent() {
            indent = 0;
        }

        /// <summary>
        /// Every method marked Conditional("TRACE_DISPLAY") is dropped, arguments included, from
        /// callers compiled without that symbol. With the symbol defined, output still depends on
        /// the runtime flags.
        /// </summary>
        [Conditional("TRACE_DISPLAY")]
        internal static void TraceValue(string method, ElementFlags args) {
            // ElementFlags prints appear only while TraceFlags is set. The other trace methods check
            // their own flag before printing.
            Print(method, "{0}", args);
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TraceTransition(string method, ElementFlags flagsIn, ElementFlags flagsWritten) {
            Print(method, "st> {0}  in> {1}", flagsIn, flagsWritten);
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TraceCombineValue(string method, ElementFlags args) {
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TraceCombine(string method, ElementFlags flagsIn, ElementFlags flagsWritten) {
            Print(method, "cmb> {0}  in> {1}", flagsIn, flagsWritten);
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TraceState(string method, ElementFlags flags) {
            Print(method, "st> {0}", flags);
        }

        //
        //	The following block of methods are all conditional
        //	and no-ops unless a flag is set.  The property
        //	settings are made visible through this class.
        //
        //	The call site does not have to check the TraceXXX
        //	value before calling.  The Conditional attribute
        //	and the static nature of the properties will allow
        //	the compiler to strip these calls out when
        //	TRACE_DISPLAY is not set.
        //
        private static void Print(string method, string format, ElementFlags pnew) {
            Print(method, format, pnew, ElementFlags.EmptyState);
        }
        private static void Print(string method, string format, ElementFlags pnew, ElementFlags pold) {
            if (trace != null && TraceFlags) {
                printArgs[0] = pnew;
                printArgs[1] = pold;
                // Trace.WriteLine is itself conditional on TRACE. This file defines TRACE, so
                // these writes stay compiled whatever the project setting.
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}{1}: {2}", new string(' ', indent * 2), method, string.Format(CultureInfo.InvariantCulture, format, printArgs)));
            }
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TraceElement(string method, Element e) {
            // This picks the label overload, so the element name is written as it is. e must not
            // be null.
            if (TraceElements)
                Print(method, e.Name);
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void ClearTrace() {
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TracePixelBoundsChange(string method, System.Drawing.Rectangle stateBounds, System.Drawing.Rectangle newBounds) {
            if (TracePixelBounds)
                Print(method, "st> {0} in> {1}", new object[] { stateBounds, newBounds });
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TraceClippingChange(string method, FRectangle pNew, FRectangle pOld) {
            if (TraceClipping)
                Print(method, "st> {0} in> {1}", new object[] { pNew, pOld });
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TracePixelBounds2(string method, System.Drawing.Rectangle pb) {
            if (TracePixelBounds)
                Print(method, pb.ToString());
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TracePixelBoundsMessage(string method) {
            if (TracePixelBounds)
                PrintNoLevel(method);
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TraceClipBounds(string method, System.Drawing.Rectangle pb) {
            if (TraceClipping)
                Print(method, pb.ToString());
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TraceClipMessage(string method) {
            if (TraceClipping)
                PrintNoLevel(method);
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TraceBranch(string method) {
            if (TraceBranches)
                PrintNoLevel(method);
        }
        [Conditional("TRACE_DISPLAY")]
        internal static void TraceBranchFlag(string method, bool b) {
            if (TraceBranches)
                PrintNoLevel(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", method, b));
        }
        private static void Print(string method, string format, object[] args) {
            // Indent level 2 puts four spaces before the method name, followed by a colon and the
            // formatted text.
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}{1}: {2}", new string(' ', indent * 2), method, string.Format(CultureInfo.InvariantCulture, format, args)));
        }
        private static void Print(string method, string label) {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}{1}: {2}", new string(' ', indent * 2), method, label));
        }
        private static void PrintNoLevel(string method) {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}{1}", new string(' ', indent * 2), method));
        }

        //
        //	Flag manipulation methods.
        //
        private void SetFlag(TraceOptions flag, bool value) {
            // Flags are bits in SwitchSetting. Setting a flag ORs its bits in, and clearing masks
            // them out, leaving other flags unchanged.
            if (value)
                SetSwitchSetting(Switch | flag);
            else
                SetSwitchSetting(Switch & ~flag);
        }
        private bool GetFlag(TraceOptions flag) {
            // True only if every bit of flag is set. TestFlag below is true if any bit is set.
            return (Switch & flag) == flag;
        }
        private bool TestFlag(TraceOptions flag) {
            return (Switch & flag) != 0;
        }
        private TraceOptions Switch {
            get { return (TraceOptions)SwitchSetting; }
        }
        private void SetSwitchSetting(TraceOptions value) {
            SwitchSetting = (int)value;
        }
    }
}
