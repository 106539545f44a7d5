/*
 * Runs the SmokeView executable in batch mode to render images of slice data from an FDS case, for
 * 2D plane surfaces, 3D surfaces and report images linked to them, and keeps a scenario's list of
 * slice files in step with the .sf files on disk. For each surface it writes three files next to
 * the FDS input file: a view .ini, a copied or extended .smv, and a .ssf script. All three share
 * the base name <fds name>_<suffix>, and SmokeView is then started hidden with -runscript on that
 * base name. Each launched process is recorded in procs_data together with its surface and the
 * current callBack. Its Exited handler removes the record, calls the callback and, by default,
 * deletes the generated files. The query-driven export blocks until procs_data is empty and then
 * broadcasts UPDATE_ALL_VIEWS; grid alignment for clip planes and slice positions is read from the
 * &MESH lines of the FDS file and the SLC entries of the case .smv.
 */
using telrara.Buses;
using telrara.Common;
using telrara.Executors;
using telrara.Helpers;
using telrara.Objects;
using telrara.Utils;
using Parser.VELBELIA;
using CCommonFunctions = telrara.Common.CCommonFunctions;
using rsk.Controls;
using rsk.Objects;
using rsk.SmokeView;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using telrara.Info;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using Thread = System.Threading.Thread;

namespace rsk.Executors
{
    /// <summary>
    /// Executor whose only shared state is procs_data and callBack, so every export call on one
    /// instance uses the same process list and the callBack set by the latest call.
    /// </summary>
    public class rskSmokeViewExecutor : CExecutor
    {
        /// <summary>
        /// Records of SmokeView processes that were started and not yet handled. Records are added
        /// on the calling thread and removed either by the wait loop in
        /// exportSmokeViewImages(IQuery) or by proc_Exited, which runs on the thread that raises
        /// Exited. The adds and the lookups in proc_Exited lock on the list itself.
        /// </summary>
        List<PracessData> procs_data = new List<PracessData>();

        /// <summary>
        /// Callback copied into each PracessData at launch and called with the surface when that
        /// process exits. exportSmokeViewImages(IQuery) sets it on each call: from the query's
        /// CallBackProcessExit parameter or, in report-image mode, to a lambda that points the
        /// image at its rendered file.
        /// </summary>
        Action<IFDSObject> callBack = null;

        /// <summary>
        /// Registers the three operation codes that execute switches on.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            this.addOperationCode(4142);
            addOperationCode(4145);
            addOperationCode(4147);
        }
        public override bool isCreatable()
        {
            return true;
        }
        /// <summary>
        /// Dispatches by operation code: 4142 renders images, 4145 checks the SmokeView path, and
        /// 4147 refreshes the slice resource list. A null query or any other code does nothing.
        /// Results go back through query parameters, never through a return value.
        /// </summary>
        public override void execute(IQuery query)
        {
            if(query == null)
            {
                return;
            }
            switch(query.OperationCode)
            {
                case 4142:
                    exportSmokeViewImages(query);
                    break;
                case 4145:
                    checkSmokeViewExe(query);
                    break;
                case 4147:
                    updateSliceResourceList(query);
                    break;
            }
        }
        /// <summary>
        /// Makes sure the configured SmokeViewPath names an existing file, asking the user for one
        /// if it does not, and reports the outcome as the boolean query parameter Result.
        /// </summary>
        private void checkSmokeViewExe(IQuery query)
        {
            // ConfigBus.SmokeViewPathDefaultPath is used when no path has been configured.
            string smokeViewPath = ConfigBus.getParameter<string>("SmokeViewPath", ConfigBus.SmokeViewPathDefaultPath);
            if (string.IsNullOrWhiteSpace(smokeViewPath) == true ||
                System.IO.File.Exists(smokeViewPath) == false)
            {
                // The dialog runs on the UI thread, and RunInMainThreadWait blocks until it
                // closes, so smokeViewPath is updated before the code below reads it. The return
                // inside the lambda leaves only the lambda. On cancel smokeViewPath keeps its old
                // value, and the second check below then reports failure.
                ThreadHelper.RunInMainThreadWait(()=>
                {
                    RskPathDialog dlg = new RskPathDialog();
                    dlg.Message = LocalizerBus.getL("SelectSmokeviewFile");
                    dlg.FileName = smokeViewPath;
                    bool? result = dlg.ShowDialog();
                    if (result != true)
                    {
                        query.setParameter("Result", false);
                        return;
                    }

                    smokeViewPath = dlg.FileName;
                });
                ConfigBus.setParameter("SmokeViewPath", smokeViewPath);
            }
            // This second check covers both a cancelled dialog and a chosen path that does not
            // exist. Only this check decides the final Result: false together with a message box,
            // or true.
            if (string.IsNullOrWhiteSpace(smokeViewPath) == true ||
                System.IO.File.Exists(smokeViewPath) == false)
            {
                MessageBox.Show(string.Format(LocalizerBus.getL(@"FileNotFoundError"), smokeViewPath));
                query.setParameter("Result", false);
                return;
            }
            query.setParameter("Result", true);
        }

