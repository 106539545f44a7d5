using FDS.Interfaces;

namespace Parser.Interfaces
{
    /// <summary>
    /// An interface of FDS line parser
    /// </summary>
    public interface IFDSParser
    {
        /// <summary>
        /// Turns one FDS input line into an object.
        /// </summary>
        IFDSObject parse(string line);
        void reset();
        bool isMultistringParsingEnabled();
        bool multistringParse(IFDSObject obj, string line);
    }
}
