/*
 * Implements ISeriesSettings with an empty constructor and adds no members.
 */
namespace Chart
{
    public class CSeriesSettings : ISeriesSettings
    {
        public CSeriesSettings()
        {

        }
    }
    
}
