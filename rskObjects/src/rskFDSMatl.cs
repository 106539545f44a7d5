/*
 * Holds one FDS material record, with each parameter exposed as an editable property in category
 * "01_Values". The numeric fields start as NaN, except N_REACTIONS, which is an int and starts at
 * 0; the strings start empty. Each public property writes through setPropertyValue with its
 * property name, so the property system records the change. cloneSelf copies every value,
 * including the name, into the new object through these setters. FDSObjectId reads the object name
 * and writes it through the "Name" property. The material is placed under an IFDSSurfaceManager.
 */
using System;
using telrara.Objects;
using telrara.Data;

namespace rsk.Objects
{
    public class rskFDSMatl : CObject, IFDSMatl
    {
        private string _FYI = String.Empty;
        private double _SPECIFIC_HEAT = double.NaN;
        private double _CONDUCTIVITY = double.NaN;
        private double _DENSITY = double.NaN;
        private double _HEAT_OF_COMBUSTION = double.NaN;
        private string _SPEC_ID = String.Empty;
        private double _NU_SPEC = double.NaN;
        private double _REFERENCE_TEMPERATURE = double.NaN;
        private double _HEATING_RATE = double.NaN;

        /// <summary>
        /// Each block has its own braces so the variable p can be reused; every property is bound
        /// to the field named as its third argument.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            {
                var p = new CStringProperty("FYI", this, "_FYI");
                p.DisplayName = "FYI";
                p.Category = "01_Values";
                p.IsVisible = true;
                addProperty(p);
            }
            {
                var p = new CDoubleProperty("SPECIFIC_HEAT", this, "_SPECIFIC_HEAT");
                p.DisplayName = "SPECIFIC_HEAT";
                p.Category = "01_Values";
                p.IsVisible = true;
                addProperty(p);
            }
            {
                var p = new CDoubleProperty("CONDUCTIVITY", this, "_CONDUCTIVITY");
                p.DisplayName = "CONDUCTIVITY";
                p.Category = "01_Values";
                p.IsVisible = true;
                addProperty(p);
            }
            {
                var p = new CDoubleProperty("DENSITY", this, "_DENSITY");
                p.DisplayName = "DENSITY";
                p.Category = "01_Values";
                p.IsVisible = true;
                addProperty(p);
            }
            {
                var p = new CDoubleProperty("HEAT_OF_COMBUSTION", this, "_HEAT_OF_COMBUSTION");
                p.DisplayName = "HEAT_OF_COMBUSTION";
                p.Category = "01_Values";
                p.IsVisible = true;
                addProperty(p);
            }
            {
                // Binds to _N_REACTIONS, which is declared further down next to its public
                // property.
                var p = new CIntProperty("N_REACTIONS", this, "_N_REACTIONS");
                p.DisplayName = "N_REACTIONS";
                p.Category = "01_Values";
                p.IsVisible = true;
                addProperty(p);
            }
            {
                var p = new CStringProperty("SPEC_ID", this, "_SPEC_ID");
                p.DisplayName = "SPEC_ID";
                p.Category = "01_Values";
                p.IsVisible = true;
                addProperty(p);
            }
            {
                var p = new CDoubleProperty("NU_SPEC", this, "_NU_SPEC");
                p.DisplayName = "NU_SPEC";
                p.Category = "01_Values";
                p.IsVisible = true;
                addProperty(p);
            }
            {
                var p = new CDoubleProperty("REFERENCE_TEMPERATURE", this, "_REFERENCE_TEMPERATURE");
                p.DisplayName = "REFERENCE_TEMPERATURE";
                p.Category = "01_Values";
                p.IsVisible = true;
                addProperty(p);
            }
            {
                var p = new CDoubleProperty("HEATING_RATE", this, "_HEATING_RATE");
                p.DisplayName = "HEATING_RATE";
                p.Category = "01_Values";
                p.IsVisible = true;
                addProperty(p);
            }
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return telrara.Buses.LocalizerBus.getL("FDSMatl");
        }


        /// <summary>
        /// Materials are placed under the IFDSSurfaceManager found from the given object.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<IFDSSurfaceManager>();
        }

        /// <summary>
        /// The copy starts from base.cloneSelf and then sets the name and all ten values on the
        /// clone.
        /// </summary>
        public override object cloneSelf()
        {
            var new_object = base.cloneSelf() as IFDSMatl;
            // Change notifications on the clone are turned off while the ten setters run and
            // turned back on at the end.
            new_object.IsChangeNotificationEnabled = false;
            new_object.setName(_name);
            new_object.FYI = _FYI;
            new_object.SPECIFIC_HEAT = _SPECIFIC_HEAT;
            new_object.CONDUCTIVITY = _CONDUCTIVITY;
            new_object.DENSITY = _DENSITY;
            new_object.HEAT_OF_COMBUSTION = _HEAT_OF_COMBUSTION;
            new_object.N_REACTIONS = _N_REACTIONS;
            new_object.SPEC_ID = _SPEC_ID;
            new_object.NU_SPEC = _NU_SPEC;
            new_object.REFERENCE_TEMPERATURE = _REFERENCE_TEMPERATURE;
            new_object.HEATING_RATE = _HEATING_RATE;
            new_object.IsChangeNotificationEnabled = true;
            return new_object;
        }



        /// <summary>
        /// The getter reads _name directly, while the setter goes through the "Name" property.
        /// </summary>
        public string FDSObjectId { get { return _name; } set { setPropertyValue("Name", value); } }
        public string FYI { get { return _FYI; } set { setPropertyValue<string>(ref _FYI, value, "FYI"); } }
        public double SPECIFIC_HEAT { get { return _SPECIFIC_HEAT; } set { setPropertyValue<double>(ref _SPECIFIC_HEAT, value, "SPECIFIC_HEAT"); } }
        public double CONDUCTIVITY { get { return _CONDUCTIVITY; } set { setPropertyValue<double>(ref _CONDUCTIVITY, value, "CONDUCTIVITY"); } }
        public double DENSITY { get { return _DENSITY; } set { setPropertyValue<double>(ref _DENSITY, value, "DENSITY"); } }
        public double HEAT_OF_COMBUSTION { get { return _HEAT_OF_COMBUSTION; } set { setPropertyValue<double>(ref _HEAT_OF_COMBUSTION, value, "HEAT_OF_COMBUSTION"); } }

        /// <summary>
        /// An int field, so its default is 0 rather than NaN like the double parameters.
        /// </summary>
        private int _N_REACTIONS;
        public int N_REACTIONS { get { return _N_REACTIONS; } set { setPropertyValue<int>(ref _N_REACTIONS, value, "N_REACTIONS"); } }

        public string SPEC_ID { get { return _SPEC_ID; } set { setPropertyValue<string>(ref _SPEC_ID, value, "SPEC_ID"); } }
        public double NU_SPEC { get { return _NU_SPEC; } set { setPropertyValue<double>(ref _NU_SPEC, value, "NU_SPEC"); } }

        public double REFERENCE_TEMPERATURE { get { return _REFERENCE_TEMPERATURE; } set { setPropertyValue<double>(ref _REFERENCE_TEMPERATURE, value, "REFERENCE_TEMPERATURE"); } }
        public double HEATING_RATE { get { return _HEATING_RATE; } set { setPropertyValue<double>(ref _HEATING_RATE, value, "HEATING_RATE"); } }
    }
}
