/*
 * Opens the rename dialog for the object under the model cursor, then broadcasts UPDATE_ALL_VIEWS
 * so that views show any new names.
 */
using System;
using System.Windows;

using telrara;
using telrara.Buses;
using telrara.Common;
using telrara.Executors;
using telrara.Helpers;
using telrara.Instruments;
using telrara.Objects;

using rsk.Controls;
using rsk.Objects;

namespace rsk.Instruments
{
    public class rskRenameObjectsInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();

            // Takes the object straight from the model cursor rather than through
            // getCurrentObject.
            RskRenameObjectsDialog.ShowRenameObjectsDialog(_model.Cursor.Object);

            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS);
        }
    }
}
