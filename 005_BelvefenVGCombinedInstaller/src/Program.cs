using System;
using System.Windows.Forms;

namespace Belvefen.VGCombinedInstaller
{
    // The program's start: one window that logs each line of the Installer and offers its actions.
    sealed class Program : Form
    {
        readonly TextBox _log = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
        readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
        readonly Installer _installer;

        Program()
        {
            Text = "VG.net Installer";
            Width = 720;
            Height = 480;
            Controls.Add(_log);
            Controls.Add(_buttons);
            _installer = new Installer(this, line => _log.AppendText(line + Environment.NewLine));

            // Repair and Uninstall also need the MSI to be installed already.
            Add("Install", () => _installer.CanInstallMSI(), done => _installer.BeginMSIAction(MSIAction.Install, done));
            Add("Repair", () => _installer.CanInstallMSI() && _installer.IsMSIInstalled(), done => _installer.BeginMSIAction(MSIAction.Repair, done));
            Add("Uninstall", () => _installer.CanInstallMSI() && _installer.IsMSIInstalled(), done => _installer.BeginMSIAction(MSIAction.Uninstall, done));
            Add("Install VSIX", () => _installer.CanInstallVSIX(), _installer.BeginInstallVsix);
            // Uninstalling needs no file of the product; a missing VG.net folder is reported by the Installer.
            Add("Uninstall VSIX", () => true, _installer.BeginUninstallVsix);
            Add("Install Help", () => _installer.CanInstallDocumentation(), _installer.BeginInstallDocumentation);
            Add("Uninstall Help", () => true, _installer.BeginUninstallDocumentation);
            UpdateButtons();
        }

        /// <summary>
        /// action returns whether the work started; only then is the callback expected, and the bar
        /// stays disabled until it runs.
        /// </summary>
        void Add(string text, Func<bool> enabled, Func<Action<int>, bool> action)
        {
            var button = new Button { Text = text, AutoSize = true, Tag = enabled };
            button.Click += (sender, args) =>
            {
                // On false the bar stays enabled and the button states are not recomputed.
                _buttons.Enabled = !action(exitCode =>
                {
                    _installer.LogMessage(text + " exit code: " + exitCode);
                    _buttons.Enabled = true;
                    UpdateButtons();
                });
            };
            _buttons.Controls.Add(button);
        }

        void UpdateButtons()
        {
            foreach (Control button in _buttons.Controls)
            {
                // Tag holds the predicate stored by Add, so every control in _buttons must come
                // from Add or this cast throws.
                button.Enabled = ((Func<bool>)button.Tag)();
            }
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Program());
        }
    }
}
