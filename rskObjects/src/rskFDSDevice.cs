/*
 * Holds one FDS device as an editable object: its quantity and species, a position parsed from an
 * XYZ string, hidden bounding values, and threshold data (MaxParameterValue, SETPOINT, block and
 * calculation times) under the VELBELIA category. initialize registers the properties and their
 * user-change hooks. afterLoad then adjusts IsInverse for projects flagged by the version check,
 * asks the message bus for the measure unit, and applies read-only, visibility and number-format
 * rules. A user edit of MaxParameterValue triggers a recalculation query and a chart refresh.
 * Setting Quantity, UserAxisYName or IsUserCreated reapplies format or visibility rules.
 */
using System;
using System.Collections.Generic;

using telrara.Buses;
using telrara.Common;
using telrara.Data;
using telrara.Executors;
using telrara.Objects;

using rsk.Data;
using rsk.Helpers;
using telrara.Info;

namespace rsk.Objects
{
    public class rskFDSDevice : CObject, IFDSDevice
    {
        /// <summary>
        /// Bound to the IsInverse property and defaulting to false. afterLoad may switch it on for
        /// DENSITY/OXYGEN and VISIBILITY devices.
        /// </summary>
        public bool _IsInverse = false;

        /// <summary>
        /// Bounding values, kept in hidden 03_Geometry properties and reached through the XMin to
        /// ZMax accessors.
        /// </summary>
        private double _XMin;
        private double _YMin;
        private double _ZMin;

        private double _XMax;
        private double _YMax;
        private double _ZMax;

        /// <summary>
        /// Empty means no user-given name. The UserAxisYName getter then falls back to a configured
        /// description for the quantity.
        /// </summary>
        private string _UserAxisYName = String.Empty;

        /// <summary>
        /// When a user edit turns this on, the handler in initialize copies SETPOINT into
        /// MaxParameterValue.
        /// </summary>
        protected bool _USE_SETPOINT = false;

        protected string _quantity = String.Empty;
        protected string _specId = String.Empty;
        /// <summary>
        /// Raw position text given to XYZ. _x, _y and _z hold the numbers parsed from it.
        /// </summary>
        protected string _xyz = String.Empty;

        protected double _x;
        protected double _y;
        protected double _z;
        /// <summary>
        /// Stays NaN until a value is assigned through SETPOINT.
        /// </summary>
        protected double _SETPOINT = double.NaN;
        protected double _maxParameterValue;
        protected double _blockTime;
        protected double _calculationTime;

        protected bool _IsOverrideMaxParameterValue = true;
        protected bool _isUserCreated = false;

        /// <summary>
        /// Surface chosen in the SurfaceName combobox. onSelectSurface copies its Quantity into
        /// _quantity.
        /// </summary>
        protected IFDSSurface _linkedSurface = null;


