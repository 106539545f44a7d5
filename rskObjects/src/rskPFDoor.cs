/*
 * Defines the door object of the pedestrian-flow model. In initialize it registers the door's
 * position, linked room names, width, jam time, chart choice and two object links as properties,
 * each tied to its backing field by the field's name string. The IPFDoor accessors write through
 * setPropertyValue. cloneSelf copies state with notifications switched off, and
 * replaceClonePrototypeLinks later points the copied links at the matching clones in the scenario.
 * IsExit and Quantity are derived from the link names and the chosen chart.
 */
using System;
using System.Collections.Generic;

using telrara.Objects;
using telrara.Buses;
using telrara.Data;
using telrara.Info;

namespace rsk.Objects
{
    public class rskPFDoor : rskPFObject, IPFDoor
    {
        /// <summary>
        /// Starts as the first entry of the ChartName list. Quantity maps this value to a quantity
        /// code.
        /// </summary>
        private string _ChartName = "PeopleCountDoors";
        protected String _linkedRoomName1 = string.Empty;
        protected String _linkedRoomName2 = string.Empty;
        protected double _width = 1.0;
        protected double _x;
        protected double _y;
        protected double _z;
        /// <summary>
        /// Stays NaN until a value is assigned. isPropertySerializable keeps it out of
        /// serialization.
        /// </summary>
        private double _JamTimeExit = double.NaN;
        private IPFObject _LinkedObject1;
        private IPFObject _LinkedObject2;

        public override void initialize()
        {
            base.initialize();
            // Hides the inherited StartEvacuationTime property for doors, although cloneSelf still
            // copies its value.
            getProperty("StartEvacuationTime").IsVisible = false;

            var p = getProperty("Name");
            if (p != null)
                p.WidthEditField = -1;

            // The third argument names the backing field by string, so renaming a field also means
            // changing that string.
            CIntProperty con1 = new CIntProperty("FloorIndex", this, "_floorIndex")
            {
                DisplayName = "FloorIndex",
                Category = "00_Identification",
                IsReadOnly = true,
                IsVisible = false
            };
            addProperty(con1);

            CStringProperty con = new CStringProperty("FloorName", this, "_floorName")
            {
                DisplayName = "Floor",
                Category = "00_Identification",
                IsReadOnly = true,
                WidthEditField = -1,
            };
            addProperty(con);

            CDoubleProperty prop = new CDoubleProperty("X", this, "_x");
            prop.Category = "02_Position";
            prop.DisplayName = "X";
            prop.IsVisible = false;
            addProperty(prop);

            prop = new CDoubleProperty("Y", this, "_y");
            prop.Category = "02_Position";
            prop.DisplayName = "Y";
            prop.IsVisible = false;
            addProperty(prop);

            prop = new CDoubleProperty("Z", this, "_z");
            prop.Category = "02_Position";
            prop.DisplayName = "Z";
            prop.IsVisible = false;
            addProperty(prop);

            CStringProperty p1 = new CStringProperty("LinkedRoomName1", this, "_linkedRoomName1");
            p1.Category = "03_Links";
            p1.DisplayName = "LinkedRoomName1";
            p1.IsVisible = false;
            addProperty(p1);

            p1 = new CStringProperty("LinkedRoomName2", this, "_linkedRoomName2");
            p1.Category = "03_Links";
            p1.DisplayName = "LinkedRoomName2";
            p1.IsVisible = false;
            addProperty(p1);

            prop = new CDoubleProperty("Width", this, "_width");
            prop.Category = "04_Size";
            prop.DisplayName = "Width";
            prop.Format = "{0:0.##}";
            prop.IsVisible = true;
            prop.IsReadOnly = true;
            addProperty(prop);

            // Read-only in the editor and shown with the seconds unit taken from LocalizerBus.
            var p2 = new CConvertibleUnitOfMeasurementProperty("JamTimeExit", this, "_JamTimeExit");
            p2.Category = "03_Evacuation";
            p2.DisplayName = "Время скопления";
            p2.Format = "{0:0.##}";
            p2.IsVisible = true;
            p2.IsReadOnly = true;
            p2.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
            addProperty(p2);

            var prop1 = new CStringListProperty("ChartName", this, "_ChartName");
            prop1.DisplayName = "Chart";
            prop1.Category = "04_Chart";
            prop1.EditorType = "telraraBaseClasses, telrara.Controls.PropertyEditors.StringListLocalizationPropertyEditor";
            prop1.IsReadOnly = true;
            prop1.WidthEditField = 260;
            // Each entry besides the default "PeopleCountDoors" has its own case in Quantity.
            prop1.Items = new List<string> { "PeopleCountDoors", "PeopleCountDoorsAccumulation", "PeopleCountDoorsDec", "FlowSpeedDoors", "RelativeFlowSpeedDoors" };
            // A change made by the user goes to onChartChanged, which broadcasts CURSOR_CHANGED.
            prop1.setOnChangedByUser(onChartChanged);
            addProperty(prop1);
            
            // Both link properties set isRemoveOwnerWithLinkedObject to true and are hidden from
            // the editor.
            CLinkProperty p3 = new CLinkProperty("LinkedObject1", this, "_LinkedObject1")
            {
                isRemoveOwnerWithLinkedObject = true
            };
            p3.Category = "Linked";
            p3.DisplayName = "LinkedObject1";
            p3.IsVisible = false;
            addProperty(p3);

            CLinkProperty p4 = new CLinkProperty("LinkedObject2", this, "_LinkedObject2")
            {
                isRemoveOwnerWithLinkedObject = true
            };
            p4.Category = "Linked";
            p4.DisplayName = "LinkedObject2";
            p4.IsVisible = false;
            addProperty(p4);
        }

