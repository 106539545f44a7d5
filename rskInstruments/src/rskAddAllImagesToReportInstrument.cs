using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;
using System.Collections.Generic;
using telrara.Info;

namespace rsk.Instruments
{
    /// <summary>Инструмент добавления в отчет всех изображений для поверхности с ОФП.</summary>
    public class rskAddAllImagesToReportInstrument : CPushButtonInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setToolTip("AddAllImagesToReport");
            setHotKeyToolTip("Ctrl+G");
        }

        /// <see cref="IInstrument.isCreatable"/>
        public override bool isCreatable()
        {
            return true;
        }

        /// <see cref="IInstrument.select"/>
        public override void select()
        {
            base.select();

            IObject current = getCurrentObject();
            if (current == null)
                return;


            /// Интерфейсы поверхностей и снимков этажей.
            IFDSSurface fdsSurface = current.getObjectCast<IFDSSurface>();
            IFDS3DSurface fds3dSurface = current.getObjectCast<IFDS3DSurface>();
            IPFFloorScreenshot floorScreenshot = current.getObjectCast<IPFFloorScreenshot>();

            /// Если выбранный объект не является одним из этих объектов, выходим из инструмента.
            if ((fdsSurface == null && !(current is IFDSSurfaceGroup) && !(current is IFDSSurfaceManager) &&
                fds3dSurface == null && !(current is IFDS3DSurfaceManager)) && 
                floorScreenshot == null && !(current is IPFFloorScreenshotManager))
                return;                                  

            /// Запрос на добавление пути изображения в отчет.
            CQuery addGraphicToReportQuery = new CQuery(4144);
            // The path list goes out empty, and the "IsAddAllFilesForCurrent" flag asks for every
            // file of the current object.
            addGraphicToReportQuery.setParameter("ImagePaths", new List<string>());
            addGraphicToReportQuery.setParameter("IsAddAllFilesForCurrent", true);                
            MessageBus.sendQuery(addGraphicToReportQuery);

            /// Обновление отчета.
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, this);
        }
    }
}