        public override void initialize()
        {
            base.initialize();

            // Each property receives its name, this object and the name of its backing field as a
            // string. Quantity and SpecId are read-only in the editor and change only through
            // their accessors.
            addProperty (new CStringProperty ("Quantity", this, "_quantity") {
                DisplayName = "Quantity",
                Category = "01_Quantity",
                IsReadOnly = true,
                WidthEditField = 155
            });

            addProperty(new CStringProperty("SpecId", this, "_specId") {
                DisplayName = "SpecId",
                Category = "01_Quantity",
                IsReadOnly = true,
                WidthEditField = 155
            });

            // The combobox takes its items from getSurfacesItems and starts hidden (IsVisible
            // false).
            CComboBoxLinkProperty surfaceCombobox = new CComboBoxLinkProperty("SurfaceName", this, "_linkedSurface")
            {
                Category = "02_Position",
                DisplayName = "SurfaceName",
                WidthEditField = 200
            };
            surfaceCombobox.setGetItemsFunctions(getSurfacesItems);
            surfaceCombobox.setOnChangedByUser (onSelectSurface);
            surfaceCombobox.IsVisible = false;
            addProperty (surfaceCombobox);

            // X, Y and Z start read-only. setPropertiesVisible makes them editable for
            // user-created devices.
            addProperty(new CDoubleProperty("X", this, "_x")
            {
                DisplayName = "X",
                Category = "02_Position",
                IsReadOnly = true,
            });

            addProperty(new CDoubleProperty("Y", this, "_y")
            {
                DisplayName = "Y",
                Category = "02_Position",
                IsReadOnly = true,
            });

            addProperty(new CDoubleProperty("Z", this, "_z")
            {
                DisplayName = "Z",
                Category = "02_Position",
                IsReadOnly = true,
            });

            addProperty(new CDoubleProperty("XMin", this, "_XMin")
            {
                DisplayName = "XMin",
                Category = "03_Geometry",
                IsVisible = false
            });

            addProperty(new CDoubleProperty("XMax", this, "_XMax")
            {
                DisplayName = "XMax",
                Category = "03_Geometry",
                IsVisible = false
            });

            addProperty(new CDoubleProperty("YMin", this, "_YMin")
            {
                DisplayName = "YMin",
                Category = "03_Geometry",
                IsVisible = false
            });

            addProperty(new CDoubleProperty("YMax", this, "_YMax")
            {
                DisplayName = "YMax",
                Category = "03_Geometry",
                IsVisible = false
            });

            addProperty(new CDoubleProperty("ZMin", this, "_ZMin")
            {
                DisplayName = "ZMin",
                Category = "03_Geometry",
                IsVisible = false
            });

            addProperty(new CDoubleProperty("ZMax", this, "_ZMax")
            {
                DisplayName = "ZMax",
                Category = "03_Geometry",
                IsVisible = false
            });

            addProperty(new CBoolProperty("IsOverrideMaxParameterValue", this, "_IsOverrideMaxParameterValue")
            {
                DisplayName = "Перезаписывать при импорте",
                Category = "03_VELBELIA"
            });

            CDoubleProperty prop = new CDoubleProperty("MaxParameterValue", this, "_maxParameterValue")
            {
                DisplayName = "MaxParameterValue",
                Category = "03_VELBELIA",
                IsReadOnly = false,
                Format = "{0:0.######}"
            };
            // The RECALCULATE_OFPVALUES query names this device as its Device parameter.
            // REFRESH_CHART is sent only after that query call returns.
            prop.setOnChangedByUser(_ =>
            {
                CQuery q = new CQuery(CQuery.RECALCULATE_OFPVALUES);
                q.setParameter("Device", this);
                MessageBus.sendQuery(q);

                MessageBus.sendMessage(CMessage.REFRESH_CHART, null);
            });
            addProperty(prop);

            CDoubleProperty propSetPoint = new CDoubleProperty("SETPOINT", this, "_SETPOINT")
            {
                DisplayName = "SETPOINT",
                Category = "03_VELBELIA",
                IsReadOnly = true,
                Format = "{0:0.######}",
                IsVisible = false
            };
            addProperty(propSetPoint);

            CBoolProperty propUseSETPOINT = new CBoolProperty ("USE_SETPOINT", this, "_USE_SETPOINT")
            {
                DisplayName = "USE_SETPOINT",
                Category = "03_VELBELIA",
                IsReadOnly = true,
                IsVisible = false
            };
            // Turning USE_SETPOINT on copies SETPOINT into MaxParameterValue; turning it off
            // changes nothing. Example: SETPOINT 0.5 and MaxParameterValue 2 give
            // MaxParameterValue 0.5. An unassigned SETPOINT would copy NaN.
            propUseSETPOINT.setOnChangedByUser (_ => { if (_USE_SETPOINT) MaxParameterValue = SETPOINT; } );
            addProperty (propUseSETPOINT);

            addProperty(new CBoolProperty("IsInverse", this, "_IsInverse")
            {
                DisplayName = "IsInverse",
                Category = "03_VELBELIA",
                ToolTip = LocalizerBus.getL ("IsInverseToolTip")
            });

            // BlockTime is edited through the custom editor named in EditorType. CalculationTime
            // below uses the default editor.
            CConvertibleUnitOfMeasurementProperty convProp1 = new CConvertibleUnitOfMeasurementProperty("BlockTime", this, "_blockTime")
            {
                DisplayName = "BlockTime",
                Category = "03_VELBELIA",
                IsReadOnly = true,
                Format = "{0:0.##}",
                MeasureUnit = LocalizerBus.getL ("MeasureUnitSeconds"),
                EditorType = "rskViews, telrara.Controls.BlockTimePropertyEditor"
            };
            addProperty (convProp1);

            CConvertibleUnitOfMeasurementProperty convProp2 = new CConvertibleUnitOfMeasurementProperty("CalculationTime", this, "_calculationTime")
            {
                DisplayName = "CalculationTime",
                Category = "03_VELBELIA",
                IsReadOnly = true,
                Format = "{0:0.##}",
                MeasureUnit = LocalizerBus.getL ("MeasureUnitSeconds")
            };
            addProperty (convProp2);

            CStringProperty prop1 = new CStringProperty("UserAxisYName", this, "_UserAxisYName")
            {
                DisplayName = "UserAxisYName",
                Category = "01_Quantity",
                WidthEditField = 155
            };
            // A user edit of the axis name broadcasts UPDATE_ALL_VIEWS with no payload.
            prop1.setOnChangedByUser((o) => { MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null); });
            addProperty(prop1);

