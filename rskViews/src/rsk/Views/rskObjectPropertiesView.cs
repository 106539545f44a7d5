/*
 * Property view that picks an editor control for each object property, adding editors for three
 * rsk property types on top of those from the base view.
 */
namespace rsk.Views
{
    using telrara.Controls;
    using telrara.Objects;
    using telrara.Views;
    using rsk.Controls;
    using rsk.Objects;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class rskObjectpropertiesView : CPropertyView
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("pbrProperties");
            addComponentName("stpTopChartSettings");
        }

        public override bool isCreatable()
        { return true; }

        /// <summary>
        /// Known rsk property types get their own editor, and everything else goes to the base
        /// view. If neither yields an editor and the property names an EditorType, the second
        /// comma-separated field of that string is passed to Activator.CreateInstance as a type
        /// name with a null assembly name. The result is kept only if it is a UIElement.
        /// </summary>
        protected override UIElement getPropertyEditor(IProperty property)
        {
            UIElement editor = null;

            if (property is CConvertibleUnitOfMeasurementProperty)
                editor = new CConvertibleUnitOfMeasurementPropertyEditor();
            else if (property is CConvertibleUnitOfMeasurementListProperty)
                editor = new CConvertibleUnitOfMeasurementListPropertyEditor();
            else if (property is CDoubleCoordinates3DProperty)
                editor = new CDoubleCoordinates3DPropertyEditor();
            else
                editor = base.getPropertyEditor(property);

            if (editor == null && property.EditorType != null)
            {
                var parts = property.EditorType.Split(',');
                editor = Activator.CreateInstance(null, parts[1]).Unwrap() as UIElement;
            }
            return editor;
        }
    }


}
