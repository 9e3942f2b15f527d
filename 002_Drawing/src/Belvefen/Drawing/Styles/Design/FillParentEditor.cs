using System.Windows.Forms;

namespace Belvefen.Drawing.Styles.Design
{
	/// <summary>
	/// Defines a &lt;see cref="UITypeEditor"/&gt; that edit a &lt;see cref="Containing"&gt;Fill&lt;/see&gt;
	/// property.
	/// </summary>
	/// <remarks>
	/// A &lt;see cref="Fill"/&gt; property with this editor should be documented with
	/// &lt;see cref="ContainerAttribute"/&gt; and a &lt;see cref="PropertyNameAttribute"/&gt;.
	/// </remarks>
	public abstract class FillParentEditor : AppearanceEditor
	{
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		protected FillParentEditor() { }
	}
}