            // Hidden flag. The IsUserCreated setter uses it to decide whether X, Y and Z are
            // editable.
            CBoolProperty propIsUserCreated = new CBoolProperty("IsUserCreated", this, "_isUserCreated")
            {
                DisplayName = "IsUserCreated",
                Category = "04_Additional",
                IsVisible = false
            };
            addProperty(propIsUserCreated);
        }

        /// <summary>
        /// Applies two rules. X, Y and Z are editable only when _isUserCreated is true, and
        /// UserAxisYName is shown only when TableHelpers.DeviceForCalc returns false for this
        /// device. It runs from afterLoad and from the UserAxisYName and IsUserCreated setters, so
        /// it needs the properties added in initialize.
        /// </summary>
        private void setPropertiesVisible()
        {
            if (_isUserCreated)
            {
                setPropertyReadOnly("X", false);
                setPropertyReadOnly("Y", false);
                setPropertyReadOnly("Z", false);
            }
            else
            {
                setPropertyReadOnly("X", true);
                setPropertyReadOnly("Y", true);
                setPropertyReadOnly("Z", true);
            }

            bool isUserVisible = !(TableHelpers.DeviceForCalc(this));
            getProperty("UserAxisYName").IsVisible = isUserVisible;
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("FDSDevice");
        }

        /// <summary>
        /// Returns what obj.getObjectCast&lt;IFDSDeviceManager&gt;() yields. It returns null for a
        /// null obj or when no such cast exists.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            IFDSDeviceManager parent = obj.getObjectCast<IFDSDeviceManager>();
            if (parent != null)
                return parent;

