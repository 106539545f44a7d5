/*
 * Builds and runs a zone fire model from a parsed FDS project, then writes device and heat-release
 * results to CSV files. Initialize turns rooms into zones, plus one atmosphere zone with no FDS
 * room. It turns wall holes, horizontal holes, touching ceilings and vents into wall-hole or
 * ceiling-hole links, may split zones at hole tops, and ends by moving the atmosphere to index 0,
 * which every loop starting at 1 depends on. Calculate then advances in steps of TimeStepScale
 * seconds: each step solves the pressure balance by a breadth-first walk over linked zones and
 * updates zone states and fires. Once per simulated second it stores results and refreshes opening
 * fractions and flow coefficients, and UploadResults and GenerateOutFile write the output
 * afterwards.
 */
using telrara.Buses;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BELRORA.Helpers;
using BELRORA.IntModel.Reflection;

namespace BELRORA.IntModel
{
    /// <summary>
    /// Интегральная модель пожара
    /// </summary>
    public class TIntModel
    {
        #region Константы
        public const double C23 = 2.0 / 3;
        public const double Grav = 9.81;
        public const double CpRoT = 354550.00000000006;
        public const double XO2a = 0.23;
        public const double x2 = 0;
        public const double xb = 0.12;
        public const double C1 = 12.0 / 23;
        public const double C = 4.37190082644628;

        public const double Def_Ta = 293; // Стандартная температура
        public const double Def_Pa = 101300; // Стандартное давление
        /// <summary>
        /// Def_Roa equals the density formula used in Initialize and CutZone at T = 293: 2929.596 /
        /// (8.314 · 293) ≈ 1.2026.
        /// </summary>
        public const double Def_Roa = 1.2026246283870046;
        public const double RoCO_0 = 0;
        public const double RoCO2_0 = 0;
        public const double RoHCl_0 = 0;
        public const double Sm_0 = 0;
        public const double EtaA = 1;

        // масштаб перевода bit-кадра в секунды
        public const double TimeStepScale = 1.0 / 20.0;

        /// <summary>
        /// The wall-hole coefficients mark the ends of the ranges ProcessZoneLinks interpolates
        /// across: a closed hole gets 0.001, a fully open one 0.64 (or more for tall holes), and a
        /// virtual hole a fixed 2.0.
        /// </summary>
        public const double coefWallHole_Opened = 0.64; // коэффициент истечения для открытого окна
        public const double coefWallHole_Closed = 0.001; // коэффициент для закрытого окна
        public const double coefWallHole_Virtual = 2.0; // для виртуального отверстия

        /// <summary>
        /// Ceiling holes interpolate the same way between 0.001 and 0.5, and virtual ceiling holes
        /// get 2.0.
        /// </summary>
        public const double coefCeilHole_Opened = 0.5;
        public const double coefCeilHole_Closed = 0.001;
        public const double coefCeilHole_Virtual = 2.0;
        #endregion

        /// <summary>
        /// Holds the atmosphere and one zone per room, or more after CutZones; after Initialize the
        /// atmosphere sits at index 0, so loops that start at 1 cover only room zones.
        /// </summary>
        public List<TZone> Zones = new List<TZone>();
        /// <summary>
        /// Holds every link whose coefficient ProcessZoneLinks sets; it also receives the extra
        /// links CutZone makes when it splits a hole or adds a virtual vent between zone parts.
        /// </summary>
        public List<TZoneLink> ZoneLinks = new List<TZoneLink>();
        /// <summary>
        /// Holds only vents of virtual type from Initialize; they are still attached to both zones,
        /// so the balance walk follows them, but ProcessZoneLinks never visits them.
        /// </summary>
        public List<TZoneLink> OtherZones = new List<TZoneLink>();

        /// <summary>
        /// The project passed to Initialize; later methods read its surfaces, vents, devices and
        /// mesh from it, so Initialize must run first.
        /// </summary>
        private TFDSProject m_Script;
        /// <summary>
        /// T_END divided by TimeStepScale, rounded up: T_END = 600 gives 12000 steps.
        /// </summary>
        private int StepsSimulating;
        /// <summary>
        /// Current step number; simulated time in seconds is TimeStep · TimeStepScale, so step 40
        /// is 2.0 s.
        /// </summary>
        private int TimeStep;
        /// <summary>
        /// Completed is set at the end of Calculate; Canceled is set by Cancel or by the global
        /// cancel flag and stops the time loop.
        /// </summary>
        private bool Completed, Canceled;

        private enum THoleType { htWallHole, htCeilingHole };

        #region AddLinks
        /// <summary>
        /// Creates a wall or ceiling hole of the given link type, registers it in ZoneLinks and
        /// adds it to the Links of both zones, so ProcessZoneLinks visits it and CalcBalance walks
        /// through it; the caller sets geometry and fractions on the returned link.
        /// </summary>
        private TZoneLink AddZoneLink(TZone _Zone1, TZone _Zone2, THoleType HoleType, TZoneLink.TLinkType _LinkType)
        {
            TZoneLink Link = null;
            switch (HoleType)
            {
                case THoleType.htWallHole:
                    Link = new TWallHole();
                    break;
                case THoleType.htCeilingHole:
                    Link = new TCeilingHole();
                    break;
            }
            Link.LinkType = _LinkType;
            ZoneLinks.Add(Link);
            Link.Zone1 = _Zone1;
            Link.Zone2 = _Zone2;
            _Zone1.AddLink(Link);
            _Zone2.AddLink(Link);
            return Link;
        }
        /// <summary>
        /// Same as AddZoneLink except the link goes to OtherZones, so it joins the balance walk but
        /// gets no coefficient update from ProcessZoneLinks.
        /// </summary>
        private TZoneLink AddOtherZoneLink(TZone _Zone1, TZone _Zone2, THoleType HoleType, TZoneLink.TLinkType _LinkType)
        {
            TZoneLink Link = null;
            switch (HoleType)
            {
                case THoleType.htWallHole:
                    Link = new TWallHole();
                    break;
                case THoleType.htCeilingHole:
                    Link = new TCeilingHole();
                    break;
            }
            Link.LinkType = _LinkType;
            OtherZones.Add(Link);
            Link.Zone1 = _Zone1;
            Link.Zone2 = _Zone2;
            _Zone1.AddLink(Link);
            _Zone2.AddLink(Link);
            return Link;
        }
        #endregion

