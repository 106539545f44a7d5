/*
 * CProperty<T> holds a typed value for one named setting of an IObject and can mirror it into a
 * field of that object found by reflection. Reads such as getValue and ToString first reload the
 * value from the field. Writes through setValue store the value, write the field, and then notify
 * through the change callback, the message bus and the IsModelChanged parameter. Text is the
 * common exchange form: parse turns a string into T and ToString turns it back, which Clone relies
 * on to copy the value. CListSelectProperty is a string property with a dictionary of choices.
 */
using telrara.Info;
using System;
using System.Drawing.Design;
using System.Reflection;
using telrara.Common;
using telrara.Buses;
using System.Collections.Generic;

namespace telrara.Objects
{
    public class CProperty<T> : IProperty, ICloneable
    {
        /// <summary>
        /// Current value, reloaded from the bound field on each read when a field is bound.
        /// </summary>
        protected T _value;
        /// <summary>
        /// The value held before the last change. BeforeSetValue disposes the older one when it
        /// moves _value here, so at most one previous value is kept.
        /// </summary>
        protected T _lastValue;

        private string _name = string.Empty;
        private string _displayName = string.Empty;
        private string _category = string.Empty;
        private string _PropertyLinkedName = string.Empty;

        protected IObject _linkedObject = null;
        private FieldInfo _fieldInfo;

        private Action<object> _onChange;
        private Action<object> _onValueChangedByUser;

        private bool _isReadOnly;
        private bool _isVisible = true;

        protected string _measureUnit;

        protected string _toolTip = string.Empty;
        
        private double _width_editfield = -1;
        public double WidthEditField
        {
            get { return _width_editfield; }
            set { _width_editfield = value; }
        }

        private double _min_width_editfield;
        public double MinWidthEditField
        {
            get
            {
                return _min_width_editfield;
            }
            set
            {
                _min_width_editfield = value;
            }
        }

        private double _up_margin;
        public double UpMargin {
            get
            {
                return _up_margin;
            }
            set
            {
                _up_margin = value;
            }
        }

        /// <summary>
        /// Unbound form, used by Clone and by the subclasses' parameterless constructors. The edit
        /// field width is -1 here and 100 in the bound form.
        /// </summary>
        public CProperty()
        {
            EditorType = null;
            WidthEditField = -1;
            MinWidthEditField = 50;
        }

        public CProperty(string name, IObject linkedObject, string fieldName)
        {
            _name = CStringGlobalStorage.GetString (name);
            setAssociatedField(linkedObject, fieldName);
            WidthEditField = 100;
            MinWidthEditField = 50;
        }

        /// <summary>
        /// Disposes the previous value and the current value when they are IDisposable.
        /// </summary>
        public virtual void Destroy ()
        {
            var lastValueDisposable = _lastValue as System.IDisposable;
            if (lastValueDisposable != null)
                lastValueDisposable.Dispose ();

            var valueDisposable = _value as System.IDisposable;
            if (valueDisposable != null)
                valueDisposable.Dispose ();
        }

        /// <summary>
        /// Untyped entry point. Null becomes default(T), a T is passed on as is, and anything else
        /// goes through its text form and parse. For CProperty&lt;int&gt;, the double 3.0 becomes
        /// "3" and then 3.
        /// </summary>
        public bool setValue(object value)
        {
            if (value == null)
            {
                return setValue(default(T));
            }
            if (value is T)
            {
                T tVal = (T)value;
                return setValue(tVal);
            }
            return parse(value.ToString());
        }

