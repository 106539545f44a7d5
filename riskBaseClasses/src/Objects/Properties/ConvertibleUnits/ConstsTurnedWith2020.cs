namespace rsk.Objects.Properties.ConvertibleUnits
{
    public static class ConstsTurnedWith2020
    {
        /// <summary>
        /// Units of time shown; the values index the unit tables of CTimeUnitOfMeasurement.
        /// </summary>
        public enum TimeUnit
        {
            Seconds = 0,
            Minutes = 1,
        }
    }
}
