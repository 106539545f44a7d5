/*
 * A container for PF objects that cannot be deleted. castToParent places it beneath an
 * IImportObjectsManager. After load it makes sure seven sub-managers exist as children: regions,
 * profiles, behaviors, nodes, floor screenshots, stairs and ramps. Any missing one is created by
 * class name through a CREATE_OBJECT query. It also holds a hidden list of occupant position
 * resource pairs, which are serialized only when the configuration allows.
 */
using telrara.Info;
using System;
using System.Collections.Generic;

using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskPFObjectsManager : CObject, IPFObjectsManager
    {
        /// <summary>
        /// String pairs shown through a hidden resource list property. cloneSelf gives each clone
        /// its own list.
        /// </summary>
        protected List<KeyValuePair<string, string>> _occupantPositionResources = new List<KeyValuePair<string, string>> ();

        public override void initialize()
        {
            base.initialize();
            setCanBeDeleted(false);
            
            IProperty p = getProperty("Name");
            if (p != null)
                p.WidthEditField = -1;

            addProperty (new CResourceListProperty ("OccupantPositionResources", this, "_occupantPositionResources")
            {
                Category = "01_Resources",
                DisplayName = "OccupantPositionResources",
                IsVisible = false
            });
        }

        public override object cloneSelf()
        {
            var res = (rskPFObjectsManager)base.cloneSelf();
            // A new list is built from the entries, so adding or removing items on the clone's
            // list leaves this list unchanged.
            res.setPropertyValue("OccupantPositionResources", new List<KeyValuePair<string, string>>(_occupantPositionResources));
            return res;
        }

        public override void afterLoad()
        {
            base.afterLoad();
            CreateManager<IPFRegionManager>("rskPFRegionManager");
            CreateManager<IPFProfileManager>("rskPFProfileManager");
            CreateManager<IPFBehaviorManager>("rskPFBehaviorManager");
            CreateManager<IPFNodeManager>("rskPFNodeManager");
            CreateManager<IPFFloorScreenshotManager>("rskPFFloorScreenshotManager");
            CreateManager<IPFStairManager>("rskPFStairManager");
            CreateManager<IPFRampManager>("rskPFRampManager");
        }

        /// <summary>
        /// Checks for an existing child of type T first, so repeated afterLoad calls create each
        /// manager at most once. Change notifications are off while setParent attaches the new
        /// object.
        /// </summary>
        private void CreateManager<T>(String class_name) where T : IObject
        {
            T regionManager = getChildCast<T>();
            if (regionManager == null)
            {
                CQuery q = new CQuery((int)QueryCode.CREATE_OBJECT, CQuery.CLASSNAME, class_name);
                MessageBus.sendQuery(q);

                regionManager = q.getParameter<T>(CQuery.OBJECT, default(T));
                regionManager.IsChangeNotificationEnabled = false;
                regionManager.setParent(this);
                regionManager.IsChangeNotificationEnabled = true;
            }
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override bool isPropertySerializable(IProperty property)
        {
            // Resource list properties are serialized only when IsSaveSlicesInProject is set,
            // which defaults to false. All other properties follow the base rule.
            if (property is CResourceListProperty)
                return ConfigBus.getParameter<bool>("IsSaveSlicesInProject", false); //сохранение разреза по уровню этажа в проект
            return base.isPropertySerializable(property);
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("PFObjects");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            IImportObjectsManager parent = obj.getObjectCast<IImportObjectsManager>();
            if (parent != null)
                return parent;

            return null;
        }
    }
}
