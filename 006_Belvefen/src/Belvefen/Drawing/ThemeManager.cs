namespace Belvefen.Drawing
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Keeps one instance of each Theme type, by key, so every Picture that refers to a Theme
	/// shares it. The designer registers the Themes it creates so references find them.
	/// </summary>
	public static class ThemeManager
	{
		private static readonly Dictionary<string, Theme> themes = new Dictionary<string, Theme>();

		/// <summary>
		/// Returns the Theme registered or created under the key, or null.
		/// </summary>
		public static Theme Find(string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;
			lock (themes)
			{
				Theme theme;
				return themes.TryGetValue(key, out theme) ? theme : null;
			}
		}

		/// <summary>
		/// Makes the Theme the shared instance for its key, replacing any earlier one.
		/// </summary>
		public static void Register(Theme theme)
		{
			Check.ArgumentNotNull(theme, "theme");
			lock (themes)
			{
				themes[theme.Key] = theme;
			}
		}

		/// <summary>
		/// Returns the shared instance for the reference, creating it when there is none. Null is
		/// returned when the type cannot be found or created.
		/// </summary>
		public static Theme FindOrCreate(ThemeReference reference)
		{
			if (reference == null || reference.IsEmpty)
				return null;
			Theme theme = Find(reference.Key);
			if (theme != null)
				return theme;
			Type type = reference.ThemeType;
			if (type == null || type.IsAbstract)
				return null;
			try
			{
				theme = Activator.CreateInstance(type) as Theme;
			}
			catch (Exception)
			{
				// A Theme that cannot be constructed is treated as missing.
				return null;
			}
			if (theme == null)
				return null;
			lock (themes)
			{
				// Another thread may have created one meanwhile; the first one is kept.
				Theme existing;
				if (themes.TryGetValue(theme.Key, out existing))
					return existing;
				themes[theme.Key] = theme;
			}
			return theme;
		}

		/// <summary>
		/// Forgets every instance, so Themes are created again when next needed.
		/// </summary>
		public static void ClearRegistrations()
		{
			lock (themes)
			{
				themes.Clear();
			}
		}
	}
}
