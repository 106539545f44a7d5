/*
 * Runs save-as from the button or menu item by sending a query on the message bus, followed by the
 * selection-clear message.
 */
namespace telrara.Instruments
{
    using telrara.Buses;
    using telrara.Executors;
    using telrara.Info;

    /// <summary>
    /// Save project under a new name and clear selection.
    /// </summary>
    public class telraraSaveAsProjectInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("btnSaveAsProject");
            addComponentName("mnuSaveAsProject");
            setToolTip("SaveAs");
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();

            // The query is sent without parameters and its result is not read, so the selection is
            // cleared afterwards whatever the outcome.
            MessageBus.sendQuery(new CQuery((int)QueryCode.SAVE_AS_PROJECT));
            MessageBus.sendMessage((int)(MessageCode.OBJECT_CLEAR_SELECTION));
        }
    }
}
