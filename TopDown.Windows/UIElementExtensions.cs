using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TopDown.Windows
{
    /// <summary>
    /// Extension methods for WPF elements.
    /// </summary>
    public static class UIElementExtensions
    {
        /// <summary>
        /// Renders the element's drawn content at 96 * scale dpi and writes it to the path. The
        /// image covers the bounds of what the element draws, so an element with no background
        /// is cropped to its visible content.
        /// </summary>
        public static void SaveScreenShot(this UIElement element, ImageFormat format, string path, double scale)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            BitmapEncoder encoder;
            switch (format)
            {
                case ImageFormat.Png:
                    encoder = new PngBitmapEncoder();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(format));
            }

            var bounds = VisualTreeHelper.GetDescendantBounds(element);
            if (bounds.IsEmpty)
            {
                bounds = new Rect(element.RenderSize);
            }

            // Drawn through a brush so the element's offset within its parent does not shift the
            // image.
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(new VisualBrush(element), null, new Rect(bounds.Size));
            }

            var width = Math.Max(1, (int)Math.Ceiling(bounds.Width * scale));
            var height = Math.Max(1, (int)Math.Ceiling(bounds.Height * scale));
            var bitmap = new RenderTargetBitmap(width, height, 96 * scale, 96 * scale, PixelFormats.Pbgra32);
            bitmap.Render(visual);

            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var stream = File.Create(path))
            {
                encoder.Save(stream);
            }
        }
    }
}
