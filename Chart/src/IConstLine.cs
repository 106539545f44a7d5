/*
 * Describes a line tied to an axis by id, with its value, length, color and text.
 */
namespace Chart
{
    public interface IConstLine
    {
        string AxisId { get; set; }
        double Length { get; set; }
        double Value { get; set; }
        System.Drawing.Color Color { get; set; }

        string Text { get; set; }
    }
}
