/*
 * Opens the .pth file that shares its folder and base name with a scenario's PfFileName, using the
 * shell's default application. An empty PfFileName or a missing file is reported in a localized
 * message box instead.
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
    public class rskOpenPFFileInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addComponentName("btnOpenPFFile");
            setToolTip("OpenPFFile");
            setHotKeyToolTip("Ctrl+U");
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

            var pathToPFR = scenario.PfFileName;

            if (String.IsNullOrWhiteSpace(pathToPFR)) 
            {
                MessageBox.Show(String.Format(LocalizerBus.getL("PFFileNameIsEmpty"), scenario.getName()));
                return;
            }

            // Only the extension changes; for example, D:\data\evac.pfr gives D:\data\evac.pth.
            var pathToPF = Path.GetDirectoryName(pathToPFR) + "\\" + Path.GetFileNameWithoutExtension(pathToPFR) + ".pth";

            if (File.Exists(pathToPF) == false)
            {
                MessageBox.Show(String.Format(LocalizerBus.getL("FileNotFoundError"), pathToPF));
                return;
            }

            // Shell execution hands the file to whichever application is registered for .pth.
            Process.Start(new ProcessStartInfo(pathToPF) { UseShellExecute = true });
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