        private void onChartChanged(object arg)
        {
            // Sends this door as the message payload with the CURSOR_CHANGED code.
            MessageBus.sendMessage((int)MessageCode.CURSOR_CHANGED, this);
        }

        public override bool isPropertySerializable(IProperty property)
        {
            // Every property except JamTimeExit is serialized.
            return property.Name != "JamTimeExit";
        }

        public override bool isCreatable()
        { return true; }

        public override string getDefaultName()
        { return LocalizerBus.getL("PFDoor"); }

        public override IObject castToParent(IObject obj)
        {
            // A null candidate gives no parent. Otherwise the parent is whatever IPFObjectsManager
            // obj.getObject returns.
            if (obj == null)
                return null;
            return obj.getObject<IPFObjectsManager>();
        }

        public override object cloneSelf()
        {
            // Change notifications are off while the fields are copied, so the setters below raise
            // none, and they are switched back on afterwards.
            IPFDoor newobj = (base.cloneSelf() as IPFDoor);
            newobj.IsChangeNotificationEnabled = false;

            newobj.PFName = this._name;
            newobj.FloorIndex = this._floorIndex;
            newobj.FloorName = this._floorName;
            newobj.FirstPeopleTime = this._firstPeopleTime;
            newobj.LastPeopleTime = this._lastPeopleTime;
            newobj.MeanFlowRate = this._meanFlowRate;
            newobj.TotalPeopleCount = this._totalPeopleCount;
            newobj.EvacuationTime = this._evacuationTime;
            newobj.StartEvacuationTime = this._startEvacuationTime;

            newobj.X = this._x;
            newobj.Y = this._y;
            newobj.Z = this._z;
            newobj.LinkedRoomName1 = this._linkedRoomName1;
            newobj.LinkedRoomName2 = this._linkedRoomName2;
            // These copy references to the original's linked objects. replaceClonePrototypeLinks
            // swaps them for the matching clones afterwards.
            newobj.LinkedObject1 = this.LinkedObject1;
            newobj.LinkedObject2 = this.LinkedObject2;
            newobj.Width = this._width;

            newobj.IsChangeNotificationEnabled = true;

            // Stores the new copy's id on the source object.
            this.ClonedId = newobj.getId();

            return newobj;
        }

        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();

