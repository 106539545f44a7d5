/*
 * Groups several IProperty quantities that show one value in different forms, keeps them in step,
 * and presents the group as a single IProperty. One main quantity is bound to the linked object's
 * field. Each further quantity carries a pair of converters: one into the main quantity's form and
 * one back out. When a wired quantity changes, SyncValues converts its value to the main form and
 * pushes it to every other quantity. Value access, parsing and text output all go through the main
 * quantity, so those members return false or null until AddMainQuantity has run.
 */
using telrara.Info;
using System;
using System.Drawing.Design;
using System.Collections.Generic;
using telrara.Buses;
using telrara.Model;
using System.Reflection;

namespace telrara.Objects
{
    public class CCompositeProperty : IProperty, ICloneable
    {
        /// <summary>
        /// Every quantity, the main one included, in the order added. SyncValues walks them in this
        /// order when it pushes a new value.
        /// </summary>
        private List<IProperty> _quantities = new List<IProperty>();
        /// <summary>
        /// Converter pairs keyed by quantity. Key turns the quantity's value into the main form,
        /// and Value turns a main-form value into the quantity's form. The main quantity and
        /// anything added with AddProperty have no entry, so they receive the main-form value
        /// unchanged.
        /// </summary>
        private Dictionary<IProperty, KeyValuePair<Func<object, object>, Func<object, object>>> _quantity_tomain_frommain = new Dictionary<IProperty, KeyValuePair<Func<object, object>, Func<object, object>>>();
        private IProperty _main_quantity;

        /// <summary>
        /// Set while SyncValues writes to the other quantities. Each of those writes fires
        /// SyncValues again through the quantity's change callback, and this flag makes those
        /// nested calls return at once.
        /// </summary>
        private bool _is_sync_started = false;

        private string _name = string.Empty;
        private string _displayName = string.Empty;
        private string _category = string.Empty;
        private string _PropertyLinkedName = string.Empty;

        protected IObject _linkedObject = null;
        /// <summary>
        /// Field found by setAssociatedField. AddMainQuantity reads its Name, so it must be
        /// non-null before that call.
        /// </summary>
        private System.Reflection.FieldInfo _fieldInfo;

        private Action<object> _onChange;
        private Action<object> _onValueChangedByUser;

        private bool _isReadOnly;
        private bool _isVisible = true;

        protected string _measureUnit;

        protected string _toolTip = string.Empty;
        
        /// <summary>
        /// Adds a quantity with no callbacks and no converters. Its own changes never start a sync,
        /// but SyncValues still sets it to the main-form value as is.
        /// </summary>
        public void AddProperty(IProperty property)
        {
            _quantities.Add(property);
        }

        public IProperty[] GetProperties()
        {
            return _quantities.ToArray ();
        }

        /// <summary>
        /// Creates the main quantity through T's (name, linked object, field name) constructor, so
        /// it binds to the same field as this composite. T must have such a constructor, and the
        /// composite must already have a resolved field, or _fieldInfo.Name fails. A second call
        /// adds another quantity and moves the main role to it, leaving the first one in the list.
        /// </summary>
        public T AddMainQuantity<T>() where T : IProperty
        {
            T prop = (T)Activator.CreateInstance (typeof(T),
                                                    _name, _linkedObject, _fieldInfo.Name);
            
            _quantities.Add(prop);
            _main_quantity = prop;
            
            // CProperty passes itself to this callback, and SyncValues reads that argument as the
            // source of the new value.
            prop.setOnChange(SyncValues);
            // User edits of any quantity surface as a user change of the composite.
            prop.setOnChangedByUser ((arg) => { onValueChangedByUser(); });

            return prop;
        }

        /// <summary>
        /// Creates a secondary quantity with T's parameterless constructor, so it is bound to no
        /// field and holds its value only in itself. toMainQuantity converts its value to the main
        /// form, and fromMainQuantity converts back. For a quantity counted in thousands of the
        /// main unit, toMain could be x =&gt; (double)x * 1000 and fromMain x =&gt; (double)x /
        /// 1000.
        /// </summary>
        public T AddQuantity<T> (Func<object, object> toMainQuantity, Func<object, object> fromMainQuantity) where T : IProperty
        {
            T prop = (T)Activator.CreateInstance (typeof(T));
            _quantities.Add(prop);
            _quantity_tomain_frommain.Add(prop, new KeyValuePair<Func<object, object>, Func<object, object>>(toMainQuantity, fromMainQuantity));
            
            prop.setOnChange(SyncValues);
            prop.setOnChangedByUser ((arg) => { onValueChangedByUser(); });

            return prop;
        }

