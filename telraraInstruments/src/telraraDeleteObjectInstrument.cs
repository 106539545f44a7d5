/*
 * Offers a delete command for the current object. Selecting it stops if there is no object or the
 * user may not delete it. Otherwise it sends a delete query that asks for a confirmation dialog
 * and a cursor change, then clears the selection. castToParent decides which object counts for the
 * instrument: one that is deletable itself or whose children all are.
 */
namespace telrara.Instruments
{
    using System.Collections.Generic;
    using telrara.Buses;
    using telrara.Executors;
    using telrara.Info;
    using telrara.Objects;

    public class telraraDeleteObjectInstrument : CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("btnDeleteObject");

            setToolTip("Delete");
            setHotKeyToolTip("Delete");

            setCheckCursor(true);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();

            var currObject = getCurrentObject();

            if (currObject == null)
            {
                return;
            }

            // Check if current object can be deleted.
            if (!currObject.isCanBeDeletedByUser())
            {
                return;
            }

            // The query carries the object and two flags for its handler. The selection is cleared
            // only on this path, after the query has been sent.
            var query = new CQuery((int)QueryCode.DELETE_OBJECT);            
            query.setParameter("Object", currObject);
            query.setParameter("IsShowQueryDialog", true);
            query.setParameter("IsChangeCursorAfterDeleting", true);
            MessageBus.sendQuery(query);

            // Clear selection. Prevent actions on selected object and further deleting.
            MessageBus.sendMessage((int)(MessageCode.OBJECT_CLEAR_SELECTION));
        }

        /// <summary>
        /// Instrument should be checked.
        /// </summary>
        /// <param name="obj">Object.</param>
        protected override IObject castToParent(IObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            List<IObject> childs = obj.getChildsCast<IObject>();

            if (obj.isCanBeDeleted())
            {
                return obj;
            }
            else
            {
                // The count check matters because TrueForAll returns true on an empty list. For
                // example, an undeletable group with two deletable children is returned, while the
                // same group with no children yields null.
                if (childs.Count > 0)
                {
                    if (childs.TrueForAll(x => x.isCanBeDeleted()))
                    {
                        return obj;
                    }
                }
            }

            return null;
        }
    }
}
