using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parser.PF.Objects;
using Parser.VELBELIA;
using rsk.Objects;
using rsk.VELBELIA;
using telrara;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Info;

namespace rsk.Executors
{
    /// <summary>
    /// The scenario's slices and its risk field.
    /// 4154: "Slices", the 2D slices of the scenario, each read from its .sf files beside the FDS
    /// file and placed on its mesh.
    /// 4146: "Pe", the evacuation possibility from the risk field. Each horizontal slice whose
    /// quantity has a critical value gives the cells of its plane a block time, the first time a
    /// value passes it; the occupants' tracks (query 4150) give each cell when people were in it;
    /// a cell's Pe follows the formula of a calculation point, and the scenario's Pe is the lowest.
    /// An occupant still moving through a cell at 0.8 of its block time is marked not evacuated.
    /// 4114: the threshold time of an evacuation start-time detector, 4119: the frames of its
    /// slice for the slice viewer.
    /// </summary>
    public class rskRiskSliceExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            addOperationCode((int)QueryTypes.Q_FPO_CALCULATE_TIME_REACH_TRESHOLD_VALUE);
            addOperationCode((int)QueryTypes.Q_GET_HRRPUV_SLICE_ELEMENT_VALUES);
            addOperationCode(4146);
            addOperationCode(4154);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            rskEvacuationStartTimeDetect detector = query.getParameter<rskEvacuationStartTimeDetect>("Object", null);
            if (detector != null && query.OperationCode == (int)QueryTypes.Q_FPO_CALCULATE_TIME_REACH_TRESHOLD_VALUE)
                calculateTimeReachThresholdValue(detector);
            else if (detector != null && query.OperationCode == (int)QueryTypes.Q_GET_HRRPUV_SLICE_ELEMENT_VALUES)
                getSliceElementValues(query, detector);
            IScenario scenario = query.getParameter<IScenario>("Scenario", null);
            if (scenario == null)
                return;
            if (query.OperationCode == 4154)
                query.setParameter("Slices", getSlices(scenario));
            else if (query.OperationCode == 4146)
                query.setParameter("Pe", calculateRiskField(scenario));
        }

        /// <summary>
        /// A slice covers its cells from the mesh's origin plus its first index; on its flat axis the
        /// cell size is 0 and the minimum is the plane, so a point maps to a cell of the plane.
        /// </summary>
        public static List<CSlice> getSlices(IScenario scenario, IFDSSurface onlySurface = null)
        {
            List<CSlice> slices = new List<CSlice>();
            if (string.IsNullOrWhiteSpace(scenario.FdsFileName))
                return slices;
            string folder = Path.GetDirectoryName(scenario.FdsFileName);
            List<IFDSMesh> meshes = new List<IFDSMesh>();
            scenario.getAllChildsCast(meshes);
            List<IFDSSurface> surfaces = new List<IFDSSurface>();
            scenario.getAllChildsCast(surfaces);
            if (onlySurface != null)
                surfaces = new List<IFDSSurface>() { onlySurface };
            CSliceFileParser parser = new CSliceFileParser();
            foreach (IFDSSurface surface in surfaces)
            {
                foreach (string name in (surface.SF_FileName ?? string.Empty).Split(new[] { GlobalConstants.SEMICOLON_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string file = Path.Combine(folder, name);
                    CSlice slice = File.Exists(file) ? parser.readFile(file) : null;
                    IFDSMesh mesh = slice == null ? null : meshes.Find(m => m.MeshIndex == slice.MeshIndex);
                    if (mesh == null)
                        continue;
                    string axis = slice.getAxisName();
                    slice.setElementSize(axis == "PBX" ? 0 : mesh.getXElementSize(), axis == "PBY" ? 0 : mesh.getYElementSize(), axis == "PBZ" ? 0 : mesh.getZElementSize());
                    slice.XMin = mesh.XMin + slice.I1 * mesh.getXElementSize();
                    slice.YMin = mesh.YMin + slice.J1 * mesh.getYElementSize();
                    slice.ZMin = mesh.ZMin + slice.K1 * mesh.getZElementSize();
                    slices.Add(slice);
                }
            }
            return slices;
        }

        /// <summary>
        /// For a detector on a slice (of the heat release per unit volume), the burning area over
        /// time, the cells above zero of all the slice's meshes, is stored first as the AREA_HRR
        /// records that the detector reads; then the detector works out its time from its data.
        /// </summary>
        private void calculateTimeReachThresholdValue(rskEvacuationStartTimeDetect detector)
        {
            IScenario scenario = detector.getObjectCast<IScenario>();
            if (scenario != null && detector.FDSSurface != null)
            {
                SortedDictionary<float, double> areas = new SortedDictionary<float, double>();
                foreach (CSlice slice in getSlices(scenario, detector.FDSSurface))
                {
                    foreach (KeyValuePair<float, List<float>> frame in slice.getElementsValues())
                    {
                        double area;
                        areas.TryGetValue(frame.Key, out area);
                        areas[frame.Key] = area + frame.Value.Count(v => v > 0) * slice.XElementSize * slice.YElementSize;
                    }
                }
                List<IDataRecord> records = areas.Select(pair => (IDataRecord)new CDataRecord()
                {
                    SourceID = CStringGlobalStorage.GetString("AREA_HRR"),
                    ParameterName = "AREA_HRR",
                    RelativeTime = pair.Key,
                    Value = pair.Value,
                    Tag = CStringGlobalStorage.GetString(CRSKDataRecordTags.FDS),
                }).ToList();
                CQuery remove = new CQuery((int)QueryCode.REMOVE_RECORDS, "SectionId", scenario.getId());
                remove.setParameter("SourceID", CStringGlobalStorage.GetString("AREA_HRR"));
                remove.setParameter("Tag", CStringGlobalStorage.GetString(CRSKDataRecordTags.FDS));
                MessageBus.sendQuery(remove);
                CQuery add = new CQuery((int)QueryCode.ADD_DATA_RECORDS, "DataRecords", records);
                add.setParameter("SectionId", scenario.getId());
                MessageBus.sendQuery(add);
            }
            detector.OnMaximumDistanceBetweenFireDetectors_FieldAreaChange();
        }

        /// <summary>
        /// The frames of the detector's slice (its first mesh), its size in cells and metres, and R,
        /// the radius in cells of a circle of the detector's fire area F.
        /// </summary>
        private void getSliceElementValues(IQuery query, rskEvacuationStartTimeDetect detector)
        {
            IScenario scenario = detector.getObjectCast<IScenario>();
            CSlice slice = scenario == null || detector.FDSSurface == null ? null : getSlices(scenario, detector.FDSSurface).FirstOrDefault();
            if (slice == null)
                return;
            query.setParameter("ElementsValues", new SliceElementsValues(slice.getElementsValues()));
            query.setParameter("Width", slice.Width);
            query.setParameter("Height", slice.Height);
            query.setParameter("CellWidthM", slice.XElementSize);
            query.setParameter("CellHeightM", slice.YElementSize);
            query.setParameter("R", (int)Math.Round(Math.Sqrt(4 * detector.GetF() / Math.PI) / 2 / slice.XElementSize));
        }

        private class SliceElementsValues : ISliceElementsValues
        {
            private readonly Dictionary<float, List<float>> _frames;

            public SliceElementsValues(Dictionary<float, List<float>> frames)
            {
                _frames = frames;
            }

            public float[] GetTimes()
            {
                return _frames.Keys.OrderBy(t => t).ToArray();
            }

            public float[] GetValues(float time)
            {
                return _frames[time].ToArray();
            }
        }

        private double calculateRiskField(IScenario scenario)
        {
            Dictionary<string, CRiskSlice> fields = new Dictionary<string, CRiskSlice>();
            foreach (CSlice slice in getSlices(scenario).Where(s => s.getAxisName() == "PBZ"))
            {
                double minCriticalValue, maxCriticalValue;
                rskFDSSurface.getCriticalValues(slice.Quantity, out minCriticalValue, out maxCriticalValue);
                if (double.IsNaN(minCriticalValue) && double.IsNaN(maxCriticalValue))
                    continue;
                string plane = slice.MeshIndex + ":" + slice.K1;
                CRiskSlice field;
                if (!fields.TryGetValue(plane, out field))
                {
                    field = new CRiskSlice(slice) { XMin = slice.XMin, YMin = slice.YMin, ZMin = slice.ZMin };
                    field.setElementSize(slice.XElementSize, slice.YElementSize, 0);
                    fields.Add(plane, field);
                }
                field.updateBlockTime(slice, maxCriticalValue, minCriticalValue);
            }
            if (fields.Count == 0)
                return double.NaN;

            CQuery positionsQuery = new CQuery(4150);
            positionsQuery.setParameter("Scenario", scenario);
            MessageBus.sendQuery(positionsQuery);
            List<IPFPeople> people = new List<IPFPeople>();
            scenario.getAllChildsCast(people);
            foreach (List<CPFOccupantPosition> track in positionsQuery.getParameter<List<List<CPFOccupantPosition>>>("Positions", new List<List<CPFOccupantPosition>>()))
            {
                if (track.Count == 0)
                    continue;
                IPFPeople person = people.Find(p => p.PFID == track[0].Id);
                double startEvacuationTime = person == null ? double.NaN : person.StartEvacuationTime;
                bool isEvacuated = true;
                foreach (CPFOccupantPosition position in track.OrderBy(p => p.Time))
                {
                    foreach (CRiskSlice field in fields.Values)
                        isEvacuated &= field.updateEvacuationTime(startEvacuationTime, position.Time, position.X, position.Y, position.Z, position.Id, position.IsActive, position.V > 0);
                }
                if (person != null && !isEvacuated)
                    person.IsNonEvacuated = true;
            }

            double possibility = double.NaN;
            foreach (CRiskSlice field in fields.Values)
            {
                foreach (CRiskMeshElement cell in field.getFirstFrame())
                {
                    cell.EvacuationPossibility = getPossibility(cell, field.CalculationTime);
                    if (double.IsNaN(possibility) || cell.EvacuationPossibility < possibility)
                        possibility = cell.EvacuationPossibility;
                }
            }
            return possibility;
        }

        /// <summary>
        /// As a calculation point's Pe for common buildings: the cell's block time (the
        /// calculation time when it never blocks), the start of evacuation of the first people in
        /// it and the last time people were in it. A cell nobody passes has no Pe.
        /// </summary>
        private static double getPossibility(CRiskMeshElement cell, double calculationTime)
        {
            double blockTime = double.IsNaN(cell.BlockTime) ? calculationTime : cell.BlockTime;
            if (double.IsNaN(cell.EvacuationTime) || CalcHelperDLL.ConditionEvacuationPossibility0(cell.EvacuationTime, blockTime))
                return double.NaN;
            double dt = Math.Max(0, cell.EvacuationTime - cell.StartEvacuationTime);
            if (CalcHelperDLL.ConditionEvacuationPossibility999(dt, cell.StartEvacuationTime, blockTime) || cell.StartEvacuationTime < double.Epsilon)
                return 0.999;
            return CalcHelperDLL.CalcEvacuationPossibility(blockTime, dt, cell.StartEvacuationTime);
        }
    }
}
