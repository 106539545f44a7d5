namespace telrara.Instruments
{
    using telrara.Buses;
    using telrara.Info;
    using telrara.Executors;

    public class telraraOpenProjectInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("btnOpenProject");
            addComponentName("mnuOpenProject");
            setToolTip("Open");
            setHotKeyToolTip("Ctrl+O");

            // Needed to resume opening after a save that the unsaved-changes check started.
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

            // The check query may show a save prompt; cancelling it aborts the open entirely.
            if (queryCheck.getParameter("IsOperationCancelled", false))
            {
                return;
            }
            
            // The save runs asynchronously, so opening now would race it; the flag defers the open
            // to the save-finished callback.
            if (queryCheck.getParameter("WaitSaveFinished", false))
            {
                // Save operation started. After it need to call open query.
                _isOpenAfterProjectSave = true;
                return;
            }

            // Open project.            
            MessageBus.sendQuery(new CQuery((int)QueryCode.OPEN_PROJECT));
        }

        /// <summary>
        /// Callback after saving of project finished. If saving was called earlier from
        /// current object - send open query in main thread.
        /// </summary>
        private void onProjectSaveFinished(object arg)
        {
            if (_isOpenAfterProjectSave)
            {
                // Reset before sending so one save triggers at most one open.
                _isOpenAfterProjectSave = false;
                // Save-finished may arrive off the UI thread, and opening shows a dialog, so the
                // query is sent on the main thread.
                MessageBus.sendQueryInMainThread(new CQuery((int)QueryCode.OPEN_PROJECT));
            }
        }

        bool _isOpenAfterProjectSave;
    }
}
