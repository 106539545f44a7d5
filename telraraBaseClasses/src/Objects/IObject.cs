/*
 * Declares the cloneable tree node that IModel stores. Each node has a name, a string id, an
 * optional numeric id, a parent, children, named IProperty values and a reference back to its
 * IModel. Parent links exist both as objects and as ids. restorePointers takes a Func<String,
 * IObject>, the same shape as IModel.getObjectById, so object links can be resolved from ids.
 * Child and property queries come in plain and typed Cast forms.
 */
using System;
using System.Collections.Generic;

using telrara.Model;

namespace telrara.Objects
{
    public interface IObject: ICloneable
    {
        void initialize();
        bool isCreatable();

        string getDefaultName();
        string getName();
        void setName(string name);
        string getId();
        void setId(string id);

        IObject getParent();
        void setParentId(string parentId);
        string getParentId();
        void setParent(IObject parent);

        void addChild(IObject child);
        void removeChild(IObject child);
        
        T getPropertyValue<T>(String propertyName);
        IProperty getProperty(String propertyName);

        T getProperty<T>();
        T[] getProperties<T>();
        void setPropertyValue(String propertyName, Object value);

        IProperty[] getProperties();
   
        IObject castToParent(IObject obj);
        IObject getObject<T>();
        T getObjectCast<T>();

        /// <summary>
        /// These overloads return void, so results come back only through the list the caller
        /// passes in.
        /// </summary>
        void getAllChilds(List<IObject> objects);
        void getAllChilds(List<IObject> objects, Func<IObject, bool> predicate);

        void getAllChildsCast<T>(List<T> objects);
        void getAllChildsCast<T>(List<T> objects, Func<T, bool> predicate);

        IObject getChild<T>();
        T getChildCast<T>();
        T getChildCast<T>(Func<T, bool> predicate);

        bool isCanBeDeleted();
        bool isCanBeDeletedByUser();

        /// <summary>
        /// The function maps an id string to an IObject; IModel.getObjectById(String) matches this
        /// signature.
        /// </summary>
        void restorePointers(Func<String, IObject> getObjectByIdFunc);

        void afterLoad();
        void beforeRemove(List<IObject> removingObjects);

        object cloneSelf();
        void replaceClonePrototypeLinks();

        bool isDefaultSelectedObject();

        void afterSetParent();

        int getChildCount();

        List<T> getChildsCast<T>();

        void sortChild(Comparison<IObject> comparition);

        bool isPropertySerializable(IProperty property);

        /// <summary>
        /// isVisible is overloaded: the bool parameter form sets visibility and the parameterless
        /// form reads it.
        /// </summary>
        void isVisible(bool isVisible);
        bool isVisible();
        Model.IModel Model { get; set; }

        bool IsChangeNotificationEnabled { get; set; }
        /// <summary>
        /// Returns an IDisposable, which suits a using block that scopes a change to
        /// IsChangeNotificationEnabled.
        /// </summary>
        IDisposable LockObject_IsChangeNotificationEnabled();

        bool IsNameIndexEnabled { get; set; }

        IObject ClonePrototypeObject { get; set; }

        /// <summary>
        /// NumericID works alongside IsUseNumericID, and IModel.getFreeNumericID takes an IObject
        /// and returns an int for it.
        /// </summary>
        int NumericID { get; set; }
        bool IsUseNumericID { get; set; }

        bool IsLogical { get; }

        bool IsTreeNodeExpandByDefault { get; }

        String ClonedId { get; set; }
    }
}