        #region Zone Methods
        /// <summary>
        /// Advances one time step: pick a start zone, repeat CalcBalance until every room zone
        /// converges, then update each room zone and its fires. Returns false on cancel or when a
        /// zone's pressure exceeds standard by more than 10000 Pa, which makes Calculate stop.
        /// </summary>
        private bool ProcessZones()
        {
            // составляет и решает систему уравнений для помещений
            // вычисления производятся методом секущих в несколько шагов
            bool ready = false;
            double Epsilon = 100;
            // After this many unconverged passes the tolerance is multiplied by 5 and the counter
            // restarts, so 100 becomes 500, then 2500, and so on until the balance reports ready.
            int STATE_CHANGED_NALADKA = 50000;

            // найдем помещение, в котором давление отличается максимально (по мутному алгоритму..)
            TZone maxZone = Zones.First();
            // The walk starts at the zone whose pressure changed most during the previous step,
            // since LastP is saved below before this step's balance; the search begins with
            // Zones[0], so the atmosphere is kept unless a room changed by strictly more.
            for (var i = 1; i < Zones.Count; i++)
                if (Math.Abs(Zones[i].P - Zones[i].LastP) > Math.Abs(maxZone.P - maxZone.LastP))
                    maxZone = Zones[i];

            // запомним текущее давление для всех помещений
            foreach (var zone in Zones)
                zone.LastP = zone.P;

            // Repeats whole breadth-first passes until every Secant call in a single pass reports
            // convergence.
            for (var i = 0; !ready; i++)
            {
                if (CProgressCalculation.CancelCalculation) return false;

                ready = CalcBalance(maxZone, Epsilon);

                if (i == STATE_CHANGED_NALADKA)
                {
                    Epsilon *= 5;
                    i = 0;
                }
            }
            // Calc_Diffs runs for every non-hermetic room zone before any UpdateState call below;
            // both loops start at 1 to skip the atmosphere.
            for (var k = 1; k < Zones.Count; k++)
                if (!Zones[k].isHermetic)
                    Zones[k].Calc_Diffs();

            if (CProgressCalculation.CancelCalculation)
                return false;

            // Провести расчёт установившегося режима для каждой зоны
            for (var k = 1; k < Zones.Count; k++)
            {
                if (!Zones[k].isHermetic)
                    Zones[k].UpdateState();

                // The check uses P after UpdateState: more than 10000 Pa above Def_Pa means above
                // 111300 Pa. Hermetic zones are checked and their fires processed as well.
                if (Zones[k].P - Def_Pa > 10000)
                {
                    Log().Add("Ошибка: Очень высокое давление. Проверьте отверстия");
                    return false; // слишком большое давление, перерасчет невозможен
                }
                // Fires receive the current time in seconds, TimeStep · TimeStepScale.
                Zones[k].ProcessFire(TimeStep * TimeStepScale);
            }

            return true;
        }

        /// <summary>
        /// Sets each link's flow coefficient K from its type and from the open fraction in effect
        /// at the current time; Fractions maps a start time in seconds to a percent open.
        /// </summary>
        private void ProcessZoneLinks()
        {
            // Установить коэффициенты истечения для проёмов
            foreach (TZoneLink Link in ZoneLinks)
            {
                if (CProgressCalculation.CancelCalculation) return;

                TWallHole Hole = Link as TWallHole;
                TCeilingHole HoleCeil = null;
                if (Hole == null)
                    HoleCeil = Link as TCeilingHole;
                if (Link.LinkType == TZoneLink.TLinkType.ltVirtualHole)
                {
                    // Virtual links get coefWallHole_Virtual, 2.0, whether they are wall or
                    // ceiling holes.
                    Link.K = Hole != null ? coefWallHole_Virtual : coefWallHole_Virtual;
                }
                else
                {
                    var time = TimeStep * TimeStepScale;
                    var curr_fraction = 0.0;
                    // The loop stops at the first key later than the current time, so
                    // curr_fraction keeps the value of the last entry visited before it; with
                    // entries in ascending time order that is the latest setting in effect.
                    // Example: {0: 100, 30: 50} gives 1.0 at 10 s and 0.5 at 40 s; if no key is
                    // reached the fraction stays 0.
                    foreach (var elem in Link.Fractions)
                    {
                        if (time < elem.Key) break;
                        curr_fraction = elem.Value / 100.0;
                    }
                    if (Link.LinkType == TZoneLink.TLinkType.ltHole)
                    {
                        if (Hole != null)
                        {
                            // hr is the hole height relative to the lower of the two zone heights
                            // minus one vertical cell dz, so a hole reaching almost to the ceiling
                            // gets hr near 1.
                            var hr = Hole.H / ((Hole.Zone1.H < Hole.Zone2.H ? Hole.Zone1.H : Hole.Zone2.H) - m_Script.GlobalMesh().dz);
                            // Below hr 0.667 an open hole gets 0.64; above it the coefficient
                            // grows linearly and reaches 2.0 at hr 1. Example: hr 0.8334 gives
                            // 0.64 + 1.36 · 0.1664 / 0.333 ≈ 1.32.
                            var open = hr < 0.667 ? coefWallHole_Opened : coefWallHole_Opened + (2 - 0.64) * (hr - 0.667) / (1 - 0.667);
                            // K moves linearly from the closed value 0.001 at fraction 0 to the
                            // open value at fraction 1; half open with open 0.64 gives 0.001 +
                            // 0.639 · 0.5 = 0.3205.
                            Link.K = 0.001 + (open - 0.001) * curr_fraction;
                        }
                        else if (HoleCeil != null)
                        {
                            // Same interpolation for ceiling holes, between 0.001 and 0.5.
                            Link.K = 0.001 + (0.5 - 0.001) * curr_fraction;
                        }
                    }
                    else if (Link.LinkType == TZoneLink.TLinkType.ltFlow12)
                    {
                        // Forced-flow links take the fraction itself as K, so K runs from 0 to 1
                        // with the fraction.
                        Link.K = curr_fraction;
                    }
                }
            }
        }

        /// <summary>
        /// Lets every surface recompute its fraction for the current time, TimeStep ·
        /// TimeStepScale; InitBalance and Calculate call it right before ProcessZoneLinks.
        /// </summary>
        private void UpdateSurfFractions()
        {
            foreach (var surf in m_Script.surfaces)
            {
                surf.UpdateFraction(TimeStep * TimeStepScale);
            }
        }

        /// <summary>
        /// Returns the zone built for fds_room; if none matches it returns the last zone with no
        /// FDS room, the atmosphere, or null if there is none. A null argument matches the first
        /// zone without a room.
        /// </summary>
        private TZone GetZoneByFDSRoom(TFDSRoom fds_room)
        {
            TZone zone = null;
            foreach (var zone1 in Zones)
            {
                if (zone1.FDSRoom == fds_room)
                {
                    return zone1;
                }
                if (zone1.FDSRoom == null)
                {
                    zone = zone1;
                }
            }
            return zone;
        }
        #endregion

