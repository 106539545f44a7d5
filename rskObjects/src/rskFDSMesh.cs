/*
 * Models a box-shaped grid region: six per-axis bounds, three cell counts and an index, each kept
 * in a protected field and registered as a hidden property. From those fields it derives the
 * largest extent, per-axis centres, per-axis cell sizes, and a running bounding box that callers
 * grow one mesh at a time. Setters call setPropertyValue and then also write the field. Cloning
 * copies every value through those setters while change notification is off. The parent object is
 * looked up as an IFDSDeviceManager.
 */
using telrara.Objects;

namespace rsk.Objects
{
    public class rskFDSMesh : telrara.Objects.CObject, IFDSMesh
    {
        /// <summary>
        /// Registers nine double properties and one int property, all hidden and in one category;
        /// the third constructor argument matches the name of a protected field declared at the end
        /// of the class.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            {
                // These property names are the same strings the setters below pass to
                // setPropertyValue, so each pair must stay identical.
                CDoubleProperty pk = new CDoubleProperty("I", this, "_i");
                pk.DisplayName = "I";
                pk.Category = "01_Values";
                pk.IsVisible = false;
                addProperty(pk);

                pk = new CDoubleProperty("J", this, "_j");
                pk.DisplayName = "J";
                pk.Category = "01_Values";
                pk.IsVisible = false;
                addProperty(pk);

                pk = new CDoubleProperty("K", this, "_k");
                pk.DisplayName = "K";
                pk.Category = "01_Values";
                pk.IsVisible = false;
                addProperty(pk);

                pk = new CDoubleProperty("XMin", this, "_xmin");
                pk.DisplayName = "XMin";
                pk.Category = "01_Values";
                pk.IsVisible = false;
                addProperty(pk);

                pk = new CDoubleProperty("XMax", this, "_xmax");
                pk.DisplayName = "XMax";
                pk.Category = "01_Values";
                pk.IsVisible = false;
                addProperty(pk);

                pk = new CDoubleProperty("YMin", this, "_ymin");
                pk.DisplayName = "YMin";
                pk.Category = "01_Values";
                pk.IsVisible = false;
                addProperty(pk);

                pk = new CDoubleProperty("YMax", this, "_ymax");
                pk.DisplayName = "YMax";
                pk.Category = "01_Values";
                pk.IsVisible = false;
                addProperty(pk);

                pk = new CDoubleProperty("ZMin", this, "_zmin");
                pk.DisplayName = "ZMin";
                pk.Category = "01_Values";
                pk.IsVisible = false;
                addProperty(pk);

                pk = new CDoubleProperty("ZMax", this, "_zmax");
                pk.DisplayName = "ZMax";
                pk.Category = "01_Values";
                pk.IsVisible = false;
                addProperty(pk);

