/*
 * Holds a surface record under an IFDSBoundingSurfacesManager, with a MATL_ID reference and five
 * numeric values. Each value is backed by a field and exposed through a property whose setter
 * hands that field to setPropertyValue by reference. initialize registers each value as an
 * editable property under 01_Values, bound by field name. cloneSelf copies all six values into a
 * new instance while its notification is suspended.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
	public class rskFDSSurf : CObject, IFDSSurf
	{
        /// <summary>
        /// These four start at 0 while SPREAD_RATE starts at NaN, and cloneSelf copies either kind
        /// as it is.
        /// </summary>
        protected double _VOLUME_FLOW, _HRRPUA, _TMP_FRONT, _MLRPUA;
        private double _SPREAD_RATE = double.NaN;
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        protected string _MATL_ID = string.Empty;

        #region PROPERTIES
        /// <summary>
        /// Shares the inherited _name field and reports its changes under Name, so FDSObjectId and
        /// the object's name are one value.
        /// </summary>
        public string FDSObjectId
        {
            get => _name;
            set => setPropertyValue(ref _name, value, "Name");
        }

        public double SPREAD_RATE
        {
            get => _SPREAD_RATE;
            set => setPropertyValue(ref _SPREAD_RATE, value, nameof(SPREAD_RATE));
        }

        public double VOLUME_FLOW
        {
            get => _VOLUME_FLOW;
            set => setPropertyValue(ref _VOLUME_FLOW, value, nameof(VOLUME_FLOW));
        }

        public double HRRPUA
        {
            get => _HRRPUA;
            set => setPropertyValue(ref _HRRPUA, value, nameof(HRRPUA));
        }

        public double TMP_FRONT
        {
            get => _TMP_FRONT;
            set => setPropertyValue(ref _TMP_FRONT, value, nameof(TMP_FRONT));
        }

        public double MLRPUA
        {
            get => _MLRPUA;
            set => setPropertyValue(ref _MLRPUA, value, nameof(MLRPUA));
        }

        public string MATL_ID
        {
            get => _MATL_ID;
            set => setPropertyValue(ref _MATL_ID, value, nameof(MATL_ID));
        }
        #endregion

        #region Overrides
        public override void initialize()
        {
            base.initialize();

            CDoubleProperty spreadRate = new CDoubleProperty("SPREAD_RATE", this, "_SPREAD_RATE");
            spreadRate.DisplayName = "SPREAD_RATE";
            spreadRate.Category = "01_Values";
            addProperty(spreadRate);

            // The local volumeRate binds to _VOLUME_FLOW; the field-name string, not the variable
            // name, decides which field this property edits.
            CDoubleProperty volumeRate = new CDoubleProperty("VOLUME_FLOW", this, "_VOLUME_FLOW");
            volumeRate.DisplayName = "VOLUME_FLOW";
            volumeRate.Category = "01_Values";
            addProperty(volumeRate);

            CDoubleProperty hRRPUA = new CDoubleProperty("HRRPUA", this, "_HRRPUA");
            hRRPUA.DisplayName = "HRRPUA";
            hRRPUA.Category = "01_Values";
            addProperty(hRRPUA);

            CDoubleProperty tmp = new CDoubleProperty("TMP_FRONT", this, "_TMP_FRONT");
            tmp.DisplayName = "TMP_FRONT";
            tmp.Category = "01_Values";
            addProperty(tmp);

            CDoubleProperty mLRPUA = new CDoubleProperty("MLRPUA", this, "_MLRPUA");
            mLRPUA.DisplayName = "MLRPUA";
            mLRPUA.Category = "01_Values";
            addProperty(mLRPUA);

            CStringProperty matlId = new CStringProperty("MATL_ID", this, "_MATL_ID");
            matlId.DisplayName = "MATL_ID";
            matlId.Category = "01_Values";
            addProperty(matlId);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("CFDSSurf");
        }
        #endregion

        /// <summary>
        /// Null gives null; otherwise the parent is the IFDSBoundingSurfacesManager obtained from
        /// obj, whose own parent is the import manager.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IFDSBoundingSurfacesManager>();
        }

        /// <summary>
        /// With notification off, the name goes through setName and the six values go through the
        /// clone's setters. Notification is then restored before the clone is returned.
        /// </summary>
        public override object cloneSelf()
        {
            IFDSSurf clone = base.cloneSelf() as IFDSSurf;

            clone.IsChangeNotificationEnabled = false;
            clone.setName(_name);

            clone.SPREAD_RATE = SPREAD_RATE;
            clone.VOLUME_FLOW = VOLUME_FLOW;
            clone.HRRPUA = HRRPUA;
            clone.TMP_FRONT = TMP_FRONT;
            clone.MLRPUA = MLRPUA;
            clone.MATL_ID = MATL_ID;

            clone.IsChangeNotificationEnabled = true;

            return clone;
        }
    }
}
