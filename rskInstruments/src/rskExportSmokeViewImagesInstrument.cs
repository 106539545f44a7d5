/*
 * Push-button instrument bound to a menu item and a button. select() sends query 4142 with the
 * current object as its Surface parameter.
 */
using telrara.Instruments;
using telrara.Buses;
using rsk.Objects;
using telrara.Executors;

namespace rsk.Instruments
{
    /// <summary>Инструмент экспорта изображений задымления для поверхности.</summary>
    public class rskExportSmokeViewImagesInstrument : CPushButtonInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuExportSmokeViewImages");
            addComponentName("btnExportSmokeViewImages");
            setToolTip("ExportSmokeViewImages");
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


            // The as-cast gives null when there is no current object or it is not an FDS surface.
            // The query is still sent, carrying a null Surface.
            IFDSSurface currentSurf = getCurrentObject() as IFDSSurface;
            CQuery exportToFileQuery = new CQuery(4142);
            exportToFileQuery.setParameter("Surface", currentSurf);
            MessageBus.sendQuery(exportToFileQuery);
        }
    }
}
