namespace Belvefen.Drawing.Design
{
	/// <summary>
	/// Provides resource strings for design-time components.
	/// </summary>
	/// <remarks>
	/// <para>Because it isn't important, these resources are not localized.</para>
	/// </remarks>
	public sealed class Strings
	{
		private Strings() { }

		/// <summary>
		/// This is shown as the first list entry and stands for no style.
		/// </summary>
		public static string DefaultString { get { return("(not set)"); } }
		public static string AddImage { get { return("Add Image..."); } }
	}
}