        /// <summary>
        /// The write is skipped, returning true, when old and new values are both null, or when
        /// they are equal and the property is not in the undefined state. In the undefined state an
        /// equal value is written anyway, which clears that state. Any other write also returns
        /// true.
        /// </summary>
        public virtual bool setValue(T value)
        {
            if (value == null && _value == null)
                return true;

            if (value != null
                && !IsUndefinedState
                && value.Equals(_value))
                return true;

            // A disposable value that is the kept previous value by reference is first detached
            // from _lastValue, so BeforeSetValue does not dispose the object being stored.
            if (value is System.IDisposable && ReferenceEquals(value, _lastValue))
                _lastValue = default(T);

            BeforeSetValue();

            // String values pass through CStringGlobalStorage.GetString before being stored, as
            // every string setting in these classes does.
            if (typeof(T) == typeof(String))
            {
                object val = CStringGlobalStorage.GetString(value as string);
                _value = (T)val;
            }
            else
            {
                _value = value;
            }


            IsUndefinedState = false;

            // The field is written after _value is set and the notifications run last, so
            // callbacks see the new value both here and in the field.
            setValueInFieldInfo(value);
            onValueChanged();
            return true;
        }

        /// <summary>
        /// Runs just before each real change. It disposes the older previous value and keeps the
        /// current one as _lastValue.
        /// </summary>
        public virtual void BeforeSetValue()
        {
            var prevValueDisposable = _lastValue as System.IDisposable;
            if (prevValueDisposable != null)
                prevValueDisposable.Dispose ();
            _lastValue = _value;
        }

        public object getValueAsObject()
        {
            synchronizeField();
            return _value;
        }

        public T getValue()
        {
            synchronizeField();
            return _value;
        }

        /// <summary>
        /// A null object is ignored and the previous binding kept. The field is looked up by name
        /// among public and non-public instance fields, and an unknown name leaves _fieldInfo null,
        /// so the property keeps its value only in itself.
        /// </summary>
        public void setAssociatedField(IObject obj, string fieldName)
        {
            if (obj == null)
                return;

            _linkedObject = obj;
            _fieldInfo = obj.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            synchronizeField();
        }

        public void setOnChange (Action<object> onChange)
        {
            _onChange = onChange;
        }

        public Action<object> OnChange {
            set {
                _onChange = value;
            }

            get {
                return _onChange;
            }
        }

        public void setOnChangedByUser(Action<object> onChange)
        {
            _onValueChangedByUser = onChange;
        }

        /// <summary>
        /// Calls T's public static Parse(string) when T has one. Otherwise, as for string, the text
        /// itself is passed to setValue. Returns false when Parse throws, for example on "abc" for
        /// an int property.
        /// </summary>
        public virtual bool parse(string str)
        {
            object val = str; // if T not have method "parse"
            try
            {
                var methodInfo = typeof(T).GetMethod("Parse", new Type[] { typeof(string) });
                if (methodInfo != null)
                    val = methodInfo.Invoke(null, new object[] { str });
            }
            catch
            {
                return false;
            }

            return setValue(val);
        }

        /// <summary>
        /// Makes the linked object's field the source of the value, so a change made straight to
        /// the field shows up on the next read here.
        /// </summary>
        protected void synchronizeField()
        {
            if (_fieldInfo == null) return;

            _value = (T)_fieldInfo.GetValue(_linkedObject);
        }

        private void setValueInFieldInfo(T value)
        {
            if (_fieldInfo != null)
                _fieldInfo.SetValue(_linkedObject, value);
        }

        /// <summary>
        /// Runs the change callback with this property, which CCompositeProperty uses to know which
        /// quantity changed. Posts OBJECT_PROPERTY_CHANGED when the linked object has notification
        /// enabled, and always marks the model as changed.
        /// </summary>
        public void onValueChanged ()
        {
            if (_onChange != null)
                _onChange (this);

            if (_linkedObject != null && _linkedObject.IsChangeNotificationEnabled)
                MessageBus.sendMessage((int)MessageCode.OBJECT_PROPERTY_CHANGED, this);

            ParameterBus.setParameter("IsModelChanged", true);
        }

        public void onValueChangedByUser()
        {
            if (_onValueChangedByUser != null)
                _onValueChangedByUser (this);
        }

        /// <summary>
        /// Empty string for a null value.
        /// </summary>
        public override string ToString()
        {
            synchronizeField();
            if (_value == null)
                return string.Empty;
            return _value.ToString();
        }

        public virtual string ToFormattedString()
        {
            return ToString();
        }

