/*
 * Finds picture-importer plug-ins once, from DLLs in a PlugIns folder that each have a same-named
 * XML descriptor, and uses them to turn dropped files or Win32 clipboard data into pictures.
 * LoadImporters must run first; until then every query returns false or null. Each descriptor
 * yields ImporterEntry records naming a type, its file extensions and an optional clipboard
 * format, and the importer type is loaded from its assembly only on first use. An entry whose
 * importer cannot be obtained is removed from the shared list when a conversion tries it.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using Microsoft.Win32;
using System.IO;
using System.Xml;
using System.Reflection;

sealed class PictureClipboard
{
	static ArrayList importers;
	static ArrayList errors;

	#region Ctor
	private PictureClipboard() { ; }
	#endregion Ctor

	#region Public

	/// <summary>
	/// Runs once: the list is created before any folder check, so later calls return even if
	/// nothing was found. With no folder given, the default value of an HKLM AssemblyFoldersEx key
	/// is used. A failure on one DLL is recorded as text in errors and the scan continues.
	/// </summary>
	public static void LoadImporters(string installationFolder)
	{
		if(PictureClipboard.importers != null)
			return;

		PictureClipboard.importers = new ArrayList();

		if(string.IsNullOrEmpty(installationFolder))
		{
			RegistryKey currentRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework\v2.0.50727\AssemblyFoldersEx\Belvefen.Drawing.Design");
			if(currentRegistryKey != null)
			{
                installationFolder = currentRegistryKey.GetValue(null) as string;
			}
		}

		if(string.IsNullOrEmpty(installationFolder))
			return;

		var pluginsFolder = Path.Combine(installationFolder, @"PlugIns");
		if(!Directory.Exists(pluginsFolder))
			return;

		var files = Directory.GetFiles(pluginsFolder, @"*.dll");
		foreach(var path in files)
		{
			try {
				var dllFileName = Path.GetFileNameWithoutExtension(path);

				var xmlFilePath = Path.Combine(pluginsFolder, dllFileName + @".xml");

				if(File.Exists(xmlFilePath))
				{
					LoadImporter(xmlFilePath, path);
				}
			}
			catch(Exception exception)
			{
				if(errors == null)
					errors = new ArrayList();
				errors.Add(exception.ToString());
			}
		}
	}

	/// <summary>
	/// The input is normalized, so case and a leading dot do not matter; descriptor extensions are
	/// compared exactly, so they only match when written in lower case without a dot.
	/// </summary>
	public static bool IsSupportedExtension(string filepath)
	{
		if(PictureClipboard.importers == null)
			return false;
		if(string.IsNullOrEmpty(filepath))
			return false;

		filepath = NormalizeFileExtension(filepath);

		foreach(var importer in PictureClipboard.importers)
		{
			if(((PictureClipboard.ImporterEntry)importer).SupportsExtension(filepath))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns the picture for the first dropped file whose extension an importer supports; later
	/// files are not tried.
	/// </summary>
	public static Belvefen.Drawing.Picture TryImportDrop(DragEventArgs e)
	{
		if(PictureClipboard.importers == null)
			return null;

		var fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
		foreach(var fileName in fileNames)
		{
			var fileInfo = new FileInfo(fileName);
			if(IsSupportedExtension(fileInfo.Extension))
				return ConvertToPicture(fileName);
		}

		return null;
	}

	public static bool HasClipboardImporter()
	{
		if(PictureClipboard.importers == null)
			return false;

		foreach(ImporterEntry importer in PictureClipboard.importers)
		{
			if(importer.isWin32Clipboard && ClipboardFormats.IsClipboardFormatAvailable(importer.clipboardFormat))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Uses the first importer whose descriptor format is on the clipboard; the data is then
	/// fetched with the format the loaded importer reports. An importer that cannot be obtained is
	/// removed and null returned without trying others.
	/// </summary>
	public static Belvefen.Drawing.Picture ImportFromClipboard()
	{
		if(PictureClipboard.importers == null)
			return null;

		foreach(ImporterEntry importer in PictureClipboard.importers)
		{
			if(importer.isWin32Clipboard && ClipboardFormats.IsClipboardFormatAvailable(importer.clipboardFormat))
			{
				var iimporter = importer.GetImporter();
				if(iimporter == null)
				{ PictureClipboard.importers.Remove(importer); return null; }

				var handle = ClipboardFormats.GetClipboardFormat(iimporter.Win32ClipboardFormat);

				return handle == IntPtr.Zero ? null : iimporter.ConvertToPicture(handle);
			}
		}

		return null;
	}
	#endregion Public

	#region Privates

	/// <summary>
	/// Strips leading dots and lower-cases: ".PNG" becomes "png".
	/// </summary>
	static string NormalizeFileExtension(string extension)
	{
		if(extension[0] == '.')
			extension = extension.TrimStart(new char[] { '.' });

		return extension.ToLowerInvariant();
	}

	static Belvefen.Drawing.Picture ConvertToPicture(string fileName)
	{
		var fileInfo = new FileInfo(fileName);
		var fileExt = NormalizeFileExtension(fileInfo.Extension);
		foreach(ImporterEntry importer in PictureClipboard.importers)
		{
			if(importer.SupportsExtension(fileExt))
			{
				var iimporter = importer.GetImporter();
				if(iimporter == null)
				{ PictureClipboard.importers.Remove(importer); return null; }
				return iimporter.ConvertToPicture(fileName); 
			}
		}

		return null;
	}

	/// <summary>
	/// FileExtensions (comma-split) always counts; UseWin32Clipboard (exact text "true") and
	/// Win32ClipboardFormat (integer) count only after PictureImporters or FileExtensions was seen.
	/// Any other element names an importer type, and its end tag adds an entry with the settings
	/// read so far, which are not reset between entries. Reading stops at the PictureImporters end
	/// tag. "png, gif" yields "png" and " gif", the second keeping its space.
	/// </summary>
	static void LoadImporter(string xmlPath, string dllPath)
	{
		using(XmlTextReader xmlReader = new XmlTextReader(xmlPath))
		{
			// A null resolver means external resources referenced by the descriptor are not
			// fetched.
			xmlReader.XmlResolver = null;

			bool arePictureImportersFound = false;
			string element = "";

			bool useClipboard = false;
			int win32ClipboardFormat = 0;

			string[] fileExtensions = new string[0];

			while(xmlReader.Read())
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
					{
						switch (xmlReader.LocalName)
						{
							case "PictureImporters":
								arePictureImportersFound = true;
								break;
							case "FileExtensions":
								fileExtensions = xmlReader.ReadInnerXml().Split(new char[] { ',' });
								arePictureImportersFound = true;
								break;
							case "UseWin32Clipboard":
								if(arePictureImportersFound)
									useClipboard = (xmlReader.ReadInnerXml() == "true");
								break;
							case "Win32ClipboardFormat":
								{
									double value;
									if(arePictureImportersFound && double.TryParse(xmlReader.ReadInnerXml(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
										win32ClipboardFormat = (int)value;
								}
								break;
							default:
								element = xmlReader.LocalName;
								break;
						}
					}break;

					case XmlNodeType.EndElement:
					{
						if(xmlReader.LocalName == element)
						{
							PictureClipboard.importers.Add(new ImporterEntry(useClipboard, win32ClipboardFormat, fileExtensions, element, dllPath));
							break;
						}
						if(xmlReader.LocalName == "PictureImporters")
							return;
					}break;
				}
			}
		}
	}

	private sealed class ImporterEntry
	{
		Belvefen.Drawing.PictureImporter importer;
		public bool isWin32Clipboard;
		public int clipboardFormat;
		public string assemblyPath;
		public string typeName;
		public string[] extensions;

		public ImporterEntry(bool useClipboard, int format, string[] extensions, string name, string dllPath)
		{
			isWin32Clipboard = useClipboard;
			clipboardFormat = format;
			this.extensions = extensions;
			typeName = name;
			assemblyPath = dllPath;
		}
		/// <summary>
		/// Loads the assembly and creates the first exported subclass of PictureImporter with the
		/// matching simple name, caching it. If none matches, assemblyPath is cleared so later
		/// calls return null at once; an exception returns null without clearing it.
		/// </summary>
		public Belvefen.Drawing.PictureImporter GetImporter()
		{
			if(string.IsNullOrEmpty(assemblyPath))
				return null;
			if(importer == null)
			{
				try
				{
					Assembly assembly = Assembly.LoadFrom(assemblyPath);
					Type[] types = assembly.GetExportedTypes();

					foreach(var type in types)
					{
						if(type.Name == typeName && type.IsSubclassOf(typeof(Belvefen.Drawing.PictureImporter)))
						{
							importer = Activator.CreateInstance(type) as Belvefen.Drawing.PictureImporter;
							break;
						}
					}
				}
				catch { return null; }
			}
			if(importer == null)
				assemblyPath = "";
			return importer;
		}

		/// <summary>
		/// Exact, case-sensitive comparison against the descriptor's extension list.
		/// </summary>
		public bool SupportsExtension(string fileExt)
		{
			foreach(var ext in extensions)
			{
				if(ext == fileExt)
					return true;
			}

			return false;
		}
	}

	#endregion Privates
}
