/*
 * Keeps one image in a report. It holds the bitmap, the file path it came from, a linked object, a
 * frame time and a resource entry in the project package. After loading, afterLoad fills the
 * bitmap from the file on disk if one exists, and otherwise from the package resource through
 * loadImageStream. The SourcePath setter keeps the resource path in step and reloads the bitmap
 * from disk. Cloning copies the fields and the bitmap. replaceClonePrototypeLinks then points the
 * copy at the cloned linked object and rebuilds its path. It also chains the resource key back to
 * the first prototype's key, so the copy can still read the package data.
 */
using System;
using System.Collections.Generic;
using telrara.Objects;
using telrara.Project;
using telrara.Buses;
using telrara.Objects.Properties;
using System.IO;

namespace rsk.Objects
{
    /// <summary>
    /// <para>Класс Рендер-картинка для хранения в отчете</para>
    /// </summary>
    public class rskReportSurfaceImage : CObject, IReportSurfaceImage
    {
        #region Поля
        /// <summary>
        /// Картинка
        /// </summary>
        protected System.Drawing.Bitmap _Image;

        /// <summary>
        /// Bound to the "LinkedObject" link property set up in initialize. The property system uses
        /// the field name string, so a rename here must be made there too.
        /// </summary>
        private IObject _linkedObject = null;

        /// <summary>
        /// Ресурс с картинкой в пакете проекта
        /// </summary>
        protected KeyValuePair<string, string> _resource;
        #endregion
        #region Инициализация
        /// <summary>
        /// Выполнить действия при инициализации
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            IsNameIndexEnabled = true;

            // Вырегнять название свойства
            IProperty property = getProperty("Name");
            if (property != null)
                property.WidthEditField = 200;

            // The third argument names the backing field ("_sourcePath"), so it must match the
            // field declared further down.
            CStringProperty propertySourcePath = new CStringProperty("SourcePath", this, "_sourcePath");
            propertySourcePath.DisplayName = "Path";
            propertySourcePath.Category = "01_Source";
            propertySourcePath.WidthEditField = 250;
            addProperty(propertySourcePath);

            // Связанный объект
            CLinkProperty propertyLinkedObject = new CLinkProperty("LinkedObject", this, "_linkedObject");
            propertyLinkedObject.Category = "02_LinkedObject";
            propertyLinkedObject.DisplayName = "LinkedObject";
            // Deleting the linked object also deletes this image.
            propertyLinkedObject.isRemoveOwnerWithLinkedObject = true;
            propertyLinkedObject.IsVisible = false;
            addProperty(propertyLinkedObject);

            // Связанный объект
            CIntProperty propertyFrameTime = new CIntProperty("FrameTime", this, "_frameTime");
            propertyFrameTime.Category = "02_LinkedObject";
            propertyFrameTime.DisplayName = "Time";
            propertyFrameTime.IsVisible = false;
            addProperty(propertyFrameTime);

            CResourceProperty propertyResource = new CResourceProperty("Resource", this, "_resource");
            propertyResource.DisplayName = "Resource";
            propertyResource.Category = "01_Source";
            propertyResource.IsVisible = false;
            addProperty(propertyResource);

