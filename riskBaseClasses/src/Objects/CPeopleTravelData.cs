/*
 * Keeps, as one property value, a list of times, each tied to a door, region or person, and saves
 * it as text. Entries are keyed either by object reference or, after loading from text, by object
 * id only. RestorePointers turns those ids back into object references through the linked object's
 * model, so it has to run after parse once the model holds the objects. When a person is set on an
 * entry, it overrides the entry's stored time and, if no object is set, supplies its display name.
 */
using System;
using System.Collections.Generic;
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class CPeopleTravelData
    {
        public telrara.Objects.IObject Object { get; set; } = null;
        public string ObjectId { get; set; } = string.Empty;
        public IPFPeople People { get; set; } = null;
        public string Name
        {
            get
            {
                // With an object set, the name comes from it: a door first, then a region,
                // otherwise empty. The person's room is used only when no object is set, and with
                // neither the name is empty.
                string name = string.Empty;
                if (Object != null)
                {
                    IPFDoor door = Object as IPFDoor;
                    if (door != null)
                    {
                        name = door.PFName;
                    }
                    else if (Object as IPFRegion != null)
                    {
                        name = (Object as IPFRegion).PFName;
                    }
                }
                else if (People != null)
                {
                    name = People.RoomName;
                }
                return name;
            }
        }
        public double Time
        {
            get
            {
                // A set person wins: its StartEvacuationTime is returned and the stored value is
                // ignored. The stored value starts as NaN until assigned.
                if (People != null)
                {
                    return People.StartEvacuationTime;
                }
                return _time;
            }
            set { _time = value; }
        }

        private double _time = double.NaN;

        public override string ToString()
        {
            // Prints the time, then a label that is the object's getName() when an object is set
            // and Name otherwise; for example, time 12.5 and an object named D1 give "12.5 D1".
            return string.Format("{0} {1}",
                Time, (Object == null ? Name : Object.getName())
                );
        }

        public CPeopleTravelData Clone()
        {
            // The clone shares the same object and person references. Time is copied as read, so
            // when a person is set the clone stores that person's start time in its own field.
            CPeopleTravelData clone = new CPeopleTravelData();
            clone.Time = this.Time;
            clone.Object = this.Object;
            clone.People = this.People;
            return clone;
        }
    }

    public class CPeopleTravelDataList
    {
        public void Add(double time, telrara.Objects.IObject obj)
        {
            // Objects are matched by reference, and a match only has its time replaced, so through
            // this overload each object gets at most one entry.
            foreach (CPeopleTravelData actualDistanceData in PeopleTravelDatas)
            {
                if (actualDistanceData.Object == obj)
                {
                    actualDistanceData.Time = time;
                    return;
                }
            }
            PeopleTravelDatas.Add(new CPeopleTravelData() { Time = time, Object = obj });
        }
        public void Add(double time, string obj_id)
        {
            // Matches on ObjectId, the key used for entries loaded from text before their objects
            // are restored.
            foreach (CPeopleTravelData travelData in PeopleTravelDatas)
            {
                if (travelData.ObjectId == obj_id)
                {
                    travelData.Time = time;
                    return;
                }
            }
            PeopleTravelDatas.Add(new CPeopleTravelData() { Time = time, ObjectId = obj_id });
        }
        public void Sort()
        {
            // Ascending by time; double.CompareTo orders NaN before every number, so entries
            // without a time come first.
            PeopleTravelDatas.Sort((a, b) =>
            {
                return a.Time.CompareTo(b.Time);
            });
        }
        public void Clear()
        {
            PeopleTravelDatas.Clear();
        }
        public System.Collections.Generic.List<CPeopleTravelData> PeopleTravelDatas { get; set; } = new List<CPeopleTravelData>();
    }

    public class CListPeopleTravelProperty : CProperty<CPeopleTravelDataList>
    {
        public CListPeopleTravelProperty(string name, telrara.Objects.IObject linkedObject, string fieldName)
         : base(name, linkedObject, fieldName)
        {
        }
        public override string ToString()
        {
            synchronizeField();
            string strValue = "";
            // Each entry is written as a quoted time followed by a quoted id, the id taken from
            // the object when present and from ObjectId otherwise; time 12.5 with id A gives
            // &quot;12.5&quot;&quot;A&quot;, the time in the current culture's format.
            foreach (CPeopleTravelData travelData in _value.PeopleTravelDatas)
            {
                string id = travelData.Object != null ? travelData.Object.getId() : travelData.ObjectId;
                strValue += "&quot;" + travelData.Time.ToString() + "&quot;" + "&quot;" + id + "&quot;";
            }
            return strValue;
        }
        public override bool parse(string str)
        {
            CPeopleTravelDataList value = new CPeopleTravelDataList();
            if (!string.IsNullOrEmpty(str))
            {
                // Splitting on the quote marker with empty entries removed leaves time, id, time,
                // id. The pairs are read two at a time, and a pair whose time does not parse is
                // dropped. Null or empty text yields an empty list.
                string[] splits = str.Split(new string[] { "&quot;" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splits.Length; i += 2)
                {
                    double time;
                    if (telrara.Common.CCommonFunctions.TryStrToDouble(splits[i], out time))
                    {
                        // Entries get only an id here; RestorePointers fills in their objects
                        // later.
                        value.Add(time, splits[i + 1]);
                    }
                }
            }
            return setValue(value);
        }
        public void RestorePointers()
        {
            // Nothing is restored without a model. Entries that already have an object are left
            // alone, and an id found by neither the cached nor the full lookup leaves Object null.
            telrara.Model.IModel model = _linkedObject.Model;
            if (model != null)
            {
                foreach (CPeopleTravelData data in _value.PeopleTravelDatas)
                {
                    if (data.Object == null)
                    {
                        data.Object = model.getObjectByIdCached(data.ObjectId);
                        if (data.Object == null)
                        {
                            data.Object = model.getObjectById(data.ObjectId);
                        }
                    }
                }
            }
        }
        private bool FindObject(string val, out IObject obj)
        {
            // Same two-step lookup as RestorePointers, cached first and then full, returning
            // whether an object was found.
            obj = null;
            telrara.Model.IModel model = this._linkedObject.Model;
            if (model != null)
            {
                obj = model.getObjectByIdCached(val);
                if (obj == null)
                {
                    obj = model.getObjectById(val);
                }
            }
            return obj != null;
        }
    }
}
