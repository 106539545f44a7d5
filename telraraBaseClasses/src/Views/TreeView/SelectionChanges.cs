using System.Collections.Generic;
using System.Linq;

namespace telrara.Views.TreeView
{
    /// <summary>
    /// The items whose selection state differs between an old and a new selection.
    /// </summary>
    class SelectionChanges<T>
    {
        public List<T> ChangedItems { get; private set; }

        public static SelectionChanges<T> FromOldNewSelection(List<T> oldSelection, List<T> newSelection)
        {
            return new SelectionChanges<T>() { ChangedItems = oldSelection.Except(newSelection).Concat(newSelection.Except(oldSelection)).ToList() };
        }
    }
}
