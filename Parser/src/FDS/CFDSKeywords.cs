namespace FDS
{
    /// <summary>
    /// Names of FDS namelist parameters, as they stand in a parsed record's key list, and the FDS
    /// logical true as the parser keeps it.
    /// </summary>
    public static class CFDSKeywords
    {
        public const string KEY_ID = "ID";
        public const string KEY_FYI = "FYI";
        public const string KEY_XB = "XB";
        public const string KEY_XYZ = "XYZ";
        public const string KEY_QUANTITY = "QUANTITY";
        public const string KEY_SPEC_ID = "SPEC_ID";
        public const string KEY_PBX = "PBX";
        public const string KEY_PBY = "PBY";
        public const string KEY_PBZ = "PBZ";
        public const string KEY_SPREAD_RATE = "SPREAD_RATE";
        public const string KEY_HRRPUA = "HRRPUA";
        public const string KEY_HEAT_OF_COMBUSTION = "HEAT_OF_COMBUSTION";
        public const string KEY_SETPOINT = "SETPOINT";
        public const string KEY_CELL_CENTERED = "CELL_CENTERED";
        public const string BOOLEAN_TRUE = ".TRUE.";
    }
}
