/*
 * Declares a panel contract that takes WPF UI elements as editors and can be cleared.
 */
using System.Windows;

namespace telrara.Controls.PropertyEditors
{
    public interface ICategoryPanel
    {
        void addPropertyEditor(UIElement propertyEditor);
        void clear();
    }
}
