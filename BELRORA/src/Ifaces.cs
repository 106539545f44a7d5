/*
 * Declares a printing contract and two enumerations; TPB members carry explicit values zero
 * through two.
 */
namespace BELRORA
{
    public interface IPrintOut
    {
        void PrintOut();
    }

    public enum TPB
    {
        PBX = 0,
        PBY = 1,
        PBZ = 2
    }

    public enum TRelationType
    {
        RT_Const,
        RT_TAU,
        RT_RAMP
    }


}
