/*
 * Opens the chart settings dialog for the current object and redraws all charts once it closes.
 */
using System.Windows;

using telrara;
using telrara.Instruments;
using telrara.Buses;

using rsk.Controls;
using telrara.Objects;

namespace rsk.Instruments
{
    public class rskShowChartSettingsInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("btnChartSettings");
            setToolTip("ChartSettings");
            setHotKeyToolTip("Ctrl+M");
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            // Does nothing unless the linked button exists and is visible, so invocations while it
            // is hidden or unlinked are ignored.
            if (_linkedButton == null || _linkedButton.Visibility != Visibility.Visible) 
                return;

            base.select();

            var settings = new RskChartSettingsDialog();

            // The line list is filled from the current object before the dialog is shown.
            settings.updateLinesList(getCurrentObject());

            settings.ShowDialog();

            // Charts are refreshed whichever way the dialog was closed.
            MessageBus.sendMessage(MessageTypes.MT_UPDATE_ALL_CHARTS);
        }
    }
}
