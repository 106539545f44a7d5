/*
 * Opens the project file that sits near a scenario's FdsFileName in the shell's default
 * application. select resolves the selection to its scenario. An empty file name or a missing
 * target is reported through a localized message box; otherwise the file is started with shell
 * execution.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

using telrara;
using telrara.Instruments;
using telrara.Buses;
using telrara.Objects;
using telrara.Common;
using telrara.Executors;
using telrara.Helpers;

using rsk.Objects;

namespace rsk.Instruments
{
    public class rskOpenFDSFileInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addComponentName("btnOpenFDSFile");
            setToolTip("OpenFDSFile");
            setHotKeyToolTip("Ctrl+T");
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();

            IObject currentObject = getCurrentObject();

            if (currentObject == null) 
                return;

            var scenario = currentObject.getObjectCast<IScenario>();

            if (scenario == null) 
                return;

            var pathToFDS = scenario.FdsFileName;

            if (String.IsNullOrWhiteSpace(pathToFDS)) 
            {
                MessageBox.Show(String.Format(LocalizerBus.getL("FDSFileNameIsEmpty"), scenario.getName()));
                return;
            }

            // The project file is looked up one directory above the input file's folder. For
            // example, C:\proj\run\case.fds gives C:\proj\run\..\case.psm.
            var pathToPSM = Path.GetDirectoryName(pathToFDS) + "\\..\\" + Path.GetFileNameWithoutExtension(pathToFDS) + ".psm";

            if (File.Exists(pathToPSM) == false)
            {
                MessageBox.Show(String.Format(LocalizerBus.getL("FileNotFoundError"), pathToPSM));
                return;
            }

            // UseShellExecute lets the operating system pick the application registered for the
            // extension.
            Process.Start(new ProcessStartInfo(pathToPSM) { UseShellExecute = true });
        }

        protected override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            // Maps the selected object to its scenario, or to null when it has none.
            return obj.getObject<IScenario>();
        }
    }
}
