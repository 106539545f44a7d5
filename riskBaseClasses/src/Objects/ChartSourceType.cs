namespace rsk.Objects
{
    /// <summary>
    /// What a chart data source shows, stored as an int in IChartDataSource.ChartSourceType.
    /// </summary>
    public enum ChartSourceType
    {
        Unknown = 0,

        /// <summary>A quantity computed by FDS (fire hazards), from a device or a surface.</summary>
        FDS = 1,
        VELBELIA = FDS,
        Device = FDS,
        Surface = FDS,
        Parameter = FDS,

        /// <summary>An evacuation quantity of a Pathfinder door.</summary>
        Evacuation = 2,
        PFDoor = Evacuation,

        /// <summary>A quantity of a scenario.</summary>
        Scenario = 3,

        /// <summary>The evacuation times of a calculation point.</summary>
        CalcPoint = 4,
    }
}
