/*
 * Shared base for external-image folders that turns a multi-select file picker into image objects.
 * initialize registers a "Path" file property whose change handler, OnChanged, runs after files
 * are chosen. For each chosen file that exists and loads as a Bitmap, CreateDrawingBitmapObject
 * asks the message bus to create a CDrawingBitmap and parents it through that object's
 * castToParent against this folder. OnChanged then names the object and stores its source path and
 * bitmap. Afterwards the picker is emptied, and only if at least one image was filled in are all
 * views refreshed and the last created object made current.
 */
using telrara.Info;
using System;
using System.Drawing;
using System.IO;

using telrara.Buses;
using telrara.Executors;
using telrara.Objects;

using rsk.Helpers;
using telrara.Helpers;

namespace rsk.Objects
{
    public abstract class rskReportExternImagesBase : CObject
    {
		#region Fields
		
		/// <summary>
		/// Bound by field name to the "Path" property. It is reset through pathProperty.setValue
		/// after each import.
		/// </summary>
		protected string _imageFolder = string.Empty;

        #endregion

        #region Object

        public override void initialize()
        {
            base.initialize();

            setCanBeDeleted(false);
            getProperty("Name").IsVisible = false;

            CFilePathProperty pathProperty = new CFilePathProperty("Path", this, "_imageFolder");
            pathProperty.Category = "01_Files";
            pathProperty.DisplayName = "AddImages";
            // Only these extensions are offered in the dialog, but CheckImage still verifies that
            // each file actually decodes.
            pathProperty.Filter = "(*.jpg;*.png;*.bmp;*.tif;*.tiff)|*.jpg;*.png;*.bmp;*.tif;*.tiff";
            pathProperty.WidthEditField = 200;
            pathProperty.Multiselect = true;
            pathProperty.IsContentVisible = false;
            pathProperty.setOnChange(OnChanged);
            addProperty(pathProperty);
        }

        private void OnChanged(object o)
        {
            CFilePathProperty pathProperty = getProperty("Path") as CFilePathProperty;
            if (pathProperty != null && pathProperty.FileNames != null)
            {
                int validFileCount = 0;
                IObject lastImageObj = null;

                // Files that fail CheckImage are skipped silently. A created object that is not an
                // IReportImage still becomes lastImageObj but does not raise validFileCount.
                foreach (string fileName in pathProperty.FileNames)
                {
                    if (CheckImage(fileName))
                    {
                        IObject imageObj = CreateDrawingBitmapObject();
                        IReportImage report = imageObj as IReportImage;
                        if (report != null)
                        {
                            // The name is the bare file name, so floor1.png yields floor1.
                            report.setName(Path.GetFileNameWithoutExtension(fileName));
                            report.SourcePath = fileName;
                            report.setPropertyValue("Image", new Bitmap(fileName));
                            validFileCount++;
                        }
                        lastImageObj = imageObj;
                    }
                }

                // Clearing both the file list and the stored value leaves the picker empty once
                // the import has run.
                pathProperty.FileNames = null;
                pathProperty.setValue(string.Empty);

                if (validFileCount > 0)
                {
                    MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS);

                    if (lastImageObj != null)
                    {
                        MessageBus.sendQuery((int)QueryCode.SET_CURRENT_OBJECT, "Object", lastImageObj);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the file exists and the Bitmap constructor accepts it. Any
        /// exception while loading counts as invalid, and the test bitmap is disposed at once.
        /// </summary>
        private bool CheckImage(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }

            try
            {
                using (Bitmap bitmap = new Bitmap(path))
                {
                    // Nur kurz zur Validierung laden
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null if the bus hands back no object or anything throws. The parent is whatever
        /// the new object's castToParent finds from this folder.
        /// </summary>
        private IObject CreateDrawingBitmapObject()
        {
            IObject lastCreatedObj = null;
            try
            {
                CQuery createImage = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "CDrawingBitmap");
                MessageBus.sendQuery(createImage);

                lastCreatedObj = createImage.getParameter<IObject>("Object");
                if (lastCreatedObj != null)
                {
                    IObject parent = lastCreatedObj.castToParent(this);
                    lastCreatedObj.setParent(parent);
                }
            }
            catch
            {
            }
            return lastCreatedObj;
        }

        #endregion
    }
}