        /// <summary>
        /// Builds a new instance of the runtime type with its parameterless constructor, so the
        /// clone is bound to no object or field. It copies the display settings, then any of
        /// MinValue, MaxValue, Format, MeasureUnit and Items that are public properties of the
        /// clone's type and non-null here. Items is assigned as the same object, not a copy. The
        /// value is then carried over in text form, through this ToString and the clone's parse.
        /// </summary>
        public object Clone()
        {
            var clone = (IProperty)Activator.CreateInstance(this.GetType());

            clone.Name = Name;
            clone.DisplayName = DisplayName;
            clone.Category = Category;
            clone.IsReadOnly = IsReadOnly;
            clone.IsVisible = IsVisible;
            clone.WidthEditField = WidthEditField;
            clone.MinWidthEditField = MinWidthEditField;
            clone.EditorType = EditorType;
            clone.ToolTip = ToolTip;
            string[] proptyName = { "MinValue", "MaxValue", "Format", "MeasureUnit", "Items" };
            foreach (string s in proptyName)
            {
                if (clone.GetType().GetProperty(s) != null)
                {
                    object prop_val = this.GetType().InvokeMember(s, BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, System.Type.DefaultBinder, this, null);
                    if (prop_val != null)
                        clone.GetType().InvokeMember(s, BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty, System.Type.DefaultBinder, clone, new object[] { prop_val });
                }
            }
            clone.parse(ToString());
            return clone;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = CStringGlobalStorage.GetString (value);
            }
        }

        public string EditorType
        {
            get;
            set;
        }

        /// <summary>
        /// The key is stored through CStringGlobalStorage and localised through LocalizerBus on
        /// every read, so the getter can return different text from what was assigned.
        /// </summary>
        public string DisplayName
        {
            get{
                return LocalizerBus.getL (_displayName);
            }

            set{
                _displayName = CStringGlobalStorage.GetString(value);
            }
        }

        public string Category
        {
            get
            {
                return _category;
            }

            set
            {
                _category = CStringGlobalStorage.GetString(value);
            }
        }

        public string PropertyLinkedName
        {
            get
            {
                return _PropertyLinkedName;
            }

            set
            {
                _PropertyLinkedName = CStringGlobalStorage.GetString(value);
            }
        }

        public IObject LinkedObject
        {
            get
            {
                return _linkedObject;
            }

            set
            {
                _linkedObject = value;
            }
        }

        /// <summary>
        /// Always typeof(T), whether or not a field is bound.
        /// </summary>
        public Type ValueType
        {
            get
            {
                return typeof(T);
            }
        }

        public Type PropertyType
        {
            get {
                return GetPropertyType ();
            }
        }

        /// <returns>Property type.</returns>
        protected virtual Type GetPropertyType()
        {
            return this.GetType();
        }

        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }

            set
            {
                _isReadOnly = value;
            }
        }

        public bool IsVisible
        {
            get {
                return _isVisible;
            }

            set {
                _isVisible = value;
            }
        }

        public virtual bool IsVisibleForGroupObject
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Cleared by every real write in setValue. While it is true, setValue writes even a value
        /// equal to the current one.
        /// </summary>
        public bool IsUndefinedState
        {
            get;
            set;
        }

        public string MeasureUnit
        {
            get
            {
                return _measureUnit;
            }

            set
            {
                _measureUnit = CStringGlobalStorage.GetString(value);
            }
        }

        public string ToolTip
        {
            get
            {
                return _toolTip;
            }

            set
            {
                _toolTip = CStringGlobalStorage.GetString(value);
            }
        }
    }

    /// <summary>
    /// String property chosen from a name-to-object dictionary. Both constructors leave Items null:
    /// the parameterless one sets it explicitly, and the bound one leaves the auto-property at its
    /// default.
    /// </summary>
    public class CListSelectProperty : CProperty <string>
    {
        public CListSelectProperty ()
        {
            Items = null;
        }

        public CListSelectProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }

        public Dictionary<string, object> Items { get; set; }
    }

}
