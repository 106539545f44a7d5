/*
 * Imports a PathFinder CSV chosen by the user by sending an ImportPathFinderCSV query that carries
 * the file name and a progress helper, then refreshes all views.
 */
using telrara.Objects;
using telrara.Instruments;
using telrara.Buses;
using telrara.Executors;
using telrara.Controls;
using Microsoft.Win32;

namespace rsk.Instruments
{
    public class rskImportPathFinderFileInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuImportPathFinderFile");

            setToolTip("ImportPathFinderFile");
        }
        public override bool isCreatable()
        {
            return true;
        }
        public override void select()
        {
            base.select();

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "(.csv)|*.csv";
            // A cancelled dialog ends the command with no query and no refresh.
            if (openFileDialog.ShowDialog() != true) return;

            string fileName = openFileDialog.FileName;

            // The helper is disposed as soon as sendQuery returns, so the handler must finish its
            // progress reporting within that call.
            using (var progressBar = new ProgressBarHelper())
            {
                CQuery query = new CQuery((int)rsk.CommandType.ImportPathFinderCSV, "ProgressBarHelper", progressBar);
                query.setParameter("FileName", fileName);

                MessageBus.sendQuery(query);
            }

            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS);
        }
    }
}
