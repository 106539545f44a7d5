/*
 * Declares one occupant record from a PF simulation: identity, room, floor, exit, position, start
 * coordinates, radius, area and speed, jam times and, for those not evacuated, a death time and
 * element. Jam times are kept both overall and per mobility group. getMobilityGroupRecord returns
 * one record for this occupant from a list the caller supplies. The evacuation path is held as a
 * list of plain objects.
 */
using System;
using telrara.Objects;
using System.Collections.Generic;

namespace rsk.Objects
{
    public interface IPFPeople : telrara.Objects.IObject, ICloneable
    {
        double JamTimeTotal { get; set; }
        double JamTime { get; set; }
        /// <summary>
        /// The list is passed in, so the interface keeps no mobility-group table of its own.
        /// </summary>
        rsk.Data.MobilityGroupRecord getMobilityGroupRecord(List<rsk.Data.MobilityGroupRecord> records);
        double JamTimeMobilityGroup { get; set; }
        double JamTimeTotalMobilityGroup { get; set; }

        int PFID { get; set; }
        string PFName { get; set; }
        double StartEvacuationTime { get; set; }
        string RoomName { get; set; }

        int FloorIndex { get; set; }

        string ExitName { get; set; }

        double Radius { get; set; }

        double Square { get; set; }

        double Velocity { get; set; }

        bool IsNonEvacuated { get; set; }
        double DeathTime { get; set; }

        // death
        string DeathElementName { get; set; }

        //coordinates
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }

        // click
        List<object> EvacuationPath { get; set; }

        string ProfileName { get; set; }
        int BehaviorIndex { get; set; }

        CPeopleTravelDataList PeopleTravel { get; }
        Dictionary<double, double> JamsIntervals { get; }
        double START_X { get; set; }
        double START_Y { get; set; }
        double START_Z { get; set; }
        /// <summary>
        /// The floor the occupant is on, and whether the occupant counts in the report.
        /// </summary>
        IPFFloor Floor { get; }
        bool IsAddToReport { get; }
    }
}
