/*
 * A PF room placed under an IPFObjectsManager. It adds hidden FloorIndex, FloorName and Area
 * properties to what rskPFObject provides. cloneSelf copies the room's evacuation figures and area
 * onto the clone with change notifications switched off.
 */
using System;

using telrara.Buses;
using telrara.Data;
using telrara.Objects;

namespace rsk.Objects
{
	public class rskPFRoom : rskPFObject, IPFRoom
    {
        #region Fields

        /// <summary>
        /// NaN until a value is assigned through Area.
        /// </summary>
        private double _Area = Double.NaN;

        #endregion

        #region Init

        public override void initialize()
        {
            base.initialize();

            IProperty p = getProperty("Name");
            if (p != null)
                p.WidthEditField = -1;

            addProperty (new CIntProperty ("FloorIndex", this, "_floorIndex")
            {
                DisplayName = "FloorIndex",
                IsVisible = false
            });

            addProperty (new CStringProperty ("FloorName", this, "_floorName")
            {
                DisplayName = "Floor",
                IsVisible = false
            });

            addProperty (new CDoubleProperty ("Area", this, "_Area")
            {
                DisplayName = "Squarem2",
                IsVisible = false
            });
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override String getDefaultName()
        {
            return LocalizerBus.getL("PFRoom");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            IPFObjectsManager parent = obj.getObjectCast<IPFObjectsManager>();
            if (parent != null)
                return parent;

            return null;
        }

        /// <summary>
        /// Runs base.cloneSelf first, then copies the values field by field. PFName receives this
        /// object's _name. Notifications stay off during the copy, so the setters raise no change
        /// events until they are switched back on.
        /// </summary>
        public override object cloneSelf()
        {
            IPFRoom obj = base.cloneSelf() as IPFRoom;

            obj.IsChangeNotificationEnabled = false;

            obj.PFName = _name;
            obj.FirstPeopleTime = _firstPeopleTime;
            obj.LastPeopleTime = _lastPeopleTime;
            obj.MeanFlowRate = _meanFlowRate;
            obj.TotalPeopleCount = _totalPeopleCount;
            obj.EvacuationTime = _evacuationTime;
            obj.StartEvacuationTime = _startEvacuationTime;
            obj.Area = _Area;

            obj.IsChangeNotificationEnabled = true;

            return obj;
        }

        #endregion

        #region Properties

        public double Area
        {
            get => _Area; 
            // The field is also written directly after setPropertyValue, so the getter returns the
            // new value right away.
            set
            {
                setPropertyValue("Area", value);
                _Area = value;
            }
        }

        #endregion
    }
}
