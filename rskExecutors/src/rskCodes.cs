namespace rsk.Executors
{
    // The rsk operation and message codes that the executors register and their senders use under
    // these names (the framework's own codes are in telrara.Info.QueryCode and MessageCode).
    // Codes that the code names without a number take free numbers from 4130 on.

    /// <summary>
    /// Queries of the import-data orchestrator, valued as their handlers register them.
    /// </summary>
    public static class eOperationType
    {
        public const int LoadPFDataFile = 4097;
        public const int ImportPFDataFileProcessing = 4098;
        public const int GetPFFileVersion = 4099;
        public const int LoadInfoFromPFFile = 4100;
        public const int GetPFProgramVersion = 4101;
        public const int LoadFDSVersion = 4102;
        public const int LoadPyrosimVersion = 4103;
        public const int LoadVELBELIACalculationProgramName = 4104;
        public const int LoadObjectsFromFDSFile = 4108;
        public const int LoadMeasuringResultsFromFDSDeviceFile = 4109;
        public const int LinkPoints = 4115;
        public const int CalcIndicatorsAfterImportData = 4118;
        public const int CalcIndicator = 4120;
        public const int ImportData = 4130;
        public const int CreatePathfinderScreenshots = OperationCode.ImportPathfinderResults;
        public const int CheckForLatinInPath = 4141;
        public const int ImportSlices = 4147;
        public const int RemoveGraphInfo = 4148;
        // Sent, but no executor answers them.
        public const int ImportScenariosWasBegin = 4168;
        public const int ImportScenariosWasFinished = 4169;
        public const int SelectTheFirstActiveError = 4170;
    }

    /// <summary>
    /// Messages of the import-data orchestrator that no framework code means; nobody sends or
    /// handles them.
    /// </summary>
    public static class eMessageType
    {
        public const int GUIChanged = 4173;
        public const int ProgressBarHeplerCancelButtonWasPressed = 4174;
    }

    public static class OperationCode
    {
        public const int ImportPathfinderResults = 4131;
        public const int ReportImage = 4144;
        /// <summary>
        /// A message nothing handles.
        /// </summary>
        public const int ProgressClose = 4175;

        public static class rskEvacuationTimeExecutor
        {
            public const int Updateevacuationtimevalues = 4116;
            public const int Clearevacuationtimevalues = 4117;
        }
    }

    public static class OperationCodes
    {
        public const int CreateReport = 4153;
        public const int ReportShowSettingsDialog = 4155;
        public const int ReportQueryAvailabilityVELBELIA = 4156;
        public const int ShowLastLogQuery = 4157;
        public const int ReportQueryGroupByFloor = 4160;
        public const int SetAllPeopleDistributionSetValuesQuery = 4162;
        public const int SetAllScenariosProbabilitySetValuesQuery = 4163;
        public const int SettingsDialogApplyToAllDoorChartTypeQuery = 4164;
        public const int SettingsDialogChangeThresholdValueQuery = 4165;
    }

    public static class rskOperationCodes
    {
        public const int GetMobilityGroupColors = 4151;
        public const int GetMobilityGroupRecords = 4152;
        public const int SaveMobilityGroupRecords = 4166;
    }

    public static class OperationCodesView
    {
        /// <summary>
        /// A message: the chart view fills the IChartSettings it carries from its axes.
        /// </summary>
        public const int GetChartCurrentSettings = 4106;
        public const int AddChartToReport = 4123;
        public const int AddAllChartsToReport = 4124;
        public const int AddChartToReportWithSplitGroup = 4125;
        // Sent, but no executor answers them.
        public const int BeginPacketObjectsCreation = 4171;
        public const int EndPacketObjectsCreation = 4172;
    }

    public static class Opcode
    {
        public const int CalculationMethodChanged = 4101;
        public const int GetFdsDeviceDefaultValue = Info.ExecutorCodeInfo.getMaxVELBELIAValue;
        public const int RskCalculateForAllScenario = 4118;
        public const int OverrideMaxParameterValue = 4143;
        public const int GetNamesOverrideMaxParameterValue = Info.ExecutorCodeInfo.getVELBELIAMaxNames;
    }

    public static class CodeOperationsRSK
    {
        /// <summary>
        /// The query the object tree sends for its context menu (rskObjectsTreeView).
        /// </summary>
        public const int MenuObjectTreeView_ContextMenu = 4135;
    }

    public static class CCommonOperationCode
    {
        /// <summary>
        /// Sent, but no executor answers it.
        /// </summary>
        public const int operationCloseWaitCursorProgressBarHelper = 4176;
    }

    /// <summary>
    /// Names of query parameters and separators of the imports.
    /// </summary>
    public static class GlobalConstants
    {
        public const string OBJECT = "Object";
        public const string PROGRESS_BAR_HELPER = "ProgressBarHelper";
        public const string SECTION_ID = "SectionId";
        public const string DATA_RECORDS = "DataRecords";
        /// <summary>
        /// The prefix of a Windows long path (LongPathHelper), taken off paths that are shown.
        /// </summary>
        public const string UNC_POSTFIX = LongPathHelper.LongPathPrefix;
        public const char COMMA_SEPARATOR = ',';
        public const char SEMICOLON_SEPARATOR = ';';
    }

    /// <summary>
    /// FDS quantity and species names as the FDS input writes them.
    /// </summary>
    public static class CRSKQuantityNames
    {
        public const string TEMPERATURE = "TEMPERATURE";
        public const string VISIBILITY = "VISIBILITY";
        public const string SOOT_VISIBILITY = "SOOT VISIBILITY";
        public const string DENSITY = "DENSITY";
        public const string OXYGEN = "OXYGEN";
        public const string OXYGEN_DENSITY = OXYGEN + " " + DENSITY;
        public const string CARBON_DIOXIDE = "CARBON DIOXIDE";
        public const string CARBON_DIOXIDE_DENSITY = CARBON_DIOXIDE + " " + DENSITY;
        public const string CARBON_MONOXIDE = "CARBON MONOXIDE";
        public const string CARBON_MONOXIDE_DENSITY = CARBON_MONOXIDE + " " + DENSITY;
        public const string HCL = "HYDROGEN CHLORIDE";
        public const string HCL_DENSITY = HCL + " " + DENSITY;
        public const string OTHER = "OTHER";
        public const string HRR = "HRR";
    }

    /// <summary>
    /// The model classes that the FDS import creates.
    /// </summary>
    public static class CClassNames
    {
        public const string CALC_POINT = "rskCalculationPoint";
        public const string FDS_DEVICE = "rskFDSDevice";
        public const string FDS_SURFACE = "rskFDSSurface";
        public const string FDS_3DSURFACE = "rskFDS3DSurface";
        public const string FDS_SURFACE_GROUP = "rskFDSSurfaceGroup";
        public const string FDS_MESH = "rskFDSMesh";
        public const string FDS_REAC = "rskFDSReac";
        public const string FDS_VENT = "rskFDSVent";
        public const string FDS_OBST = "rskFDSObst";
        public const string FDS_SURF = "rskFDSSurf";
        public const string FDS_MATL = "rskFDSMatl";
    }

    public static class CRSKDataRecordTags
    {
        public const string FDS = "FDS";
    }

    public static class CRSKFDSProperties
    {
        /// <summary>
        /// The device that holds the fire's heat release rate from the _hrr.csv file.
        /// </summary>
        public const string HRRDeviceName = "HRR";
    }

    /// <summary>
    /// The report group of a report chart (IReportChart.ReportChartGroup): from a hazard-factor
    /// chart, from an evacuation chart, or any other.
    /// </summary>
    public enum ReportChartGroup
    {
        Normal = 0,
        VELBELIA = 1,
        Evac = 2,
    }

    public static class Parameter
    {
        public static class rskEvacuationTimeExecutor
        {
            public const string Scenario = "Scenario";
        }
    }
}

namespace rsk.Executors.Info
{
    public static class ExecutorCodeInfo
    {
        public const int getMaxVELBELIAValue = 4110;
        public const int updateBlockTimeValues = 4112;
        public const int SetBlockTimeByVisiblePointToDevice = 4113;
        /// <summary>
        /// The value of CQuery.RECALCULATE_OFPVALUES, which the FDS device sends.
        /// </summary>
        public const int UpdateBlockTimeDeviceValues = 4128;
        public const int getVELBELIAMaxNames = 4149;
        public const int importPyrosimFile = 4167;
    }

    /// <summary>
    /// Names of query parameters, as the framework executors read them.
    /// </summary>
    public static class ParameterType
    {
        public const string SectionId = "SectionId";
        public const string SourceId = "SourceId";
        public const string Value = "Value";
        public const string DataFilter = "DataFilter";
        public const string RelativeTime = "RelativeTime";
        public const string MaxCalculationTime = "MaxCalculationTime";
        public const string Records = "Records";
        public const string Device = "Device";
        public const string Scenario = "Scenario";
        public const string ProgressBarHelper = "ProgressBarHelper";
    }
}
