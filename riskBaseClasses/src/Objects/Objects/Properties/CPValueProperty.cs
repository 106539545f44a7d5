/*
 * Declares CPValueProperty, a class with no members.
 */
namespace rsk.Objects.Objects.Properties
{
    public class CPValueProperty
    {
    }

}
