/*
 * Holds a reaction record under an IFDSSurfaceManager, with a ReacID, an FYI text, a fire load
 * area and a heat of combustion. Three of the setters pass a name and a value to setPropertyValue
 * and then assign the field themselves. HEAT_OF_COMBUSTION instead uses the by-reference form.
 * initialize binds all four fields by name for editing. cloneSelf copies the fields into a new
 * instance while its notification is off.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
	public class rskFDSReac : CObject, IFDSReac
	{
        #region Variables
        /// <summary>
        /// Both strings start empty rather than null.
        /// </summary>
        protected string
            _reacID = "",
            _fyi = "";
        /// <summary>
        /// FireLoadArea and HEAT_OF_COMBUSTION start as NaN, which stays distinct from any assigned
        /// number, 0 included.
        /// </summary>
        protected double
            _FireLoadArea = double.NaN;
        private double _HEAT_OF_COMBUSTION = double.NaN;
        #endregion

        #region PROPERTIES
        public string FDSObjectId
        {
            get => _name;
            set => setPropertyValue("Name", value);
        }

        public string ReacID
        {
            get => _reacID;
            // Unlike HEAT_OF_COMBUSTION, this setter does not hand the field to setPropertyValue
            // by reference; it passes the name and value, then stores the value in _reacID itself.
            set
            {
                setPropertyValue(nameof(ReacID), value);
                _reacID = value;
            }
        }
        public string FYI
        {
            get => _fyi;
            set
            {
                setPropertyValue(nameof(FYI), value);
                _fyi = value;
            }
        }
        public double FireLoadArea
        {
            get => _FireLoadArea;
            set
            {
                setPropertyValue(nameof(FireLoadArea), value);
                _FireLoadArea = value;
            }
        }

        public double HEAT_OF_COMBUSTION
        {
            get => _HEAT_OF_COMBUSTION;
            set => setPropertyValue(ref _HEAT_OF_COMBUSTION, value, nameof(HEAT_OF_COMBUSTION));
        }
        #endregion

        #region Overrides
        public override void initialize()
        {
            base.initialize();

            // Inside this method the locals ReacID, FireLoadArea and HEAT_OF_COMBUSTION hide the
            // class properties of the same names. ReacID is reused to build the FYI property, but
            // each addProperty call still registers its own object.
            CStringProperty ReacID = new CStringProperty("ReacID", this, "_reacID");
            ReacID.DisplayName = "ReacID";
            ReacID.Category = "01_Values";
            ReacID.IsVisible = true;
            addProperty(ReacID);

            ReacID = new CStringProperty("FYI", this, "_fyi");
            ReacID.DisplayName = "FYI";
            ReacID.Category = "01_Values";
            ReacID.IsVisible = true;
            addProperty(ReacID);

            CDoubleProperty FireLoadArea = new CDoubleProperty("FireLoadArea", this, "_FireLoadArea");
            FireLoadArea.DisplayName = "FireLoadArea";
            FireLoadArea.Category = "01_Values";
            FireLoadArea.IsVisible = true;
            addProperty(FireLoadArea);

            CDoubleProperty HEAT_OF_COMBUSTION = new CDoubleProperty("HEAT_OF_COMBUSTION", this, "_HEAT_OF_COMBUSTION");
            HEAT_OF_COMBUSTION.DisplayName = "HEAT_OF_COMBUSTION";
            HEAT_OF_COMBUSTION.Category = "01_Values";
            HEAT_OF_COMBUSTION.IsVisible = true;
            addProperty(HEAT_OF_COMBUSTION);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("FDSReac");
        }
        #endregion

        #region Overrides

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IFDSSurfaceManager>();
        }

        /// <summary>
        /// Reads the fields directly and writes them through the clone's setters while the clone's
        /// change notification is switched off, then restores it.
        /// </summary>
        public override object cloneSelf()
        {
            IFDSReac clone = base.cloneSelf() as IFDSReac;

            clone.IsChangeNotificationEnabled = false;
            clone.setName(_name);

            clone.ReacID = _reacID;
            clone.FYI = _fyi;
            clone.FireLoadArea = _FireLoadArea;
            clone.HEAT_OF_COMBUSTION = _HEAT_OF_COMBUSTION;

            clone.IsChangeNotificationEnabled = true;

            return clone;
        }
        #endregion
	}
}
