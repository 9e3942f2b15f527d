namespace Belvefen.Drawing
{
	/// <summary>
	/// Implemented by objects that use an <see cref="ImageData"/>, so the image data can tell them
	/// when its image changes or goes away.
	/// </summary>
	internal interface IImageDataReference
	{
		/// <summary>
		/// Gets whether the referer still exists; false only for a collected weak referer, which
		/// the image data then removes.
		/// </summary>
		bool IsAlive { get; }

		/// <summary>
		/// Called when the image changes. Returns false when the referer no longer exists.
		/// </summary>
		bool Changed();

		/// <summary>
		/// Called when the image data is removed, so the referer drops its image.
		/// </summary>
		void Unbind();
	}
}
