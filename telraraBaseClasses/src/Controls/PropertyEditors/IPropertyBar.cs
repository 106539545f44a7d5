/*
 * Declares a bar contract that takes WPF UI elements as category panels and can be cleared.
 */
using System.Windows;


namespace telrara.Controls.PropertyEditors
{
    public interface IPropertyBar
    {
        void addCategoryPanel(UIElement panel);
        void clear();
    }
}
