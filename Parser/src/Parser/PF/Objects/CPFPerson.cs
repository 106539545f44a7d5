/*
 * Person type that adds nothing to the base object.
 */
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFPerson : CPFObject
    {
    }
}
