/*
 * Serves queries that act on the shared model: clearing it, creating the default objects, getting
 * or setting the cursor's current object, and running the model's restorePointers and
 * executeAfterLoad steps. Most handlers make one call on _model. createDefaultObjects goes back
 * out through MessageBus, and setCursorToDefaultObject hands its work to the UI dispatcher.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Model;
using telrara.Objects;
using System;
using System.Windows;

namespace telrara.Executors
{
    public class telraraModelRoutinsExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();

            addOperationCode((int)QueryCode.CLEAR_MODEL);
            addOperationCode((int)QueryCode.CREATE_DEFAULT_OBJECTS);
            addOperationCode((int)QueryCode.SET_CURRENT_OBJECT);
            addOperationCode((int)QueryCode.GET_CURRENT_OBJECT);
            addOperationCode((int)QueryCode.RESTORE_POINTERS);
            addOperationCode((int)QueryCode.EXECUTE_AFTER_LOAD);
            addOperationCode((int)QueryCode.SET_CURSOR_TO_DEFAULT_OBJECT);
        }

        public override bool isCreatable() { return true; }

        public override void execute(IQuery query)
        {
            if (query == null) return;

            switch ((QueryCode)query.OperationCode)
            {
                case QueryCode.CLEAR_MODEL:
                    clearModel(query);
                    break;
                case QueryCode.CREATE_DEFAULT_OBJECTS:
                    createDefaultObjects(query);
                    break;
                case QueryCode.SET_CURRENT_OBJECT:
                    setCurrentObject(query);
                    break;
                case QueryCode.GET_CURRENT_OBJECT:
                    getCurrentObject(query);
                    break;
                case QueryCode.RESTORE_POINTERS:
                    restorePointers(query);
                    break;
                case QueryCode.EXECUTE_AFTER_LOAD:
                    executeAfterLoad(query);
                    break;
                case QueryCode.SET_CURSOR_TO_DEFAULT_OBJECT:
                    setCursorToDefaultObject(query);
                    break;
            }
        }

        private void clearModel(IQuery query)
        {
            _model.clear();
        }

        /// <summary>
        /// Creates one object per default class name, in the order CModel returns the names, by
        /// sending a CREATE_OBJECT query and reading "Object" from it right after sendMessage
        /// returns. Each new object is parented through castToParent to the one created just before
        /// it, so the defaults form a chain; the first object gets castToParent(null).
        /// </summary>
        private void createDefaultObjects(IQuery query)
        {
            IObject prev = null;
            foreach (string classname in CModel.getDefaultObjectClassNames())
            {
                IQuery ro = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", classname);
                MessageBus.sendMessage((int)MessageCode.QUERY, ro);
                IObject next = ro.getParameter<IObject>("Object");
                if(next != null)
                {
                    IObject parent = next.castToParent(prev);
                    next.setParent(parent);
                }
                // A failed creation sets prev to null, so the next object is handled like the
                // first.
                prev = next;
            }
        }

        private void setCurrentObject(IQuery query)
        {
            IObject obj = query.getParameter<IObject>("Object");
            _model.Cursor.Object = obj;
        }

        private void getCurrentObject(IQuery query)
        {
            IObject obj = _model.Cursor.Object;
            query.setParameter("Object", obj);
        }

        private void restorePointers(IQuery query)
        {
            _model.restorePointers();
        }

        private void executeAfterLoad(IQuery query)
        {
            _model.executeAfterLoad();
        }

        private void setCursorToDefaultObject(IQuery query)
        {
            // Looks for an object whose isDefaultSelectedObject is true; if there is none, nothing
            // changes.
            IObject defaultObject = _model.getObjectPredicate(obj => obj.isDefaultSelectedObject());
            if(defaultObject != null)
            {
                // BeginInvoke queues the cursor change on the main window's dispatcher and returns
                // at once, so the cursor is set later, on the UI thread. With no main window
                // registered, nothing is set.
                ParameterBus.getParameter<Window>("MainWindow", null)?.Dispatcher.BeginInvoke(new Action<IObject>(setCursorToDefaultObject),defaultObject);
            }
        }

        /// <summary>
        /// Overload used as the dispatcher callback above.
        /// </summary>
        private void setCursorToDefaultObject(IObject defaultObject)
        {
            _model.Cursor.Object = defaultObject;
        }
    }
}