        /// <summary>
        /// Prepares the first record at time 0: sets fractions and coefficients for step 0,
        /// balances pressures from the atmosphere with the Init flag and a tight tolerance, then
        /// stores each room zone's Q0.
        /// </summary>
        private void InitBalance()
        {
            TimeStep = 0;
            UpdateSurfFractions();
            ProcessZoneLinks();
            bool ready = false;
            double Epsilon = 1;
            const int STATE_CHANGED_NALADKA = 50000;
            
            // Tolerance becomes 0.001 and is multiplied by 5 after every 50000 passes as in
            // ProcessZones, except that the counter restarts at 1 here.
            Epsilon *= 0.001; // делаем E меньше

            // The walk starts from the atmosphere zone rather than from the zone with the largest
            // pressure change.
            TZone baseZone = GetAtmZone();
            for (var i = 0; !ready; i++)
            {
                if (CProgressCalculation.CancelCalculation) return;

                ready = CalcBalance(baseZone, Epsilon, true);
                if (i == STATE_CHANGED_NALADKA)
                {
                    Epsilon *= 5;
                    i = 1;
                }
            }

            // рассчитать потоки для первой записи в прогоне
            for (var i = 1; i < Zones.Count; i++)
            {
                // GetXInXOut with argument 0 fills the two inflow terms whose difference, times
                // CpRoT, becomes Q0; the loop starts at 1 so the atmosphere is skipped.
                double XYO2_In = 0.0, GXYO2_In = 0.0;
                Zones[i].GetXInXOut(0, out XYO2_In, out GXYO2_In);
                Zones[i].Q0 = CpRoT * (GXYO2_In - XYO2_In);
            }
        }
        #region CalcBalance
        /// <summary>
        /// Breadth-first walk over the zone graph from BeginZone: TestZones serves as the queue,
        /// IsInQueue marks zones already queued, and each zone with an FDS room runs one Secant
        /// step. Returns true only if every one of those steps converged.
        /// </summary>
        bool CalcBalance(TZone BeginZone, double Epsilon, bool Init = false)
        {
            bool ready = true;
            List<TZone> TestZones = new List<TZone>();
            TestZones.Add(BeginZone);
            BeginZone.IsInQueue = true;
            for (int k = 0; k < TestZones.Count; k++)
            {
                if (CProgressCalculation.CancelCalculation) return false;

                var VTestZone = TestZones[k];
                if (VTestZone.FDSRoom != null)
                    ready &= VTestZone.Secant(Epsilon, Init);
                foreach (var Link in VTestZone.Links)
                {
                    TZone TestZone;
                    // A link can hold the current zone as either Zone1 or Zone2, so the neighbour
                    // is whichever end is not VTestZone.
                    if (VTestZone == Link.Zone1)
                        TestZone = Link.Zone2;
                    else
                        TestZone = Link.Zone1;
                    if (!TestZone.IsInQueue)
                    {
                        TestZones.Add(TestZone);
                        TestZone.IsInQueue = true;
                    }
                }
            }
            // Marks are cleared so the next call can queue the same zones again; zones not
            // reachable from BeginZone are never visited.
            foreach (var Zone in TestZones)
                Zone.IsInQueue = false;
            return ready;
        }
        #endregion

        /// <summary>
        /// Display name: the room ID, or "Atmosphere" for the zone without a room.
        /// </summary>
        private string GetZoneCaption(TZone Zone)
        {
            if (Zone.FDSRoom != null)
                return Zone.FDSRoom.ID;
            return "Atmosphere";
        }

        /// <summary>
        /// Returns the first zone with no FDS room, the single one Initialize creates for the
        /// outside air, or null if there is none.
        /// </summary>
        private TZone GetAtmZone()
        {
            foreach (var zone in Zones)
            {
                if (zone.FDSRoom == null)
                    return zone;
            }
            return null;
        }

        /// <summary>
        /// Attaches a TFire to the zone of each vent whose surface has positive HRRPUA or MLRPUA,
        /// then reorders Zones so the atmosphere is at index 0, followed by the fire zones. Returns
        /// false with a logged error if no such vent lies in a room.
        /// </summary>
        private bool InitBurningSurfaces()
        {
            var Temp = new List<TZone>();

            foreach (var vent in m_Script.vents)
            {
                if (CProgressCalculation.CancelCalculation) return false;

                if (vent.surf != null)
                {
                    if (vent.surf.HRRPUA > 0 || vent.surf.MLRPUA > 0)
                    {
                        TZone fire_zone = null;
                        foreach (var room in m_Script.rooms)
                        {
                            // The vent goes to the first room whose volume contains its XB; vents
                            // outside every room add no fire.
                            if (room.isXBInside(vent.XB))
                            {
                                fire_zone = GetZoneByFDSRoom(room);
                                break;
                            }
                        }
                        if (fire_zone != null)
                        {
                            fire_zone.Fires.Add(new TFire(vent, m_Script.REAC));
                            Temp.Add(fire_zone);
                        }
                    }
                }
            }

            if (Temp.Count == 0)
            {
                Log().Add("Ошибка: нет поверхности горения");
                return false;
            }

            // Сортировку списка помещений с поверхностями горения
            while(Temp.Count > 0)
            {
                // Each fire zone in turn is moved to the front, so the zone listed last in Temp
                // ends up first; a zone with two fires appears twice and lands where its later
                // entry puts it.
                var max_zone = Temp.First();
                Zones.Remove(max_zone);
                Zones.Insert(0, max_zone);
                Temp.RemoveAt(0);
            }

            // The first zone without a room is then moved in front of all fire zones; the loop
            // breaks right after changing Zones, so the foreach is not continued over the modified
            // list.
            foreach (var zone in Zones)
            {
                var max_zone = zone;
                if (max_zone.FDSRoom == null)
                {
                    Zones.Remove(max_zone);
                    Zones.Insert(0, max_zone);
                    break;
                }
            }

            return true;
        }

        private List<TZone> CreateSection(TZone BeginZone)
        {
            return null;
        }

        #region CutZones
        /// <summary>
        /// Ordering test: the zone without a room comes first, otherwise zones go by room ID with
        /// string CompareTo; it returns true when Z1 belongs before Z2, and also when both lack a
        /// room.
        /// </summary>
        private bool zones_comp(TZone Z1, TZone Z2)
        {
            if (Z1.FDSRoom == null) return true;
            if (Z2.FDSRoom == null) return false;
            return Z1.FDSRoom.ID.CompareTo(Z2.FDSRoom.ID) < 0;
        }

