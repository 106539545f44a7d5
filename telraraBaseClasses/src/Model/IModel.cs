/*
 * Declares the object store: objects are added, removed, found by id, name, class names, type or
 * predicate, or listed whole, and a Cursor marks the current object. Most lookups come in a plain
 * IObject form and a typed Cast form.
 */
using System;
using System.Collections.Generic;

using telrara.Objects;

namespace telrara.Model
{
    public interface IModel
    {
        ICursor Cursor { get; set; }

        void clear();

        void addObject(IObject obj, bool updateParameters);
        void removeObject(IObject obj);
        void removeObjects(List<IObject> objects);
        IObject getObjectById(String id);

        List<IObject> getObjectsByClassNames(List<string> classNames);
        List<T> getObjectsCast<T>();
        IObject getFirstObject<T>();

        List<IObject> getAllObjects();

        void restorePointers();

        IObject getObjectByIdCached(String id);
        /// <summary>
        /// The id cache can be reset separately from clear, so cached lookups depend on when the
        /// caller resets it.
        /// </summary>
        void clearObjectIdCache();

        IObject getObjectByName(String name);
        T getObjectByNameCast<T>(String name);

        void executeAfterLoad();

        IObject getObjectPredicate(Func<IObject, bool> predicate);

        int getFreeNumericID(IObject obj);

        /// <summary>
        /// With the default format "_{0:00}", index 3 becomes "_03" and index 12 becomes "_12". The
        /// name defaults to an empty string and is_name_indexed defaults to false.
        /// </summary>
        String getUniqueName(IObject obj, String name = "", String nameIndexFormat = "_{0:00}", bool is_name_indexed = false);
    }
}
