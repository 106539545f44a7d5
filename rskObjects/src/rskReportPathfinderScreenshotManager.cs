/*
 * Report image group that can be tied to a linked object and keeps an Order in the "Order"
 * property. When it gets a parent while Order is still -1, afterSetParent assigns one more than
 * the highest Order among the parent's ordered children, treating a maximum of -1 as 0. cloneSelf
 * copies the link, name and order with notification suspended. replaceClonePrototypeLinks
 * redirects the link to the clone of the originally linked object in the current scenario.
 */
using System;
using System.Linq;

using telrara.Buses;
using telrara.Executors;
using telrara.Objects;

using rsk.Helpers;
using telrara.Helpers;

namespace rsk.Objects
{
    public class rskReportPathfinderScreenshotManager : CObject, IReportPathfinderScreenshotManager
    {
		#region Fields

        /// <summary>
        /// -1 marks an unassigned order, which afterSetParent replaces on parenting.
        /// </summary>
        protected int _order = -1;
        private IObject _linkedObject;

        #endregion

		#region Object

        public override void initialize()
        {
            base.initialize();

            CLinkProperty linkedObjectProperty = new CLinkProperty("LinkedObject", this, "_linkedObject");
            linkedObjectProperty.Category = "02_LinkedObject";
            linkedObjectProperty.DisplayName = "LinkedObject";
            linkedObjectProperty.isRemoveOwnerWithLinkedObject = true;
            linkedObjectProperty.IsVisible = false;
            addProperty(linkedObjectProperty);

            CIntProperty orderProperty = new CIntProperty("Order", this, "_order");
            orderProperty.Category = "Order";
            orderProperty.DisplayName = "Order";
            orderProperty.IsVisible = false;
            addProperty(orderProperty);
        }

        public override void afterSetParent()
        {
            base.afterSetParent();

            // Reads through the property system, which is bound to _order.
            int maxValue = getPropertyValue<int>("Order");

            if (maxValue == -1 && _parent != null)
            {
                // Siblings with Order 0 and 3 give a maximum of 3, so this group becomes 4. A
                // maximum of -1 is lifted to 0, giving Order 1.
                maxValue = _parent.getChildsCast<IOrderedObject>().Max(x => x.Order);
                if (maxValue == -1)
                {
                    maxValue = 0;
                }
                Order = maxValue + 1;
            }
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Images");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IReportImageManager>();
        }

        public override object cloneSelf()
        {
            IReportPathfinderScreenshotManager toReturn = base.cloneSelf() as IReportPathfinderScreenshotManager;
            toReturn.IsChangeNotificationEnabled = false;

            toReturn.LinkedObject = _linkedObject;
            toReturn.setName(_name);
            // Because _order is copied, a clone of an already ordered group keeps its number,
            // since afterSetParent only renumbers when Order is -1.
            toReturn.Order = _order;

            toReturn.IsChangeNotificationEnabled = true;
            return toReturn;
        }

        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();

            IScenario currentScenario = getObjectCast<IScenario>();
            if (currentScenario != null)
            {
                // Finds the scenario child whose ClonePrototypeObject is the current link target,
                // so the clone links to the clone rather than to the prototype's object.
                _linkedObject = currentScenario.getChildCast<IObject>(obj => obj.ClonePrototypeObject == _linkedObject);
            }
        }
        #endregion

		#region Properties

        public IObject LinkedObject
        {
            get { return _linkedObject; }
            set
            {
                setPropertyValue("LinkedObject", value);
                _linkedObject = value;
            }
        }

        public int Order
        {
            get { return _order; }
            set
            {
                // Goes through setPropertyValue with a reference to _order rather than assigning
                // the field separately as the LinkedObject setter does.
                setPropertyValue(ref _order, value, "Order");
            }
        }
        #endregion
    }
}
