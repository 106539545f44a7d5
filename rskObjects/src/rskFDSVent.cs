/*
 * Holds a vent record under an IFDSGeometryManager, with a SURF_ID reference, a spread rate, six
 * coordinate bounds and a three-part XYZ point. Each value is a field exposed by a property that
 * hands it to setPropertyValue by reference. initialize also registers each value as a property
 * object bound by field name. Only SURF_ID stays visible; the other ten registered properties are
 * hidden, so they are held and copied but not shown. cloneSelf copies all ten numbers and SURF_ID
 * into a new instance while its notification is off.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskFDSVent : CObject, IFDSVent
	{
        #region Variables
        /// <summary>
        /// Has no initializer, so SURF_ID reads null on a new vent, whereas rskFDSObst starts its
        /// SURF_ID empty.
        /// </summary>
        private string _SURF_ID;
        /// <summary>
        /// Starting at NaN keeps an unassigned spread rate apart from 0.
        /// </summary>
        private double _SPREAD_RATE = double.NaN;
        /// <summary>
        /// The bounds start at 0 while the XYZ coordinates below start at NaN. A new vent therefore
        /// has a zero-sized box at the origin and a point whose coordinates are all NaN.
        /// </summary>
        protected double _xmin, _xmax, _ymin, _ymax, _zmin, _zmax;
        protected double _XYZ_X = double.NaN,
                         _XYZ_Y = double.NaN,
                         _XYZ_Z = double.NaN;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Backed by the inherited _name and reported as Name, so setting it renames the vent.
        /// </summary>
        public string FDSObjectId
        {
            get => _name;
            set => setPropertyValue(ref _name, value, "Name");
        }

        public string SURF_ID
        {
            get => _SURF_ID;
            set => setPropertyValue(ref _SURF_ID, value, nameof(SURF_ID));
        }

        public double SPREAD_RATE
        {
            get => _SPREAD_RATE;
            set => setPropertyValue(ref _SPREAD_RATE, value, nameof(SPREAD_RATE));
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

        public double XYZ_X
        {
            get => _XYZ_X; set => setPropertyValue(ref _XYZ_X, value, nameof(XYZ_X));
        }

        public double XYZ_Y
        {
            get => _XYZ_Y; set => setPropertyValue(ref _XYZ_Y, value, nameof(XYZ_Y));
        }

        public double XYZ_Z
        {
            get => _XYZ_Z; set => setPropertyValue(ref _XYZ_Z, value, nameof(XYZ_Z));
        }

        #endregion

        #region Overrides
        public override void initialize()
        {
            base.initialize();

            // Left at its default visibility, which makes SURF_ID the one value of this class that
            // is not hidden below.
            CStringProperty surfId = new CStringProperty("SURF_ID", this, "_SURF_ID");
            surfId.DisplayName = "SURF_ID";
            surfId.Category = "01_Values";
            addProperty(surfId);

            // Hidden, like every property registered after it. The third argument must keep
            // matching the field's name, here _SPREAD_RATE.
            CDoubleProperty spreadRate = new CDoubleProperty("SPREAD_RATE", this, "_SPREAD_RATE");
            spreadRate.DisplayName = "SPREAD_RATE";
            spreadRate.Category = "01_Values";
            spreadRate.IsVisible = false;
            addProperty(spreadRate);

            CDoubleProperty xMin = new CDoubleProperty("XMin", this, "_xmin");
            xMin.DisplayName = "XMin";
            xMin.Category = "01_Values";
            xMin.IsVisible = false;
            addProperty(xMin);

            CDoubleProperty xMax = new CDoubleProperty("XMax", this, "_xmax");
            xMax.DisplayName = "XMax";
            xMax.Category = "01_Values";
            xMax.IsVisible = false;
            addProperty(xMax);

            CDoubleProperty yMin = new CDoubleProperty("YMin", this, "_ymin");
            yMin.DisplayName = "YMin";
            yMin.Category = "01_Values";
            yMin.IsVisible = false;
            addProperty(yMin);

            CDoubleProperty yMax = new CDoubleProperty("YMax", this, "_ymax");
            yMax.DisplayName = "YMax";
            yMax.Category = "01_Values";
            yMax.IsVisible = false;
            addProperty(yMax);

            CDoubleProperty zMin = new CDoubleProperty("ZMin", this, "_zmin");
            zMin.DisplayName = "ZMin";
            zMin.Category = "01_Values";
            zMin.IsVisible = false;
            addProperty(zMin);

            CDoubleProperty zMax = new CDoubleProperty("ZMax", this, "_zmax");
            zMax.DisplayName = "ZMax";
            zMax.Category = "01_Values";
            zMax.IsVisible = false;
            addProperty(zMax);

            // The XYZ properties bind to fields that start at NaN and are registered after the
            // bounds, in the same order in which cloneSelf copies them.
            CDoubleProperty xYZ_X = new CDoubleProperty("XYZ_X", this, "_XYZ_X");
            xYZ_X.DisplayName = "XYZ_X";
            xYZ_X.Category = "01_Values";
            xYZ_X.IsVisible = false;
            addProperty(xYZ_X);

            CDoubleProperty xYZ_Y = new CDoubleProperty("XYZ_Y", this, "_XYZ_Y");
            xYZ_Y.DisplayName = "XYZ_Y";
            xYZ_Y.Category = "01_Values";
            xYZ_Y.IsVisible = false;
            addProperty(xYZ_Y);

            CDoubleProperty xYZ_Z = new CDoubleProperty("XYZ_Z", this, "_XYZ_Z");
            xYZ_Z.DisplayName = "XYZ_Z";
            xYZ_Z.Category = "01_Values";
            xYZ_Z.IsVisible = false;
            addProperty(xYZ_Z);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("CFDSVent");
        }
        #endregion

        /// <summary>
        /// Null returns null; otherwise the parent is the IFDSGeometryManager from obj, the same
        /// parent type rskFDSObst uses.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IFDSGeometryManager>();
        }

        /// <summary>
        /// Notification on the clone is switched off across the eleven setter calls for the bounds,
        /// XYZ, SURF_ID and SPREAD_RATE. It is switched on again before return, and setName carries
        /// the name over separately.
        /// </summary>
        public override object cloneSelf()
        {
            IFDSVent clone = base.cloneSelf() as IFDSVent;

            clone.IsChangeNotificationEnabled = false;
            clone.setName(_name);

            clone.XMin = XMin;
            clone.XMax = XMax;
            clone.YMin = YMin;
            clone.YMax = YMax;
            clone.ZMin = ZMin;
            clone.ZMax = ZMax;

            // XYZ values are copied even when they are still NaN, so a point left unset stays
            // unset on the clone.
            clone.XYZ_X = XYZ_X;
            clone.XYZ_Y = XYZ_Y;
            clone.XYZ_Z = XYZ_Z;

            clone.SURF_ID = SURF_ID;
            clone.SPREAD_RATE = SPREAD_RATE;

            clone.IsChangeNotificationEnabled = true;
            
            return clone;
        }
    }
}
