namespace rsk.Objects
{
    // Codes of rsk queries and messages under the names the model objects use; each is valued as
    // the executor that handles it registers it.

    /// <summary>Message codes.</summary>
    public static class CMessage
    {
        /// <summary>Redraw the chart pane.</summary>
        public const int REFRESH_CHART = 4097;
    }

    /// <summary>Message codes.</summary>
    public static class MessageType
    {
        /// <summary>The fire load changed: redraw the chart pane.</summary>
        public const int FIRE_LOADING__CHANGED = 4097;
        /// <summary>Risk was calculated; nothing subscribes.</summary>
        public const int DataCalculated = 4177;
        /// <summary>New data awaits calculation: enables Calculate risk; nothing sends it.</summary>
        public const int DataNotCalculated = 4178;
    }

    /// <summary>Message codes.</summary>
    public enum CustomMessageType
    {
        /// <summary>The initial fire of the fire load changed; nothing subscribes.</summary>
        FIRE_DYNAMICS__INITIAL_FIRE_CHANGED = 4127,
    }

    /// <summary>Query codes.</summary>
    public enum rskCommands
    {
        /// <summary>The data records of a chart source.</summary>
        GetDataRecords = 4133,
    }

    /// <summary>Query codes.</summary>
    public enum OQueryType
    {
        /// <summary>The data records of a chart source.</summary>
        GetSourceInformation = 4133,
        /// <summary>Refresh the FDS devices of the report charts after loading; no executor handles it.</summary>
        UpdateFDSDevice = 4111,
    }

    /// <summary>Query codes.</summary>
    public enum QueryTypes
    {
        /// <summary>The time a detector's threshold is reached ("Object" = the detector).</summary>
        Q_FPO_CALCULATE_TIME_REACH_TRESHOLD_VALUE = 4114,
        /// <summary>The heat-release slice of a detector's surface, frame by frame ("Object").</summary>
        Q_GET_HRRPUV_SLICE_ELEMENT_VALUES = 4119,
    }
}