            // Run-time свойства
            telrara.Objects.Properties.CDrawingBitmapProperty propertyImage = new telrara.Objects.Properties.CDrawingBitmapProperty("Image", this, "_Image");
            propertyImage.IsVisible = false;
            addProperty(propertyImage);
        }
        /// <summary>
        /// Нужно ли сохранять свойство property при сериализации
        /// </summary>
        /// <param name="property">свойство, для которого принимается решение</param>
        /// <returns></returns>
        public override bool isPropertySerializable(IProperty property)
        {
            // IsVisible is always saved, whatever the base class decides.
            if (property.Name == "IsVisible")
                return true;

            return base.isPropertySerializable(property);
        }
        /// <summary>
        /// Выполнить действия после загрузки
        /// </summary>
        public override void afterLoad()
        {
            // Loads only when no bitmap is present yet. A file on disk takes priority over the
            // package resource.
            if (_Image == null)
            {
                if (File.Exists(SourcePath))
                {
                    // The "\\?\" long-path prefix is stripped before GDI+ opens the file. The
                    // file-backed bitmap is copied into a new Bitmap and disposed, so the file
                    // handle is released at once.
                    using (System.Drawing.Image image = new System.Drawing.Bitmap(SourcePath.Replace(@"\\?\", "")))
                    {
                        setPropertyValue("Image", new System.Drawing.Bitmap(image));
                    }
                }
                else
                {
                    using (MemoryStream fs = new MemoryStream())
                    {
                        loadImageStream(fs);

                        // An empty stream means the resource was missing or could not be read, and
                        // the image stays null.
                        if (fs.Length > 0)
                        {
                            setPropertyValue("Image", new System.Drawing.Bitmap(fs));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes the package entry for this object's resource key into the caller's stream and
        /// rewinds it to the start. It returns early, without writing or rewinding, when there is
        /// no resource property or the key is blank. Read errors are swallowed, so the caller sees
        /// them only as an empty stream.
        /// </summary>
        public void loadImageStream(Stream stream)
        {
            CResourceProperty propertyResource = getProperty<CResourceProperty>();
            if (propertyResource == null)
                return;

            string resourceKey = propertyResource.getResourceKey();
            if (string.IsNullOrWhiteSpace(resourceKey))
                return;

            // The package file is the current project file taken from ParameterBus; the fallback
            // is an empty string.
            string packageFileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);

            try
            {
                ProjectPackageManager packagemanager = new ProjectPackageManager();
                // Entries inside the package are addressed as "/" plus the resource key.
                packagemanager.readDataFromPackage(packageFileName, "/" + resourceKey, stream);

                // The prototype's key is tried only when the object's own entry gave no bytes.
                // This is how a clone without its own data reads its original's image.
                if (stream.Length == 0 && string.IsNullOrWhiteSpace(propertyResource.ClonePrototypeResourceKey) == false)
                    packagemanager.readDataFromPackage(packageFileName, "/" + propertyResource.ClonePrototypeResourceKey, stream);
            }
            catch (System.Exception)
            {

            }
            // Rewinds so the caller can build a Bitmap from the start of the stream.
            stream.Position = 0;
        }
        #endregion   // Инициализация
        #region IObject
        /// <summary>
        /// Является ли объект создаваемым
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }
        /// <summary>
        /// Получить имя объекта по умолчанию
        /// </summary>
        public override string getDefaultName()
        {
            return LocalizerBus.getL("ReportImage");
        }
        /// <summary>
        /// Привести объект к типу родителя. Возвращает объект, если это не возможно
        /// </summary>
        /// <param name="obj">Объект для приведения</param>
        /// <returns>Интерфейс родительского типа объекта, полученного в результате приведения</returns>
        public override telrara.Objects.IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            // The parent must be an IReportImageManager; any other object yields whatever
            // getObject returns for it.
            return obj.getObject<IReportImageManager>();
        }
        /// <summary>
        /// Создать копию объекта
        /// </summary>
        public override object cloneSelf()
        {
            // Change notifications are off while the fields are copied and back on before return.
            // The bitmap is cloned so the copy does not share the original's Image object.
            IReportSurfaceImage obj = base.cloneSelf() as IReportSurfaceImage;
            obj.IsChangeNotificationEnabled = false;
            obj.LinkedObject = _linkedObject;
            obj.FrameTime = _frameTime;
            obj.setName(_name);
            obj.SourcePath = _sourcePath;
            if (_Image != null)
                obj.getProperty<telrara.Objects.Properties.CDrawingBitmapProperty>().setValue(_Image.Clone());
            obj.IsChangeNotificationEnabled = true;
            return obj;
        }
        /// <summary>
        /// Заменить ссылки на клонированные объекты после процесса клонирования. 
        /// Вызывается после клонирования всех объектов
        /// </summary>
        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();

            // Runs after every object has been cloned, so the cloned linked object can be found
            // among the scenario's children.
            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario != null)
            {
                // Picks the child whose clone prototype is the currently linked (original) object.
                _linkedObject = scenario.getChildCast<IObject>(obj => obj.ClonePrototypeObject == _linkedObject);
                if (string.IsNullOrWhiteSpace(_sourcePath) == false)
                {
                    IFDSSurface surface = _linkedObject as IFDSSurface;
                    if (surface != null && string.IsNullOrWhiteSpace(scenario.FdsFileName)==false)
                    {
                        // The file name is kept, but the folder becomes the cloned surface's
                        // render directory next to the scenario's FDS file. Example:
                        // "C:\calc\s2.fds", directory "R" and old path "D:\x\a.png" give
                        // "C:\calc\R\a.png". Going through the setter also updates the resource
                        // path and reloads the bitmap if that file exists.
                        SourcePath = Path.GetDirectoryName(scenario.FdsFileName) + "\\" + surface.RenderDirectory + "\\" + Path.GetFileName(_sourcePath);
                    }
                }
            }

            // Resource keys chain back to the first original. If A has key kA and B is cloned from
            // A, B gets kA. If C is then cloned from B, it also gets kA, because B's prototype key
            // is already set.
            if(ClonePrototypeObject!=null)
            {
                CResourceProperty prototypeResourceProperty = ClonePrototypeObject.getProperty<CResourceProperty>();
                if(prototypeResourceProperty!=null)
                {
                    CResourceProperty resourceProperty = getProperty<CResourceProperty>();
                    if(resourceProperty!=null)
                    {
                        // Uses SourcePath, which may have been rewritten just above, so the order
                        // of these two blocks matters.
                        resourceProperty.setResourcePath(SourcePath);
                        if (string.IsNullOrWhiteSpace(prototypeResourceProperty.ClonePrototypeResourceKey))
                            resourceProperty.ClonePrototypeResourceKey = prototypeResourceProperty.getResourceKey();
                        else
                            resourceProperty.ClonePrototypeResourceKey = prototypeResourceProperty.ClonePrototypeResourceKey;
                    }
                }
            }
        }
        #endregion   // IObject
        #region IReportSurfaceImage
        /// <summary>
        /// Получить имя файла с рендер-картинкой
        /// </summary>
        public string SourcePath
        {
            get
            {
                return _sourcePath;
            }
            set
            {
                // The order is: property value, resource path, field, then a reload from disk. If
                // the file does not exist, the previous bitmap is kept.
                setPropertyValue("SourcePath", value);
                CResourceProperty propertyResource = getProperty<CResourceProperty>();
                if (propertyResource != null)
                    propertyResource.setResourcePath(value);
                _sourcePath = value;

                if (File.Exists(SourcePath))
                {
                    using (System.Drawing.Image image = new System.Drawing.Bitmap(SourcePath.Replace(@"\\?\", "")))
                    {
                        setPropertyValue("Image", new System.Drawing.Bitmap(image));
                    }
                }
            }
        }
        /// <summary>
        /// Связанный с картинкой объект
        /// </summary>
        public IObject LinkedObject
        {
            get
            {
                return _linkedObject;
            }
            set
            {
                setPropertyValue("LinkedObject", value);
                _linkedObject = value;
            }
        }
        private int _frameTime = 0;
        public int FrameTime
        {
            get
            {
                return _frameTime;
            }
            set
            {
                setPropertyValue("FrameTime", value);
                _frameTime = value;
            }
        }

        #endregion
        protected string _sourcePath = string.Empty;
        /// <summary>
        /// Order mirrors FrameTime, so images sort by frame time. Assigned values are ignored.
        /// </summary>
        public int Order
        {
            get => _frameTime; 
            set{}
        }
        #region IReportImage
        /// <summary>
        /// Null until afterLoad or the SourcePath setter has loaded a bitmap.
        /// </summary>
        public System.Drawing.Image SourceImage
        {
            get
            {
                return _Image;
            }
        }
        #endregion
    }
}
