/*
 * Tool that, when selected, creates one scene object per registered class name, in registration
 * order, by sending a CREATE_OBJECT query for each. Each new object becomes the starting point for
 * the next object's parent lookup, so a list such as A, B builds a chain where B's parent is
 * resolved relative to A. Once the loop ends, views are refreshed and the cursor moves to the
 * first object created.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Executors;
using telrara.Objects;
using System.Collections.Generic;
using System.Linq;

namespace telrara.Instruments
{
    public abstract class CCreateObjectInstrument : CPushButtonInstrument
    {
        private List<string> _classNames;

        public override void initialize()
        {
            base.initialize();
            // The list is created after the base initialization, so a subclass that calls
            // addClassName in its own initialize override must call it after base.initialize().
            _classNames = new List<string>();
        }

        /// <summary>
        /// Добавляет имя класса.
        /// </summary>
        protected void addClassName(string className)
        {
            _classNames.Add(className);
        }

        /// <summary>
        /// Ищет объект-родитель.
        /// </summary>
        protected virtual IObject findParent()
        {
            return null;
        }

        /// <summary>
        /// Функция обрабатывает действия инструментов.
        /// </summary>
        public override void select()
        {
            base.select();

            IObject first = null;
            IObject current = getCurrentObject();

            List<IObject> createdObjects = new List<IObject>();
            //создаем все объекты, перечисленные в list.
            foreach (var item in _classNames)
            {
                //получаем объект.
                CQuery q = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", item);
                MessageBus.sendQuery(q);
                IObject obj = q.getParameter<IObject>("Object");
                if (obj != null)
                {
                    //определяем родителя.
                    IObject castobj = obj.castToParent(current);
                    // The new object chooses its parent from the current object; if that yields
                    // null, findParent is asked, and its default also returns null, leaving the
                    // object without a parent.
                    if (castobj == null)
                    {
                        castobj = findParent();
                    }
                    obj.setParent(castobj);

                    //установка текущего объекта.
                    current = obj;

                    if (first == null)
                    {
                        first = obj;
                    }

                    afterObjectCreate(obj);

                    createdObjects.Add(obj);
                }
            }

            AfterAllObjectsCreated(createdObjects);
        }

        /// <summary>
        /// Операции после создания объекта.
        /// </summary>
        protected virtual void afterObjectCreate(IObject obj)
        {

        }

        /// <summary>
        /// Операции после создания всех объектов, определенных в списке.
        /// </summary>
        /// <param name="objects">Созданные объекты.</param>
        protected virtual void AfterAllObjectsCreated(List<IObject> objects)
        {
            // Nothing happens when no object was created, for example when every query returned
            // null.
            if (objects != null && objects.Count > 0)
            {
                MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);

                setCurrentObject(objects.First());
            }
        }
    }
}
