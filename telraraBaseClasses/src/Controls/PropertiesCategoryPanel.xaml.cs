/*
 * Stacks property editors vertically and widens a shared name column, NameWidth, so it fits the
 * longest display name added so far. An editor whose property sets PropertyLinkedName goes beside
 * the editor of the property with that Name. The two share a horizontal row, which is created the
 * first time it is needed and reused afterwards. NameWidth is a dependency property, so the name
 * columns of child editors can bind to it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace telrara.Controls
{
    /// <summary>
    /// Logique d'interaction pour PropertiesCategoryPanel.xaml
    /// </summary>
    public partial class PropertiesCategoryPanel : UserControl, PropertyEditors.ICategoryPanel
    {
        #region MemberFields

        /// <summary>
        /// Despite the field name, this registers "NameWidth", with a default of 10 that the
        /// constructor overrides.
        /// </summary>
        public static readonly DependencyProperty ScaleFactorProperty =
            DependencyProperty.Register("NameWidth", typeof(double), typeof(PropertiesCategoryPanel), new PropertyMetadata((double)10));

        public double NameWidth
        {
            get { return (double)GetValue(ScaleFactorProperty); }
            set { SetValue(ScaleFactorProperty, value); }
        }

        #endregion MemberFields

        public PropertiesCategoryPanel()
        {
            InitializeComponent();
            // Starting at 0 means the column grows only to the measured width of real names.
            NameWidth = 0;
        }

        public void addPropertyEditor(UIElement propertyEditor)
        {
            // Editors go into the main vertical stack unless a linked row is found below.
            StackPanel currentPanel = stpProperties;
            UserControl uc = propertyEditor as UserControl;
            PropertyEditors.IPropertyEditor pe = propertyEditor as PropertyEditors.IPropertyEditor;

            // Elements that are not both a UserControl and an IPropertyEditor skip measuring and
            // grouping and are appended to the main stack as they are.
            if (uc != null && pe != null)
            {
                pe.BeforeAddPropertyEditor();
                if (pe.LinkedProperty != null)
                {
                    string pname = pe.LinkedProperty.DisplayName;
                    if (pname != null)
                    {
                        // Measures the display name in this panel's own font. NameWidth only
                        // grows, and it keeps 10 units of padding: a name measuring 85 raises a
                        // NameWidth of 60 to 95 but leaves 120 unchanged.
                        FormattedText formattedText = new FormattedText(pname, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, System.Windows.Media.Brushes.Black);
                        if (NameWidth < (formattedText.Width + 10))
                        {
                            NameWidth = formattedText.Width + 10;
                        }
                    }
                    //for agregating linked properties
                    if (!string.IsNullOrEmpty(pe.LinkedProperty.PropertyLinkedName))
                    {
                        // Searches the top-level children for the editor whose property Name
                        // equals the new editor's PropertyLinkedName.
                        foreach (UIElement item in stpProperties.Children)
                        {

                            PropertyEditors.IPropertyEditor propedit = item as PropertyEditors.IPropertyEditor;
                            if (propedit != null)
                            {
                                if (propedit.LinkedProperty.Name == pe.LinkedProperty.PropertyLinkedName)
                                {
                                    // On a first match, a new horizontal row is appended to the
                                    // main stack, the matched editor moves into it, and the new
                                    // editor will be added to that row. The loop breaks right
                                    // after changing Children, so enumeration stops on the changed
                                    // collection.
                                    StackPanel newPanel = new StackPanel() { Orientation = Orientation.Horizontal };
                                    stpProperties.Children.Add(newPanel);
                                    stpProperties.Children.Remove(item);
                                    newPanel.Children.Add(item);
                                    currentPanel = newPanel;
                                    break;
                                }
                                continue;
                            }
                            else
                            {
                                // A top-level StackPanel is a row that an earlier match created;
                                // if it holds the target editor, the new editor joins that row.
                                StackPanel sPanelBase = item as StackPanel;
                                if (sPanelBase != null)
                                {
                                    foreach (UIElement obj in sPanelBase.Children)
                                    {
                                        PropertyEditors.IPropertyEditor propedit2 = obj as PropertyEditors.IPropertyEditor;
                                        if (propedit2 != null && propedit2.LinkedProperty.Name == pe.LinkedProperty.PropertyLinkedName)
                                        {
                                            currentPanel = sPanelBase;
                                            break;
                                        }
                                    }
                                }

                            }


                        }
                    }


                }
            }
            // Adds the editor to the main stack or to the row chosen above.
            currentPanel.Children.Add(propertyEditor);
        }

        public void clear()
        {
        }
    }
}
