/*
 * Holds two separate helpers: a 32-bit FNV-1a string hash, and a base form for lists of
 * ListItemControl rows. The form keeps its rows in a panel that subclasses supply through virtual
 * getters. Those getters return null here, so counting, focusing, inserting and removing do
 * nothing. The form tracks one current row and offers refresh, list-change and current-change
 * hooks for subclasses to override.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

internal sealed class HashHelper
{
	internal static uint ComputeHash(string x)
	{
		// A null string hashes to 0. Any other string starts from the FNV offset basis.
		uint p = default(uint);
		if (x != null)
		{
			p = 2166136261u;
			for (int i = 0; i < x.Length; ++i)
				p = ((uint)x[i] ^ p) * (uint)16777619;
		}
		return p;
	}
}

internal class ItemListForm : Form
{
	#region Constructors and Destructors

	public ItemListForm()
	{
	}

	#endregion

	#region Interface: IDisposable

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			currentItem = null;
		}
		base.Dispose(disposing);
	}

	#endregion

	#region Public Methods

	protected int GetItemCount()
	{
		if (GetItemPanel() != null)
			return GetItemPanel().Controls.Count;
		return 0;
	}
	#endregion

	#region Protected

	protected virtual Panel GetItemPanel() { return null; }
	protected virtual Button GetRemoveButton() { return null; }
	protected virtual Button GetAddButton() { return null; }
	protected virtual ToolTip GetToolTip() { return null; }

	protected int GetCurrentIndex()
	{
		// GetChildIndex with false returns -1 when the item is not in the panel. Having no current
		// item gives 0, the same as the first row.
		if (currentItem != null && GetItemPanel() != null)
			return GetItemPanel().Controls.GetChildIndex(currentItem, false);
		return 0;
	}
	protected void FocusItem(int child)
	{
		Panel p = GetItemPanel();
		if (p == null)
			return;
		int lim = p.Controls.Count;
		if (lim == 0)
			return;

		// The index is clamped to the existing rows: 7 with 3 rows focuses row 2, and -1 focuses
		// row 0.
		if (child >= lim)
			child = lim - 1;
		else if (child < 0)
			child = 0;

		p.Controls[child].Focus();
	}
	protected ListItemControl GetCurrentItem()
	{
		return currentItem;
	}
	protected void SelectItem(ListItemControl i)
	{
		SetCurrentItem(i);
	}
	protected virtual string ItemName() { return "item"; }
	protected override void OnVisibleChanged(EventArgs e)
	{
		if (this.Visible)
		{
			ToolTip tip = GetToolTip();
			// The tooltips are set once, and only when the subclass supplies a tooltip and both
			// buttons. The refresh hook runs on every show.
			if (!_defaultTipsInitialized && tip != null && GetAddButton() != null && GetRemoveButton() != null)
			{
				GetToolTip().SetToolTip(GetAddButton(), string.Format(
					CultureInfo.CurrentCulture, "Add a new {0} after the selected {0}", ItemName()));

				GetToolTip().SetToolTip(GetRemoveButton(), string.Format(
					CultureInfo.CurrentCulture, "Delete the selected {0}", ItemName()));

				_defaultTipsInitialized = true;
			}
			this.OnItemsRefreshed();
		}
		base.OnVisibleChanged(e);
	}

	protected void ClearItems()
	{
		Panel panel = this.GetItemPanel();
		if (panel != null)
			panel.Controls.Clear();

		currentItem = null;
	}

	protected virtual void OnItemsRefreshed() { }
	protected void InsertItem(ListItemControl newChild, int child)
	{
		Panel p = GetItemPanel();
		if (p == null)
			return;

		newChild.Dock = DockStyle.Top;
		p.Controls.Add(newChild);
		p.Controls.SetChildIndex(newChild, child);
	}
	protected virtual void RemoveItem(ListItemControl child)
	{
		Panel p = GetItemPanel();
		if (child == null || p == null)
			return;

		int cp = this.GetCurrentIndex();
		// The current index is read before removal and then clamped. For example, with 3 rows and
		// current index 2, removal leaves 2 rows, so row 1 gets focus. An emptied list gives -1,
		// and nothing is focused.
		p.Controls.Remove(child); child.Dispose();
		if (cp >= this.GetItemCount())
			cp = this.GetItemCount() - 1;
		if (cp >= 0)
			p.Controls[cp].Focus();

		OnCurrentItemChanged(null);
		this.OnListChanged();
	}
	protected virtual void OnListChanged() { }
	protected virtual void ResetButtonClick()
	{
		Panel panel = this.GetItemPanel();

		// The position is saved counted from the end, because the refresh may change the row
		// count. For example, with 5 rows and index 1 this gives 3, and after a refresh to 6 rows,
		// row 2 gets focus.
		int childToFocus = panel.Controls.Count - 1 - this.GetCurrentIndex();
		this.OnItemsRefreshed();
		this.FocusItem(panel.Controls.Count - 1 - childToFocus);
		this.OnCurrentItemChanged(null);
	}
	protected internal virtual void SetCurrentItem(ListItemControl control)
	{
		this.currentItem = control;
	}
	protected internal virtual void OnCurrentItemChanged(ListItemControl ignore) { }

	#endregion
	#region Private

	private ListItemControl currentItem;
	private bool _defaultTipsInitialized;

	#endregion
}
