using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    /// <summary>
    /// A basic implementation of a PF object
    /// </summary>
    public class CPFObject : IPFObject
    {
    }
}
