/*
 * Lets the user pick an .fds or .csv file and sends the matching fire-data import query, with the
 * file path, to the bus. It then asks all views to refresh.
 */
using System;

using telrara.Objects;
using telrara.Instruments;
using telrara.Buses;
using telrara.Executors;
using Microsoft.Win32;
using System.IO;
using telrara;

namespace rsk.Instruments
{
    public class rskImportFDSFileInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuImportFDSFile");

            setToolTip("ImportFDSFile");
        }
        public override bool isCreatable()
        {
            return true;
        }
        public override void select()
        {
            base.select();

            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "(.fds)|*.fds|(.csv)|*.csv";

            // Cancelling or closing the dialog returns before any query or refresh.
            if (openFileDialog.ShowDialog() != true)
                return;

            string fileName = openFileDialog.FileName;

            // Extension matching ignores case, so "Case1.FDS" goes to ImportFireFDS. A name with
            // any other extension sends no import query but still triggers the view refresh below.
            if (Path.GetExtension(fileName).Equals(".fds", StringComparison.InvariantCultureIgnoreCase))
            {
                CQuery cmdImportFireCSV = new CQuery((int)CommandType.ImportFireFDS);
                cmdImportFireCSV.setParameter("FileName", fileName);
                MessageBus.sendQuery(cmdImportFireCSV);
            }
            else if (Path.GetExtension(fileName).Equals(".csv", StringComparison.InvariantCultureIgnoreCase))
            {
                CQuery cmdImportFireCSV = new CQuery((int)CommandType.ImportFireCSV);
                cmdImportFireCSV.setParameter("FileName", fileName);
                MessageBus.sendQuery(cmdImportFireCSV);
            }
            
            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS);
        }
    }
}
