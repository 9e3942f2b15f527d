using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Globalization;
using Belvefen.Drawing;
using Belvefen.Drawing.Design;

namespace Belvefen.Drawing.Styles.Design
{
	public sealed class StyleCollectionEditor : CollectionEditor, IDisposable
	{
		public StyleCollectionEditor(Type type) : base(type) { }

		/// <summary>
		/// Clones of the styles taken before the dialog opens; restored if the dialog is not
		/// confirmed with OK.
		/// </summary>
		private Style[] StylesBackup;

		private static readonly object[] EmptyItemArray = new object[0];

		private static readonly char[] DigitsArray =
			new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

		/// <summary>
		/// Releases all ressources used by this &lt;see cref="StyleCollectionEditor"/&gt;.
		/// </summary>
		/// <remarks>
		/// Calling &lt;see name="Dispose"/&gt; allows the resources used by
		/// this &lt;see cref="StyleCollectionEditor"/&gt; to be reallocated for other
		/// purposes. For more information about &lt;see name="Dispose"/&gt;, see
		/// Cleaning Up Unmanaged Resources.
		/// </remarks>
		public void Dispose()
		{
			_contextMenu?.Dispose(); _contextMenu = null;
		}


		/// <summary>
		/// Retrieves an enumerable object containing the current collection items.
		/// </summary>
		/// <param name="editValue"></param>
		/// <returns></returns>
		protected override object[] GetItems(object editValue)
		{
			StyleCollection cs = editValue as StyleCollection;
			// CollectionEditor expects an array, so an empty one is returned for null or empty
			// input.
			if (cs == null || cs.Count == 0)
				// Important: must not return null!
				return EmptyItemArray;

			Style[] a = new Style[cs.Count];
			for (int i = 0; i < cs.Count; i++)
				a[i] = cs[i];

			return a;
		}

