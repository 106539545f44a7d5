/*
 * Declares an editor contract that holds a linked IProperty and has a parameterless
 * BeforeAddPropertyEditor call.
 */
using System.Windows;

using telrara.Objects;

namespace telrara.Controls.PropertyEditors
{
    public interface IPropertyEditor
    {
        IProperty LinkedProperty { get; set; }

        void BeforeAddPropertyEditor();
    }
}
