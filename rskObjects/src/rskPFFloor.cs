/*
 * A PF floor object that adds floor identification, a hidden height Z and a hidden
 * report-inclusion flag to the base PF object. Z is written only through setPropertyValue, which
 * routes the value into _z by way of the "Z" property registered in initialize.
 */
using telrara;
using telrara.Buses;
using telrara.Data;
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public class rskPFFloor : rskPFObject, IPFFloor, IDataSource
    {
        protected double _z;
        public override void initialize()
        {
            base.initialize();

            var name = getProperty("Name");
            if (name != null)
            {
                name.WidthEditField = -1;
            }

            // The property is bound by name to "_floorIndex", a field not declared in this class;
            // it is read-only and hidden.
            CIntProperty prop_floorIndex = new CIntProperty("FloorIndex", this, "_floorIndex")
            {
                DisplayName = "FloorIndex",
                Category = "00_Identification",
                IsReadOnly = true,
                IsVisible = false
            };
            addProperty(prop_floorIndex);

            // The floor name is shown read-only, so the user cannot edit it here.
            CStringProperty prop_floorName = new CStringProperty("FloorName", this, "_floorName")
            {
                DisplayName = "Floor",
                Category = "00_Identification",
                IsReadOnly = true,
                WidthEditField = -1,
            };
            addProperty(prop_floorName);

            // Z carries no category and is hidden from the property view.
            CDoubleProperty prop02 = new CDoubleProperty("Z", this, "_z")
            {
                DisplayName = "Z",
                IsVisible = false
            };
            addProperty(prop02);

            CBoolProperty prop4 = new CBoolProperty("AddScenarioToReport", this, "_isAddToReport")
            {
                Category = "00_Identification",
                DisplayName = "IsAddToReport",
                WidthEditField = 20,
                IsVisible = false
            };
            addProperty(prop4);
        }

        public override String getDefaultName()
        {
            return LocalizerBus.getL("Floor");
        }

        public override Boolean isCreatable()
        {
            return true;
        }

        public double Z
        {
            get
            {
                return this._z;
            }
            // The setter does not write _z itself; it depends on setPropertyValue updating the
            // field bound to the "Z" property.
            set
            {
                this.setPropertyValue("Z", value);
            }
        }
        /// <summary>
        /// A new floor starts included in the report.
        /// </summary>
        private bool _isAddToReport = true;
        public bool IsAddToReport
        {
            get
            {
                return this._isAddToReport;
            }
            // After the setPropertyValue call, the setter also writes the field directly, so the
            // getter returns the new value.
            set
            {
                this.setPropertyValue("IsAddToReport", value);
                this._isAddToReport = value;
            }
        }

    }
}