		/// <summary>
		/// Edits the value of the specified object using the editor style indicated by the &lt;see name="GetEditStyle"/&gt; method.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="provider"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object EditValue(ITypeDescriptorContext context,
			IServiceProvider provider, object value)
		{
			StyleCollection cs = value as StyleCollection;
			if (cs == null || context == null)
				return value;

			_newStyle = null;

			this.DesignerHost = (IDesignerHost)context.GetService(typeof(IDesignerHost));
			this.RootPicture = this.DesignerHost?.RootComponent as Picture;

			// The change service is used only by Paste, which needs the designer's root picture
			// too; a host without one (a PropertyGrid in a program) still edits the collection.
			if (provider != null)
				_cs = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));

			StylesBackup = new Style[cs.Count];
			for (int i = 0; i < cs.Count; i++)
				StylesBackup[i] = cs[i].Clone();

			// The animation interval is changed for the duration of the dialog and restored in the
			// finally block even if editing throws.
			int interval = Display.AnimationInterval;
			Display.AnimationInterval = 100;
			try
			{
				value = base.EditValue(context, provider, value);
			}
			finally
			{
				// Any outcome other than OK, including a form that was never created, puts the
				// backed-up clones back into the collection.
				if (_cms == null || _cms.DialogResult != DialogResult.OK)
				{
					cs.Clear();
					for (int i = 0; i < StylesBackup.Length; i++)
						cs.Add(StylesBackup[i]);
				}
				Display.AnimationInterval = interval;
			}

			return value;
		}


		#region Code

		private Picture RootPicture;
		private IDesignerHost DesignerHost;
		private IComponentChangeService _cs;
		private CollectionEditor.CollectionForm _cms;
		private Button _addButton, _removeButton;
		private PropertyGrid _propertyGrid;
		private ContextMenu _contextMenu;
		private Style _newStyle;


		protected override CollectionForm CreateCollectionForm()
		{
			_cms = base.CreateCollectionForm();
			// EditValue keeps the edit only for DialogResult.OK, which Mono's collection form does
			// not give its OK button (it closes with Cancel).
			Button okButton = _cms.AcceptButton as Button;
			if (okButton != null)
				okButton.DialogResult = DialogResult.OK;
			// Without a root picture the clipboard menu and control lookup are skipped, and the
			// plain collection form is used.
			if (this.RootPicture == null)
				return _cms;

			if (_contextMenu != null)
			{
				_contextMenu.Dispose();
				_contextMenu = null;
			}

			_propertyGrid = null;
			_addButton = null;
			_removeButton = null;

			// Finds the list box, property grid and add/remove buttons by walking the form's
			// controls, recursing into table layout panels.
			foreach (Control control in _cms.Controls)
				this.InitializeControl(control);

			return _cms;
		}

		private void InitializeControl(Control control)
		{
			TableLayoutPanel panel = control as TableLayoutPanel;
			if (panel != null)
			{
				foreach (Control c in panel.Controls)
					this.InitializeControl(c);
			}

			ListBox list = control as ListBox;
			if (list != null)
			{
				_contextMenu = new ContextMenu();
				MenuItem item;

				item = new MenuItem("Cu&t") { Shortcut = Shortcut.CtrlX };
				item.Click += new EventHandler(this.CutItem_OnClick);
				_contextMenu.MenuItems.Add(item);

				item = new MenuItem("&Copy"); item.Shortcut = Shortcut.CtrlC;
				item.Click += new EventHandler(this.CopyItem_OnClick);
				_contextMenu.MenuItems.Add(item);

				item = new MenuItem("&Paste"); item.Shortcut = Shortcut.CtrlV;
				item.Click += new EventHandler(this.PasteItem_OnClick);
				_contextMenu.MenuItems.Add(item);
				list.ContextMenu = _contextMenu;
			}

			PropertyGrid propertyGrid = control as PropertyGrid;
			if (propertyGrid != null)
				_propertyGrid = propertyGrid;

			Button button = control as Button;
			if (button != null)
			{
				// The buttons are matched by control name; if a name is not found the field stays
				// null.
				if (button.Name == "addButton")
				{
					_addButton = button;
				}
				else if (button.Name == "removeButton")
				{
					_removeButton = button;
				}
			}
		}


		private void CopyItem_OnClick(object sender, EventArgs e)
		{
			if (_propertyGrid == null || this.RootPicture == null)
				return;

			object[] selectedStyles = (object[])_propertyGrid.SelectedObjects;
			if (selectedStyles.Length == 0)
				return;

			ArrayList imageDataObjects = new ArrayList();
			ArrayList styles = new ArrayList();

			// Collects each selected style together with the image data it uses, so pasting into
			// another picture can restore the images too.
			foreach (Style s in selectedStyles)
				RootDesigner.CollectStyleImages(this.RootPicture, s.Name, imageDataObjects, styles);

			ClipboardData clipboardData = new ClipboardData();
			clipboardData.Duplicates = null;
			clipboardData.ImageDataObjects = imageDataObjects;
			clipboardData.Styles = styles;

			Clipboard.SetDataObject(new DataObject("Belvefen.Drawing.Binary", clipboardData), true);
		}
		private void PasteItem_OnClick(object sender, EventArgs e)
		{
			IDataObject data = Clipboard.GetDataObject();
			if (data == null || !data.GetDataPresent("Belvefen.Drawing.Binary"))
				return;

			ClipboardData clipboardData = data.GetData("Belvefen.Drawing.Binary") as ClipboardData;
			ArrayList imageDataObjects = clipboardData.ImageDataObjects;
			ArrayList styles = clipboardData.Styles;

			if (styles.Count == 0)
				return;

			// Images are added inside a changing/changed pair so the designer records the change;
			// an image whose name already exists is kept as is.
			if (imageDataObjects != null && imageDataObjects.Count > 0)
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(this.RootPicture)["ImageDataObjects"];
				_cs?.OnComponentChanging(this.RootPicture, prop);

				foreach (ImageData item in imageDataObjects)
				{
					if (this.RootPicture.ImageDataObjects[item.Name] == null)
						this.RootPicture.ImageDataObjects.Add(item);
				}
				_cs?.OnComponentChanged(this.RootPicture, prop, null, null);
			}

			string newname;
			foreach (Style item in styles)
			{
				int num = 1;
				// A name clash strips trailing digits and appends a two-digit number, so "Title"
				// or "Title3" becomes "Title01", "Title02" and so on.
				if (this.RootPicture.Styles[item.Name] != null)
				{
					string pasteStyleName = item.Name.TrimEnd(DigitsArray);
					newname = pasteStyleName + num.ToString("00", CultureInfo.InvariantCulture);
					while (this.RootPicture.Styles[newname] != null)
					{
						newname = pasteStyleName + num.ToString("00", CultureInfo.InvariantCulture);
						num++;
						if (num > 99)
							break;
					}

					// When no free name turns up by 99, that style is skipped rather than pasted
					// under a clashing name.
					if (num > 99)
						continue;

					// adjust base styles only if we change the style's name
					// our list contains at least the style we are currently modifyng
					foreach (Style style in styles)
					{
						if (style.BaseStyle == item.Name)
							style.BaseStyle = newname;
					}

					item.Name = newname;
				}
				// The add button calls CreateInstance, which returns this style while the field is
				// set; it is cleared afterwards so normal adds create new styles.
				_newStyle = item;
				try
				{
					_addButton.PerformClick();
				}
				finally
				{
					_newStyle = null;
				}
			}
		}
		private void CutItem_OnClick(object sender, EventArgs e)
		{
			// Copies before removing, so the removed styles are on the clipboard.
			this.CopyItem_OnClick(sender, System.EventArgs.Empty);
			_removeButton.PerformClick();
		}

		protected override object CreateInstance(Type itemType)
		{
			// Returns the style being pasted when one is pending, otherwise a new default
			// instance.
			return _newStyle ?? base.CreateInstance(itemType);
		}
		#endregion
	}
}
