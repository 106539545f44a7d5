/*
 * Links one people group to one room and holds that pairing's qnm value. It also holds
 * hours-per-day, days-per-year and hours-per-year values taken from configuration. The object sits
 * under an IPeopleGroup, cannot be deleted by the user, has a read-only name and takes its Order
 * from the linked room. When qnm changes, these values are copied onto the model's
 * IPeopleDistribution whose parent is the linked room and whose group is this object's group.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {
    public class rskRoomPeopleDistribution : CObject, IRoomPeopleDistribution, IOrderedObject {
        #region property

        /// <summary>
        /// The hidden LinkedRoom link property binds to this field by name. That property is
        /// flagged to remove this object along with the linked object.
        /// </summary>
        private IObject _linkedRoom;
        private double _hoursInYear;

        public override void initialize() {
            base.initialize();

            {
                CLinkProperty p = new CLinkProperty("LinkedRoom", this, "_linkedRoom");
                p.isRemoveOwnerWithLinkedObject = true;
                p.Category = "Room";
                p.DisplayName = "Room";
                p.IsVisible = false;
                addProperty(p);
            }

            {
                // A second, hidden property, named Qim, bound to the same _qnm field.
                // isPropertySerializable leaves it out, so the value is saved only through qnm.
                CDoubleProperty p = new CDoubleProperty("Qim", this, "_qnm");
                p.Category = "02_FirePossibility";
                p.DisplayName = "Qim";
                p.EditorType =
                    "rskViews, rsk.Views.Controls.PropertyEditor.PIndustryValuePropertyEditor";
                p.Format = "{0:0.###}";
                p.WidthEditField = 50;
                p.IsVisible = false;
                p.ToolTip = LocalizerBus.getL("qnmToolTip");
                addProperty(p);
            }

            {
                CDoubleProperty p = new CDoubleProperty(nameof(qnm), this, "_qnm");
                p.Category = "02_FirePossibility";
                p.DisplayName = "qnm";
                p.EditorType =
                    "rskViews, rsk.Views.Controls.PropertyEditor.PIndustryValuePropertyEditor";
                p.Format = "{0:0.###}";
                p.WidthEditField = 50;
                // on_qnmChange pushes the new value to the matching people distribution.
                p.setOnChange(on_qnmChange);
                p.ToolTip = LocalizerBus.getL("qnmToolTip");
                addProperty(p);
            }

            {
                CStringProperty p = getProperty("Name") as CStringProperty;

                if (p != null) {
                    p.IsReadOnly = true;
                }
            }

            {
                CDoubleProperty p = new CDoubleProperty("HoursInDay", this, "_hoursInDay");
                p.Category = "04_System";
                p.DisplayName = "HiD";
                p.IsVisible = false;
                addProperty(p);
            }

            {
                CDoubleProperty p = new CDoubleProperty("DaysInYear", this, "_daysInYear");
                p.Category = "04_System";
                p.DisplayName = "DiY";
                p.IsVisible = false;
                addProperty(p);
            }

            {
                CDoubleProperty p = new CDoubleProperty("HoursInYear", this, "_hoursInYear");
                p.Category = "04_System";
                p.DisplayName = "HiY";
                p.IsVisible = false;
                addProperty(p);
            }

            // Computed once here, after the field initializers have run. With the fallback values
            // 8 and 247 this gives 1976. Nothing in this class recomputes it when HoursInDay or
            // DaysInYear change later.
            _hoursInYear = _hoursInDay * _daysInYear;

            setCanBeDeletedByUser(false);
        }

        /// <summary>
        /// Dropping Qim keeps the shared _qnm field from being saved under two names; every other
        /// property follows the base rule.
        /// </summary>
        public override bool isPropertySerializable(IProperty property) {
            if (property.Name == "Qim") {
                return false;
            }

            return base.isPropertySerializable(property);
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("PeopleRoomDistribution");
        }

        public override IObject castToParent(IObject obj) {
            if (obj == null) {
                return null;
            }

            return obj.getObject<IPeopleGroup>();
        }

        /// <summary>
        /// Returns early without a model or a parent group. The search runs over the whole model
        /// and uses whatever getObjectPredicate returns. The three time values are then set by
        /// property name, and qnm through its setter.
        /// </summary>
        private void on_qnmChange(object args) {
            if (_model == null) {
                return;
            }

            IPeopleGroup pg = getObjectCast<IPeopleGroup>();

            if (pg == null) {
                return;
            }

            IPeopleDistribution pd = _model.getObjectPredicate(obj => obj is IPeopleDistribution
                                                                      && obj.getParent() == _linkedRoom
                                                                      && ((IPeopleDistribution)obj).PeopleGroup == pg) as
                IPeopleDistribution;

            if (pd != null) {
                pd.setPropertyValue("HoursInDay", _hoursInDay);
                pd.setPropertyValue("DaysInYear", _daysInYear);
                pd.setPropertyValue("HoursInYear", _hoursInYear);
                pd.qnm = _qnm;
            }
        }

        public IRoom LinkedRoom {
            get { return _linkedRoom as IRoom; }
            set {
                setPropertyValue(nameof(LinkedRoom), value);
                _linkedRoom = value;
            }
        }

        /// <summary>
        /// The default is the "IBProbability" configuration parameter, with 0.226 as the fallback;
        /// it is read when the object is constructed.
        /// </summary>
        private double _qnm = ConfigBus.getParameter("IBProbability", 0.226);

        public double qnm {
            get { return _qnm; }
            set {
                setPropertyValue(nameof(qnm), value);
                _qnm = value;
            }
        }

        private double _hoursInDay = ConfigBus.getParameter("IBHoursInDay", 8d);

        private double _daysInYear = ConfigBus.getParameter("IBDaysInYear", 247d);

        #endregion property

        public int Order {
            // Returns -1 without a linked room; otherwise it returns the room's Order, so
            // distributions order with their rooms. The setter ignores any value.
            get { return _linkedRoom != null ? ((IOrderedObject)_linkedRoom).Order : -1; }
            set { }
        }
    }
}
