/*
 * Opens a scenario's PfFileName with its extension forced to .pfr, through the shell's default
 * application. An empty name or a file that does not exist produces a localized message box, and
 * nothing is started.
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
    public class rskOpenPFRFileInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addComponentName("btnOpenPFRFile");
            setToolTip("OpenPFRFile");
            setHotKeyToolTip("Ctrl+[");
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

            // Whatever extension PfFileName carries is replaced, so D:\data\evac.xyz gives
            // D:\data\evac.pfr. A name that already ends in .pfr is unchanged.
            var pathToPF = Path.GetDirectoryName(pathToPFR) + "\\" + Path.GetFileNameWithoutExtension(pathToPFR) + ".pfr";

            if (File.Exists(pathToPF) == false)
            {
                MessageBox.Show(String.Format(LocalizerBus.getL("FileNotFoundError"), pathToPF));
                return;
            }

            // Shell execution hands the file to whichever application is registered for .pfr.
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
