/*
 * Declares an interface with no members, so implementing it requires nothing.
 */
namespace Chart
{
    public interface ISeriesSettings
    {
    }
}
