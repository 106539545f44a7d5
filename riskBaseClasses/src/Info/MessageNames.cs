namespace rsk
{
    /// <summary>
    /// Codes of rsk messages, as their subscribers and senders use them.
    /// </summary>
    public static class MessageNames
    {
        /// <summary>Redraw the chart pane.</summary>
        public const int UPDATE_COMPONENT_CONTROLS = 4097;
        /// <summary>Refresh the tables.</summary>
        public const int UPDATE_TABLE_VIEWS = 4099;
        /// <summary>Ask the log view for the last import log (a StringBuilder to fill).</summary>
        public const int GET_LAST_LOG_STRING = 4105;
    }

    /// <summary>
    /// Codes of object messages; v01 refreshes the tables.
    /// </summary>
    public enum ObjectBusMessages
    {
        v01 = MessageNames.UPDATE_TABLE_VIEWS,
    }
}
