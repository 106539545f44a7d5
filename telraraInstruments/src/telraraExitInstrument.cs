/*
 * Closes the main window, looked up by name on the parameter bus, when the exit button or menu
 * item is selected; nothing happens if no window is registered.
 */
namespace telrara.Instruments
{
    using System.Windows;
    using telrara.Buses;

    public class telraraExitInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuExit");
            addComponentName("btnExit");
            setHotKeyToolTip("Ctrl+X");

        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();
            
            var window = ParameterBus.getParameter<Window>("MainWindow");

            if (window == null)
            {
                return;
            }

            window.Close();
        } 
    }
}
