/*
 * Groups two IAxisSettings objects, one for each of the OX and OY axes.
 */
namespace Chart
{
    public interface IChartSettings
    {
        IAxisSettings OXAxisSettings { get; set; }
        IAxisSettings OYAxisSettings { get; set; }

    }
}
