/*
 * Connection object: FromFDS reads nothing and GetGroup returns an empty string.
 */
using System.Collections.Generic;

namespace BELRORA.CFAST.Objects
{
    public class CFASTConn : CFASTObject
    {
        public override void FromFDS(Dictionary<string, string> parameters)
        {
        }
    }
}
