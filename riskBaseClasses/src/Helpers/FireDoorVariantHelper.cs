/*
 * Tests one bit of a door mask; a zero bit means open.
 */
namespace rsk.Helpers
{
    public static class FireDoorVariantHelper
    {
        public static bool IsDoorOpen(uint mask, byte index)
        {
            return ((mask >> index) & 1) == 0;
        }
    }
}
