/*
 * Stands in for a selection of several objects so their shared properties can be edited at once.
 * UpdateProperties rebuilds the group's own property set. For each property name present on every
 * member, it clones the first member's property. If the members disagree, the clone is marked
 * undefined. Edits to those clones flow back through OnChangeProperty, which writes the value into
 * every member, and through OnChangePropertyByUser, which forwards the user-change event. Adding
 * or removing members rebuilds the property set and asks the property view to refresh.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace telrara.Objects
{
    public class CGroupObject : CObject
    {
        public CGroupObject()
        {
            initialize();
        }

        /// <summary>
        /// The name is assigned before initialize. The member list is filled after it, because
        /// initialize replaces _objects with a new empty list.
        /// </summary>
        public CGroupObject(List<IObject> objects)
        {
            _name = LocalizerBus.getL("Group");

            initialize();
            _objects.AddRange(objects);

            UpdateProperties();
        }


        public override void initialize()
        {
            // base.initialize comes first, so the Name property and the property dictionary exist
            // before the member list is created.
            base.initialize();

            _objects = new List<IObject>();

        }

        public override bool isCreatable()
        {
            return false;
        }

        public override string getDefaultName()
        {
            return "GroupObject";
        }

        /// <summary>
        /// Null and duplicate members are ignored. Passing false for is_update lets a caller add
        /// many objects and then call Update once.
        /// </summary>
        public void addObject(IObject obj, bool is_update = true)
        {
            if (obj == null) return;

            if (_objects.Contains(obj) == true) return;

            _objects.Add(obj);

            if (is_update == true)
            {
                Update();
            }
        }

        public void Update()
        {
            UpdateProperties();
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
        }

        public void removeObject(IObject obj)
        {
            if (obj == null) return;

            if (_objects.Contains(obj) == false) return;

            _objects.Remove(obj);

            UpdateProperties();

            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, obj);
        }

        public void clear()
        {
            _objects.Clear();
        }

        public IObject[] getObjects()
        {
            return _objects.ToArray();
        }

        private List<IObject> _objects;

        /// <summary>
        /// A non-empty group answers for its first member, so the cast comes from that member's
        /// parent chain. An empty group falls back to its own chain.
        /// </summary>
        public override T getObjectCast<T>()
        {
            if (_objects.Count == 0) return base.getObjectCast<T>();

            IObject first = _objects.First();
            if (first != null)
            {
                return first.getObjectCast<T>();
            }

            return default(T);
        }

        /// <summary>
        /// The group's name is never copied to members. Notifications are switched off around each
        /// write so members don't raise their own change handling, and each member's previous
        /// setting is restored afterwards.
        /// </summary>
        private void OnChangeProperty(object x)
        {
            IProperty prop = x as IProperty;

            if (prop.Name == "Name") return;

            foreach (IObject obj in _objects)
            {
                bool state = obj.IsChangeNotificationEnabled;
                obj.IsChangeNotificationEnabled = false;
                obj.setPropertyValue(prop.Name, prop.getValueAsObject());
                obj.IsChangeNotificationEnabled = state;
            }
        }

        private void OnChangePropertyByUser(object x)
        {
            IProperty prop = x as IProperty;

            if (prop.Name == "Name") return;

            foreach (IObject obj in _objects)
            {
                obj.getProperty(prop.Name).onValueChangedByUser();
            }
        }

        /// <summary>
        /// The group's Name property is kept across rebuilds, is hidden, and is the only entry put
        /// back before the shared properties are added.
        /// </summary>
        protected virtual void UpdateProperties()
        {
            IProperty pName = getProperty("Name");

            DestroyProperties();
            _properties.Clear();
            addProperty(pName);

            pName.IsVisible = false;

            Dictionary <string, List<IProperty>> map = new Dictionary<string, List<IProperty>>();

            foreach (IObject obj in _objects)
            {
                // If any member is itself a group, the method returns here, leaving only the Name
                // property in place.
                if (obj is CGroupObject) return;

                IProperty[] properties = obj.getProperties();

                foreach (IProperty prop in properties)
                { 
                    if (map.ContainsKey(prop.Name) == false) map.Add(prop.Name, new List<IProperty>());

                    map[prop.Name].Add(prop);
                }

            }

            List<IProperty> props = new List<IProperty>();

            IsChangeNotificationEnabled = false;

            foreach (var pair in map)
            {
                // A name qualifies only if every member has it. With three members, the list for
                // that name must hold three properties, and the first must be writable and allowed
                // for groups.
                if (pair.Value.Count == _objects.Count && pair.Value[0].IsReadOnly == false && pair.Value[0].IsVisibleForGroupObject == true)
                {
                    // Check if it is possible to show readonly property
                    bool isReadOnly = false;
                    bool isEqual = true;
                    string firstVal = pair.Value[0].ToString();
                    string firstValFormated = pair.Value[0].ToFormattedString();

                    foreach (IProperty p in pair.Value)
                    {
                        if (p.IsReadOnly == true)
                        {
                            isReadOnly = true;
                            break;
                        }

                        // Members count as different only when both the plain and the formatted
                        // text differ from the first member's.
                        if (firstVal != p.ToString() && firstValFormated != p.ToFormattedString())
                        {
                            isEqual = false;
                            break;
                        }
                    }


                    if (isReadOnly == false)
                    {
                        // The clone is tied to the group so its changes reach the handlers below.
                        // Its value is copied from the first member by reparsing that member's
                        // text. Notifications are off during this, so building the set raises no
                        // change handling.
                        IProperty p = (IProperty)pair.Value[0].Clone();

                        props.Add(p);

                        p.LinkedObject = this;
                        p.LinkedObject.Model = pair.Value[0].LinkedObject.Model;

                        p.parse(pair.Value[0].ToString());

                        if (isEqual == false)
                        {
                            // Disagreeing members show an empty, undefined value instead of the
                            // first member's value.
                            p.setValue(string.Empty);
                            p.IsUndefinedState = true;
                        }
                    }
                }
            }
            IsChangeNotificationEnabled = true;

            foreach (IProperty prop in props)
            {
                prop.setOnChange(OnChangeProperty);
                prop.setOnChangedByUser(OnChangePropertyByUser);

                // Name is already in the dictionary, and adding it again would make Dictionary.Add
                // throw for the duplicate key.
                if (prop.Name == "Name") continue;

                _properties.Add(prop.Name, prop);

            }
        }

        /// <summary>
        /// Returns true for an empty group.
        /// </summary>
        public bool isContainsOnly<T>()
        {
            bool result = true;

            if (_objects.Count > 0)
            {
                result = !_objects.Any(x => !(x is T));
            }

            return result;
        }

    }
}
