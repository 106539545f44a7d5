/*
 * Builds, but does not start, a hidden process that runs the executable at
 * PathfinderResultsEXE_Path to take screenshots of the results file at PFRV_Path. The two public
 * methods differ only in the argument string they compose: one asks for a single screenshot at
 * TimeBegin, the other for a series from TimeBegin to TimeEnd every TimeStep. Both join the view
 * names into one comma-separated argument and build the output name from PFUtils for Scenario and
 * FloorName. The caller gets null when either file is missing and otherwise must start the
 * returned process itself.
 */
using rsk.Helpers;
using rsk.Objects;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace rsk.Executors.PathfinderResults
{
    public class PFProcessCreator
    {
        public int Width { get; set; } = 1920;
        public int Height { get; set; } = 1080;

        public double TimeBegin { get; set; } = 0;
        public double TimeEnd { get; set; } = 1000.0;
        public double TimeStep { get; set; } = 5;

        public string PathfinderResultsEXE_Path { get; set; }
        public string PFRV_Path { get; set; }
        public string FloorName { get; set; } = string.Empty;

        public IScenario Scenario { get; set; }

        public PFProcessCreator()
        {
            Initialize();
        }

        private void Initialize()
        {
        }

        /// <summary>
        /// Joins view names with commas and no trailing comma, e.g. views A, B, C give "A,B,C"; an
        /// empty list gives an empty string.
        /// </summary>
        private string GetEntrance(List<PFView> views)
        {
            string entrance = string.Empty;

            foreach (PFView view in views)
                entrance += view.Name + (view == views[views.Count - 1] ? string.Empty : ",");

            return entrance;
        }

        private string GetFileNameWithoutExtension()
        {
            return Path.Combine(PFUtils.GetScreenshotFolder(Scenario), PFUtils.GetScreenshotFileName(Scenario, FloorName));
        }

        public Process CreateProcessSingleScreenshots(List<PFView> views)
        {
            string entrance = GetEntrance(views);
            // TimeBegin is appended with at most two decimals, e.g. 12.5 gives "<name>12.5.png".
            // This formatting follows the current culture, unlike the arguments passed through I.
            string ssname = GetFileNameWithoutExtension() + $"{TimeBegin:0.##}.png";

            string pargs = $"-screenshot -ssname \"{ssname}\" -sswidth {Width} -ssheight {Height} -ssview \"{entrance}\" -sstime {I(TimeBegin)} \"{PFRV_Path}\"";

            return CreateProcessScreenshots(pargs);
        }
        public Process CreateProcessMultipleScreenshots(List<PFView> views)
        {
            string entrance = GetEntrance(views);
            // Only ".png" is appended here; the time range goes to the executable as separate
            // arguments.
            string ssname = GetFileNameWithoutExtension() + ".png";

            string pargs = $"-screenshot -ssname \"{ssname}\" -sswidth {Width} -ssheight {Height} -ssviews \"{entrance}\" -sstbegin {I(TimeBegin)} -sstend {I(TimeEnd)} -ssdt {I(TimeStep)} \"{PFRV_Path}\"";

            return CreateProcessScreenshots(pargs);
        }

        /// <summary>
        /// Returns null rather than throwing when either path is missing, so callers must check
        /// before starting.
        /// </summary>
        private Process CreateProcessScreenshots(string arguments)
        {
            if (!File.Exists(PathfinderResultsEXE_Path))
                return null;

            if (!File.Exists(PFRV_Path))
                return null;

            // UseShellExecute is false so that CreateNoWindow takes effect, and
            // EnableRaisingEvents lets callers handle Exited.
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = PathfinderResultsEXE_Path,
                    Arguments = arguments,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = true
            };

            return process;
        }
 
        /// <summary>
        /// Invariant culture keeps '.' as the decimal separator on the command line, e.g. 2.5 stays
        /// "2.5" and never becomes "2,5".
        /// </summary>
        private string I(double val)
        {
            return val.ToString(CultureInfo.InvariantCulture);
        }
    }   
}