        /// <summary>
        /// Splits zone z at height level: z keeps the part below, a new zone with the same room and
        /// the same temperature and pressure setup takes the part above, and links are moved or
        /// split between them. CutZones passes only levels below the zone's top.
        /// </summary>
        private void CutZone(TZone z, double level)
        {
            // создадим новую зону между level и z.level + z.H
            TZone new_zone = new TZone();
            new_zone.FDSRoom = z.FDSRoom;
            new_zone.Level = level;
            // Example: z at Level 0 with H 3 cut at 2 gives a new zone with Level 2, H 1,
            // HalfHLevel 2.5 and a third of z's volume.
            new_zone.H = z.Level + z.H - level;
            new_zone.HalfHLevel = new_zone.Level + new_zone.H / 2;
            new_zone.Vol = z.Vol * new_zone.H / z.H;
            new_zone.T = z.T;
            new_zone.Tm_0 = z.T;
            // Same density formula as Initialize; at T 293 it gives about 1.2026, the value of
            // Def_Roa.
            new_zone.Ro = 2929.596 / (8.314 * new_zone.T);
            new_zone.RoO2 = new_zone.Ro * XO2a;
            new_zone.P = Def_Pa;
            // The argument is 2 · HalfHLevel, i.e. 2 · Level + H, which is 2 · 2.5 = 5 in the
            // example; as in Initialize, P holds Def_Pa while Get_P_at_Level is called.
            new_zone.P = new_zone.Get_P_at_Level(2 * new_zone.HalfHLevel);
            new_zone.Tw = new_zone.Tc = new_zone.Tf = new_zone.T;
            new_zone.SetE(50);
            new_zone.InitConductionProps();
            Zones.Add(new_zone);

            // Volume is scaled before H is overwritten, since the ratio needs the old height: in
            // the example z keeps Vol · 2/3 and H 2.
            double old_h = level - z.Level;
            z.Vol = z.Vol * old_h / z.H;
            z.H = old_h;
            z.HalfHLevel = z.Level + z.H / 2;

            // начнем распределение проёмов, задевающих level:
            // - проёмы, расположенные ниже level и окончивающиеся ниже level, остаются в текущей зоне
            // - проёмы, расположенные выше level, переносятся в новую зону
            // - проёмы, расположенные ниже и окончивающиеся выше level, разделяется на 2 части:
            //	 - часть ниже level остаётся в текущей зоне
            //   - часть выше level переносится в новую зону
            for (var k = 0; k < z.Links.Count;)
            {
                if (CProgressCalculation.CancelCalculation) return;

                // k advances only when the link stays with z; after RemoveAt the next link slides
                // into index k, so k is left as is.
                var hole = z.Links[k] as TWallHole;
                if (hole == null) // не проем в стене
                {
                    var ceil_hole = z.Links[k] as TCeilingHole;
                    // Ceiling holes at or above the cut move to the new zone with their z end
                    // redirected; those below stay.
                    if (ceil_hole != null && ceil_hole.Level >= level)
                    {// проем в потолке выше level
                        new_zone.Links.Add(ceil_hole);
                        if (ceil_hole.Zone1 == z)
                            ceil_hole.Zone1 = new_zone;
                        else
                            ceil_hole.Zone2 = new_zone;
                        z.Links.RemoveAt(k);
                    }
                    else
                        ++k;
                }
                else if (hole.Level + hole.H <= level)
                    ++k;
                else if (hole.Level >= level)
                {// проем полностью выше level
                    // A wall hole whose top is at or below the cut stays; one whose bottom is at
                    // or above it moves, with its z end redirected to new_zone.
                    new_zone.Links.Add(hole);
                    if (hole.Zone1 == z)
                        hole.Zone1 = new_zone;
                    else
                        hole.Zone2 = new_zone;
                    z.Links.RemoveAt(k);
                }
                else
                {// проем разделяется на 2 части
                    // создадим новый проём, символизируюший часть, лежащую выше level
                    var smb = hole.Zone1 == z ? hole.Zone2 : hole.Zone1;
                    // A hole across the cut is split: the new hole joins new_zone to the zone on
                    // the other side, starts at level, keeps width and link type, and is fully
                    // open from time 0. Example: a hole from 1 to 2.5 cut at 2 gives a new hole of
                    // height 0.5 and leaves the old one with height 1. AddZoneLink puts the new
                    // hole in new_zone's links, not z's, so this loop does not meet it.
                    var new_hole = AddZoneLink(new_zone, smb, THoleType.htWallHole, hole.LinkType) as TWallHole;
                    new_hole.Level = level;
                    new_hole.H = hole.Level + hole.H - level;
                    new_hole.Width = hole.Width;
                    new_hole.Fractions.Add(0, 100);
                    
                    // проем ниже level
                    hole.H = level - hole.Level;
                }
            }

            // между зонами расположим виртуальный проем
            var vent = AddZoneLink(z, new_zone, THoleType.htCeilingHole, TZoneLink.TLinkType.ltVirtualHole) as TCeilingHole;
            // The two parts are joined by a virtual ceiling hole spanning the room's floor area at
            // the cut level; as a virtual link it gets K 2.0 in ProcessZoneLinks.
            vent.Square = z.FDSRoom.GetSquare();
            vent.Level = level;
            vent.Fractions.Add(0, 100);
        }

        /// <summary>
        /// Splits every room zone at the tops of its real wall holes, so no such hole top lies
        /// strictly inside a zone.
        /// </summary>
        private void CutZones()
        {
            // разделяем зоны, поднимая их потолки до уровня проемов в стенах
            // и созадвая виртуальные проемы

            // сначала пробежимся по всем зонам и соберем все уровни потолков, кроме последнего
            // и отсортируем их в порядке возрастания
            // потом создадим новые зоны такого размера
            // потом перераспределим проёмы (часть в старой зоне, часть в новой, часть будет разделена на 2)

            var Zones1 = new List<TZone>();
            Zones1.AddRange(Zones);
            // Zones1 is a copy without index 0, the atmosphere at this stage; zones that CutZone
            // appends to Zones are not in the copy, so the outer loop does not collect heights
            // from them.
            Zones1.RemoveAt(0);

            foreach (var zone in Zones1)
            {
                if (CProgressCalculation.CancelCalculation) return;
                var heights = new List<double>();
                foreach (var link in zone.Links)
                {
                    var zone_link = link as TWallHole;
                    if (zone_link != null)
                    {
                        // Only ltHole wall holes count; forced-flow and virtual vents produce no
                        // cuts.
                        if (zone_link.LinkType == TZoneLink.TLinkType.ltHole)
                        {
                            // Heights are collected only from real wall holes and without
                            // duplicates; only tops below the zone ceiling are included.
                            if (zone_link.Level + zone_link.H < zone.Level + zone.H && !heights.Contains(zone_link.Level + zone_link.H))
                            {
                                heights.Add(zone_link.Level + zone_link.H);
                            }
                        }
                    }
                }
                // Example: a zone from 0 to 3 with hole tops 2.0, 2.5 and 2.5 gets heights [2.0,
                // 2.5] and ends as zones 0–2, 2–2.5 and 2.5–3.
                heights.Sort();

                // создадим новые зоны и перераспределим проемы.
                var cut_zone = zone;
                foreach (var height in heights)
                {
                    // Heights are applied in ascending order, and each cut splits the upper zone
                    // made by the previous cut. Each later cut level must lie above the previous
                    // one, which the ascending sort provides.
                    CutZone(cut_zone, height);
                    // CutZone appends the upper part as the last element of Zones, so this picks
                    // it as the zone to cut next.
                    cut_zone = Zones[Zones.Count - 1];
                }
            }
        }
        #endregion
        #region public methods
        public TIntModel()
        {
        }

