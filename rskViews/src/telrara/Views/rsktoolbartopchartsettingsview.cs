/*
 * A view that ties the toolbar named tbTopChartSettings to the selection. initialize registers the
 * component name and a list of object classes, linkWithControl keeps the ToolBar it is given, and
 * setControlsVisible shows or collapses it. setControlsVisible dereferences the stored toolbar, so
 * linkWithControl must have received a ToolBar before the base view calls it.
 */
using telrara.Buses;
using telrara.Helpers;
using rsk.Views;
using System.Windows.Controls;


namespace telrara.Views
{
    public class rskToolbarTopChartSettingsView: CCursorView
    {
        private ToolBar _tbTopChartSettings;

        #region ASFVIew
        public override void initialize()
        {
            base.initialize();

            addComponentName("tbTopChartSettings");

            //
            // Задается имя класса, который будет реагировать на выделениеи отображать контрол или нет
            //
            addSetVisibleClassName("rskFDSSurface");
            addSetVisibleClassName("rskFDS3DSurface");
            addSetVisibleClassName("rskRiskField");
            addSetVisibleClassName("rskPossibilityField");
            addSetVisibleClassName("rskPeopleDestinationField");
            addSetVisibleClassName("rskPFFloorScreenshot");
            addSetVisibleClassName("rskReportSurfaceImageGroup");
            addSetVisibleClassName("rskReportPathfinderScreenshotManager");
            addSetVisibleClassName("rskFDSDevice");
            addSetVisibleClassName("rskPFDoor");
            addSetVisibleClassName("rskPFRoom");
            addSetVisibleClassName("rskVELBELIAChart");
            addSetVisibleClassName("rskEvacuationChart");
            addSetVisibleClassName("rskEvacuationChartMoveSpeedTime");
            addSetVisibleClassName("rskEvacuationChartDensityTime");
            addSetVisibleClassName("rskReportChart");
            addSetVisibleClassName("rskReportChartMoveSpeedTime");
            addSetVisibleClassName("rskPFRegion");
            addSetVisibleClassName("rskFireLoading");
            addSetVisibleClassName("rskEvacuationStartTimeDetect");
        }

        public override void linkWithControl(object control)
        {
            // A control that is not a ToolBar is ignored, and any toolbar received earlier is
            // kept.
            ToolBar mainControl = control as ToolBar;
            if (mainControl != null)
            {
                _tbTopChartSettings = mainControl;
            }
        }

        public override bool isCreatable()
        {
            return true;
        }

        protected override void setControlsVisible(bool isVisible)
        {
            // Uses Collapsed rather than Hidden, so the hidden toolbar takes no layout space.
            _tbTopChartSettings.Visibility = (isVisible) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        #endregion
    }
}
