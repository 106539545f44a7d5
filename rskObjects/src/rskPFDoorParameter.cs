/*
 * Describes a door for the people-flow model: a creatable object under an IPFObjectsManager that
 * holds a position, a width, two linked room names and two linked objects. Initialization
 * registers hidden X, Y and Z properties bound by field name to _x, _y and _z, so the property
 * system and the public setters work on the same fields. The door is never an exit and has NaN as
 * its exit jam time. It charts under "PeopleCountDoors" with the fixed quantity
 * "PEOPLE_COUNT_DOORS".
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {
    public class rskPFDoorParameter : rskPFObject, IPFDoor {
        #region override

        public override void initialize() {
            base.initialize();

            // The Name property comes from base.initialize(); when it is present, its edit field
            // width is set to -1.
            IProperty namep = getProperty("Name");
            if (namep != null) {
                namep.WidthEditField = -1;
            }

            {
                // The third argument names the backing field _x, so that string and the field name
                // must be kept in step; Y and Z follow the same pattern.
                CDoubleProperty p = new CDoubleProperty("X", this, "_x");
                p.Category = "02_Position";
                p.DisplayName = "X";
                p.IsVisible = false;
                addProperty(p);
            }

            {
                CDoubleProperty p = new CDoubleProperty("Y", this, "_y");
                p.Category = "02_Position";
                p.DisplayName = "Y";
                p.IsVisible = false;
                addProperty(p);
            }

            {
                CDoubleProperty p = new CDoubleProperty("Z", this, "_z");
                p.Category = "02_Position";
                p.DisplayName = "Z";
                p.IsVisible = false;
                addProperty(p);
            }
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("PFDoor");
        }

        public override IObject castToParent(IObject obj) {
            if (obj == null) {
                return null;
            }

            return obj.getObject<IPFObjectsManager>();
        }

        #endregion override

        #region property

        public string LinkedRoomName1 { get; set; }

        public string LinkedRoomName2 { get; set; }

        private IPFObject _LinkedObject1 = null;

        public IPFObject LinkedObject1 {
            get { return _LinkedObject1; }
            // The ref overload receives the field itself. X, Y and Z instead assign their field
            // first and then report the value by name.
            set { setPropertyValue(ref _LinkedObject1, value, nameof(LinkedObject1)); }
        }

        private IPFObject _LinkedObject2 = null;

        public IPFObject LinkedObject2 {
            get { return _LinkedObject2; }
            set { setPropertyValue(ref _LinkedObject2, value, nameof(LinkedObject2)); }
        }

        protected double _x;
        protected double _y;
        protected double _z;

        public double X {
            get { return _x; }
            set {
                // The field is written before setPropertyValue is called, so the stored value is
                // already current when the change is reported.
                _x = value;
                setPropertyValue(nameof(X), value);
            }
        }

        public double Y {
            get { return _y; }
            set {
                _y = value;
                setPropertyValue(nameof(Y), value);
            }
        }

        public double Z {
            get { return _z; }
            set {
                _z = value;
                setPropertyValue(nameof(Z), value);
            }
        }

        public double Width { get; set; }

        public bool IsExit { get { return false; } }

        public bool IsVirtual { get; set; }

        /// <summary>
        /// A door parameter has no exit results and charts only its people count.
        /// </summary>
        public double JamTimeExit { get; set; } = double.NaN;

        public string ChartName { get; set; } = "PeopleCountDoors";

        public string Quantity { get { return "PEOPLE_COUNT_DOORS"; } }

        #endregion property
    }
}
