/*
 * Fills a linked PropertyBar with editors for the properties of the object under the model cursor.
 * updateProperties clears the bar and groups visible properties by category, one panel each. It
 * picks an editor per property through getPropertyEditor and links it to that property, then
 * appends an optional extra StackPanel at the end. The bar is rebuilt on update, on every cursor
 * change, and on an UPDATE_PROPERTY_VIEW message naming the current object, always on the bar's
 * dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using telrara.Objects;
using telrara.Model;
using telrara.Buses;
using telrara.Executors;
using telrara.Controls.PropertyEditors;
using telrara.Info;

namespace telrara.Views
{
    public abstract class CPropertyView : CCursorView, IView
    {
        ////////////////////////////////////////////
        private telrara.Controls.PropertyBar _propertyBar;
        /// <summary>
        /// Extra panel appended after the categories on every rebuild; it may start inside a Grid
        /// in the layout and is moved into the bar.
        /// </summary>
        private StackPanel _additionalPanel;

        ////////////////////////////////////////////
        public override void initialize()
        {
            base.initialize();
            // The handler rebuilds the bar only when the message names the current object.
            telrara.Buses.MessageBus.subscribeToMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, onUpdatePropertyView);
        }
        ////////////////////////////////////////////
        public override void linkWithControl(object control)
        {
            if (control is telrara.Controls.PropertyBar)
            {
                _propertyBar = control as telrara.Controls.PropertyBar;

            }
            else if (control is StackPanel)
            {
                _additionalPanel = control as StackPanel;
            }

        }
        ////////////////////////////////////////////
        public override void update()
        {
            base.update();
            updateProperties();
        }
        ////////////////////////////////////////////
        public override void onCursorChanged()
        {
            // base.onCursorChanged is not called, so CCursorView's class-name visibility logic
            // does not apply here and the bar is rebuilt for any object.
            updateProperties();
        }
        ////////////////////////////////////////////
        protected void updateProperties()
        {
            if (_propertyBar == null)
                return;

            if (!_propertyBar.Dispatcher.CheckAccess())
            {
                _propertyBar.Dispatcher.BeginInvoke(new Action(updateProperties));
                return;
            }

            IObject currentObject = getCurrentObject();
            // The bar is cleared before the null check, so with no current object it stays empty.
            _propertyBar.clear();
            if (currentObject == null)
                return;

            IProperty[] properties = currentObject.getProperties();
            if (properties.Length == 0)
            {
                return;
            }

            // Hidden properties are dropped; groups are ordered by the default comparison of the
            // category key, and properties keep their order within a group.
            var categories = properties.Where(property=>property.IsVisible)
                                       .GroupBy(property => property.Category)
                                       .OrderBy(group => group.Key);

            telrara.Controls.PropertyEditors.ICategoryPanel firstCategoryPanel = null;
            foreach (var group in categories)
            {
                var categoryPanel = getCategoryPanel();
                _propertyBar.addCategoryPanel(categoryPanel);
                var categoryPanelInterface = categoryPanel as telrara.Controls.PropertyEditors.ICategoryPanel;
                // After the loop this holds the last category panel that implements
                // ICategoryPanel, not the first one.
                if (categoryPanelInterface != null)
                    firstCategoryPanel = categoryPanelInterface;

                foreach (var property in group)
                {
                    var propertyEditor = getPropertyEditor(property);
                    var propertyEditorInterface = propertyEditor as telrara.Controls.PropertyEditors.IPropertyEditor;
                    if (propertyEditorInterface != null)
                        propertyEditorInterface.LinkedProperty = property;

                    if(categoryPanelInterface!= null)
                        categoryPanelInterface.addPropertyEditor(propertyEditor);

                }
            }

            // That panel's element named "border" is given zero thickness.
            if (firstCategoryPanel != null)
            {
                var userControl = firstCategoryPanel as UserControl;
                if(userControl != null)
                {
                    var obj = userControl.FindName("border");
                    System.Windows.Controls.Border border = null;
                    if (obj != null)
                    {
                        border = obj as System.Windows.Controls.Border;
                    }

                    if (border != null)
                        border.BorderThickness = new System.Windows.Thickness();
                }

            }

            if(_additionalPanel != null)
            {
                // An element can have only one parent, so the panel is removed from its Grid
                // before it is added to the bar.
                if(_additionalPanel.Parent != _propertyBar)
                {
                    var parentGrid = _additionalPanel.Parent as Grid;
                    if (parentGrid != null)
                        parentGrid.Children.Remove(_additionalPanel);
                }

                _propertyBar.addCategoryPanel(_additionalPanel);
            }
        }
        ////////////////////////////////////////////
        private System.Windows.UIElement getCategoryPanel()
        {
            return new telrara.Controls.PropertiesCategoryPanel();
        }
        ////////////////////////////////////////////
        protected virtual System.Windows.UIElement getPropertyEditor(IProperty property)
        {
            // EditorType has the form "assembly,type"; for example,
            // "MyEditors,MyEditors.ColorEditor" creates MyEditors.ColorEditor from assembly
            // MyEditors. The parts are not trimmed. If creation fails, null is returned, with no
            // fallback to the built-in editors.
            if(property != null && property.EditorType != null)
            {
                System.Windows.UIElement typeEditor = null;
                try
                {
                    var assemblyAndTypeName = property.EditorType.Split(new char[] { ',' });
                    typeEditor = Activator.CreateInstance(assemblyAndTypeName[0], assemblyAndTypeName[1]).Unwrap() as System.Windows.UIElement;
                }
                catch(Exception)
                {

                }
                return typeEditor;
            }

            // The first matching check wins, so a bool-valued property gets the bool editor
            // whatever its class.
            if (property.ValueType == typeof(bool))
            {
                return new telrara.Controls.BoolPropertyEditor();
            }

            if (property is CSelectDBPropery)
            {
                return new telrara.Controls.DBPropertyEditor();
            }

            if (property is CFilePathProperty)
            {
                return new telrara.Controls.FilePathPropertyEditor();
            }

            if (property is CListSelectProperty)
            {
                return new telrara.Controls.PropertyEditors.ComboBoxPropertyEditor();
            }

            // Tested before CComboBoxProperty, so a class that is both gets the multi-select
            // editor.
            if(property is CComboBoxMultiProperty)
            {
                return new telrara.Controls.PropertyEditors.ComboBoxMultiSelectPropertyEditor();
            }
            if(property is CComboBoxProperty)
            {
                return new telrara.Controls.PropertyEditors.ComboBoxPropertyEditor();
            }

            if (property is CStringListProperty)
            {
                return new telrara.Controls.PropertyEditors.StringListPropertyEditor();
            }

            if (property is CComboBoxLinkProperty)
            {
                return new telrara.Controls.PropertyEditors.ComboBoxLinkPropertyEditor();
            }

            if (property is CButtonActionProperty)
            {
                return new telrara.Controls.CButtonActionPropertyEditor();
            }

            if (property is CCompositeProperty)
            {
                // The composite editor receives this method so it can build editors for its parts.
                return new telrara.Controls.CompositePropertyEditor(getPropertyEditor);
            }

            if (property is CSeparatorProperty)
            {
                return new telrara.Controls.CSeparatorPropertyEditor();
            }

            // Fallback for every other property.
            return new telrara.Controls.PropertyEditor();
        }
        ////////////////////////////////////////////
        private void onUpdatePropertyView(object args)
        {
            if (args == null)
                return;

            // Compared by reference, since both sides are typed as object.
            if (args == getCurrentObject())
                updateProperties();
        }
        ////////////////////////////////////////////
    }
}