                CIntProperty pk1 = new CIntProperty("MeshIndex", this, "_meshIndex");
                pk1.DisplayName = "MeshIndex";
                pk1.Category = "01_Values";
                pk1.IsVisible = false;
                addProperty(pk1);
            }
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return telrara.Buses.LocalizerBus.getL("FDSMesh");
        }

        /// <summary>
        /// A null argument gives null; otherwise the parent is whatever IFDSDeviceManager obj
        /// yields.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            return obj.getObject<IFDSDeviceManager>();
        }

        /// <summary>
        /// Writes the name and all ten values into the base clone through the IFDSMesh setters,
        /// with change notification switched off for the batch and switched back on before
        /// returning.
        /// </summary>
        public override object cloneSelf()
        {
            IFDSMesh obj = base.cloneSelf() as IFDSMesh;
            obj.IsChangeNotificationEnabled = false;

			{
				obj.setName(_name);
				obj.I = _i;
				obj.J = _j;
				obj.K = _k;
				obj.XMin = _xmin;
				obj.XMax = _xmax;
				obj.YMin = _ymin;
				obj.YMax = _ymax;
				obj.ZMin = _zmin;
				obj.ZMax = _zmax;
				obj.MeshIndex = _meshIndex;
			}

            obj.IsChangeNotificationEnabled = true;

            return obj;
        }

		/// <summary>
		/// Largest side length of the box. Example: X 0..4, Y 1..3, Z -1..5 gives sides 4, 2 and 6,
		/// so the result is 6. If a min exceeds its max, that side is negative.
		/// </summary>
		public double getMaxSize()
        {
            double lxSize = XMax - XMin;
            double lySize = YMax - YMin;
            double lzSize = ZMax - ZMin;

            double max = lxSize > lySize ? lxSize : lySize;

            if (max < lzSize)
            {
                max = lzSize;
            }

            return max;
        }

        /// <summary>
        /// Midpoint of the X bounds, divided by scale only when scale is above double.Epsilon; zero
        /// or negative scale returns the unscaled midpoint. Example: X 2..10 gives 6, and with
        /// scale 2 gives 3.
        /// </summary>
        public double getCenterX(double scale)
        {
            double x = (XMax + XMin) / 2;

            if (scale > double.Epsilon)
            {
                x /= scale;
            }

            return x;
        }

        /// <summary>
        /// Same rule as getCenterX, applied to the Y bounds.
        /// </summary>
        public double getCenterY(double scale)
        {
            double y = (YMax + YMin) / 2;

            if (scale > double.Epsilon)
            {
                y /= scale;
            }

            return y;
        }

        /// <summary>
        /// Same rule as getCenterX, applied to the Z bounds.
        /// </summary>
        public double getCenterZ(double scale)
        {
            double z = (ZMax + ZMin) / 2;

            if (scale > double.Epsilon)
            {
                z /= scale;
            }

            return z;
        }

        /// <summary>
        /// Widens the caller's running box so it encloses this mesh; NaN marks a bound that is not
        /// yet set. Example: start with all NaN, then a mesh with X 0..4 gives 0 and 4; a second
        /// mesh with X -1..2 moves x_min to -1 and leaves x_max at 4.
        /// </summary>
        public void updateBorder(ref double x_min, ref double y_min, ref double z_min, ref double x_max, ref double y_max, ref double z_max)
        {
            // The NaN seeding must come first, because every comparison with NaN is false, so the
            // widening checks below would leave a NaN in place.
            if (double.IsNaN(x_min))
            {
                x_min = XMin;
            }

            if (double.IsNaN(y_min))
            {
                y_min = YMin;
            }

            if (double.IsNaN(z_min))
            {
                z_min = ZMin;
            }

            if (double.IsNaN(x_max))
            {
                x_max = XMax;
            }

            if (double.IsNaN(y_max))
            {
                y_max = YMax;
            }

            if (double.IsNaN(z_max))
            {
                z_max = ZMax;
            }

            if (x_min > XMin)
            {
                x_min = XMin;
            }

            if (x_max < XMax)
            {
                x_max = XMax;
            }

            if (y_min > YMin)
            {
                y_min = YMin;
            }

            if (y_max < YMax)
            {
                y_max = YMax;
            }

            if (z_min > ZMin)
            {
                z_min = ZMin;
            }

            if (z_max < ZMax)
            {
                z_max = ZMax;
            }
        }

        /// <summary>
        /// Cell width along X is the extent divided by I, read from the fields directly. A count of
        /// 0 returns 1 instead of dividing. Example: X 0..10 with I = 20 gives 0.5.
        /// </summary>
        public double getXElementSize()
        {
            double res = 1;
            if (_i != 0)
            {
                res = (_xmax - _xmin) / _i;
            }
            return res;
        }

        /// <summary>
        /// Same calculation along Y using J.
        /// </summary>
        public double getYElementSize()
        {
            double res = 1;
            if (_j != 0)
            {
                res = (_ymax - _ymin) / _j;
            }
            return res;
        }

        /// <summary>
        /// Same calculation along Z using K.
        /// </summary>
        public double getZElementSize()
        {
            double res = 1;
            if (_k != 0)
            {
                res = (_zmax - _zmin) / _k;
            }
            return res;
        }

        /// <summary>
        /// Reads _name directly, but writes only through the "Name" property and assigns no field
        /// here.
        /// </summary>
        public string FDSObjectId
        {
            get
            {
                return _name;
            }

            set
            {
                setPropertyValue("Name", value);
            }
        }

        /// <summary>
        /// Each setter passes the value to setPropertyValue under its property name and then also
        /// assigns the backing field.
        /// </summary>
        public double I
        {
            get
            {
                return _i;
            }
            set
            {
                setPropertyValue("I", value);
                _i = value;
            }
        }

        public double J
        {
            get
            {
                return _j;
            }
            set
            {
                setPropertyValue("J", value);
                _j = value;
            }
        }

        public double K
        {
            get
            {
                return _k;
            }
            set
            {
                setPropertyValue("K", value);
                _k = value;
            }
        }

        public double XMin
        {
            get
            {
                return _xmin;
            }
            set
            {
                setPropertyValue("XMin", value);
                _xmin = value;
            }
        }

        public double XMax
        {
            get
            {
                return _xmax;
            }
            set
            {
                setPropertyValue("XMax", value);
                _xmax = value;
            }
        }

        public double YMin
        {
            get
            {
                return _ymin;
            }
            set
            {
                setPropertyValue("YMin", value);
                _ymin = value;
            }
        }

        public double YMax
        {
            get
            {
                return _ymax;
            }
            set
            {
                setPropertyValue("YMax", value);
                _ymax = value;
            }
        }

        public double ZMin
        {
            get
            {
                return _zmin;
            }
            set
            {
                setPropertyValue("ZMin", value);
                _zmin = value;
            }
        }

        public double ZMax
        {
            get
            {
                return _zmax;
            }
            set
            {
                setPropertyValue("ZMax", value);
                _zmax = value;
            }
        }

        public int MeshIndex
        {
            get
            {
                return _meshIndex;
            }
            set
            {
                setPropertyValue("MeshIndex", value);
                _meshIndex = value;
            }
        }

        protected double _i;
        protected double _j;
        protected double _k;
        protected double _xmin;
        protected double _xmax;
        protected double _ymin;
        protected double _ymax;
        protected double _zmin;
        protected double _zmax;
        /// <summary>
        /// Starts at -1, while every other field starts at 0; a new mesh therefore has a zero-size
        /// box and cell sizes of 1.
        /// </summary>
        protected int _meshIndex = -1;
    }
}
