/*
 * A PF node object holding read-only identifiers (PFID, AnimationID, DisplayIndex) and occupant
 * limits, each exposed as a registered property. Every setter goes through setPropertyValue and
 * then writes its field, so the getter reflects the value right away. cloneSelf copies all
 * registered properties by name, then sets the name and PFID explicitly, with notifications off
 * while it does so.
 */
using telrara;
using telrara.Buses;
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public class rskPFNode : CObject, IPFNode
    {
        /// <summary>
        /// Until assigned, the count is -1 and the density is NaN.
        /// </summary>
        protected int _MaxOccupantCountInPers = -1;
        protected double _MaxOccupantDensityInPers_m2 = Double.NaN;

        protected int _PFID;
        protected int _AnimationID;
        protected int _DisplayIndex;

        public override void initialize()
        {
            base.initialize();

            // Each property is read-only in the property view, so these values change only through
            // the setters below.
            CIntProperty prop_pfid = new CIntProperty("PFID", this, "_PFID")
            {
                DisplayName = "PFID",
                Category = "04_PFProperties",
                IsReadOnly = true
            };
            addProperty(prop_pfid);

            CIntProperty prop_animationID = new CIntProperty("AnimationID", this, "_AnimationID")
            {
                DisplayName = "AnimationID",
                Category = "04_PFProperties",
                IsReadOnly = true
            };
            addProperty(prop_animationID);

            CIntProperty prop_displayIndex = new CIntProperty("DisplayIndex", this, "_DisplayIndex")
            {
                DisplayName = "DisplayIndex",
                Category = "04_PFProperties",
                IsReadOnly = true
            };
            addProperty(prop_displayIndex);

            CIntProperty prop_count = new CIntProperty("MaxOccupantCountInPers", this, "_MaxOccupantCountInPers")
            {
                DisplayName = "MaxOccupantCountInPers",
                Category = "04_PFProperties",
                IsReadOnly = true
            };
            addProperty(prop_count);

            CDoubleProperty prop_density = new CDoubleProperty("MaxOccupantDensityInPers_m2", this, "_MaxOccupantDensityInPers_m2")
            {
                DisplayName = "MaxOccupantDensityInPers_m2",
                Category = "04_PFProperties",
                IsReadOnly = true
            };
            addProperty(prop_density);
        }

        public override Boolean isCreatable()
        {
            return true;
        }

        public override String getDefaultName()
        {
            return LocalizerBus.getL("PFPeople");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IPFObjectsManager>();
        }

        public override Object cloneSelf()
        {
            var clone = base.cloneSelf() as IPFNode;
            // Notifications are off so that copying many properties does not broadcast a message
            // for each one.
            clone.IsChangeNotificationEnabled = false;

            // Every property registered on this object is copied onto the clone by its name,
            // including the ones added in initialize.
            foreach (var property in getProperties())
            {
                clone.setPropertyValue(property.Name, property.getValueAsObject());
            }

            // The name and PFID are set again through their setters, so their fields on the clone
            // are written directly as well.
            clone.PFName = _name;
            clone.PFID = this.PFID;
            
            clone.IsChangeNotificationEnabled = true;
            return clone;
        }

        /// <summary>
        /// PFName is an alias for the inherited Name: it reads _name and writes through the "Name"
        /// property.
        /// </summary>
        public string PFName
        {
            get
            {
                return this._name;
            }
            set
            {
                this.setPropertyValue("Name", value);
            }
        }

        public int PFID
        {
            get
            {
                return this._PFID;
            }

            // The setter writes through setPropertyValue and also sets the field itself, so the
            // getter returns the new value at once.
            set
            {
                this.setPropertyValue("PFID", value);
                this._PFID = value;
            }
        }

        public int DisplayIndex
        {
            get
            {
                return this._DisplayIndex;
            }
            set
            {
                this.setPropertyValue("DisplayIndex", value);
                this._DisplayIndex = value;
            }
        }

        public int AnimationID
        {
            get
            {
                return this._AnimationID;
            }
            set
            {
                this.setPropertyValue("AnimationID", value);
                this._AnimationID = value;
            }
        }

        public int MaxOccupantCountInPers
        {
            get
            {
                return _MaxOccupantCountInPers;
            }
            set
            {
                this.setPropertyValue("MaxOccupantCountInPers", value);
                _MaxOccupantCountInPers = value;
            }
        }
        public double MaxOccupantDensityInPers_m2
        {
            get
            {
                return _MaxOccupantDensityInPers_m2;
            }
            set
            {
                this.setPropertyValue("MaxOccupantDensityInPers_m2", value);
                _MaxOccupantDensityInPers_m2 = value;
            }
        }

    }
}
