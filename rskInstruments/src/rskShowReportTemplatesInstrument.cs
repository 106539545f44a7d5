/*
 * Opens the user report templates folder, located under the common application data, in the
 * shell's file browser.
 */
using System;

using telrara;
using telrara.Instruments;
using telrara.Buses;

using System.Diagnostics;
using System.IO;
using System.Windows;

namespace rsk.Instruments
{
    public class rskShowReportTemplatesInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuUserTemplates");
            setToolTip("UserTemplates");
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();

            string fileName = telrara.Common.CCommonFunctions.getFullFileNameFromCommonApp("Templates");

            // The folder is created first, so the shell has an existing folder to open on first
            // use.
            if (Directory.Exists(fileName) == false)
                Directory.CreateDirectory(fileName);

            try
            {
                // Errors from the shell launch are shown to the user instead of propagating.
                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
