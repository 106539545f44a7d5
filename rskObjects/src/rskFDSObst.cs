/*
 * Holds one obstruction record under an IFDSGeometryManager, with an ID, a SURF_ID reference, a
 * spread rate and six coordinate bounds. Each value lives in a field that is exposed two ways. A
 * typed property has a setter that hands the field to setPropertyValue by reference. initialize
 * also registers a property object bound to the field's name for editing under 01_Values.
 * cloneSelf copies every value into a new instance while that instance's change notification is
 * switched off.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskFDSObst : CObject, IFDSObst
	{
        /// <summary>
        /// Has no initializer, so ID reads null on a new object, whereas SURF_ID starts empty.
        /// </summary>
        private string _ID;
        /// <summary>
        /// All six bounds default to 0 and are copied one by one in cloneSelf.
        /// </summary>
        protected double _xmin, _xmax, _ymin, _ymax, _zmin, _zmax;
        /// <summary>
        /// Starts as NaN rather than 0, so a spread rate that was never assigned stays distinct
        /// from an assigned zero.
        /// </summary>
        private double _SPREAD_RATE = double.NaN;
        protected string _SURF_ID = string.Empty;

        #region PROPERTIES
        /// <summary>
        /// Aliases the inherited _name and reports its changes under Name, so setting FDSObjectId
        /// renames the object.
        /// </summary>
        public string FDSObjectId
        {
            get => _name;
            set => setPropertyValue(ref _name, value, "Name");
        }

        public string ID
        {
            get => _ID;
            set => setPropertyValue(ref _ID, value, nameof(ID));
        }

        public double SPREAD_RATE
        {
            get => _SPREAD_RATE; set => setPropertyValue(ref _SPREAD_RATE, value, nameof(SPREAD_RATE));
        }

        public double XMin
        {
            get => _xmin; set => setPropertyValue(ref _xmin, value, nameof(XMin));
        }

        public double XMax
        {
            get => _xmax; set => setPropertyValue(ref _xmax, value, nameof(XMax));
        }

        public double YMin
        {
            get => _ymin; set => setPropertyValue(ref _ymin, value, nameof(YMin));
        }

        public double YMax
        {
            get => _ymax; set => setPropertyValue(ref _ymax, value, nameof(YMax));
        }

        public double ZMin
        {
            get => _zmin; set => setPropertyValue(ref _zmin, value, nameof(ZMin));
        }

        public double ZMax
        {
            get => _zmax; set => setPropertyValue(ref _zmax, value, nameof(ZMax));
        }

        public string SURF_ID
        {
            get => _SURF_ID;
            set => setPropertyValue(ref _SURF_ID, value, nameof(SURF_ID));
        }
        #endregion


        #region Overrides
        public override void initialize()
        {
            base.initialize();

            // Each property object names its backing field by string, so these strings must follow
            // any rename of a field. All of them share the 01_Values category and keep the default
            // visibility.
            CStringProperty id = new CStringProperty("ID", this, "_ID");
            id.DisplayName = "ID";
            id.Category = "01_Values";
            addProperty(id);

            CDoubleProperty spreadRate = new CDoubleProperty("SPREAD_RATE", this, "_SPREAD_RATE");
            spreadRate.DisplayName = "SPREAD_RATE";
            spreadRate.Category = "01_Values";
            addProperty(spreadRate);

            CDoubleProperty xMin = new CDoubleProperty("XMin", this, "_xmin");
            xMin.DisplayName = "XMin";
            xMin.Category = "01_Values";
            addProperty(xMin);

            CDoubleProperty xMax = new CDoubleProperty("XMax", this, "_xmax");
            xMax.DisplayName = "XMax";
            xMax.Category = "01_Values";
            addProperty(xMax);

            CDoubleProperty yMin = new CDoubleProperty("YMin", this, "_ymin");
            yMin.DisplayName = "YMin";
            yMin.Category = "01_Values";
            addProperty(yMin);

            CDoubleProperty yMax = new CDoubleProperty("YMax", this, "_ymax");
            yMax.DisplayName = "YMax";
            yMax.Category = "01_Values";
            addProperty(yMax);

            CDoubleProperty zMin = new CDoubleProperty("ZMin", this, "_zmin");
            zMin.DisplayName = "ZMin";
            zMin.Category = "01_Values";
            addProperty(zMin);

            CDoubleProperty zMax = new CDoubleProperty("ZMax", this, "_zmax");
            zMax.DisplayName = "ZMax";
            zMax.Category = "01_Values";
            addProperty(zMax);

            CStringProperty surfId = new CStringProperty("SURF_ID", this, "_SURF_ID");
            surfId.DisplayName = "SURF_ID";
            surfId.Category = "01_Values";
            addProperty(surfId);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("CFDSObst");
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Null gives null; otherwise the parent is the IFDSGeometryManager that obj yields, the
        /// same parent type rskFDSVent uses.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IFDSGeometryManager>();
        }

        /// <summary>
        /// Notification on the clone is switched off so the nine setter calls below run while it is
        /// suspended. It is switched back on only after every value is in place.
        /// </summary>
        public override object cloneSelf()
        {
            IFDSObst clone = base.cloneSelf() as IFDSObst;

            clone.IsChangeNotificationEnabled = false;
            clone.setName(_name);

            // Values are read through this object's getters and written through the clone's
            // setters, which route through setPropertyValue.
            clone.XMin = XMin;
            clone.XMax = XMax;
            clone.YMin = YMin;
            clone.YMax = YMax;
            clone.ZMin = ZMin;
            clone.ZMax = ZMax;
            clone.SURF_ID = SURF_ID;

            clone.ID = ID;
            clone.SPREAD_RATE = SPREAD_RATE ;

            clone.IsChangeNotificationEnabled = true;

            return clone;
        }
        #endregion
    }
}
