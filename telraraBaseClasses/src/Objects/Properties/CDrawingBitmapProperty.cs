/*
 * Property holding a Bitmap, which ToString serializes as Base64-encoded PNG bytes and parse
 * decodes back. A null bitmap and an empty string map to each other.
 */
using telrara.Buses;
using telrara.Helpers;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace telrara.Objects.Properties
{
    public class CDrawingBitmapProperty: CProperty<Bitmap>
    {
        public CDrawingBitmapProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {
        }

        /// <summary>
        /// Строковое представление свойства.
        /// </summary>
        public override string ToString()
        {
            string str = "";
            synchronizeField();
            if (_value != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Saving is run on the main thread and waited on, so the stream is filled
                    // before it is read below.
                    ThreadHelper.RunInMainThreadWait(() =>
                    {
                        _value.Save(ms, ImageFormat.Png);
                    });

                    ms.Seek(0, SeekOrigin.Begin);
                    str = Convert.ToBase64String(ms.GetBuffer());
                    }
            }
            return str;
        }

        /// <summary>
        /// Чтение данных в свойство.
        /// </summary>
        public override bool parse(string str)
        {
            Bitmap outputValue = null;

            if (str.Length > 0)
            {
                using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(str)))
                {
                    using (Bitmap loaded = new Bitmap(ms))
                    {
                        // The bitmap is copied because a Bitmap made from a stream needs that
                        // stream kept open; the copy stays valid after both the stream and the
                        // loaded image are disposed.
                        outputValue = new Bitmap(loaded);
                    }
                }
            }

            return setValue(outputValue);
        }
    }
}
