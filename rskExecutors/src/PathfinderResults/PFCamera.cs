/*
 * Holds camera settings that Newtonsoft.Json maps to short JSON keys, with Location, LookAt, Up
 * and ScreenLocation held as lists of doubles.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace rsk.Executors.PathfinderResults
{
    public class PFCamera
    {
        [JsonProperty("loc")]
        public IList<double> Location { get; set; }

        [JsonProperty("ref")]
        public IList<double> LookAt { get; set; }

        [JsonProperty("up")]
        public IList<double> Up { get; set; }

        [JsonProperty("fov")]
        public double Fov { get; set; }

        /// <summary>
        /// When a key is absent during deserialization, the property keeps its initializer, so Far
        /// and Near stay NaN and Zoom stays 1.0.
        /// </summary>
        [JsonProperty("far")]
        public double Far { get; set; } = double.NaN;

        [JsonProperty("zoom")]
        public double Zoom { get; set; } = 1.0;

        [JsonProperty("near")]
        public double Near { get; set; } = double.NaN;

        [JsonProperty("zoomloc")]
        public IList<double> ScreenLocation { get; set; } = new List<double>
        {
            0.0,
            0.0
        };
    }
}
