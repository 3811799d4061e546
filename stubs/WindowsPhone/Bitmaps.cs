// Stand-in for the bitmap members the phone's Silverlight has beyond the plain types (System.Windows.Media.Imaging:
// BitmapSource sizes, WriteableBitmap.Pixels, the phone's SaveJpeg extension; System.Windows.Media.ImageSourceConverter).
// JPEG encoding uses SkiaSharp.
using System.IO;
using SkiaSharp;

namespace System.Windows.Media.Imaging
{
    public partial class BitmapSource
    {
        public int PixelWidth { get; internal set; }
        public int PixelHeight { get; internal set; }
    }

    public partial class WriteableBitmap
    {
        /// <summary>The pixels, row by row, each as ARGB in one int (premultiplied alpha).</summary>
        public int[] Pixels { get; private set; }
    }

    public static class Extensions
    {
        /// <summary>Writes the bitmap as a JPEG of the target size and quality (0..100); orientation is not applied.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            var info = new SKImageInfo(bitmap.PixelWidth, bitmap.PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul);
            using (var source = new SKBitmap(info))
            {
                Runtime.InteropServices.Marshal.Copy(bitmap.Pixels, 0, source.GetPixels(), bitmap.Pixels.Length);
                using (var scaled = source.Resize(new SKImageInfo(targetWidth, targetHeight, SKColorType.Bgra8888, SKAlphaType.Premul), new SKSamplingOptions(SKFilterMode.Linear)))
                using (var image = SKImage.FromBitmap(scaled))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
                    data.SaveTo(targetStream);
            }
        }
    }
}

namespace System.Windows.Media
{
    /// <summary>Makes an image source from its path ("Images/x.png", "/Images/x.png", "../Images/x.png").</summary>
    public class ImageSourceConverter
    {
        public object ConvertFromString(string text) { return new Imaging.BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute)); }
    }
}
