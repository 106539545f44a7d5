using telrara.Buses;
using telrara.Common;
using telrara.Helpers;
using telrara.Info;
using telrara.Objects;
using System;
using System.Collections.Generic;

namespace telrara.Model
{
    /// <summary>
    /// Scene model: an ordered object list guarded by locking on the list itself, plus an id cache
    /// and the cursor.
    /// </summary>
    public class CModel : IModel
    {
        /// <summary>
        /// Метод очищает всю сцену.
        /// </summary>
        public void clear()
        {
            lock (_objects)
            {
                // The cursor is reset first so no listener keeps a current object that is about to
                // go.
                _cursor.Object = null;
                // Every object is told about the whole list being removed before the list is
                // emptied.
                _objects.ForEach(o => o.beforeRemove(_objects));
                _objects.Clear();
            }
            clearObjectIdCache();
            setModelChanged(true);
            // Global string storage and the numeric id table are reset along with the scene.
            _maxNumericIDTable.Clear();
            CStringGlobalStorage.Clear();
            GC.Collect();
        }

        /// <summary>
        /// Добавляет объект на сцену.
        /// </summary>
        /// <param name="obj">Объект.</param>
        /// <param name="updateParameters">Флаг, говорит о том, нужно ли обновлять параметры объекта 
        /// (уникальность имени, вызов метода onCreated и так далее).</param>
        public void addObject(IObject obj, bool updateParameters)
        {
            if (obj == null) return;
            lock (_objects)
            {
                // Name uniqueness is decided before adding, so the object does not collide with
                // its own name.
                if (updateParameters)
                {
                    updateObjectParameters(obj);
                }
                _objects.Add(obj);
                obj.Model = this;  

                // Only a negative NumericID means unset; zero or positive values are kept even if
                // duplicated.
                if (obj.IsUseNumericID)
                {
                // Если не устанволен номер - присваиваем свободный.
                    if(obj.NumericID<0)
                    { 
                        // Computed after adding, and the scan covers this object too; its negative
                        // id does not raise the maximum.
                        int id = getFreeNumericID(obj);
                        obj.NumericID = id;
                    }
                }

            }
            setModelChanged(true);
        }

        /// <summary>
        /// Удаляет объект со сцены.
        /// </summary>
        /// <param name="obj">Удаляемый объект.</param>
        public void removeObject(IObject obj)
        {
            if (obj == null) return;
            // Single removal goes through the list path so linked and child objects are handled
            // the same way.
            System.Collections.Generic.List<IObject> list = new System.Collections.Generic.List<IObject>();
            list.Add(obj);
            removeObjects(list);
        }

        /// <summary>
        /// Удаляет объекты со сцены.
        /// </summary>
        /// <param name="objects">Удаляемые объекты.</param>
        public void removeObjects(System.Collections.Generic.List<IObject> objects)
        {
            if (objects == null) return;
            lock (_objects)
            {
                System.Collections.Generic.List<IObject> removingObjects = new System.Collections.Generic.List<IObject>();
                for (int i = 0; i < objects.Count; i++)
                {
                    var item = objects[i];
                    if (item != null)
                    {
                        //удаление логических объектов или объектов сцены.
                        if (item.IsLogical || _objects.Contains(item))
                        {
                            if (item.isCanBeDeleted())
                            {
                                //удаляет объект из кеша идентификаторов.
                                removeObjectFromIdCache(item.getId());

                                // Children are appended to the same list; removingObjects may get
                                // duplicates if a child was also passed in.
                                removingObjects.Add(item);
                                //удаляем дочерние объекты, при удалении родителя.
                                item.getAllChilds(removingObjects);
                            }
                        }
                    }
                }

                // Link properties are cleared before beforeRemove runs; this step may append more
                // owners, whose beforeRemove then also runs below.
                breakLinkPropertyLinks(removingObjects);

                for (int i = 0; i < removingObjects.Count; i++)
			    {
			        var item = removingObjects[i];
                    if (item != null)
                    {
                        item.beforeRemove(removingObjects);
                    }
			    }

                // Parent links are broken only after every object got beforeRemove, so handlers
                // still see the hierarchy.
                breakHierarchicalLinks(removingObjects);

                for (int i = 0; i < removingObjects.Count; i++)
                {
                    var item = removingObjects[i];
                    // Objects not in the scene, such as logical ones, are skipped here.
                    if (_objects.Contains(item))
                    {
                        _objects.Remove(item);
                    }
                }
            }

            setModelChanged(true);
        }

