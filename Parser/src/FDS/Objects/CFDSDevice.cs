/*
 * Device record type that adds nothing to the shared base fields and property list.
 */
namespace FDS.Objects
{
    public class CFDSDevice : CFDSObject
    {
    }
}
