// Stand-in for Silverlight's System.Windows.Media.Imaging.WriteableBitmap: a bitmap of the given size; nothing is drawn into it.
namespace System.Windows.Media.Imaging
{
    public partial class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight) { PixelWidth = pixelWidth; PixelHeight = pixelHeight; Pixels = new int[pixelWidth * pixelHeight]; }

        /// <summary>No renderer: the element is not drawn.</summary>
        public void Render(UIElement element, Transform transform) { }

        public void Invalidate() { }
    }
}
