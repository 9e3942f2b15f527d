/*
 * Owns the ImageData collection of a Picture element. Duplicate fills a new container with clones
 * of each image, Dispose clears the collection and disposes its images, and attaching to an
 * element passes that Picture on as the collection's parent.
 */
using System;
using Belvefen.Drawing;

internal sealed class ImageDataContainer : ElementLinkedNode
{
	private ImageDataCollection m_images;

	public ImageDataContainer()
	{
		m_images = new ImageDataCollection();
	}

	private ImageDataContainer(ImageDataContainer pattern)
	{
		m_images = new ImageDataCollection(pattern.GetImages().Count);
		foreach (ImageData image in pattern.GetImages())
		{
			m_images.Add(image.Clone());
		}
	}

	public override void Dispose()
	{
		m_images.ClearAndDispose();
	}

	protected internal override int GetKind()
	{
		return 6;
	}

	public ImageDataCollection GetImages()
	{
		return m_images;
	}

	/// <summary>
	/// Attaching to anything other than a Picture fails the check.
	/// </summary>
	protected override void OnElementChanged()
	{
		Picture picture = GetElement() as Picture;
		Check.Operation(picture != null, "Parent not a Picture.");
		m_images.SetParentPicture(picture);
	}

	public override LinkedNode Duplicate()
	{
		return new ImageDataContainer(this);
	}
}
