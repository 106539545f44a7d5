/*
 * Works out which items change selection state after a click, from the old selection, the clicked
 * item, and the Ctrl and Shift keys read at the moment of the call. CTreeView toggles each
 * returned item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace telrara.Views.TreeView
{
    class MultiSelector<T>
    {
        public SelectionChanges<T> GetSelectionChanges(List<T> oldSelection, T currentNode)
        {
            List<T> newSelection = new List<T>();
            if (!ShiftPressed)
                LastSelectedNode = currentNode;

            // Without modifiers, the new selection is only the clicked item. With Ctrl, the
            // clicked item is toggled in a copy of the old selection, so Ctrl-clicking a selected
            // item removes it.
            if (!CtrlPressed && !ShiftPressed)
            {
                newSelection.Add(currentNode);
            }
            else
            {
                if (CtrlPressed)
                {
                    newSelection.AddRange(oldSelection);
                    if (newSelection.Contains(currentNode))
                        newSelection.Remove(currentNode);
                    else
                        newSelection.Add(currentNode);

                }
            }

            return SelectionChanges<T>.FromOldNewSelection(oldSelection, newSelection);
        }

        private bool ShiftPressed
        {
            get
            {
                return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            }
        }

        private bool CtrlPressed
        {
            get
            {
                return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            }
        }

        private T LastSelectedNode
        {
            get;
            set;
        }
    }
}
