/*
 * Declares a module that links to a control passed as Object, names its components, holds an
 * IModel and can be updated.
 */
using System;

using telrara.Modules;
using telrara.Model;

namespace telrara.Views
{
    public interface IView: ITelraraModule
    {
        void linkWithControl(Object control);
        String[] getComponentNames();
        void update();

        IModel Model { get; set; }
    }
}
