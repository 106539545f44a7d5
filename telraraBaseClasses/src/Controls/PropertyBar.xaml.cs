/*
 * Hosts category panels in one vertical stack. Adding a panel first detaches it from any Panel
 * parent it has, because a WPF element can have only one parent, and clear empties the stack.
 */
using telrara.Objects;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace telrara.Controls
{
    public partial class PropertyBar : UserControl, PropertyEditors.IPropertyBar
    {

        public PropertyBar()
        {
            InitializeComponent();
        }

        public void addCategoryPanel(UIElement panel)
        {
            FrameworkElement fpanel = panel as FrameworkElement;
            if(fpanel != null)
            {
                Panel parent = fpanel.Parent as Panel;
                if (parent != null)
                {
                    parent.Children.Remove(fpanel);
                }
            }
            stpContent.Children.Add(panel);
        }

        public void clear()
        {
            stpContent.Children.Clear();
        }

    }
}