        /// <summary>
        /// Called with the quantity that changed. With the converters above, setting the secondary
        /// quantity to 2 gives main_object = 2 * 1000 = 2000. The main quantity then gets 2000, any
        /// other converted quantity gets its own fromMain(2000), and the source quantity itself is
        /// skipped. Without a linked object nothing is synchronised.
        /// </summary>
        private void SyncValues(Object arg) {
            if (_linkedObject == null) {
                return;
            }

            if (_is_sync_started)
                return;

            // Change notification on the linked object is switched off for the whole sync so the
            // individual writes do not each post messages. It is restored to its earlier state
            // afterwards.
            bool is_notify = _linkedObject.IsChangeNotificationEnabled;
            _linkedObject.IsChangeNotificationEnabled = false;

            // A quantity without a converter entry, such as the main one, already holds a
            // main-form value.
            IProperty main_property = arg as IProperty;
            object main_object;
            if (_quantity_tomain_frommain.ContainsKey(main_property))
                main_object = _quantity_tomain_frommain[main_property].Key(main_property.getValueAsObject());
            else
                main_object = main_property.getValueAsObject();

            _is_sync_started = true;

            foreach (var property in _quantities) {
                if (main_property == property)
                    continue;
                if (_quantity_tomain_frommain.ContainsKey(property))
                    property.setValue(_quantity_tomain_frommain [property].Value (main_object));
                else
                    property.setValue(main_object);
            }
            _is_sync_started = false;

            // One view refresh is sent after all quantities are updated, and only if notification
            // was enabled before the sync.
            _linkedObject.IsChangeNotificationEnabled = is_notify;
            if (_linkedObject.IsChangeNotificationEnabled)
                MessageBus.sendMessage ((int)MessageCode.UPDATE_PROPERTY_VIEW, _linkedObject);
        }

        private double _width_editfield = -1;
        public double WidthEditField
        {
            get { return _width_editfield; }
            set { _width_editfield = value; }
        }

        private double _min_width_editfield;
        public double MinWidthEditField {
            get {
                return _min_width_editfield;
            }
            set {
                _min_width_editfield = value;
            }
        }

        private double _up_margin;
        public double UpMargin {
            get {
                return _up_margin;
            }
            set {
                _up_margin = value;
            }
        }

        /// <summary>
        /// This form leaves the composite without a linked object or field. SyncValues does nothing
        /// and AddMainQuantity cannot be used until setAssociatedField has run. The edit field
        /// width is -1 here, against 100 in the bound form.
        /// </summary>
        public CCompositeProperty ()
        {
            EditorType = null;
            WidthEditField = -1;
            MinWidthEditField = 50;
        }

        /// <summary>
        /// Binds to the field before any main quantity exists, so AddMainQuantity can reuse the
        /// field's name afterwards.
        /// </summary>
        public CCompositeProperty(string name, IObject linkedObject, string fieldName)
        {
            _name = CStringGlobalStorage.GetString(name);
            setAssociatedField(linkedObject, fieldName);
            WidthEditField = 100;
            MinWidthEditField = 50;
        }

        /// <summary>
        /// Destroys the main quantity and then each quantity in the list.
        /// </summary>
        public virtual void Destroy ()
        {
            if (_main_quantity != null)
                _main_quantity.Destroy ();

            foreach (IProperty p in _quantities)
                p.Destroy ();
        }

        /// <summary>
        /// Writes go to the main quantity, whose change callback then runs SyncValues to update the
        /// rest. Returns false while there is no main quantity.
        /// </summary>
        public bool setValue(object value)
        {
            if (_main_quantity == null)
                return false;
            return _main_quantity.setValue(value);
        }

        public object getValueAsObject()
        {
            if (_main_quantity != null)
                return _main_quantity.getValueAsObject ();
            return null;
        }

        /// <summary>
        /// A null object is ignored and the previous binding kept. The field is looked up by name
        /// among public and non-public instance fields, and an unknown name leaves _fieldInfo null.
        /// </summary>
        public void setAssociatedField(IObject obj, string fieldName)
        {
            if (obj == null)
                return;

            _linkedObject = obj;
            _fieldInfo = obj.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            synchronizeField();
        }

        public void setOnChange(Action<object> onChange)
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

        public virtual bool parse(string str)
        {
            if (_main_quantity == null)
                return false;
            return _main_quantity.parse(str);
        }

        protected void synchronizeField()
        {
        }

        /// <summary>
        /// Runs the change callback with the composite itself. Posts OBJECT_PROPERTY_CHANGED when
        /// the linked object has notification enabled, and always marks the model as changed
        /// through the IsModelChanged parameter.
        /// </summary>
        public void onValueChanged()
        {
            if (_onChange != null)
                _onChange(this);

            if (_linkedObject != null && _linkedObject.IsChangeNotificationEnabled)
                MessageBus.sendMessage((int)MessageCode.OBJECT_PROPERTY_CHANGED, this);

            ParameterBus.setParameter("IsModelChanged", true);
        }

        public void onValueChangedByUser()
        {
            if (_onValueChangedByUser != null)
                _onValueChangedByUser (this);
        }

        public override string ToString()
        {
            if (_main_quantity == null)
                return null;
            return _main_quantity.ToString ();
        }

        public virtual string ToFormattedString()
        {
            if (_main_quantity == null)
                return null;
            return _main_quantity.ToFormattedString ();
        }

        /// <summary>
        /// Builds a new instance of the runtime type with its parameterless constructor and copies
        /// the display settings. It then copies any of MinValue, MaxValue, Format, MeasureUnit and
        /// Items that the clone's type exposes as a public property and that are non-null here.
        /// Finally it hands the text form of the current value to the clone's parse.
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
                _name = CStringGlobalStorage.GetString(value);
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
            get
            {
                return LocalizerBus.getL(_displayName);
            }

            set
            {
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
        /// Null until a main quantity exists.
        /// </summary>
        public Type ValueType
        {
            get {
                if (_main_quantity == null)
                    return null;
                return _main_quantity.ValueType;
            }
        }

        public Type PropertyType
        {
            get { return GetPropertyType (); }
        }

        /// <returns>Property type.</returns>
        protected virtual Type GetPropertyType()
        {
            // Reports the main quantity's class when there is one, so callers of PropertyType see
            // that class rather than the composite's.
            if (_main_quantity != null)
                return _main_quantity.GetType ();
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
}