        /// <summary>
        /// Entry point for operation 4142, with two modes. With no Surface or Surfaces parameter it
        /// renders one frame for the report image passed as SurfaceImage; otherwise it renders the
        /// full time series of each given surface. In both modes it then waits for every launched
        /// SmokeView process before sending UPDATE_ALL_VIEWS. It returns at once when SmokeView is
        /// not configured or its file is missing; prompting for the path is left to
        /// checkSmokeViewExe.
        /// </summary>
        private void exportSmokeViewImages(IQuery query)
        {
            List<IReportSurfaceImage> surfaceImages;

            string smokeViewPath = ConfigBus.getParameter<string>("SmokeViewPath", ConfigBus.SmokeViewPathDefaultPath);
            if (string.IsNullOrWhiteSpace(smokeViewPath) == true ||
                System.IO.File.Exists(smokeViewPath) == false)
            {
                return;
            }
          
            // Read before any launch, because each launch copies the current callBack into its
            // PracessData. In report-image mode this value is replaced below.
            callBack = query.getParameter("CallBackProcessExit", (Action<IFDSObject>)null);

            // The single Surface and the Surfaces list are merged, so passing both renders both.
            List<IFDSObject> surfaces = new List<IFDSObject>();
            IFDSObject surface = query.getParameter<object>("Surface", null) as IFDSObject;
            if (surface != null)
            {
                surfaces.Add(surface);
            }

            // Surfaces must be a List<IFDSObject>; any other collection type becomes null through
            // the as-cast and is ignored.
            List<IFDSObject> varSurfaces = query.getParameter<object>("Surfaces", null) as List<IFDSObject>;
            if (varSurfaces != null)
            {
                surfaces.AddRange(varSurfaces);
            }
           
            // Report-image mode, used when no surface was given; it holds at most one image, taken
            // from the SurfaceImage parameter.
            if (surfaces.Count == 0)
            {
                surfaceImages = new List<IReportSurfaceImage>();
                IReportSurfaceImage surfaceImage = default(IReportSurfaceImage);
                surfaceImage = query.getParameter<IReportSurfaceImage>("SurfaceImage", surfaceImage);
                if (surfaceImage != null)
                {
                    surfaceImages.Add(surfaceImage);
                }

                // Replaces any caller callback. When the SmokeView process for obj exits, the
                // image linked to obj gets SourcePath set to a PNG from the render folder next to
                // the script; if there are several PNGs, the last one in the directory listing
                // wins. A missing script file or an unreadable folder leaves SourcePath unchanged.
                callBack = (obj) =>
                {
                    foreach (IReportSurfaceImage image in surfaceImages)
                    {
                        if (image.LinkedObject == obj)
                        {
                            string sc_file_name = null;
                            string render_directory = null;
                            IFDSSurface surf = obj as IFDSSurface;
                            if (surf != null)
                            {
                                render_directory = surf.RenderDirectory;
                                sc_file_name = getScriptFileName(surf);
                            }
                            else
                            {
                                IFDS3DSurface surf3d = obj as IFDS3DSurface;
                                if (surf3d != null)
                                {
                                    render_directory = surf3d.RenderDirectory;
                                    sc_file_name = getScriptFileName(surf3d);
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(sc_file_name) && File.Exists(sc_file_name))
                            {
                                string sc_dir = Path.GetDirectoryName(sc_file_name);
                                // The render folder is taken relative to the script's folder,
                                // which matches the RENDERDIR line written into the script.
                                string img_dir = sc_dir + @"\" + render_directory;
                                try
                                {
                                    string[] files = Directory.GetFiles(img_dir + @"\", "*.png");
                                    foreach (string file in files)
                                    {
                                        image.SourcePath = file;
                                    }
                                    return;
                                }
                                catch
                                {
                                    return;
                                }
                            }
                        }
                    }
                };

                // An image whose scenario is missing is skipped silently. If the scenario's FDS
                // file name is blank or the file does not exist, a log message is sent and the
                // image is skipped.
                foreach (IReportSurfaceImage images in surfaceImages)
                {
                    IScenario scenario = images.getObjectCast<IScenario>();
                    if (scenario == null)
                    {
                        continue;
                    }

                    string projectFileName = scenario.FdsFileName;
                    if (string.IsNullOrWhiteSpace(projectFileName))
                    {
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, string.Format(LocalizerBus.getL(@"FDSFileNameIsEmpty")));
                        continue;
                    }
                    // The path is converted by LongPathHelper before the existence check, as
                    // everywhere else in this class.
                    projectFileName = LongPathHelper.GetCompatibleLongOrShortPath(projectFileName);
                    if (!File.Exists(projectFileName))
                    {
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, string.Format(LocalizerBus.getL(@"fdsFileNotFound"), projectFileName));
                        continue;
                    }

                    // In this mode only images linked to an IFDSSurface are launched.
                    if (images.LinkedObject is IFDSSurface)
                    {
                        exportSmokeViewImages(images);
                    }
                }
            }
            else
            {
                // Surface mode. Label objects in the list are skipped. The scenario comes from the
                // query when the query gives one; otherwise it is taken from the surface's
                // ancestors.
                foreach (IFDSObject surf in surfaces)
                {
                    if (surf is IFDSSurfaceLabel) continue;

                    IScenario scenario = query.getParameter<IScenario>("Scenario", null);
                    if (scenario == null)
                    {
                        scenario = (surf as IObject)?.getObjectCast<IScenario>();
                    }
                    // A missing scenario, a blank FDS name or a missing FDS file returns from the
                    // whole method. Later surfaces are then not rendered, the wait loop does not
                    // run and UPDATE_ALL_VIEWS is not sent.
                    if (scenario == null)
                    {
                        return;
                    }

                    string projectFileName = scenario.FdsFileName;
                    if (string.IsNullOrWhiteSpace(projectFileName))
                    {
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, string.Format(LocalizerBus.getL(@"FDSFileNameIsEmpty")));
                        return;
                    }
                    projectFileName = LongPathHelper.GetCompatibleLongOrShortPath(projectFileName);
                    if (!File.Exists(projectFileName))
                    {
                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, string.Format(LocalizerBus.getL(@"fdsFileNotFound"), projectFileName));
                        return;
                    }

                    // 2D and 3D surfaces are rendered one by one. Any other object renders every
                    // 2D and then every 3D surface of the scenario and then leaves the loop, so
                    // the remaining list entries are ignored.
                    IFDSSurface surface1 = surf as IFDSSurface;
                    if (surface1 != null)
                    {
                        exportSmokeViewImages(surface1);
                    }
                    else
                    {
                        IFDS3DSurface surface3D = surf as IFDS3DSurface;
                        if (surface3D != null)
                        {
                            exportSmokeViewImages(surface3D);
                        }
                        else
                        {
                            List<IFDSSurface> surfaces2D = new List<IFDSSurface>();
                            scenario.getAllChildsCast<IFDSSurface>(surfaces2D);
                            for (int i = 0; i < surfaces2D.Count; i++)
                            {
                                exportSmokeViewImages(surfaces2D[i]);
                            }
                            List<IFDS3DSurface> surfaces3D = new List<IFDS3DSurface>();
                            scenario.getAllChildsCast<IFDS3DSurface>(surfaces3D);
                            for (int i = 0; i < surfaces3D.Count; i++)
                            {
                                exportSmokeViewImages(surfaces3D[i]);
                            }
                            break;
                        }
                    }
                }
            }

            // Blocking wait over all launched processes, always working on the head of procs_data.
            // A process still running after waitForExitTime (5000 ms) gets a second wait of the
            // same length. It is then killed, and proc_Exited is called directly if its record is
            // still listed, so the callback and cleanup still run. A finished process only has its
            // record removed. Any exception from the process object drops its record.
            int waitForExitTime = 5000;
            while (procs_data.Count > 0)
            {
                PracessData pd;
                lock (procs_data)
                {
                    pd = procs_data[0];
                }
                if (pd == null)
                {
                    procs_data.RemoveAt(0);
                    continue;
                }
                Process proc = pd.Process;

                try
                {
                    if (!proc.HasExited && !proc.WaitForExit(waitForExitTime))
                    {
                        proc.WaitForExit(waitForExitTime);
                        // Unsubscribing first stops the Exited event raised by Kill from running
                        // proc_Exited a second time next to the direct call below.
                        proc.Exited -= proc_Exited;
                        bool needRaiseCallBack = false;
                        lock (procs_data)
                        {
                            needRaiseCallBack = procs_data.Contains(pd);
                        }
                        if (needRaiseCallBack)
                        {
                            proc.Kill();
                            proc_Exited(proc, null);
                        }
                    }
                    else
                    {
                        // The process finished within the wait. Its Exited handler may already
                        // have removed the record, so the record is looked up by process instead
                        // of being taken by index.
                        lock (procs_data)
                        {
                            var target = procs_data.Find(p => p.Process == proc);
                            if (target != null)
                            {
                                procs_data.Remove(target);
                            }
                        }
                    }
                }
                catch
                {
                    var target = procs_data.Find(p => p.Process == proc);
                    if (target != null)
                    {
                        procs_data.Remove(target);
                    }
                }
            }

            // Sent once, after every process record is gone.
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, this);
        }
        /// <summary>
        /// Writes the script and its companion files for one surface, then starts SmokeView hidden
        /// on that script without waiting for it. A surface that is neither IFDSSurface nor
        /// IFDS3DSurface, or any failure to produce the script, ends the call silently.
        /// </summary>
        private void exportSmokeViewImages(IFDSObject surface)
        {
            if (surface == null)
            {
                return;
            }

            string script_file_name = createSmokeViewScript(surface);
            if (string.IsNullOrWhiteSpace(script_file_name) || File.Exists(script_file_name) == false)
            {
                return;
            }

            string smokeViewPath = ConfigBus.getParameter<string>("SmokeViewPath", ConfigBus.SmokeViewPathDefaultPath);
            // Base path shared by the generated files: the FDS folder plus the script's name
            // without .ssf. Example: FDS file dir\case.fds and suffix s1 give dir\case_s1. That is
            // also the name of the copied .smv and of the view .ini.
            string projectName = Path.GetDirectoryName(getProjectFileName(surface)) + @"\" + Path.GetFileNameWithoutExtension(script_file_name);
            try
            {
                // Sets the window size in dir\case_s1.ini, the same view file the script loads
                // with LOADINIFILE.
                SetSmokeViewWindowSize(projectName);

                Process proc = new Process();
                proc.StartInfo.FileName = smokeViewPath;
                proc.StartInfo.Arguments = @"-runscript " + "\"" + projectName + "\"";
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                // EnableRaisingEvents is what makes the Process raise Exited, which drives
                // proc_Exited.
                proc.EnableRaisingEvents = true;
                proc.Exited += proc_Exited;
                // The record is added before Start, so a process that exits at once still finds
                // its record in proc_Exited.
                lock (procs_data)
                {
                    procs_data.Add(new PracessData() { Process = proc, Object = surface, CallBack = callBack });
                }
                proc.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Forces the SmokeView window size to 640 by 480 in &lt;base&gt;.ini. The file holds
        /// keyword/value line pairs, and the line after WINDOWWIDTH or WINDOWHEIGHT is replaced by
        /// the value prefixed with a space. If neither keyword is present, both pairs are appended.
        /// If only one is present, only that one is changed. A missing file is created with just
        /// the two pairs.
        /// </summary>
        private void SetSmokeViewWindowSize(string commonFileName)
        {
            string inpFileName = commonFileName + ".ini";

            int width = 640; int height = 480;
            // props holds the two pairs in file order, so appending copies props[0] to props[3]
            // after the old last line.
            string[] props = new string[] { "WINDOWWIDTH", " " + width.ToString() , "WINDOWHEIGHT", " " + height.ToString()};

            string[] lines = null;
            if (File.Exists(inpFileName))
            {
                lines = File.ReadAllLines(inpFileName);

                int cnt = 0;
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i] == "WINDOWWIDTH")
                    {
                        lines[i + 1] = props[1];
                        cnt++;
                    }
                    if (lines[i] == "WINDOWHEIGHT")
                    {
                        lines[i + 1] = props[3];
                        cnt++;
                    }
                }
                if (cnt == 0)
                {  //добавлянм хвостик к файлу		
                    int k = lines.Length;
                    Array.Resize(ref lines, k + 4);

                    for (int i = k; i < lines.Length; i++)
                    {
                        lines[i] = props[i - k];
                    }
                }
            }
            else
            {
                lines = new string[] { "WINDOWWIDTH", " " + width.ToString(), "WINDOWHEIGHT", " " + height.ToString() };
            }

            File.WriteAllLines(inpFileName, lines);
        }


        /// <summary>
        /// Runs when a SmokeView process exits, either on the event's thread or directly from the
        /// wait loop after a kill. It removes the process record, calls the stored callback with
        /// the surface, and then deletes the generated files named by the process arguments, unless
        /// the config flag ClearFolderSmokeView_ini_smv_ssf__slice_info is false.
        /// </summary>
        private void proc_Exited(object sender, EventArgs e)
        {
            Process proc = sender as Process;
            if (proc == null) return;
            PracessData proc_data = null;
            lock (procs_data)
            {
                proc_data = procs_data.Find(p => p.Process == proc);
            }
            // Unsubscribing means a later event or direct call cannot run this handler twice for
            // the same process.
            proc.Exited -= proc_Exited;

            proc.Dispose();
            // Without a record, for example when the wait loop removed it first, no callback runs,
            // but the file cleanup below still does.
            if (proc_data != null)
            {
                procs_data.Remove(proc_data);
                if (proc_data.CallBack != null)
                {
                    proc_data.CallBack(proc_data.Object);
                }
            }
            // The flag defaults to true, so generated files are removed unless configured
            // otherwise. Images in the render folder are not touched.
            if (ConfigBus.getParameter<bool>("ClearFolderSmokeView_ini_smv_ssf__slice_info", true))
            {
                ClearFolder(proc.StartInfo.Arguments);
            }
        }

        /// <summary>
        /// Recovers the base path from the process arguments and deletes the generated companion
        /// files. Example: -runscript "dir\case_s1" loses its 10-character -runscript prefix and
        /// then the surrounding spaces and quotes, leaving dir\case_s1. The files dir\case_s1.ini,
        /// dir\case_s1.smv, dir\case_s1.ssf and dir\case_s1_slice.info are then deleted where
        /// present.
        /// </summary>
        private void ClearFolder(string arguments)
        {
            string projectName = arguments;
            if (string.IsNullOrWhiteSpace(projectName)) return;
            if (projectName.StartsWith(@"-runscript"))
            {
                projectName = projectName.Remove(0, 10).Trim(new char[] { ' ', '"' });
            }
            
            string[] fileUsed = new string[] {
                ".ini",
                ".smv",
                ".ssf",
                "_slice.info"
            };

            foreach (var file_used in fileUsed)
            {
                string fileName = projectName + file_used;
                if (File.Exists(fileName) == false) continue;
                // A failed delete is ignored, so the remaining files are still tried.
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception ex) { }
            }
        }

        /// <summary>
        /// Routes to the 2D or 3D overload. Any other object gives an empty name, which makes the
        /// caller skip the launch.
        /// </summary>
        private string createSmokeViewScript(IFDSObject surface)
        {
            string Result = string.Empty;
            IFDSSurface surface2D = surface as IFDSSurface;
            IFDS3DSurface surface3D = surface as IFDS3DSurface;
            if (surface2D != null)
            {
                Result = createSmokeViewScript(surface2D);
            }
            else if (surface3D != null)
            {
                Result = createSmokeViewScript(surface3D);
            }
            return Result;
        }

        /// <summary>
        /// Prepares everything SmokeView needs for one 2D surface, in order: the render folder, the
        /// view .ini from createViewSettingsFile, the .smv copy, and then the .ssf script lines.
        /// Returns the script path, or an empty string when the surface is null or the render
        /// folder cannot be created.
        /// </summary>
        private string createSmokeViewScript(IFDSSurface surface)
        {
            if (surface == null) return string.Empty;
            IScenario scenario = surface.getObjectCast<IScenario>();
            string scriptFileName = getScriptFileName(surface);
            List<string> scripts = new List<string>();
            string renderDirectory = Path.GetDirectoryName(scriptFileName) + @"\" + surface.RenderDirectory;

            // Old PNGs are removed only when the folder already existed and IsNeedDeleteOldFiles
            // is set.
            if (!Directory.Exists(renderDirectory))
            {
                try
                {
                    Directory.CreateDirectory(renderDirectory);
                }
                catch
                {
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, $"Не возможно создать каталог {renderDirectory}. Импорт не выполнен.");
                    return string.Empty;
                }
            }
            else if (surface.IsNeedDeleteOldFiles)
            {
                string[] oldImages = Directory.GetFiles(renderDirectory, "*.png");
                foreach (string image in oldImages)
                {
                    File.Delete(image);
                }
            }

            //по каждой поверхности создавать файл ini - 
            //чтобы потом сгруппировать их вместе
            createViewSettingsFile(surface);
            // The .ini and the .smv copy must exist before SmokeView starts. The script loads the
            // .ini by name, and the process is started on the base name that the .smv copy also
            // carries.
            copySmokeViewFile(surface);

            string viewSettingsFileName = getViewSettingsFileName(surface);
            // Makes sure the file named by LOADINIFILE exists even when createViewSettingsFile
            // returned early because of a missing scenario or FDS name.
            if (File.Exists(viewSettingsFileName) == false)
            {
                File.WriteAllText(viewSettingsFileName, string.Empty);
            }

            string requiredBlockName = "view 2";
            // The quantity names the slice in LOADSLICE/LOADSLICEM and also starts every image
            // name. getAxisString keys the slice positions by mesh number.
            string quantity = getSliceQuantity(surface);
            Dictionary<string, string> axis_str = getAxisString(surface);
            var isInvertAxis = surface.IsInvertAxis;

            // Step between rendered frames, in whole time units of the scenario's calculation
            // time. A set ExportPeriod wins. Otherwise TimeStepCount points are spread from 0 to
            // the end time; for example, end 60 and count 7 give round(60/6) = 10. With a count of
            // 2 or less the step equals the end time. A zero step becomes 1 so that the frame loop
            // below ends.
            int modelStartTime = 0;
            int modelEndTime = (int)scenario.VELBELIACalculationTime;
            int arrayLength = surface.TimeStepCount;
            int timeStep = modelEndTime;
            if (surface.isUsePeriod())
            {
                timeStep = (int)surface.ExportPeriod;
            }
            else if (arrayLength > 2)
            {
                timeStep = (int)Math.Round((float)(modelEndTime - modelStartTime) / (arrayLength - 1));
            }
            if (timeStep == 0)
            {
                timeStep = 1;
            }
            // The script is made of command lines, each followed by its argument lines. RENDERDIR
            // names the render folder relative to the script's folder.
            scripts.Add(@"RENDERDIR");
            scripts.Add(@".\" + surface.RenderDirectory);
            if (!string.IsNullOrWhiteSpace(requiredBlockName))
            {
                scripts.Add("LOADINIFILE");
                scripts.Add(Path.GetFileName(viewSettingsFileName));
            }
            // Several ';'-separated slice files each get one LOADSLICEM group, keyed by the mesh
            // number in the next-to-last '_' part of the file name. Example: case_3_1.sf splits
            // into case, 3 and 1.sf, so the key is 3, and the position line is the one
            // getAxisString stored for mesh 3, or empty. File names with fewer than three parts,
            // or with a non-numeric part in that place, are skipped.
            var files = surface.SF_FileName.Split(';');

            if (files.Length > 1)
            {
                foreach (var f in files)
                {
                    var sub = f.Split('_');
                    int slice_no;
                    if (sub.Length > 2 && int.TryParse(sub[sub.Length - 2], out slice_no))
                    {
                        string key = $"{slice_no}";
                        scripts.Add("LOADSLICEM");
                        // When IsCellCentered is set, the quantity text gets the suffix (cell
                        // centered).
                        scripts.Add(surface.IsCellCentered ? quantity + "(cell centered)" : quantity);
                        if (axis_str == null || axis_str.ContainsKey(key) == false)
                        {
                            scripts.Add(string.Empty);
                        }
                        else
                        {
                            scripts.Add(axis_str[key]);
                        }
                        scripts.Add(key);
                    }
                }
            }
            else
            {
                // A single slice file uses LOADSLICE with the first stored position line, or an
                // empty line when none was found.
                scripts.Add("LOADSLICE");
                scripts.Add(surface.IsCellCentered ? quantity + "(cell centered)" : quantity);
                if (axis_str == null || axis_str.Count == 0)
                {
                    scripts.Add(string.Empty);
                }
                else
                {
                    scripts.Add(axis_str.FirstOrDefault().Value);
                }
            }


            scripts.Add("SETVIEWPOINT");
            scripts.Add(requiredBlockName);
            // Frame times. AtGivenTime values are truncated to int, duplicates are dropped and
            // input order is kept. Otherwise the list is 0, every step below the end time, and the
            // end time; for example, step 10 and end 60 give 0, 10, …, 60. With no period, a count
            // of 2 gives only 0 and the end time, a count of 1 gives only 0, and a count of 0
            // gives no frames.
            List<int> timeVals = new List<int>();

            if (surface.isUseGivenTime())
            {
                foreach (double time in surface.AtGivenTime)
                {
                    int intValue = (int)time;
                    if (!timeVals.Contains(intValue))
                    {
                        timeVals.Add(intValue);
                    }
                }
            }
            else
            {
                if (surface.isUsePeriod() || arrayLength > 0)
                {
                    timeVals.Add(0);
                }
                for (int i = timeStep; i < modelEndTime; i += timeStep)
                {
                    timeVals.Add(i);
                }

                if (surface.isUsePeriod() || arrayLength > 1)
                {
                    timeVals.Add(modelEndTime);
                }
            }


            // Frame times of report images linked to this surface are merged in, so each such
            // image has a rendered frame. The list is sorted only when one of them added a new
            // time.
            var images = new List<IReportSurfaceImage>();
            scenario.getAllChildsCast<IReportSurfaceImage>(images, image => image.LinkedObject == surface);
            var isNewTimeVals = false;
            for (int i = 0; i < images.Count; i++)
            {
                int time = images[i].FrameTime;
                if (!timeVals.Contains(time))
                {
                    timeVals.Add(time);
                    isNewTimeVals = true;
                }
            }
            if (isNewTimeVals)
            {
                timeVals.Sort();
            }

            // Each frame sets the time, renders once, and names the image on the line after
            // RENDERONCE: quantity_time, with the time padded to five digits and, if enabled, the
            // surface position formatted with 0.## placed before it. Example: TEMPERATURE at t =
            // 30 gives TEMPERATURE_00030.
            foreach (int t in timeVals)
            {
                scripts.Add("SETTIMEVAL");
                scripts.Add(t.ToString());
                scripts.Add("RENDERONCE");
                string fileNameImage;
                if (surface.IsAddPositionToImageName)
                {
                    fileNameImage = quantity + "_" + surface.SurfacePosition.ToDoubleString("0.##") + "_" + t.ToString("00000");
                }
                else
                {
                    fileNameImage = quantity + "_" + t.ToString("00000");
                }
                scripts.Add(fileNameImage);
            }
            // UNLOADALL and EXIT close the script after the last frame.
            scripts.Add("UNLOADALL");
            scripts.Add("EXIT");
            // Written in Windows code page 1251, the same encoding used for the .ini files and the
            // updated .smv.
            File.WriteAllLines(scriptFileName, scripts, Encoding.GetEncoding(1251));

            return scriptFileName;
        }

        /// <summary>
        /// 3D counterpart of the script writer. It uses the same folder handling, .ini, .smv copy
        /// and frame-time rules, but always writes one LOADSLICE whose position line comes from
        /// getAxisString(IFDS3DSurface). Image names use SurfacePositionForFileName.
        /// </summary>
        private string createSmokeViewScript(IFDS3DSurface surface)
        {
            if (surface == null) return string.Empty;
            IScenario scenario = surface.getObjectCast<IScenario>();
            string scriptFileName = getScriptFileName(surface);
            List<string> scripts = new List<string>();
            string renderDirectory = Path.GetDirectoryName(scriptFileName) + @"\" + surface.RenderDirectory;

            if (!Directory.Exists(renderDirectory))
            {
                try
                {
                    Directory.CreateDirectory(renderDirectory);
                }
                catch
                {
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, $"Не возможно создать каталог {renderDirectory}. Импорт не выполнен.");
                    return string.Empty;
                }
            }
            else if (surface.IsNeedDeleteOldFiles)
            {
                string[] oldImages = Directory.GetFiles(renderDirectory, "*.png");
                foreach (string image in oldImages)
                {
                    File.Delete(image);
                }
            }

            //по каждой поверхности создавать файл ini - 
            //чтобы потом сгруппировать их вместе
            createViewSettingsFile(surface);
            copySmokeViewFile(surface);

            string viewSettingsFileName = getViewSettingsFileName(surface);
            if (File.Exists(viewSettingsFileName) == false)
            {
                File.WriteAllText(viewSettingsFileName, string.Empty);
            }

            string requiredBlockName = "view 2";
            string quantity = getSliceQuantity(surface);
            // For 3D surfaces the position line is always axis 1 followed by the surface's XMin.
            string axisStr = getAxisString(surface);
            var isInvertAxis = surface.IsInvertAxis;

            int modelStartTime = 0;
            int modelEndTime = (int)scenario.VELBELIACalculationTime;
            int arrayLength = surface.TimeStepCount;
            int timeStep = modelEndTime;
            if (surface.isUsePeriod())
            {
                timeStep = (int)surface.ExportPeriod;
            }
            else if (arrayLength > 2)
            {
                timeStep = (int)Math.Round((float)(modelEndTime - modelStartTime) / (arrayLength - 1));
            }
            if (timeStep == 0)
            {
                timeStep = 1;
            }
            scripts.Add(@"RENDERDIR");
            scripts.Add(@".\" + surface.RenderDirectory);
            if (!string.IsNullOrWhiteSpace(requiredBlockName))
            {
                scripts.Add("LOADINIFILE");
                scripts.Add(Path.GetFileName(viewSettingsFileName));
            }
         
            // No per-mesh LOADSLICEM groups here; SF_FileName is not consulted for 3D surfaces.
            scripts.Add("LOADSLICE");
            scripts.Add(surface.IsCellCentered ? quantity + "(cell centered)" : quantity);
            scripts.Add(axisStr);
         
            scripts.Add("SETVIEWPOINT");
            scripts.Add(requiredBlockName);
            List<int> timeVals = new List<int>();

            // Frame times follow the same given-time, period and step rules as the 2D writer,
            // including the merge of report-image frame times below.
            if (surface.isUseGivenTime())
            {
                foreach (double time in surface.AtGivenTime)
                {
                    int intValue = (int)time;
                    if (!timeVals.Contains(intValue))
                    {
                        timeVals.Add(intValue);
                    }
                }
            }
            else
            {
                if (surface.isUsePeriod() || arrayLength > 0)
                {
                    timeVals.Add(0);
                }
                for (int i = timeStep; i < modelEndTime; i += timeStep)
                {
                    timeVals.Add(i);
                }

                if (surface.isUsePeriod() || arrayLength > 1)
                {
                    timeVals.Add(modelEndTime);
                }
            }


            var images = new List<IReportSurfaceImage>();
            scenario.getAllChildsCast<IReportSurfaceImage>(images, image => image.LinkedObject == surface);
            var isNewTimeVals = false;
            for (int i = 0; i < images.Count; i++)
            {
                int time = images[i].FrameTime;
                if (!timeVals.Contains(time))
                {
                    timeVals.Add(time);
                    isNewTimeVals = true;
                }
            }
            if (isNewTimeVals)
            {
                timeVals.Sort();
            }

            foreach (int t in timeVals)
            {
                scripts.Add("SETTIMEVAL");
                scripts.Add(t.ToString());
                scripts.Add("RENDERONCE");
                string fileNameImage;
                if (surface.IsAddPositionToImageName)
                {
                    // SurfacePositionForFileName is used as the surface provides it, without the
                    // 0.## formatting applied to 2D positions.
                    fileNameImage = quantity + "_" + surface.SurfacePositionForFileName + "_" + t.ToString("00000");
                }
                else
                {
                    fileNameImage = quantity + "_" + t.ToString("00000");
                }
                scripts.Add(fileNameImage);
            }
            scripts.Add("UNLOADALL");
            scripts.Add("EXIT");
            File.WriteAllLines(scriptFileName, scripts, Encoding.GetEncoding(1251));

            return scriptFileName;
        }

        /// <summary>
        /// Creates dir\case_&lt;suffix&gt;.smv from the case .smv, overwriting any earlier copy.
        /// With IsNeedUpdateSMVFile, updateSmokeViewFile also adds entries for slice files on disk
        /// that the .smv does not list. Otherwise it is a plain copy of the plain or the encoded
        /// source, the plain one preferred. Nothing happens when neither source exists or the FDS
        /// name is blank.
        /// </summary>
        private void copySmokeViewFile(IFDSSurface surface)
        {
            if (surface == null) return;
            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return;
            var sourceFile = getFdsProjectFileName(scenario);
            if (string.IsNullOrWhiteSpace(sourceFile)) return;
            sourceFile = LongPathHelper.GetCompatibleLongOrShortPath(sourceFile);
            string smvSourceFileName = Path.GetDirectoryName(sourceFile) + @"\" + Path.GetFileNameWithoutExtension(sourceFile) + ".smv";
            // Alternative source name produced by getEncodedFileName, used when the plain .smv is
            // absent.
            string smvSourceEncodedFileName = telrara.Common.CCommonFunctions.getEncodedFileName(smvSourceFileName);

            if (File.Exists(smvSourceFileName) || File.Exists(smvSourceEncodedFileName))
            {
                // The destination uses the same <name>_<suffix> base as the script and view file,
                // so SmokeView started on that base finds this copy.
                string smvDestinationFileName = Path.GetDirectoryName(sourceFile) + @"\" + Path.GetFileNameWithoutExtension(sourceFile) + @"_" + surface.getFileSuffix() + ".smv";
                if (surface.IsNeedUpdateSMVFile == true)
                {
                    updateSmokeViewFile(smvSourceFileName, smvDestinationFileName);
                }
                else if (File.Exists(smvSourceFileName))
                {
                    File.Copy(smvSourceFileName, smvDestinationFileName, true);
                }
                else
                {
                    File.Copy(smvSourceEncodedFileName, smvDestinationFileName, true);
                }
            }
        }

        /// <summary>
        /// Same rules as the IFDSSurface overload, applied to a 3D surface's suffix.
        /// </summary>
        private void copySmokeViewFile(IFDS3DSurface surface)
        {
            if (surface == null) return;
            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return;
            var sourceFile = getFdsProjectFileName(scenario);
            if (string.IsNullOrWhiteSpace(sourceFile)) return;
            sourceFile = LongPathHelper.GetCompatibleLongOrShortPath(sourceFile);
            string smvSourceFileName = Path.GetDirectoryName(sourceFile) + @"\" + Path.GetFileNameWithoutExtension(sourceFile) + ".smv";
            string smvSourceEncodedFileName = telrara.Common.CCommonFunctions.getEncodedFileName(smvSourceFileName);
            if (File.Exists(smvSourceFileName) || File.Exists(smvSourceEncodedFileName))
            {
                string smvDestinationFileName = Path.GetDirectoryName(sourceFile) + @"\" + Path.GetFileNameWithoutExtension(sourceFile) + @"_" + surface.getFileSuffix() + ".smv";
                if (surface.IsNeedUpdateSMVFile == true)
                {
                    updateSmokeViewFile(smvSourceFileName, smvDestinationFileName);
                }
                else if (File.Exists(smvSourceFileName))
                {
                    File.Copy(smvSourceFileName, smvDestinationFileName, true);
                }
                else
                {
                    File.Copy(smvSourceEncodedFileName, smvDestinationFileName, true);
                }
            }
        }

        /// <summary>
        /// Dispatches to the typed overloads. These add only the null and scenario checks to
        /// getFdsProjectFileName, so the result may name a file that does not exist.
        /// </summary>
        private string getProjectFileName(IFDSObject surface)
        {
            string Result = string.Empty;

            IFDSSurface fDSSurface = surface as IFDSSurface;
            IFDS3DSurface fDS3DSurface = surface as IFDS3DSurface;

            if (fDSSurface != null)
            {
                Result = getProjectFileName(fDSSurface);
            }
            else if (fDS3DSurface != null)
            {
                Result = getProjectFileName(fDS3DSurface);
            }
            return Result;
        }

        private string getProjectFileName(IFDSSurface surface)
        {
            if (surface == null) return string.Empty;
            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return string.Empty;
            var fdsFileName = getFdsProjectFileName(scenario);
            return fdsFileName;
        }

        private string getProjectFileName(IFDS3DSurface surface)
        {
            if (surface == null) return string.Empty;
            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return string.Empty;
            var fdsFileName = getFdsProjectFileName(scenario);
            return fdsFileName;
        }

        /// <summary>
        /// Script path dir\case_&lt;suffix&gt;.ssf beside the resolved FDS file; empty when the
        /// surface, its scenario or the FDS name is missing. Example: dir\case.fds with suffix s1
        /// gives dir\case_s1.ssf.
        /// </summary>
        private string getScriptFileName(IFDSSurface surface)
        {
            if (surface == null) return string.Empty;
            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return string.Empty;
            string resultFileName = getFdsProjectFileName(scenario);
            if (string.IsNullOrWhiteSpace(resultFileName)) return string.Empty;
            resultFileName = LongPathHelper.GetCompatibleLongOrShortPath(resultFileName);
            string outputFileName = Path.GetDirectoryName(resultFileName) + @"\" + Path.GetFileNameWithoutExtension(resultFileName);
            return outputFileName + @"_" + surface.getFileSuffix() + ".ssf";
        }

        /// <summary>
        /// Same naming for 3D surfaces, using their own getFileSuffix.
        /// </summary>
        private string getScriptFileName(IFDS3DSurface surface)
        {
            if (surface == null) return string.Empty;
            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return string.Empty;
            string resultFileName = getFdsProjectFileName(scenario);
            if (string.IsNullOrWhiteSpace(resultFileName)) return string.Empty;
            resultFileName = LongPathHelper.GetCompatibleLongOrShortPath(resultFileName);
            string outputFileName = Path.GetDirectoryName(resultFileName) + @"\" + Path.GetFileNameWithoutExtension(resultFileName);
            return outputFileName + @"_" + surface.getFileSuffix() + ".ssf";
        }

        /// <summary>
        /// View file dir\case_&lt;suffix&gt;.ini. This is the name createViewSettingsFile writes,
        /// SetSmokeViewWindowSize edits and LOADINIFILE loads.
        /// </summary>
        private string getViewSettingsFileName(IFDSSurface surface)
        {
            if (surface == null) return string.Empty;
            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return string.Empty;
            string resultFileName = getFdsProjectFileName(scenario);
            if (string.IsNullOrWhiteSpace(resultFileName)) return string.Empty;
            resultFileName = LongPathHelper.GetCompatibleLongOrShortPath(resultFileName);
            string ouputFileName = Path.GetDirectoryName(resultFileName) + @"\" + Path.GetFileNameWithoutExtension(resultFileName);
            return ouputFileName + @"_" + surface.getFileSuffix() + ".ini";
        }

        private string getViewSettingsFileName(IFDS3DSurface surface)
        {
            if (surface == null) return string.Empty;
            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return string.Empty;
            string resultFileName = getFdsProjectFileName(scenario);
            if (string.IsNullOrWhiteSpace(resultFileName)) return string.Empty;
            resultFileName = LongPathHelper.GetCompatibleLongOrShortPath(resultFileName);
            string ouputFileName = Path.GetDirectoryName(resultFileName) + @"\" + Path.GetFileNameWithoutExtension(resultFileName);
            return ouputFileName + @"_" + surface.getFileSuffix() + ".ini";
        }

        /// <summary>
        /// Resolves the FDS input file. First choice is the scenario's FdsFileName if that file
        /// exists. Otherwise, when a ProjectFileName parameter is set and the folder &lt;project
        /// folder&gt;\&lt;project name&gt;.data exists, it returns the FDS file name inside that
        /// folder. Example: project dir\model.x and FdsFileName other\case.fds give
        /// dir\model.data\case.fds. In every other case the unchecked FdsFileName comes back.
        /// </summary>
        private string getFdsProjectFileName(IScenario scenario)
        {
            if (scenario == null) return string.Empty;
            string resultFileName = scenario.FdsFileName;
            if (string.IsNullOrWhiteSpace(resultFileName)) return string.Empty;

            resultFileName = LongPathHelper.GetCompatibleLongOrShortPath(resultFileName);
            if (File.Exists(resultFileName))
            {
                return resultFileName;
            }

            string parameterProjectFileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
            if (string.IsNullOrWhiteSpace(parameterProjectFileName))
            {
                return resultFileName;
            }

            string encodedProjectFileName = Path.GetDirectoryName(parameterProjectFileName) + @"\" + Path.GetFileNameWithoutExtension(parameterProjectFileName) + ".data";
            if (Directory.Exists(encodedProjectFileName))
            {
                return encodedProjectFileName + @"\" + Path.GetFileName(resultFileName);
            }

            return resultFileName;
        }

        /// <summary>
        /// Parses one &amp;MESH line of the FDS file and returns the cell size on each axis,
        /// copying the six XB bounds into XB when XB is not null. Returns {-1,-1,-1} when ID=',
        /// IJK= or XB= is missing or an XB value fails to parse; exceptions are swallowed. Example:
        /// IJK=28,5,24 with XB=-3.52,2.96,1.42,2.22,0.52,6.72 gives 6.48/28 ≈ 0.231, 0.80/5 = 0.16
        /// and 6.2/24 ≈ 0.258.
        /// </summary>
        private double[] getMESHStep(string mesh, ref double[] XB)
        {
            double[] xyzstep = new double[] { -1, -1, -1 };

            try
            {
                string id = string.Empty;
                int i = 0; int j = 0; int k = 0;
                double xmin = 0; double xmax = 0;
                double ymin = 0; double ymax = 0;
                double zmin = 0; double zmax = 0;
                //ID = ' ', IJK = 28, 5, 24, XB = -3.52, 2.96, 1.42, 2.22, 0.52, 6.72
                int pos_id = mesh.IndexOf("ID='");
                if (pos_id == -1) return xyzstep;
                id = mesh.Substring(pos_id + 4, mesh.IndexOf('\'', pos_id + 4) - (pos_id + 4));

                int pos_ijk = mesh.IndexOf("IJK=");
                if (pos_ijk == -1) return xyzstep;
                // The IJK list ends at the first comma followed by a space, so the three counts
                // must be written without spaces between them.
                int pos_fin = mesh.IndexOf(", ", pos_ijk + 4);
                string[] strIJK = mesh.Substring(pos_ijk + 4, pos_fin - (pos_ijk + 4)).Split(',');
                if (strIJK.Length == 3)
                {
                    i = int.Parse(strIJK[0]);
                    j = int.Parse(strIJK[1]);
                    k = int.Parse(strIJK[2]);
                }
                int pos_xb = mesh.IndexOf("XB=");
                if (pos_xb == -1) return xyzstep;
                // XB runs up to the first space or '/', so the six bounds must also be written
                // without spaces.
                string[] strXB = mesh.Substring(pos_xb + 3, mesh.IndexOfAny(new char[] { ' ', '/' }, pos_xb + 3) - (pos_xb + 3)).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (strXB.Length == 6)
                {
                    if (!(CCommonFunctions.TryStrToDouble(strXB[0], out xmin) &&
                        CCommonFunctions.TryStrToDouble(strXB[1], out xmax) &&
                        CCommonFunctions.TryStrToDouble(strXB[2], out ymin) &&
                        CCommonFunctions.TryStrToDouble(strXB[3], out ymax) &&
                        CCommonFunctions.TryStrToDouble(strXB[4], out zmin) &&
                        CCommonFunctions.TryStrToDouble(strXB[5], out zmax))) return xyzstep;

                    xyzstep[0] = (xmax - xmin) / i;
                    xyzstep[1] = (ymax - ymin) / j;
                    xyzstep[2] = (zmax - zmin) / k;

                    if (XB != null)
                    {
                        XB[0] = xmin; XB[1] = xmax;
                        XB[2] = ymin; XB[3] = ymax;
                        XB[4] = zmin; XB[5] = zmax;
                    }
                }
            }
            catch (Exception ex)
            { }
            return xyzstep;
        }

        // Задача привязки - определить положение выровненной по сетке плоскости 
        // наиболее близкой к заданному значению SurfacePosition
        private double[] getGridAlign(IFDSSurface surface, ref List<double[]> XB)
        {
            // Returns, for each axis, the largest cell size among meshes that hold a slice
            // perpendicular to that axis, and fills XB with the bounds of every &MESH line in file
            // order. Cell sizes come from getMESHStep on the FDS file. Slice orientation comes
            // from the & bounds of SLC lines in the case .smv. An axis with no such slice stays 0,
            // and any exception resets all three axes to 0.
            double[] xyz_step = new double[3];
            try
            {
                if (surface == null) return xyz_step;
                IScenario scenario = surface.getObjectCast<IScenario>();
                if (scenario == null) return xyz_step;

                List<List<double>> xyzstep = new List<List<double>>();
                string projectFileName = getFdsProjectFileName(scenario);
                //например, ID= '1-2', IJK = 28, 5, 24, XB = -3.52, 2.96, 1.42, 2.22, 0.52, 6.72
                string[] lines = File.ReadAllLines(getProjectFileName(surface));
                foreach (var line in lines)
                {
                    if (line.IndexOf("&MESH") == 0)
                    {
                        double[] xB = new double[6];
                        // xyzstep is later indexed by the .smv mesh number minus 1, so this relies
                        // on the &MESH lines appearing in mesh-number order.
                        double[] xyzstep_0 = getMESHStep(line, ref xB);
                        XB.Add(xB);
                        xyzstep.Add(new List<double>() { xyzstep_0[0], xyzstep_0[1], xyzstep_0[2] });
                    }
                }

                string smvFileName = Path.GetDirectoryName(projectFileName) + @"\" + Path.GetFileNameWithoutExtension(projectFileName) + @".smv";
                if (File.Exists(smvFileName))
                {
                    //SLF n
                    // #1 is the mesh number  
                    // &11 12 1 27 8 24 is Min and Max of I,J,K respectively  
                    // !11 12 1 27 8 24   is only for smokeview (zero indexing)
                    //SLCF 1715     !  11, 11, 1, 27, 8, 24
                    lines = File.ReadAllLines(smvFileName);
                    foreach (var line in lines)
                    {
                        if (line.IndexOf("SLC") == 0 && line.IndexOf('&') > 0)
                        {
                            string str_mesh = line.Substring(line.IndexOf(' '), line.IndexOf('&') - line.IndexOf(' '));
                            if (str_mesh.Contains("#"))
                            {
                                str_mesh = str_mesh.Substring(0, str_mesh.IndexOf("#"));
                            }
                            int meshno = int.Parse(str_mesh.Trim()) - 1;

                            var strBound = line.Substring(line.IndexOf('&') + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            double i_1, i_2, j_1, j_2, k_1, k_2;
                            // A bound that fails to parse ends the scan and returns the steps
                            // gathered so far. Fewer than six tokens throws and ends in the catch.
                            if (!(CCommonFunctions.TryStrToDouble(strBound[0], out i_1) &&
                            CCommonFunctions.TryStrToDouble(strBound[1], out i_2) &&
                            CCommonFunctions.TryStrToDouble(strBound[2], out j_1) &&
                            CCommonFunctions.TryStrToDouble(strBound[3], out j_2) &&
                            CCommonFunctions.TryStrToDouble(strBound[4], out k_1) &&
                            CCommonFunctions.TryStrToDouble(strBound[5], out k_2))) return xyz_step;
                            if (xyzstep.Count > meshno)
                            {
                                // Bounds closer than 0.001 count as equal. Each line adds to at
                                // most one axis, checked in the order x, y, z.
                                if (Math.Abs(i_2 - i_1) < 0.001)
                                {
                                    xyz_step[0] = Math.Max(xyz_step[0], xyzstep[meshno][0]);
                                    continue;
                                }
                                if (Math.Abs(j_2 - j_1) < 0.001)
                                {
                                    xyz_step[1] = Math.Max(xyz_step[1], xyzstep[meshno][1]);
                                    continue;
                                }
                                if (Math.Abs(k_2 - k_1) < 0.001)
                                {
                                    xyz_step[2] = Math.Max(xyz_step[2], xyzstep[meshno][2]);
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                xyz_step[0] = 0.0;
                xyz_step[1] = 0.0;
                xyz_step[2] = 0.0;
            }
            return xyz_step;
        }

        /// <summary>Индекс сечения в строке SLC..</summary>
        private int ParseSLCFIndex(string line)
        {
            // Returns the first token after '!' parsed as an integer. Returns -1 when the line
            // does not start with SLC, lacks a '&' or '!' after its start, or has nothing after
            // '!'. When the token is not a plain integer, for example 11 with a trailing comma,
            // int.TryParse leaves 0 in index.
            int index = -1;
            //SLCF 1715     !  11, 11, 1, 27, 8, 24
            if (line.IndexOf("SLC") == 0 && line.IndexOf('&') > 0 && line.IndexOf('!')>0)
            {
                var strBound = line.Substring(line.IndexOf('!') + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (strBound.Length > 0)
                {
                    int.TryParse(strBound[0], out index);
                }
            }
            return index;
        }

        // Задача привязки - определить положение выровненной по сетке плоскости 
        // наиболее близкой к заданному значению SurfacePosition
        private double[] getGridAlign(IFDS3DSurface surface)
        {
            // Same step search as the 2D overload, except that mesh bounds are not collected:
            // getMESHStep receives a null XB.
            double[] xyz_step = new double[3];
            try
            {
                if (surface == null) return xyz_step;
                IScenario scenario = surface.getObjectCast<IScenario>();
                if (scenario == null) return xyz_step;

                List<List<double>> xyzstep = new List<List<double>>();
                string projectFileName = getFdsProjectFileName(scenario);
                //например, ID= '1-2', IJK = 28, 5, 24, XB = -3.52, 2.96, 1.42, 2.22, 0.52, 6.72
                string[] lines = File.ReadAllLines(getProjectFileName(surface));

                foreach (var line in lines)
                {
                    if (line.IndexOf("&MESH") == 0)
                    {
                        double[] xB = null;

                        double[] xyzstep_0 = getMESHStep(line, ref xB);

                        xyzstep.Add(new List<double>() { xyzstep_0[0], xyzstep_0[1], xyzstep_0[2] });
                    }
                }

                string smvFileName = Path.GetDirectoryName(projectFileName) + @"\" + Path.GetFileNameWithoutExtension(projectFileName) + @".smv";
                if (File.Exists(smvFileName))
                {
                    //SLF n
                    // #1 is the mesh number  
                    // &11 12 1 27 8 24 is Min and Max of I,J,K respectively  
                    // !11 12 1 27 8 24   is only for smokeview (zero indexing)
                    //SLCF 1715     !  11, 11, 1, 27, 8, 24
                    lines = File.ReadAllLines(smvFileName);
                    foreach (var line in lines)
                    {
                        if (line.IndexOf("SLC") == 0 && line.IndexOf('&') > 0)
                        {
                            string str_mesh = line.Substring(line.IndexOf(' '), line.IndexOf('&') - line.IndexOf(' '));
                            if (str_mesh.Contains("#"))
                            {
                                str_mesh = str_mesh.Substring(0, str_mesh.IndexOf("#"));
                            }
                            int meshno = int.Parse(str_mesh.Trim()) - 1;

                            var strBound = line.Substring(line.IndexOf('&') + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            double i_1, i_2, j_1, j_2, k_1, k_2;
                            if (!(CCommonFunctions.TryStrToDouble(strBound[0], out i_1) &&
                            CCommonFunctions.TryStrToDouble(strBound[1], out i_2) &&
                            CCommonFunctions.TryStrToDouble(strBound[2], out j_1) &&
                            CCommonFunctions.TryStrToDouble(strBound[3], out j_2) &&
                            CCommonFunctions.TryStrToDouble(strBound[4], out k_1) &&
                            CCommonFunctions.TryStrToDouble(strBound[5], out k_2))) return xyz_step;
                            if (xyzstep.Count > meshno)
                            {
                                if (Math.Abs(i_2 - i_1) < 0.001)
                                {
                                    xyz_step[0] = Math.Max(xyz_step[0], xyzstep[meshno][0]);
                                    continue;
                                }
                                if (Math.Abs(j_2 - j_1) < 0.001)
                                {
                                    xyz_step[1] = Math.Max(xyz_step[1], xyzstep[meshno][1]);
                                    continue;
                                }
                                if (Math.Abs(k_2 - k_1) < 0.001)
                                {
                                    xyz_step[2] = Math.Max(xyz_step[2], xyzstep[meshno][2]);
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                xyz_step[0] = 0.0;
                xyz_step[1] = 0.0;
                xyz_step[2] = 0.0;
            }
            return xyz_step;
        }

        /// <summary>
        /// Writes dir\case_&lt;suffix&gt;.ini for a 2D surface. It holds the camera derived from
        /// the domain bounds and the plane's axis, an optional clip plane at the surface position,
        /// the colour axis scale, rulers, display flags and labels. The lines come from the CSMV*
        /// helper classes and are written in code page 1251.
        /// </summary>
        private void createViewSettingsFile(IFDSSurface surface)
        {
            if (surface == null) return;
            double position = surface.SurfacePosition;

            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return;


            var fdsFileName = getFdsProjectFileName(scenario);
            if (string.IsNullOrWhiteSpace(fdsFileName)) return;
            fdsFileName = LongPathHelper.GetCompatibleLongOrShortPath(fdsFileName);

            string viewSettingsFileName = Path.GetDirectoryName(fdsFileName) + @"\" + Path.GetFileNameWithoutExtension(fdsFileName) + @"_" + surface.getFileSuffix() + ".ini";

            //Границы сетки (сцены)
            double maxL = double.NaN;
            double xMin = double.NaN;
            double xMax = double.NaN;
            double yMin = double.NaN;
            double yMax = double.NaN;
            double zMin = double.NaN;
            double zMax = double.NaN;
            double x = 0.0;
            double y = 0.0;
            double z = 0.0;
            // Domain bounds are accumulated over all meshes of the scenario by updateBorder,
            // starting from NaN. With no meshes they stay NaN, and so does every value derived
            // from them.
            List<IFDSMesh> lines = new List<IFDSMesh>();
            scenario.getAllChildsCast<IFDSMesh>(lines);
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i].updateBorder(ref xMin, ref yMin, ref zMin, ref xMax, ref yMax, ref zMax);
            }
            // The view centre is the domain midpoint measured from the domain minimum and divided
            // by the longest side. Example: x 0..10, y 0..4 and z 0..3 give maxL 10 and a centre
            // of 0.5, 0.2, 0.15. A zero maxL skips the division.
            double maximax_x = xMax - xMin;
            double maximax_y = yMax - yMin;
            double maximax_z = zMax - zMin;
            maxL = maximax_x > maximax_y ? maximax_x : maximax_y;
            if (maximax_z > maxL) maxL = maximax_z;
            x = (xMax + xMin) / 2.0 - xMin;
            y = (yMax + yMin) / 2.0 - yMin;
            z = (zMax + zMin) / 2.0 - zMin;
            if (Math.Abs(maxL) > double.Epsilon)
            {
                x /= maxL;
                y /= maxL;
                z /= maxL;
            }
            // angles[2] is 60 degrees. The same index is passed to CSMVView.
            double[] angles = new double[] { 30, 45, 60, 75, 90 };
            int angleIndex = 2;
            double alpha = angles[angleIndex] / 180.0 * Math.PI;

            CSMVView view = new CSMVView(angleIndex, "view 2");
            view.setCenterPosition(x, y, z);
            double X = x;
            double Y = y;
            double Z = z;
            double hAngle = 0, vAngle = 0, VertPlaneDistance = double.NaN, centerOffset = 0;
            // VertPlaneDistance is the larger side of the viewed plane divided by maxL, and
            // centerOffset is the centre coordinate along the plane's normal. Any AxisName other
            // than PBX, PBY or PBZ leaves VertPlaneDistance NaN.
            if (surface.AxisName.Equals("PBX", StringComparison.InvariantCultureIgnoreCase))
            {
                VertPlaneDistance = Math.Max(maximax_y, maximax_z) / maxL;
                centerOffset = x;
            }
            else if (surface.AxisName.Equals("PBY", StringComparison.InvariantCultureIgnoreCase))
            {
                VertPlaneDistance = Math.Max(maximax_x, maximax_z) / maxL;
                centerOffset = y;
            }
            else if (surface.AxisName.Equals("PBZ", StringComparison.InvariantCultureIgnoreCase))
            {
                VertPlaneDistance = Math.Max(maximax_x, maximax_y) / maxL;
                centerOffset = z;
            }
            // The eye is set back along y so that a span of VertPlaneDistance fills a 60-degree
            // angle, the centre offset is added, and the result is shifted by twice CameraShiftY.
            // Example: PBY in the 10 by 4 by 3 domain gives 1/(2·tan 30°) + 0.2 ≈ 1.066, so Y ≈
            // -1.066 before the shift.
            Y = -((VertPlaneDistance / (2.0 * Math.Tan(alpha / 2.0)) + centerOffset)) + surface.CameraShiftY * 2;

            // For PBX and PBY a minimum clip is placed one grid step below the snapped position,
            // less 0.001. For PBZ a maximum clip is placed at or just above the plane.
            if (surface.IsClip)
            {
                const double clip_delta = 0.001;
                List<double[]> XB = new List<double[]>();
                double[] xyz_step = getGridAlign(surface, ref XB);
                if (surface.AxisName.Equals("PBX", StringComparison.InvariantCultureIgnoreCase))
                {
                    view.IsXYZClipPlane = true;
                    view.IsClipXMin = true;
                    // Example: position 3.0 with an x step of 0.5 gives SnapToGrid(2.5, 0.5) =
                    // 2.5, so ClipXMin is 2.499. A zero step, meaning no matching slice, leaves
                    // the position unsnapped: 2.999.
                    view.ClipXMin = SnapToGrid((double)(position) - xyz_step[0], xyz_step[0]) - clip_delta;
                }
                else if (surface.AxisName.Equals("PBY", StringComparison.InvariantCultureIgnoreCase))
                {
                    view.IsXYZClipPlane = true;
                    view.IsClipYMin = true;
                    view.ClipYMin = SnapToGrid((double)(position) - xyz_step[1], xyz_step[1]) - clip_delta;
                }
                else if (surface.AxisName.Equals("PBZ", StringComparison.InvariantCultureIgnoreCase))
                {
                    view.IsXYZClipPlane = true;
                    view.IsClipZMax = true;
                    //ищем ближайшую.
                    double val_low = 0; double dz_h = xyz_step[2] / 2.0;

                    // Without mesh bounds, the z clip is the grid line nearest to the position
                    // plus half a step. Example: position 1.7 and step 0.4 give 1.9/0.4 = 4.75,
                    // which rounds to 5, so the clip is 2.0.
                    if (XB.Count == 0)
                    {//упрощенный расчет
                        view.ClipZMax = SnapToGrid((double)(position) - val_low + dz_h, xyz_step[2]) + val_low;
                    }
                    else
                    {
                        view.ClipZMax = double.NaN;
                        Dictionary<int, double> slcNo_value;
                        double aligned_value;
                        double[] grid_align;
                        // Preferred z clip: the highest aligned slice position over all meshes, as
                        // found by GetAlignedPosition.
                        if (GetAlignedPosition(surface, out aligned_value, out grid_align, out slcNo_value))
                        {
                            if (slcNo_value.Count > 0)
                            {
                                double val_max = slcNo_value.FirstOrDefault().Value;
                                foreach (var value in slcNo_value)
                                {
                                    val_max = Math.Max(val_max, value.Value);
                                }
                                view.ClipZMax = val_max;
                            }
                        }
                        // Fallback used when no aligned slice was found. The first mesh's z
                        // minimum serves as grid origin, and the snapped value gets half a step
                        // more when that origin is off the grid. Each mesh then proposes its own
                        // snapped value, raised by one step if it lies below the position, and the
                        // highest proposal wins.
                        if (double.IsNaN(view.ClipZMax))
                        {
                            val_low = XB[0][4];
                            view.ClipZMax = SnapToGrid((double)(position) - val_low + dz_h, xyz_step[2]) + val_low;
                            if (val_low % xyz_step[2] > 0.000001)
                            {
                                view.ClipZMax += dz_h;
                            }
                            //check all
                            foreach (double[] XBi in XB)
                            {
                                val_low = XBi[4];
                                double val_max = Math.Max(view.ClipZMax, SnapToGrid((double)(position) - val_low + dz_h, xyz_step[2]) + val_low);
                                if (val_max < position) val_max += xyz_step[2];
                                if (view.ClipZMax < val_max)
                                {
                                    if (val_low % xyz_step[2] > 0.0)
                                    {
                                        val_max += dz_h;
                                    }
                                    //take highest cliplevel
                                    view.ClipZMax = val_max;
                                }
                            }
                        }
                        // Every branch that had mesh bounds ends with this 0.00001 raise of
                        // ClipZMax.
                        view.ClipZMax += 0.00001;
                    }
                }
            }

            // The camera turns 90 degrees horizontally for an x-normal plane and 90 degrees
            // vertically for a z-normal plane; the surface's own AngleOZ and AngleOX are then
            // added.
            if (surface.AxisName.Equals("PBX", StringComparison.InvariantCultureIgnoreCase))
            {
                hAngle = 90;
            }
            else if (surface.AxisName.Equals("PBZ", StringComparison.InvariantCultureIgnoreCase))
            {
                vAngle = 90;
            }
            hAngle += surface.AngleOZ;
            vAngle += surface.AngleOX;
            view.setEyePosition(X, Y, Z);
            view.setAngle(hAngle, vAngle);
            var lines_value = view.getLines();

            // The colour axis is named by the short SMV quantity when one is set, otherwise it is
            // built from the full quantity. With autoscale and both autoscale limits known, those
            // limits are fixed. Otherwise the minimum and maximum are fixed only when autoscale is
            // off.
            CSMVAxisSettings smvAxis;
            var shortName = surface.SMV_Short_Quantity;
            if (string.IsNullOrEmpty(shortName))
            {
                smvAxis = new CSMVAxisSettings(surface.Quantity);
            }
            else
            {
                smvAxis = new CSMVAxisSettings();
                smvAxis.Quantity = surface.SMV_Short_Quantity;
            }
            if (surface.IsAutoScale && !double.IsNaN(surface.AxisMinAutoscaleValue) && !double.IsNaN(surface.AxisMaxAutoscaleValue))
            {
                smvAxis.setScale(true, surface.AxisMinAutoscaleValue, true, surface.AxisMaxAutoscaleValue);
            }
            else
            {
                smvAxis.setScale(!surface.IsAutoScale, surface.AxisMinValue, !surface.IsAutoScale, surface.AxisMaxValue);
            }
            var lines_axis = smvAxis.getLines();
            lines_value.AddRange(lines_axis);

            // Rulers span the domain with five divisions on each axis; for example, x 0..10 gives
            // a ruler step of 2.
            CSMVRulerSettings rulers = new CSMVRulerSettings { IsShowRulers = surface.IsShowRulers };
            rulers.setBorder(xMin, yMin, zMin, xMax, yMax, zMax);
            var dx = (xMax - xMin) / 5.0;
            var dy = (yMax - yMin) / 5.0;
            var dz = (zMax - zMin) / 5.0;
            rulers.setStep(dx, dy, dz);
            var lines_rul = rulers.getLines();
            lines_value.AddRange(lines_rul);

            CSMVObjectsSettings settings = new CSMVObjectsSettings();
            settings.IsShowSensor = surface.IsShowSensors;
            settings.IsShowTimeBar = surface.IsShowTimeBar;
            settings.IsShowColorBar = surface.IsShowColorBar;
            settings.IsolineThickness = surface.IsolineThickness;

            double[] valueRange = new double[2];
            // With autoscale both range ends are NaN; otherwise they are the surface's axis
            // limits.
            get2DAxisMinMaxValueFromSMV(surface, ref valueRange);

            settings.AxisMinValue = valueRange[0];
            settings.AxisMaxValue = valueRange[1];

            double minCriticalSMVValue;
            double maxCriticalSMVValue;
            rskFDSSurface.getCriticalValues(surface.Quantity, out minCriticalSMVValue, out maxCriticalSMVValue);
            if (double.IsNaN(surface.MaxParameterValue))
            {
                settings.MinCriticalValue = minCriticalSMVValue;
                settings.MaxCriticalValue = maxCriticalSMVValue;
            }
            else
            {
                settings.MinCriticalValue = double.IsNaN(minCriticalSMVValue) ? surface.MaxParameterValue : minCriticalSMVValue;
                settings.MaxCriticalValue = double.IsNaN(maxCriticalSMVValue) ? surface.MaxParameterValue : maxCriticalSMVValue;
            }

            settings.MinCriticalValue = surface.MaxParameterValue;
            settings.MaxCriticalValue = surface.MaxParameterValue;


            settings.IsShowAxis = false;
            settings.IsInvertAxis = surface.IsInvertAxis;
            settings.IsIsolineVisible = surface.IsIsolineVisible;
            var lines_sett = settings.getLines();
            lines_value.AddRange(lines_sett);

            //создаем метки - если необходимо
            if (surface.IsShowLabels)
            {
                // Each label becomes a LABEL line, then a line of eight numbers with six decimals
                // in invariant culture (X, Y, Z, R, G, B, start and end time) followed by two 0/1
                // flags, then a line with its text. SHOWLABELS 1 is written only when at least one
                // label exists.
                IFDSSurfaceLabel[] labels = surface.getLabels();
                if (labels != null && labels.Length > 0)
                {
                    lines_value.Add("SHOWLABELS");
                    lines_value.Add(@" 1");
                    foreach (IFDSSurfaceLabel label in labels)
                    {
                        lines_value.Add("LABEL");

                        var strLab = $" {label.X.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.Y.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.Z.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.R.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.G.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.B.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.StartTime.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.EndTime.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{(label.IsUseBackgroundColor ? "1" : "0")} " +
                            $"{(label.IsShowAlways ? "1" : "0")}";

                        lines_value.Add(strLab);
                        lines_value.Add($" {label.Text}");
                    }
                }
            }

            File.WriteAllLines(viewSettingsFileName, lines_value, Encoding.GetEncoding(1251));
        }

        /// <summary>
        /// Under autoscale both ends become NaN; otherwise they are the surface's AxisMinValue and
        /// AxisMaxValue. valueRange needs at least two elements.
        /// </summary>
        private void get2DAxisMinMaxValueFromSMV(IFDSSurface surface, ref double[] valueRange)
        {
            if (surface.IsAutoScale)
            {
                valueRange[0] = valueRange[1] = double.NaN;
            }
            else
            {
                valueRange[0] = surface.AxisMinValue;
                valueRange[1] = surface.AxisMaxValue;
            }
        }

        /// <summary>
        /// Same rule for 3D surfaces.
        /// </summary>
        private void getAxisMinMaxValueFromSMV(IFDS3DSurface surface, ref double[] valueRange)
        {
            if (surface.IsAutoScale)
            {
                valueRange[0] = valueRange[1] = double.NaN;
            }
            else
            {
                valueRange[0] = surface.AxisMinValue;
                valueRange[1] = surface.AxisMaxValue;
            }
        }

        /// <summary>
        /// Writes the .ini for a 3D surface. The camera is placed as for a 2D surface, but the
        /// plane span is the longest domain side and no clip plane is set. GRIDPARMS and
        /// GSLICEPARMS blocks describe the slice: per-axis visibility flags, grid indices from
        /// GetAlignedPosition, and the general slice centre and normal.
        /// </summary>
        private void createViewSettingsFile(IFDS3DSurface surface)
        {
            if (surface == null) return;

            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return;
            var fdsFileName = getFdsProjectFileName(scenario);
            if (string.IsNullOrWhiteSpace(fdsFileName)) return;

            fdsFileName = LongPathHelper.GetCompatibleLongOrShortPath(fdsFileName);
            string viewSettingsFileName = Path.GetDirectoryName(fdsFileName) + @"\" + Path.GetFileNameWithoutExtension(fdsFileName) + @"_" + surface.getFileSuffix() + ".ini";

            //Границы сетки (сцены)
            double maxL = double.NaN;
            double xMin = double.NaN;
            double xMax = double.NaN;
            double yMin = double.NaN;
            double yMax = double.NaN;
            double zMin = double.NaN;
            double zMax = double.NaN;
            double x = 0.0;
            double y = 0.0;
            double z = 0.0;
            List<IFDSMesh> lines = new List<IFDSMesh>();
            scenario.getAllChildsCast<IFDSMesh>(lines);
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i].updateBorder(ref xMin, ref yMin, ref zMin, ref xMax, ref yMax, ref zMax);
            }
            double maximax_x = xMax - xMin;
            double maximax_y = yMax - yMin;
            double maximax_z = zMax - zMin;
            maxL = maximax_x > maximax_y ? maximax_x : maximax_y;
            if (maximax_z > maxL) maxL = maximax_z;
            x = (xMax + xMin) / 2.0 - xMin;
            y = (yMax + yMin) / 2.0 - yMin;
            z = (zMax + zMin) / 2.0 - zMin;
            if (Math.Abs(maxL) > double.Epsilon)
            {
                x /= maxL;
                y /= maxL;
                z /= maxL;
            }
            double[] angles = new double[] { 30, 45, 60, 75, 90 };
            int angleIndex = 2;
            double alpha = angles[angleIndex] / 180.0 * Math.PI;

            CSMVView view = new CSMVView(angleIndex, "view 2");
            view.setCenterPosition(x, y, z);
            double X = x;
            double Y = y;
            double Z = z;
            double hAngle = 0, vAngle = 0, VertPlaneDistance = double.NaN;

            // Each term is the larger of two sides over maxL, so the maximum equals maxL/maxL,
            // which is 1 whenever maxL is positive. The x centre is used as the offset for every
            // orientation.
            VertPlaneDistance = Math.Max(Math.Max(Math.Max(maximax_y, maximax_z) / maxL, Math.Max(maximax_x, maximax_z) / maxL), Math.Max(maximax_x, maximax_y) / maxL);

            // Example: the 10 by 4 by 3 domain gives Y = -(0.866 + 0.5) ≈ -1.366 before the
            // CameraShiftY shift.
            Y = -((VertPlaneDistance / (2.0 * Math.Tan(alpha / 2.0)) + x)) + surface.CameraShiftY * 2;
            hAngle += surface.AngleOZ;
            vAngle += surface.AngleOX;

            view.setEyePosition(X, Y, Z);
            view.setAngle(hAngle, vAngle);
            var lines_value = view.getLines();

            int[] integerTriple;
            // When no alignment is found the indices stay 0. A visibility flag is 1 only for the
            // orthogonal method with that axis shown.
            GetAlignedPosition(surface, out integerTriple);

            var isVisibleIndexX = surface.IsOrthogonalMethod() && surface.SurfaceVisibleX ? 1 : 0;
            var isVisibleIndexY = surface.IsOrthogonalMethod() && surface.SurfaceVisibleY ? 1 : 0;
            var isVisibleIndexZ = surface.IsOrthogonalMethod() && surface.SurfaceVisibleZ ? 1 : 0;
            var indexX = integerTriple[0];
            var indexY = integerTriple[1];
            var indexZ = integerTriple[2];

            // Avatar and device settings are written with the same fixed values for every 3D
            // surface.
            lines_value.Add("AVATAREVAC");
            lines_value.Add("0");

            lines_value.Add("DEVICEVECTORDIMENSIONS");
            lines_value.Add(" 1.000000 0.100000 0.200000 0.200000");
            lines_value.Add("DEVICEBOUNDS");
            lines_value.Add(" 0.000000 1.000000");
            lines_value.Add("DEVICEORIENTATION");
            lines_value.Add(" 0 1.000000");

            lines_value.Add("GRIDPARMS");
            lines_value.Add($"{isVisibleIndexX} {isVisibleIndexY} {isVisibleIndexZ}");
            lines_value.Add($"{indexX} {indexY} {indexZ}");

            double xCenter, yCenter, zCenter, xNormal, yNormal;
            surface.GetGSlicePosition(out xCenter, out yCenter, out zCenter, out xNormal, out yNormal);
            // The centre flag is 1 for the point-and-two-points and the three-points methods.
            // Centre and normal use invariant culture, so the decimal separator is always '.'; the
            // normal has two components.
            int thgslicecenter = surface.IsByPointAndTwoPointsMethod() || surface.IsThreePointsMethod() ? 1 : 0;
            int skip = 0;
            int thgloc = 0;
            int nvectors = 0;
            double[] pSlice = new double[] { xCenter, yCenter, zCenter };
            double[] nSlice = new double[] { xNormal, yNormal };

            lines_value.Add("GSLICEPARMS");
            lines_value.Add($"{thgslicecenter} {skip} {thgloc} {nvectors}");
            lines_value.Add($"{pSlice[0].ToString(CultureInfo.InvariantCulture) } { pSlice[1].ToString(CultureInfo.InvariantCulture) } { pSlice[2].ToString(CultureInfo.InvariantCulture) }");
            lines_value.Add($"{nSlice[0].ToString(CultureInfo.InvariantCulture) } { nSlice[1].ToString(CultureInfo.InvariantCulture) }");

            // The axis naming and scale rules match the 2D writer. The critical values come
            // straight from getCriticalValues, without the MaxParameterValue handling.
            CSMVAxisSettings smvAxis;
            var shortName = surface.SMV_Short_Quantity;
            if (string.IsNullOrEmpty(shortName))
            {
                smvAxis = new CSMVAxisSettings(surface.Quantity);
            }
            else
            {
                smvAxis = new CSMVAxisSettings();
                smvAxis.Quantity = surface.SMV_Short_Quantity;
            }
            if (surface.IsAutoScale && !double.IsNaN(surface.AxisMinAutoscaleValue) && !double.IsNaN(surface.AxisMaxAutoscaleValue))
            {
                smvAxis.setScale(true, surface.AxisMinAutoscaleValue, true, surface.AxisMaxAutoscaleValue);
            }
            else
            {
                smvAxis.setScale(!surface.IsAutoScale, surface.AxisMinValue, !surface.IsAutoScale, surface.AxisMaxValue);
            }

            CSMVRulerSettings rulers = new CSMVRulerSettings { IsShowRulers = surface.IsShowRulers };
            rulers.setBorder(xMin, yMin, zMin, xMax, yMax, zMax);
            var dx = (xMax - xMin) / 5.0;
            var dy = (yMax - yMin) / 5.0;
            var dz = (zMax - zMin) / 5.0;
            rulers.setStep(dx, dy, dz);

            CSMVObjectsSettings settings = new CSMVObjectsSettings();
            settings.IsShowSensor = surface.IsShowSensors;
            settings.IsShowTimeBar = surface.IsShowTimeBar;
            settings.IsolineThickness = surface.IsolineThickness;

            double[] valueRange = new double[2];
            getAxisMinMaxValueFromSMV(surface, ref valueRange);
            settings.AxisMinValue = valueRange[0];
            settings.AxisMaxValue = valueRange[1];

            double minCriticalSMVValue;
            double maxCriticalSMVValue;
            rskFDSSurface.getCriticalValues(surface.Quantity, out minCriticalSMVValue, out maxCriticalSMVValue);
            settings.MinCriticalValue = minCriticalSMVValue;
            settings.MaxCriticalValue = maxCriticalSMVValue;

            settings.IsShowColorBar = surface.IsShowColorBar;

            settings.IsShowAxis = false;
            settings.IsInvertAxis = surface.IsInvertAxis;
            settings.IsIsolineVisible = surface.IsIsolineVisible;
            var lines_sett = settings.getLines();

            var lines_axis = smvAxis.getLines();

            var lines_rul = rulers.getLines();

            // Order in the file: view, fixed device lines, GRIDPARMS, GSLICEPARMS, axis, rulers,
            // object settings, labels.
            lines_value.AddRange(lines_axis);
            lines_value.AddRange(lines_rul);
            lines_value.AddRange(lines_sett);

            //создаем метки - если необходимо
            if (surface.IsShowLabels)
            {
                IFDSSurfaceLabel[] labels = surface.getLabels();
                if (labels != null && labels.Length > 0)
                {
                    lines_value.Add("SHOWLABELS");
                    lines_value.Add(@" 1");
                    foreach (IFDSSurfaceLabel label in labels)
                    {
                        lines_value.Add("LABEL");

                        var strLab = $" {label.X.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.Y.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.Z.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.R.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.G.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.B.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.StartTime.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.EndTime.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{(label.IsUseBackgroundColor ? "1" : "0")} " +
                            $"{(label.IsShowAlways ? "1" : "0")}";

                        lines_value.Add(strLab);
                        lines_value.Add($" {label.Text}");
                    }
                }
            }
            File.WriteAllLines(viewSettingsFileName, lines_value, Encoding.GetEncoding(1251));
        }

        /// <summary>
        /// Rounds val to the nearest multiple of step; a step of 0.001 or less leaves val
        /// unchanged. Math.Round rounds halves to even. Example: 2.25 with step 0.5 gives 4.5,
        /// which rounds to 4, so 2.0; 2.75 gives 5.5, which rounds to 6, so 3.0.
        /// </summary>
        public static double SnapToGrid(double val, double step)
        {
            if (step > 0.001)
            {
                return Math.Round(val / step) * step;
            }
            return val;
        }

        /// <summary>
        /// Maps VISIBILITY, in any letter case, to SOOT VISIBILITY; other quantities pass through
        /// unchanged. A null surface gives an empty string.
        /// </summary>
        private string getSliceQuantity(IFDSSurface surface)
        {
            if (surface == null) return string.Empty;
            string quantity = surface.Quantity;
            if (quantity.Equals("VISIBILITY", StringComparison.InvariantCultureIgnoreCase))
            {
                quantity = @"SOOT VISIBILITY";
            }
            return quantity;
        }

        /// <summary>
        /// Same mapping for 3D surfaces.
        /// </summary>
        private string getSliceQuantity(IFDS3DSurface surface)
        {
            if (surface == null) return string.Empty;
            string quantity = surface.Quantity;
            if (quantity.Equals("VISIBILITY", StringComparison.InvariantCultureIgnoreCase))
            {
                quantity = @"SOOT VISIBILITY";
            }
            return quantity;
        }

        /// <summary>x y z -> для SLCF BNDF => поиск нужной плоскоости в SMV</summary>
        private Dictionary<string, string> getAxisString(IFDSSurface surface)
        {
            //LOADSLICE
            //3D SLICE
            //1 -0.813800
            if (surface == null) return null;


            // Keys are mesh numbers as text. Values are '<axis> <position>', with axis 2 for PBY,
            // 3 for PBZ and 1 for PBX or any other name. Cell-centred slices shift the position
            // back by half a cell. Example: PBZ, mesh 2 at 2.0, cell height 0.2, cell centred
            // gives key 2 and the value 3 1.9. For PD, Pe and FireRisk the only key is 0 with no
            // shift. Without alignment the dictionary is empty.
            Dictionary<string, string> results = new Dictionary<string, string>();
            int axisType = 1;
            if (surface.AxisName == "PBY") { axisType = 2; }
            else if (surface.AxisName == "PBZ") { axisType = 3; }

            Dictionary<int, double> slcNo_value;
            double aligned_value;
            double[] grid_align;
            if (GetAlignedPosition(surface, out aligned_value, out grid_align, out slcNo_value))
            {
                foreach (var v in slcNo_value)
                {//№ блока value
                    results.Add($"{v.Key}", $"{axisType} {(v.Value - (surface.IsCellCentered ? grid_align[axisType - 1] / 2.0 : 0.0)).ToString(CultureInfo.InvariantCulture)}");
                }
            }
            return results;
        }

        private string getAxisString(IFDS3DSurface surface)
        {
            // Always axis 1 with XMin in invariant culture, for example 1 -0.5; a null surface
            // gives an empty string.
            if (surface == null) return string.Empty;
            int axisType = 1;
            double xMin = surface.XMin;
            return $"{axisType} {xMin.ToString(CultureInfo.InvariantCulture)}";
        }

        /// <summary>
        /// возвращает координату сетки 
        /// value = (mesh_min + int_min * mesh_step) для axis=x
        /// </summary>
        private double getPosition(IFDSMesh mesh, string axis, int[] ijk)
        {
            // Grid coordinate of the upper slice index along the plane's normal, using ijk[1],
            // ijk[3] or ijk[5] (I2, J2, K2). Example: XMin 0, XMax 10, I 20 and I2 = 7 give 0.5 ·
            // 7 = 3.5. An unknown axis name returns NaN.
            double value = double.NaN;
            if (axis.Equals("PBX", StringComparison.InvariantCultureIgnoreCase))
            {
                value = mesh.XMin + (mesh.XMax - mesh.XMin) / mesh.I * ijk[1];
            }
            else if (axis.Equals("PBY", StringComparison.InvariantCultureIgnoreCase))
            {
                value = mesh.YMin + (mesh.YMax - mesh.YMin) / mesh.J * ijk[3];
            }
            else if (axis.Equals("PBZ", StringComparison.InvariantCultureIgnoreCase))
            {
                value = mesh.ZMin + (mesh.ZMax - mesh.ZMin) / mesh.K * ijk[5];
            }
            return value;
        }

        /// <summary>
        /// возвращает координату сетки 
        /// value = (mesh_min + int_min * mesh_step) для axis=x
        /// </summary>
        private void getPosition(double XMin, double XMax, double YMin, double YMax, double ZMin, double ZMax, int I, int J, int K, int[] ijk, double[] xyz)
        {
            // The same formula on all three axes at once, writing the results into xyz, which must
            // hold three elements.
            xyz[0] = XMin + (XMax - XMin) / I * ijk[1];
            xyz[1] = YMin + (YMax - YMin) / J * ijk[3];
            xyz[2] = ZMin + (ZMax - ZMin) / K * ijk[5];
        }

        /// <summary>aligned_value выравненная поверхность значения XB малые отличия (например, 6.019999-6.02)
        /// uses SMV file</summary>
        /// <returns>true есть SLCF нормальная поверхость в нормальном положении должна быть 1, 1-0.5dx</returns>
        //3D SMOKE
        //1 0.000000  #2
        //SLCF 1403     1 !2,3,1, 8, 4,23
        //TEMPERATURE
        //3D SMOKE
        //19  0.000000
        private bool GetAlignedPosition(IFDSSurface surface, out double aligned_value, out double[] grid_align, out Dictionary<int, double> slcNo_value)
        {
            //# s13 -  With a block number of unity, the relevant dimension needs to correspond to an open face ... #2
            //& i1 i2 ... In this case there are three possible values... I1, I2, J1, J2, K1 and K2 for (x1,x2, y1, y2, z1 and z2) respectively...
            bool hasAlignment = false;
            // PD, Pe and FireRisk are not aligned to any mesh grid. The result is the raw
            // SurfacePosition under key 0 with zero grid steps, and true is returned without
            // reading the .smv.
            if (surface.Quantity == "PD" || surface.Quantity == "Pe" || surface.Quantity == "FireRisk")
            {

                aligned_value = 0.0;
                grid_align = new double[3];
                slcNo_value = new Dictionary<int, double>();

                slcNo_value.Add(0, surface.SurfacePosition);
                //нельзя  белаться на сетку определенного MESH
                hasAlignment = true;
            }
            else
            {
                // Other quantities: the case .smv is scanned for SLC entries of this quantity and
                // slice index. Each mesh keeps its slice position nearest to SurfacePosition; the
                // overall nearest becomes aligned_value, and that mesh's cell sizes fill
                // grid_align. Returns true only when a mesh was matched. Read or parse errors are
                // swallowed and return false.
                aligned_value = 0.0;
                grid_align = new double[3];
                slcNo_value = new Dictionary<int, double>();
                try
                {
                    if (surface == null) return hasAlignment;
                    IScenario scenario = surface.getObjectCast<IScenario>();
                    if (scenario == null) return hasAlignment;
                    string projectFileName = getFdsProjectFileName(scenario);
                    string smvFileName = Path.GetDirectoryName(projectFileName) + @"\" + Path.GetFileNameWithoutExtension(projectFileName) + @".smv";

                    if (File.Exists(smvFileName))
                    {
                        string[] smv_lines = File.ReadAllLines(smvFileName);
                        //extract from SMV file
                        List<IFDSMesh> lines = new List<IFDSMesh>();
                        scenario.getAllChildsCast<IFDSMesh>(lines);

                        //ищем все SLICF с интересущей нас поверхностью
                        List<string> slcf_lines = new List<string>();
                        for (int l = 0; l < smv_lines.Length; l++)
                        {
                            var line = smv_lines[l];
                            // An SLC entry is its header line followed by a file-name line and a
                            // quantity line. l += 2 jumps to the quantity line, so the outer loop
                            // also skips those two lines.
                            if (line.IndexOf("SLC") == 0 && line.IndexOf('&') > 0 && smv_lines.Length > l + 2)
                            {//SLCF
                                l += 2; //ijk 
                                string line_quantity = smv_lines[l].Trim();
                                if (surface.Quantity.Equals(line_quantity, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    int index = ParseSLCFIndex(line);
                                    // A slice is kept when either index is -1 or the two indices
                                    // are equal.
                                    if (surface.SLCFIndex == -1 || index == -1 || index == surface.SLCFIndex)
                                    {                                        
                                        slcf_lines.Add(line);
                                    }
                                }
                            }
                        }

                        IFDSMesh mesh = null;
                        double bestValue = 0;

                        foreach (var slcf_line in slcf_lines)
                        {//тут уже есть Мэши
                            var MESH_mesh = slcf_line.Substring(slcf_line.IndexOf(' '), slcf_line.IndexOf('&') - slcf_line.IndexOf(' '));

                            if (MESH_mesh.Contains("#"))
                            {
                                MESH_mesh = MESH_mesh.Substring(0, MESH_mesh.IndexOf("#"));
                            }
                            int MESH_number = int.Parse(MESH_mesh.Trim());

                            IFDSMesh m = null;
                            // Mesh numbers map to scenario meshes through MeshIndex. Numbers below
                            // 1, and numbers without a matching mesh, are skipped.
                            if (MESH_number >= 1)
                            {
                                IFDSMesh[] lines_number = lines.FindAll(m1 => m1.MeshIndex == MESH_number).ToArray();
                                m = lines_number.FirstOrDefault();
                            }

                            if (m != null)
                            {
                                // The first usable entry seeds both the best value and its mesh's
                                // dictionary entry. An entry whose indices cannot be parsed leaves
                                // the next entry to do this.
                                if (mesh == null)
                                {
                                    int[] ijk = parseIJK(slcf_line);
                                    if (ijk != null)
                                    {//найден 1 mesh - нашли ijk в mesh
                                        mesh = m;
                                        bestValue = getPosition(mesh, surface.AxisName, ijk);
                                        slcNo_value.Add(MESH_number, bestValue);
                                    }
                                    continue;
                                }

                                int[] ijk2 = parseIJK(slcf_line);
                                if (ijk2 != null)
                                {
                                    double value = getPosition(m, surface.AxisName, ijk2);
                                    double diff1 = Math.Abs(surface.SurfacePosition - value);
                                    double diff0 = Math.Abs(surface.SurfacePosition - bestValue);
                                    // A mesh with several slices of the quantity keeps the one
                                    // nearest the position.
                                    if (!slcNo_value.ContainsKey(MESH_number) || diff1 < Math.Abs(surface.SurfacePosition - slcNo_value[MESH_number]))
                                        slcNo_value[MESH_number] = value;
                                    if (diff1 < diff0)
                                    {
                                        mesh = m;
                                        bestValue = value;
                                    }
                                }
                            }
                        }

                        // Cell sizes of the mesh nearest to the position; for example, XMin 0,
                        // XMax 10 and I 20 give 0.5 in grid_align[0].
                        if (mesh != null)
                        {
                            aligned_value = bestValue;

                            grid_align[0] = (mesh.XMax - mesh.XMin) / mesh.I;
                            grid_align[1] = (mesh.YMax - mesh.YMin) / mesh.J;
                            grid_align[2] = (mesh.ZMax - mesh.ZMin) / mesh.K;
                            hasAlignment = true;
                        }
                    }
                }
                catch (Exception ex)
                { }
            }


            return hasAlignment;
        }

        /// <summary>
        /// Index of the grid line nearest to value, counted from Min: value − Min plus half a step,
        /// divided by step and truncated toward zero. Example: Min 0, step 0.25 and value 1.1 give
        /// 1.225/0.25 = 4.9, so index 4.
        /// </summary>
        private int GetMeshIndex(double Min, double Max, double step, double value)
        {
            double absStep = step;
            int result = (int)((value - Min + absStep / 2) / step);

            return result;
        }

        /// <returns>(I1, I2, J1, J2, K1 and K2) for (x1,x2, y1, y2, z1 and z2)...for MESH</returns>
        private int[] parseIJK(string line)
        {
            //SLCF 678   ! 2, 3, 1, 13, 15, 24 
            try
            {
                // Reads the six integers between '&' and '!', or up to the line end when there is
                // no '!'. Any other count, or a non-integer, gives null. Example: SLCF 2 & 11 11 1
                // 27 8 24 ! 1 gives [11, 11, 1, 27, 8, 24], read as I1, I2, J1, J2, K1, K2.
                int index1 = line.IndexOf('&') + 1;
                int index2 = line.IndexOf('!');
                if (index2 < 0) index2 = line.Length;
                int len = index2 - index1;
                string[] ijk_str = line.Substring(index1, len).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                if (ijk_str.Length == 6)
                {
                    int[] ijk = new int[6];
                    for (int i = 0; i < ijk_str.Length; i++)
                    {
                        ijk[i] = int.Parse(ijk_str[i]);
                    }
                    return ijk;
                }
            }
            catch
            { }
            return null;
        }

        /// <summary>способа 1 (работает при условии, что поверхность проходит через ячейку MESH
        /// далеко это или нет не определяется)
        /// uses SMV file</summary>
        /// <returns>true, если найдены индексы по всем трем осям</returns>
        //3D SMOKE
        //1 0.000000  #2
        //SLCF 1403     1 !2,3,1, 8, 4,23
        private bool GetAlignedPosition(IFDS3DSurface surface, out int[] xyz_plot)
        {
            // Finds integer grid indices for the surface's X, Y and Z positions. Matching SLC
            // entries are gathered as for 2D surfaces. A first pass builds the union extent of
            // their meshes and the largest upper index on each axis. If the surface box lies
            // inside that union, every axis uses the last matching mesh; otherwise each axis uses
            // the last mesh whose extent contains the position on that axis. Returns true only
            // when all three axes found a mesh.
            bool hasAlignment = false;
            double[] val_aligned = new double[] { surface.SurfacePositionX, surface.SurfacePositionY, surface.SurfacePositionZ };
            // xyz_plot is allocated before the try, so callers get zeros on every axis that found
            // nothing.
            xyz_plot = new int[3];
            try
            {
                if (surface == null) return hasAlignment;

                IScenario scenario = surface.getObjectCast<IScenario>();
                if (scenario == null) return hasAlignment;
                string projectFileName = getFdsProjectFileName(scenario);
                string smvFileName = Path.GetDirectoryName(projectFileName) + @"\" + Path.GetFileNameWithoutExtension(projectFileName) + @".smv";

                if (File.Exists(smvFileName))
                {
                    string[] smv_lines = File.ReadAllLines(smvFileName);
                    //extract from SMV file
                    List<IFDSMesh> lines = new List<IFDSMesh>();
                    scenario.getAllChildsCast<IFDSMesh>(lines);

                    //ищем все SLICF с интересущей нас поверхностью
                    List<string> slcf_lines = new List<string>();
                    for (int l = 0; l < smv_lines.Length; l++)
                    {
                        var line = smv_lines[l];

                        if (line.IndexOf("SLC") == 0 && line.IndexOf('&') > 0 && smv_lines.Length > l + 2)
                        {
                            l += 2; //ijk 
                            string line_quantity = smv_lines[l].Trim();
                            if (surface.Quantity.Equals(line_quantity, StringComparison.InvariantCultureIgnoreCase))
                            {
                                //surface.SLCFIndex -> отфильтровать номер блока
                                int index = ParseSLCFIndex(line);
                                if (surface.SLCFIndex == -1 || index == -1 || index == surface.SLCFIndex)
                                {
                                    slcf_lines.Add(line);
                                }
                            }
                        }
                    }

                    //SLCF 678   ! 2, 3, 1, 13, 15, 24 
                    IFDSMesh meshModel = null;

                    IFDSMesh meshI = null; IFDSMesh meshJ = null; IFDSMesh meshK = null;

                    double[] mesh_X = new double[] { double.NaN, double.NaN };
                    double[] mesh_Y = new double[] { double.NaN, double.NaN };
                    double[] mesh_Z = new double[] { double.NaN, double.NaN };
                    int mesh_maxII = -1;
                    int mesh_maxJJ = -1;
                    int mesh_maxKK = -1;

                    foreach (var slcf_line in slcf_lines)
                    {//тут уже есть Мэши
                        var MESH_mesh = slcf_line.Substring(slcf_line.IndexOf(' '), slcf_line.IndexOf('&') - slcf_line.IndexOf(' '));

                        if (MESH_mesh.Contains("#"))
                        {
                            MESH_mesh = MESH_mesh.Substring(0, MESH_mesh.IndexOf("#"));
                        }
                        int MESH_number = int.Parse(MESH_mesh.Trim());

                        IFDSMesh mesh = null;
                        if (MESH_number >= 1)
                        {
                            IFDSMesh[] lines_number = lines.FindAll(m1 => m1.MeshIndex == MESH_number).ToArray();
                            mesh = lines_number.FirstOrDefault();
                        }

                        if (mesh != null)
                        {
                            int[] ijk = parseIJK(slcf_line);
                            if (ijk != null)
                            {//ищем минимальный 

                                // The upper indices I2, J2 and K2 feed the running maxima of index
                                // per axis.
                                FindMeshMinMaxValue((double)mesh.XMin, (double)mesh.XMax, ijk[1], ref mesh_X[0], ref mesh_X[1], ref mesh_maxII);
                                FindMeshMinMaxValue((double)mesh.YMin, (double)mesh.YMax, ijk[3], ref mesh_Y[0], ref mesh_Y[1], ref mesh_maxJJ);
                                FindMeshMinMaxValue((double)mesh.ZMin, (double)mesh.ZMax, ijk[5], ref mesh_Z[0], ref mesh_Z[1], ref mesh_maxKK);

                            }
                        }
                    }


                    //выводим Xb по блоку, который участвует в расчетах
                    foreach (var slcf_line in slcf_lines)
                    {//тут уже есть Мэши
                        var MESH_mesh = slcf_line.Substring(slcf_line.IndexOf(' '), slcf_line.IndexOf('&') - slcf_line.IndexOf(' '));

                        if (MESH_mesh.Contains("#"))
                        {
                            MESH_mesh = MESH_mesh.Substring(0, MESH_mesh.IndexOf("#"));
                        }
                        int MESH_number = int.Parse(MESH_mesh.Trim());

                        IFDSMesh mesh = null;
                        if (MESH_number >= 1)
                        {
                            IFDSMesh[] lines_number = lines.FindAll(m1 => m1.MeshIndex == MESH_number).ToArray();
                            mesh = lines_number.FirstOrDefault();
                        }

                        if (mesh != null)
                        {
                            int[] ijk = parseIJK(slcf_line);
                            if (ijk != null)
                            {//is inside minXYZ and maxXYZ

                                double[] mesh_ref = new double[3];
                                getPosition(mesh_X[0], mesh_X[1],
                                    mesh_Y[0], mesh_Y[1],
                                    mesh_Z[0], mesh_Z[1],
                                    mesh_maxII, mesh_maxJJ, mesh_maxKK, ijk, mesh_ref);

                                // The test uses only the union extent and the surface box, so when
                                // it passes, the last mesh with parsed indices is the one that is
                                // chosen.
                                if (IsInside(mesh_X[0], mesh_X[1], surface.XMin) && IsInside(mesh_X[0], mesh_X[1], surface.XMax) &&
                                    IsInside(mesh_Y[0], mesh_Y[1], surface.YMin) && IsInside(mesh_Y[0], mesh_Y[1], surface.YMax) &&
                                    IsInside(mesh_Z[0], mesh_Z[1], surface.ZMin) && IsInside(mesh_Z[0], mesh_Z[1], surface.ZMax)
                                    )
                                {
                                    meshModel = mesh;
                                    meshI = mesh;
                                    meshJ = mesh;
                                    meshK = mesh;
                                }
                            }
                        }
                    }


                    if (meshModel == null)
                    {
                        foreach (var slcf_line in slcf_lines)
                        {//тут уже есть Мэши
                            var MESH_mesh = slcf_line.Substring(slcf_line.IndexOf(' '), slcf_line.IndexOf('&') - slcf_line.IndexOf(' '));

                            if (MESH_mesh.Contains("#"))
                            {
                                MESH_mesh = MESH_mesh.Substring(0, MESH_mesh.IndexOf("#"));
                            }
                            int MESH_number = int.Parse(MESH_mesh.Trim());

                            IFDSMesh mesh = null;
                            if (MESH_number >= 1)
                            {
                                IFDSMesh[] lines_number = lines.FindAll(m1 => m1.MeshIndex == MESH_number).ToArray();
                                mesh = lines_number.FirstOrDefault();
                            }

                            if (mesh != null)
                            {
                                int[] ijk = parseIJK(slcf_line);
                                if (ijk != null)
                                {//is inside min and max
                                    // Each axis is handled on its own; when several meshes contain
                                    // the position, the last of them wins.
                                    if (IsInside(mesh.XMin, mesh.XMax, val_aligned[0]))
                                    {
                                        meshI = mesh;
                                    }
                                    if (IsInside(mesh.YMin, mesh.YMax, val_aligned[1]))
                                    {
                                        meshJ = mesh;
                                    }
                                    if (IsInside(mesh.ZMin, mesh.ZMax, val_aligned[2]))
                                    {
                                        meshK = mesh;
                                    }
                                }
                            }
                        }
                    }
                    bool indI = false;
                    bool indJ = false;
                    bool indK = false;
                    if (meshI != null)
                    {
                        // Each index is counted from the union minimum with the chosen mesh's cell
                        // size. Example: union minimum 0, cell 0.25 and position 1.1 give index 4.
                        xyz_plot[0] = GetMeshIndex(mesh_X[0], mesh_X[1], Math.Abs(meshI.XMax - meshI.XMin) / meshI.I, val_aligned[0]);
                        indI = true;
                    }
                    if (meshJ != null)
                    {
                        xyz_plot[1] = GetMeshIndex(mesh_Y[0], mesh_Y[1], Math.Abs(meshJ.YMax - meshJ.YMin) / meshJ.J, val_aligned[1]);
                        indJ = true;
                    }
                    if (meshK != null)
                    {
                        xyz_plot[2] = GetMeshIndex(mesh_Z[0], mesh_Z[1], Math.Abs(meshK.ZMax - meshK.ZMin) / meshK.K, val_aligned[2]);
                        indK = true;
                    }
                    hasAlignment = indI && indJ && indK;
                }
            }
            catch (Exception ex)
            { }
            return hasAlignment;
        }

        //min max value for intrversal from min to max
        private void FindMeshMinMaxValue(double meshMin, double meshMax, int cells, ref double vmin, ref double vmax, ref int cells_max)
        {
            // Widens the running interval [vmin, vmax] by one mesh's extent and raises cells_max
            // to cells; NaN marks an interval not yet started. Example: after meshes 0..5 and
            // 5..12 the interval is 0..12.
            var xmin = Math.Min(meshMin, meshMax);
            var xmax = Math.Max(meshMin, meshMax);
            cells_max = Math.Max(cells_max, cells);
            if (double.IsNaN(vmin))
            {                
                vmin = xmin;

            }
            else
            {
                vmin = Math.Min(vmin, meshMin);//min vales
            }
            if (double.IsNaN(vmax))
            {
                vmax = xmax;
            }
            else
            {
                vmax = Math.Max(vmax, meshMax);
            }
        }

        private bool IsInside(double a, double b, double val)
        {
            // Inclusive test that accepts the two bounds in either order; IsInside(5, 2, 2) is
            // true.
            double min;
            double max;
            if (a > b)
            {
                min = b;
                max = a;
            }
            else
            {
                min = a;
                max = b;
            }
            return (val >= min && val <= max);
        }

        private bool IsInside(IFDS3DSurface surface, double[] val_mesh)
        {
            // True when each coordinate of val_mesh lies within the surface's box on that axis,
            // bounds included.
            return
                IsInside(surface.XMin, surface.XMax, val_mesh[0]) &&
                IsInside(surface.YMin, surface.YMax, val_mesh[1]) &&
                IsInside(surface.ZMin, surface.ZMax, val_mesh[2]);
        }

        private string[] getSliceFilesForProject(string slicesPath, string projectName)
        {
            // Lists the *.sf files in slicesPath whose names start with the project name or with
            // the encoded form from getEncodedFileNameWithoutPath. This is a prefix test only, so
            // a project named case also picks up case2_1.sf.
            var encodedProjectName = CCommonFunctions.getEncodedFileNameWithoutPath(projectName);
            List<string> files = new List<string>();

            var slices = Directory.GetFiles(slicesPath, "*.sf");
            foreach (string slice in slices)
            {
                string filenameHead = Path.GetFileName(slice);
                if (filenameHead.StartsWith(projectName) || filenameHead.StartsWith(encodedProjectName))
                {
                    files.Add(slice);
                }
            }

            return files.ToArray();
        }

        /// <summary>Копирует файл SMV, дописывая сведения о недостающих сечениях</summary>
        private void updateSmokeViewFile(string sourceFileName, string destinationFileName)
        {
            // Copies the source .smv line by line to destinationFileName in code page 1251 and
            // adds SLCF entries for slice files on disk that it does not list. If the plain source
            // is missing, its encoded name is tried. Slice files are still searched by the plain
            // folder and name. A blank or missing source does nothing.
            if (string.IsNullOrWhiteSpace(sourceFileName)) return;

            var sourceFilePath = Path.GetDirectoryName(sourceFileName);
            var projectFileName = Path.GetFileNameWithoutExtension(sourceFileName);

            if (!File.Exists(sourceFileName))
            {
                sourceFileName = CCommonFunctions.getEncodedFileName(sourceFileName);
            }

            if (!File.Exists(sourceFileName)) return;

            var sliceFiles = getSliceFilesForProject(sourceFilePath, projectFileName);

            List<CSlice> slices = createSlicesForFiles(sliceFiles);

            using (FileStream inFileStream = new FileStream(sourceFileName, FileMode.Open))
            {
                using (StreamReader inFile = new StreamReader(inFileStream))
                {
                    using (FileStream outputFileStream = new FileStream(destinationFileName, FileMode.Create))
                    {
                        using (StreamWriter outFile = new StreamWriter(outputFileStream, Encoding.GetEncoding(1251)))
                        {
                            // currentSlices collects a run of SLCF blocks that directly follow
                            // each other. state counts the lines of the current block: the header
                            // is 0 and the next four lines are 1 to 4 (file, quantity, short name,
                            // units), the layout addSliceInfo writes.
                            List<CSlice> currentSlices = null;
                            CSlice currentSlice = null;
                            int state = 0;
                            string smvLine;
                            while ((smvLine = inFile.ReadLine()) != null)
                            {
                                // A header line starts a run or extends the current one.
                                if (smvLine.StartsWith("SLCF") || smvLine.StartsWith("SLCС"))
                                {
                                    state = 0;
                                    currentSlice = new CSlice();
                                    if (currentSlices == null)
                                    {
                                        currentSlices = new List<CSlice>();
                                    }
                                    currentSlices.Add(currentSlice);
                                    CSliceFileParser.parseSMVFileSliceLine(smvLine, currentSlice, state++);
                                }
                                else if (currentSlice != null)
                                {
                                    if (state < 5)
                                    {
                                        CSliceFileParser.parseSMVFileSliceLine(smvLine, currentSlice, state++);
                                    }
                                    else
                                    {
                                        // The first line after a complete block that is not a
                                        // header ends the run. Before that line is copied, every
                                        // slice file found on disk is inserted if its MeshIndex
                                        // equals that of the run's last block and its file name is
                                        // not yet in the run.
                                        if (currentSlices != null)
                                        {
                                            foreach (var slice in slices)
                                            {
                                                if (slice.MeshIndex == currentSlice.MeshIndex &&
                                                    !currentSlices.Any(s => s.SliceFileName.Equals(slice.SliceFileName, StringComparison.InvariantCultureIgnoreCase)))
                                                {
                                                    addSliceInfo(outFile, slice);
                                                }
                                            }
                                        }
                                        currentSlices = null;
                                        currentSlice = null;
                                    }
                                }
                                // Every source line is copied unchanged. Inserted entries go in
                                // front of the line that ended the run.
                                outFile.WriteLine(smvLine);
                            }
                            // A run still open at the end of the file gets its missing entries
                            // appended at the end.
                            if (currentSlice != null && currentSlices != null)
                            {
                                foreach (var slice in slices)
                                {
                                    if (slice.MeshIndex == currentSlice.MeshIndex &&
                                        !currentSlices.Any(s => s.SliceFileName.Equals(slice.SliceFileName, StringComparison.InvariantCultureIgnoreCase)))

                                    {
                                        addSliceInfo(outFile, slice);
                                    }
                                }
                                currentSlices = null;
                                currentSlice = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a five-line SLCF entry in the layout updateSmokeViewFile reads. The header is
        /// SLCF and the mesh index, then " &amp;" and I1 I2 J1 J2 K1 K2, each field padded by
        /// getFixedLineString(6). After it come the file name, quantity, short name and units, each
        /// on its own line with a leading space.
        /// </summary>
        private void addSliceInfo(StreamWriter writer, CSlice slice)
        {
            if (writer == null) return;
            if (slice == null) return;

            var sliceCmd = "SLCF" + slice.MeshIndex.ToString().getFixedLineString(6) + " &"
                + slice.I1.ToString().getFixedLineString(6)
                + slice.I2.ToString().getFixedLineString(6)
                + slice.J1.ToString().getFixedLineString(6)
                + slice.J2.ToString().getFixedLineString(6)
                + slice.K1.ToString().getFixedLineString(6)
                + slice.K2.ToString().getFixedLineString(6);

            writer.WriteLine(sliceCmd);
            writer.WriteLine(" " + slice.SliceFileName);
            writer.WriteLine(" " + slice.Quantity);
            writer.WriteLine(" " + slice.ShortName);
            writer.WriteLine(" " + slice.Units);
        }

        private List<CSlice> createSlicesForFiles(string[] sliceFiles)
        {
            // Parses each slice file with CSliceFileParser.readFile(file, true); files for which
            // it returns null are left out.
            var slices = new List<CSlice>();

            var parser = new CSliceFileParser();
            foreach (string file in sliceFiles)
            {
                var slice = parser.readFile(file, true);
                if (slice != null)
                {
                    slices.Add(slice);
                }
            }
            return slices;
        }

        private void updateSliceResourceList(IQuery query)
        {
            // Operation 4147: replaces the surface manager's resource paths with the .sf files
            // found next to the FDS file named by FdsFileName. All checks run before
            // removeAllResourcePaths, so a missing scenario, manager, property, file or folder
            // leaves the old list untouched. A folder without slice files leaves the list empty.
            var scenario = query.getParameter<IScenario>("Scenario", null);
            if (scenario == null) return;
            var manager = scenario.getChildCast<IFDSSurfaceManager>();
            if (manager == null) return;
            CResourceListProperty rslProperty = manager.getProperty<CResourceListProperty>();
            if (rslProperty == null) return;

            var projectFileName = scenario.FdsFileName;
            if (string.IsNullOrWhiteSpace(projectFileName)) return;
            projectFileName = LongPathHelper.GetCompatibleLongOrShortPath(projectFileName);

            if (!File.Exists(projectFileName)) return;
            var projectFilePath = Path.GetDirectoryName(projectFileName);
            if (!Directory.Exists(projectFilePath)) return;

            rslProperty.removeAllResourcePaths();

            var projectName = Path.GetFileNameWithoutExtension(projectFileName);
            var sliceFiles = getSliceFilesForProject(projectFilePath, projectName);
            foreach (string sliceFile in sliceFiles)
            {
                rslProperty.setResourcePath(sliceFile);
            }
        }

        private void exportSmokeViewImages(IReportSurfaceImage surf_img)
        {
            // Same launch as for a surface, but the script comes from the image, so only its frame
            // time is rendered. The record stores the linked surface, which the report-mode
            // callback compares with the image's LinkedObject.
            if (surf_img == null) return;
            IFDSObject surf = surf_img.LinkedObject as IFDSObject;
            if (surf == null) return;

            string script_file_name = createSmokeViewScript(surf_img);
            if (string.IsNullOrWhiteSpace(script_file_name) || File.Exists(script_file_name) == false)
            {
                return;
            }

            string smokeViewPath = ConfigBus.getParameter<string>("SmokeViewPath", ConfigBus.SmokeViewPathDefaultPath);
            string fds_project_path = Path.GetDirectoryName(getProjectFileName(surf)) + @"\" + Path.GetFileNameWithoutExtension(script_file_name);
            try
            {
                SetSmokeViewWindowSize(fds_project_path);

                Process proc = new Process();
                proc.StartInfo.FileName = smokeViewPath;
                proc.StartInfo.Arguments = @"-runscript " + "\"" + fds_project_path + "\"";
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                proc.EnableRaisingEvents = true;
                proc.Exited += proc_Exited;
                lock (procs_data)
                {
                    procs_data.Add(new PracessData() { Process = proc, Object = surf, CallBack = callBack });
                }
                proc.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private string createSmokeViewScript(IReportSurfaceImage surf_img)
        {
            // Chooses the 2D or 3D writer from the type of LinkedObject; any other type gives an
            // empty name. surf_img itself must not be null.
            string Result = string.Empty;
            IFDSObject surf = surf_img.LinkedObject as IFDSObject;

            Result = surf is IFDSSurface
                ? createSmokeViewScript2D(surf_img)
                : surf is IFDS3DSurface
                    ? createSmokeViewScript3D(surf_img)
                    : string.Empty;

            return Result;
        }

        private string createSmokeViewScript2D(IReportSurfaceImage surf_img)
        {
            // Same preparation and slice-loading lines as createSmokeViewScript(IFDSSurface), but
            // the view file comes from createViewSettingsFile2D. The frame list holds only the
            // image's FrameTime, so exactly one image is rendered. Example: FrameTime 120 gives
            // SETTIMEVAL 120 and an image named <quantity>_00120.
            IFDSSurface surface = surf_img.LinkedObject as IFDSSurface;
            if (surface == null) return string.Empty;
            IScenario scenario = surface.getObjectCast<IScenario>();
            string scriptFileName = getScriptFileName(surface);
            List<string> scripts = new List<string>();
            string renderDirectory = Path.GetDirectoryName(scriptFileName) + @"\" + surface.RenderDirectory;

            if (!Directory.Exists(renderDirectory))
            {
                try
                {
                    Directory.CreateDirectory(renderDirectory);
                }
                catch
                {
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, $"Не возможно создать каталог {renderDirectory}. Импорт не выполнен.");
                    return string.Empty;
                }
            }
            else if (surface.IsNeedDeleteOldFiles)
            {
                string[] oldImages = Directory.GetFiles(renderDirectory, "*.png");
                foreach (string image in oldImages)
                {
                    File.Delete(image);
                }
            }

            //по каждой поверхности создавать файл ini - 
            //чтобы потом сгруппировать их вместе
            createViewSettingsFile2D(surf_img);
            copySmokeViewFile(surface);

            string viewSettingsFileName = getViewSettingsFileName(surface);
            if (File.Exists(viewSettingsFileName) == false)
            {
                File.WriteAllText(viewSettingsFileName, string.Empty);
            }

            string requiredBlockName = "view 2";
            string quantity = getSliceQuantity(surface);
            Dictionary<string, string> axis_str = getAxisString(surface);
            var isInvertAxis = surface.IsInvertAxis;

            scripts.Add(@"RENDERDIR");
            scripts.Add(@".\" + surface.RenderDirectory);
            if (!string.IsNullOrWhiteSpace(requiredBlockName))
            {
                scripts.Add("LOADINIFILE");
                scripts.Add(Path.GetFileName(viewSettingsFileName));
            }
            var files = surface.SF_FileName.Split(';');

            if (files.Length > 1)
            {
                foreach (var f in files)
                {
                    var sub = f.Split('_');
                    int slice_no;
                    if (sub.Length > 2 && int.TryParse(sub[sub.Length - 2], out slice_no))
                    {
                        string key = $"{slice_no}";
                        scripts.Add("LOADSLICEM");
                        scripts.Add(surface.IsCellCentered ? quantity + "(cell centered)" : quantity);
                        if (axis_str == null || axis_str.ContainsKey(key) == false)
                        {
                            scripts.Add(string.Empty);
                        }
                        else
                        {
                            scripts.Add(axis_str[key]);
                        }
                        scripts.Add(key);
                    }
                }
            }
            else
            {
                scripts.Add("LOADSLICE");
                scripts.Add(surface.IsCellCentered ? quantity + "(cell centered)" : quantity);
                if (axis_str == null || axis_str.Count == 0)
                {
                    scripts.Add(string.Empty);
                }
                else
                {
                    scripts.Add(axis_str.FirstOrDefault().Value);
                }
            }

            scripts.Add("SETVIEWPOINT");
            scripts.Add(requiredBlockName);
            List<int> timeVals = new List<int>();
            var images = new List<IReportSurfaceImage>();

            images.Add(surf_img);
            var isNewTimeVals = false;
            for (int i = 0; i < images.Count; i++)
            {
                int time = images[i].FrameTime;
                if (!timeVals.Contains(time))
                {
                    timeVals.Add(time);
                    isNewTimeVals = true;
                }
            }
            if (isNewTimeVals)
            {
                timeVals.Sort();
            }

            foreach (int t in timeVals)
            {
                scripts.Add("SETTIMEVAL");
                scripts.Add(t.ToString());
                scripts.Add("RENDERONCE");
                string fileNameImage;
                if (surface.IsAddPositionToImageName)
                {
                    fileNameImage = quantity + "_" + surface.SurfacePosition.ToDoubleString("0.##") + "_" + t.ToString("00000");
                }
                else
                {
                    fileNameImage = quantity + "_" + t.ToString("00000");
                }

                scripts.Add(fileNameImage);
            }
            scripts.Add("UNLOADALL");
            scripts.Add("EXIT");
            File.WriteAllLines(scriptFileName, scripts, Encoding.GetEncoding(1251));

            return scriptFileName;
        }

        private string createSmokeViewScript3D(IReportSurfaceImage surf_img)
        {
            // Single-frame 3D writer: one LOADSLICE at axis 1 with XMin, the view file from
            // createViewSettingsFile3D, and only the image's FrameTime.
            IFDS3DSurface surface = surf_img.LinkedObject as IFDS3DSurface;
            if (surface == null) return string.Empty;
            IScenario scenario = surface.getObjectCast<IScenario>();
            string scriptFileName = getScriptFileName(surface);
            List<string> scripts = new List<string>();
            string renderDirectory = Path.GetDirectoryName(scriptFileName) + @"\" + surface.RenderDirectory;

            if (!Directory.Exists(renderDirectory))
            {
                try
                {
                    Directory.CreateDirectory(renderDirectory);
                }
                catch
                {
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, $"Не возможно создать каталог {renderDirectory}. Импорт не выполнен.");
                    return string.Empty;
                }
            }
            else if (surface.IsNeedDeleteOldFiles)
            {
                string[] oldImages = Directory.GetFiles(renderDirectory, "*.png");
                foreach (string image in oldImages)
                {
                    File.Delete(image);
                }
            }

            //по каждой поверхности создавать файл ini - 
            //чтобы потом сгруппировать их вместе
            createViewSettingsFile3D(surf_img);
            copySmokeViewFile(surface);

            string viewSettingsFileName = getViewSettingsFileName(surface);
            if (File.Exists(viewSettingsFileName) == false)
            {
                File.WriteAllText(viewSettingsFileName, string.Empty);
            }

            string requiredBlockName = "view 2";
            string quantity = getSliceQuantity(surface);
            string axisStr = getAxisString(surface);
            var isInvertAxis = surface.IsInvertAxis;

            scripts.Add(@"RENDERDIR");
            scripts.Add(@".\" + surface.RenderDirectory);
            if (!string.IsNullOrWhiteSpace(requiredBlockName))
            {
                scripts.Add("LOADINIFILE");
                scripts.Add(Path.GetFileName(viewSettingsFileName));
            }

            scripts.Add("LOADSLICE");
            scripts.Add(surface.IsCellCentered ? quantity + "(cell centered)" : quantity);
            scripts.Add(axisStr);

            scripts.Add("SETVIEWPOINT");
            scripts.Add(requiredBlockName);
            List<int> timeVals = new List<int>();
            var images = new List<IReportSurfaceImage>();

            images.Add(surf_img);
            var isNewTimeVals = false;
            for (int i = 0; i < images.Count; i++)
            {
                int time = images[i].FrameTime;
                if (!timeVals.Contains(time))
                {
                    timeVals.Add(time);
                    isNewTimeVals = true;
                }
            }
            if (isNewTimeVals)
            {
                timeVals.Sort();
            }

            foreach (int t in timeVals)
            {
                scripts.Add("SETTIMEVAL");
                scripts.Add(t.ToString());
                scripts.Add("RENDERONCE");
                string fileNameImage;
                if (surface.IsAddPositionToImageName)
                {
                    fileNameImage = quantity + "_" + surface.SurfacePositionForFileName + "_" + t.ToString("00000");
                }
                else
                {
                    fileNameImage = quantity + "_" + t.ToString("00000");
                }
                scripts.Add(fileNameImage);
            }
            scripts.Add("UNLOADALL");
            scripts.Add("EXIT");
            File.WriteAllLines(scriptFileName, scripts, Encoding.GetEncoding(1251));

            return scriptFileName;
        }

        private void createViewSettingsFile2D(IReportSurfaceImage surf_img)
        {
            // View file for a 2D report image. Camera and rulers follow
            // createViewSettingsFile(IFDSSurface), but the z clip is a plain snap, isolines are
            // hidden and the colour scale comes from the critical values.
            IFDSSurface surface = surf_img.LinkedObject as IFDSSurface;
            if (surface == null) return;
            double position = surface.SurfacePosition;

            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return;


            var fdsFileName = getFdsProjectFileName(scenario);
            if (string.IsNullOrWhiteSpace(fdsFileName)) return;
            fdsFileName = LongPathHelper.GetCompatibleLongOrShortPath(fdsFileName);


            string viewSettingsFileName = Path.GetDirectoryName(fdsFileName) + @"\" + Path.GetFileNameWithoutExtension(fdsFileName) + @"_" + surface.getFileSuffix() + ".ini";

            //Границы сетки (сцены)
            double maxL = double.NaN;
            double xMin = double.NaN;
            double xMax = double.NaN;
            double yMin = double.NaN;
            double yMax = double.NaN;
            double zMin = double.NaN;
            double zMax = double.NaN;
            double x = 0.0;
            double y = 0.0;
            double z = 0.0;
            List<IFDSMesh> lines = new List<IFDSMesh>();
            scenario.getAllChildsCast<IFDSMesh>(lines);
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i].updateBorder(ref xMin, ref yMin, ref zMin, ref xMax, ref yMax, ref zMax);
            }
            double maximax_x = xMax - xMin;
            double maximax_y = yMax - yMin;
            double maximax_z = zMax - zMin;
            maxL = maximax_x > maximax_y ? maximax_x : maximax_y;
            if (maximax_z > maxL) maxL = maximax_z;
            x = (xMax + xMin) / 2.0 - xMin;
            y = (yMax + yMin) / 2.0 - yMin;
            z = (zMax + zMin) / 2.0 - zMin;
            if (Math.Abs(maxL) > double.Epsilon)
            {
                x /= maxL;
                y /= maxL;
                z /= maxL;
            }
            double[] angles = new double[] { 30, 45, 60, 75, 90 };
            int angleIndex = 2;
            double alpha = angles[angleIndex] / 180.0 * Math.PI;

            CSMVView view = new CSMVView(angleIndex, "view 2");
            view.setCenterPosition(x, y, z);
            double X = x;
            double Y = y;
            double Z = z;
            double hAngle = 0, vAngle = 0, VertPlaneDistance = double.NaN, centerOffset = 0;
            if (surface.AxisName.Equals("PBX", StringComparison.InvariantCultureIgnoreCase))
            {
                VertPlaneDistance = Math.Max(maximax_y, maximax_z) / maxL;
                centerOffset = x;
            }
            else if (surface.AxisName.Equals("PBY", StringComparison.InvariantCultureIgnoreCase))
            {
                VertPlaneDistance = Math.Max(maximax_x, maximax_z) / maxL;
                centerOffset = y;
            }
            else if (surface.AxisName.Equals("PBZ", StringComparison.InvariantCultureIgnoreCase))
            {
                VertPlaneDistance = Math.Max(maximax_x, maximax_y) / maxL;
                centerOffset = z;
            }
            Y = -((VertPlaneDistance / (2.0 * Math.Tan(alpha / 2.0)) + centerOffset)) + surface.CameraShiftY * 2;

            if (surface.IsClip)
            {
                const double clip_delta = 0.001;
                List<double[]> XB = new List<double[]>();
                double[] xyz_step = getGridAlign(surface, ref XB);
                if (surface.AxisName.Equals("PBX", StringComparison.InvariantCultureIgnoreCase))
                {
                    view.IsXYZClipPlane = true;
                    view.IsClipXMin = true;
                    view.ClipXMin = SnapToGrid((double)(position) - xyz_step[0], xyz_step[0]) - clip_delta;
                }
                else if (surface.AxisName.Equals("PBY", StringComparison.InvariantCultureIgnoreCase))
                {
                    view.IsXYZClipPlane = true;
                    view.IsClipYMin = true;
                    view.ClipYMin = SnapToGrid((double)(position) - xyz_step[1], xyz_step[1]) - clip_delta;
                }
                else if (surface.AxisName.Equals("PBZ", StringComparison.InvariantCultureIgnoreCase))
                {
                    view.IsXYZClipPlane = true;
                    view.IsClipZMax = true;
                    // The z clip is one step above the plane, snapped, plus 0.001. Example:
                    // position 1.7 and step 0.4 give 2.1/0.4 = 5.25, which rounds to 5, so 2.0 and
                    // a clip of 2.001.
                    view.ClipZMax = SnapToGrid((double)(position) + xyz_step[2], xyz_step[2]) + clip_delta;
                }
            }

            if (surface.AxisName.Equals("PBX", StringComparison.InvariantCultureIgnoreCase))
            {
                hAngle = 90;
            }
            else if (surface.AxisName.Equals("PBZ", StringComparison.InvariantCultureIgnoreCase))
            {
                vAngle = 90;
            }
            hAngle += surface.AngleOZ;
            vAngle += surface.AngleOX;
            view.setEyePosition(X, Y, Z);
            view.setAngle(hAngle, vAngle);
            var lines_value = view.getLines();

            CSMVAxisSettings smvAxis;
            var shortName = surface.SMV_Short_Quantity;
            if (string.IsNullOrEmpty(shortName))
            {
                smvAxis = new CSMVAxisSettings(surface.Quantity);
            }
            else
            {
                smvAxis = new CSMVAxisSettings();
                smvAxis.Quantity = surface.SMV_Short_Quantity;
            }

            CSMVRulerSettings rulers = new CSMVRulerSettings { IsShowRulers = surface.IsShowRulers };
            rulers.setBorder(xMin, yMin, zMin, xMax, yMax, zMax);
            var dx = (xMax - xMin) / 5.0;
            var dy = (yMax - yMin) / 5.0;
            var dz = (zMax - zMin) / 5.0;
            rulers.setStep(dx, dy, dz);

            CSMVObjectsSettings settings = new CSMVObjectsSettings();
            settings.IsShowSensor = surface.IsShowSensors;
            settings.IsShowTimeBar = surface.IsShowTimeBar;
            settings.IsShowColorBar = surface.IsShowColorBar;
            settings.IsolineThickness = surface.IsolineThickness;

            double[] valueRange = new double[2];
            get2DAxisMinMaxValueFromSMV(surface, ref valueRange);

            settings.AxisMinValue = valueRange[0];
            settings.AxisMaxValue = valueRange[1];

            double minCriticalSMVValue;
            double maxCriticalSMVValue;
            rskFDSSurface.getCriticalValues(surface.Quantity, out minCriticalSMVValue, out maxCriticalSMVValue);
            if (double.IsNaN(surface.MaxParameterValue))
            {
                settings.MinCriticalValue = minCriticalSMVValue;
                settings.MaxCriticalValue = maxCriticalSMVValue;
            }
            else
            {
                settings.MinCriticalValue = double.IsNaN(minCriticalSMVValue) ? surface.MaxParameterValue : minCriticalSMVValue;
                settings.MaxCriticalValue = double.IsNaN(maxCriticalSMVValue) ? surface.MaxParameterValue : maxCriticalSMVValue;
            }

            settings.MinCriticalValue = surface.MaxParameterValue;
            settings.MaxCriticalValue = surface.MaxParameterValue;


            settings.IsShowAxis = false;
            settings.IsInvertAxis = surface.IsInvertAxis;
            settings.IsIsolineVisible = false;

            // Final critical values: the upper one is the detector's threshold when the scenario
            // has an IEvacuationStartTimeDetect child, otherwise surface.MaxParameterValue. The
            // lower one is 20 for TEMPERATURE and 0 otherwise. setScale then gets false for the
            // minimum and true for the maximum.
            IEvacuationStartTimeDetect evacuationDetect = scenario.getChild<IEvacuationStartTimeDetect>() as IEvacuationStartTimeDetect;
            if (evacuationDetect != null)
            {
                settings.MaxCriticalValue = evacuationDetect.GetThresholdValue();
            }
            if (surface.Quantity == "TEMPERATURE")
            {
                settings.MinCriticalValue = 20;
            }
            else
            {
                settings.MinCriticalValue = 0;
            }
            smvAxis.setScale(false, settings.MinCriticalValue, true, settings.MaxCriticalValue);

            var lines_axis = smvAxis.getLines();
            lines_value.AddRange(lines_axis);

            var lines_rul = rulers.getLines();
            lines_value.AddRange(lines_rul);

            var lines_sett = settings.getLines();
            lines_value.AddRange(lines_sett);

            //создаем метки - если необходимо
            if (surface.IsShowLabels)
            {
                IFDSSurfaceLabel[] labels = surface.getLabels();
                if (labels != null && labels.Length > 0)
                {
                    lines_value.Add("SHOWLABELS");
                    lines_value.Add(@" 1");
                    foreach (IFDSSurfaceLabel label in labels)
                    {
                        lines_value.Add("LABEL");

                        var strLab = $" {label.X.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.Y.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.Z.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.R.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.G.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.B.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.StartTime.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.EndTime.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{(label.IsUseBackgroundColor ? "1" : "0")} " +
                            $"{(label.IsShowAlways ? "1" : "0")}";

                        lines_value.Add(strLab);
                        lines_value.Add($" {label.Text}");
                    }
                }
            }

            File.WriteAllLines(viewSettingsFileName, lines_value, Encoding.GetEncoding(1251));
        }

        private void createViewSettingsFile3D(IReportSurfaceImage surf_img)
        {
            // View file for a 3D report image. It uses the layout of
            // createViewSettingsFile(IFDS3DSurface) with isolines hidden and the same
            // critical-value rule as the 2D report image, except that setScale gets true for both
            // ends.
            IFDS3DSurface surface = surf_img.LinkedObject as IFDS3DSurface;
            if (surface == null) return;

            IScenario scenario = surface.getObjectCast<IScenario>();
            if (scenario == null) return;

            var fdsFileName = getFdsProjectFileName(scenario);
            if (string.IsNullOrWhiteSpace(fdsFileName)) return;
            fdsFileName = LongPathHelper.GetCompatibleLongOrShortPath(fdsFileName);
            string viewSettingsFileName = Path.GetDirectoryName(fdsFileName) + @"\" + Path.GetFileNameWithoutExtension(fdsFileName) + @"_" + surface.getFileSuffix() + ".ini";

            //Границы сетки (сцены)
            double maxL = double.NaN;
            double xMin = double.NaN;
            double xMax = double.NaN;
            double yMin = double.NaN;
            double yMax = double.NaN;
            double zMin = double.NaN;
            double zMax = double.NaN;
            double x = 0.0;
            double y = 0.0;
            double z = 0.0;
            List<IFDSMesh> lines = new List<IFDSMesh>();
            scenario.getAllChildsCast<IFDSMesh>(lines);
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i].updateBorder(ref xMin, ref yMin, ref zMin, ref xMax, ref yMax, ref zMax);
            }
            double maximax_x = xMax - xMin;
            double maximax_y = yMax - yMin;
            double maximax_z = zMax - zMin;
            maxL = maximax_x > maximax_y ? maximax_x : maximax_y;
            if (maximax_z > maxL) maxL = maximax_z;
            x = (xMax + xMin) / 2.0 - xMin;
            y = (yMax + yMin) / 2.0 - yMin;
            z = (zMax + zMin) / 2.0 - zMin;
            if (Math.Abs(maxL) > double.Epsilon)
            {
                x /= maxL;
                y /= maxL;
                z /= maxL;
            }
            double[] angles = new double[] { 30, 45, 60, 75, 90 };
            int angleIndex = 2;
            double alpha = angles[angleIndex] / 180.0 * Math.PI;

            CSMVView view = new CSMVView(angleIndex, "view 2");
            view.setCenterPosition(x, y, z);
            double X = x;
            double Y = y;
            double Z = z;
            double hAngle = 0, vAngle = 0, VertPlaneDistance = double.NaN;

            VertPlaneDistance = Math.Max(Math.Max(Math.Max(maximax_y, maximax_z) / maxL, Math.Max(maximax_x, maximax_z) / maxL), Math.Max(maximax_x, maximax_y) / maxL);

            Y = -((VertPlaneDistance / (2.0 * Math.Tan(alpha / 2.0)) + x)) + surface.CameraShiftY * 2;
            hAngle += surface.AngleOZ;
            vAngle += surface.AngleOX;

            view.setEyePosition(X, Y, Z);
            view.setAngle(hAngle, vAngle);
            var lines_value = view.getLines();

            int[] integerTriple;
            GetAlignedPosition(surface, out integerTriple);

            var isVisibleIndexX = surface.IsOrthogonalMethod() && surface.SurfaceVisibleX ? 1 : 0;
            var isVisibleIndexY = surface.IsOrthogonalMethod() && surface.SurfaceVisibleY ? 1 : 0;
            var isVisibleIndexZ = surface.IsOrthogonalMethod() && surface.SurfaceVisibleZ ? 1 : 0;
            var indexX = integerTriple[0];
            var indexY = integerTriple[1];
            var indexZ = integerTriple[2];

            lines_value.Add("AVATAREVAC");
            lines_value.Add("0");

            lines_value.Add("DEVICEVECTORDIMENSIONS");
            lines_value.Add(" 1.000000 0.100000 0.200000 0.200000");
            lines_value.Add("DEVICEBOUNDS");
            lines_value.Add(" 0.000000 1.000000");
            lines_value.Add("DEVICEORIENTATION");
            lines_value.Add(" 0 1.000000");

            lines_value.Add("GRIDPARMS");
            lines_value.Add($"{isVisibleIndexX} {isVisibleIndexY} {isVisibleIndexZ}");
            lines_value.Add($"{indexX} {indexY} {indexZ}");

            double xCenter, yCenter, zCenter, xNormal, yNormal;
            surface.GetGSlicePosition(out xCenter, out yCenter, out zCenter, out xNormal, out yNormal);
            int thgslicecenter = surface.IsByPointAndTwoPointsMethod() || surface.IsThreePointsMethod() ? 1 : 0;
            int skip = 0;
            int thgloc = 0;
            int nvectors = 0;
            double[] pSlice = new double[] { xCenter, yCenter, zCenter };
            double[] nSlice = new double[] { xNormal, yNormal };

            lines_value.Add("GSLICEPARMS");
            lines_value.Add($"{thgslicecenter} {skip} {thgloc} {nvectors}");
            lines_value.Add($"{pSlice[0].ToString(CultureInfo.InvariantCulture) } { pSlice[1].ToString(CultureInfo.InvariantCulture) } { pSlice[2].ToString(CultureInfo.InvariantCulture) }");
            lines_value.Add($"{nSlice[0].ToString(CultureInfo.InvariantCulture) } { nSlice[1].ToString(CultureInfo.InvariantCulture) }");

            CSMVAxisSettings smvAxis;
            var shortName = surface.SMV_Short_Quantity;
            if (string.IsNullOrEmpty(shortName))
            {
                smvAxis = new CSMVAxisSettings(surface.Quantity);
            }
            else
            {
                smvAxis = new CSMVAxisSettings();
                smvAxis.Quantity = surface.SMV_Short_Quantity;
            }

            CSMVRulerSettings rulers = new CSMVRulerSettings { IsShowRulers = surface.IsShowRulers };
            rulers.setBorder(xMin, yMin, zMin, xMax, yMax, zMax);
            var dx = (xMax - xMin) / 5.0;
            var dy = (yMax - yMin) / 5.0;
            var dz = (zMax - zMin) / 5.0;
            rulers.setStep(dx, dy, dz);

            CSMVObjectsSettings settings = new CSMVObjectsSettings();
            settings.IsShowSensor = surface.IsShowSensors;
            settings.IsShowTimeBar = surface.IsShowTimeBar;
            settings.IsolineThickness = surface.IsolineThickness;

            double[] valueRange = new double[2];
            getAxisMinMaxValueFromSMV(surface, ref valueRange);
            settings.AxisMinValue = valueRange[0];
            settings.AxisMaxValue = valueRange[1];

            double minCriticalSMVValue;
            double maxCriticalSMVValue;
            rskFDSSurface.getCriticalValues(surface.Quantity, out minCriticalSMVValue, out maxCriticalSMVValue);
            settings.MinCriticalValue = minCriticalSMVValue;
            settings.MaxCriticalValue = maxCriticalSMVValue;

            settings.IsShowColorBar = surface.IsShowColorBar;

            settings.IsShowAxis = false;
            settings.IsInvertAxis = surface.IsInvertAxis;
            settings.IsIsolineVisible = false;

            // Without a detector, the upper value stays the one getCriticalValues returned.
            IEvacuationStartTimeDetect evacuationDetect = scenario.getChild<IEvacuationStartTimeDetect>() as IEvacuationStartTimeDetect;
            if (evacuationDetect != null)
            {
                settings.MaxCriticalValue = evacuationDetect.GetThresholdValue();
            }
            if (surface.Quantity == "TEMPERATURE")
            {
                settings.MinCriticalValue = 20;
            }
            else
            {
                settings.MinCriticalValue = 0;
            }
            smvAxis.setScale(true, settings.MinCriticalValue, true, settings.MaxCriticalValue);

            var lines_axis = smvAxis.getLines();

            var lines_rul = rulers.getLines();

            var lines_sett = settings.getLines();

            lines_value.AddRange(lines_axis);
            lines_value.AddRange(lines_rul);
            lines_value.AddRange(lines_sett);

            //создаем метки - если необходимо
            if (surface.IsShowLabels)
            {
                IFDSSurfaceLabel[] labels = surface.getLabels();
                if (labels != null && labels.Length > 0)
                {
                    lines_value.Add("SHOWLABELS");
                    lines_value.Add(@" 1");
                    foreach (IFDSSurfaceLabel label in labels)
                    {
                        lines_value.Add("LABEL");

                        var strLab = $" {label.X.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.Y.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.Z.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.R.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.G.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.B.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.StartTime.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{label.EndTime.ToString("0.000000", CultureInfo.InvariantCulture)} " +
                            $"{(label.IsUseBackgroundColor ? "1" : "0")} " +
                            $"{(label.IsShowAlways ? "1" : "0")}";

                        lines_value.Add(strLab);
                        lines_value.Add($" {label.Text}");
                    }
                }
            }
            File.WriteAllLines(viewSettingsFileName, lines_value, Encoding.GetEncoding(1251));
        }

        /// <summary>
        /// One launched SmokeView process, with the surface it renders and the callback captured at
        /// launch, so a later change of the executor's callBack does not reach it.
        /// </summary>
        private class PracessData
        {
            public Action<IFDSObject> CallBack;

            public Process Process { get; set; }

            public IFDSObject Object { get; set; }
        }
    }
}
