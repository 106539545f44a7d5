/*
 * Keeps a scenario's defaults for calculation points as editable properties: a linked room, a
 * visibility distance and whether that distance is automatic. The automatic flag locks the
 * distance field in two places, when the user toggles it and after loading. The public accessors
 * write through the named properties rather than the fields.
 */
using System.Collections.Generic;
using telrara.Buses;
using telrara.Info;
using telrara.Objects;
using rsk.Info;

namespace rsk.Objects
{
    /// <summary>
    /// The calculation points of a scenario, with the defaults the tree's context menu copies to
    /// them: the room (industrial method), the automatic or fixed visibility distance.
    /// IsPointsInColumns follows the scenario's setting; while IsLockUpdateAllViews is set a change
    /// of it does not refresh the views.
    /// </summary>
    public class rskPointManager : CObject, IPointManager
    {
        /// <summary>
        /// By default the distance is automatic and set to 20, shown in metres.
        /// </summary>
        private bool _auto_maxVisibilityDistance = true;
        private double _maxVisibilityDistance = 20;
        private IObject _linkedRoom;
        private bool _isPointsInColumns;

        public override void initialize()
        {
            base.initialize();
            // The manager cannot be deleted from its scenario.
            setCanBeDeleted(false);

            CComboBoxLinkProperty roomProperty = new CComboBoxLinkProperty("RoomName", this, "_linkedRoom")
            {
                Category = "01_LinkToObjects",
                DisplayName = "RoomName",
                WidthEditField = 200
            };
            // The room list comes from rskCalculationPoint.getRoomsItems for this manager.
            roomProperty.setGetItemsFunctions(() => rskCalculationPoint.getRoomsItems(this));
            addProperty(roomProperty);

            CBoolProperty autoProperty = new CBoolProperty("AutoMaxVisibilityDistance", this, "_auto_maxVisibilityDistance")
            {
                Category = "03_VELBELIA",
                DisplayName = "AutoMaxVisibilityDistance",
                ToolTip = LocalizerBus.getL("AutoMaxVisibilityDistanceHint")
            };
            // After the user toggles the flag, the distance turns read-only exactly when the flag
            // is on. The property view is then refreshed so the new lock shows.
            autoProperty.setOnChangedByUser(x =>
            {
                setPropertyReadOnly("MaxVisibilityDistance", _auto_maxVisibilityDistance);
                MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
            });
            addProperty(autoProperty);

            CDoubleProperty distanceProperty = new CDoubleProperty("MaxVisibilityDistance", this, "_maxVisibilityDistance")
            {
                Category = "03_VELBELIA",
                DisplayName = "VisibilityDistance",
                Format = "{0:0.##}",
                MeasureUnit = LocalizerBus.getL("MeasureUnitMeter"),
                IsReadOnly = _auto_maxVisibilityDistance
            };
            addProperty(distanceProperty);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Points");
        }

        public override IObject castToParent(IObject obj)
        {
            // The parent is the scenario reached from the given object. A null object gives null.
            return obj == null ? null : obj.getObject<IScenario>();
        }

        public override void afterLoad()
        {
            base.afterLoad();
            setPropertyReadOnly("MaxVisibilityDistance", _auto_maxVisibilityDistance);
        }

        /// <summary>
        /// As for the points: the room only under the industrial method.
        /// </summary>
        public void setPropertiesVisibleByMethodic(CalculationMethodic methodic)
        {
            setPropertyVisible("RoomName", methodic == CalculationMethodic.IndustrialBuildings);
        }

        public int Order { get; set; } = 3;

        public bool AutoMaxVisibilityDistance
        {
            get { return _auto_maxVisibilityDistance; }
            // Writing by property name routes the change through the registered property, which
            // stores it in the linked field.
            set { setPropertyValue("AutoMaxVisibilityDistance", value); }
        }

        public double MaxVisibilityDistance
        {
            get { return _maxVisibilityDistance; }
            set { setPropertyValue("MaxVisibilityDistance", value); }
        }

        public IRoom LinkedRoom
        {
            // This is null when the linked object is missing or is not an IRoom.
            get { return _linkedRoom as IRoom; }
            set { setPropertyValue("RoomName", value); }
        }

        public bool IsLockUpdateAllViews { get; set; }

        public bool IsPointsInColumns
        {
            get { return _isPointsInColumns; }
            set
            {
                // The field is set before the message, so views redraw with the new value.
                _isPointsInColumns = value;
                if (!IsLockUpdateAllViews)
                    MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
            }
        }
    }
}
