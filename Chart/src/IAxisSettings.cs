/*
 * Describes a chart axis: a title, an auto-scale flag, and minimum and maximum values.
 */
namespace Chart
{
    public interface IAxisSettings
    {
        string Title { get; set; }
        bool IsAutoScale { get; set; }
        double MinValue { get; set; }
        double MaxValue { get; set; }
    }
}
