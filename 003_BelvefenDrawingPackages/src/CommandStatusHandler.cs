using System;

namespace Belvefen.Drawing.Packages
  {
  /// <summary>
  /// The status handler sets Enabled, Visible or Checked on the command it is given; the execute
  /// handler receives the combo text or InValue as a string, empty when there is none.
  /// </summary>
  [CLSCompliant(false)]
  public delegate void CommandStatusHandler (CustomCommand command);
  [CLSCompliant(false)]
  public delegate void ExecuteCommandHandler (CustomCommand command, string parameter);
  }