        public void Clear()
        {
            Zones.Clear();
            ZoneLinks.Clear();
        }

        /// <summary>
        /// Builds the zone graph from the project and prepares it for Calculate. Returns false on
        /// cancel or on a topology error, each error being logged.
        /// </summary>
        public bool Initialize(TFDSProject fds)
        {
            Clear();
            m_Script = fds;
            // T0 plus 273 gives the kelvin temperature used for every zone; 20 gives 293, the
            // value of Def_Ta.
            var temp = fds.T0 + 273;

            StepsSimulating = (int)Math.Ceiling(fds.T_END / TimeStepScale);

            Log().Add("=== Инициализация..." + Environment.NewLine);

            // The atmosphere is the first zone and the only one without an FDSRoom; GetAtmZone and
            // GetZoneByFDSRoom find it by that.
            TZone atmosphere = new TZone();
            Zones.Add(atmosphere);

            foreach (TFDSRoom fdsRoom in fds.rooms)
            {
                if (CProgressCalculation.CancelCalculation)
                {
                    return false;
                }

                TZone zone = new TZone();
                zone.FDSRoom = fdsRoom;
                zone.Level = fdsRoom.GetLevel();
                zone.H = fdsRoom.GetHeight();
                zone.HalfHLevel = zone.Level + zone.H / 2;
                zone.Vol = fdsRoom.GetVolume();
                zone.T = temp;
                zone.Tm_0 = temp;
                // At T 293 this gives about 1.2026, equal to Def_Roa; RoO2 below is this density
                // times XO2a, 0.23.
                zone.Ro = 2929.596 / (8.314 * zone.T);
                zone.P = Def_Pa;
                // P holds Def_Pa while Get_P_at_Level runs with 2 · HalfHLevel, which equals 2 ·
                // Level + H.
                zone.P = zone.Get_P_at_Level(2 * zone.HalfHLevel);
                zone.RoO2 = zone.Ro * XO2a;
                zone.Tw = zone.Tc = zone.Tf = zone.T;
                zone.SetE(50);
                zone.InitConductionProps();
                Zones.Add(zone);
            }

            // Wall holes from all rooms are gathered into one list so paired holes can be matched
            // across rooms.
            var SumHoles = new List<TFDSSumWallHole>();
            foreach (var fds_room in fds.rooms)
            {
                foreach (var hole in fds_room.sumholes)
                {
                    SumHoles.Add(hole);
                }
            }

            if (CProgressCalculation.CancelCalculation)
            {
                return false;
            }

            // теперь пройдемся по всем проёмам
            for (var i = 0; i < SumHoles.Count;)
            {
                if (CProgressCalculation.CancelCalculation) return false;

                // i stays 0: each pass handles the head of the list and removes it, so the loop
                // ends when the list is empty.
                var Hole = SumHoles[i];
                var FDSRoom = Hole.m_room;
                var Zone = GetZoneByFDSRoom(FDSRoom);
                var LinkedHole = Hole.LinkedHole;
                // A hole linked to a hole in another room joins the two rooms' zones; an unlinked
                // one opens to the atmosphere.
                var SmallZone = (LinkedHole != null) ? GetZoneByFDSRoom(LinkedHole.m_room) : GetAtmZone();

                var WallHole = AddZoneLink(Zone, SmallZone, THoleType.htWallHole, TZoneLink.TLinkType.ltHole) as TWallHole;
                WallHole.Width = FDSRoom.GetWallHoleWidth(Hole);
                WallHole.Level = FDSRoom.GetWallHoleLevel(Hole);
                WallHole.H = FDSRoom.GetWallHoleHeight(Hole);
                WallHole.Fractions.Add(0, 100);
                // The partner is removed before RemoveAt(i) so a pair makes one link, not two; any
                // other position of the partner lies after index 0, so the head's index does not
                // shift.
                if (LinkedHole != null)
                    SumHoles.Remove(LinkedHole);
                SumHoles.RemoveAt(i);
            }

            foreach (var hole in fds.holes)
            {
                if (CProgressCalculation.CancelCalculation)
                {
                    return false;
                }

                // Only holes lying in a horizontal plane are handled here; they link rooms below
                // and above them.
                if (CCommonFunctions.isXBHorizontal(hole.XB))
                {
                    // ищем все комнаты, в которые попадает проем и делаем для каждой пары проём зоны-зоны
                    // сначала делается пара комната1-комната2, потом комната2-комната1 (в конце будет выполнена проверка)

                    var TestPoints = new int[3];
                    var irs = new int[6];
                    // irs receives the hole box as mesh cell indices in x-min, x-max, y-min,
                    // y-max, z-min, z-max order; incrementing irs[5] raises the upper probe by one
                    // cell.
                    fds.GlobalMesh().XBToCoord(hole.XB, irs);
                    irs[5]++;
                    var FromRooms = new List<TFDSRoom>();

                    // FromRooms collects the rooms containing any of the four corners at height
                    // irs[4]; the Contains test keeps each room once.
                    TestPoints[0] = irs[0];
                    TestPoints[1] = irs[2];
                    TestPoints[2] = irs[4];
                    foreach (var Room in fds.rooms)
                        if (Room.isDeviceInside(TestPoints) && !FromRooms.Contains(Room))
                            FromRooms.Add(Room);

                    TestPoints[0] = irs[1];
                    TestPoints[1] = irs[2];
                    TestPoints[2] = irs[4];
                    foreach (var Room in fds.rooms)
                        if (Room.isDeviceInside(TestPoints) && !FromRooms.Contains(Room))
                            FromRooms.Add(Room);

                    TestPoints[0] = irs[0];
                    TestPoints[1] = irs[3];
                    TestPoints[2] = irs[4];
                    foreach (var Room in fds.rooms)
                        if (Room.isDeviceInside(TestPoints) && !FromRooms.Contains(Room))
                            FromRooms.Add(Room);

                    TestPoints[0] = irs[1];
                    TestPoints[1] = irs[3];
                    TestPoints[2] = irs[4];
                    foreach (var Room in fds.rooms)
                        if (Room.isDeviceInside(TestPoints) && !FromRooms.Contains(Room))
                            FromRooms.Add(Room);

                    var ToRooms = new List<TFDSRoom>();

                    // ToRooms collects the rooms containing any of the four corners at the raised
                    // height irs[5].
                    TestPoints[0] = irs[0];
                    TestPoints[1] = irs[2];
                    TestPoints[2] = irs[5];
                    foreach (var Room in fds.rooms)
                        if (Room.isDeviceInside(TestPoints) && !ToRooms.Contains(Room))
                            ToRooms.Add(Room);

                    TestPoints[0] = irs[1];
                    TestPoints[1] = irs[2];
                    TestPoints[2] = irs[5];
                    foreach (var Room in fds.rooms)
                        if (Room.isDeviceInside(TestPoints) && !ToRooms.Contains(Room))
                            ToRooms.Add(Room);

                    TestPoints[0] = irs[0];
                    TestPoints[1] = irs[3];
                    TestPoints[2] = irs[5];
                    foreach (var Room in fds.rooms)
                        if (Room.isDeviceInside(TestPoints) && !ToRooms.Contains(Room))
                            ToRooms.Add(Room);

                    TestPoints[0] = irs[1];
                    TestPoints[1] = irs[3];
                    TestPoints[2] = irs[5];
                    foreach (var Room in fds.rooms)
                        if (Room.isDeviceInside(TestPoints) && !ToRooms.Contains(Room))
                            ToRooms.Add(Room);

                    var HoleContour = new TContour(irs);

                    // The loop variable FromRoom takes values from ToRooms, the rooms found at the
                    // upper probe, and ToRoom from FromRooms, found at the lower probe; Zone is
                    // therefore the lower room's zone and SmallZone the upper one's.
                    foreach (var FromRoom in ToRooms)
                    {
                        foreach (var ToRoom in FromRooms)
                        {
                            if (CProgressCalculation.CancelCalculation) return false;
                            if (FromRoom != ToRoom)
                            {
                                var Zone = GetZoneByFDSRoom(ToRoom);
                                var SmallZone = GetZoneByFDSRoom(FromRoom);
                                var IntersectContours = new List<TContour>();
                                // The hole contour is clipped by both rooms' floor plans, and a
                                // separate ceiling hole is made for each piece that lies in both.
                                if (FromRoom == null)
                                    IntersectContours.Add(HoleContour);
                                else
                                    FromRoom.GetIntersectContours(HoleContour, IntersectContours);
                                foreach (var contour1 in IntersectContours)
                                {
                                    var IntersectContours1 = new List<TContour>();
                                    if (ToRoom == null)
                                        IntersectContours1.Add(contour1);
                                    else
                                        ToRoom.GetIntersectContours(contour1, IntersectContours1);
                                    foreach (var contours2 in IntersectContours1)
                                    {
                                        var Ceil = AddZoneLink(Zone, SmallZone, THoleType.htCeilingHole, TZoneLink.TLinkType.ltHole) as TCeilingHole;
                                        // XB is copied from the cell indices and scaled by the
                                        // room mesh cell sizes to turn indices into coordinates.
                                        Array.Copy(irs, Ceil.XB, irs.Length);
                                        Ceil.XB[0] *= FromRoom.glmesh.dx;
                                        Ceil.XB[1] *= FromRoom.glmesh.dx;
                                        Ceil.XB[2] *= FromRoom.glmesh.dy;
                                        Ceil.XB[3] *= FromRoom.glmesh.dy;
                                        Ceil.XB[4] *= FromRoom.glmesh.dz;
                                        Ceil.XB[5] *= FromRoom.glmesh.dz;

                                        // Square is the piece's area in cells times dx · dy: 4
                                        // cells of 0.5 by 0.5 give 1.
                                        Ceil.Square = CCommonFunctions.GetContourSquare(contours2) * m_Script.GlobalMesh().dx * m_Script.GlobalMesh().dy;
                                        // With both rooms known the level lies midway between the
                                        // lower zone's top and the upper zone's bottom, e.g. (0 +
                                        // 3 + 3.2) / 2 = 3.1.
                                        if (ToRoom != null && FromRoom != null)
                                            Ceil.Level = (Zone.Level + Zone.H + SmallZone.Level) / 2;
                                        else if (ToRoom != null)
                                            Ceil.Level = Zone.Level + Zone.H;
                                        else
                                            Ceil.Level = SmallZone.Level;
                                        Ceil.Fractions.Add(0, 100);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Поиск соприкасающихся по потолку комнат
            for (var i = 0; i < fds.rooms.Count; i++)
            {
                if (CProgressCalculation.CancelCalculation) return false;
                for (var j = i + 1; j < fds.rooms.Count; j++)
                {
                    TFDSRoom Room1;
                    TFDSRoom Room2;

                    var nextRoom1 = fds.rooms[i];
                    var nextRoom2 = fds.rooms[j];

                    // Zmax and Zmin are compared as cell indices; when one room's top plus one
                    // equals the other's bottom the rooms are stacked, with Room1 the lower.
                    if (nextRoom1.Zmax + 1 == nextRoom2.Zmin)
                    {
                        Room1 = nextRoom1;
                        Room2 = nextRoom2;
                    }
                    else if (nextRoom2.Zmax + 1 == nextRoom1.Zmin)
                    {
                        Room1 = nextRoom2;
                        Room2 = nextRoom1;
                    }
                    else
                        continue;

                    var ContourList = new List<TContour>();
                    // Each overlap of the lower room with the upper room's simple contour becomes
                    // a virtual ceiling hole at the midpoint between the two zones, so stacked
                    // rooms exchange gas with K 2.0.
                    Room1.GetIntersectContours(Room2.simplecont, ContourList);
                    foreach (var contour in ContourList)
                    {
                        var Zone1 = GetZoneByFDSRoom(Room1);
                        var Zone2 = GetZoneByFDSRoom(Room2);

                        var Ceil = AddZoneLink(Zone1, Zone2, THoleType.htCeilingHole, TZoneLink.TLinkType.ltVirtualHole) as TCeilingHole;
                        Ceil.Square = CCommonFunctions.GetContourSquare(contour) * m_Script.GlobalMesh().dx * m_Script.GlobalMesh().dy;
                        Ceil.Level = (Zone1.Level + Zone1.H + Zone2.Level) / 2;
                        Ceil.Fractions.Add(0, 100);
                    }
                }
            }

            // --- сборка связей
            foreach (var vent in fds.vents)
            {
                if (CProgressCalculation.CancelCalculation) return false;
                TZoneLink.TLinkType link_type;
                // Link type from the vent: surface ID "OPEN" makes a real hole, a surface with
                // nonzero VEL, VOLUME_FLOW or MASS_FLUX_TOTAL a forced-flow link, and anything
                // else a virtual link.
                if (vent.SURF_ID == "OPEN")
                    link_type = TZoneLink.TLinkType.ltHole;
                else if (vent.surf != null && (vent.surf.VEL != 0 || vent.surf.VOLUME_FLOW != 0 || vent.surf.MASS_FLUX_TOTAL != 0))
                    link_type = TZoneLink.TLinkType.ltFlow12;
                else
                    link_type = TZoneLink.TLinkType.ltVirtualHole;

                TFDSRoom RoomFrom = null;
                // Each vent belongs to the first room containing its XB and links that room to the
                // atmosphere; vents inside no room are skipped.
                foreach (var room in fds.rooms)
                {
                    if (room.isXBInside(vent.XB))
                    {
                        RoomFrom = room;
                        break;
                    }
                }

                if (RoomFrom != null)
                {
                    var Zone1 = GetZoneByFDSRoom(RoomFrom);
                    var Zone2 = GetAtmZone();

                    // Equal z bounds mean a horizontal vent, so it becomes a ceiling hole with
                    // area from its x and y extents: 2 by 1.5 gives 3.
                    if (vent.XB[4] == vent.XB[5])
                    {
                        TCeilingHole CeilHole = null;
                        if (link_type == TZoneLink.TLinkType.ltVirtualHole)
                            CeilHole = AddOtherZoneLink(Zone1, Zone2, THoleType.htCeilingHole, link_type) as TCeilingHole;
                        else
                            CeilHole = AddZoneLink(Zone1, Zone2, THoleType.htCeilingHole, link_type) as TCeilingHole;

                        CeilHole.Level = vent.XB[4];
                        CeilHole.Square = (vent.XB[1] - vent.XB[0]) * (vent.XB[3] - vent.XB[2]);
                        CeilHole.Fractions.Add(0, 100);
                        CeilHole.vent = vent;
                    }
                    else
                    {
                        TWallHole WallHole;
                        if (link_type == TZoneLink.TLinkType.ltVirtualHole)
                            WallHole = AddOtherZoneLink(Zone1, Zone2, THoleType.htWallHole, link_type) as TWallHole;
                        else
                            WallHole = AddZoneLink(Zone1, Zone2, THoleType.htWallHole, link_type) as TWallHole;

                        // A wall vent lying in a plane of constant x takes its width from the y
                        // extent, otherwise from the x extent.
                        WallHole.Width = vent.XB[0] == vent.XB[1] ? vent.XB[3] - vent.XB[2] : vent.XB[1] - vent.XB[0];
                        WallHole.Level = vent.XB[4];
                        WallHole.H = vent.XB[5] - vent.XB[4];
                        WallHole.Fractions.Add(0, 100);
                        WallHole.vent = vent;
                    }
                }
            }

            // Разделение зон
            if (ConfigBus.getParameter<bool>("ZonnedModel", false))
            {
                // ZonnedModel is read from the configuration with default false; without it each
                // room stays one zone.
                CutZones();
            }

            for (var i = 1; i < Zones.Count; i++)
            {
                // Enclosure areas are updated after any cuts, so they are computed for the final
                // zones.
                Zones[i].UpdateEnclosureSquare();
            }


            if (CProgressCalculation.CancelCalculation)
            {
                return false;
            }
            
            // Coefficients are set here at whatever TimeStep holds; InitBalance sets them again
            // for step 0.
            ProcessZoneLinks();

            // Only the atmosphere zone left means the project had no rooms.
            if (Zones.Count == 1)
            {
                Log().Add("Ошибка: нет помещений");
                return false;
            }

            // Every zone, the atmosphere included, must be at least 0.1 high.
            foreach (var z in Zones)
                if (z.H < 0.1)
                {
                    Log().Add("Ошибка: неверная высота помещения\n");
                    return false;
                }

            // WorkFlag is cleared on all zones so that, after GetNeighbours starts from the
            // atmosphere, the zones still false can be collected as hermetic.
            foreach (var z in Zones)
                z.WorkFlag = false;

            var NeighbourZones = new List<TZone>();

            GetAtmZone().GetNeighbours(NeighbourZones, true, false);

            var HermeticZones = new List<TZone>();
            foreach (var z in Zones)
                if (z.WorkFlag == false)
                    HermeticZones.Add(z);
            // Hermetic zones stay in Zones, but ProcessZones skips their Calc_Diffs and
            // UpdateState.
            if (HermeticZones.Count > 0)
            {
                var str = "Гермитичные помещения будут пропущены:\n";
                foreach (var z in HermeticZones)
                {
                    str += z.FDSRoom.ID + "\n";
                    z.isHermetic = true;
                }
                Log().Add("Предупреждение: " + str);
            }

            Log().Add("Топология: OK\n");

            // Инициализируемся с поверхностями горения
            if (!InitBurningSurfaces())
                return false;

            return true;
        }

        /// <summary>
        /// Logs input data for every zone and for each ZoneLinks entry; surface fractions are
        /// refreshed first for the current TimeStep.
        /// </summary>
        public void PrintOut()
        {
            Log().Add("\n=== Интегральная модель пожара. Исходные данные === \n");
            UpdateSurfFractions();
            foreach (var zone in Zones)
                zone.PrintOut();
            foreach (var link in ZoneLinks)
                link.PrintOut();
        }

        public bool WallHolesCountIsEnough(string sMsg)
        {
                return true;
        }

        /// <summary>
        /// Runs the time loop after a successful Initialize. Records are pushed at time 0 and every
        /// StepsPushingResults steps, which with TimeStepScale 1/20 is every 20 steps, once per
        /// simulated second.
        /// </summary>
        public void Calculate(CProgressCalculation progress)
        {
            Completed = Canceled = false;
            Log().Add(Environment.NewLine + "=== Начало расчёта" + Environment.NewLine + Environment.NewLine);
            InitBalance();
            for (var i = 1; i < Zones.Count; i++)
            {
                Zones[i].PushResults();
            }
            // ceil(1 / 0.05) = 20 steps per pushed record.
            var StepsPushingResults = (int)Math.Ceiling((1.0 / TimeStepScale));

            using (var progress_subcalc = progress.CreateSubProgressCalculation(StepsSimulating))
            {
                for (TimeStep = 1; TimeStep <= StepsSimulating && !Canceled; TimeStep++)
                {
                    if (CProgressCalculation.CancelCalculation)
                    {
                        Canceled = true;
                        break;
                    }

                    // A false return, from cancel or too high pressure, stops the loop without
                    // setting Canceled.
                    if (!ProcessZones())
                        break;

                    if (TimeStep % StepsPushingResults == 0)
                    {
                        for (var k = 1; k < Zones.Count; k++)
                            Zones[k].PushResults();
                        if (Canceled) break;
                        // Opening fractions and coefficients are refreshed only on these
                        // one-second boundaries, so a fraction change at 30.5 s first takes effect
                        // at 31 s.
                        UpdateSurfFractions();
                        if (Canceled) break;
                        ProcessZoneLinks();
                        CCommonFunctions.DoEvents();
                    }
                    // Every 60 records, i.e. 1200 steps, one line logs the minute count TimeStep /
                    // 1200.
                    if (TimeStep % (StepsPushingResults * 60) == 0)
                        Log().Add(String.Format("{0} минут: OK{1}", TimeStep / (StepsPushingResults * 60), Environment.NewLine));
                    progress_subcalc.Step(); 
                }
            }
            if (!Canceled)
                Log().Add("\n=== Расчёт выполнен\n");
            // Completed becomes true however the loop ended, including cancel and a failed step.
            Completed = true;
        }

        public bool IsCompleted()
        {
            return Completed;
        }

        public bool IsCancelled()
        {
            return Canceled;
        }

        /// <summary>
        /// Sets the flag tested in the time loop's condition, so Calculate stops before its next
        /// step.
        /// </summary>
        public void Cancel()
        {
            Canceled = true;
        }

        /// <summary>
        /// Writes two CSV files into OutputIntModelDir, named after the last FDS file: device
        /// values, and heat release and fire area per fire zone. Returns false if cancelled between
        /// or during the writes.
        /// </summary>
        public bool UploadResults()
        {
            // сначала запишем devices 
            List<TFDSDevc> devc_list = new List<TFDSDevc>();
            foreach (var devc in m_Script.devcs)
            {
                // Devices marked isInSlice are left out of the CSV.
                if (!devc.isInSlice)
                    devc_list.Add(devc);
            }

            if (CProgressCalculation.CancelCalculation) return false;

            var path = ParameterBus.getParameter<string>("OutputIntModelDir");
            var base_filename = Path.GetFileNameWithoutExtension(ConfigBus.getParameter<string>("LastFDSFileName"));
            {
                #region devc
                // The file is created even with no devices and then stays empty.
                using (var file = File.CreateText(Path.Combine(path, base_filename + "_devc.csv")))
                {
                    string header = "";
                    if (devc_list.Count > 0)
                    {
                        #region zero line
                        Log().Add("Сохранение значений устройств..." + Environment.NewLine);
                        // First row holds the units with "s" for the time column; the second row
                        // holds "Time" and the quoted device IDs.
                        header = "s";
                        foreach (var devc in devc_list)
                        {
                            header += "," + devc.units;
                        }
                        file.WriteLine(header);
                        #endregion


                        #region first line
                        header = "Time";
                        foreach (var devc in devc_list)
                        {
                            header += ",\"" + devc.ID + "\"";
                        }
                        file.WriteLine(header);
                        #endregion

                        // The row count comes from the first device; a device with fewer values
                        // leaves its later cells out, so those rows have fewer columns.
                        var Steps = (int)devc_list.First().values.Count;

                        for (var i = 0; i < Steps; i++)
                        {
                            #region common lines
                            // The first column is the row index i.
                            file.Write(i);
                            foreach (var devc in devc_list)
                            {
                                if (devc.values.Count > i)
                                {
                                    // Values are written with the invariant culture so the decimal
                                    // separator is always a dot.
                                    var value_str = devc.values[i].ToString(CultureInfo.InvariantCulture);
                                    file.Write(", ");
                                    file.Write(value_str);
                                }
                            }
                            file.WriteLine();
                            #endregion
                        }
                        Log().Add("Значения устройств сохранены" + Environment.NewLine);
                    }
                }
                #endregion

                if (CProgressCalculation.CancelCalculation) return false;

                #region hrr
                // сохраним hrr - Heat Realease Rate
                using (var file = File.CreateText(Path.Combine(path, base_filename + "_hrr.csv")))
                {
                    // найдем только зоны, в которых происходило горениие
                    var FireZones = new List<TZone>();
                    // Starts at 1 to skip the atmosphere; only zones holding at least one fire get
                    // columns.
                    for (var i = 1; i < Zones.Count; i++)
                    {
                        if (Zones[i].Fires.Count > 0)
                            FireZones.Add(Zones[i]);
                    }

                    // первые две строки (hrr, square)
                    file.Write("s");
                    // Header columns: all HRR columns in kW first, then all fire-area columns in
                    // m2, in the same zone order.
                    for (var i = 0; i < FireZones.Count; i++)
                        file.Write(",kW");
                    for (var i = 0; i < FireZones.Count; i++)
                        file.Write(",m2");
                    file.WriteLine();
                    file.Write("Time");
                    foreach (var zone in FireZones)
                        file.Write(",\"HRR " + zone.FDSRoom.ID + "\"");
                    foreach (var zone in FireZones)
                        file.Write(",\"FireSquare " + zone.FDSRoom.ID + "\"");
                    file.WriteLine();

                    // теперь записываем собственно данные
                    var Steps = (int)FireZones.First().HRR.Count;

                    // Row count is taken from the first fire zone's HRR list.
                    for (var i = 0; i < Steps; i++)
                    {
                        if (CProgressCalculation.CancelCalculation) return false;
                        file.Write(i);
                        foreach (var zone in FireZones)
                        {
                            if (FireZones.Count > 0)
                            {
                                // HRR is multiplied by 0.001 to match the kW header, so 250000
                                // becomes 250.
                                var value_str = (zone.HRR[i] * 0.001).ToString(CultureInfo.InvariantCulture);
                                file.Write(", ");
                                file.Write(value_str);
                            }
                        }
                        foreach (var zone in FireZones)
                        {
                            double FireSquare = 0;
                            foreach (TFire fire in zone.Fires)
                            {
                                // A zone's fire area for row i is the sum over all of its fires.
                                FireSquare += fire.getFireSquare(i);
                            }
                            var value_str = FireSquare.ToString(CultureInfo.InvariantCulture);
                            file.Write(", ");
                            file.Write(value_str);
                        }
                        file.WriteLine();
                    }
                }
                #endregion
            }

            return true;
        }

        public void GenerateOutFile()
        {
            // Takes the version from the first AssemblyIntModelAttribute on this assembly, then
            // writes a short header with that version, the project's .fds path and its CHID,
            // replacing any existing .out file.
            AssemblyIntModelAttribute AssemblyIntModel = ((AssemblyIntModelAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyIntModelAttribute), false)[0]);
            string version = AssemblyIntModel.Version;
            string text = "IntModel" + 
                Environment.NewLine + Environment.NewLine + "Version  : IntModel " + version +
                Environment.NewLine + Environment.NewLine + "Data file: " + Path.Combine(m_Script.filepath, m_Script.CHID + ".fds") + 
                Environment.NewLine + "Title: " + m_Script.CHID;
            File.WriteAllText(GetOutFilePath(), text);
        }

        /// <summary>
        /// Builds the .out path from OutputIntModelDir and the last FDS file name without
        /// extension: "run.fds" gives "run.out" in that folder.
        /// </summary>
        public static string GetOutFilePath()
        {
            var path = ParameterBus.getParameter<string>("OutputIntModelDir");
            var base_filename = Path.GetFileNameWithoutExtension(ConfigBus.getParameter<string>("LastFDSFileName"));
            return Path.Combine(path, base_filename + ".out");
        }

        /// <summary>
        /// All methods log through this one shared controller instance.
        /// </summary>
        public static CLogController Log()
        {
            return CLogController.GetInstance();
        }
        #endregion
    }
}
