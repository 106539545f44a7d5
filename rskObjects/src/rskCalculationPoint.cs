/*
 * Models a calculation point: a placed location that links to simulation devices, a door or
 * region, and rooms, holds the times read or entered for it, and derives an evacuation possibility
 * from them. initialize registers editable properties bound to the fields by name. afterSetParent,
 * afterLoad and the visibility helpers then show, hide or lock those properties by calculation
 * methodic, data import version, and whether the point is user-created with calculated or manual
 * values. updateEvacuationPossibility picks a formula and writes its result into the
 * EvacuationPossibility property, and the string getters format stored times for tables, giving
 * "---" for NaN. cloneSelf copies state, and replaceClonePrototypeLinks later remaps device, door
 * and PF room links onto the cloned scenario's objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using telrara.Buses;
using telrara.Objects;
using rsk.Helpers;
using rsk.Info;
using rsk.Objects.Properties.ConvertibleUnits;
using telrara.Info;

namespace rsk.Objects
{
    /// <summary>
    /// Most public setters below write through setPropertyValue with a property name rather than
    /// the field, so they depend on the properties that initialize registers against these field
    /// names.
    /// </summary>
    public class rskCalculationPoint : CObject, ICalculationPoint
    {
        /// <summary>
        /// While true, setPropertiesByGetValuesMethod and the toggle handler in initialize keep
        /// MaxVisibilityDistance read-only. Switching it on also sends two queries for this point.
        /// </summary>
        private bool _auto_maxVisibilityDistance = true;
        /// <summary>
        /// Linked devices, keyed by the device name given to addFDSDevice, with the device object
        /// as value. replaceClonePrototypeLinks swaps the values for cloned devices.
        /// getLinkedFDSDevices and cloneSelf match the keys against FDSObjectId, not against the
        /// name.
        /// </summary>
        protected Dictionary<string, object> _fdsDeviceName = new Dictionary<string, object>();
        /// <summary>
        /// Default of 20, shown in meters. A user edit copies it into the linked VISIBILITY
        /// devices.
        /// </summary>
        protected double _maxVisibilityDistance = 20;
        /// <summary>
        /// NaN means no value. The string getters print "---" for it, and the possibility formulas
        /// test for NaN explicitly.
        /// </summary>
        protected double _startEvacuationTime = double.NaN;
        protected double _evacuationTime = double.NaN;
        protected double _evacuationPossibility = double.NaN;
        /// <summary>
        /// -1 marks an unassigned order. afterSetParent replaces it with one more than the largest
        /// order among the parent's ordered children.
        /// </summary>
        protected int _order = -1;

        /// <summary>
        /// PF room link. It is only set through the read-only LinkedRoomPF property or by cloning,
        /// and is remapped by ClonedId in replaceClonePrototypeLinks.
        /// </summary>
        protected IPFRoom _LinkedRoomPF;

        private CComboBoxMultiProperty _combobox_property;
        private CComboBoxProperty _doorsProperty;
        private CComboBoxLinkProperty _doorsLinkProperty;
        private CComboBoxLinkProperty _roomProperty;
        protected double _x;
        protected double _y;
        protected double _z;

        /// <summary>
        /// Door link held only as a name. It is never saved (see isPropertySerializable), and
        /// updateDoors converts it into a LinkedDoor object reference, then empties it.
        /// </summary>
        protected KeyValuePair<string, object> _doorName;
        protected IObject _linkedDoor;

        protected KeyValuePair<string, object> _roomName;
        protected IObject _linkedRoom;

        /// <summary>
        /// Block time in seconds. Wherever it is NaN, the formulas and table strings fall back to
        /// _calculationTime.
        /// </summary>
        protected double _blockTime;

        protected double _calculationTime;

        protected double _waitingTime;


        protected bool _isUserCreated;

        protected int _totalPeopleCount;

        protected int _nonEvacuatedPeopleCount;

        /// <summary>
        /// Holds the localized text of one of the two choices offered in initialize.
        /// IsGetValuesMethodCalc compares it with the current localized text of the calculated
        /// choice.
        /// </summary>
        protected string _getValuesMethod = string.Empty;

        /// <summary>
        /// Registers every property of the point against its backing field. base.initialize runs
        /// first. The last step applies the industrial-buildings visibility as a default, until
        /// afterSetParent or afterLoad apply the calculation's real methodic.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            IsNameIndexEnabled = true;

            // New points start with the calculated choice, so IsGetValuesMethodCalc is true until
            // the user picks the manual one.
            _getValuesMethod = LocalizerBus.getL("GetValuesMethodCalc");

            var getValuesMethodProperty = new CStringListProperty("GetValuesMethod", this, "_getValuesMethod")
            {
                DisplayName = "GetValuesMethod",
                Category = "01_LinkToObjects",
                WidthEditField = 150
            };
            getValuesMethodProperty.ItemsObject = new List<object>() {
                LocalizerBus.getL("GetValuesMethodCalc"),
                LocalizerBus.getL("GetValuesMethodManual")
            };
            // A user change re-runs the visibility rules and asks the views to refresh, because
            // switching between calculated and manual shows or hides the link properties.
            getValuesMethodProperty.setOnChangedByUser(onGetValuesMethodChanged);
            addProperty(getValuesMethodProperty);

            // Multi-select list of device names. Its items are filled by updateDevices, and
            // _fdsDeviceName is passed in as the selected set.
            _combobox_property = new CComboBoxMultiProperty("FDSDeviceNames", this, "_fdsDeviceName")
            {
                Category = "01_LinkToObjects",
                DisplayName = "FDSDevices",
                SelectedItems = _fdsDeviceName,
                WidthEditField = 200
            };
            addProperty(_combobox_property);


            // Hidden and never saved. It exists only so the legacy _doorName value can be bound
            // and then migrated by updateDoors.
            _doorsProperty = new CComboBoxProperty("DoorName", this, "_doorName")
            {
                Category = "01_LinkToObjects",
                DisplayName = "DoorName",
                WidthEditField = 200,
                IsVisible = false
            };
            addProperty(_doorsProperty);
            _doorsLinkProperty = new CComboBoxLinkProperty("LinkedDoor", this, "_linkedDoor");
            _doorsLinkProperty.EditorType = "telraraBaseClasses, telrara.Controls.PropertyEditors.ComboBoxWithFilterPropertyEditor";
            _doorsLinkProperty.Category = "01_LinkToObjects";
            _doorsLinkProperty.DisplayName = "DoorName";
            _doorsLinkProperty.WidthEditField = 200;
            // Builds the combo label as "name (floor name)" with the object as value.
            // getDoorsAndRegionsItems also calls this delegate, so this property must exist before
            // that method runs.
            _doorsLinkProperty.GetSpecificKey = door => new KeyValuePair<string, object>(door.getName() + " (" + door.getProperty("FloorName") + ")", door);
            // The items come from getDoorsAndRegionsItems, which returns filtered PF doors
            // followed by every PF region.
            _doorsLinkProperty.setGetItemsFunctions(getDoorsAndRegionsItems);
            addProperty(_doorsLinkProperty);

            // Room link over the rooms of the owning calculation. It is visible only for the
            // industrial-buildings methodic.
            _roomProperty = new CComboBoxLinkProperty("RoomName", this, "_linkedRoom")
            {
                Category = "01_LinkToObjects",
                DisplayName = "RoomName",
                WidthEditField = 200
            };
            _roomProperty.setGetItemsFunctions(getRoomsItems);
            addProperty(_roomProperty);


            // Read-only PF room link. The user sees it but cannot pick a value, and its list is
            // built from the scenario's PF rooms.
            var LinkedRoom = new CComboBoxLinkProperty("LinkedRoomPF", this, "_LinkedRoomPF")
            {
                EditorType = "telraraBaseClasses, telrara.Controls.PropertyEditors.ComboBoxWithFilterPropertyEditor",
                Category = "01_LinkToObjects",
                DisplayName = "Помещение PF",
                WidthEditField = 200,
                IsReadOnly = true
            };
            LinkedRoom.setGetItemsFunctions(() =>
            {
                var items = new List<KeyValuePair<string, object>>();

                IObject scenario = getObject<IScenario>();

                if (scenario != null)
                {
                    var p = new List<IPFRoom>();
                    scenario.getAllChildsCast(p);
                    // GroupBy keeps floors in the order in which they first appear, not sorted by
                    // index, and sorts names only within each floor. For example, rooms "B" on
                    // floor 2, "A" on floor 1 and "A" on floor 2 come out as A(2), B(2), A(1).
                    p = p.GroupBy(x => x.FloorIndex).Select(g => g.OrderBy(x => x.getName())).SelectMany(g => g).ToList();
                    foreach (IPFRoom room in p)
                    {
                        string name = room.getName();
                        items.Add(new KeyValuePair<string, object>(name, room));
                    }
                }
                return items;
            });
            addProperty(LinkedRoom);


            var ppf = new CBoolProperty("AutoMaxVisibilityDistance", this, "_auto_maxVisibilityDistance")
            {
                Category = "03_VELBELIA",
                DisplayName = "AutoMaxVisibilityDistance",
                ToolTip = LocalizerBus.getL("AutoMaxVisibilityDistanceHint")
            };
            // Runs only on a user edit of the toggle, after the field already holds the new value.
            ppf.setOnChangedByUser(x =>
            {
                if (_auto_maxVisibilityDistance)
                {
                    // The two queries are sent only when the flag is switched on, each carrying
                    // this point. Switching it off sends nothing.
                    MessageBus.sendQuery(4121, "CalculationPoint", this);
                    MessageBus.sendQuery(4113, "CalculationPoint", this);
                }
                // When the toggle itself is read-only, the locks on MaxVisibilityDistance and
                // BlockTime are left as they were.
                if (!getProperty("AutoMaxVisibilityDistance").IsReadOnly)
                {
                    setPropertyReadOnly("MaxVisibilityDistance", _auto_maxVisibilityDistance);
                    setPropertyReadOnly("BlockTime", _auto_maxVisibilityDistance);
                    MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
                }
            });
            addProperty(ppf);

            var pmvd = new CDoubleProperty("MaxVisibilityDistance", this, "_maxVisibilityDistance")
            {
                Category = "03_VELBELIA",
                DisplayName = "VisibilityDistance",
                Format = "{0:0.##}",
                MeasureUnit = LocalizerBus.getL("MeasureUnitMeter")
            };
            pmvd.setOnChangedByUser(arg =>
            {
                // Finds the device manager under the enclosing scenario, then collects its
                // VISIBILITY devices. The ?. lets null children through the filter as non-matches.
                IObject fdsDevManager = getObjectCast<IScenario>().getChild<IFDSDeviceManager>();
                var list = new List<IFDSDevice>();
                fdsDevManager.getAllChildsCast(list, x => x?.Quantity == "VISIBILITY");

                foreach (IFDSDevice fdsDevice in list)
                {
                    // Only devices whose name is a key in _fdsDeviceName are updated. For example,
                    // with links {"D1","D2"} and VISIBILITY devices D1 and D3, only D1 gets the
                    // new maximum.
                    if (_fdsDeviceName.ContainsKey(fdsDevice.getName())) fdsDevice.MaxParameterValue = _maxVisibilityDistance;
                }
            });
            addProperty(pmvd);

            var pbt = new CConvertibleUnitOfMeasurementProperty("BlockTime", this, "_blockTime")
            {
                Category = "03_VELBELIA",
                DisplayName = "BlockTime",
                IsReadOnly = true,
                Format = "{0:0.##}",
                MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds"),
                ToFormattedStringSpecific = getTblStringAutoUnit
            };
            addProperty(pbt);

            var pct = new CConvertibleUnitOfMeasurementProperty("CalculationTime", this, "_calculationTime")
            {
                Category = "03_VELBELIA",
                DisplayName = "CalculationTime",
                IsVisible = false,
                Format = "{0:0.##}",
                MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds")
            };
            addProperty(pct);

            var pset = new CConvertibleUnitOfMeasurementProperty("StartEvacuationTime", this, "_startEvacuationTime")
            {
                Category = "04_Evacuation",
                DisplayName = "StartEvacuationTime",
                IsReadOnly = true,
                Format = "{0:0.##}",
                MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds"),
                IsVisible = false
            };
            addProperty(pset);

            var pet = new CConvertibleUnitOfMeasurementProperty("EvacuationTime", this, "_evacuationTime")
            {
                Category = "04_Evacuation",
                DisplayName = "EvacuationTime",
                IsReadOnly = true,
                Format = "{0:0.##}",
                MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds")
            };
            addProperty(pet);

            var pwt = new CConvertibleUnitOfMeasurementProperty("WaitingTime", this, "_waitingTime")
            {
                Category = "04_Evacuation",
                DisplayName = "WaitingTime",
                IsReadOnly = true,
                Format = "{0:0.##}",
                IsVisible = false,
                MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds")
            };
            addProperty(pwt);

            // The pmvd variable is reused for several properties. Each instance is passed to
            // addProperty before the variable is overwritten, so every one stays registered.
            pmvd = new CDoubleProperty("EvacuationPossibility", this, "_evacuationPossibility")
            {
                Category = "04_Evacuation",
                DisplayName = "EvacuationPossibility",
                IsReadOnly = true,
                Format = "{0:0.###}"
            };
            addProperty(pmvd);

            pmvd = new CDoubleProperty("X", this, "_x")
            {
                Category = "05_Position",
                DisplayName = "X",
                IsVisible = false
            };
            addProperty(pmvd);

            pmvd = new CDoubleProperty("Y", this, "_y")
            {
                Category = "05_Position",
                DisplayName = "Y",
                IsVisible = false
            };
            addProperty(pmvd);

            pmvd = new CDoubleProperty("Z", this, "_z")
            {
                Category = "05_Position",
                DisplayName = "Z",
                IsVisible = false
            };
            addProperty(pmvd);

            var pointOrder = new CIntProperty("Order", this, "_order")
            {
                Category = "Order",
                DisplayName = "Order",
                IsVisible = false
            };
            addProperty(pointOrder);

            ppf = new CBoolProperty("IsUserCreated", this, "_isUserCreated")
            {
                Category = "06_System",
                DisplayName = "IsUserCreated",
                IsVisible = false
            };
            addProperty(ppf);

            var ptpc = new CIntProperty("TotalPeopleCount", this, "_totalPeopleCount")
            {
                Category = "07_FirePossibility",
                DisplayName = "PeopleCount",
                IsVisible = false,
                IsReadOnly = true
            };
            addProperty(ptpc);

            var pnepc = new CIntProperty("NonEvacuatedPeopleCount", this, "_nonEvacuatedPeopleCount")
            {
                Category = "07_FirePossibility",
                DisplayName = "NonEvacuatedPeopleCount",
                IsVisible = false,
                IsReadOnly = true
            };
            addProperty(pnepc);

            // The industrial methodic is only the starting layout. The methodic of the calculation
            // the point belongs to replaces it once the point has a parent or is loaded.
            setPropertiesVisibleByMethodic(CalculationMethodic.IndustrialBuildings);
        }

        /// <summary>
        /// DoorName is left out of saving, so a legacy door name exists only in data read before
        /// this change. updateDoors turns it into LinkedDoor.
        /// </summary>
        public override bool isPropertySerializable(IProperty property)
        {
            if (property.Name == "DoorName")
            {
                return false;
            }
            return base.isPropertySerializable(property);
        }

        /// <summary>
        /// Shows or hides methodic-specific properties, then re-applies the calculated/manual
        /// rules, which may override visibility set here.
        /// </summary>
        public void setPropertiesVisibleByMethodic(CalculationMethodic methodic)
        {
            // RoomName is shown only for industrial buildings, NonEvacuatedPeopleCount only for
            // F11, and EvacuationPossibility for every methodic except F11.
            setPropertyVisible("RoomName", methodic == CalculationMethodic.IndustrialBuildings);
            setPropertyVisible("NonEvacuatedPeopleCount", methodic == CalculationMethodic.BuildingsF11);
            setPropertyVisible("EvacuationPossibility", methodic != CalculationMethodic.BuildingsF11);
            // The same possibility value is labelled "Enj" for industrial buildings and "Pe" for
            // the others.
            getProperty("EvacuationPossibility").DisplayName = (methodic == CalculationMethodic.IndustrialBuildings ? "Enj" : "Pe");

            setPropertiesByGetValuesMethod();
        }

        public void setPropertiesByGetValuesMethod()
        {
            setPropertyVisible("GetValuesMethod", IsUserCreated);

            // False only for a user-created point in manual mode. For such a point the device,
            // door and visibility inputs are hidden, and BlockTime, EvacuationTime, WaitingTime
            // and NonEvacuatedPeopleCount become editable so the user can type the values in.
            bool isPropertiesVisible = IsGetValuesMethodCalc || !IsUserCreated;
            setPropertyVisible("LinkedDoor", isPropertiesVisible);
            setPropertyVisible("FDSDeviceNames", isPropertiesVisible);
            setPropertyVisible("MaxVisibilityDistance", isPropertiesVisible);
            // The lock follows the auto flag, not isPropertiesVisible, so an auto point keeps the
            // distance read-only even while it is visible.
            setPropertyReadOnly("MaxVisibilityDistance", _auto_maxVisibilityDistance);
            setPropertyVisible("AutoMaxVisibilityDistance", isPropertiesVisible);
            setPropertyReadOnly("BlockTime", isPropertiesVisible);

            // A user-created point always shows an editable start time. A generated point has it
            // locked only while its values are calculated.
            if (IsUserCreated)
            {
                setPropertyVisible("StartEvacuationTime", true);
                setPropertyReadOnly("StartEvacuationTime", false);
            }
            else
            {
                setPropertyReadOnly("StartEvacuationTime", IsGetValuesMethodCalc);
            }
            setPropertyReadOnly("EvacuationTime", isPropertiesVisible);
            setPropertyReadOnly("WaitingTime", isPropertiesVisible);
            setPropertyReadOnly("NonEvacuatedPeopleCount", isPropertiesVisible);
        }

        public void updateDevices()
        {
            // Replaces the device list with the scenario's current devices. The selected set in
            // _fdsDeviceName is not touched here.
            _combobox_property.Items = getScenarioFDSDevices();
        }

        private void onGetValuesMethodChanged(object obj)
        {
            setPropertiesByGetValuesMethod();
            MessageBus.sendMessage((int)MessageCode.CURSOR_CHANGED, this);
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, this);
        }

        private void updateDoors()
        {
            // Runs only while no door object is linked and a legacy name exists. List.Find returns
            // a default pair with a null Value when no item has that name, so LinkedDoor then
            // stays null.
            if (LinkedDoor == null && !string.IsNullOrEmpty(_doorName.Key))
            {
                var items = getDoorsAndRegionsItems();
                LinkedDoor = (IObject)items.Find(x => ((IObject)x.Value).getName() == _doorName.Key).Value;
                // The legacy name is cleared whether or not a match was found, so the conversion
                // is tried once per loaded name.
                _doorName = new KeyValuePair<string, object>();
            }
        }

        /// <summary>
        /// Has no body, but updateComboBoxProperties and afterLoad still call it alongside the
        /// device and door refreshes.
        /// </summary>
        public void updateRooms()
        {
        }

        public List<KeyValuePair<string, object>> getRoomsItems()
        {
            // Delegates to the static overload with this point as the starting object.
            return getRoomsItems(this);
        }

        /// <summary>
        /// The rooms of the calculation that obj belongs to.
        /// </summary>
        internal static List<KeyValuePair<string, object>> getRoomsItems(IObject obj)
        {
            var list = new List<KeyValuePair<string, object>>();
            ICalculation calc = obj.getObjectCast<ICalculation>();
            // Returns an empty list when obj has no enclosing calculation. Rooms with equal names
            // each get their own entry.
            if (calc == null) return list;
            var objs = new List<IRoom>();
            calc.getAllChildsCast(objs);
            foreach (IRoom room in objs)
            {
                list.Add(new KeyValuePair<string, object>(room.getName(), room));
            }
            return list;
        }

        public override void afterSetParent()
        {
            base.afterSetParent();

            // Numbers the point only when it has no order yet and has a parent. For example,
            // sibling orders 1, 2 and 5 give 6, and siblings that are all -1 give max -1, which
            // becomes 0, so the order is 1.
            if (getPropertyValue<int>("Order") == -1 && _parent != null)
            {
                int max = _parent.getChildsCast<IOrderedObject>().Max(x => x.Order);
                if (max == -1)
                {
                    max = 0;
                }
                Order = max + 1;
            }

            ICalculation calc = getObjectCast<ICalculation>();
            if (calc != null)
            {
                // Applies the visibility layout of the calculation the point now belongs to.
                // Without an enclosing calculation, the layout from initialize stays.
                setPropertiesVisibleByMethodic(calc.getCalculationMethodic());
            }
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Point");
        }

        public override IObject castToParent(IObject obj)
        {
            // Accepts a parent by taking the nearest point manager reached from obj. A null obj
            // gives null.
            return obj == null ? null : obj.getObject<IPointManager>();
        }

        public void addFDSDevice(IFDSDevice device)
        {
            // A null device is ignored. A device whose name is already a key is also ignored, so
            // the first object stored under a name is kept.
            if (device == null) return;
            string name = device.getName();
            if (!_fdsDeviceName.ContainsKey(name))
            {
                _fdsDeviceName.Add(name, device);
            }
        }

        public void removeFDSDevice(IFDSDevice device)
        {
            // Removes by the device's name, so any linked object stored under that name is
            // unlinked, whether or not it is the same instance.
            if (device == null) return;
            string name = device.getName();
            if (_fdsDeviceName.ContainsKey(name))
            {
                _fdsDeviceName.Remove(name);
            }
        }

        public void clearFDSDevices()
        {
            _fdsDeviceName.Clear();
        }

        public string[] getLinkedFDSDeviceNames()
        {
            // Returns the linked keys in the dictionary's enumeration order.
            var l = new List<string>();
            foreach (var pair in _fdsDeviceName)
            {
                l.Add(pair.Key);
            }
            return l.ToArray();
        }

        /// <summary>
        /// Maps each rskFDSDevice in the scenario by name. For duplicate names only the first
        /// device found is kept. The result is empty when there is no enclosing scenario.
        /// </summary>
        public Dictionary<string, object> getScenarioFDSDevices()
        {
            var d = new Dictionary<string, object>();
            IObject scenario = getObject<IScenario>();
            if (scenario != null)
            {
                var list = new List<rskFDSDevice>();
                scenario.getAllChildsCast(list);
                foreach (rskFDSDevice dev in list)
                {
                    string devname = dev.getName();
                    if (!d.ContainsKey(devname))
                    {
                        d.Add(devname, dev);
                    }
                }
            }
            return d;
        }

        public List<KeyValuePair<string, object>> getDoorsAndRegionsItems()
        {
            var d = new List<KeyValuePair<string, object>>();
            IObject scenario = getObject<IScenario>();
            if (scenario != null)
            {
                var list = new List<rskPFDoor>();
                scenario.getAllChildsCast(list);
                // Same ordering as the PF room list: floors in the order they first appear, names
                // sorted within each floor.
                list = list.GroupBy(x => x.FloorIndex).Select(g => g.OrderBy(x => x.getName())).SelectMany(g => g).ToList();
                foreach (rskPFDoor door in list)
                {
                    string name = door.getName();
                    // Door names that contain any of these substrings are left out of the list.
                    if(!name.Contains("Remaining (Total") &&
                       !name.Contains("Exited (Total") &&
                       !name.Contains("width(m)") && 
                       !name.Contains("total boundary(m)") &&
                       !name.Contains("[+X]") &&
                        !name.Contains("[-X]") &&
                        !name.Contains("[+Y]") &&
                        !name.Contains("[-Y]"))
                        d.Add(_doorsLinkProperty.GetSpecificKey(door));
                }

                // Regions are appended after all doors, without filtering or sorting, and are
                // labelled by the same delegate.
                var regions = new List<rskPFRegion>();
                scenario.getAllChildsCast(regions);
                foreach (rskPFRegion r in regions)
                {
                    d.Add(_doorsLinkProperty.GetSpecificKey(r));
                }
            }
            return d;
        }

        /// <summary>
        /// Unlike getRoomsItems, this builds a dictionary by name, so two rooms with the same name
        /// make Dictionary.Add throw an ArgumentException.
        /// </summary>
        public Dictionary<string, object> getCalculationRooms()
        {
            var d = new Dictionary<string, object>();
            ICalculation calc = getObjectCast<ICalculation>();
            if (calc != null)
            {
                var list = new List<IRoom>();

                calc.getAllChildsCast(list);

                foreach (IRoom room in list)
                {
                    d.Add(room.getName(), room);
                }
            }
            return d;
        }

        /// <summary>
        /// Recomputes EvacuationPossibility from the stored times and writes it through the
        /// property. It does nothing when the point has no enclosing calculation.
        /// </summary>
        public void updateEvacuationPossibility()
        {
            ICalculation calc = getObjectCast<ICalculation>();

            if (calc == null)
            {
                return;
            }
            CalculationMethodic calcMethodic = calc.getCalculationMethodic();

            var model = getObjectCast<IScenario>();
            // Defaults to 2 when there is no scenario. The V3 branch is therefore reached only
            // when a scenario exists, which updateEvacuationPossibilityV3 relies on when it reads
            // the scenario's children.
            int DataImportVersion = 2;
            if (model != null)
            {
                DataImportVersion = model.GetDataImportVersion();
            }
            if (DataImportVersion == 2)
            {
                getProperty("StartEvacuationTime").IsVisible = true;
                if (calcMethodic == CalculationMethodic.CommonBuildings)
                {
                    updateEvacuationPossibilityCommonBuildings();
                }
                else if (calcMethodic == CalculationMethodic.IndustrialBuildings)
                {
                    updateEvacuationPossibilityIndustrialBuildings();
                }
                else if (calcMethodic == CalculationMethodic.BuildingsF11)
                {
                    // A methodic not listed here writes nothing, and the previous possibility
                    // stays.
                    updateEvacuationPossibilityBuildingsF11();
                }
            }
            else
            {
                getProperty("StartEvacuationTime").IsVisible = false;
                updateEvacuationPossibilityV3();
            }

            // Runs after the version branch, so a user-created point always ends with a visible,
            // editable start time, even under V3.
            if (IsUserCreated)
            {
                getProperty("StartEvacuationTime").IsVisible = true;
                getProperty("StartEvacuationTime").IsReadOnly = false;
            }
        }

        private void updateEvacuationPossibilityCommonBuildings()
        {
            // The critical time is the block time, or the calculation time when no block was
            // found.
            double tb = _blockTime;
            if (double.IsNaN(tb))
            {
                tb = _calculationTime;
            }

            // When the helper's zero condition holds for the evacuation time and critical time,
            // the result is NaN, which the table shows as "---".
            if (CalcHelperDLL.ConditionEvacuationPossibility0(_evacuationTime, tb))
            {
                setPropertyValue("EvacuationPossibility", double.NaN);
                return;
            }

            // The movement time cannot go negative. For example, evacuation at 120 s and start at
            // 150 s give dt 0, not -30.
            double dt = _evacuationTime - _startEvacuationTime;
            if (dt < 0)
            {
                dt = 0;
            }

            if (CalcHelperDLL.ConditionEvacuationPossibility00(_waitingTime, dt, tb))
            {
                setPropertyValue("EvacuationPossibility", 0);
                return;
            }

            if (CalcHelperDLL.ConditionEvacuationPossibility999(dt, _startEvacuationTime, tb))
            {
                setPropertyValue("EvacuationPossibility", 0.999);
                return;
            }

            // A start time of zero or below yields 0.999. A NaN start compares false here and
            // falls through to the general formula.
            if (_startEvacuationTime < double.Epsilon)
            {
                setPropertyValue("EvacuationPossibility", 0.999);
                return;
            }

            double possibility = CalcHelperDLL.CalcEvacuationPossibility(tb, dt, _startEvacuationTime);
            setPropertyValue("EvacuationPossibility", possibility);
        }

        /// <summary>
        /// Same sequence as the common-buildings version, with an extra cut-off at 80% of the
        /// critical time. Waiting time is not used.
        /// </summary>
        private void updateEvacuationPossibilityIndustrialBuildings()
        {
            double tb = _blockTime;
            double T_critIndustrial = tb;

            if (double.IsNaN(T_critIndustrial))
            {
                T_critIndustrial = _calculationTime;
            }

            if (CalcHelperDLL.ConditionEvacuationPossibility0(_evacuationTime, T_critIndustrial))
            {
                setPropertyValue("EvacuationPossibility", double.NaN);
                return;
            }

            double dt = _evacuationTime - _startEvacuationTime;
            if (dt < 0)
            {
                dt = 0;
            }

            // For example, a critical time of 100 s and dt of 85 s gives 85 ≥ 80, so the minimal
            // value 0.001 is stored.
            if (dt >= 0.80 * T_critIndustrial)
            {
                setPropertyValue("EvacuationPossibility", 0.001f);
                return;
            }

            if (CalcHelperDLL.ConditionEvacuationPossibility999(dt, _startEvacuationTime, T_critIndustrial))
            {
                setPropertyValue("EvacuationPossibility", 0.999);
                return;
            }

            if (_startEvacuationTime < double.Epsilon)
            {
                setPropertyValue("EvacuationPossibility", 0.999);
                return;
            }

            // When no earlier branch returned and the start time is NaN, nothing is written, and
            // the property keeps its previous value.
            if (!double.IsNaN(_startEvacuationTime))
            {
                double possibility2 = CalcHelperDLL.CalcEvacuationPossibility(T_critIndustrial, dt, _startEvacuationTime);
                setPropertyValue("EvacuationPossibility", possibility2);
            }
        }

        /// <summary>
        /// Import-version-3 path. The possibility is the smallest non-NaN value over all behaviors,
        /// each with its own start time and the evacuation time of its people.
        /// </summary>
        private void updateEvacuationPossibilityV3()
        {
            double minEvacuationPossibility = double.NaN;
            var scenario = getObjectCast<IScenario>();
            var fPFBehaviors = new List<IPFBehavior>();
            scenario.getAllChildsCast(fPFBehaviors);
            var fPFPeoples = new List<IPFPeople>();
            scenario.getAllChildsCast(fPFPeoples);

            var fPFDoors = new List<IPFDoor>();
            scenario.getAllChildsCast(fPFDoors);

            var fPFRegions = new List<IPFRegion>();
            scenario.getAllChildsCast(fPFRegions);

            var fPFPeoplesSortedByBehavior = TableHelpers.GetPeoplesSortedByBehavior(fPFPeoples);
            // In calculated mode each behavior is evaluated separately. In manual mode only the
            // point's own stored evacuation time is used.
            if (IsGetValuesMethodCalc)
            {
                foreach (var PFBehavior in fPFBehaviors)
                {
                    var evacStartTime = PFBehavior.StartEvacuationTime;
                    // NaN when no people are grouped under this behavior's index, and that NaN is
                    // skipped by the minimum below.
                    var evacuationTime = fPFPeoplesSortedByBehavior.ContainsKey(PFBehavior.BehaviorIndex) ? TableHelpers.GetEvacuationTime(fPFPeoplesSortedByBehavior[PFBehavior.BehaviorIndex], this, fPFDoors, fPFRegions) : double.NaN;

                    var evacuationValue = GetEvacuationPossibilityV3(this, evacStartTime, evacuationTime);

                    // Keeps the minimum while ignoring NaN. For example, behavior values 0.999,
                    // NaN and 0.62 give 0.62, and all NaN leave the result NaN.
                    if (!double.IsNaN(evacuationValue))
                    {
                        if (double.IsNaN(minEvacuationPossibility))
                        {
                            minEvacuationPossibility = evacuationValue;
                        }
                        else if (minEvacuationPossibility > evacuationValue)
                        {
                            minEvacuationPossibility = evacuationValue;
                        }
                    }
                }
            }
            else
            {
                // The start time is taken as 0. With the common or formula-6 industrial methodic,
                // start 0 reaches the "start below epsilon" branch, so the result can only be NaN,
                // a fixed cut-off, or 0.999, never the general formula.
                minEvacuationPossibility = GetEvacuationPossibilityV3(this, 0, EvacuationTime);
            }
            setPropertyValue("EvacuationPossibility", minEvacuationPossibility);
        }

        /// <summary>
        /// Returns the point's possibility for the given times as it is, NaN included.
        /// </summary>
        private static double GetEvacuationPossibilityV3(ICalculationPoint point, double startEvacuationTime, double evacuationTime)
        {
            double minEvacuationPossibility = double.NaN;
            double evacuationValue = point.CalculateEvacuationPossibility(startEvacuationTime, evacuationTime);

            if (!double.IsNaN(evacuationValue))
            {
                if (double.IsNaN(minEvacuationPossibility))
                {
                    minEvacuationPossibility = evacuationValue;
                }
                else if (minEvacuationPossibility > evacuationValue)
                {
                    minEvacuationPossibility = evacuationValue;
                }
            }
            return minEvacuationPossibility;
        }

        private void updateEvacuationPossibilityBuildingsF11()
        {
            // With no people counted the result is 0. Otherwise the helper's value is used,
            // clamped at 0 from below.
            double mr = 0.0;
            if (_totalPeopleCount > 0)
            {
                mr = CalcHelperDLL.CalcEvacuationPossibilityF11(_totalPeopleCount, _nonEvacuatedPeopleCount);
                if (mr < 0)
                {
                    mr = 0;
                }
            }
            setPropertyValue("EvacuationPossibility", mr);
        }

        /// <summary>
        /// Evaluates the methodic's formula for given start and evacuation times and returns the
        /// result without storing it. Block, calculation and waiting times still come from the
        /// fields. The result is NaN without a calculation or for an unlisted methodic.
        /// </summary>
        public double CalculateEvacuationPossibility(double startEvacuationTime, double evacuationTime)
        {
            ICalculation calc = getObjectCast<ICalculation>();
            if (calc == null)
            {
                return double.NaN;
            }
            CalculationMethodic calcMethodic = calc.getCalculationMethodic();

            if (calcMethodic == CalculationMethodic.CommonBuildings)
            {
                return CalculateEvacuationPossibilityCommonBuildings(startEvacuationTime, evacuationTime);
            }
            else if (calcMethodic == CalculationMethodic.IndustrialBuildings)
            {
                return CalculateEvacuationPossibilityIndustrialBuildings(startEvacuationTime, evacuationTime);
            }
            else if (calcMethodic == CalculationMethodic.BuildingsF11)
            {
                return CalculateEvacuationPossibilityBuildingsF11();
            }
            return double.NaN;
        }

        /// <summary>
        /// Same branches and fallbacks as updateEvacuationPossibilityCommonBuildings, but with the
        /// times passed in, and returning the value instead of setting the property.
        /// </summary>
        private double CalculateEvacuationPossibilityCommonBuildings(double startEvacuationTime, double evacuationTime)
        {
            double tb = _blockTime;
            if (double.IsNaN(tb))
            {
                tb = _calculationTime;
            }

            if (CalcHelperDLL.ConditionEvacuationPossibility0(evacuationTime, tb))
            {
                return double.NaN;
            }

            double dt = evacuationTime - startEvacuationTime;
            if (dt < 0)
            {
                dt = 0;
            }

            if (CalcHelperDLL.ConditionEvacuationPossibility00(_waitingTime, dt, tb))
            {
                return 0.0;
            }

            if (CalcHelperDLL.ConditionEvacuationPossibility999(dt, startEvacuationTime, tb))
            {
                return 0.999;
            }

            if (startEvacuationTime < double.Epsilon)
            {
                return 0.999;
            }

            return CalcHelperDLL.CalcEvacuationPossibility(tb, dt, startEvacuationTime);
        }

        private double CalculateEvacuationPossibilityIndustrialBuildings(double startEvacuationTime, double evacuationTime)
        {
            double tb = _blockTime;
            double T_critIndustrial = tb;
            if (double.IsNaN(T_critIndustrial))
            {
                T_critIndustrial = _calculationTime;
            }

            var model = getObjectCast<IScenario>();

            // The formula-6 branch mirrors updateEvacuationPossibilityIndustrialBuildings.
            // Otherwise a Z score is computed from the movement time and the critical time.
            if (model.IsFormula_6())
            {
                if (CalcHelperDLL.ConditionEvacuationPossibility0(evacuationTime, T_critIndustrial))
                {
                    return double.NaN;
                }

                double dt = evacuationTime - startEvacuationTime;
                if (dt < 0)
                {
                    dt = 0;
                }

                if (dt >= 0.80 * T_critIndustrial)
                {
                    return 0.001;
                }

                if (CalcHelperDLL.ConditionEvacuationPossibility999(dt, startEvacuationTime, T_critIndustrial))
                {
                    return 0.999;
                }

                if (startEvacuationTime < double.Epsilon)
                {
                    return 0.999;
                }

                if (!double.IsNaN(startEvacuationTime))
                {
                    return CalcHelperDLL.CalcEvacuationPossibility(T_critIndustrial, dt, startEvacuationTime);
                }
            }
            else
            {
                // t is the movement time here. Unlike dt above, it is not clamped at zero.
                double t = evacuationTime - startEvacuationTime;
                if (double.IsNaN(tb))
                {
                    if (!double.IsNaN(_calculationTime))
                    {
                        // With no block time, the calculation time is used, and Z below applies
                        // 0.8, e.g. calc 100 s gives tb 100 and 0.8·tb 80.
                        tb = _calculationTime;
                    }
                }
                // Spreads. For example, tb 100, evacuation 60 and start 20 give t 40. Untrained
                // staff gives m 12, and a non-worst case gives l 30. Then Z = (80 − 40 − 20) /
                // √(144 + 900) ≈ 0.62.
                double m = t * (model.IsTrainedStaff ? 0.1 : 0.3);
                double l = tb * (model.IsWorstCaseScenario ? 0.0 : 0.3);
                double Z = (0.8 * tb - t - startEvacuationTime) / Math.Sqrt(m * m + l * l);
                double enj;
                // When m and l are both zero (t 0 in the worst case), a zero numerator gives 0/0,
                // which is NaN and handled here. A non-zero numerator gives ±Infinity, which goes
                // on to CalcEnj.
                if (double.IsNaN(Z))
                {
                    enj = double.NaN;
                }
                else
                {
                    enj = CalcHelperDLL.CalcEnj(Z);
                }
                return enj;
            }
            // Reached only from the formula-6 branch, when none of its checks returned and the
            // start time is NaN.
            return double.NaN;
        }

        private double CalculateEvacuationPossibilityBuildingsF11()
        {
            double mr = 0.0;
            if (_totalPeopleCount > 0)
            {
                mr = CalcHelperDLL.CalcEvacuationPossibilityF11(_totalPeopleCount, _nonEvacuatedPeopleCount);
                if (mr < 0)
                {
                    mr = 0;
                }
            }
            return mr;
        }

        public void clear()
        {
            // Drops every device link. The device combo's item list is left as it is.
            _fdsDeviceName.Clear();
        }

        /// <summary>
        /// Returns scenario devices whose FDSObjectId is among the link keys, optionally narrowed
        /// to one quantity. Without a scenario it returns an empty array.
        /// </summary>
        public IFDSDevice[] getLinkedFDSDevices(string quantity)
        {
            string[] ids = getLinkedFDSDeviceNames();

            var scen = getObjectCast<IScenario>();

            if (scen == null)
            {
                return new IFDSDevice[0];
            }

            var devs = new List<IFDSDevice>();
            scen.getAllChildsCast(devs);
            var toreturn = new List<IFDSDevice>();

            for (int i = 0; i < devs.Count; i++)
            {
                IFDSDevice device = devs[i];

                // The link keys are matched against FDSObjectId, not getName, so a device is found
                // only when the key stored for it equals its object id.
                if (ids.Contains(device.FDSObjectId))
                {
                    // A null, empty or whitespace quantity applies no filter. Otherwise the
                    // normalized quantity must match, ignoring case.
                    if (string.IsNullOrWhiteSpace(quantity) ||
                        device.getNormalizedQuantity().Equals(quantity, StringComparison.InvariantCultureIgnoreCase))
                    {
                        toreturn.Add(device);
                    }
                }
            }
            return toreturn.ToArray();
        }

        public void updateComboBoxProperties()
        {
            // Refreshes the device list, then converts a legacy door name, then the rooms.
            updateDevices();
            updateDoors();
            updateRooms();
        }

        /// <summary>
        /// Table text for 80% of the critical time in whole seconds. For example, a block time of
        /// 125 gives "100". With no block but a calculation time of 90 it gives "&gt;72", and with
        /// neither it gives "---".
        /// </summary>
        public string get08TblString()
        {
            if (double.IsNaN(_blockTime))
            {
                if (double.IsNaN(_calculationTime))
                {
                    return "---";
                }
                else
                {
                    return ">" + (0.8 * _calculationTime).ToString("F0");
                }
            }
            else
            {
                return (0.8 * _blockTime).ToString("F0");
            }
        }

        /// <summary>
        /// Minute version of get08TblString with two decimals. For example, a block time of 150 s
        /// gives 0.8 × 2.5 = "2.00".
        /// </summary>
        public string get08TblMinutesString()
        {
            if (double.IsNaN(_blockTime))
            {
                if (double.IsNaN(_calculationTime))
                {
                    return "---";
                }
                else
                {
                    return ">" + (0.8 * (_calculationTime / 60)).ToString("F2");
                }
            }
            else
            {
                return (0.8 * (_blockTime / 60)).ToString("F2");
            }
        }

        public string getTblStringAutoUnit()
        {
            // The value shown is the block time, or the calculation time when there is no block.
            // The ">" prefix below marks that fallback.
            double time = double.IsNaN(_blockTime) ? _calculationTime : _blockTime;
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
            {
                time /= 60;
            }

            // Seconds are shown without fractional digits, and minutes with up to two. For
            // example, 150 s shown in minutes gives "2.5", and 150 s shown in seconds gives "150".
            string format = "0.";
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
            {
                format = "0.##";
            }

            if (double.IsNaN(_blockTime))
            {
                if (double.IsNaN(_calculationTime))
                {
                    return "---";
                }
                else
                {
                    return ">" + time.ToString(format) + " " + LocalizerBus.getL(CTimeUnitOfMeasurement.GetUnitName());
                }
            }
            else
            {
                return time.ToString(format) + " " + LocalizerBus.getL(CTimeUnitOfMeasurement.GetUnitName());
            }
        }

        /// <summary>
        /// Critical time in whole seconds, with "&gt;" marking the calculation-time fallback and
        /// "---" when neither time is set.
        /// </summary>
        public string getTblString()
        {
            if (double.IsNaN(_blockTime))
            {
                if (double.IsNaN(_calculationTime))
                {
                    return "---";
                }
                else
                {
                    return ">" + _calculationTime.ToString("F0");
                }
            }
            else
            {
                return _blockTime.ToString("F0");
            }
        }

        /// <summary>
        /// Same as getTblString in minutes with two decimals. For example, no block and a
        /// calculation time of 300 s give "&gt;5.00".
        /// </summary>
        public string getTblMinutesString()
        {
            if (double.IsNaN(_blockTime))
            {
                if (double.IsNaN(_calculationTime))
                {
                    return "---";
                }
                else
                {
                    return ">" + (_calculationTime / 60).ToString("F2");
                }
            }
            else
            {
                return (_blockTime / 60).ToString("F2");
            }
        }

        public string getWaitTimeString()
        {
            // NaN waiting time prints "---". Any other value is printed as whole seconds.
            if (double.IsNaN(_waitingTime))
            {
                return "---";
            }
            else
            {
                return _waitingTime.ToString("F0");
            }
        }

        public string getStartEvacuationString()
        {
            if (double.IsNaN(_startEvacuationTime))
            {
                return "---";
            }
            else
            {
                return _startEvacuationTime.ToString("F0");
            }
        }

        /// <summary>
        /// Start time in minutes with two decimals. For example, 90 s gives "1.50", and NaN gives
        /// "---".
        /// </summary>
        public string getStartEvacuationMinutesString()
        {
            if (double.IsNaN(_startEvacuationTime))
            {
                return "---";
            }
            else
            {
                return (_startEvacuationTime / 60).ToString("F2");
            }
        }

        public string getEvacuationTimeString()
        {
            if (double.IsNaN(_evacuationTime))
            {
                return "---";
            }
            else
            {
                return _evacuationTime.ToString("F0");
            }
        }

        public string getEvacuationTimeMinutesString()
        {
            // Evacuation time in minutes with two decimals, or "---" when NaN.
            if (double.IsNaN(_evacuationTime))
            {
                return "---";
            }
            else
            {
                return (_evacuationTime / 60).ToString("F2");
            }
        }

        public string getEvacuationPossibiltyString()
        {
            if (double.IsNaN(_evacuationPossibility))
            {
                return "---";
            }

            const double coefficient = 0.999;
            const int toRemovePrecision = 12;
            // For the non-formula-6 industrial methodic, values above 0.999 would all print as
            // "1.000" or "0.999". This branch prints ten decimals instead.
            if (_evacuationPossibility > coefficient &&
                getObjectCast<ICalculation>().getCalculationMethodic() == CalculationMethodic.IndustrialBuildings &&
                !getObjectCast<IScenario>().IsFormula_6())
            {
                // Formats with many decimals and keeps the first 12 characters, which cuts the
                // value off at ten decimals without rounding. For example, 0.99998765 gives
                // "0.9999876500".
                return _evacuationPossibility.ToString("F99").Substring(0, toRemovePrecision);
            }
            return _evacuationPossibility.ToString("F03");
        }

        public override object cloneSelf()
        {
            var p = base.cloneSelf() as rskCalculationPoint;

            // Change notifications stay off while the copy is filled in, and are turned back on
            // before GetValuesMethod is assigned.
            p.IsChangeNotificationEnabled = false;
            p.setName(_name);
            p.MaxVisibilityDistance = _maxVisibilityDistance;
            p.AutoMaxVisibilityDistance = _auto_maxVisibilityDistance;

            IObject scen = getObjectCast<IScenario>();
            if (scen != null)
            {
                var list = new List<IFDSDevice>();
                scen.getAllChildsCast(list);
                foreach (KeyValuePair<string, object> pair in _fdsDeviceName)
                {
                    // Each link key is looked up as an FDSObjectId among the scenario's devices.
                    // When no device matches, null is passed, and addFDSDevice drops that link.
                    var dev = list.FirstOrDefault(d => d.FDSObjectId == pair.Key);
                    p.addFDSDevice(dev);
                }
            }

            p.X = _x;
            p.Y = _y;
            p.Z = _z;
            p.BlockTime = _blockTime;
            p.EvacuationTime = _evacuationTime;
            p.EvacuationPossibility = _evacuationPossibility;
            p.StartEvacuationTime = _startEvacuationTime;
            p.WaitingTime = _waitingTime;
            p.CalculationTime = _calculationTime;
            p.Order = _order;
            p.LinkedDoor = _linkedDoor;
            // LinkedRoom accepts only an IRoom, so a linked room of any other type is copied as
            // null.
            p.LinkedRoom = _linkedRoom as IRoom;
            p._LinkedRoomPF = _LinkedRoomPF;

            p.TotalPeopleCount = _totalPeopleCount;
            p.NonEvacuatedPeopleCount = _nonEvacuatedPeopleCount;
            p.IsUserCreated = _isUserCreated;

            p.IsChangeNotificationEnabled = true;
            p.GetValuesMethod = _getValuesMethod;
            return p;
        }

        /// <summary>
        /// Called after cloning to repoint the copied links from prototype objects to their clones.
        /// </summary>
        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();
            // Refreshes the combo items first, so door and region lookups below see the current
            // scenario.
            updateComboBoxProperties();

            IScenario scenario = getObjectCast<IScenario>();
            if (scenario != null)
            {
                //replace FDSDevices
                var tmp = new Dictionary<string, object>();


                foreach (var pair in _fdsDeviceName)
                {
                    // Keeps each key and replaces the value with the scenario child whose
                    // ClonePrototypeObject is the previously linked device.
                    tmp.Add(pair.Key, scenario.getChildCast<IObject>(obj => obj.ClonePrototypeObject == pair.Value));
                }

                _fdsDeviceName.Clear();
                foreach (var pair in tmp)
                {
                    _fdsDeviceName.Add(pair.Key, pair.Value);
                }

                //replace Door
                string id = null;
                // A linked door or region supplies its ClonedId. The first door or region whose id
                // equals it becomes the new LinkedDoor.
                var door = LinkedDoor as rskPFDoor;
                if (door != null)
                {
                    id = door.ClonedId;
                }
                var region = LinkedDoor as rskPFRegion;

                if (region != null)
                {
                    id = region.ClonedId;
                }

                if (!string.IsNullOrEmpty(id))
                {
                    var items = getDoorsAndRegionsItems();

                    foreach (KeyValuePair<string, object> pair in items)
                    {
                        var io = (IObject)pair.Value;

                        if (id == io.getId())
                        {
                            LinkedDoor = io;

                            break;
                        }
                    }
                }


                if (_LinkedRoomPF != null)
                {
                    id = _LinkedRoomPF.ClonedId;
                }

                if (!string.IsNullOrEmpty(id))
                {
                    // The PF room is looked up by id across the model. When no IPFRoom has that
                    // id, the old link stays.
                    var PFroom = _model.getObjectById(id) as IPFRoom;

                    if (PFroom != null)
                    {
                        _LinkedRoomPF = PFroom;

                    }
                }
            }
        }

        public double BlockTime
        {
            get
            {
                return _blockTime;
            }
            set
            {
                setPropertyValue("BlockTime", value);
            }
        }

        public double WaitingTime
        {
            get
            {
                return _waitingTime;
            }
            set
            {
                setPropertyValue("WaitingTime", value);
            }
        }

        public double EvacuationTime
        {
            get
            {
                return _evacuationTime;
            }
            set
            {
                setPropertyValue("EvacuationTime", value);
            }
        }

        public double StartEvacuationTime
        {
            get
            {
                return _startEvacuationTime;
            }
            set
            {
                setPropertyValue("StartEvacuationTime", value);
            }
        }

        public double MaxVisibilityDistance
        {
            get
            {
                return _maxVisibilityDistance;
            }
            set
            {
                setPropertyValue("MaxVisibilityDistance", value);
            }
        }

        public bool AutoMaxVisibilityDistance
        {
            get
            {
                return _auto_maxVisibilityDistance;
            }
            set
            {
                setPropertyValue("AutoMaxVisibilityDistance", value);
            }
        }

        public double X
        {
            get
            {
                return _x;
            }

            set
            {
                _x = value;
                setPropertyValue("X", value);
            }
        }

        public double Y
        {
            get
            {
                return _y;
            }

            set
            {
                _y = value;
                setPropertyValue("Y", value);
            }
        }

        public double Z
        {
            get
            {
                return _z;
            }

            set
            {
                _z = value;
                setPropertyValue("Z", value);
            }
        }

        /// <summary>
        /// False only when the linked door's name equals the name of a PF region in the scenario.
        /// True with no scenario, no region match, or no link, since an empty name matches no
        /// region name.
        /// </summary>
        public bool IsDoorLinked
        {
            get
            {
                bool b = true;
                IObject scenario = getObject<IScenario>();
                if (scenario != null)
                {
                    var list = new List<rskPFRegion>();
                    scenario.getAllChildsCast(list);
                    string doorName = LinkedDoorName;
                    foreach (rskPFRegion region in list)
                    {
                        if (doorName == region.getName())
                        {
                            b = false;
                            break;
                        }
                    }
                }
                return b;
            }
        }

        public string LinkedDoorName
        {
            get
            {
                // Empty string when nothing is linked, so name comparisons never meet null.
                return _linkedDoor == null ? string.Empty : _linkedDoor.getName();
            }
        }

        public IObject LinkedDoor
        {
            get
            {
                return _linkedDoor;
            }

            set
            {
                setPropertyValue(ref _linkedDoor, value, "LinkedDoor");
            }
        }

        public IRoom LinkedRoom
        {
            get
            {
                return _linkedRoom as IRoom;
            }

            set
            {
                // Goes through the "RoomName" property, which initialize binds to _linkedRoom.
                setPropertyValue("RoomName", value);
            }
        }

        public IPFRoom LinkedRoomPF
        {
            get
            {
                return _LinkedRoomPF;
            }

            set
            {
                setPropertyValue(ref _LinkedRoomPF, value, "LinkedRoomPF");
            }
        }


        public double EvacuationPossibility
        {
            get
            {
                return _evacuationPossibility;
            }

            set
            {
                setPropertyValue("EvacuationPossibility", value);
            }
        }

        /// <summary>
        /// Restores UI state after loading. It refreshes lists, migrates any legacy door name,
        /// reapplies the selected devices and the methodic layout, then sets the start-time
        /// visibility as updateEvacuationPossibility does.
        /// </summary>
        public override void afterLoad()
        {
            updateDevices();
            updateDoors();
            updateRooms();
            // The loaded link dictionary is handed to the device combo again as its selected set.
            _combobox_property.SelectedItems = _fdsDeviceName;

            var calc = getObjectCast<ICalculation>();
            if (calc != null)
            {
                setPropertiesVisibleByMethodic(calc.getCalculationMethodic());
            }
            var model = getObjectCast<IScenario>();
            int DataImportVersion = 2;
            if (model != null)
            {
                DataImportVersion = model.GetDataImportVersion();
            }
            if (DataImportVersion == 2)
            {
                getProperty("StartEvacuationTime").IsVisible = true;
            }
            else
            {
                // Under V3 a generated point hides its start time. The user-created override below
                // then shows and unlocks it for user points.
                if (_isUserCreated == false)
                {
                    getProperty("StartEvacuationTime").IsVisible = false;
                }
            }
            if (IsUserCreated)
            {
                getProperty("StartEvacuationTime").IsVisible = true;
                getProperty("StartEvacuationTime").IsReadOnly = false;
            }
        }

        public bool IsUserCreated
        {
            get
            {
                return _isUserCreated;
            }

            // Changing the flag re-applies the calculated/manual visibility rules at once, because
            // they depend on it.
            set
            {
                setPropertyValue("IsUserCreated", value);
                setPropertiesByGetValuesMethod();
            }
        }

        public double CalculationTime
        {
            get
            {
                return _calculationTime;
            }

            set
            {
                setPropertyValue("CalculationTime", value);
            }
        }

        public int Order
        {
            get
            {
                return _order;
            }

            set
            {
                // Writes through the property and then sets the field directly as well.
                setPropertyValue("Order", value);
                _order = value;
            }
        }

        public int TotalPeopleCount
        {
            get
            {
                return _totalPeopleCount;
            }

            set
            {
                setPropertyValue("TotalPeopleCount", value);
                _totalPeopleCount = value;
            }
        }
        public bool IsGetValuesMethodCalc
        {
            get
            {
                // True only while the stored text equals the current localized text of the
                // calculated choice. Any other text counts as manual.
                return _getValuesMethod == LocalizerBus.getL("GetValuesMethodCalc");
            }
        }

        public int NonEvacuatedPeopleCount
        {
            get
            {
                return _nonEvacuatedPeopleCount;
            }
            set
            {
                setPropertyValue("NonEvacuatedPeopleCount", value);
                _nonEvacuatedPeopleCount = value;
            }
        }
        public string GetValuesMethod
        {
            get
            {
                return _getValuesMethod;
            }
            set
            {
                // Writes through the property and then stores the text directly. The setter does
                // not re-run the visibility rules; only a user edit of the property does that.
                setPropertyValue("GetValuesMethod", value);
                _getValuesMethod = value;
            }
        }
    }
}
