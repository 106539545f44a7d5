/*
 * Models a named camera view that Json.NET serializes with the lower-case keys given in the
 * attributes, holding camera state, a view type defaulting to "camera_view" and an optional
 * section box.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace rsk.Executors.PathfinderResults
{
    public class PFView
    {
        [JsonProperty("name")]
        public string Name { get; set; } 
        [JsonProperty("state")]
        public PFCamera Camera { get; set; } 

        [JsonProperty("type")]
        public string Type { get; set; } = "camera_view";
        [JsonProperty("sectionBox")]
        public IList<PFPlane> Planes { get; set; }

        /// <summary>
        /// Builds six planes, two per axis with opposite unit normals. W is the bound, negated on
        /// the max side, so that normal times coordinate plus W is zero on the bound: xmin=2 gives
        /// -x+2, xmax=10 gives x-10.
        /// </summary>
        public void SetCutBox(double xmin, double xmax, double ymin, double ymax, double zmin, double zmax)
        {
            Planes = new List<PFPlane>
            {
                new PFPlane(){ W = xmin, X =  -1, },
                new PFPlane(){ W =-xmax, X =   1, },
                new PFPlane(){ W = ymin, Y =  -1, },
                new PFPlane(){ W =-ymax, Y =   1, },
                new PFPlane(){ W = zmin, Z =  -1, },
                new PFPlane(){ W =-zmax, Z =   1, },
            };
        }
    }    
}