            // Without an enclosing scenario, the links are left as they are.
            var scenario = getObjectCast<IScenario>();
            if (scenario != null)
            {
                if (LinkedObject1 != null)
                {
                    // Looks for the scenario child whose ClonePrototypeObject is the currently
                    // linked object, meaning the clone made from that object.
                    LinkedObject1 = scenario.getChildCast<IPFObject>(x => x.ClonePrototypeObject == LinkedObject1);
                }

                if (LinkedObject2 != null)
                {
                    LinkedObject2 = scenario.getChildCast<IPFObject>(x => x.ClonePrototypeObject == LinkedObject2);
                }
            }
        }

        #region IPFDoor
        public String LinkedRoomName1
        {
            get { return _linkedRoomName1; }
            set { setPropertyValue("LinkedRoomName1", value); }
        }

        public String LinkedRoomName2
        {
            get { return _linkedRoomName2; }
            set { setPropertyValue("LinkedRoomName2", value); }
        }

        public IPFObject LinkedObject1
        {
            get { return _LinkedObject1; }
            set { setPropertyValue(ref _LinkedObject1, value, "LinkedObject1"); }
        }
        
        public IPFObject LinkedObject2
        {
            get { return _LinkedObject2; }
            set { setPropertyValue(ref _LinkedObject2, value, "LinkedObject2"); }
        }

        public bool IsExit
        {
            // XOR: the door is an exit only when exactly one link name is null or empty. For
            // example, "A" and "" gives true, while "A" and "B" or "" and "" give false.
            get { return string.IsNullOrEmpty(_linkedRoomName1) ^ string.IsNullOrEmpty(_linkedRoomName2); }
        }

        public double X
        {
            get { return _x; }
            set {
                // Writes the field directly and also passes the value through setPropertyValue. Y
                // and Z follow the same pattern.
                _x = value;
                setPropertyValue("X", value);
            }
        }

        public double Y
        {
            get { return _y; }
            set {
                _y = value;
                setPropertyValue("Y", value);
            }
        }

        public double Z
        {
            get { return _z; }
            set { 
                _z = value;
                setPropertyValue("Z", value);
            }
        }

        public double Width
        {
            get { return _width; }
            set { 
                // Unlike X, Y and Z, the field is assigned after setPropertyValue runs.
                setPropertyValue("Width", value);
                _width = value;
            }
        }
        
        public double JamTimeExit
        {
            get { return _JamTimeExit; }
            set { 
                // The ref overload receives the backing field itself along with the property name.
                setPropertyValue(ref _JamTimeExit, value, "JamTimeExit"); 
            }
        }
        
        public string ChartName
        {
            get { return _ChartName; }
            set { setPropertyValue(ref _ChartName, value, "ChartName"); }
        }

        public string Quantity
        {
            get
            {
                // The default covers "PeopleCountDoors" and any name that matches no case below.
                string result = "PEOPLE_COUNT_DOORS";
                switch (this.ChartName)
                {
                    case "PeopleCountDoorsAccumulation":
                        result = "PEOPLE_COUNT_DOORS_ACCUMULATION";
                        break;
                    case "PeopleCountDoorsDec":
                        result = "PEOPLE_COUNT_DOORS_DEC";
                        break;
                    case "FlowSpeedDoors":
                        result = "FLOW_SPEED_DOORS";
                        break;
                    case "RelativeFlowSpeedDoors":
                        result = "RELATIVE_FLOW_SPEED_DOORS";
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// A plain auto-property: it is not registered in initialize and not copied by cloneSelf.
        /// </summary>
        public bool IsVirtual { get; set; }

        #endregion
    }
}
