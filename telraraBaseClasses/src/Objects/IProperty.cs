/*
 * Declares a cloneable property contract. Values are set as Object and read back as Object, or
 * round-tripped through text with parse and ToFormattedString. Change callbacks take an
 * Action<Object>, either through setOnChange or through OnChange, and a separate callback is set
 * for changes made by the user.
 */
using System;

using System.Windows;
using System.Windows.Controls;


namespace telrara.Objects
{
    public interface IProperty: ICloneable
    {
        void Destroy();

        /// <summary>
        /// setValue and parse both return bool, which gives callers a success flag to check for
        /// each assignment.
        /// </summary>
        bool setValue(Object value);
        Object getValueAsObject();

        bool parse(String str);
        String ToFormattedString();

        void onValueChanged();
        void onValueChangedByUser();
        void setOnChange(Action<Object> onChange);
        Action<Object> OnChange { get; set; }
        void setOnChangedByUser(Action<Object> onChange);

        String EditorType { get; set; }

        String Name { get; set; }
        String DisplayName { get; set; }
        String Category { get; set; }
        String PropertyLinkedName { get; set; }
        IObject LinkedObject { get; set; }

        Type ValueType { get; }
        Type PropertyType { get; }

        bool IsReadOnly { get; set; }
        bool IsVisible { get; set; }

        bool IsVisibleForGroupObject { get; }

        bool IsUndefinedState { get; set; }

        double WidthEditField { get; set; }
        double MinWidthEditField { get; set; }
        double UpMargin { get; set; }
        string ToolTip { get; set; }
    }
}
