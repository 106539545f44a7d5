using rsk.Objects;
using rsk.Helpers;
using rsk.Controls;

namespace rsk.Views
{
    /// <summary>
    /// Shows report images and bitmaps for the object under the cursor.
    /// </summary>
    public class rskImageView : telrara.Views.CImageView
    {
        /// <summary>
        /// Первоначальная инициализация интерфейсного элемента. 
        /// В данном классе предусмотрено заполнение вектора имен классов, 
        /// линкованных с интерфейсным элементом свойств, нужных для возможности читать/записывать значения свойства
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            // Добавляем имя компонента для связи с визуальным элементом из XAML
            addComponentName("imgImage");
            // Добавляем имя класса объекта, свойства которого можно изменять
            addSetVisibleClassName("rskReportImage");
            addSetVisibleClassName("rskReportSurfaceImage");
            addSetVisibleClassName("CDrawingBitmap");
            addSetVisibleClassName("rskReportPathfinderScreenshot");
        }

        /// <summary>
        /// Возможно ли создание визульного представления
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }

        public override string getImagePath()
        {
            IReportImage reportImage = getCurrentObject() as IReportImage;
            if (reportImage == null)
            {
                // An empty path is returned for objects that are not report images.
                return string.Empty;
            }

            return reportImage.SourcePath;
        }

        public override object getImageSource()
        {
            IReportImage reportImage = getCurrentObject() as IReportImage;
            if (reportImage != null && reportImage.SourceImage != null)
            {
                // An in-memory bitmap takes precedence over the path. When there is none, the base
                // class source is used.
                return ImageHelper.BitmapToBitmapImage(reportImage.SourceImage);
            }

            return base.getImageSource();
        }
    }

}
