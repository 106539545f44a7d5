/*
 * Adds report image objects to a scenario for the ReportImage operation. `addImageToReport`
 * resolves the target object and finds the scenario's report image manager. It then branches on 2D
 * FDS surfaces, 3D FDS surfaces or Pathfinder floor screenshots, and takes the explicit
 * "ImagePaths" list, all PNGs found on disk for each surface or floor when
 * "IsAddAllFilesForCurrent" is set, or both. Each image and each group is created through
 * CREATE_OBJECT queries on `MessageBus`. Images are filled in with change notifications off, named
 * from the frame time or position parsed from the file name, and moved under a group tied to the
 * linked object. For 2D surfaces, paths already used as `SourcePath` by existing report images are
 * filtered out.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Common;
using telrara.Controls;
using telrara.Executors;
using telrara.Objects;
using rsk.Helpers;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace rsk.Executors
{
    /// <summary>
    /// Registered for the ReportImage operation; `execute` passes only that code on to
    /// `addImageToReport`.
    /// </summary>
    public class rskReportImageExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            addOperationCode(OperationCode.ReportImage);
        }

        public override bool isCreatable()
        {
            return (true);
        }

        /// <summary>
        /// A null query, or any operation code other than ReportImage, returns without doing
        /// anything.
        /// </summary>
        public override void execute(IQuery query)
        {
            if (query == null)
            {
                return;
            }
            switch (query.OperationCode)
            {
                case OperationCode.ReportImage:
                    {
                        addImageToReport(query);
                        break;
                    }
            }
        }

        private void addImageToReport(IQuery query)
        {
            // Without an "Object" parameter, the model cursor's object is used. A scenario is
            // replaced by its `IRiskField` child, and if it has none the method returns.
            var obj = query.getParameter<IObject>("Object", _model.Cursor.Object);
            if (obj is IScenario)
            {
                obj = obj.getChildCast<IRiskField>();
            }
            if (obj == null) return;

            var scenario = obj.getObjectCast<IScenario>();
            if (scenario == null) return;
            IReportImageManager reportImagesManager = scenario.getChildCast<IReportImageManager>();
            if (reportImagesManager == null) return;

            // Both options can be set at once: the explicit paths are added first, then every file
            // found on disk.
            var addAllForOne = query.getParameter<bool>("IsAddAllFilesForCurrent", false);
            var addCurrent = query.getParameter<List<string>>("ImagePaths", null);

            if (obj is IFDSSurface || obj is IFDSSurfaceGroup || obj is IFDSSurfaceManager)
            {
                // Existing surface images are gathered once, before anything is added in this
                // call, and serve as the filter for both steps below.
                var surfaceImages = new List<IReportSurfaceImage>();
                reportImagesManager.getAllChildsCast(surfaceImages);

                if (addCurrent != null)
                {
                    // Example: paths [a, b, c] with an existing surface image whose `SourcePath`
                    // is b leave [a, c].
                    addCurrent = GetFilteredSurfaces(obj as IFDSSurface, surfaceImages, addCurrent.ToArray());
                    addImagesFromPathsToReport(reportImagesManager, "rskReportSurfaceImage", addCurrent, obj);
                }
                if (addAllForOne)
                {
                    var surfaces = new List<IFDSSurface>();
                    // A single surface is handled alone; a group or manager expands to all its
                    // surface descendants. The path list is cleared per surface so each surface
                    // gets only its own files.
                    var temp = obj as IFDSSurface;
                    if (temp != null) surfaces.Add(temp);
                    else obj.getAllChildsCast(surfaces);

                    addCurrent = new List<string>();
                    foreach (var surface in surfaces)
                    {
                        addCurrent.Clear();
                        getAllFilesForSurface(surface, surfaceImages, addCurrent);
                        addImagesFromPathsToReport(reportImagesManager, "rskReportSurfaceImage", addCurrent, surface);
                    }
                }
            }
            else if (obj is IFDS3DSurface || obj is IFDS3DSurfaceManager)
            {
                // If no 3D image manager is found, one is created under the report image manager;
                // if that creation returns null, nothing is added for 3D surfaces.
                var surfaceImagesManager = scenario.getChildCast<IReportImage3DSurfaceManager>();
                if (surfaceImagesManager == null)
                {
                    var query2 = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskReportImage3DSurfaceManager");
                    query2.setParameter("Parent", reportImagesManager);
                    MessageBus.sendQuery(query2);
                    surfaceImagesManager = query2.getParameter<IReportImage3DSurfaceManager>("Object");
                }
                if (surfaceImagesManager != null)
                {
                    if (addCurrent != null)
                    {
                        // Unlike the 2D branch, explicit 3D paths are not filtered against images
                        // already in the report.
                        addImagesFromPathsToReport(surfaceImagesManager, "rskReportSurfaceImage", addCurrent, obj);
                    }
                    if (addAllForOne)
                    {
                        var surfaces = new List<IFDS3DSurface>();
                        var temp = obj as IFDS3DSurface;
                        if (temp != null) surfaces.Add(temp);
                        else obj.getAllChildsCast(surfaces);

                        addCurrent = new List<string>();
                        foreach (var surface in surfaces)
                        {
                            addCurrent.Clear();
                            getAllFilesForSurface(surface, addCurrent);
                            addImagesFromPathsToReport(surfaceImagesManager, "rskReportSurfaceImage", addCurrent, surface);
                        }
                    }
                }
            }
            else if (obj is IPFFloorScreenshot || obj is IPFFloorScreenshotManager)
            {
                if (addCurrent != null)
                {
                    // Screenshots are added straight under the report image manager; grouping
                    // happens inside the helper.
                    addPathfinderScreenshotsFromPathsToReport(reportImagesManager, "rskReportPathfinderScreenshot", addCurrent, obj);
                }
                if (addAllForOne)
                {
                    var screenshots = new List<IPFFloorScreenshot>();
                    var temp = obj as IPFFloorScreenshot;
                    if (temp != null) screenshots.Add(temp);
                    else obj.getAllChildsCast(screenshots);

                    addCurrent = new List<string>();
                    foreach (var screenshot in screenshots)
                    {
                        addCurrent.Clear();
                        // Each floor contributes only the files whose full path contains that
                        // floor's screenshot file name.
                        getAllFilesForFloorScreenshot(screenshot, addCurrent);
                        addPathfinderScreenshotsFromPathsToReport(reportImagesManager, "rskReportPathfinderScreenshot", addCurrent, screenshot);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy of `surfaceFiles` without every path that exactly equals the `SourcePath`
        /// of an existing image. `List.Remove` drops one occurrence per matching image, so a path
        /// listed twice survives once if only one image uses it.
        /// </summary>
        private List<string> GetFilteredSurfaces(IFDSSurface surface, List<IReportSurfaceImage> surfaceImageFilter, string[] surfaceFiles)
        {
            var result = new List<string>(surfaceFiles);
            foreach (var surfaceImage in surfaceImageFilter)
            {
                if (Array.Exists(surfaceFiles, x => x == surfaceImage.SourcePath))
                {
                    result.Remove(surfaceImage.SourcePath);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates one screenshot object per path. If a creation returns null, the method returns,
        /// so the remaining paths are not added. Each object gets its source, linked object and
        /// frame time, is named by that time and is moved under the per-floor screenshot group.
        /// </summary>
        private void addPathfinderScreenshotsFromPathsToReport(IReportImageManager manager,
            string className, List<string> imagePaths, IObject currentObject)
        {
            foreach (var imagePath in imagePaths)
            {
                #region addFromPath
                var query = new CQuery((int)QueryCode.CREATE_OBJECT,
                    "ClassName", className);
                query.setParameter("Parent", manager);
                MessageBus.sendQuery(query);
                var img = query.getParameter<IReportPathfinderScreenshot>("Object");
                if (img == null)
                {
                    return;
                }

                img.IsChangeNotificationEnabled = false;
                img.SourcePath = imagePath;
                img.LinkedObject = currentObject;
                img.FrameTime = extractPathfinderScreenshotTimeFromName(imagePath);

                // The group is found by name, not by linked object, so floors with equal names
                // share one group; a missing group is created with this name and linked object.
                var gr = manager.getChildCast<IReportPathfinderScreenshotManager>(
                    x => x.getName() == currentObject.getName());
                if (gr == null)
                {
                    var query2 = new CQuery((int)QueryCode.CREATE_OBJECT,
                        "ClassName", "rskReportPathfinderScreenshotManager");
                    query2.setParameter("Parent", manager);
                    MessageBus.sendQuery(query2);
                    gr = query2.getParameter<IReportPathfinderScreenshotManager>("Object");
                    gr.IsChangeNotificationEnabled = false;
                    gr.LinkedObject = currentObject;
                    gr.setName(currentObject.getName());
                    gr.IsChangeNotificationEnabled = true;
                }

                var name = "";
                // In minutes mode the seconds are divided by 60 and shown with up to two decimals:
                // 90 gives "1.5" and 125 gives "2.08"; otherwise the raw seconds go into the
                // localized format.
                if (ConfigBus.getParameter<bool>("IsTimeInMinutes"))
                {
                    name = string.Format(LocalizerBus.getL("ReportImageNameFormatMinutes"),
                        (img.FrameTime / 60.0).ToString("0.##"));
                }
                else
                {
                    name = string.Format(LocalizerBus.getL("ReportImageNameFormat"), img.FrameTime);
                }

                img.setName(name);
                img.setParent(gr);

                // Notifications are turned back on only after the name and parent are set, so the
                // fully built object is announced once.
                img.IsChangeNotificationEnabled = true;

                #endregion
            }
        }

        /// <summary>
        /// Only `IReportSurfaceImage` instances get a linked object, time, name and group; any
        /// other `IReportImage` keeps just its `SourcePath` under the manager. A null creation
        /// result ends the whole loop.
        /// </summary>
        private void addImagesFromPathsToReport(IReportImageManager manager,
            string className, List<string> imagePaths, IObject currentObject)
        {
            foreach (var imagePath in imagePaths)
            {
                #region addFromPath
                var query = new CQuery((int)QueryCode.CREATE_OBJECT,
                    "ClassName", className);
                query.setParameter("Parent", manager);
                MessageBus.sendQuery(query);
                var img = query.getParameter<IReportImage>("Object");
                if (img == null)
                {
                    return;
                }

                img.IsChangeNotificationEnabled = false;
                img.SourcePath = imagePath;

                if (img is IReportSurfaceImage)
                {
                    var imgs = img as IReportSurfaceImage;
                    imgs.LinkedObject = currentObject;
                    imgs.FrameTime = extractTimeFromName(imagePath);

                    // Groups are matched by `LinkedObject` reference, so each surface has one
                    // group, created and named after the surface when missing.
                    var gr = manager.getChildCast<IReportSurfaceImageGroup>(
                        grs => grs.LinkedObject == currentObject);
                    if (gr == null)
                    {
                        var query2 = new CQuery((int)QueryCode.CREATE_OBJECT,
                            "ClassName", "rskReportSurfaceImageGroup");
                        query2.setParameter("Parent", manager);
                        MessageBus.sendQuery(query2);
                        gr = query2.getParameter<IReportSurfaceImageGroup>("Object");
                        gr.IsChangeNotificationEnabled = false;
                        gr.LinkedObject = currentObject;
                        gr.setName(currentObject.getName());
                        gr.IsChangeNotificationEnabled = true;
                    }

                    var name = "";
                    // A scenario gives "<risk field>_<position>", and the name stays empty if
                    // there is no risk field. Field objects give "<name> <position>", where the
                    // position comes from the file name: "x_2.5_10" gives "2.50". Every other
                    // object is named by frame time.
                    if (currentObject is IScenario)
                    {
                        var riskField = currentObject.getChildCast<IRiskField>();
                        if (riskField != null)
                            name = riskField.getName() + "_" + extractPositionFromName(imagePath).ToString("0.00");
                    }
                    else if (currentObject is IRiskField
                        || currentObject is IPossibilityField
                        || currentObject is IPeopleDestinationField)
                    {
                        name = currentObject.getName() + " " + extractPositionFromName(imagePath).ToString("0.00");
                    }
                    else
                    {
                        if (ConfigBus.getParameter<bool>("IsTimeInMinutes"))
                        {
                            name = string.Format(LocalizerBus.getL("ReportImageNameFormatMinutes"),
                                (imgs.FrameTime / 60.0).ToString("0.##"));
                        }
                        else
                        {
                            name = string.Format(LocalizerBus.getL("ReportImageNameFormat"), imgs.FrameTime);
                        }
                        // Only 3D-surface images are made unique within their group; the image is
                        // not yet in the group, so it cannot clash with itself.
                        if (imgs.LinkedObject is IFDS3DSurface)
                        {
                            name = getUniqueName(gr.getChildsCast<IReportSurfaceImage>(), currentObject,
                                name, "_{0:00}", false);
                        }
                    }

                    imgs.setName(name);

                    imgs.setParent(gr);
                }
                img.IsChangeNotificationEnabled = true;
                #endregion
            }
        }

        /// <summary>
        /// Same steps as the overload above, but group lookup and creation happen under the 3D
        /// surface image manager.
        /// </summary>
        private void addImagesFromPathsToReport(IReportImage3DSurfaceManager manager,
            string className, List<string> imagePaths, IObject currentObject)
        {
            foreach (var imagePath in imagePaths)
            {
                #region addFromPath
                var query = new CQuery((int)QueryCode.CREATE_OBJECT,
                    "ClassName", className);
                query.setParameter("Parent", manager);
                MessageBus.sendQuery(query);
                var img = query.getParameter<IReportImage>("Object");
                if (img == null)
                {
                    return;
                }

                img.IsChangeNotificationEnabled = false;
                img.SourcePath = imagePath;

                if (img is IReportSurfaceImage)
                {
                    var imgs = img as IReportSurfaceImage;
                    imgs.LinkedObject = currentObject;
                    imgs.FrameTime = extractTimeFromName(imagePath);

                    var gr = manager.getChildCast<IReportSurfaceImageGroup>(
                        grs => grs.LinkedObject == currentObject);
                    if (gr == null)
                    {
                        var query2 = new CQuery((int)QueryCode.CREATE_OBJECT,
                            "ClassName", "rskReportSurfaceImageGroup");
                        query2.setParameter("Parent", manager);
                        MessageBus.sendQuery(query2);
                        gr = query2.getParameter<IReportSurfaceImageGroup>("Object");
                        gr.IsChangeNotificationEnabled = false;
                        gr.LinkedObject = currentObject;
                        gr.setName(currentObject.getName());
                        gr.IsChangeNotificationEnabled = true;
                    }

                    var name = "";
                    if (currentObject is IScenario)
                    {
                        var riskField = currentObject.getChildCast<IRiskField>();
                        if (riskField != null)
                            name = riskField.getName() + "_" + extractPositionFromName(imagePath).ToString("0.00");
                    }
                    else if (currentObject is IRiskField
                        || currentObject is IPossibilityField
                        || currentObject is IPeopleDestinationField)
                    {
                        name = currentObject.getName() + " " + extractPositionFromName(imagePath).ToString("0.00");
                    }
                    else
                    {
                        if (ConfigBus.getParameter<bool>("IsTimeInMinutes"))
                        {
                            name = string.Format(LocalizerBus.getL("ReportImageNameFormatMinutes"),
                                (imgs.FrameTime / 60.0).ToString("0.##"));
                        }
                        else
                        {
                            name = string.Format(LocalizerBus.getL("ReportImageNameFormat"), imgs.FrameTime);
                        }
                        if (imgs.LinkedObject is IFDS3DSurface)
                        {
                            name = getUniqueName(gr.getChildsCast<IReportSurfaceImage>(), currentObject,
                                name, "_{0:00}", false);
                        }
                    }

                    imgs.setName(name);

                    imgs.setParent(gr);
                }
                img.IsChangeNotificationEnabled = true;
                #endregion
            }
        }

        /// <summary>
        /// With a non-empty name and no indexing, the name is kept unless taken; a clash tries
        /// "_02", "_03" and so on until a free one is found. An empty name falls back to the
        /// object's default name starting at "_01", and returns "" if that is also empty.
        /// Comparison is exact string equality; the list is only read.
        /// </summary>
        public string getUniqueName(List<IReportSurfaceImage> objs,
            IObject obj, string name = "",
            string nameIndexFormat = "_{0:00}", bool is_name_indexed = false)
        {
            string new_name;
            int index = 1;
            string defaultName = obj.getDefaultName();
            if (string.IsNullOrWhiteSpace(name))
            {
                if (string.IsNullOrWhiteSpace(defaultName)) return string.Empty;
                else
                {
                    name = defaultName;
                    new_name = name + string.Format(nameIndexFormat, index);
                }
            }
            else if (is_name_indexed)
            {
                new_name = name + string.Format(nameIndexFormat, index);
            }
            else
            {
                new_name = name;
            }

            IObject tempObj;
            do
            {
                tempObj = objs.Find(o => o.getName() == new_name);
                if (tempObj != null)
                {
                    index++;
                    new_name = name + string.Format(nameIndexFormat, index);
                }
            }
            while (tempObj != null);
            return new_name;
        }

        /// <summary>
        /// Looks in "&lt;FDS file folder&gt;\&lt;RenderDirectory&gt;" and falls back to the
        /// old-style directory if that is missing, without checking the fallback. A missing folder
        /// throws inside the try and simply yields no files; results are filtered against the
        /// existing surface images.
        /// </summary>
        private void getAllFilesForSurface(IFDSSurface surface, List<IReportSurfaceImage> surfaceImageFilter, List<string> files)
        {
            if (surface == null) return;
            if (files == null) return;
            var scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return;
            string path = scenario.FdsFileName;
            if (string.IsNullOrWhiteSpace(path)) return;
            string directory = Path.GetDirectoryName(path) + "\\" + surface.RenderDirectory;
            if (!Directory.Exists(directory))
            {
                directory = Path.GetDirectoryName(path) + "\\" + surface.RenderDirectoryOldStyle;
            }
            try
            {
                var temp = Directory.GetFiles(directory, "*.png");
                files.AddRange(GetFilteredSurfaces(surface, surfaceImageFilter, temp));
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Takes every PNG in the folder named by the surface's file suffix beside the FDS file,
        /// with no filtering; a missing folder yields nothing.
        /// </summary>
        private void getAllFilesForSurface(IFDS3DSurface surface, List<string> files)
        {
            if (surface == null) return;
            if (files == null) return;
            var scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return;
            string path = scenario.FdsFileName;
            if (string.IsNullOrWhiteSpace(path)) return;
            string directory = Path.GetDirectoryName(path) + "\\" + surface.getFileSuffix();
            try
            {
                var temp = Directory.GetFiles(directory, "*.png");
                files.AddRange(temp);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Uses the same screenshot folder as the Pathfinder results executor's deletion step and
        /// keeps PNGs whose full path contains this floor's screenshot file name; errors while
        /// listing are swallowed.
        /// </summary>
        private void getAllFilesForFloorScreenshot(IPFFloorScreenshot floorScreenshot, List<string> files)
        {
            if (floorScreenshot == null) return;
            if (files == null) return;
            var scenario = floorScreenshot.getObjectCast<IScenario>();
            if (scenario == null) return;
            string path = scenario.PfFileName;
            if (string.IsNullOrWhiteSpace(path)) return;

            string directory = Path.Combine(Path.GetDirectoryName(path), PFUtils.GetScreenshotFolder(scenario));
            if (Directory.Exists(directory))
            {
                try
                {
                    string filter = PFUtils.GetScreenshotFileName(scenario, floorScreenshot.getName());
                    foreach (string file in Directory.GetFiles(directory, "*.png"))
                    {
                        if (file.Contains(filter))
                            files.Add(file);
                    }
                }
                catch (Exception)
                { }
            }
        }

        private static int CompareByFrameTime(IObject x, IObject y)
        {
            var x_ = x as IReportSurfaceImage;
            var y_ = y as IReportSurfaceImage;

            if (x_ == y_)
            {
                return 0;
            }
            else if (x_ == null)
            {
                return 1;
            }
            else if (y_ == null)
            {
                return -1;
            }

            return x_.FrameTime.CompareTo(y_.FrameTime);
        }

        /// <summary>
        /// Parses the text after the last underscore as an integer: "slice_0045.png" gives 45,
        /// "120.png" gives 120, and a non-numeric tail gives 0 because a failed `TryParse` sets the
        /// result to 0.
        /// </summary>
        private int extractTimeFromName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return 0;
            }

            int timeInt = 0;
            int.TryParse(Path.GetFileNameWithoutExtension(fileName).Split('_').Last(), out timeInt);

            return timeInt;
        }

        /// <summary>
        /// Patterns are tried in order, and the first one found ends the search whether or not it
        /// parses. " t=_" must come first: in "a t=_30_x" the " t=" pattern would start at the
        /// underscore and yield an empty substring, which gives 0. Example: "Floor t=_120.5_x"
        /// gives 120.5, and "Floor t=30" reads to the end and gives 30.
        /// </summary>
        private double extractPathfinderScreenshotTimeFromName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return 0;
            }

            double time = 0;

            var screenshotTimePatterns = new List<string> { " t=_", " t=" };
            var name = Path.GetFileNameWithoutExtension(fileName);

            foreach (var pattern in screenshotTimePatterns)
            {
                int tIdx = name.IndexOf(pattern);
                if (tIdx >= 0)
                {
                    int startIdx = tIdx + pattern.Length;
                    int endIdx = name.IndexOf("_", startIdx);
                    if (endIdx < 0)
                    {
                        endIdx = name.Length;
                    }

                    int timeSz = endIdx - startIdx;

                    double parsedTime;
                    if (startIdx <= 0 || endIdx <= 0 || timeSz <= 0
                        || !CCommonFunctions.TryStrToDouble(name.Substring(startIdx, timeSz), out parsedTime))
                    {
                        break;
                    }

                    time = parsedTime;
                    break;
                }
            }

            return time;
        }

        /// <summary>
        /// Takes the second-to-last underscore token as a number: "a_2.5_10" gives 2.5; names with
        /// fewer than three tokens, or an unparsable token, give 0.
        /// </summary>
        private double extractPositionFromName(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return 0;
            }

            double planPos = 0;
            var strArr = Path.GetFileNameWithoutExtension(fileName).Split('_');
            if (strArr.Length >= 3)
            {
                CCommonFunctions.TryStrToDouble(strArr[strArr.Length - 2], out planPos);
            }

            return planPos;
        }
    }
}
