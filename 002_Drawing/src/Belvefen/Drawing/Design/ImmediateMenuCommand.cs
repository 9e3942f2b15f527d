using System;
using System.ComponentModel.Design;

namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// A menu command whose status is worked out when the host asks for it: each read of
	/// OleStatus first runs the status handler, which sets Enabled, Visible or Checked on the
	/// command from the designer's current state.
	/// </summary>
	internal sealed class ImmediateMenuCommand : MenuCommand
	{
		private readonly Action<MenuCommand> statusHandler;
		private bool updating;

		public ImmediateMenuCommand(Action<MenuCommand> statusHandler, EventHandler handler, CommandID command)
			: base(handler, command)
		{
			this.statusHandler = statusHandler;
		}

		public override int OleStatus
		{
			get
			{
				// Setting a property in the handler raises CommandChanged, whose listeners may read
				// the status again; that read returns the status without running the handler.
				if (statusHandler != null && !updating)
				{
					updating = true;
					try
					{
						statusHandler(this);
					}
					finally
					{
						updating = false;
					}
				}
				return base.OleStatus;
			}
		}
	}
}
