namespace Belvefen.Drawing
{
	using System;
	using System.ComponentModel;
	using System.Reflection;

	/// <summary>
	/// Refers to a <see cref="Theme"/> type by its full name. The Theme instance is found or
	/// created through the <see cref="ThemeManager"/> when its styles or images are needed.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Belvefen.Drawing.Design.ThemeReferenceConverter))]
	public sealed class ThemeReference
	{
		private static readonly ThemeReference empty = new ThemeReference((Theme)null);

		private readonly string key;
		private readonly string typeName;
		[NonSerialized]
		private Type themeType;

		/// <summary>
		/// Initializes a reference to the type of the specified Theme; a null Theme gives the
		/// empty reference.
		/// </summary>
		public ThemeReference(Theme theme)
			: this(theme == null ? null : theme.GetType())
		{
		}

		/// <summary>
		/// Initializes a reference to the specified Theme type.
		/// </summary>
		public ThemeReference(Type themeType)
		{
			if (themeType == null)
			{
				this.key = "";
				this.typeName = "";
				return;
			}
			Check.Argument(typeof(Theme).IsAssignableFrom(themeType), "themeType", "The type must derive from Theme.");
			this.themeType = themeType;
			this.key = themeType.FullName;
			this.typeName = themeType.AssemblyQualifiedName;
		}

		/// <summary>
		/// Initializes a reference from a stored type name, which may be assembly qualified.
		/// </summary>
		internal ThemeReference(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
			{
				this.key = "";
				this.typeName = "";
				return;
			}
			this.typeName = typeName;
			int comma = typeName.IndexOf(',');
			this.key = comma < 0 ? typeName : typeName.Substring(0, comma).Trim();
		}

		/// <summary>
		/// Gets the reference to no Theme.
		/// </summary>
		public static ThemeReference Empty
		{
			get { return empty; }
		}

		/// <summary>
		/// Gets the full name of the referenced Theme type; empty for the empty reference.
		/// </summary>
		public string Key
		{
			get { return this.key; }
		}

		/// <summary>
		/// Gets the referenced Theme type, or null when it cannot be found among the loaded
		/// assemblies.
		/// </summary>
		public Type ThemeType
		{
			get
			{
				if (this.themeType == null && this.key.Length != 0)
					this.themeType = FindType(this.typeName, this.key);
				return this.themeType;
			}
		}

		/// <summary>
		/// Gets whether this is the empty reference.
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty
		{
			get { return this.key.Length == 0; }
		}

		/// <summary>The name written to files: assembly qualified when the type is known.</summary>
		internal string GetTypeName()
		{
			return this.typeName;
		}

		/// <summary>Returns the shared instance of the Theme, or null.</summary>
		internal Theme GetTheme()
		{
			return this.IsEmpty ? null : ThemeManager.FindOrCreate(this);
		}

		private static Type FindType(string typeName, string fullName)
		{
			Type type = null;
			try
			{
				type = Type.GetType(typeName, false);
			}
			catch (Exception)
			{
				// A malformed or unloadable name falls back to the search below.
			}
			if (type == null)
			{
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					type = assembly.GetType(fullName, false);
					if (type != null)
						break;
				}
			}
			if (type != null && !typeof(Theme).IsAssignableFrom(type))
				return null;
			return type;
		}
	}
}
