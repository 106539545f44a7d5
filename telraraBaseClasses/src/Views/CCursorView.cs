/*
 * Base for views whose controls are shown or hidden depending on the object under the model
 * cursor. A subclass registers accepted class names after initialize. On each cursor change the
 * current object's runtime class name is matched against that list, and the result goes to
 * setControlsVisible, which subclasses override to act on their own controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using telrara.Objects;
using telrara.Model;
using telrara.Buses;
using telrara.Executors;

namespace telrara.Views
{
    public abstract class CCursorView : CView
    {
        /// <summary>
        /// Short runtime type names (GetType().Name, without namespace) that make the controls
        /// visible. The list is created in initialize, so addSetVisibleClassName works only after
        /// that has run.
        /// </summary>
        protected List<string> _viewVisibleFileNames;
        ////////////////////////////////////////////
        public override void initialize()
        {
            base.initialize();
            _viewVisibleFileNames = new List<string>();
        }
        ////////////////////////////////////////////
        public virtual void onCursorChanged()
        {
            // With no names registered, visibility is left untouched rather than hidden.
            if (_viewVisibleFileNames.Count == 0)
            {
                return;
            }

            IObject obj = getCurrentObject();
            if (obj == null)
            {
                setControlsVisible(false);
                return;
            }

            // A match here also needs the subclass's additionalVisibleCheck; a group object whose
            // own class is registered is decided here, not by its members.
            if (_viewVisibleFileNames.Contains(obj.GetType().Name) && additionalVisibleCheck(obj))
            {
                setControlsVisible(true);
                return;
            }

            // A group is visible only if it is non-empty and every member's type name is
            // registered; additionalVisibleCheck is not applied to members. Example: names
            // {CWall}; a group of two CWall is shown, while a group of CWall and CDoor, or an
            // empty group, is hidden.
            if (obj is CGroupObject)
            {
                IObject[] objects = (obj as CGroupObject).getObjects();
                bool isVisible = objects.Length > 0;
                for (int i = 0; i < objects.Length; ++i)
                {
                    IObject currentObject = objects[i];
                    if (!_viewVisibleFileNames.Contains(currentObject.GetType().Name))
                        isVisible = false;
                }
                setControlsVisible(isVisible);
                return;
            }
            setControlsVisible(false);
        }
        ////////////////////////////////////////////
        protected virtual bool additionalVisibleCheck(IObject obj)
        {
            return true;
        }
        ////////////////////////////////////////////
        protected virtual void setControlsVisible(bool isVisible)
        {
        }
        ////////////////////////////////////////////
        protected void addSetVisibleClassName(string className)
        {
            _viewVisibleFileNames.Add(className);
        }
        ////////////////////////////////////////////
    }
}
