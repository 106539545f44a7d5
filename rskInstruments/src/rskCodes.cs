namespace rsk
{
    // The rsk queries the instruments send, valued as the executors that handle them register
    // them (rsk.Executors codes); the framework's own codes are in telrara.Info.

    public static class CommandType
    {
        public const int ImportPathFinderCSV = Executors.eOperationType.LoadPFDataFile;
        public const int ImportFireFDS = Executors.eOperationType.LoadObjectsFromFDSFile;
        public const int ImportFireCSV = Executors.eOperationType.LoadMeasuringResultsFromFDSDeviceFile;
        public const int ExecCalcRisk = Executors.Opcode.RskCalculateForAllScenario;
        /// <summary>
        /// Gives the new scenario's room manager a scenario room for each room (4136).
        /// </summary>
        public const int ExecNewScenario = 4136;
        public const int ReportCreate = Executors.OperationCodes.CreateReport;
        // The three questions asked before a report, each answering "Result": the template and
        // scenarios, the fire-hazard data of the scenarios, the scenarios without floors.
        public const int DeleteDataTablesDB = Executors.OperationCodes.ReportShowSettingsDialog;
        public const int CreateDataTablesDB = Executors.OperationCodes.ReportQueryAvailabilityVELBELIA;
        public const int InitDataTablesDB = Executors.OperationCodes.ReportQueryGroupByFloor;
    }
}

namespace rsk.Instruments
{
    public static class Query2Types
    {
        public const int QT_RECALC_SINGLE_SCENARIO = Executors.eOperationType.ImportData;
        public const int QT_CURRENT_DATABASE_DEPENDENT = Executors.eOperationType.CreatePathfinderScreenshots;
        public const int QT_IMPORT_SURFACE_DATA = 4142;
    }

    public static class Query3Types
    {
        public const int QT_IMPORT_PYROSIM_ELEMENTS = Executors.Opcode.RskCalculateForAllScenario;
        public const int QT_SHOW_HIDDEN_FDS_DEVICES = Executors.Opcode.OverrideMaxParameterValue;
        public const int QT_SURFACE_IMPORT_AVAILABLE = 4145;
    }

    public static class MessageTypes
    {
        /// <summary>
        /// Redraw the chart pane.
        /// </summary>
        public const int MT_UPDATE_ALL_CHARTS = 4097;
    }
}
