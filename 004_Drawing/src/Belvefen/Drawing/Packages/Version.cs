/*
 * Holds the assembly version string as a constant; the class cannot be instantiated.
 */
namespace Belvefen.Drawing.Packages
{
	public class Version
	{
		public const string Assembly = "12.9.22930.2017";

		private Version()
		{
		}
	}
}
