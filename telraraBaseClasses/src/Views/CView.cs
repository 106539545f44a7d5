/*
 * Common base for views loaded as modules. It keeps the names of the UI components the view wants
 * linked and gives access to the shared model's cursor. CViewController calls initialize, then
 * sets Model, then reads getComponentNames and passes each component it finds to linkWithControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using telrara.Objects;
using telrara.Model;
using telrara.Modules;

namespace telrara.Views
{
    public abstract class CView : IView, ITelraraModule
    {
        ////////////////////////////////////////////
        private List<string> _componentNames;
        protected IModel _model;
        ////////////////////////////////////////////
        public abstract bool isCreatable();
        public abstract void linkWithControl(object control);
        ////////////////////////////////////////////
        public virtual void initialize()
        {
            // Must run before addComponentName or getComponentNames, both of which use this list.
            _componentNames = new List<string>();
        }
        ////////////////////////////////////////////
        public virtual void update()
        {
        }
        ////////////////////////////////////////////
        public string[] getComponentNames()
        {
            return _componentNames.ToArray();
        }
        ////////////////////////////////////////////
        protected void addComponentName(string name)
        {
            // Duplicates are ignored, so each component is queried and linked once.
            if (_componentNames.Contains(name))
                return;
            _componentNames.Add(name);
        }
        ////////////////////////////////////////////////////
        protected void setCurrentObject(IObject currentObject)
        {
            // Moves the cursor shared by all views; without a model nothing happens.
            if (_model != null)
            {
                _model.Cursor.Object = currentObject;
            }
        }
        ////////////////////////////////////////////////////
        protected IObject getCurrentObject()
        {
            // _model is null until Model is set, including during initialize.
            if (_model == null) 
                return null;

            return _model.Cursor.Object;
        }
        ////////////////////////////////////////////
        public IModel Model 
        { 
            get { return _model; } 
            set { _model = value; } 
        }
        ////////////////////////////////////////////
    }
}
