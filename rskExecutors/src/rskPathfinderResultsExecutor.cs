/*
 * Renders Pathfinder result screenshots for either one floor screenshot object or every floor
 * screenshot in a scenario. First it deletes the old PNG files from the scenario's screenshot
 * folder. Then, for each floor, it writes a one-view camera description as JSON next to the
 * scenario's .pfrv file and runs the configured results executable to produce images. `execute`
 * fills `_pathFinderImages` before any rendering and resets it to null at the end.
 * `ImportPathfinderImage` needs both the scenario's `PfFileName` and its .pfrv sibling to exist.
 * Each started process is waited for before the next step runs, so rendering is strictly
 * sequential.
 */
using telrara.Info;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using telrara.Objects;
using telrara.Utils;
using telrara.Buses;
using telrara.Executors;
using PathFinderToDXF;
using telrara.Controls;
using telrara.Common;
using rsk.Executors.PathfinderResults;

using Newtonsoft.Json;

using rsk.Objects;
using rsk.Helpers;

using autocad = AutoCad;

namespace rsk.Executors
{
    /// <summary>
    /// Registered for the ImportPathfinderResults operation in `initialize`; all work happens
    /// inside one synchronous `execute` call.
    /// </summary>
    public class rskPathfinderResultsExecutor : CExecutor
    {
        /// <summary>
        /// Wraps the arrays in a `PFView` with one `PFCamera`; each array is copied into a new
        /// `List&lt;double&gt;`, so the view keeps its own values. `fov` is stored as given, and
        /// the only caller passes radians.
        /// </summary>
        private static PFView CreateView(string name,
            double[] location,
            double[] lookAt,
            double[] up,
            double fov)
        {
            var view = new PFView
            {
                Name = name,
                Camera = new PFCamera
                {
                    Location = new List<double>(location),
                    LookAt = new List<double>(lookAt),
                    Up = new List<double>(up),
                    Fov = fov
                }
            };

            return view;
        }

        /// <summary>
        /// `base.initialize` runs first, then the operation code is added so that
        /// ImportPathfinderResults queries reach this executor.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            addOperationCode(OperationCode.ImportPathfinderResults);
        }

        public override bool isCreatable()
        {
            return (true);
        }

        /// <summary>
        /// Cache for one `execute` call: `GetPathFinderImages` loads it only while it is null, and
        /// `execute` sets it back to null at the end so the next call loads it again.
        /// </summary>
        private PathFinderImages _pathFinderImages;

