/*
 * Room geometry that keeps a private list of obstruction objects.
 */
using BELRORA.Helpers;
using System.Collections.Generic;

namespace BELRORA.CFAST.Geometry {
    public class CRoom {
        private List<TFDSObstruction> _obstructions = new List<TFDSObstruction>();
    }
}
