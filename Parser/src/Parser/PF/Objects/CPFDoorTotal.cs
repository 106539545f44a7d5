/*
 * Door totals sharing the room totals' shape.
 */
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFDoorTotal: CPFRoomTotal
    {
    }
}
