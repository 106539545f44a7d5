/*
 * Adds a people count and distance and time ranges to the common summary fields.
 */
namespace Parser.PF.Objects
{
    public class CPFProfileSummaryResult: CSummaryResult
    {
        public int PeopleCount { get; set; }
        public double MinDistance { get; set; }
        public double MaxDistance { get; set; }
        public double MinTime { get; set; }
        public double MaxTime { get; set; }
    }
}
