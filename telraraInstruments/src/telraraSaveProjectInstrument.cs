/*
 * Handles the save button and menu item by sending a parameterless save query and then clearing
 * the selection.
 */
namespace telrara.Instruments
{
    using telrara.Buses;
    using telrara.Executors;
    using telrara.Info;

    public class telraraSaveProjectInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();
            
            addComponentName("btnSaveProject");
            addComponentName("mnuSaveProject");
            setToolTip("Save");
            setHotKeyToolTip("Ctrl+S");
        }
        
        public override bool isCreatable()
        {
            return true;
        }
        
        public override void select()
        {
            base.select();

            // The query's result is not checked, so the selection is cleared whether or not the
            // save completes. Completion comes separately as the save-finished message that the
            // new, open and recent-file instruments listen for.
            MessageBus.sendQuery(new CQuery((int)QueryCode.SAVE_PROJECT));
            MessageBus.sendMessage((int)(MessageCode.OBJECT_CLEAR_SELECTION));
        } 
    }
}
