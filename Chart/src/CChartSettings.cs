/*
 * Pairs two axis settings objects, one for X and one for Y. The constructor creates defaults for
 * both, and either can be replaced.
 */
namespace Chart
{
    public class CChartSettings : IChartSettings
    {
        private IAxisSettings _oxSettings;
        private IAxisSettings _oySettings;

        public CChartSettings()
        {
            _oxSettings = new CAxisSettings();
            _oySettings = new CAxisSettings();
        }

        public IAxisSettings OXAxisSettings { get { return _oxSettings; } set { _oxSettings = value; } }
        public IAxisSettings OYAxisSettings { get { return _oySettings; } set { _oySettings = value; } }
    }
}
