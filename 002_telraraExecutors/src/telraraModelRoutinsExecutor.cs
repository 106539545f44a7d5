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

            addOperationCode(Query.CLEAR_MODEL);
            addOperationCode(Query.CREATE_DEFAULT_OBJECTS);
            addOperationCode(Query.SET_CURRENT_OBJECT);
            addOperationCode(Query.GET_CURRENT_OBJECT);
            addOperationCode(Query.RESTORE_POINTERS);
            addOperationCode(Query.EXECUTE_AFTER_LOAD_MODEL);
            addOperationCode(Query.SET_CURSOR_TO_DEFAULT_OBJECT);
        }

        public override bool isCreatable() { return true; }

        public override void execute(IQuery query)
        {
            if (query == null) return;

            switch ((Query)query.OperationCode)
            {
                case Query.CLEAR_MODEL:
                    clearModel(query);
                    break;
                case Query.CREATE_DEFAULT_OBJECTS:
                    createDefaultObjects(query);
                    break;
                case Query.SET_CURRENT_OBJECT:
                    setCurrentObject(query);
                    break;
                case Query.GET_CURRENT_OBJECT:
                    getCurrentObject(query);
                    break;
                case Query.RESTORE_POINTERS:
                    restorePointers(query);
                    break;
                case Query.EXECUTE_AFTER_LOAD_MODEL:
                    executeAfterLoad(query);
                    break;
                case Query.SET_CURSOR_TO_DEFAULT_OBJECT:
                    setCursorToDefaultObject(query);
                    break;
            }
        }

        private void clearModel(IQuery query)
        {
            _model.clear();
        }

        private void createDefaultObjects(IQuery query)
        {
            IObject prev = null;
            foreach (string classname in CModel.getDefaultObjectClassNames())
            {
                IQuery ro = new CQuery((int)Query.GET_NEW_OBJECT, "ClassName", classname);
                MessageBus.sendMessage((int)Message.GET_NEW_OBJECT, ro);
                IObject next = ro.getParameter<IObject>("Object");
                if(next != null)
                {
                    IObject parent = next.castToParent(prev);
                    next.setParent(parent);
                }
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
            IObject defaultObject = _model.getObjectPredicate(obj => obj.isDefaultSelectedObject());
            if(defaultObject != null)
            {
                ParameterBus.getParameter<Window>("MainWindow", null)?.Dispatcher.BeginInvoke(new Action<IObject>(setCursorToDefaultObject),defaultObject);
            }
        }

        private void setCursorToDefaultObject(IObject defaultObject)
        {
            _model.Cursor.Object = defaultObject;
        }
    }
}
