/*
 * Record of named double parameters with a name and a relative time.
 */
using FDS.Interfaces;

namespace Parser.VELBELIA.Interfaces
{
    public interface IFDSDataRecord
    {
        void setParameter(string name, double value);
        double getParameter(string name);
        string Name { get; set; }
        double RelativeTime { get; set; }
    }
}