        /// <summary>
        /// With no floor name, every *.png in the scenario's screenshot folder is deleted; with a
        /// floor name, only files whose name contains the converted floor name are deleted. Nothing
        /// happens if the object has no enclosing scenario, its PF file is missing or the folder is
        /// absent. An exception ends the loop, leaves the remaining files in place and is
        /// swallowed.
        /// </summary>
        private void DeleteOldFiles(IObject obj, string floorName = null)
        {
            IScenario scenario = obj.getObjectCast<IScenario>();
            if (scenario != null && File.Exists(scenario.PfFileName))
            {
                string screenshotFolderPath = Path.Combine(Path.GetDirectoryName(scenario.PfFileName),
                    PFUtils.GetScreenshotFolder(scenario));

                if (!Directory.Exists(screenshotFolderPath))
                    return;

                try
                {
                    string[] screenshotFiles = Directory.GetFiles(screenshotFolderPath, "*.png");

                    // The match is a substring test on the converted name, so a floor converted to
                    // "Floor1" also selects files of a floor converted to "Floor10".
                    string acceptableFloorName = null;
                    if (!String.IsNullOrEmpty(floorName))
                        acceptableFloorName = autocad.Utils.MakeAcceptableName(floorName);

                    foreach (string file in screenshotFiles)
                    {
                        if (String.IsNullOrEmpty(acceptableFloorName) ||
                            Path.GetFileName(file).Contains(acceptableFloorName))
                            File.Delete(file);
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// A floor screenshot object removes only its own old files and renders only itself. A
        /// scenario removes all old screenshots and then renders its floor screenshots, but only
        /// when the .pfrv file exists; otherwise a missing-file message is logged. Any other object
        /// type does nothing beyond the cache load and closing the progress window.
        /// </summary>
        public override void execute(IQuery query)
        {
            IObject obj = query.getParameter<IObject>("Object", null);
            // Loaded before the type check, so the scenario's images are read even when nothing
            // ends up being rendered.
            _pathFinderImages = GetPathFinderImages(obj);

            IPFFloorScreenshot screenshot = obj as IPFFloorScreenshot;
            if (screenshot != null)
            {
                DeleteOldFiles(obj, screenshot.getName());
                ImportPathfinderImage(screenshot);
            }
            else
            {
                IScenario scenario = obj as IScenario;
                if (scenario != null)
                {
                    DeleteOldFiles(obj);

                    if (File.Exists(scenario.PfFileName))
                    {
                        // The raw visualization path is `PfFileName` with its extension changed to
                        // pfrv, in the same folder; `ImportPathfinderImage` derives the same path
                        // on its own.
                        string scenarioRawVisualizationPath = Path.ChangeExtension(scenario.PfFileName, "pfrv");
                        if (File.Exists(scenarioRawVisualizationPath))
                        {
                            // Collects the scenario's floor screenshot children into one list;
                            // each one is rendered in turn, and `ImportPathfinderImage` checks the
                            // scenario files again for every floor.
                            List<IPFFloorScreenshot> screenshots = new List<IPFFloorScreenshot>();
                            scenario.getAllChildsCast(screenshots);

                            for (int i = 0; i < screenshots.Count; ++i)
                            {
                                ImportPathfinderImage(screenshots[i]);
                            }
                        }
                        else
                        {
                            // The long-path prefix is stripped only from the logged text, so the
                            // message shows an ordinary path.
                            MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE,
                                                   "Файл " + scenarioRawVisualizationPath.Replace(LongPathHelper.LongPathPrefix, "") + " не найден! Создание изображений невозможно. Сохраните файл визуализации результатов .pfrv в программе просмотра результатов и повторите импорт." + Environment.NewLine);
                        }
                    }
                }
            }

            _pathFinderImages = null;

            // Sent on every path through `execute`, including when nothing was rendered, so the
            // progress window is always closed.
            MessageBus.sendMessage((int)OperationCode.ProgressClose, null);
        }

        /// <summary>
        /// Returns the cached value if there is one. Otherwise it loads the images from the
        /// enclosing scenario under a progress bar that is disposed right after. If no scenario is
        /// found, it returns null and the cache stays empty.
        /// </summary>
        private PathFinderImages GetPathFinderImages(IObject obj)
        {
            if (_pathFinderImages == null)
            {
                IScenario scenario = obj.getObjectCast<IScenario>();
                if (scenario != null)
                {
                    using (ProgressBarHelper pbh = new ProgressBarHelper(1, 0.0, 100.0, null))
                    {
                        _pathFinderImages = scenario.GetPathFinderImages(pbh);
                    }
                }
            }

            return _pathFinderImages;
        }

        /// <summary>
        /// Returns silently if the screenshot has no scenario or the PF file is missing, and logs a
        /// message if the .pfrv file is missing. Otherwise it writes the views JSON and launches
        /// either one process per given time point or a single process covering the whole time
        /// range.
        /// </summary>
        private void ImportPathfinderImage(IPFFloorScreenshot screenshot)
        {
            IScenario scenario = screenshot.getObjectCast<IScenario>();
            if (scenario == null)
                return;

            if (!File.Exists(scenario.PfFileName))
                return;

            // The path goes through `LongPathHelper`; the check, the JSON location and the process
            // all use this converted path.
            string visRawFilePath = LongPathHelper.GetCompatibleLongOrShortPath(Path.ChangeExtension(scenario.PfFileName, "pfrv"));

            if (!File.Exists(visRawFilePath))
            {
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE,
                                     "Файл " + visRawFilePath.Replace(LongPathHelper.LongPathPrefix, "") + " не найден! Создание изображений невозможно. Сохраните файл визуализации результатов .pfrv в программе просмотра результатов и повторите импорт." + Environment.NewLine);
                return;
            }

            // The executable path comes from configuration under "PathfinderResultsEXE_Path", with
            // the `PFUtils` default used when the setting is absent.
            string pfresEXEPath = ConfigBus.getParameter<string>("PathfinderResultsEXE_Path",
                                                                 PFUtils.DefaultPathfinderResultsEXE_Path);

            // The camera looks straight down, so it must be high enough for the larger horizontal
            // side of the cut box to fit in the field of view. Example: a 40 x 20 box with Fov 60
            // gives maxDimXY 40 and a height of 40*1.1/(2*tan 30°) ≈ 38.1 above CutBoxMaxZ; the
            // 1.1 leaves a 10% margin.
            double maxDimXY = Math.Max((screenshot.CutBoxMaxX - screenshot.CutBoxMinX),
                                       (screenshot.CutBoxMaxY - screenshot.CutBoxMinY));
            // Degrees to radians: a `Fov` of 60 gives π/3 ≈ 1.047, which is also the value stored
            // in the camera.
            double fovRadians = screenshot.Fov / 180 * Math.PI;
            // The camera Location below sits 0.01 above zLookAt and the LookAt point 0.01 below
            // it, so the view points straight down −Z with +Y as screen up. If zLookAt is negative
            // the two swap, and at exactly 0 `Math.Sign` gives 0 and both points coincide.
            double zLookAt = screenshot.CutBoxMaxZ + maxDimXY * 1.1 / (2 * Math.Tan(fovRadians / 2));

            //создаем список видов для генерации изображений
            //x - в окно экрана
            //y - вверх окна экрана
            //z - от монитора
            var views =
                new List<PFView>
                {
                    CreateView("GeneratedView",
                               new[] { screenshot.CenterX, screenshot.CenterY, zLookAt + Math.Sign(zLookAt) * 0.01 },
                               new [] { screenshot.CenterX, screenshot.CenterY, zLookAt - Math.Sign(zLookAt) * 0.01 },
                               new [] { 0.0, 1.0, 0.0 },
                               fovRadians)
                };
            // The cut box matches the screenshot's box but starts 0.001 below `CutBoxMinZ`, so
            // content lying exactly at `CutBoxMinZ` is inside the box.
            views[0].SetCutBox(screenshot.CutBoxMinX, screenshot.CutBoxMaxX,
                screenshot.CutBoxMinY, screenshot.CutBoxMaxY,
                screenshot.CutBoxMinZ - 0.001, screenshot.CutBoxMaxZ);

            // Example: "dir\model.pfrv" gives "dir\model_views.json". Every floor overwrites this
            // same file, which works only because each process is waited for before the next floor
            // writes it.
            string jsonPath = Path.Combine(Path.GetDirectoryName(visRawFilePath),
                Path.GetFileNameWithoutExtension(visRawFilePath) + "_views.json");
            string json = JsonConvert.SerializeObject(views, Formatting.None);

            File.WriteAllText(jsonPath, json);

            // Default step: if neither a period nor more than two time steps are set, one step
            // spans the whole range up to `MaxTime`.
            double timeStep = screenshot.MaxTime;

            // Given-times mode: one process is started per listed time point, each taking a single
            // screenshot at `TimeBegin` = that time; an empty list renders nothing.
            if (screenshot.isUseGivenTime())
            {
                //задано US.140668.20 "время анимации, через которое экспортировать png файл"
                foreach (double timePoint in screenshot.AtGivenTime)
                {
                    var processCreator = new PFProcessCreator()
                    {
                        PathfinderResultsEXE_Path = pfresEXEPath,
                        PFRV_Path = visRawFilePath,
                        Scenario = scenario,
                        FloorName = screenshot.getName(),
                        TimeBegin = timePoint,
                        Width = ConfigBus.getParameter<int>("PathfinderScreenshotWidth", 640),
                        Height = ConfigBus.getParameter<int>("PathfinderScreenshotHeight", 480)
                    };

                    // If no process is created, that time point is skipped. `WaitForExit` blocks
                    // until the renderer finishes, so time points run one after another.
                    Process proc = processCreator.CreateProcessSingleScreenshots(views);
                    if (proc != null)
                    {
                        proc.Start();
                        proc.WaitForExit();
                    }
                }
            }
            else
            {
                if (screenshot.isUsePeriod())
                {
                    // The export period is truncated to a whole number: 12.7 becomes a step of 12.
                    timeStep = (int)screenshot.ExportPeriod;
                }
                else
                {
                    int timeStepCount = screenshot.TimeStepCount;

                    if (timeStepCount > 2)
                    {
                        double timePointBegin = 0;
                        // Example: `MaxTime` 600 with 5 steps gives 600/4 = 150. `MaxTime` 100
                        // with 4 steps gives 33.3, rounded to 33. Counts of 2 or less keep the
                        // step at `MaxTime`.
                        timeStep = (int)Math.Round((screenshot.MaxTime - timePointBegin) / (timeStepCount - 1));
                    }
                }


                // One process covers the range 0 to `MaxTime` using the chosen step and the
                // configured image size (640 × 480 unless set).
                var processCreator = new PFProcessCreator()
                {
                    PathfinderResultsEXE_Path = pfresEXEPath,
                    PFRV_Path = visRawFilePath,
                    Scenario = scenario,
                    FloorName = screenshot.getName(),
                    TimeBegin = 0,
                    TimeEnd = screenshot.MaxTime,
                    TimeStep = timeStep,
                    Width = ConfigBus.getParameter<int>("PathfinderScreenshotWidth", 640),
                    Height = ConfigBus.getParameter<int>("PathfinderScreenshotHeight", 480)
                };

                Process proc = processCreator.CreateProcessMultipleScreenshots(views);
                if (proc != null)
                {
                    proc.Start();
                    proc.WaitForExit();
                }
            }
        }
    }
}
