/*
 * Extends the bitmap editor to remember the file an image came from. When the stream being loaded
 * is a FileStream, it records the full path and the name without extension before the base class
 * loads the image. Other streams leave the earlier values unchanged.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO;

internal sealed class NamedBitmapEditor : BitmapEditor
{
    /// <summary>
    /// Both values stay empty until an image is loaded from a file stream.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string fileName = "";
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string filePath = "";

    public NamedBitmapEditor() : base()
    {
    }

    public string GetFileName() => this.fileName;

    private void SetFileName(string value)
    {
        this.fileName = value;
    }

    public string GetFilePath() => this.filePath;

    private void SetFilePath(string value)
    {
        this.filePath = value;
    }

    protected override Image LoadFromStream(Stream stream)
    {
        if (stream is FileStream fileStream)
        {
            this.SetFilePath(fileStream.Name);
            this.SetFileName(Path.GetFileNameWithoutExtension(this.GetFilePath()));
        }

        return base.LoadFromStream(stream);
    }
}
