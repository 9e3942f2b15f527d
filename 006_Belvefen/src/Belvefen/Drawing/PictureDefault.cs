namespace Belvefen.Drawing
{
	using System;
	using Belvefen.Drawing.Styles;

	/// <summary>
	/// The values a <see cref="Picture"/> returns to when its appearances or its size are reset,
	/// and against which it decides what to serialize. The designer gives each edited Picture one
	/// through <see cref="Picture.Default"/>.
	/// </summary>
	public sealed class PictureDefault
	{
		private static readonly PictureDefault empty = new PictureDefault(null, null, null, null, FSize.Empty);

		private readonly Fill fill;
		private readonly Stroke stroke;
		private readonly TextAppearance textAppearance;
		private readonly RenderAppearance renderAppearance;
		private readonly FSize size;

		/// <summary>
		/// Initializes the defaults. Any appearance may be null, meaning the unset appearance; the
		/// size is in device pixels, and an empty size means the size is kept on reset.
		/// </summary>
		public PictureDefault(Fill fill, Stroke stroke, TextAppearance textAppearance, RenderAppearance renderAppearance, FSize size)
		{
			this.fill = fill;
			this.stroke = stroke;
			this.textAppearance = textAppearance;
			this.renderAppearance = renderAppearance;
			this.size = size;
		}

		/// <summary>
		/// Gets the defaults with no appearance and no size, so a reset unsets every appearance.
		/// </summary>
		public static PictureDefault Empty
		{
			get { return empty; }
		}

		/// <summary>Gets the default fill, or null.</summary>
		public Fill Fill
		{
			get { return this.fill; }
		}

		/// <summary>Gets the default stroke, or null.</summary>
		public Stroke Stroke
		{
			get { return this.stroke; }
		}

		/// <summary>Gets the default text appearance, or null.</summary>
		public TextAppearance TextAppearance
		{
			get { return this.textAppearance; }
		}

		/// <summary>Gets the default render appearance, or null.</summary>
		public RenderAppearance RenderAppearance
		{
			get { return this.renderAppearance; }
		}

		/// <summary>Gets the default size in device pixels.</summary>
		public FSize Size
		{
			get { return this.size; }
		}

		/// <summary>
		/// Returns the default size in the page units of the specified Picture. For example, 96
		/// pixels wide is 1 wide when the Picture uses inches on a 96 DPI device.
		/// </summary>
		public FSize GetCorrectedSize(Picture picture)
		{
			Check.ArgumentNotNull(picture, "picture");
			if (this.size.IsEmpty)
				return this.size;
			return this.size / picture.GetPageToDeviceScaling();
		}
	}
}