        /// <summary>
        /// Функция разрывает связи свойств-ссылок с удаляемыми объектами.
        /// Если свойство находится в иерархической связи с свойством-владельцем и установлен флаг, что нужно удалить
        /// свойство-владельца при удалении указанного объекта.
        /// </summary>
        private void breakLinkPropertyLinks(System.Collections.Generic.List<IObject> removingObjects)
        {
            // Walks every scene object, including ones being removed, and checks each link
            // property.
            for (int i = 0; i < _objects.Count; i++)
            {
                var iobj = _objects[i];
                if (iobj != null)
                {
                    IList<IProperty> properties = iobj.getProperties();
                    foreach (var itemProp in properties)
                    {
                        if (itemProp is CLinkProperty)
                        {
                            CLinkProperty llink = itemProp as CLinkProperty;
                            IObject obj = llink.getValue();
                            if (removingObjects.Contains(obj))
                            {
                                // A newly added owner restarts the scan so earlier objects are
                                // re-checked against it.
                                if (llink.isRemoveOwnerWithLinkedObject)
                                {
                                    if (!removingObjects.Contains(iobj))
                                    {
                                        removingObjects.Add(iobj);
                                        iobj.getAllChilds(removingObjects);
                                        i = -1;
                                        break;
                                    }
                                }
                                else
                                {
                                    // Notifications are off while the link is cleared so this does
                                    // not count as a user edit.
                                    iobj.IsChangeNotificationEnabled = false;
                                    llink.setValue(null);
                                    iobj.IsChangeNotificationEnabled = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Разрывает иерархические связи.
        /// </summary>
        private void breakHierarchicalLinks(System.Collections.Generic.List<IObject> objects)
        {
            if (objects == null) return;

            for (int i = 0; i < objects.Count; i++)
            {
                var obj = objects[i];
                if (obj != null)
                {
                    obj.setParent(null);
                }
            }
        }

        /// <summary>
        /// Получает объект по идентификатору.
        /// </summary>
        public IObject getObjectById(string id)
        {
            // Linear search, first match by id.
            if (string.IsNullOrWhiteSpace(id)) return null;

            IObject result = null;
            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];
                    if (obj != null && obj.getId() == id)
                    {
                        result = obj;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Обновляет параметры объекта.
        /// </summary>
        private void updateObjectParameters(IObject obj)
        {
            if (obj == null) return;

            // Renaming runs with notifications off so setting the name raises no change event.
            obj.IsChangeNotificationEnabled = false;

            //обновление имени объекта.
            string name;
            if (obj.IsNameIndexEnabled)
            {
                name = getUniqueName(obj);
            }
            else
            {
                name = obj.getDefaultName();
            }
            obj.setName(name);

            obj.IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// Static, so shared by all models; duplicates are not filtered.
        /// </summary>
        private static List<string> _defaultObjectClassNames = new List<string>();
        /// <summary>
        /// Добавляет имя класса для объекта, у которого нужно составить имя по умолчанию.
        /// </summary>
        public static void addDefaultObjectClassName(string className)
        {
            if (string.IsNullOrWhiteSpace(className)) return;

            _defaultObjectClassNames.Add(className);
        }

        /// <summary>
        /// Получает имена классов для объектов, у которых нужно составить имя по умолчанию.
        /// </summary>
        public static string[] getDefaultObjectClassNames()
        {
            return _defaultObjectClassNames.ToArray();
        }

        /// <summary>
        /// Получает все объекты, имена классов которых определены в списке.
        /// </summary>
        public List<IObject> getObjectsByClassNames(List<string> classNames)
        {
            List<IObject> result = new List<IObject>();

            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];
                    if (obj != null)
                    {
                        // Compares the short type name without namespace.
                        if (classNames.Contains(obj.GetType().Name))
                        {
                            result.Add(obj);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Получает все объекты, которые могут быть преобразованы к типу.
        /// </summary>
        public List<T> getObjectsCast<T>()
        {
            List<T> result = new List<T>();

            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];
                    if (obj is T)
                    {
                        // The object cast avoids a compile error for an unconstrained T.
                        result.Add((T)(object)obj);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Получает первый объект, которые могут быть преобразованы к типу.
        /// </summary>
        public IObject getFirstObject<T>()
        {
            IObject result = null;
            
            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];
                    if (obj is T)
                    {
                        result = obj;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Получает все объекты.
        /// </summary>
        public List<IObject> getAllObjects()
        {
            List<IObject> result = new List<IObject>();

            lock (_objects)
            {
               // Returns a copy, so callers may iterate without holding the lock.
               result.AddRange(_objects);
            }

            return result;
        }

        /// <summary>
        /// Восстанавливает объекты, на которые указывают другие объекты по сохраненным идентификаторам.
        /// </summary>
        public void restorePointers()
        {
            lock (_objects)
            {
                // Cache is filled once so each restorePointers lookup is a dictionary hit, then
                // dropped so it cannot go stale.
                updateObjectIdCache();
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];
                    // A null entry stops the whole pass, leaving later objects unrestored and the
                    // cache uncleared.
                    if (obj == null) return;
                    obj.restorePointers(getObjectByIdCached);
                }
                clearObjectIdCache();
            }
        }

        /// <summary>
        /// Получает объект по идентификатору из кэша.
        /// </summary>
        public IObject getObjectByIdCached(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return null;

            IObject result = null;
            lock (_objects) lock (_objectIdCache)
            {
                if (_objectIdCache.ContainsKey(id))
                {
                    // Cache misses fall back to a linear search and store found results; missing
                    // ids are not cached.
                    return _objectIdCache[id];
                }

                //если нет в кэше - пытаемся получить по идентификатору.
                result = getObjectById(id);
                if (result != null)
                {
                    _objectIdCache.Add(id, result);
                }
            }

            return result;
        }

        /// <summary>
        /// Очищает кэш идентификаторов объектов.
        /// </summary>
        public void clearObjectIdCache()
        {
            _objectIdCache.Clear();
        }

        /// <summary>
        /// Обновляет кэш идентификаторов.
        /// </summary>
        public void updateObjectIdCache()
        {
            // On duplicate ids the first object in list order wins.
            _objectIdCache.Clear();
            for (int i = 0; i < _objects.Count; i++)
            {
                var obj = _objects[i];
                string id = obj.getId();
                if (!_objectIdCache.ContainsKey(id))
                {
                    _objectIdCache.Add(id, obj);
                }
            }
        }

        /// <summary>
        /// Удаляет идентификатор из кэша идентификаторов объектов.
        /// </summary>
        private void removeObjectFromIdCache(string id)
        {
            lock (_objectIdCache)
            {
                if (_objectIdCache.ContainsKey(id))
                {
                    _objectIdCache.Remove(id);
                }
            }
        }

        /// <summary>
        /// Создает уникальное имя для объекта. Если имя не задано, используется имя по умолчанию из метода getDefaultName.
        /// </summary>
        public string getUniqueName(IObject obj,
            string name = "",
            string nameIndexFormat = "_{0:00}",
            bool is_name_indexed = false)
        {
            // Indexing starts at 1; with default format the first name is "Name_01", then
            // "Name_02".
            int id = 1; //индекс уникальности.

            string result;

            string clsName = obj.getDefaultName();
            if (string.IsNullOrWhiteSpace(name))
            {
                // Without a name or default name, an empty string is returned.
                if (string.IsNullOrWhiteSpace(clsName)) return string.Empty;
                name = clsName;
                result = name + string.Format(nameIndexFormat, id);
            }
            else if (is_name_indexed)
            {
                result = name + string.Format(nameIndexFormat, id);
            }
            else
            {
                // An explicit, non-indexed name is tried as is; on a clash the suffix starts at
                // "_02".
                result = name;
            }

            IObject res;
            //перебор всех элементов.
            do
            {
                res = getObjectByName(result);
                if (res != null)
                {
                    id++;
                    result = name + string.Format(nameIndexFormat, id);
                }
            }
            while (res != null);

            return result;
        }

        /// <summary>
        /// Получает объект по имени.
        /// </summary>
        public IObject getObjectByName(string name)
        {
            IObject result = null;

            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject item = _objects[i];
                    // Null entries are not checked here and would throw.
                    if (item.getName() == name)
                    {
                        result = item;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Ищет и приводит объект к указанному типу по имени.
        /// Если такого объекта не найдено или объект не преобразуется к такому типу, тогда возвращает null.
        /// </summary>
        public T getObjectByNameCast<T>(string name)
        {
            T result = default(T);

            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];
                    if (obj is T && obj.getName() == name)
                    {
                        result = (T)(object)obj;
                        break;
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// Выполняет все операции после загрузки объектов со сцены.
        /// </summary>
        public void executeAfterLoad()
        {
            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    var obj = _objects[i];
                    if (obj != null)
                    {
                        obj.afterLoad();
                    }
                }
            }
        }

        /// <summary>
        /// Задает признак изменения модели.
        /// </summary>
        private void setModelChanged(bool isChanged)
        {
            // The changed flag is shared through the parameter bus under the key "IsModelChanged".
            ParameterBus.setParameter("IsModelChanged", isChanged);
        }

        /// <summary>
        /// Ищет и получает объект по условию.
        /// </summary>
        public IObject getObjectPredicate(Func<IObject, bool> predicate)
        {
            IObject result = null;
            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    if (predicate(_objects[i]))
                    {
                        result = _objects[i];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Возвращает свободный номер.
        /// </summary>
        public int getFreeNumericID(IObject obj)
        {
            // Null gives 0, which is not a valid id from this method since it always returns at
            // least 1.
            if (obj == null) return 0;

            Type objType = obj.GetType();
            int maxID = 0;
            // ищем максимальный номер для данного класса.
            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject curObj = _objects[i];
                    // Exact runtime type match; subclasses are counted separately.
                    if (curObj.GetType() != objType) continue;
                    int objID = curObj.NumericID;
                    if (objID > maxID)
                        maxID = objID;
                }
            }

            // Выдаем номер на 1 больше максимального.
            maxID++;
            return maxID;
        }

        private List<IObject> _objects = new List<IObject>();
        private Dictionary<string, IObject> _objectIdCache = new Dictionary<string, IObject>();

        /// <summary>
        /// Курсор, который показывает текущий объект.
        /// </summary>
        private ICursor _cursor = new CCursor();

        /// <summary>
        /// Таблица по типам с максимальными номерами. Формат: "полное название типа"-"номер".
        /// </summary>
        private Dictionary<string, int> _maxNumericIDTable = new Dictionary<string, int>();

        /// <summary>
        /// Курсор, который показывает текущий объект.
        /// </summary>
        public ICursor Cursor 
        {
            get { return _cursor; }
            set { _cursor = value; }
         }

    }
}
