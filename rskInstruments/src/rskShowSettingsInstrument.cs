/*
 * Two commands share the settings dialog. The menu command opens it on its default tab, and the
 * report command preselects the report tab. Both refresh charts and views after it closes.
 */
using System.Windows;

using telrara;
using telrara.Instruments;
using telrara.Buses;

using rsk.Controls;
using telrara.Common;

namespace rsk.Instruments
{
    public class rskShowSettingsInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuSettings");
            setToolTip("Settings");
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();

            var settings = new RskSettingsDialog();

            settings.ShowDialog();

            //если менялся язык - обновляем интерфейс
            MessageBus.sendMessage(MessageTypes.MT_UPDATE_ALL_CHARTS);
            // Sent whichever way the dialog was closed.
            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS);
        }
    }

    /// <summary>
    /// A plain CInstrument that registers no component names or tooltip here and does its work in
    /// select.
    /// </summary>
    public class rskShowReportSettingsInstrument : CInstrument
    {
        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            var settings = new RskSettingsDialog();

            // Must run before ShowDialog, which blocks until the dialog is closed.
            settings.SelectReportTab();

            settings.ShowDialog();

            //если менялся язык - обновляем интерфейс
            MessageBus.sendMessage(MessageTypes.MT_UPDATE_ALL_CHARTS);
            // As with the menu command, both refreshes are sent whatever the dialog result.
            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS);
        }
    }
}
