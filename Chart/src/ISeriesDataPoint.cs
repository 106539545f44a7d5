/*
 * Describes one series point: X and Y coordinates plus a per-point quantity, a marking flag and a
 * label format.
 */
namespace Chart
{
    public interface ISeriesDataPoint
    {
        double X { get; set; }
        double Y { get; set; }
        string Quantity { get; set; }
        bool IsMarked { get; set; }
        string LabelFormat { get; set; }
    }
}
