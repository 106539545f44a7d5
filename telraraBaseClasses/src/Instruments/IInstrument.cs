/*
 * Declares a tool contract with its own initialize and isCreatable, separate from ITelraraModule.
 * It links to a control passed as Object, names its components, holds an IModel and receives
 * select, cursor-change and enable calls.
 */
using System;

using telrara.Modules;
using telrara.Model;

namespace telrara.Instruments
{
    public interface IInstrument
    {
        void initialize();
        bool isCreatable();
        
        void linkWithControl(Object control);
        String[] getComponentNames();

        /*
         * вызывается при активации окна 
         */
        void select();

        IModel Model { get; set; }

        void onCursorChanged();

        void setEnabled(bool isEnabled);
    }
}