            return null;
        }

        /// <summary>
        /// Gives the quantity key that updateQuantityMeasureUnit sends with the GET_UOM query. For
        /// DENSITY the species is used instead. Examples: Quantity "temperature" gives
        /// "TEMPERATURE". Quantity "density" with SpecId "carbon monoxide" gives "CARBON MONOXIDE".
        /// SpecId "other" is replaced by "HYDROGEN CHLORIDE". A blank quantity, or DENSITY with a
        /// blank SpecId, gives an empty string.
        /// </summary>
        public string getNormalizedQuantity()
        {
            if (String.IsNullOrWhiteSpace(_quantity))
                return String.Empty;

            if (_quantity.Equals("DENSITY", StringComparison.InvariantCultureIgnoreCase))
            {
                String specId = _specId;
                if (String.IsNullOrWhiteSpace(specId))
                    return String.Empty;

                specId = specId.ToUpper();
                if (specId.Equals("OTHER", StringComparison.InvariantCultureIgnoreCase))
                    specId = "HYDROGEN CHLORIDE";

                return specId;
            }

            return _quantity.ToUpper();
        }

        /// <summary>
        /// Whole-second text. A block time of 125.6 gives "126". With a NaN block time and a
        /// calculation time of 300.4 the result is "&gt;300", and with both NaN it is "---".
        /// </summary>
        public string getBlockTimeString()
        {
            if (Double.IsNaN(_blockTime))
            {
                if (Double.IsNaN(_calculationTime))
                    return "---";

                return ">" + _calculationTime.ToString("F0");
            }

            return _blockTime.ToString("F0");
        }

        /// <summary>
        /// Example: a block time of 90 gives "1.50", using two decimals. With a NaN block time and
        /// a calculation time of 600 the result is "&gt;10", with no decimals.
        /// </summary>
        public string getBlockTimeMinutesString()
        {
            //если временная блокировка не рассчитана, вернем время расчета в минутах, 
            //предварительно добавив знак > для понимания, что это время расчета, а не блокировка
            if (Double.IsNaN(_blockTime))
            {
                if (Double.IsNaN(_calculationTime))
                    return "---";

                return ">" + (_calculationTime / 60.0).ToString("F0");
            }

            return (_blockTime / 60.0).ToString("F2");
        }

        /// <summary>
        /// Takes the first three comma-separated parts as X, Y and Z and ignores any further parts.
        /// For example "1.5,2,3" gives 1.5, 2 and 3 when each part parses. A blank string or one
        /// with fewer than three parts sets all three to 0.
        /// </summary>
        private void parsePositionString(String positionString)
        {
            double x = 0;
            double y = 0;
            double z = 0;

            if (!String.IsNullOrWhiteSpace(positionString))
            {
                String[] positions = positionString.Split(',');
                if (positions.Length >= 3)
                {
                    CCommonFunctions.TryStrToDouble(positions[0], out x);
                    CCommonFunctions.TryStrToDouble(positions[1], out y);
                    CCommonFunctions.TryStrToDouble(positions[2], out z);
                }
            }

            setPropertyValue("X", x);
            setPropertyValue("Y", y);
            setPropertyValue("Z", z);
        }

        /// <summary>
        /// Writes _quantity directly, not through the Quantity setter. Clearing the surface sets
        /// _quantity to null.
        /// </summary>
        private void onSelectSurface(object args)
        {
            if (_linkedSurface == null)
            {
                _quantity = null;
                return;
            }

            _quantity = _linkedSurface.Quantity;
        }

        /// <summary>
        /// FDSObjectId and DataSourceId both read _name and write the Name property, so setting
        /// either changes both.
        /// </summary>
        public String FDSObjectId
        {
            get => _name;
            set => setPropertyValue("Name", value);
        }

        public String Quantity
        {
            get => _quantity;
            // The MaxParameterValue format depends on whether Quantity is VISIBILITY, so it is
            // reapplied after each set.
            set
            {
                setPropertyValue("Quantity", value);
                updateFormatProperties();
            }
        }

        public String SpecId
        {
            get => _specId;
            set => setPropertyValue("SpecId", value);
        }

        public String XYZ
        {
            get => _xyz; 
            // The raw string is kept as given, even when parsing falls back to zeros.
            set {
                _xyz = value;
                parsePositionString(_xyz);
            }
        }

        public double SETPOINT
        {
            get => _SETPOINT;
            set => setPropertyValue<double>(ref _SETPOINT, value, "SETPOINT");
        }

        public bool USE_SETPOINT
        {
            get => _USE_SETPOINT;
            set => setPropertyValue<bool>(ref _USE_SETPOINT, value, "USE_SETPOINT");
        }

        public bool IsOverrideMaxParameterValue
        {
            get => _IsOverrideMaxParameterValue;
            set => setPropertyValue<bool>(ref _IsOverrideMaxParameterValue, value, "IsOverrideMaxParameterValue");
        }

        public bool IsInverse 
        {
            get => _IsInverse;
            set => setPropertyValue<bool>(ref _IsInverse, value, "IsInverse"); 
        }

        public double MaxParameterValue
        {
            get => _maxParameterValue;
            // After setPropertyValue the field is also written directly, so the getter returns the
            // new value right away. BlockTime and CalculationTime do the same.
            set
            {
                setPropertyValue("MaxParameterValue", value);
                _maxParameterValue = value;
            }
        }
        public double BlockTime
        {
            get => _blockTime;
            set
            {
                setPropertyValue("BlockTime", value);
                _blockTime = value;
            }
        }
        public double CalculationTime
        {
            get => _calculationTime;
            set
            {
                setPropertyValue("CalculationTime", value);
                _calculationTime = value;
            }
        }
        
        /// <summary>
        /// X, Y and Z write through the named property. The bound setters below use the ref
        /// overload of setPropertyValue on their fields.
        /// </summary>
        public double X 
        {
            get => _x; 
            set => setPropertyValue("X", value); 
        }

        public double Y 
        {
            get => _y; 
            set => setPropertyValue("Y", value); 
        }

        public double Z 
        { 
            get => _z; 
            set => setPropertyValue("Z", value); 
        }

        public double XMin 
        {
            get => _XMin; 
            set => setPropertyValue<double>(ref _XMin, value, "XMin");
        }

        public double YMin 
        {
            get => _YMin; 
            set => setPropertyValue<double>(ref _YMin, value, "YMin");
        }

        public double ZMin 
        {
            get => _ZMin; 
            set => setPropertyValue<double>(ref _ZMin, value, "ZMin");
        }

        public double XMax 
        {
            get => _XMax; 
            set => setPropertyValue<double>(ref _XMax, value, "XMax");
        }

        public double YMax 
        {
            get => _YMax; 
            set => setPropertyValue<double>(ref _YMax, value, "YMax");
        }

        public double ZMax 
        {
            get => _ZMax; 
            set => setPropertyValue<double>(ref _ZMax, value, "ZMax");
        }

        public String DataSourceId 
        {
            get => _name; 
            set => setPropertyValue("Name", value); 
        }

        public String UserAxisYName 
        {
            // With no stored name, the description of the first configured entry for this quantity
            // is returned. The match uses == on the raw _quantity, so case matters and DENSITY
            // species are not checked, unlike getNormalizedQuantity.
            get
            {
                if(String.IsNullOrEmpty (_UserAxisYName))
                {
                    // Uses DefaultYAxisForNonStandardDevices.Values when the configuration has no
                    // YAxisForNonStandardDevices entry.
                    List<FDSDeviceData > datas = ConfigBus.getParameter<List<FDSDeviceData>>("YAxisForNonStandardDevices", DefaultYAxisForNonStandardDevices.Values);
                    FDSDeviceData data = datas.Find(d => d.Quantity == _quantity);
                    if (data != null)
                        return data.Description;
                }

                return _UserAxisYName;
            }

            // Stores the name, then reapplies the editability and visibility rules.
            set
            {
                setPropertyValue("UserAxisYName", value);

                _UserAxisYName = value;
                setPropertiesVisible();
            }
        }

        public Boolean IsUserCreated
        {
            get => _isUserCreated; 
            set {
                setPropertyValue("IsUserCreated", value);

                _isUserCreated = value;
                setPropertiesVisible();
            }
        }

        public override void afterLoad()
        {
            base.afterLoad();
            // Only when IsProgramVersionLower(1, 41) returns true: IsInverse is turned on for
            // Quantity DENSITY with SpecId OXYGEN, and for VISIBILITY. The comparisons are exact
            // and case-sensitive, and other devices keep their loaded value.
            if (CCommonFunctions.IsProgramVersionLower(1, 41))
            {
                if (Quantity == "DENSITY" && SpecId == "OXYGEN")
                    IsInverse = true;
                else if (Quantity == "VISIBILITY")
                    IsInverse = true;
            }

            // Runs after the loaded Quantity and SpecId are available, because the measure unit
            // query uses getNormalizedQuantity.
            updateQuantityMeasureUnit();

            setPropertiesVisible();
            updateFormatProperties();
        }

        /// <summary>
        /// VISIBILITY values show at most two decimals and all others at most six. For example
        /// 0.1234567 shows as "0.12" or "0.123457".
        /// </summary>
        private void updateFormatProperties()
        {
            CDoubleProperty prop = (CDoubleProperty)getProperty("MaxParameterValue");
            if (Quantity == "VISIBILITY")
                prop.Format = "{0:0.##}";
            else
                prop.Format = "{0:0.######}";
        }


        /// <summary>
        /// Sends GET_UOM with the normalized quantity and reads MeasureUnit back from the same
        /// query object. It passes that through the localizer and sets it on the MaxParameterValue
        /// property when that property is a CDoubleProperty.
        /// </summary>
        public void updateQuantityMeasureUnit()
        {
            CQuery q = new CQuery(CQuery.GET_UOM);
            q.setParameter("Quantity", getNormalizedQuantity());
            MessageBus.sendQuery(q);

            String measureUnit = LocalizerBus.getL(q.getParameter<string>("MeasureUnit"));

            if (getProperty("MaxParameterValue") is CDoubleProperty prop)
                prop.MeasureUnit = measureUnit;
        }

        /// <summary>
        /// Notifications are switched off while the fields are copied, so the copy raises no change
        /// events or recalculations. XYZ is copied before X, Y and Z, so a position edited after
        /// import, or one with a blank XYZ, is kept.
        /// </summary>
        public override object cloneSelf()
        {
            IFDSDevice obj = base.cloneSelf() as IFDSDevice;

            obj.IsChangeNotificationEnabled = false;

            obj.BlockTime = _blockTime;
            obj.CalculationTime = _calculationTime;
            obj.MaxParameterValue = _maxParameterValue;
            obj.Quantity = _quantity;
            obj.SpecId = _specId;

            obj.FDSObjectId = FDSObjectId;

            obj.XYZ = XYZ;

            obj.X = _x;
            obj.Y = _y;
            obj.Z = _z;

            obj.IsInverse = IsInverse;
            obj.IsOverrideMaxParameterValue = IsOverrideMaxParameterValue;
            obj.SETPOINT = SETPOINT;
            obj.USE_SETPOINT = USE_SETPOINT;

            obj.DataSourceId = DataSourceId;
            // The getter's value is copied. When the fallback description applies, the clone
            // receives it as a stored name.
            obj.UserAxisYName = UserAxisYName;
            obj.IsUserCreated = IsUserCreated;

            obj.IsChangeNotificationEnabled = true;

            return obj;
        }

        /// <summary>
        /// Returns no items when getObjectCast finds no IImportFDSObjectManager. Otherwise each
        /// IFDSSurface found by getAllChildsCast becomes a pair of its name and the surface itself,
        /// and surfaces with the same name stay as separate entries.
        /// </summary>
        public List<KeyValuePair<String, Object>> getSurfacesItems()
        {
            List<KeyValuePair<String, Object>> res = new List<KeyValuePair<String, Object>>();
            IImportFDSObjectManager parent = getObjectCast<IImportFDSObjectManager>();
            if (parent == null)
                return res;

            List<IFDSSurface> surfaces = new List<IFDSSurface>();
            parent.getAllChildsCast<IFDSSurface>(surfaces);
            foreach (IFDSSurface surface in surfaces)
            {
                res.Add(new KeyValuePair<string, object>(surface.getName(), surface));
            }

            return res;
        }
    }
}
