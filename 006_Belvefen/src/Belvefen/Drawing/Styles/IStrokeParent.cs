namespace Belvefen.Drawing.Styles
{
	/// <summary>
	/// An object that owns a <see cref="Styles.Stroke"/>.
	/// </summary>
	public interface IStrokeParent
	{
		/// <summary>Gets or sets the owned stroke.</summary>
		Stroke Stroke { get; set; }
	}
}
