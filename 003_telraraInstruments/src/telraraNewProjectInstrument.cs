namespace telrara.Instruments
{
    using telrara.Buses;
    using telrara.Enums;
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

            MessageBus.subscribeToMessage((int)EMessageProject.mspProjectSaveFinished, onProjectSaveFinished);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();

            var queryCheck = new CQuery((int)EQueryProject.qrProjectCheckProject);
            MessageBus.sendQuery(queryCheck);

            // Cancelling the save prompt leaves the current project untouched.
            if (queryCheck.getParameter("IsOperationCancelled", false))
            {
                return;
            }
            
            // Starting a new project now would discard data still being saved, so the start waits
            // for save-finished.
            if (queryCheck.getParameter("WaitSaveFinished", false))
            {
                // Save operation started. After it need to start new project.
                _isSelectAfterProjectSave = true;
                return;
            }

            // Create new project.            
            MessageBus.sendQuery((int)EQueryProject.qrProjectStart);
            MessageBus.sendMessage((int)(EMessageObjectSelect.mspObjectClearSelection));
        }
        
        private void onProjectSaveFinished(object arg)
        {
            if (_isSelectAfterProjectSave)
            {
                // Cleared first so later saves do not start another new project.
                _isSelectAfterProjectSave = false;
                // Save-finished may come from a worker thread, hence sending on the main thread.
                MessageBus.sendQueryInMainThread(new CQuery((int)EQueryProject.qrProjectStart));
            }
        }

        bool _isSelectAfterProjectSave;
    }
}
