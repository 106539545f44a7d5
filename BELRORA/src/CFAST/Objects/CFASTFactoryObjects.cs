/*
 * Maps a CFAST group name, such as the one BreakParameters stores as its first key, to a new empty
 * object of the matching type. The caller then fills the object through FromFDS or its properties.
 * There are ten recognised names. Any other name, including CONN and SLCF, returns null, so
 * callers must check for null. "MISC" creates a CFASTInit, whose GetGroup writes an INIT group,
 * not a CFASTMisc.
 */
namespace BELRORA.CFAST.Objects
{
    public static class CFASTFactoryObjects
    {
        public static CFASTObject CreateObject(string group_name)
        {
            CFASTObject obj = null;
            switch (group_name)
            {
                case "CHEM":
                    obj = new CFASTChem();
                    break;
                case "COMP":
                    obj = new CFASTComp();
                    break;
                case "DEVC":
                    obj = new CFASTDevc();
                    break;
                case "FIRE":
                    obj = new CFASTFire();
                    break;
                case "HEAD":
                    obj = new CFASTHead();
                    break;
                case "MATL":
                    obj = new CFASTMatl();
                    break;
                case "MISC":
                    obj = new CFASTInit();
                    break;
                case "TABL":
                    obj = new CFASTTabl();
                    break;
                case "TIME":
                    obj = new CFASTTime();
                    break;
                case "VENT":
                    obj = new CFASTVent();
                    break;
            }
            return obj;
        }
    }
}
