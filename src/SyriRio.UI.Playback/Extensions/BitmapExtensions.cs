/*
 * Converts between GDI+ bitmaps and WPF images. A Bitmap becomes a BitmapImage by saving it as BMP
 * into memory and decoding that stream again. A laid-out FrameworkElement becomes a Bitmap by
 * rendering it into a RenderTargetBitmap and reading that back through a BMP encoder. Both
 * ToBitmap overloads share one rendering helper, and one of them also makes a chosen colour
 * transparent.
 */
namespace SyriRio.UI.Playback.Extensions
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// <see cref="BitmapExtensions" />
    /// </summary>
    public static class BitmapExtensions
    {
      public static BitmapImage ToBitmapImage(this Bitmap value)
      {
        using (var memoryStream = new MemoryStream())
        {
          value.Save(memoryStream, ImageFormat.Bmp);
          // Saving leaves the stream at its end, so it is rewound before the decoder reads it.
          memoryStream.Position = 0;
          var bitmapImage = new BitmapImage();
          bitmapImage.BeginInit();
          bitmapImage.StreamSource = memoryStream;
          // OnLoad makes EndInit read the whole stream at once, so the returned image stays usable
          // after the using block disposes the memory stream.
          bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
          bitmapImage.EndInit();
          return bitmapImage;
        }
      }

      public static Bitmap ToBitmap(this FrameworkElement frameworkElement)
      {
        return BitmapFromFrameworkElement(frameworkElement);
      }

      public static Bitmap ToBitmap(this FrameworkElement frameworkElement, System.Drawing.Color transparentColor)
      {
        var bitmap = BitmapFromFrameworkElement(frameworkElement);
        // Every pixel matching the given colour becomes fully transparent in the returned bitmap.
        bitmap.MakeTransparent(transparentColor);
        return bitmap;
      }

      private static Bitmap BitmapFromFrameworkElement(FrameworkElement frameworkElement)
      {
        // The size comes from the element's current layout, and the int casts below truncate
        // fractions, so a width of 200.7 gives a 200-pixel bitmap.
        var size = new System.Windows.Size(frameworkElement.ActualWidth, frameworkElement.ActualHeight);
        var rtb = new RenderTargetBitmap(
            (int)size.Width,
            (int)size.Height,
            96d,
            96d,
            System.Windows.Media.PixelFormats.Pbgra32);

        var drawingVisual = new DrawingVisual();
        using (var drawingContext = drawingVisual.RenderOpen())
        {
          // Painting the element through a VisualBrush into a rectangle at the origin draws it at
          // 0,0, whatever its offset inside its parent.
          var visualBrush = new VisualBrush(frameworkElement);
          drawingContext.DrawRectangle(visualBrush, null, new Rect(new System.Windows.Point(), size));
          drawingContext.Close();
        }

        rtb.Render(drawingVisual);

        Bitmap bitmapObject;

        using (var ms = new MemoryStream())
        {
          var encoderObject = new BmpBitmapEncoder();
          encoderObject.Frames.Add(BitmapFrame.Create(rtb));
          encoderObject.Save(ms);
          bitmapObject = new Bitmap(ms);
        }

        return bitmapObject;
      }
    }
}
