/*
 * Shows the About dialog modally when the mnuAbout menu entry is used.
 */
using telrara.Instruments;

using rsk.Controls;

namespace rsk.Instruments
{
    public class rskShowAboutDialogInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuAbout");
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();

            var about = new RskAboutDialog();

            // ShowDialog blocks until the user closes the dialog.
            about.ShowDialog();
        }
    }
}
