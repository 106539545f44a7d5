/*
 * Base for model objects. Each one has a GUID id, a place in a parent/child tree, and a dictionary
 * of named properties bound to its fields. The constructor does nothing, so initialize must run
 * before use: it creates the id, the child list, the property dictionary and the Name, NumericID
 * and IsVisible properties. setParent keeps both sides of the tree in step and records the parent
 * id. restorePointers later uses saved ids to rebuild parent links and unresolved link properties.
 * Clone asks the message bus to create a fresh instance of the same class and then copies the
 * child hierarchy under it.
 */
using telrara.Info;
using telrara.Executors;
using telrara.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace telrara.Objects
{
    public abstract class CObject : IObject, ICloneable
    {
        public abstract string getDefaultName();
        public abstract bool isCreatable();

        public CObject()
        { 
        }

        /// <summary>
        /// Each call makes a new GUID and replaces the child list and all properties. Properties
        /// are bound by field name, so renaming _name, _numericID or _isVisible would break the
        /// binding.
        /// </summary>
        public virtual void initialize()
        {
            _id = Guid.NewGuid().ToString();
            _childs = new List<IObject>();

            _properties = new Dictionary<string, IProperty>();

            // identification category
            CStringProperty pName = new CStringProperty("Name", this, "_name");
            pName.Category = "00_Identification";
            pName.DisplayName = "Name";
            pName.WidthEditField = 250;

            // A user rename broadcasts SELECT_OBJECTS_CHILD with no payload.
            pName.setOnChangedByUser((object o) =>
            {
                telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.SELECT_OBJECTS_CHILD, null);
                return;
            });
            addProperty(pName);

            CIntProperty pNumericID = new CIntProperty("NumericID", this, "_numericID");
            pNumericID.Category = "00_Identification";
            pNumericID.DisplayName = "NumericID";
            pNumericID.IsVisible = false;
            addProperty(pNumericID);

            CBoolProperty pIsVisible = new CBoolProperty("IsVisible", this, "_isVisible");
            pIsVisible.Category = "00_Identification";
            pIsVisible.DisplayName = "IsVisible";
            pIsVisible.IsVisible = false;
            addProperty(pIsVisible);


        }

        public virtual void Destroy()
        {
            DestroyProperties();
        }

        protected virtual void DestroyProperties()
        {
            foreach (IProperty prop in _properties.Values)
            {
                prop.Destroy();
            }
        }

        public virtual bool IsLogical
        {
            get
            {
                return false;
            }
        }

        public string getName()
        {
            return _name;
        }

        public void setName(string name)
        {
            doSetName(name);
        }

        /// <summary>
        /// The name is set through the Name property rather than by writing _name directly, so
        /// property change handling runs.
        /// </summary>
        protected virtual void doSetName(string name)
        {
            setPropertyValue("Name", name);
        }

        public string getId()
        {
            return _id;
        }

        public void setId(string id)
        {
            _id = id;
        }

        public IObject getParent()
        {
            return _parent;
        }


        /// <summary>
        /// Setting the same parent does nothing. Otherwise the object leaves the old parent's child
        /// list and joins the new one. The parent id is recorded, or emptied for a null parent, so
        /// the link can be rebuilt after loading. afterSetParent runs last, once both sides are
        /// consistent.
        /// </summary>
        public void setParent(IObject parent)
        {
            if (_parent == parent) return;


            if (_parent != null)
            {

                _parent.removeChild(this);
            }

            _parent = parent;

            if(_parent != null)
            {

                _parent.addChild(this);
                _parentId = _parent.getId();
            }
            else
            {
                _parentId = string.Empty;
            }

            afterSetParent();
        }

        /// <summary>
        /// Only the id is stored and no tree link is made; restorePointers resolves it.
        /// </summary>
        public void setParentId(string parentId)
        {
            _parentId = parentId;
        }

        public string getParentId()
        {
            return _parentId;
        }

        /// <summary>
        /// Null and duplicate children are ignored. This does not set the child's parent; setParent
        /// is the path that updates both sides.
        /// </summary>
        public void addChild(IObject child)
        {
            if (child == null) return;

            if (_childs.Contains(child) == true) return;

            _childs.Add(child);
        }

        public void removeChild(IObject child)
        {
            if (child == null) return;

            if (_childs.Contains(child) == false) return;

            _childs.Remove(child);
        }


        /// <summary>
        /// Returns default(T) when the name is unknown, and also when the property is not a
        /// CProperty&lt;T&gt; of exactly that T.
        /// </summary>
        public T getPropertyValue<T>(string propertyName)
        {
            CProperty<T> prop = getProperty(propertyName) as CProperty<T>;
            if (prop != null)
            {
                return prop.getValue();
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Unknown property names are ignored silently.
        /// </summary>
        public void setPropertyValue(string propertyName, object value)
        {
            IProperty prop = getProperty(propertyName);
            if (prop == null) return;

            prop.setValue(value);
        }


        /// <summary>
        /// CallerMemberName supplies the calling member's name, so a setter named like a property
        /// updates that property. Equal values do nothing, and the property is written before the
        /// backing field.
        /// </summary>
        public void setPropertyValue<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            if (object.Equals(storage, value) == false)
            {
                setPropertyValue(propertyName, value);
                storage = value;
            }
        }

        public void setPropertyVisible(string propertyName, bool newIsVisible)
        {
            IProperty prop = getProperty(propertyName);
            if (prop == null) return;

            prop.IsVisible = newIsVisible;
        }

        public void setPropertyReadOnly(string propertyName, bool isReadOnly)
        {
            IProperty prop = getProperty(propertyName);
            if (prop == null) return;

            prop.IsReadOnly = isReadOnly;
        }

        public virtual IObject castToParent(IObject obj)
        {
            return null;
        }

        /// <summary>
        /// Checks itself first, then walks up the parents, and returns null if no object in the
        /// chain is a T.
        /// </summary>
        public IObject getObject<T>()
        {
            if (this is T) return this;

            if (_parent != null)
            {
                return _parent.getObject<T>();
            }

            return null;
        }

        public virtual T getObjectCast<T>()
        {
            IObject obj = getObject<T>();
            if (obj is T)
            {
                return (T)obj;
            }
            else
            {
                return default(T);
            }
        }


        public IProperty getProperty(string propertyName)
        {
            if (_properties.ContainsKey(propertyName) == false) return null;

            return _properties[propertyName];
        }


        /// <summary>
        /// The loop never stops early, so the result is the last matching property met while
        /// enumerating the dictionary, or default(T) if none match.
        /// </summary>
        public T getProperty<T>()
        {
            T result = default(T);

            foreach(IProperty p in _properties.Values)
            {
                if (p is T)
                {
                    result = (T)p;
                }
            }

            return result;
        }


        /// <summary>
        /// Returns null, not an empty array, when no property matches.
        /// </summary>
        public T[] getProperties<T>()
        {
            List<T> list = null;
            foreach(IProperty p in _properties.Values)
            {
                if (p is T)
                {
                    if (list == null) list = new List<T>();
                    list.Add((T)p);
                }
            }

            if (list == null) return null;

            return list.ToArray();
        }

        public int getChildCount()
        {
            return _childs.Count;
        }

        /// <summary>
        /// Dictionary.Add throws if a property with the same name is already present.
        /// </summary>
        protected void addProperty(IProperty property)
        {
            if (property == null) return;

            _properties.Add(property.Name, property);
        }

        public IProperty[] getProperties()
        {
            return _properties.Values.ToArray();
        }


        /// <summary>
        /// Depth-first, parent before its descendants, appended to the caller's list without
        /// clearing it.
        /// </summary>
        public virtual void getAllChilds(List<IObject> objects)
        {
            if (objects == null) return;

            for (int i = 0; i < _childs.Count; i++)
            {
                IObject child = _childs[i];

                if (child != null)
                {
                    objects.Add(child);

                    child.getAllChilds(objects);
                }
            }

        }

        /// <summary>
        /// The predicate only decides what is added. The search still goes into children that fail
        /// it.
        /// </summary>
        public void getAllChilds(List<IObject> objects, Func<IObject, bool> predicate)
        {
            if (objects == null) return;

            for (int i = 0; i < _childs.Count; i++)
            {
                IObject child = _childs[i];

                if (child != null)
                {
                    if (predicate(child)) objects.Add(child);

                    child.getAllChilds(objects, predicate);
                }
            }

        }

        public void getAllChildsCast<T>(List<T> objects)
        {
            if (objects == null) return;

            for (int i = 0; i < _childs.Count; i++)
            {
                IObject child = _childs[i];
                if (child != null)
                {
                    if (child is T) objects.Add((T)child);

                    child.getAllChildsCast<T>(objects);
                }
            }
        }

        /// <summary>
        /// A null list or a null predicate returns without adding anything.
        /// </summary>
        public void getAllChildsCast<T>(List<T> objects, Func<T, bool> predicate)
        {
            if (objects == null) return;
            if (predicate == null) return;

            for (int i = 0; i < _childs.Count; i++)
            {
                IObject child = _childs[i];
                if (child != null)
                {
                    if (child is T)
                    {
                        if (predicate((T)child))
                        {
                            objects.Add((T)child);
                        }
                    }

                    child.getAllChildsCast<T>(objects, predicate);
                }
            }
        }


        /// <summary>
        /// Depth-first: if a child is not a T, its whole subtree is searched before the next
        /// sibling is tried, and the first match is returned.
        /// </summary>
        public IObject getChild<T>()
        {
            IObject result = null;
            for (int i = 0; i < _childs.Count; i++)
            {
                IObject child = _childs[i];
                if (child != null)
                {

                    if (child is T)
                    {
                        result = child;
                        break;
                    }
                    else
                    {
                        result = child.getChild<T>();
                        if (result != null) break;
                    }
                }
            }

            return result;
        }

        public T getChildCast<T>()
        {
            IObject child = getChild<T>();
            if (child is T)
            {
                return (T)child;
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Depth-first like getChild, but a child must also satisfy the predicate to be returned.
        /// </summary>
        public T getChildCast<T>(Func<T, bool>predicate)
        {
            T result = default(T);
            for (int i = 0; i < _childs.Count; i++)
            {
                IObject child = _childs[i];
                if (child != null)
                {

                    if (child is T && predicate((T)child))
                    {
                        result = (T)child;
                        break;
                    }

                    result = child.getChildCast<T>(predicate);
                    if (result != null) break;
                }
            }

            return result;
        }

        /// <summary>
        /// Looks at direct children only, with no recursion.
        /// </summary>
        public List<T> getChildsCast<T>()
        {
            List<T> result = new List<T>();

            for (int i = 0; i < _childs.Count; i++)
            {
                IObject child = _childs[i];

                if (child is T)
                {
                    result.Add((T)child);
                }
            }

            return result;
        }

        public bool isCanBeDeleted()
        {
            return _isCanBeDeleted;
        }

        protected void setCanBeDeleted(bool isCanBeDeleted)
        {
            _isCanBeDeleted = isCanBeDeleted;
        }

        public bool isCanBeDeletedByUser()
        {
            return _isCanBeDeletedByUser;
        }

        protected void setCanBeDeletedByUser(bool isCanBeDeleted)
        {
            _isCanBeDeletedByUser = isCanBeDeleted;
        }


        /// <summary>
        /// The parent is resolved first, and a lookup that returns null detaches the object. Link
        /// properties already holding an object are left alone. Empty ones are filled from the id
        /// remembered when they were parsed, if the lookup finds it.
        /// </summary>
        public virtual void restorePointers(Func<string, IObject> getObjectByIdFunc)
        {
            if (getObjectByIdFunc == null) return;

            IObject parentObj = getObjectByIdFunc(_parentId);
            setParent(parentObj);


            foreach (var pair in _properties)
            {
                CLinkProperty prop = pair.Value as CLinkProperty;
                if (prop != null && prop.getValue() == null)
                {
                    string linkedId = prop.LastParsedValueObjectID;
                    if (string.IsNullOrWhiteSpace(linkedId) == false)
                    {
                        IObject linkObj = getObjectByIdFunc(linkedId);

                        if (linkObj != null)
                        {
                            prop.setValue(linkObj);
                        }
                    }

                }
            }
        }

        public virtual void afterLoad()
        {
        }

        public virtual void beforeRemove(List<IObject> removingObjects)
        {

        }

        /// <summary>
        /// cloneSelf supplies the new top object. Each child is cloned recursively and attached to
        /// the copy through setParent, so the whole subtree is reproduced under the new object.
        /// ClonedId records the copy's id on the original.
        /// </summary>
        public virtual object Clone()
        {
            IObject prototypeObject = cloneSelf() as IObject;

            // purpose copy hierarchy structure
            for (int i = 0; i < _childs.Count; i++)
            {
                IObject prototypeChildObject = _childs[i];
                if (prototypeChildObject != null)
                {
                    IObject cloneChildObject = prototypeChildObject.Clone() as IObject;
                    cloneChildObject.setParent(prototypeObject);
                }
            }

            ClonedId = prototypeObject.getId();
            return prototypeObject;
        }

        /// <summary>
        /// Sends a CREATE_OBJECT query with the runtime class name and reads the new instance from
        /// its "Object" parameter. The copy points back to this object through
        /// ClonePrototypeObject.
        /// </summary>
        public virtual object cloneSelf()
        {
            CQuery queryCreateObject = new CQuery((int)QueryCode.CREATE_OBJECT);
            queryCreateObject.setParameter("ClassName", GetType().Name);

            telrara.Buses.MessageBus.sendQuery(queryCreateObject);

            IObject prototypeObject = queryCreateObject.getParameter<IObject>("Object");
            prototypeObject.ClonePrototypeObject = this;

            // set ClonedId property
            ClonedId = prototypeObject.getId();

            return prototypeObject;
        }

        /// <summary>
        /// The base version only passes the call down the child tree.
        /// </summary>
        public virtual void replaceClonePrototypeLinks()
        {
            for (int i = 0; i < _childs.Count; i++)
            {
                IObject child = _childs[i];
                if (child != null)
                {
                    child.replaceClonePrototypeLinks();
                }
            }

        }

        public virtual bool isDefaultSelectedObject()
        {
            return false;
        }

        public virtual void afterSetParent()
        {

        }

        public void sortChild(Comparison<IObject> comparition)
        {
            if (comparition == null) return;
            _childs.Sort(comparition);

        }

        /// <summary>
        /// IsVisible is never serialized, and neither is any name listed in _deprecated_properties.
        /// </summary>
        public virtual bool isPropertySerializable(IProperty property)
        {
            if(property.Name == "IsVisible") return false;

            return !_deprecated_properties.Contains(property.Name);
        }

        /// <summary>
        /// Writes the field directly, without going through the IsVisible property.
        /// </summary>
        public void isVisible(bool isVisible)
        {
            _isVisible = isVisible;
        }

        public virtual bool isVisible()
        {
            return _isVisible;
        }

        public virtual bool IsTreeNodeExpandByDefault
        {
            get
            {
                return false;
            }
        }

        public bool IsChangeNotificationEnabled
        {
            get
            {
                return _isChangeNotificationEnabled;
            }
            set
            {
                _isChangeNotificationEnabled = value;
            }
        }

        /// <summary>
        /// Meant for a using block: notifications are off inside it and turned back on at disposal
        /// only if they were on at the start.
        /// </summary>
        public IDisposable LockObject_IsChangeNotificationEnabled()
        {
            return new IsChangeNotificationEnabledDisposable(this);
        }


        private class IsChangeNotificationEnabledDisposable: IDisposable
        {
            public IsChangeNotificationEnabledDisposable(IObject obj)
            {
                _obj = obj; 
                
                if(_obj != null)
                {
                    _isChangeNotificationEnabled = obj.IsChangeNotificationEnabled;
                    if(_isChangeNotificationEnabled == true)
                    {
                        _obj.IsChangeNotificationEnabled = false;
                    }

                }
            }

            public void Dispose()
            {
                if(_obj != null && _isChangeNotificationEnabled == true)
                {
                    _obj.IsChangeNotificationEnabled = _isChangeNotificationEnabled;
                }
            }

            private IObject _obj;
            /// <summary>
            /// Starts true so that, with a null object, Dispose still skips restoring because of
            /// its null check.
            /// </summary>
            private bool _isChangeNotificationEnabled = true;
        }


        public IModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
            }
        }

        public bool IsNameIndexEnabled
        {
            get
            {
                return _isNameIndexEnabled;
            }
            set
            {
                _isNameIndexEnabled = value;
            }
        }

        public IObject ClonePrototypeObject
        {
            get;
            set;
        }

        public int NumericID
        {
            get
            {
                return _numericID;
            }
            // Updates both the field and the bound NumericID property.
            set
            {
                _numericID = value;

                setPropertyValue("NumericID", value);
            }
        }

        public bool IsUseNumericID
        {
            get
            {
                return _isUseNumericID;
            }
            set
            {
                _isUseNumericID = value;
            }
        }

        public string ClonedId
        {
            get;
            set;
        }

        protected bool _isVisible = true;
        protected SortedSet<string> _deprecated_properties = new SortedSet<string>();

        protected IObject _parent;
        private List<IObject> _childs;
        protected Dictionary<string, IProperty> _properties;

        private string _id = string.Empty;

        protected string _name = string.Empty;

        private string _parentId = string.Empty;

        private bool _isCanBeDeleted = true;
        private bool _isCanBeDeletedByUser = true;

        private bool _isChangeNotificationEnabled = true;

        protected telrara.Model.IModel _model;

        protected bool _isNameIndexEnabled;
        /// <summary>
        /// -1 is the starting value of _numericID until it is assigned.
        /// </summary>
        protected int _numericID = -1;

        protected bool _isUseNumericID;

    }
}
