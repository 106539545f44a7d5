using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace telrara.Utils
{
    public static class Utils
    {
        /// <summary>
        /// True when the file exists and can be opened for reading.
        /// </summary>
        public static bool HasFileOpenPermission(string fileName)
        {
            try
            {
                using (File.OpenRead(fileName))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A small image for a menu item, loaded from a pack URI.
        /// </summary>
        public static Image getIcon(string uri)
        {
            return new Image() { Source = new BitmapImage(new Uri(uri)), Width = 16, Height = 16 };
        }
    }
}
