namespace telrara.Instruments
{
    using telrara.Buses;
    using telrara.Executors;
    using telrara.Enums;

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

            // Selection is cleared after the save-as query, matching the plain save command.
            MessageBus.sendQuery(new CQuery((int)EQueryProject.qrProjectSaveAs));
            MessageBus.sendMessage((int)(EMessageObjectSelect.mspObjectClearSelection));
        }
    }
}
