/*
 * Shows one image in a linked WPF Image, refreshed on every update and cursor change.
 * getImageSource first tries a file path from getImagePath. Failing that, and only when the
 * project file named in ParameterBus exists, loadImageStream copies a resource of the cursor
 * object out of the project package into memory, and the image is decoded from there. Work on the
 * control is moved to its dispatcher, and the base-class visibility result shows or hides it.
 */
using System;
using System.Windows.Controls;
using telrara.Objects;
using telrara.Model;
using telrara.Buses;
using telrara.Executors;
using System.IO;

namespace telrara.Views
{
    public abstract class CImageView : CCursorView
    {
        ////////////////////////////////////////////
        protected Image _image;
        ////////////////////////////////////////////
        public override void linkWithControl(object control)
        {
            if (control is Image)
            {
                _image = control as Image;
            }
        }
        ////////////////////////////////////////////
        public override void update()
        {
            base.update();
            fullUpdateImage();
        }
        ////////////////////////////////////////////
        public override void onCursorChanged()
        {
            base.onCursorChanged();
            fullUpdateImage();
        }
        ////////////////////////////////////////////
        protected override void setControlsVisible(bool isVisible)
        {
            base.setControlsVisible(isVisible);
            if (_image == null)
                return;

            if (!_image.Dispatcher.CheckAccess())
            {
                _image.Dispatcher.BeginInvoke(new Action< bool>(setControlsVisible), isVisible);
                return;
            }

            if (isVisible == true)
            {
                _image.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Hidden keeps the image's layout space.
                _image.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        /////////////////////////////////////////
        protected virtual void fullUpdateImage()
        {
            if (_image == null)
                return;

            if (!_image.Dispatcher.CheckAccess())
            {
                _image.Dispatcher.BeginInvoke(new Action(fullUpdateImage));
                return;
            }

            try
            {
                // A load error is swallowed and the previous image stays; a null result clears the
                // image.
                _image.Source = getImageSource() as System.Windows.Media.Imaging.BitmapImage;
            }
            catch(Exception)
            {
            }
        }
        /////////////////////////////////////////
        public virtual Object getImageSource()
        {
            string fileName = getImagePath();
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            // A file on disk takes priority over any packaged resource.
            if (File.Exists(fileName))
            {
                var imageSource = new System.Windows.Media.Imaging.BitmapImage();
                imageSource.BeginInit();
                // OnLoad decodes during EndInit and releases the file; IgnoreImageCache makes an
                // overwritten file show its new content.
                imageSource.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                imageSource.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                imageSource.UriSource = new Uri(fileName);
                imageSource.EndInit();
                return imageSource;
            }
            string projectFileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
            if (string.IsNullOrWhiteSpace(projectFileName) || !File.Exists(projectFileName))
            {
                return null;
            }

            // OnLoad copies the data at EndInit, so the image stays valid after the using block
            // disposes the stream.
            using(var ms = new MemoryStream())
            {
                loadImageStream(ms);
                // An empty stream means nothing was found, which gives null.
                if(ms.Length > 0)
                {
                    var imageSource = new System.Windows.Media.Imaging.BitmapImage();
                    imageSource.BeginInit();
                    imageSource.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    imageSource.StreamSource = ms;
                    imageSource.EndInit();
                    return imageSource;
                }
            }

            return null;

        }
        /////////////////////////////////////////
        public virtual string getImagePath()
        {
            // Fixed default path; the method is virtual, so a subclass can return its own.
            return "W:\\ExampleUser\\Fire\\FireSafety\\docs\\рекомендации_пример 1\\ex1\\Сценарий_01_VISIBILITY_PBZ_1.75\\SOOT VISIBILITY_00240.png";
        }
        /////////////////////////////////////////
        public virtual void loadImageStream(Stream stream)
        {
            IObject obj = getCurrentObject();
            if (obj == null)
            {
                return;
            }

            // Without a cursor object, a CResourceProperty or a non-blank key, the stream is left
            // empty.
            var resProperty = obj.getProperty<CResourceProperty>();
            if(resProperty == null)
            {
                return;
            }

            string resKey = resProperty.getResourceKey();
            if(string.IsNullOrWhiteSpace(resKey))
            {
                return;
            }

            string projectFileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);

            try
            {
                Project.ProjectPackageManager pm = new Project.ProjectPackageManager();
                // Package part names are the key with a leading slash; for example, key "img7"
                // reads part "/img7".
                pm.readDataFromPackage(projectFileName, "/"+resKey, stream);
                // If the key yields no data, the clone prototype's key is tried into the same
                // stream.
                if(stream.Length == 0 && !string.IsNullOrWhiteSpace(resProperty.ClonePrototypeResourceKey))
                {
                    pm.readDataFromPackage(projectFileName, "/" +resProperty.ClonePrototypeResourceKey, stream);
                }
            }
            catch (Exception)
            {
     
            }
            // Rewinds the stream so the decoder reads from the start; otherwise EndInit would find
            // no data past the end.
            stream.Position = 0;
        }
    }
}
