/*
 * Starts a new project after a check query that may cancel the action or begin saving unsaved
 * changes. When a save begins, a flag defers the new-project query until the save-finished message
 * arrives, and the handler then sends it on the main thread. Only the immediate path also clears
 * the selection.
 */
namespace telrara.Instruments
{
    using telrara.Buses;
    using telrara.Info;
    using telrara.Executors;

    public class telraraNewProjectInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("btnNewProject");
            addComponentName("mnuNewProject");
            setToolTip("New");
            setHotKeyToolTip("Ctrl+N");

            MessageBus.subscribeToMessage((int)MessageCode.PROJECT_SAVE_FINISHED, onProjectSaveFinished);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();

            var queryCheck = new CQuery((int)QueryCode.CHECK_MODEL_CHANGES_SAVED);
            MessageBus.sendQuery(queryCheck);

            if (queryCheck.getParameter("IsOperationCancelled", false))
            {
                return;
            }
            
            // The flag is set only here and cleared in the handler before sending, so one deferred
            // request creates one project even if more saves finish later.
            if (queryCheck.getParameter("WaitSaveFinished", false))
            {
                // Save operation started. After it need to start new project.
                _isSelectAfterProjectSave = true;
                return;
            }

            // Create new project.            
            MessageBus.sendQuery((int)QueryCode.NEW_PROJECT);
            MessageBus.sendMessage((int)(MessageCode.OBJECT_CLEAR_SELECTION));
        }
        
        private void onProjectSaveFinished(object arg)
        {
            if (_isSelectAfterProjectSave)
            {
                _isSelectAfterProjectSave = false;
                MessageBus.sendQueryInMainThread(new CQuery((int)QueryCode.NEW_PROJECT));
            }
        }

        bool _isSelectAfterProjectSave;
    }
}
