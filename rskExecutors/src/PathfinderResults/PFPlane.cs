/*
 * Holds four plane values that Newtonsoft.Json maps to the keys w, x, y and z; a missing key
 * leaves its value at 0.
 */
using Newtonsoft.Json;

namespace rsk.Executors.PathfinderResults
{
    public class PFPlane
    {
        [JsonProperty("w")]
        public double W { get; set; }

        [JsonProperty("x")]
        public double X { get; set; }

        [JsonProperty("y")]
        public double Y { get; set; }

        [JsonProperty("z")]
        public double Z { get; set; }
    }
}
