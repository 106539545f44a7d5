/*
 * Follows one occupant through a simulation, one position sample at a time. It records a path with
 * no repeated points, jam intervals where speed drops below the mobility group's minimum, the
 * regions visited, the doors passed and the path distance between doors. Init must run first with
 * the starting position. Tick then runs for each sample, and OnEnd thins the path and writes the
 * results to People. The static Floors, Rooms, Doors, Regions and GroupRecords lists are shared by
 * every instance and are read by Init and Tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using telrara.Executors;
using Parser.PF.Objects;
using rsk.Data;
using rsk.Objects;
using System.Windows.Media.Media3D;

namespace rsk.Executors {
	class CPeopleDataCalculation {
		/// <summary>
		/// Its "UnknownNearestDoorPositions" parameter collects room changes that match no door,
		/// but only while CSVfrequency exceeds 0.1.
		/// </summary>
		public static telrara.Executors.IQuery CurrentQuery;

		public static List<MobilityGroupRecord> GroupRecords;

		public static float CSVfrequency = 0f;

		public static List<IPFFloor> Floors = new List<IPFFloor>();
		public static List<IPFRoom> Rooms = new List<IPFRoom>();
		public static List<IPFDoor> Doors = new List<IPFDoor>();
		public static List<IPFRegion> Regions = new List<IPFRegion>();

		public IPFPeople People;

		/// <summary>
		/// Jam detection stays off until the occupant first reaches this velocity.
		/// </summary>
		private const double startVelocity = 0.001;
		/// <summary>
		/// Jam intervals keyed by start time, with the latest end time as the value; OnEnd copies
		/// them to People.
		/// </summary>
		private Dictionary<double, double> _jams_times = new Dictionary<double, double>();
		private double jamStartTime;
		private double jamEndTime;
		private double maxJamTime;
		private double jamTimeTotal;
		private bool isMovingStarted = false;
		private bool isJamStarted = false;
		private double minMovingVelocity = 0.55;
		private double minVelocityStairUp = 999;
		private double minVelocityStairDown = 999;
		private double minVelocityRampUp = 999;
		private double minVelocityRampDown = 999;
		/// <summary>
		/// Reference door, or starting room, for door-to-door distances; distanceToPrevousDoor
		/// holds position.Distance at that point.
		/// </summary>
		private IPFObject prevousDoorOrRoom = null;
		private double distanceToPrevousDoor = 0;

		private string prevLocation = string.Empty;
		private string curLocation = string.Empty;
		private string firstLocation = string.Empty;
		private CPFOccupantPosition prev_position = null;
		/// <summary>
		/// Kept across ticks, so the stair or ramp threshold keeps its direction while Z is
		/// unchanged.
		/// </summary>
		private bool is_up = false;

		private List<CPFOccupantPosition> EvacuationPath = new List<CPFOccupantPosition>();
		private CEvacuationPathsHelper evacuationPathsHelper = new CEvacuationPathsHelper(null);

		public void Init(CPFOccupantPosition position)
		{
			// Requires People and GroupRecords to be set before Init.
			var mobilityGroupRecord = this.People.getMobilityGroupRecord(GroupRecords);

			this.minMovingVelocity = mobilityGroupRecord.MinVelocity;
			this.minVelocityStairUp = mobilityGroupRecord.MinVelocityStairUp;
			this.minVelocityStairDown = mobilityGroupRecord.MinVelocityStairDown;
			this.minVelocityRampUp = mobilityGroupRecord.MinVelocityRampUp;
			this.minVelocityRampDown = mobilityGroupRecord.MinVelocityRampDown;

			// If the start location names no known room, the reference stays null and the first
			// door crossed becomes the reference without any distance being recorded.
			var prevousRoom = Rooms.FirstOrDefault(r => r.PFName.Equals(position.Location));
			if (prevousRoom != null) prevousDoorOrRoom = prevousRoom;
			prevLocation = position.Location;
			prev_position = position;
		}

		public void OnEnd()
		{
			this.EvacuationPath = LimitOccupantPositionPointsCount(this.EvacuationPath, evacuationPathsHelper.MaxPathPoints, Doors);
			this.EvacuationPath.ForEach(position => { this.People.EvacuationPath.Add(position); });
			this.People.JamTimeMobilityGroup = this.maxJamTime;
			this.People.JamTimeTotalMobilityGroup = this.jamTimeTotal;
			this.People.setPropertyValue("JamsIntervals", this._jams_times);
		}

		public void Tick(IScenario scenario, CPFOccupantPosition position)
		{
			// Skips a point within 0.01 of any earlier point, not only the last one, so revisiting
			// a spot adds nothing.
			AddUniqOccupantPosition(position, 0.01);

			//** Jam **//
			var velocity = (double)position.V;

			if (!this.isMovingStarted && velocity >= startVelocity)
			{
				this.isMovingStarted = true;
			}

			if (this.isMovingStarted)
			{
				double minVelocity = this.minMovingVelocity;
				// prev_position only advances when Z changes. For example, moving from Z 0 to Z 3
				// sets is_up, so a stair then uses minVelocityStairUp, while a zero velocity keeps
				// the flat threshold.
				if (Math.Abs(velocity) > 1e-7 && prev_position != null)
				{
					if(Math.Abs(prev_position.Z - position.Z)>1e-7)
					{
						is_up = prev_position.Z < position.Z;
						prev_position = position;
					}
					switch (position.Terrain)
					{
						case CPFOccupantPosition.TerrainType.stair:
							minVelocity = is_up ? minVelocityStairUp : minVelocityStairDown;
							break;
						case CPFOccupantPosition.TerrainType.ramp:
							minVelocity = is_up ? minVelocityRampUp : minVelocityRampDown;
							break;
					}
				}

				// Slow active samples at times 10, 11 and 12, followed by a fast one at 13, open a
				// jam at 10. Each later sample adds 1, giving a total of 3, a max of 3 and an
				// interval 10→13.
				if (velocity < minVelocity && position.IsActive)
				{
					if (this.isJamStarted)
					{
						this.jamTimeTotal += (double)position.Time - this.jamEndTime;
						this.jamEndTime = position.Time;
						var jamTimeCurrent = this.jamEndTime - this.jamStartTime;
						if (jamTimeCurrent > this.maxJamTime)
						{
							this.maxJamTime = jamTimeCurrent;
						}

						if (!this._jams_times.ContainsKey(this.jamStartTime))
						{
							this._jams_times.Add(this.jamStartTime, this.jamEndTime);
						}
						else
						{
							this._jams_times[this.jamStartTime] = this.jamEndTime;
						}
					}
					else
					{
						this.isJamStarted = true;
						this.jamStartTime = position.Time;
						this.jamEndTime = position.Time;
					}
				}
				else
				{
					// The first sample that is not slow still extends the jam to its own time
					// before closing it.
					if (this.isJamStarted)
					{
						this.jamTimeTotal += (double)position.Time - this.jamEndTime;
						this.jamEndTime = position.Time;
						var jamTimeCurrent = this.jamEndTime - this.jamStartTime;
						if (jamTimeCurrent > this.maxJamTime)
						{
							this.maxJamTime = jamTimeCurrent;
						}

						if (!this._jams_times.ContainsKey(this.jamStartTime))
						{
							this._jams_times.Add(this.jamStartTime, this.jamEndTime);
						}
						else
						{
							this._jams_times[this.jamStartTime] = this.jamEndTime;
						}
					}
					this.isJamStarted = false;
				}
			}

			//** Jam **//

			int floor = 0;
			// Starts at 1, so floor 0 is the default; the result is the index of the last floor in
			// list order whose Z is at or below the position.
			for (int i = 1; i < Floors.Count; i++)
			{
				IPFFloor fCur = Floors[i];
				if ((double)position.Z >= fCur.Z) floor = fCur.FloorIndex;
			}

			//** Traveling Lines and Coloring **//
			this.curLocation = position.Location;
			// The first non-empty location sets RoomName and FloorIndex, and only once.
			if (string.IsNullOrEmpty(this.firstLocation) && !string.IsNullOrEmpty(this.curLocation))
			{
				this.firstLocation = this.curLocation;
				this.People.RoomName = this.firstLocation;
				this.People.FloorIndex = floor;
			}
			var time = (double)position.Time;

			//** Region state **/
			IPFRegion region_current = null;
			// Bounds are inclusive, and when regions overlap, the last one in list order wins.
			foreach(IPFRegion region in Regions)
			{
				if (region.MinZ > position.Z)
					continue;
				if (region.MaxZ < position.Z)
					continue;
				if (region.MinX <= position.X && region.MinY <= position.Y &&
					region.MaxX >= position.X && region.MaxY >= position.Y)
				{
					region_current = region;
				}
			}
			if (region_current != null)
				this.People.PeopleTravel.Add(time, region_current);

			// Everything below runs only when the location changes between samples.
			if (prevLocation == curLocation) return;

			//** Travel line and coloring updates on moving through doors **//
			IPFDoor minD = null;
			double minDist = double.NaN;
			foreach (IPFDoor d in Doors)
			{
				string s_r = d.LinkedRoomName1;
				string t_r = d.LinkedRoomName2;
				// A door must link both rooms, in either order. Among those within 10 units, the
				// nearest is chosen.
				if ((curLocation == s_r || curLocation == t_r) && (prevLocation == s_r || prevLocation == t_r))
				{
					double tmpDist = Math.Sqrt((d.X - position.X) * (d.X - position.X) + (d.Y - position.Y) * (d.Y - position.Y) + (d.Z - position.Z) * (d.Z - position.Z));
					if (tmpDist <= 10) //for skipping wrong pair of doors
					{
						if (double.IsNaN(minDist) || minDist > tmpDist)
						{
							minD = d;
							minDist = tmpDist;
						}
					}
				}
			}
			if (minD == null)
			{
				// A refuge reached with an empty location is not treated as an unmatched crossing.
				if (!(position.ReportRefugeReached && string.IsNullOrEmpty(curLocation)))
				{
					if (CSVfrequency > 0.1f)
					{
						var unknownDoors = CurrentQuery.getParameter<List<KeyValuePair<string, List<string>>>>("UnknownNearestDoorPositions");
						KeyValuePair<string, List<string>> pair;
						// KeyValuePair is a struct, but its List is shared by reference, so adding
						// a name changes the list already stored in the collection.
						if (unknownDoors.Any(x => x.Key == this.prevLocation))
						{
							pair = unknownDoors.Find(x => x.Key == this.prevLocation);
							pair.Value.Add(this.People.PFName);
						}
						else
						{
							pair = new KeyValuePair<string, List<string>>(this.prevLocation, new List<string>());
							pair.Value.Add(this.People.PFName);
							unknownDoors.Add(pair);
						}
					}
				}
			}
			// Updated even when no door matched, so the same change is not reported on the next
			// tick.
			this.prevLocation = this.curLocation;
			if (minD == null) return;

			this.People.PeopleTravel.Add(time, minD);
			this.People.ExitName = minD.getName();

			// Each door keeps the earliest occupant time that crossed it, with notifications off
			// while both values change.
			if (double.IsNaN(minD.StartEvacuationTime) || minD.StartEvacuationTimePeopleTime > time)
			{
				minD.IsChangeNotificationEnabled = false;
				minD.StartEvacuationTime = People.StartEvacuationTime;
				minD.StartEvacuationTimePeopleTime = time;
				minD.IsChangeNotificationEnabled = true;
			}

			// Distance 40 at door A and 55 at door B records 15 for A→B. Crossing the same door
			// again changes nothing.
			if (this.prevousDoorOrRoom != null && this.prevousDoorOrRoom != minD)
			{
				scenario.AddDoorDistanceValue(this.prevousDoorOrRoom, minD, (double)position.Distance - this.distanceToPrevousDoor);
				this.prevousDoorOrRoom = minD;
				this.distanceToPrevousDoor = position.Distance;
			}
			else if (this.prevousDoorOrRoom == null)
			{
				this.prevousDoorOrRoom = minD;
				this.distanceToPrevousDoor = position.Distance;
			}
		}

		/// <summary>
		/// Returns true when the point was added.
		/// </summary>
		public bool AddUniqOccupantPosition(CPFOccupantPosition point, double eps)
		{
			int ix = this.EvacuationPath.FindIndex(
					(p) =>
					{
						var t1 = p.X - point.X; var t2 = p.Y - point.Y; var t3 = p.Z - point.Z;
						return Math.Sqrt(t1 * t1 + t2 * t2 + t3 * t3) < eps;
					}
				);
			if (ix < 0) this.EvacuationPath.Add(point);
			return ix < 0;
		}

		internal List<CPFOccupantPosition> LimitOccupantPositionPointsCount(List<CPFOccupantPosition> EvacuationPath, int maxPathPoints, List<IPFDoor> doors)
		{
			// ept_len is the spacing between kept points. With 250 points and a maximum of 101,
			// the spacing is 2.5, so the counter keeps indices 0, 3, 5, 8, 10 and so on. Indices
			// from GetHardPoints are kept as well, and a list already short enough is returned
			// unchanged.
			var ept_len = EvacuationPath.Count / (double)(maxPathPoints - 1);
			if (ept_len > 1.0)
			{
				var n_EvacuationPath = new List<CPFOccupantPosition>();
				var ept_counter = 1.0;
				bool added_last = false;
				var hard_points = new HashSet<int>(CEvacuationPathsHelper.GetHardPoints(
					doors,
					EvacuationPath.ConvertAll(x => CEvacuationPathsHelper.OccupantPositionToPoint(x))));
				for (int i = 0; i < EvacuationPath.Count; i++)
				{
					ept_counter--;
					if (ept_counter <= 0)
					{
						n_EvacuationPath.Add(EvacuationPath[i]);
						ept_counter = ept_len + ept_counter;
						added_last = (i == (EvacuationPath.Count - 1));
					}
					else if (hard_points.Contains(i))
					{
						n_EvacuationPath.Add(EvacuationPath[i]);
						added_last = (i == (EvacuationPath.Count - 1));
					}
				}
				// Index 0 is always kept, so the list is never empty here, and the original last
				// point always ends it.
				if (!added_last && EvacuationPath.Last() != n_EvacuationPath.Last()) n_EvacuationPath.Add(EvacuationPath.Last());
				return n_EvacuationPath;
			}
			return EvacuationPath;
		}
	}
}
