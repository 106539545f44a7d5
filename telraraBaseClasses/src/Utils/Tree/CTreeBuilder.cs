/*
 * Builds a forest of CTreeItem nodes from a flat object list and returns its roots. Hidden
 * objects, and what getAllChilds gathers for them, are first removed from the caller's list
 * itself. Each remaining visible object is then wrapped in an item keyed by the object. Each item
 * is attached under its parent's item, or becomes a root when its parent is null or not among the
 * wrapped objects.
 */
using System.Collections.Generic;
using telrara.Objects;

namespace telrara.Utils.Tree
{
    public class CTreeBuilder
    {
        public List<CTreeItem> createTree(List<IObject> objects)
        {
            var result = new List<CTreeItem>();

            if (objects == null || objects.Count == 0)
                return result;

            var dictionary = new Dictionary<IObject, CTreeItem>();

            var invisibleObjects = new List<IObject>();

            for (var i = 0; i < objects.Count; i++)
            {
                var currentItem = objects[i];

                if (currentItem == null)
                    continue;

                if (currentItem.isVisible())
                    continue;

                invisibleObjects.Add(currentItem);
                // The same list is passed in so the object's children can be collected into it and
                // removed together with it.
                currentItem.getAllChilds(invisibleObjects);
            }

            // This changes the list the caller passed in, and List.Remove drops only the first
            // match of each entry.
            foreach (var invisibleObject in invisibleObjects)
                objects.Remove(invisibleObject);

            for (var i = 0; i < objects.Count; i++)
            {
                var currentItem = objects[i];

                if (currentItem == null)
                    continue;

                if (!currentItem.isVisible())
                    continue;

                var cTreeItem = new CTreeItem(currentItem.getName(), currentItem);
                // Add throws ArgumentException if the same object appears twice in the list.
                dictionary.Add(currentItem, cTreeItem);
            }

            for (var i = 0; i < objects.Count; i++)
            {
                var currentItem = objects[i];

                if (currentItem == null)
                    continue;

                if (!currentItem.isVisible())
                    continue;

                var cTreeItem = dictionary[currentItem];

                if (cTreeItem == null)
                    continue;

                var parentItem = currentItem.getParent();

                // Here A without a parent becomes a root, and its child B goes under A's item; a
                // parent that was removed as hidden also leaves its child as a root.
                if (parentItem == null || !dictionary.ContainsKey(parentItem))
                {
                    result.Add(cTreeItem);
                    continue;
                }

                var parentCTreeItem = dictionary[parentItem];

                parentCTreeItem?.addItem(cTreeItem);
            }

            return result;
        }

    }
}
