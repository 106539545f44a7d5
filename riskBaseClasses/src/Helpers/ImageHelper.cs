/*
 * Converts images between WPF BitmapImage and GDI+ Bitmap through an in-memory stream. The two
 * Bitmap-producing methods encode the WPF image as BMP, load a Bitmap from that stream, and copy
 * it before the stream is disposed. The reverse path saves the GDI+ image as PNG and decodes it
 * into a BitmapImage.
 */
using System.IO;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;

namespace rsk.Helpers
{
    public static class ImageHelper
    {
        public static Bitmap Uri2Bitmap(string uri)
        {
            BitmapImage img = new BitmapImage();
            img.BeginInit();
            img.UriSource = new System.Uri(uri);
            img.EndInit();

            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(img));
                enc.Save(outStream);
                System.Drawing.Bitmap map = new System.Drawing.Bitmap(outStream);

                // A Bitmap loaded from a stream needs that stream to stay open, so returning a
                // copy keeps the result usable after the using block disposes the stream.
                return new Bitmap(map);
            }
        }

        public static Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                var map = new Bitmap(outStream);
                return new Bitmap(map);
            }
        }

        public static BitmapImage BitmapToBitmapImage(Image image)
        {
            BitmapImage bmpImage = null;
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                // Rewinds the stream so the decoder reads the PNG from its first byte.
                ms.Position = 0;

                bmpImage = new BitmapImage();
                bmpImage.BeginInit();
                bmpImage.StreamSource = ms;
                // OnLoad decodes all pixels during EndInit, so the image stays usable after the
                // stream is disposed at the end of the using block.
                bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                bmpImage.EndInit();
            }

            return bmpImage;
        }


        
    }
}
