/*
 * Imports simulation input and result files into a scenario's object tree, and reads program
 * version labels from output files, each as one operation of a single executor. execute sends each
 * registered operation code to a handler that reads the FileName and optional Scenario query
 * parameters, falling back to an encoded file name and to the model's first scenario. The
 * device-file import parses the input file and matches devices, slices, meshes, REAC, VENT, SURF,
 * MATL and OBST entries by ID against the scenario's objects. It deletes stale objects, fills
 * slice quantities from the .smv file, links devices to calculation points and checks fire-load
 * parameters. The result import turns _devc.csv or _hrr.csv rows into data records sent on the
 * message bus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using telrara.Buses;
using telrara.Common;
using telrara.Data;
using telrara.Executors;
using telrara.Info;
using telrara.Objects;
using FDS;
using FDS.Objects;
using BELRORA.CFAST;
using BELRORA.Helpers;
using rsk.Objects;
using Parser.VELBELIA;
using Parser.VELBELIA.Interfaces;
using Parser.VELBELIA.Objects;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows;
using IFDSSourceObject = FDS.Interfaces.IFDSObject;
using CCommonFunctions = telrara.Common.CCommonFunctions;

namespace rsk.Executors
{
    /// <summary>
    /// Executor answering six operation codes. It holds no state of its own, so each handler works
    /// only from its query, the model in _model and the buses. Objects are created through
    /// CREATE_OBJECT queries and edited with IsChangeNotificationEnabled switched off. Most
    /// failures go to ErrorBus instead of being thrown, but an exception from updateFDSDevice for
    /// an unparsable XB is not caught anywhere in this class.
    /// </summary>
    public class rskImportFDSFileExecutor: CExecutor
    {
        /// <summary>
        /// Operation codes this executor answers. initialize registers each one and execute
        /// switches on the same values, so adding a code means changing both places.
        /// </summary>
        private const int OperationImportFDSFile = 4108;
        private const int OperationImportFDSResultFile = 4109;
        private const int OperationLinkFDSDevicesWithPoints = 4115;
        private const int OperationGetFDSProgramVersion = 4102;
        private const int OperationGetPyrosimProgramVersion = 4103;
        private const int OperationGetVELBELIACalculationProgramName = 4104;

        /// <summary>
        /// Message identifiers for MessageBus.sendMessage. The start code is sent once when a
        /// result-file import begins. The progress code carries the per-line percentages and the
        /// closing summary.
        /// </summary>
        private const int MessageImportStart = 15;
        private const int MessageImportProgress = 16;

        #region Public methods
        /// <summary>
        /// Runs the base initialization first, then registers every operation code so that execute
        /// receives queries carrying them.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            addOperationCode(OperationImportFDSFile);
            addOperationCode(OperationImportFDSResultFile);
            addOperationCode(OperationLinkFDSDevicesWithPoints);
            addOperationCode(OperationGetFDSProgramVersion);
            addOperationCode(OperationGetPyrosimProgramVersion);
            addOperationCode(OperationGetVELBELIACalculationProgramName);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            // A null query, or an operation code outside the six registered ones, is ignored
            // without any error report.
            if (query == null)
                return;

            switch (query.OperationCode)
            {
                case OperationImportFDSFile:
                    importFDSDeviceFile(query);
                    break;
                case OperationImportFDSResultFile:
                    importFDSResultFile(query);
                    break;
                case OperationLinkFDSDevicesWithPoints:
                    linkFDSDevicesWithPoints(query);
                    break;
                case OperationGetFDSProgramVersion:
                    GetFDSProgramVersion(query);
                    break;
                case OperationGetPyrosimProgramVersion:
                    GetPyrosimProgramVersion(query);
                    break;
                case OperationGetVELBELIACalculationProgramName:
                    GetVELBELIACalculationProgramName(query);
                    break;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Reads the version from the .out file beside the given file: the extension of FileName is
        /// replaced with out, so case1.fds becomes case1.out. The result goes into the FDSVersion
        /// query parameter. When the file is missing nothing is set, and a read error is only
        /// logged.
        /// </summary>
        private void GetFDSProgramVersion(IQuery query)
        {
            String fileName = Path.ChangeExtension(query.getParameter<string>("FileName"), "out");
            // A null FileName stays null after ChangeExtension, so this check still rejects a
            // missing parameter.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. FileName is Empty.");
                return;
            }
            // When the plain path does not exist, the name produced by getEncodedFileName is
            // tried, and that form is used for reading from then on. Every handler in this class
            // that takes a FileName starts with this same two-step lookup.
            if (!File.Exists(fileName))
            {
                string encodedFileName = CCommonFunctions.getEncodedFileName(fileName);
                if (!File.Exists(encodedFileName))
                {
                    ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. File " + fileName + " not found.");
                    return;
                }
                fileName = encodedFileName;
            }
            try
            {
                // GetVersionFromFile returns an empty string when no label follows the marker, and
                // that empty value is still stored in the parameter.
                var version = GetFDSVersion(fileName);
                query.setParameter("FDSVersion", version);
            }
            catch (Exception ex)
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. File " + fileName + " parsing error. Message: " + ex.Message);
            }
        }

        /// <summary>
        /// FDS variant: the Version label wins and the Revision label is the fallback.
        /// </summary>
        private string GetFDSVersion(string fileName)
        {
            return GetVersionFromFile(fileName, "Fire Dynamics Simulator", "Version          :", "Revision         :");
        }

        /// <summary>
        /// CFAST variant, which uses a Release Version label in place of Version.
        /// </summary>
        private string GetCFASTVersion(string fileName)
        {
            return GetVersionFromFile(fileName, "CFAST", "Release Version  :", "Revision         :");
        }

        /// <summary>
        /// Passes the same label twice. Because the first label is tested first on each line, the
        /// revision branch of GetVersionFromFile never runs for this variant.
        /// </summary>
        private string GetIntModelVersion(string fileName)
        {
            return GetVersionFromFile(fileName, "IntModel", "Version  :", "Version  :");
        }

        /// <summary>
        /// Scans the file line by line in two phases. Until a line contains fds_marker, nothing
        /// else is looked at. After that, each line is tested first for version1 and then for
        /// version2. Text after version1 is returned at once. Text after version2 is remembered,
        /// with a later version2 line replacing an earlier one, and is returned only if version1
        /// never appears. With no marker at all, the result is an empty string.
        /// </summary>
        private string GetVersionFromFile(string fileName, string fds_marker, string version1, string version2)
        {
            string version1_value = string.Empty;
            // Encoding.Default reads the file with the system's default ANSI code page.
            using (StreamReader sr = new StreamReader(fileName, Encoding.Default))
            {
                string line;
                bool need_find_veersion = false;
                string version2_value = string.Empty;
                while ((line = sr.ReadLine()) != null)
                {
                    if (!need_find_veersion)
                    {
                        if (line.IndexOf(fds_marker) != -1)
                        {
                            need_find_veersion = true;
                        }
                    }
                    else
                    {
                        // version1 is checked before version2 on every line, so a line holding
                        // both yields the version1 value.
                        int index = line.IndexOf(version1);
                        if (index != -1)
                        {
                            // Takes everything after the label and trims it, so a label followed
                            // by ' 6.7.1' gives 6.7.1. The break then ends the scan.
                            version1_value = line.Substring(index + version1.Length).Trim();
                            break;
                        }
                        index = line.IndexOf(version2);
                        if (index != -1)
                        {
                            version2_value = line.Substring(index + version2.Length).Trim();
                            //попытка отсечения странных символов
                            string[] parts = version2_value.Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
                            
                            // Keeps only the first two dash-separated pieces: 6.7.1-0-gabc becomes
                            // 6.7.1-0, and a value without dashes stays whole. Empty pieces are
                            // dropped, so a leading or doubled dash does not produce an empty
                            // part.
                            if (parts.Length>1)
                            {
                                version2_value = parts[0] + "-" + parts[1];
                            }
                            else if (parts.Length>0)
                            {
                                version2_value = parts[0];
                            }
                            else
                            {
                                // Reached only when the value is empty or made of dashes alone.
                                // Cutting at the first dash then leaves an empty string.
                                index = version2_value.IndexOf("-");
                                if (index != -1)
                                {
                                    version2_value = version2_value.Substring(0, version2_value.IndexOf("-"));
                                }
                            }
                            
                        }
                    }
                }
                // Falls back to the last revision value when no version label followed the marker.
                if (String.IsNullOrEmpty(version1_value))
                {
                    version1_value = version2_value;
                }
            }
            return version1_value;
        }

        /// <summary>
        /// Searches the file named in FileName itself, without changing its extension, for a
        /// generator comment and stores the text after it in PyrosimVersion. Each matching line
        /// overwrites the parameter, so the last match in the file wins. With no match, the
        /// parameter is never set.
        /// </summary>
        private void GetPyrosimProgramVersion(IQuery query)
        {
            String fileName = query.getParameter<string>("FileName");
            if (string.IsNullOrWhiteSpace(fileName))
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. FileName is Empty.");
                return;
            }
            if (!File.Exists(fileName))
            {
                string encodedFileName = CCommonFunctions.getEncodedFileName(fileName);
                if (!File.Exists(encodedFileName))
                {
                    ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. File " + fileName + " not found.");
                    return;
                }
                fileName = encodedFileName;
            }
            try
            {
                // The longer marker is listed first. When a line carries the '- Version' suffix,
                // the break after that match keeps the label out of the stored value. The shorter
                // marker catches lines without the suffix.
                string[] OLD_VELBELIA_VERSION_MARKERS = new string[] {
                        "Generated by PyroSim - Version",
                        "Generated by PyroSim"
                    };
                using (StreamReader sr = new StreamReader(fileName, Encoding.Default))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        int index = -1;
                        foreach (string marker in OLD_VELBELIA_VERSION_MARKERS)
                        {
                            index = line.IndexOf(marker);
                            if (index != -1)
                            {
                                var version = line.Substring(index + marker.Length).Trim();
                                query.setParameter("PyrosimVersion", version);
                                // This break only leaves the marker loop; reading continues with
                                // the next line.
                                break;
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. File " + fileName + " parsing error. Message: " + ex.Message);
            }
        }

        /// <summary>
        /// Names the calculation program by trying the FDS labels, then the CFAST labels, then the
        /// IntModel labels on the same .out file, reopening and rescanning it each time. The first
        /// non-empty result is stored in VELBELIACalculationProgramName. If all three are empty, an
        /// empty string is stored.
        /// </summary>
        private void GetVELBELIACalculationProgramName(IQuery query)
        {
            String fileName = Path.ChangeExtension(query.getParameter<string>("FileName"), "out");
            if (string.IsNullOrWhiteSpace(fileName))
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. FileName is Empty.");
                return;
            }
            if (!File.Exists(fileName))
            {
                string encodedFileName = CCommonFunctions.getEncodedFileName(fileName);
                if (!File.Exists(encodedFileName))
                {
                    ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. File " + fileName + " not found.");
                    return;
                }
                fileName = encodedFileName;
            }
            try
            {
                string version = GetFDSVersion(fileName);
                if (String.IsNullOrEmpty(version))
                {
                    version = GetCFASTVersion(fileName);
                }
                if (String.IsNullOrEmpty(version))
                {
                    version = GetIntModelVersion(fileName);
                }
                query.setParameter("VELBELIACalculationProgramName", version);
            }
            catch (Exception ex)
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. File " + fileName + " parsing error. Message: " + ex.Message);
            }
        }

        /***********************************************************************/
        private void importFDSDeviceFile(IQuery query)
        {
            // Main import of a simulation input file into a scenario, and the order of the steps
            // matters. The paths are set before UpdateQuantityFromSMV reads the .smv path. Objects
            // are added before devices are linked to points. The HRR device is added after
            // linking, which skips HRR devices anyway. The fire-load checks and the fire load area
            // come last, once REAC and SURF objects exist.
            String fileName = query.getParameter<string>("FileName");
            if (string.IsNullOrWhiteSpace(fileName))
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. FileName is Empty.");
                return;
            }
            if (!File.Exists(fileName))
            {
                string encodedFileName = CCommonFunctions.getEncodedFileName(fileName);
                if (!File.Exists(encodedFileName))
                {
                    ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. File " + fileName + " not found.");
                    return;
                }
                fileName = encodedFileName;
            }
            // The Scenario parameter is optional; without it, the first IScenario in the model is
            // used.
            IObject obj = query.getParameter<IObject>("Scenario", null);
            if (obj == null)
            {
                obj = _model.getFirstObject<IScenario>();
            }
            if (obj == null)
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. Scenario not found in project.");
                return;
            }
            IScenario scenario = obj as IScenario;
            List<IFDSSourceObject> fdsObjects = null;
            try
            {
                // On a parse error the error is logged and the import stops without changing
                // the scenario.
                fdsObjects = new parser_fds.VELBELIA.CParserVELBELIA().parse(fileName);
                // Сменим пути
                string fileResourcePath = fileName.Replace(GlobalConstants.UNC_POSTFIX, "");
                // GlobalConstants.UNC_POSTFIX is removed so the stored path is the plain form. The
                // .smv path uses the same folder and base name, so dir\case1.fds gives
                // dir\case1.smv.
                scenario.FDSFileResourcePath = fileResourcePath;
                scenario.SMVFileResourcePath = Path.GetDirectoryName(fileResourcePath) + "\\" + Path.GetFileNameWithoutExtension(fileResourcePath) + ".smv";               
            }
            catch (Exception ex)
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. File " + fileName + " parsing error. Message: " + ex.Message);
                return;
            }
            
            // Each REAC under the scenario gets its own DELETE_OBJECT query, reusing one CQuery
            // with its Object parameter replaced. This runs before addFdsObjects matches the
            // file's REAC entries.
            List<IFDSReac> reacs = new List<IFDSReac>();
            scenario.getAllChildsCast(reacs);
            CQuery updateReacQuery = new CQuery((int)QueryCode.DELETE_OBJECT);
            foreach (IFDSReac reac in reacs)
            {
                updateReacQuery.setParameter("Object", reac);
                MessageBus.sendQuery(updateReacQuery);
            }
            // The list is cleared here and refilled near the end for the fire load area step.
            reacs.Clear();
            
            List<IFDSDevice> fdsDevicesWithSETPOINT = new List<IFDSDevice>();
            // As a side output, collects each device whose SETPOINT was read in this import.
            addFdsObjects(scenario, fdsObjects, fdsDevicesWithSETPOINT);

            UpdateQuantityFromSMV(scenario);

            // FDSDevicesWithSETPOINT is set only when at least one such device exists, so a caller
            // must treat a missing parameter as none.
            if (fdsDevicesWithSETPOINT.Count > 0)
            {
                query.setParameter("FDSDevicesWithSETPOINT", fdsDevicesWithSETPOINT);
            }

            // Links devices in this scenario only, before createAdditionalDevices adds the HRR
            // device.
            linkFDSDevicesWithPoints(scenario);

            createAdditionalDevices(scenario);

            //Настройка загрузки
            IFireLoading lFireLoading = scenario.getChild<IFireLoading>() as IFireLoading;

            // The whole fire-load section runs only when the scenario has an IFireLoading child.
            // Its MessageErrors text is rebuilt from scratch by the checks below.
            if (lFireLoading != null)
            {
                IObject lBoundingSurfaceManager = scenario.getChild<IFDSBoundingSurfacesManager>();
                IObject lSurfaceManager = scenario.getChild<IFDSSurfaceManager>();

                List<IFDSSurf> lbSurfaces = new List<IFDSSurf>();
                if (lBoundingSurfaceManager!=null)
                    lBoundingSurfaceManager.getAllChildsCast(lbSurfaces);

                List<IFDSReac> lReacs = new List<IFDSReac>();
                if (lSurfaceManager!=null)
                    lSurfaceManager.getAllChildsCast(lReacs);

                bool bfoundMLRPUA = false;

                // Looks at bounding surfaces in order. The first one with MLRPUA set makes
                // bfoundMLRPUA true and stops the loop. The first one with only HRRPUA gets MLRPUA
                // = HRRPUA / HEAT_OF_COMBUSTION, using the first REAC under the surface manager
                // that has a heat value (for example 500 / 25000 = 0.02). That case also stops the
                // loop, with bfoundMLRPUA still false. Surfaces with neither value are passed
                // over.
                foreach (IFDSSurf lSurf in lbSurfaces)
                {
                    if (Double.IsNaN(lSurf.MLRPUA))
                    {
                        if (!Double.IsNaN(lSurf.HRRPUA))
                        {
                            foreach (IFDSReac lReac in lReacs)
                            {
                                if (!Double.IsNaN(lReac.HEAT_OF_COMBUSTION))
                                {
                                    lSurf.MLRPUA = lSurf.HRRPUA / lReac.HEAT_OF_COMBUSTION;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                    else
                    {
                        bfoundMLRPUA = true;
                        break;
                    }
                }

                // Source lines gathered from the parsed file: &SURF lines with MLRPUA, &SURF lines
                // with HRRPUA but no MLRPUA, and &REAC lines with HEAT_OF_COMBUSTION. Each count
                // is checked below for zero, meaning missing, and for more than one, meaning found
                // several times.
                List<string> lFoundPoints = new List<string>();
                List<string> lFoundPoints2 = new List<string>();
                List<string> lFoundPoints3 = new List<string>();

                // поиск параметров ПУ определение п.17 письма от 01.02.2016
                /*
                MLRPUA или HRRPUA
    Я.1.5. Hef HEAT_OF_COMBUSTION  
    Я.1.6. SPREAD_RATE v
    Использование файла не влечет ошибку моделирования. При поиске параметров ПУ не должно быть обнаружено многократного совпадения какого-либо параметра ПУ.
                */

                if (fdsObjects != null)
                {
                    // The first property of each parsed object holds its record name, such as
                    // &SURF or &REAC, so that pair decides the kind.
                    foreach (IFDSSourceObject lObj in fdsObjects)
                    {
                        List<KeyValuePair<String, String>> lProperties = lObj.getProperties();

                        if (lProperties.Count > 0)
                        {
                            KeyValuePair<String, String> lPropertyKey = lProperties.First();

                            if (lPropertyKey.Key == "&SURF")
                            {                                
                                // An &SURF with both MLRPUA and HRRPUA is counted only under
                                // this list, not the HRRPUA one.
                                if (lProperties.FindIndex(e => e.Key == "MLRPUA") >= 0)
                                    lFoundPoints.Add(lObj.Line);
                                else
                                    if (lProperties.FindIndex(e => e.Key == CFDSKeywords.KEY_HRRPUA) >= 0)
                                    lFoundPoints2.Add(lObj.Line);
                            }
                            else
                            {
                                lPropertyKey = lProperties.First();
                                if (lPropertyKey.Key == "&REAC")
                                {
                                    if (lProperties.FindIndex(e => e.Key == CFDSKeywords.KEY_HEAT_OF_COMBUSTION) >= 0)
                                        lFoundPoints3.Add(lObj.Line);
                                }

                            }
                        }
                    }
                }

                // Reset before the checks append their messages; an empty result means every check
                // passed.
                lFireLoading.MessageErrors = string.Empty;

                // MLRPUA is reported missing only when the fire loading's psi is also NaN. Several
                // &SURF lines with MLRPUA are listed one per line even when psi is set.
                if (Double.IsNaN(lFireLoading.psi) && (lFoundPoints.Count==0))
                    lFireLoading.MessageErrors += "\nПараметр MLRPU (ψуд) не найден\n";
                else
                    if (lFoundPoints.Count>1)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("\nПараметр MLRPU (ψуд) найден многократно\n");

                        lFoundPoints.ForEach(x => 
                            {
                                sb.Append(x + Environment.NewLine);   
                            });

                        lFireLoading.MessageErrors += sb.ToString();
                    }

                // HRRPUA and HEAT_OF_COMBUSTION are checked only when no MLRPUA was found, neither
                // on a bounding surface nor in the file, because MLRPUA then has to be derived
                // from them.
                if (!bfoundMLRPUA && (lFoundPoints.Count == 0))
                {
                    if (lFoundPoints2.Count == 0)
                        lFireLoading.MessageErrors += "\nПараметр HRRPUA (удельная скорость тепловыделения) не найден\n";
                    else
                        if (lFoundPoints2.Count > 1)
                    {
                        StringBuilder sb = new StringBuilder();

                        sb.Append("\nПараметр HRRPUA (удельная скорость тепловыделения) найден многократно\n");

                        lFoundPoints2.ForEach(x =>
                            {
                                sb.Append(x + Environment.NewLine);
                            });

                        lFireLoading.MessageErrors += sb.ToString();
                    }


                    if (lFoundPoints3.Count == 0)
                        lFireLoading.MessageErrors += "\nПараметр HEAT_OF_COMBUSTION (Qн) не найден\n";
                    else
                        if (lFoundPoints3.Count > 1)
                        {
                            StringBuilder sb = new StringBuilder();

                            sb.Append("\nПараметр found_HEAT_OF_COMBUSTION (Qн) найден многократно\n");

                            lFoundPoints3.ForEach(x =>
                                {
                                    sb.Append(x + Environment.NewLine);
                                });

                            lFireLoading.MessageErrors += sb.ToString();
                        }
                }

                // SPREAD_RATE is checked in every case, across &SURF, &VENT and &OBST lines
                // together. One value on a VENT plus one on an OBST therefore already counts as
                // found more than once.
                List<string> lFoundPoints4 = new List<string>();

                if (fdsObjects != null)
                {
                    foreach (IFDSSourceObject lObj in fdsObjects)
                    {
                        List<KeyValuePair<String, String>> lProperties = lObj.getProperties();
                        String lKey = lProperties.Count > 0 ? lProperties.First().Key : string.Empty;

                        switch (lKey)
                        {
                            case "&SURF":
                                {
                                    if (lProperties.FindIndex(e => e.Key == CFDSKeywords.KEY_SPREAD_RATE) >= 0)
                                        lFoundPoints4.Add(lObj.Line);
                                }
                                break;
                            case "&VENT":
                                {
                                    if (lProperties.FindIndex(e => e.Key == CFDSKeywords.KEY_SPREAD_RATE) >= 0)
                                        lFoundPoints4.Add(lObj.Line);
                                }
                                break;
                            case "&OBST":
                                {
                                    if (lProperties.FindIndex(e => e.Key == CFDSKeywords.KEY_SPREAD_RATE) >= 0)
                                        lFoundPoints4.Add(lObj.Line);
                                }
                                break;
                        }
                    }
                }

                if (lFoundPoints4.Count == 0)
                    lFireLoading.MessageErrors += "\nПараметр SPREAD_RATE (v) не найден\n";
                else
                    if (lFoundPoints4.Count > 1)
                    {
                        StringBuilder sb = new StringBuilder();

                        sb.Append("\nПараметр SPREAD_RATE (v) найден многократно\n");

                        lFoundPoints4.ForEach(x =>
                            {
                                sb.Append(x + Environment.NewLine);
                            });

                        lFireLoading.MessageErrors += sb.ToString();
                    }

            }

            // Refills the list cleared earlier with the REAC objects now under the scenario. Each
            // starts with FireLoadArea set to NaN, which stays if the conversion is switched off,
            // throws, or names a REAC that is not in the list.
            scenario.getAllChildsCast(reacs);
            if (reacs.Count > 0)
            {
                reacs.ForEach(x => x.FireLoadArea = Double.NaN);

                // The IsUseBELRORAEngineAtImportTime setting counts as true when it is absent.
                if (ConfigBus.getParameter<bool>("IsUseBELRORAEngineAtImportTime", true))
                {
                    try
                    {
                        // The progress object wraps a fresh ProgressBar created here and is
                        // disposed when the block ends.
                        using (CProgressCalculation lProgressCalculation = new CProgressCalculation(new ProgressBar(), 0, 0))
                        {
                            FDS2CFAST fds2CFASTConverter = new FDS2CFAST();
                            fds2CFASTConverter.Init(fileName, null, lProgressCalculation);
                            FDS2CFAST.FireRiskResultData lFireRiskResultData = new FDS2CFAST.FireRiskResultData();
                            fds2CFASTConverter.Convert(fileName, lFireRiskResultData, null, lProgressCalculation);
                            // The converter reports one REAC in its result. Only the scenario REAC
                            // whose ReacID equals that ID receives TotalFireLoadArea.
                            IFDSReac lReac = reacs.Find(r => r.ReacID == lFireRiskResultData.REAC.ID);
                            if (lReac != null)
                            {
                                lReac.FireLoadArea = lFireRiskResultData.TotalFireLoadArea;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

    
        /// <summary>
        /// Reads the .smv file. For each slice block, it fills Quantity, SMV_Short_Quantity and
        /// SMV_Unit of the slice object with the same SLCFIndex, and rebuilds SF_FileName from the
        /// file names of every block with that index. Nothing happens when the .smv file does not
        /// exist.
        /// </summary>
        private void UpdateQuantityFromSMV(rsk.Objects.IScenario scenario)
        {
            if (scenario == null || !File.Exists(scenario.SMVFileResourcePath))
                return;

            List<IFDSSurface> FDSSurfaces = new List<IFDSSurface>();
            scenario.getAllChildsCast(FDSSurfaces);
            // People-destination, possibility and risk fields are also IFDSSurface objects but are
            // not slices from the file. They are removed from the quantity list here and, because
            // the copy is made after removal, from the file-name list as well.
            FDSSurfaces.FindAll(o => o is IPeopleDestinationField).ForEach(o => FDSSurfaces.Remove(o));
            FDSSurfaces.FindAll(o => o is IPossibilityField).ForEach(o => FDSSurfaces.Remove(o));
            FDSSurfaces.FindAll(o => o is IRiskField).ForEach(o => FDSSurfaces.Remove(o));

            List<IFDS3DSurface> FDS3DSurfaces = new List<IFDS3DSurface>();
            scenario.getAllChildsCast(FDS3DSurfaces);

            // Separate copies are needed. The quantity lists shrink as slices are matched, while
            // the file-name lists must keep every slice so that each further block can append to
            // it.
            List<IFDSSurface> FDSSurfacesFileNames = new List<IFDSSurface>(FDSSurfaces);
            List<IFDS3DSurface> FDS3DSurfacesFileNames = new List<IFDS3DSurface>(FDS3DSurfaces);

            // SF_FileName is emptied first because the loop below only appends to it.
            FDSSurfacesFileNames.ForEach(o => o.SF_FileName = string.Empty);
            FDS3DSurfacesFileNames.ForEach(o => o.SF_FileName = string.Empty);

            List<string> lSMVFileLines = new List<string>();

            try
            {
                // FileShare.ReadWrite lets the file be read while another process still has it
                // open for writing.
                using (FileStream fs = new FileStream(scenario.SMVFileResourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
                {
                    String line = sr.ReadLine();
                    while (line != null)
                    {
                        lSMVFileLines.Add(line);
                        line = sr.ReadLine();
                    }
                }
            }
            catch (Exception e)
            {
                // A read failure is shown in a message box, and the loop then works on whatever
                // lines were read before it.
                MessageBox.Show(e.Message);
            }

            for (int i = 0; i < lSMVFileLines.Count; i++)
            {
                String lText = lSMVFileLines[i];
                // A block header starts with SLC and has an & later on the line. The lines after
                // it hold, in order, the file name (i+1), the quantity (i+2), the short name (i+3)
                // and the unit (i+4).
                if ((lText.IndexOf("SLC") == 0) && (lText.IndexOf("&") > 0))
                {
                    int lSLCFIndex = ParseSLCFIndex(lText);
                    // Слои и срезы, у которых значения quantity нужно обновить
                    IFDSSurface lFDSSurface = FDSSurfaces.Find(o => o.SLCFIndex == lSLCFIndex);
                    IFDS3DSurface lFDS3DSurface = FDS3DSurfaces.Find(o => o.SLCFIndex == lSLCFIndex);
                    // When a 2D and a 3D slice share an index, only the 2D one is updated.
                    // Removing the matched slice means only the first block for an index sets its
                    // quantity.
                    if (lFDSSurface != null)
                    {
                        lFDSSurface.Quantity = lSMVFileLines[i + 2].Trim();
                        lFDSSurface.SMV_Short_Quantity = lSMVFileLines[i + 3].Trim();
                        lFDSSurface.SMV_Unit = lSMVFileLines[i + 4].Trim();
                        FDSSurfaces.Remove(lFDSSurface);
                    }
                    else
                        if (lFDS3DSurface != null)
                        {
                            lFDS3DSurface.Quantity = lSMVFileLines[i + 2].Trim();
                            lFDS3DSurface.SMV_Short_Quantity = lSMVFileLines[i + 3].Trim();
                            lFDS3DSurface.SMV_Unit = lSMVFileLines[i + 4].Trim();
                            FDS3DSurfaces.Remove(lFDS3DSurface);
                        }
                        
                    // Слои и срезы, у которых длина string SF_FileName нужно обновить
                    lFDSSurface = FDSSurfacesFileNames.Find(o => o.SLCFIndex == lSLCFIndex);
                    lFDS3DSurface = FDS3DSurfacesFileNames.Find(o => o.SLCFIndex == lSLCFIndex);

                    if (lFDSSurface != null)
                    {
                        // Each block appends its file name followed by the separator, so two
                        // blocks with index 3 give name1, separator, name2, separator.
                        lFDSSurface.SF_FileName+=(lSMVFileLines[i + 1].Trim() + GlobalConstants.SEMICOLON_SEPARATOR);
                    }
                    else
                        if (lFDS3DSurface != null)
                        {
                            lFDS3DSurface.SF_FileName += (lSMVFileLines[i + 1].Trim() + GlobalConstants.SEMICOLON_SEPARATOR);
                        }
                }
            }
        }

        /// <summary>
        /// Returns the first whitespace-separated token after the first '!' as an integer, so a
        /// header ending in '! 12 1' gives 12. Lines that are not SLC headers, or that have no '!',
        /// give -1. A token that is not an integer gives 0, because Int32.TryParse writes 0 on
        /// failure.
        /// </summary>
        private int ParseSLCFIndex(String line)
        {
            int lSLCFIndex = -1;
            if ((line.IndexOf("SLC") == 0) && (line.IndexOf("&") > 0) && (line.IndexOf("!") > 0))
            {
                string[] lSplitLine = (line.Substring(line.IndexOf("!") + 1)).Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (lSplitLine.Length > 0)
                {
                    Int32.TryParse(lSplitLine[0], out lSLCFIndex);
                }
                else
                    lSLCFIndex = -1;
            }

            return lSLCFIndex;
        }

        /// <summary>
        /// Matches the parsed objects against the scenario. Each parsed object with a non-empty ID
        /// is looked up by kind and ID among objects already under the device, surface, 3D surface,
        /// geometry and bounding-surface managers. A match is updated; otherwise a new object is
        /// created under the manager for its kind. Existing objects whose ID is absent from the
        /// file are then deleted, except HRR devices.
        /// </summary>
        private void addFdsObjects(IScenario scenario, List<IFDSSourceObject> fdsObjects, List<IFDSDevice> fdsDevicesWithSETPOINT)
        {
            if (fdsObjects == null) return;
            if (fdsObjects.Count == 0) return;
            if (scenario == null) return;
            IObject fdsDeviceManager = scenario.getChild<IFDSDeviceManager>();
            if (fdsDeviceManager == null)
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. DeviceManager not found in scenario " + scenario.getName());
                return;
            }

            //Получаем сетку и удаляем из нее объекты не присущие стандартной сетке
            IObject fdsMeshManager = scenario.getChild<IFDSGeometryManager>();
                 
            // Every IFDSObst under the geometry manager is handed to _model.removeObjects before
            // the existing objects are collected below.
            List<IFDSObst> lNotMeshObst = new List<IFDSObst>();
            fdsMeshManager.getAllChildsCast(lNotMeshObst);

            _model.removeObjects(lNotMeshObst.ConvertAll(x => (IObject)(x)));

            IObject fdsSurfaceManager = scenario.getChild<IFDSSurfaceManager>();
            IObject fdsSurface3DManager = scenario.getChild<IFDS3DSurfaceManager>();
            IObject fdsBoundingSurfacesManager = scenario.getChild<IFDSBoundingSurfacesManager>();
            // This snapshot of existing objects is taken before anything is created, so objects
            // created in the loop are never candidates for the delete pass.
            List<IFDSObject> rskFDSObjects = new List<IFDSObject>();
            fdsDeviceManager.getAllChildsCast(rskFDSObjects);
            if (fdsSurfaceManager != null)
                fdsSurfaceManager.getAllChildsCast(rskFDSObjects);
            if (fdsSurface3DManager != null)
                fdsSurface3DManager.getAllChildsCast(rskFDSObjects);
            if (fdsMeshManager != null)
                fdsMeshManager.getAllChildsCast(rskFDSObjects);
            if (fdsBoundingSurfacesManager != null)
                fdsBoundingSurfacesManager.getAllChildsCast(rskFDSObjects);
            List<string> sourceFDSObjectIDs = new List<string>();
            // IDs are compared without surrounding quotes, so 'DEV1' in quotes becomes DEV1.
            char[] trimChars = new char[] { '"', '\'' };
            for (int i = 0; i < fdsObjects.Count; i++)
            {
                IFDSSourceObject sourceObject = fdsObjects[i];
                if (sourceObject == null) continue;
                List<KeyValuePair<String, String>> deviceProperties = sourceObject.getProperties();
                if (deviceProperties == null) continue;
                KeyValuePair<string, string> idProperty = deviceProperties.FirstOrDefault(pair => pair.Key == CFDSKeywords.KEY_ID);
                // Entries with no ID (a default pair whose Value is null) or with a blank one are
                // skipped entirely: they are neither created nor protected from deletion.
                if (idProperty.Value == null) continue;
                String id = idProperty.Value.Trim(trimChars);
                if (string.IsNullOrWhiteSpace(id)) continue;
                sourceFDSObjectIDs.Add(id);
                // Only objects of the same kind are searched, so a device and a slice may share an
                // ID.
                IFDSObject rskFDSObject = FindFDSObject(sourceObject, rskFDSObjects, id);
                if (rskFDSObject == null)
                {
                    //Создать новый объект
                    if (sourceObject is CFDSDevice)
                    {
                        // Type tests run in this order. A source object of a type not listed here
                        // is recorded in the ID list but gets no scenario object.
                        rskFDSObject = createNewFDSDevice(fdsDeviceManager, sourceObject);
                        IFDSDevice lFDSDevice = rskFDSObject as IFDSDevice;
                        if ((lFDSDevice != null) && (!Double.IsNaN(lFDSDevice.SETPOINT)))
                        {
                            fdsDevicesWithSETPOINT.Add(lFDSDevice);
                        }
                    }
                    else
                        if (sourceObject is CFDSSurface)
                        {
                            CFDSSurface lFDSSurface = sourceObject as CFDSSurface;
                            if (lFDSSurface != null)
                            {
                                // The 2D/3D choice uses the same is2DSurface rule as
                                // FindFDSObject, so an existing slice is searched for in the kind
                                // it would be created as.
                                if (is2DSurface(lFDSSurface.getProperties()))
                                    rskFDSObject = createNewFDSSurface(fdsSurfaceManager, sourceObject);
                                else
                                    rskFDSObject = createNewFDSSurface(fdsSurface3DManager, sourceObject);
                            }
                        }
                        else
                            if (sourceObject is CFDSMesh)
                            {
                                // MESH and REAC objects are created under the surface manager,
                                // VENT and OBST objects under the geometry manager, and SURF and
                                // MATL objects under the bounding-surface manager.
                                rskFDSObject = createNewFDSMesh(fdsSurfaceManager, sourceObject);
                            }
                            else
                                if (sourceObject is CFDSReac)
                                {
                                    rskFDSObject = createNewFDSReac(fdsSurfaceManager, sourceObject);
                                    // REAC objects are matched by ReacID, not FDSObjectId. The
                                    // list entry is therefore replaced with the object's
                                    // FDSObjectId, so that the delete pass, which compares
                                    // FDSObjectId, keeps it.
                                    sourceFDSObjectIDs[sourceFDSObjectIDs.Count - 1] = rskFDSObject.FDSObjectId;
                                }
                                else
                                    if (sourceObject is CFDSVent)
                                    {
                                        rskFDSObject = createNewFDSVent(fdsMeshManager, sourceObject);
                                    }
                                    else
                                        if (sourceObject is CFDSSurf)
                                        {
                                            rskFDSObject = createNewFDSSurf(fdsBoundingSurfacesManager, sourceObject);
                                        }
                                        else
                                            if (sourceObject is CFDSMatl)
                                            {
                                                rskFDSObject = createNewFDSMatl(fdsBoundingSurfacesManager, sourceObject);
                                            }
                                            else
                                                if (sourceObject is CFDSObst)
                                                {
                                                    rskFDSObject = createNewFDSObst(fdsMeshManager, sourceObject);
                                                }
                }
                else
                {
                    //Обновить старый
                    if (sourceObject is CFDSDevice)
                    {
                        updateFDSDevice(rskFDSObject as IFDSDevice, sourceObject);
                        IFDSDevice lFDSDevice = rskFDSObject as IFDSDevice;
                        if ((lFDSDevice != null) && (!Double.IsNaN(lFDSDevice.SETPOINT)))
                        {
                            fdsDevicesWithSETPOINT.Add(lFDSDevice);
                        }
                    }
                    else
                        if (sourceObject is CFDSSurface)
                        {
                            CFDSSurface lFDSSurface = sourceObject as CFDSSurface;

                            if (lFDSSurface != null)
                            {
                                if (is2DSurface(lFDSSurface.getProperties()))
                                    updateFDSSurface(rskFDSObject as IFDSSurface, sourceObject);
                                else
                                    updateFDSSurface(rskFDSObject as IFDS3DSurface, sourceObject);
                            }
                        }
                        else
                            if (sourceObject is CFDSMesh)
                            {
                                updateFDSMesh(rskFDSObject as IFDSMesh, sourceObject);
                            }
                            else
                                if (sourceObject is CFDSReac)
                                {
                                    updateFDSReac(rskFDSObject as IFDSReac, sourceObject);
                                    sourceFDSObjectIDs[sourceFDSObjectIDs.Count - 1] = rskFDSObject.FDSObjectId;
                                }
                                else
                                    if (sourceObject is CFDSVent)
                                    {
                                        updateFDSVent(rskFDSObject as IFDSVent, sourceObject);
                                    }
                                    else
                                        if (sourceObject is CFDSSurf)
                                        {
                                            updateFDSSurf(rskFDSObject as IFDSSurf, sourceObject);
                                        }
                                        else
                                            if (sourceObject is CFDSMatl)
                                            {
                                                updateFDSMatl(rskFDSObject as IFDSMatl, sourceObject);
                                            }
                                            else
                                                if (sourceObject is CFDSObst)
                                                {
                                                    updateFDSObst(rskFDSObject as IFDSObst, sourceObject);
                                                }
                }
            }
            //Пересчет точек после смены id датчика HRR, проверка id
            List<ICalculationPoint> points = new List<ICalculationPoint>();
            // Calculation points are collected so that devices about to be deleted can first be
            // unlinked from them.
            scenario.getAllChildsCast(points);
            List<IObject> objectsToDelete = new List<IObject>();
            for (int i = 0; i < rskFDSObjects.Count; i++)
            {
                IFDSObject rskFDSObject = rskFDSObjects[i];
                IFDSDevice lHRR = rskFDSObject as IFDSDevice;
                // HRR devices are always kept, even though the file never lists them.
                if (lHRR != null && lHRR.Quantity == CRSKQuantityNames.HRR)
                {
                    continue;
                }
                if (sourceFDSObjectIDs.Contains(rskFDSObject.FDSObjectId)) continue;
                // A device being deleted is removed from every calculation point before the delete
                // query is sent.
                objectsToDelete.Add(rskFDSObject);
                // Пересчитываем точку
                if (lHRR != null)
                {
                    for (int j = 0; j < points.Count; j++)
                    {
                        points[j].removeFDSDevice(lHRR);    
                    }
                }
            }
            if (objectsToDelete.Count > 0)
            {
                // All stale objects go into one DELETE_OBJECT query under the Objects parameter.
                CQuery lQuery = new CQuery((int)QueryCode.DELETE_OBJECT);
                lQuery.setParameter("Objects", objectsToDelete);
                MessageBus.sendQuery(lQuery);
            }
        }

        /// <summary>
        /// Finds the existing scenario object for a parsed object: the same interface kind and the
        /// same FDSObjectId, except for REAC, which matches on ReacID. Any other source kind falls
        /// back to the first object with that FDSObjectId. Returns null when nothing matches.
        /// </summary>
        private IFDSObject FindFDSObject(IFDSSourceObject fdsSourceObject, List<IFDSObject> scenarioFDSObjects, string id)
        {
            IFDSObject rskFDSObject = null;
            if (fdsSourceObject is CFDSDevice)
            {
                rskFDSObject = FindFDSObject<IFDSDevice>(scenarioFDSObjects, id);
            }
            else if (fdsSourceObject is CFDSSurface)
            {
                List<KeyValuePair<String, String>> deviceProperties = fdsSourceObject.getProperties();
                if (is2DSurface(deviceProperties))
                {
                    rskFDSObject = FindFDSObject<IFDSSurface>(scenarioFDSObjects, id);
                }
                else
                {
                    rskFDSObject = FindFDSObject<IFDS3DSurface>(scenarioFDSObjects, id);
                }
            }
            else if (fdsSourceObject is CFDSMesh)
            {
                rskFDSObject = FindFDSObject<IFDSMesh>(scenarioFDSObjects, id);
            }
            else if (fdsSourceObject is CFDSReac)
            {
                List<IFDSReac> reacParams = new List<IFDSReac>();
                foreach (var obj in scenarioFDSObjects)
                {
                    var reac = obj as IFDSReac;
                    if (reac != null)
                        reacParams.Add(reac);
                }
                rskFDSObject = reacParams.FirstOrDefault(obj => obj.ReacID == id);
            }
            else if (fdsSourceObject is CFDSVent)
            {
                rskFDSObject = FindFDSObject<IFDSVent>(scenarioFDSObjects, id);
            }
            else if (fdsSourceObject is CFDSSurf)
            {
                rskFDSObject = FindFDSObject<IFDSSurf>(scenarioFDSObjects, id);
            }
            else if (fdsSourceObject is CFDSMatl)
            {
                rskFDSObject = FindFDSObject<IFDSMatl>(scenarioFDSObjects, id);
            }
            else if (fdsSourceObject is CFDSObst)
            {
                rskFDSObject = FindFDSObject<IFDSObst>(scenarioFDSObjects, id);
            }
            else
                rskFDSObject = scenarioFDSObjects.FirstOrDefault(obj => obj.FDSObjectId == id);
            return rskFDSObject;
        }

        /// <summary>
        /// Filters by T first so that the ID match stays within one kind.
        /// </summary>
        private IFDSObject FindFDSObject<T>(List<IFDSObject> scenarioFDSObjects, string id)
        {
            return scenarioFDSObjects.FindAll(d => d is T).FirstOrDefault(obj => obj.FDSObjectId == id);
        }

        /// <summary>
        /// Creates a device through a CREATE_OBJECT query on the message bus, which returns the new
        /// object in the OBJECT parameter. It then attaches the device to parentObject, sets its ID
        /// and fills it through updateFDSDevice. Returns null when the source is not a device, has
        /// no usable ID, or creation fails.
        /// </summary>
        private IFDSDevice createNewFDSDevice(IObject parentObject, IFDSSourceObject sourceObject)
        {
            char[] trimChars = new char[] { '"', '\'' };
            
            CFDSDevice sourceFDSDevice = sourceObject as CFDSDevice;
            if (sourceFDSDevice == null)
                return null;
            List<KeyValuePair<String, String>> deviceProperties = sourceFDSDevice.getProperties();
            if (deviceProperties == null)
                return null;
            KeyValuePair<string, string> idProperty = deviceProperties.FirstOrDefault(pair => pair.Key == CFDSKeywords.KEY_ID);
            String fdsObjectId = idProperty.Value.Trim(trimChars);
            if (string.IsNullOrWhiteSpace(fdsObjectId))
                return null;

            IFDSDevice rskFDSDevice = null;
            CQuery createObjectQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.FDS_DEVICE);
            MessageBus.sendQuery(createObjectQuery);
            rskFDSDevice = createObjectQuery.getParameter<IFDSDevice>(GlobalConstants.OBJECT, null);
            if (rskFDSDevice == null)
                return null;
            // Notifications are off while the parent and ID are set, and are turned back on before
            // updateFDSDevice, which switches them off again for its own changes.
            rskFDSDevice.IsChangeNotificationEnabled = false;
            rskFDSDevice.setParent(parentObject);
            rskFDSDevice.FDSObjectId = fdsObjectId;
            rskFDSDevice.IsChangeNotificationEnabled = true;
            updateFDSDevice(rskFDSDevice, sourceObject);
            return rskFDSDevice;
        }

        /// <summary>
        /// Copies one &amp;DEVC entry onto a device. SETPOINT and USE_SETPOINT are reset first, so
        /// a device keeps a SETPOINT only if this import's entry has one; addFdsObjects relies on
        /// that when building its SETPOINT list.
        /// </summary>
        private void updateFDSDevice(IFDSDevice rskFDSDevice, IFDSSourceObject sourceObject)
        {
            char[] trimChars = new char[] { '"', '\'' };
            
            if (rskFDSDevice == null)
                return;
            CFDSDevice sourceFDSDevice = sourceObject as CFDSDevice;
            if (sourceFDSDevice == null)
                return;
            List<KeyValuePair<String, String>> deviceProperties = sourceFDSDevice.getProperties();
            if (deviceProperties == null)
                return;
            Boolean lXYZExist = false;

            rskFDSDevice.IsChangeNotificationEnabled = false;
            rskFDSDevice.SETPOINT = Double.NaN;
            rskFDSDevice.USE_SETPOINT = false;

            for (int i = 0; i < deviceProperties.Count; i++)
            {
                KeyValuePair<string, string> pair = deviceProperties[i];
                if (string.IsNullOrWhiteSpace(pair.Key)) continue;
                // QUANTITY is tested with a separate if, not an else-if, so the SPEC_ID branch
                // sees a QUANTITY set earlier in the same entry.
                if (pair.Key.Equals(CFDSKeywords.KEY_QUANTITY, StringComparison.InvariantCultureIgnoreCase))
                {
                    rskFDSDevice.Quantity = pair.Value.Trim(trimChars);
                }
                if (pair.Key.Equals(CFDSKeywords.KEY_SPEC_ID, StringComparison.InvariantCultureIgnoreCase))
                {
                    string specID = pair.Value.Trim(trimChars).ToUpper();
                    // A DENSITY quantity with SPEC_ID OTHER is stored as HCL. This applies only
                    // when QUANTITY comes before SPEC_ID in the entry.
                    if (rskFDSDevice.Quantity == CRSKQuantityNames.DENSITY && specID == CRSKQuantityNames.OTHER)
                    {
                        specID = CRSKQuantityNames.HCL;
                    }
                    rskFDSDevice.SpecId = specID;
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_XYZ, StringComparison.InvariantCultureIgnoreCase))
                {
                    lXYZExist = true;
                    
                    rskFDSDevice.XYZ = (pair.Value.Trim(trimChars));
                    // Reads three numbers by scanning runs of characters from '-.E0123456789' and
                    // skipping the one separator after each run. For 1.5,2,-3 it reads 1.5 from
                    // position 0, then 2 from position 4, then -3 from position 6. The first
                    // character of each run is taken without a check, and a piece that fails to
                    // parse leaves that coordinate unchanged.
                    string allowChars = "-.E0123456789";

                    int index = 0;
                    for (int j = 0; j < 3; j++)
                    {
                        int endIndex = index + 1;
                        while (endIndex < rskFDSDevice.XYZ.Length
                            && allowChars.IndexOf(rskFDSDevice.XYZ[endIndex]) != -1)
                        {
                            endIndex++;
                        }
                        double value;
                        if (CCommonFunctions.TryStrToDouble(rskFDSDevice.XYZ.Substring(index, endIndex - index), out value))
                        {
                            if (j == 0)
                                rskFDSDevice.X = value;
                            else if (j == 1)
                                rskFDSDevice.Y = value;
                            else if (j == 2)
                                rskFDSDevice.Z = value;
                        }
                        index = endIndex + 1;
                    }
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_SETPOINT, StringComparison.InvariantCultureIgnoreCase))
                {
                    double value;
                    if (CCommonFunctions.TryStrToDouble(pair.Value.Trim(trimChars), out value))
                    {
                        rskFDSDevice.SETPOINT = value;
                    }
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_XB, StringComparison.InvariantCultureIgnoreCase))
                {
                    // XB spans six consecutive entries. The first number is this entry's Value,
                    // and the other five are the Keys of the next five entries. i is advanced past
                    // them, so the loop continues after the sixth. Once one parse fails, && skips
                    // the remaining parses.
                    double value = 0;
                    bool success = CCommonFunctions.TryStrToDouble(deviceProperties[i++].Value, out value);
                    rskFDSDevice.XMin = value;
                    success = success && CCommonFunctions.TryStrToDouble(deviceProperties[i++].Key, out value);
                    rskFDSDevice.XMax = value;
                    success = success && CCommonFunctions.TryStrToDouble(deviceProperties[i++].Key, out value);
                    rskFDSDevice.YMin = value;
                    success = success && CCommonFunctions.TryStrToDouble(deviceProperties[i++].Key, out value);
                    rskFDSDevice.YMax = value;
                    success = success && CCommonFunctions.TryStrToDouble(deviceProperties[i++].Key, out value);
                    rskFDSDevice.ZMin = value;
                    success = success && CCommonFunctions.TryStrToDouble(deviceProperties[i].Key, out value);
                    rskFDSDevice.ZMax = value;

                    // With no earlier XYZ, the device sits at the box centre, so XB 0,2,0,4,1,3
                    // gives (1, 2, 2). An XYZ later in the entry overwrites this.
                    if (!lXYZExist)
                    {
                        rskFDSDevice.X = (rskFDSDevice.XMin + rskFDSDevice.XMax) / 2.0;
                        rskFDSDevice.Y = (rskFDSDevice.YMin + rskFDSDevice.YMax) / 2.0;
                        rskFDSDevice.Z = (rskFDSDevice.ZMin + rskFDSDevice.ZMax) / 2.0;
                    }
                    // The exception is thrown only after all six bounds and the centre have been
                    // written, and it is not caught inside this class.
                    if (!success)
                        throw new Exception(string.Format("This parser for '&DEVC', line '{0}' not parsed", sourceFDSDevice.Line));
                }
            }
            // Recomputes the unit once Quantity is final for this entry.
            rskFDSDevice.updateQuantityMeasureUnit();

            rskFDSDevice.IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// Creates a 2D or 3D slice object according to is2DSurface and copies the parser's
        /// SLCFIndex, which UpdateQuantityFromSMV later uses to match .smv blocks.
        /// </summary>
        private IFDSObject createNewFDSSurface(IObject parentObject, IFDSSourceObject sourceObject)
        {
            IFDSObject rskFDSSurface = null;
            CFDSSurface sourceFDSSurface = sourceObject as CFDSSurface;
            if (sourceFDSSurface != null)
            {
                List<KeyValuePair<String, String>> deviceProperties = sourceFDSSurface.getProperties();
                if (deviceProperties != null)
                {
                    if (is2DSurface(deviceProperties))
                    {
                        IFDSSurface lSurf = createNewFDS2DSurface(parentObject, deviceProperties);
                        lSurf.SLCFIndex = sourceFDSSurface.SLCFIndex;
                        rskFDSSurface = lSurf;
                    }
                    else
                    {
                        IFDS3DSurface lSurf = createNewFDS3DSurface(parentObject, deviceProperties);
                        lSurf.SLCFIndex = sourceFDSSurface.SLCFIndex;
                        rskFDSSurface = lSurf;
                    }
                }
            }

            return rskFDSSurface;
        }

        /// <summary>
        /// True only when a PBX, PBY or PBZ key is present and there is no XB key. An entry with
        /// only PBZ is 2D, while any entry with XB counts as 3D even if it also has PB keys. A null
        /// list is not 2D.
        /// </summary>
        private bool is2DSurface(List<KeyValuePair<String, String>> deviceProperties)
        {
            if (deviceProperties == null)
                return false;
            bool hasPB = false;
            bool hasXB = false;
            foreach (var pair in deviceProperties)
            {
                if (pair.Key.Equals(CFDSKeywords.KEY_PBX, StringComparison.InvariantCultureIgnoreCase)
                    || pair.Key.Equals(CFDSKeywords.KEY_PBY, StringComparison.InvariantCultureIgnoreCase)
                    || pair.Key.Equals(CFDSKeywords.KEY_PBZ, StringComparison.InvariantCultureIgnoreCase))
                {
                    hasPB = true;
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_XB, StringComparison.InvariantCultureIgnoreCase))
                {
                    hasXB = true;
                }
            }
            return hasPB && !hasXB;
        }

        /// <summary>
        /// Builds a plane slice: its ID, its Quantity with axis defaults, its axis name and
        /// position from the PB key, and its cell-centred flag. It is then filed under a group
        /// named after its axis.
        /// </summary>
        private IFDSSurface createNewFDS2DSurface(IObject parentObject, List<KeyValuePair<String, String>> deviceProperties)
        {
            char[] trimChars = new char[] { '"', '\'' };
            
            KeyValuePair<string, string> idProperty = deviceProperties.FirstOrDefault(pair => pair.Key == CFDSKeywords.KEY_ID);
            String fdsObjectId = idProperty.Value.Trim(trimChars);
            if (string.IsNullOrWhiteSpace(fdsObjectId))
                return null;

            IFDSSurface rskFDSSurface = null;
            CQuery createObjectQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.FDS_SURFACE);
            MessageBus.sendQuery(createObjectQuery);
            rskFDSSurface = createObjectQuery.getParameter<IFDSSurface>(GlobalConstants.OBJECT, null);
            if (rskFDSSurface == null)
                return null;
            rskFDSSurface.IsChangeNotificationEnabled = false;
            rskFDSSurface.FDSObjectId = fdsObjectId;
            foreach (var pair in deviceProperties)
            {
                if (string.IsNullOrWhiteSpace(pair.Key)) continue;
                if (pair.Key.Equals(CFDSKeywords.KEY_QUANTITY, StringComparison.InvariantCultureIgnoreCase))
                {
                    string quantity = pair.Value.Trim(trimChars);
                    rskFDSSurface.Quantity = quantity;
                    setSurfaceAxisSettings(rskFDSSurface);
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_SPEC_ID, StringComparison.InvariantCultureIgnoreCase))
                {
                    // A SPEC_ID entry sets Quantity to the species name, a space and the DENSITY
                    // name. Whichever of QUANTITY and SPEC_ID comes later in the entry decides
                    // Quantity and the axis settings.
                    string quantity = pair.Value.Trim(trimChars) + " " + CRSKQuantityNames.DENSITY;
                    rskFDSSurface.Quantity = quantity;
                    rskFDSSurface.SPEC_ID = pair.Value.Trim(trimChars);
                    setSurfaceAxisSettings(rskFDSSurface);
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_PBX, StringComparison.InvariantCultureIgnoreCase)
                    || pair.Key.Equals(CFDSKeywords.KEY_PBY, StringComparison.InvariantCultureIgnoreCase)
                    || pair.Key.Equals(CFDSKeywords.KEY_PBZ, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The key itself becomes AxisName, for example PBZ, and its value becomes the
                    // plane position.
                    rskFDSSurface.AxisName = pair.Key.Trim(trimChars);
                    double value = 0;
                    CCommonFunctions.TryStrToDouble(pair.Value.Trim(trimChars), out value);
                    rskFDSSurface.SurfacePosition = value;
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_CELL_CENTERED, StringComparison.InvariantCultureIgnoreCase)
                    && pair.Value.Equals(CFDSKeywords.BOOLEAN_TRUE, StringComparison.InvariantCultureIgnoreCase))
                {
                    rskFDSSurface.IsCellCentered = true;
                }
            }
            string axisName = rskFDSSurface.AxisName;
            // Slices are grouped by axis name under the surface manager. A group is created on
            // first use and found later by a case-insensitive name match. If parentObject is not a
            // surface manager, the slice is attached to it directly.
            IFDSSurfaceManager fdsSurfaceManager = parentObject.getObjectCast<IFDSSurfaceManager>();
            if (fdsSurfaceManager != null)
            {
                IFDSSurfaceGroup rskFDSSurfaceGroup = fdsSurfaceManager.getChildCast<IFDSSurfaceGroup>(group => group.getName().Equals(axisName, StringComparison.InvariantCultureIgnoreCase));
                if (rskFDSSurfaceGroup == null)
                {
                    CQuery createGroupQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.FDS_SURFACE_GROUP);
                    MessageBus.sendQuery(createGroupQuery);
                    rskFDSSurfaceGroup = createGroupQuery.getParameter<IFDSSurfaceGroup>(GlobalConstants.OBJECT, null);
                    if (rskFDSSurfaceGroup != null)
                    {
                        rskFDSSurfaceGroup.IsChangeNotificationEnabled = false;
                        rskFDSSurfaceGroup.setName(axisName);
                        rskFDSSurfaceGroup.setParent(fdsSurfaceManager);
                        rskFDSSurfaceGroup.IsChangeNotificationEnabled = true;
                    }
                }
                rskFDSSurface.setParent(rskFDSSurfaceGroup);
            }
            else
            {
                rskFDSSurface.setParent(parentObject);
            }

            rskFDSSurface.UpdateMaxParameterValueIsNaN();

            rskFDSSurface.IsChangeNotificationEnabled = true;
            return rskFDSSurface;
        }

        /// <summary>
        /// Builds a volume slice from an XB box: sorted bounds, a centre position, and a default
        /// G-slice plane through the centre with azimuth and elevation 0. The slice is attached to
        /// parentObject directly when that object is not a 3D surface manager.
        /// </summary>
        private IFDS3DSurface createNewFDS3DSurface(IObject parentObject, List<KeyValuePair<String, String>> deviceProperties)
        {
            char[] trimChars = new char[] { '"', '\'' };
            
            KeyValuePair<string, string> idProperty = deviceProperties.FirstOrDefault(pair => pair.Key == CFDSKeywords.KEY_ID);
            String fdsObjectId = idProperty.Value.Trim(trimChars);
            if (string.IsNullOrWhiteSpace(fdsObjectId))
                return null;

            IFDS3DSurface rskFDSSurface = null;
            CQuery createObjectQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.FDS_3DSURFACE);
            MessageBus.sendQuery(createObjectQuery);
            rskFDSSurface = createObjectQuery.getParameter<IFDS3DSurface>(GlobalConstants.OBJECT, null);
            if (rskFDSSurface == null)
                return null;
            
            rskFDSSurface.IsChangeNotificationEnabled = false;
            rskFDSSurface.FDSObjectId = fdsObjectId;

            foreach (var pair in deviceProperties)
            {
                if (string.IsNullOrWhiteSpace(pair.Key)) continue;
                if (pair.Key.Equals(CFDSKeywords.KEY_QUANTITY, StringComparison.InvariantCultureIgnoreCase))
                {
                    string quantity = pair.Value.Trim(trimChars);
                    rskFDSSurface.Quantity = quantity;
                    setSurfaceAxisSettings(rskFDSSurface);
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_SPEC_ID, StringComparison.InvariantCultureIgnoreCase))
                {
                    string quantity = pair.Value.Trim(trimChars) + " " + CRSKQuantityNames.DENSITY;
                    rskFDSSurface.Quantity = quantity;
                    setSurfaceAxisSettings(rskFDSSurface);
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_CELL_CENTERED, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (pair.Value.Equals(CFDSKeywords.BOOLEAN_TRUE, StringComparison.InvariantCultureIgnoreCase))
                    {
                        rskFDSSurface.IsCellCentered = true;
                    }
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_XB, StringComparison.InvariantCultureIgnoreCase))
                {
                    double value = 0;
                    // IndexOf finds the first pair equal in both key and value, which is this XB
                    // pair unless an identical pair comes earlier. The five following Keys hold
                    // XMax, YMin, YMax, ZMin and ZMax.
                    int index = deviceProperties.IndexOf(pair);
                    CCommonFunctions.TryStrToDouble(pair.Value.Trim(trimChars), out value);
                    rskFDSSurface.XMin = value;
                    CCommonFunctions.TryStrToDouble(deviceProperties[index + 1].Key.Trim(trimChars), out value);
                    rskFDSSurface.XMax = value;
                    CCommonFunctions.TryStrToDouble(deviceProperties[index + 2].Key.Trim(trimChars), out value);
                    rskFDSSurface.YMin = value;
                    CCommonFunctions.TryStrToDouble(deviceProperties[index + 3].Key.Trim(trimChars), out value);
                    rskFDSSurface.YMax = value;
                    CCommonFunctions.TryStrToDouble(deviceProperties[index + 4].Key.Trim(trimChars), out value);
                    rskFDSSurface.ZMin = value;
                    CCommonFunctions.TryStrToDouble(deviceProperties[index + 5].Key.Trim(trimChars), out value);
                    rskFDSSurface.ZMax = value;
                    // Bounds are sorted before the centre is taken, so XB 4,2,0,1,3,0 becomes X
                    // 2..4, Y 0..1 and Z 0..3, with centre (3, 0.5, 1.5).
                    CorrectMinMax(rskFDSSurface);
                    rskFDSSurface.SurfacePositionX = (rskFDSSurface.XMin + rskFDSSurface.XMax) / 2;
                    rskFDSSurface.SurfacePositionY = (rskFDSSurface.YMin + rskFDSSurface.YMax) / 2;
                    rskFDSSurface.SurfacePositionZ = (rskFDSSurface.ZMin + rskFDSSurface.ZMax) / 2;
                    rskFDSSurface.GSlicePositionX = (rskFDSSurface.XMin + rskFDSSurface.XMax) / 2;
                    rskFDSSurface.GSlicePositionY = (rskFDSSurface.YMin + rskFDSSurface.YMax) / 2;
                    rskFDSSurface.GSlicePositionZ = (rskFDSSurface.ZMin + rskFDSSurface.ZMax) / 2;
                    rskFDSSurface.GSliceAzimuth = 0;
                    rskFDSSurface.GSliceElevation = 0;
                    rskFDSSurface.GSlicePoint1X = (rskFDSSurface.XMin + rskFDSSurface.XMax) / 2;
                    rskFDSSurface.GSlicePoint1Y = (rskFDSSurface.YMin + rskFDSSurface.YMax) / 2;
                    rskFDSSurface.GSlicePoint1Z = (rskFDSSurface.ZMin + rskFDSSurface.ZMax) / 2;
                    // The second and third G-slice points lie on the top face along the lower Y
                    // edge: (XMin, YMin, ZMax) and (XMax, YMin, ZMax).
                    rskFDSSurface.GSlicePoint2X = rskFDSSurface.XMin;
                    rskFDSSurface.GSlicePoint2Y = rskFDSSurface.YMin;
                    rskFDSSurface.GSlicePoint2Z = rskFDSSurface.ZMax;
                    rskFDSSurface.GSlicePoint3X = rskFDSSurface.XMax;
                    rskFDSSurface.GSlicePoint3Y = rskFDSSurface.YMin;
                    rskFDSSurface.GSlicePoint3Z = rskFDSSurface.ZMax;
                }
            }
            IFDS3DSurfaceManager fds3DSurfaceManager = parentObject.getObjectCast<IFDS3DSurfaceManager>();
            if (fds3DSurfaceManager != null)
            {
                rskFDSSurface.setParent(fds3DSurfaceManager);
            }
            else
            {
                rskFDSSurface.setParent(parentObject);
            }
            rskFDSSurface.IsChangeNotificationEnabled = true;

            return rskFDSSurface;
        }

        /// <summary>
        /// Swaps each pair so that Min is not above Max on all three axes. A NaN bound makes both
        /// Math.Min and Math.Max return NaN.
        /// </summary>
        private void CorrectMinMax(IFDS3DSurface rskFDSSurface)
        {
            double XMin = rskFDSSurface.XMin;
            double XMax = rskFDSSurface.XMax;
            rskFDSSurface.XMin = Math.Min(XMin, XMax);
            rskFDSSurface.XMax = Math.Max(XMin, XMax);
            double YMin = rskFDSSurface.YMin;
            double YMax = rskFDSSurface.YMax;
            rskFDSSurface.YMin = Math.Min(YMin, YMax);
            rskFDSSurface.YMax = Math.Max(YMin, YMax);
            double ZMin = rskFDSSurface.ZMin;
            double ZMax = rskFDSSurface.ZMax;
            rskFDSSurface.ZMin = Math.Min(ZMin, ZMax);
            rskFDSSurface.ZMax = Math.Max(ZMin, ZMax);
        }

        /// <summary>
        /// Refreshes an existing plane slice only from its PB key and the parser's SLCFIndex.
        /// Quantity is not touched here; UpdateQuantityFromSMV sets it when the .smv file exists.
        /// </summary>
        private void updateFDSSurface(IFDSSurface rskFDSSurface, IFDSSourceObject sourceObject)
        {
            char[] trimChars = new char[] { '"', '\'' };
            
            if (rskFDSSurface == null)
                return;
            CFDSSurface sourceFDSSurface = sourceObject as CFDSSurface;
            if (sourceFDSSurface == null)
                return;
            List<KeyValuePair<String, String>> deviceProperties = sourceFDSSurface.getProperties();
            if (deviceProperties == null)
                return;

            rskFDSSurface.IsChangeNotificationEnabled = false;

            foreach (var pair in deviceProperties)
            {
                if (string.IsNullOrWhiteSpace(pair.Key)) continue;
                if (pair.Key.Equals(CFDSKeywords.KEY_PBX, StringComparison.InvariantCultureIgnoreCase)
                    || pair.Key.Equals(CFDSKeywords.KEY_PBY, StringComparison.InvariantCultureIgnoreCase)
                    || pair.Key.Equals(CFDSKeywords.KEY_PBZ, StringComparison.InvariantCultureIgnoreCase))
                {
                    rskFDSSurface.AxisName = pair.Key.Trim(trimChars);
                    double value = 0;
                    CCommonFunctions.TryStrToDouble(pair.Value.Trim(trimChars), out value);
                    rskFDSSurface.SurfacePosition = value;
                }
            }
            rskFDSSurface.SLCFIndex = sourceFDSSurface.SLCFIndex;

            rskFDSSurface.IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// Refreshes an existing volume slice from its XB box the same way creation does, but only
        /// the bounds and SurfacePosition values change; the G-slice settings keep their earlier
        /// values.
        /// </summary>
        private void updateFDSSurface(IFDS3DSurface rskFDSSurface, IFDSSourceObject sourceObject)
        {
            char[] trimChars = new char[] { '"', '\'' };
            
            if (rskFDSSurface == null)
                return;
            CFDSSurface sourceFDSSurface = sourceObject as CFDSSurface;
            if (sourceFDSSurface == null)
                return;
            List<KeyValuePair<String, String>> deviceProperties = sourceFDSSurface.getProperties();
            if (deviceProperties == null)
                return;

            rskFDSSurface.IsChangeNotificationEnabled = false;

            foreach (var pair in deviceProperties)
            {
                if (string.IsNullOrWhiteSpace(pair.Key)) continue;
                if (pair.Key.Equals(CFDSKeywords.KEY_XB, StringComparison.InvariantCultureIgnoreCase))
                {
                    double value = 0;
                    int index = deviceProperties.IndexOf(pair);
                    CCommonFunctions.TryStrToDouble(pair.Value.Trim(trimChars), out value);
                    rskFDSSurface.XMin = value;
                    CCommonFunctions.TryStrToDouble(deviceProperties[index + 1].Key.Trim(trimChars), out value);
                    rskFDSSurface.XMax = value;
                    CCommonFunctions.TryStrToDouble(deviceProperties[index + 2].Key.Trim(trimChars), out value);
                    rskFDSSurface.YMin = value;
                    CCommonFunctions.TryStrToDouble(deviceProperties[index + 3].Key.Trim(trimChars), out value);
                    rskFDSSurface.YMax = value;
                    CCommonFunctions.TryStrToDouble(deviceProperties[index + 4].Key.Trim(trimChars), out value);
                    rskFDSSurface.ZMin = value;
                    CCommonFunctions.TryStrToDouble(deviceProperties[index + 5].Key.Trim(trimChars), out value);
                    rskFDSSurface.ZMax = value;
                    CorrectMinMax(rskFDSSurface);
                    rskFDSSurface.SurfacePositionX = (rskFDSSurface.XMin + rskFDSSurface.XMax) / 2;
                    rskFDSSurface.SurfacePositionY = (rskFDSSurface.YMin + rskFDSSurface.YMax) / 2;
                    rskFDSSurface.SurfacePositionZ = (rskFDSSurface.ZMin + rskFDSSurface.ZMax) / 2;
                }
            }
            rskFDSSurface.SLCFIndex = sourceFDSSurface.SLCFIndex;

            rskFDSSurface.IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// Same create-then-update pattern as createNewFDSDevice: the CREATE_OBJECT query supplies
        /// the object, the parent and ID are set, and updateFDSMesh copies the values.
        /// </summary>
        private IFDSMesh createNewFDSMesh(IObject parentObject, IFDSSourceObject sourceObject)
        {
            char[] trimChars = new char[] { '"', '\'' };
            
            CFDSMesh sourceFDSMesh = sourceObject as CFDSMesh;
            if (sourceFDSMesh == null)
                return null;
            List<KeyValuePair<String, String>> deviceProperties = sourceFDSMesh.getProperties();
            if (deviceProperties == null)
                return null;
            KeyValuePair<string, string> idProperty = deviceProperties.FirstOrDefault(pair => pair.Key == CFDSKeywords.KEY_ID);
            String fdsObjectId = idProperty.Value.Trim(trimChars);
            if (string.IsNullOrWhiteSpace(fdsObjectId))
                return null;

            IFDSMesh rskFDSMesh = null;
            CQuery createObjectQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.FDS_MESH);
            MessageBus.sendQuery(createObjectQuery);
            rskFDSMesh = createObjectQuery.getParameter<IFDSMesh>(GlobalConstants.OBJECT, null);
            if (rskFDSMesh == null)
                return null;
            rskFDSMesh.IsChangeNotificationEnabled = false;
            rskFDSMesh.setParent(parentObject);
            rskFDSMesh.FDSObjectId = fdsObjectId;
            rskFDSMesh.IsChangeNotificationEnabled = true;
            updateFDSMesh(rskFDSMesh, sourceObject);
            return rskFDSMesh;
        }

        /// <summary>
        /// Copies the cell counts, bounds and MeshIndex from the parser's typed fields rather than
        /// from the raw property list.
        /// </summary>
        private void updateFDSMesh(IFDSMesh rskFDSMesh, IFDSSourceObject sourceObject)
        {
            if (rskFDSMesh == null)
                return;
            CFDSMesh sourceFDSMesh = sourceObject as CFDSMesh;
            if (sourceFDSMesh == null)
                return;
            rskFDSMesh.IsChangeNotificationEnabled = false;

            rskFDSMesh.I = sourceFDSMesh.I;
            rskFDSMesh.J = sourceFDSMesh.J;
            rskFDSMesh.K = sourceFDSMesh.K;

            rskFDSMesh.XMin = sourceFDSMesh.XMin;
            rskFDSMesh.XMax = sourceFDSMesh.XMax;
            rskFDSMesh.YMin = sourceFDSMesh.YMin;
            rskFDSMesh.YMax = sourceFDSMesh.YMax;
            rskFDSMesh.ZMin = sourceFDSMesh.ZMin;
            rskFDSMesh.ZMax = sourceFDSMesh.ZMax;

            rskFDSMesh.MeshIndex = sourceFDSMesh.MeshIndex;

            rskFDSMesh.IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// Creates a REAC whose identity is ReacID, taken from the ID property, not FDSObjectId;
        /// FindFDSObject matches REACs on ReacID. HEAT_OF_COMBUSTION comes from the parser's typed
        /// field. addFdsObjects calls this only after checking that the ID is present and not
        /// blank.
        /// </summary>
        private IFDSReac createNewFDSReac(IObject parentObject, IFDSSourceObject sourceObject)
        {
            char[] trimChars = new char[] { '"', '\'' };

            CFDSReac sourceFDSReac = sourceObject as CFDSReac;
            if (sourceFDSReac == null)
                return null;
            List<KeyValuePair<String, String>> deviceProperties = sourceFDSReac.getProperties();
            if (deviceProperties == null)
                return null;
            KeyValuePair<string, string> idProperty = deviceProperties.FirstOrDefault(pair => pair.Key == CFDSKeywords.KEY_ID);
            if (string.IsNullOrWhiteSpace(idProperty.Value.Trim(trimChars)))
                return null;
            IFDSReac rskFDSReac = null;
            CQuery createObjectQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.FDS_REAC);
            MessageBus.sendQuery(createObjectQuery);
            rskFDSReac = createObjectQuery.getParameter<IFDSReac>(GlobalConstants.OBJECT, null);
            if (rskFDSReac == null)
                return null;
            rskFDSReac.IsChangeNotificationEnabled = false;
            rskFDSReac.setParent(parentObject);
            foreach (var pair in deviceProperties)
            {
                if (string.IsNullOrWhiteSpace(pair.Key)) continue;
                if (pair.Key.Equals(CFDSKeywords.KEY_ID, StringComparison.InvariantCultureIgnoreCase))
                {
                    rskFDSReac.ReacID = pair.Value.Trim(trimChars);
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_FYI, StringComparison.InvariantCultureIgnoreCase))
                {
                    rskFDSReac.FYI = pair.Value.Trim(trimChars);
                }
            }
            rskFDSReac.HEAT_OF_COMBUSTION = sourceFDSReac.HEAT_OF_COMBUSTION;

            rskFDSReac.IsChangeNotificationEnabled = true;
            return rskFDSReac;
        }

        /// <summary>
        /// ReacID and FYI are cleared before the property list is checked, so an entry with no
        /// properties or no ID leaves them empty. Otherwise both are refilled from the ID and FYI
        /// keys.
        /// </summary>
        private void updateFDSReac(IFDSReac rskFDSReac, IFDSSourceObject sourceObject)
        {
            char[] trimChars = new char[] { '"', '\'' };
            
            CFDSReac sourceFDSReac = sourceObject as CFDSReac;
            if (sourceFDSReac == null)
                return;
            if (rskFDSReac == null)
                return;

            rskFDSReac.ReacID = "";
            rskFDSReac.FYI = "";

            List<KeyValuePair<String, String>> deviceProperties = sourceFDSReac.getProperties();
            if (deviceProperties == null)
                return;
            KeyValuePair<string, string> idProperty = deviceProperties.FirstOrDefault(pair => pair.Key == CFDSKeywords.KEY_ID);
            if (string.IsNullOrWhiteSpace(idProperty.Value.Trim(trimChars)))
                return;
            rskFDSReac.IsChangeNotificationEnabled = false;
            foreach (var pair in deviceProperties)
            {
                if (string.IsNullOrWhiteSpace(pair.Key)) continue;
                if (pair.Key.Equals(CFDSKeywords.KEY_ID, StringComparison.InvariantCultureIgnoreCase))
                {
                    rskFDSReac.ReacID = pair.Value.Trim(trimChars);
                }
                else if (pair.Key.Equals(CFDSKeywords.KEY_FYI, StringComparison.InvariantCultureIgnoreCase))
                {
                    rskFDSReac.FYI = pair.Value.Trim(trimChars);
                }
            }
            rskFDSReac.IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// Same pattern as createNewFDSDevice. updateFDSVent then fills SURF_ID, SPREAD_RATE, the
        /// bounds and the XYZ point from the parser's fields.
        /// </summary>
        private IFDSVent createNewFDSVent(IObject parentObject, IFDSSourceObject sourceObject)
        {
            char[] trimChars = new char[] { '"', '\'' };
            
            CFDSVent sourceFDSVent = sourceObject as CFDSVent;
            if (sourceFDSVent == null)
                return null;
            List<KeyValuePair<String, String>> deviceProperties = sourceFDSVent.getProperties();
            if (deviceProperties == null)
                return null;
            KeyValuePair<string, string> idProperty = deviceProperties.FirstOrDefault(pair => pair.Key == CFDSKeywords.KEY_ID);
            String fdsObjectId = idProperty.Value.Trim(trimChars);
            if (string.IsNullOrWhiteSpace(fdsObjectId))
                return null;

            IFDSVent rskFDSVent = null;
            CQuery createObjectQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.FDS_VENT);
            MessageBus.sendQuery(createObjectQuery);
            rskFDSVent = createObjectQuery.getParameter<IFDSVent>(GlobalConstants.OBJECT, null);
            if (rskFDSVent == null)
                return null;
            rskFDSVent.IsChangeNotificationEnabled = false;
            rskFDSVent.setParent(parentObject);
            rskFDSVent.FDSObjectId = fdsObjectId;
            rskFDSVent.IsChangeNotificationEnabled = true;
            updateFDSVent(rskFDSVent, sourceObject);
            return rskFDSVent;
        }

        private void updateFDSVent(IFDSVent rskFDSVent, IFDSSourceObject sourceObject)
        {
            if (rskFDSVent == null)
                return;
            CFDSVent sourceFDSVent = sourceObject as CFDSVent;
            if (sourceFDSVent == null)
                return;
            rskFDSVent.IsChangeNotificationEnabled = false;
            rskFDSVent.SURF_ID = sourceFDSVent.SURF_ID;
            rskFDSVent.SPREAD_RATE = sourceFDSVent.SPREAD_RATE;
            rskFDSVent.XMin = sourceFDSVent.XMin;
            rskFDSVent.XMax = sourceFDSVent.XMax;
            rskFDSVent.YMin = sourceFDSVent.YMin;
            rskFDSVent.YMax = sourceFDSVent.YMax;
            rskFDSVent.ZMin = sourceFDSVent.ZMin;
            rskFDSVent.ZMax = sourceFDSVent.ZMax;
            rskFDSVent.XYZ_X = sourceFDSVent.XYZ_X;
            rskFDSVent.XYZ_Y = sourceFDSVent.XYZ_Y;
            rskFDSVent.XYZ_Z = sourceFDSVent.XYZ_Z;

            rskFDSVent.IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// Same pattern as createNewFDSDevice, with updateFDSObst filling in the values.
        /// </summary>
        private IFDSObst createNewFDSObst(IObject parentObject, IFDSSourceObject sourceObject)
        {
            char[] trimChars = new char[] { '"', '\'' };

            CFDSObst sourceFDSObst = sourceObject as CFDSObst;
            if (sourceFDSObst == null)
                return null;
            List<KeyValuePair<String, String>> deviceProperties = sourceFDSObst.getProperties();
            if (deviceProperties == null)
                return null;
            KeyValuePair<string, string> idProperty = deviceProperties.FirstOrDefault(pair => pair.Key == CFDSKeywords.KEY_ID);
            String fdsObjectId = idProperty.Value.Trim(trimChars);
            if (string.IsNullOrWhiteSpace(fdsObjectId))
                return null;

            IFDSObst rskFDSObst = null;
            CQuery createObjectQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.FDS_OBST);
            MessageBus.sendQuery(createObjectQuery);
            rskFDSObst = createObjectQuery.getParameter<IFDSObst>(GlobalConstants.OBJECT, null);
            if (rskFDSObst == null)
                return null;
            rskFDSObst.IsChangeNotificationEnabled = false;
            rskFDSObst.setParent(parentObject);
            rskFDSObst.FDSObjectId = fdsObjectId;
            rskFDSObst.IsChangeNotificationEnabled = true;
            updateFDSObst(rskFDSObst, sourceObject);
            return rskFDSObst;
        }

        /// <summary>
        /// Copies the OBST fields. SURF_ID loses its surrounding quotes, while ID is taken exactly
        /// as the parser gives it.
        /// </summary>
        private void updateFDSObst(IFDSObst rskFDSObst, IFDSSourceObject sourceObject)
        {
            if (rskFDSObst == null)
                return;
            CFDSObst sourceFDSObst = sourceObject as CFDSObst;
            if (sourceFDSObst == null)
                return;
            char[] trimChars = new char[] { '"', '\'' };
            rskFDSObst.IsChangeNotificationEnabled = false;
            rskFDSObst.ID = sourceFDSObst.ID;
            rskFDSObst.SPREAD_RATE = sourceFDSObst.SPREAD_RATE;
            rskFDSObst.XMin = sourceFDSObst.XMin;
            rskFDSObst.XMax = sourceFDSObst.XMax;
            rskFDSObst.YMin = sourceFDSObst.YMin;
            rskFDSObst.YMax = sourceFDSObst.YMax;
            rskFDSObst.ZMin = sourceFDSObst.ZMin;
            rskFDSObst.ZMax = sourceFDSObst.ZMax;
            rskFDSObst.SURF_ID = sourceFDSObst.SURF_ID.Trim(trimChars);

            rskFDSObst.IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// Same pattern as createNewFDSDevice, with updateFDSSurf filling in the values.
        /// </summary>
        private IFDSSurf createNewFDSSurf(IObject parentObject, IFDSSourceObject sourceObject)
        {
            char[] trimChars = new char[] { '"', '\'' };
            
            CFDSSurf sourceFDSSurf = sourceObject as CFDSSurf;
            if (sourceFDSSurf == null)
                return null;
            List<KeyValuePair<String, String>> deviceProperties = sourceFDSSurf.getProperties();
            if (deviceProperties == null)
                return null;
            KeyValuePair<string, string> idProperty = deviceProperties.FirstOrDefault(pair => pair.Key == CFDSKeywords.KEY_ID);
            String fdsObjectId = idProperty.Value.Trim(trimChars);
            if (string.IsNullOrWhiteSpace(fdsObjectId))
                return null;

            IFDSSurf rskFDSSurf = null;
            CQuery createObjectQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.FDS_SURF);
            MessageBus.sendQuery(createObjectQuery);
            rskFDSSurf = createObjectQuery.getParameter<IFDSSurf>(GlobalConstants.OBJECT, null);
            if (rskFDSSurf == null)
                return null;
            rskFDSSurf.IsChangeNotificationEnabled = false;
            rskFDSSurf.setParent(parentObject);
            rskFDSSurf.FDSObjectId = fdsObjectId;
            rskFDSSurf.IsChangeNotificationEnabled = true;
            updateFDSSurf(rskFDSSurf, sourceObject);
            return rskFDSSurf;
        }

        /// <summary>
        /// Copies the rate, flow, HRRPUA, TMP_FRONT and MLRPUA values that the fire-load check in
        /// importFDSDeviceFile reads. MATL_ID loses its surrounding quotes.
        /// </summary>
        private void updateFDSSurf(IFDSSurf rskFDSSurf, IFDSSourceObject sourceObject)
        {
            if (rskFDSSurf == null)
                return;
            CFDSSurf sourceFDSSurf = sourceObject as CFDSSurf;
            if (sourceFDSSurf == null)
                return;
            char[] trimChars = new char[] { '"', '\'' };
            rskFDSSurf.IsChangeNotificationEnabled = false;
            rskFDSSurf.SPREAD_RATE = sourceFDSSurf.SPREAD_RATE;
            rskFDSSurf.VOLUME_FLOW = sourceFDSSurf.VOLUME_FLOW;
            rskFDSSurf.HRRPUA = sourceFDSSurf.HRRPUA;
            rskFDSSurf.TMP_FRONT = sourceFDSSurf.TMP_FRONT;
            rskFDSSurf.MLRPUA = sourceFDSSurf.MLRPUA;
            rskFDSSurf.MATL_ID = sourceFDSSurf.MATL_ID.Trim(trimChars);

            rskFDSSurf.IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// Same pattern as createNewFDSDevice, with updateFDSMatl filling in the values.
        /// </summary>
        private IFDSMatl createNewFDSMatl(IObject parentObject, IFDSSourceObject sourceObject)
        {
            char[] trimChars = new char[] { '"', '\'' };

            CFDSMatl sourceFDSMatl = sourceObject as CFDSMatl;
            if (sourceFDSMatl == null)
                return null;
            List<KeyValuePair<String, String>> deviceProperties = sourceFDSMatl.getProperties();
            if (deviceProperties == null)
                return null;
            KeyValuePair<string, string> idProperty = deviceProperties.FirstOrDefault(pair => pair.Key == CFDSKeywords.KEY_ID);
            String fdsObjectId = idProperty.Value.Trim(trimChars);
            if (string.IsNullOrWhiteSpace(fdsObjectId))
                return null;

            IFDSMatl rskFDSMatl = null;
            CQuery createObjectQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.FDS_MATL);
            MessageBus.sendQuery(createObjectQuery);
            rskFDSMatl = createObjectQuery.getParameter<IFDSMatl>(GlobalConstants.OBJECT, null);
            if (rskFDSMatl == null)
                return null;
            rskFDSMatl.IsChangeNotificationEnabled = false;
            rskFDSMatl.setParent(parentObject);
            rskFDSMatl.FDSObjectId = fdsObjectId;
            rskFDSMatl.IsChangeNotificationEnabled = true;

            updateFDSMatl(rskFDSMatl, sourceObject);
            return rskFDSMatl;
        }

        /// <summary>
        /// Copies the material fields; FYI and SPEC_ID lose their surrounding quotes.
        /// </summary>
        private void updateFDSMatl(IFDSMatl rskFDSMatl, IFDSSourceObject sourceObject)
        {
            if (rskFDSMatl == null)
                return;
            CFDSMatl sourceFDSMatl = sourceObject as CFDSMatl;
            if (sourceFDSMatl == null)
                return;
            char[] trimChars = new char[] { '"', '\'' };
            rskFDSMatl.IsChangeNotificationEnabled = false;
            rskFDSMatl.FYI = sourceFDSMatl.FYI.Trim(trimChars);
            rskFDSMatl.SPECIFIC_HEAT = sourceFDSMatl.SPECIFIC_HEAT;
            rskFDSMatl.CONDUCTIVITY = sourceFDSMatl.CONDUCTIVITY;
            rskFDSMatl.DENSITY = sourceFDSMatl.DENSITY;
            rskFDSMatl.HEAT_OF_COMBUSTION = sourceFDSMatl.HEAT_OF_COMBUSTION;
            rskFDSMatl.N_REACTIONS = sourceFDSMatl.N_REACTIONS;
            rskFDSMatl.SPEC_ID = sourceFDSMatl.SPEC_ID.Trim(trimChars);
            rskFDSMatl.NU_SPEC = sourceFDSMatl.NU_SPEC;
            rskFDSMatl.REFERENCE_TEMPERATURE = sourceFDSMatl.REFERENCE_TEMPERATURE;
            rskFDSMatl.HEATING_RATE = sourceFDSMatl.HEATING_RATE;
            rskFDSMatl.IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// Makes sure the device manager holds a device whose FDSObjectId is
        /// CRSKFDSProperties.HRRDeviceName, creating it with Quantity HRR when it is missing.
        /// addFdsObjects never deletes HRR devices and linkFDSDevicesWithPoints skips them, so this
        /// device stays out of calculation points.
        /// </summary>
        private void createAdditionalDevices(IScenario scenario)
        {
            if (scenario == null)
                return;
            IObject fdsDeviceManager = scenario.getChild<IFDSDeviceManager>();
            if (fdsDeviceManager == null)
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. DeviceManager not found in scenario " + scenario.getName());
                return;
            }
            List<IFDSDevice> fdsDevices = new List<IFDSDevice>();
            fdsDeviceManager.getAllChildsCast(fdsDevices);
            IFDSDevice hrrDevice = fdsDevices.FirstOrDefault(device => device.FDSObjectId == CRSKFDSProperties.HRRDeviceName);
            if (hrrDevice != null)
                return;
            CQuery createObjectQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.FDS_DEVICE);
            MessageBus.sendQuery(createObjectQuery);
            hrrDevice = createObjectQuery.getParameter<IFDSDevice>(GlobalConstants.OBJECT, null);
            if (hrrDevice == null)
                return;
            hrrDevice.IsChangeNotificationEnabled = false;
            hrrDevice.setParent(fdsDeviceManager);
            hrrDevice.FDSObjectId = CRSKFDSProperties.HRRDeviceName;
            hrrDevice.Quantity = CRSKQuantityNames.HRR;
            hrrDevice.updateQuantityMeasureUnit();

            hrrDevice.IsChangeNotificationEnabled = true;
        }
        #endregion

        #region import result file
        /// <summary>
        /// Imports a result CSV. Names containing _devc.csv go to parseDevcFile and names
        /// containing _hrr.csv go to parseHrrFile. The records are sent in one ADD_DATA_RECORDS
        /// query under the scenario's ID, and the helper passed in PROGRESS_BAR_HELPER is then
        /// closed.
        /// </summary>
        private void importFDSResultFile(IQuery query)
        {
            String fileName = query.getParameter<string>("FileName");
            if (string.IsNullOrWhiteSpace(fileName))
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. FileName is Empty.");
                return;
            }
            if (!File.Exists(fileName))
            {
                string encodedFileName = CCommonFunctions.getEncodedFileName(fileName);
                if (!File.Exists(encodedFileName))
                {
                    ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. File " + fileName + " not found.");
                    return;
                }
                fileName = encodedFileName;
            }
            IObject obj = query.getParameter<IObject>("Scenario", null);
            if (obj == null)
            {
                obj = _model.getFirstObject<IScenario>();
            }
            if (obj == null)
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. Scenario not found in project.");
                return;
            }
            
            List<IDataRecord> rskDataRecords = null;
            // Dispatch is by substring, so a name containing _devc.csv anywhere takes the first
            // branch.
            if (fileName.Contains("_devc.csv"))
            {
                rskDataRecords = parseDevcFile(fileName);
            }
            else if (fileName.Contains("_hrr.csv"))
            {
                rskDataRecords = parseHrrFile(fileName);
            }
            // Any other file name leaves rskDataRecords null and returns here, before the helper
            // close query.
            if (rskDataRecords == null)
                return;
            String scenarioID = obj.getId();
            
            // An empty list sends no records, but the helper is still closed.
            if (rskDataRecords.Count > 0)
            {
                CQuery importDataRecordsQuery = new CQuery((int)QueryCode.ADD_DATA_RECORDS);
                importDataRecordsQuery.setParameter(GlobalConstants.DATA_RECORDS, rskDataRecords);
                importDataRecordsQuery.setParameter(GlobalConstants.SECTION_ID, scenarioID);
                MessageBus.sendQuery(importDataRecordsQuery);
            }

            // The helper object received with the query is passed back unchanged in the close
            // query.
            MessageBus.sendQuery(new CQuery(CCommonOperationCode.operationCloseWaitCursorProgressBarHelper, GlobalConstants.PROGRESS_BAR_HELPER, query.getParameter<object>(GlobalConstants.PROGRESS_BAR_HELPER, null)));
        }

        /// <summary>
        /// Turns each device column of a _devc.csv file into one data record per time row, tagged
        /// FDS. Devices with no values are dropped and reported. Devices with fewer values than the
        /// longest column are kept but reported.
        /// </summary>
        private List<IDataRecord> parseDevcFile(string fileName)
        {
            String msg = string.Format(LocalizerBus.getL("ImportFileProcessStart"), fileName.Replace(GlobalConstants.UNC_POSTFIX, ""));
            MessageBus.sendMessage(MessageImportStart, msg);

            msg = string.Empty;
            List<CFDSData> sourceFDSDataRecords = null;
            try
            {
                sourceFDSDataRecords = CFDSFileHelper.getCSVData(fileName, onImportCallback);
                // Количество записей по времени, если 0 - то не всё удалось прочитать
                // Бывает так, что timeString не содержит времени
                int time_count = 0;
                // The longest column length stands for the full number of time rows. Columns of
                // 120, 120 and 80 rows give 120, and the 80-row device is reported as partly read.
                sourceFDSDataRecords.ForEach(d => { if (d.Table.Count > time_count) time_count = d.Table.Count; });
                // Смотрим какие датчики не нули и нужно вывести ошибку о том , что не все удалось прочитать

                sourceFDSDataRecords.ForEach(d => 
                    {
                        if (d.Table.Count != 0 && d.Table.Count != time_count)
                            msg += "Для датчика " + d.Name + " удалось прочитать не все значения из файла " + fileName + Environment.NewLine;
                                
                    }
                    );
                // Убираем датчики, которые не удалось прочитать
                List<CFDSData> remove = new List<CFDSData>();
                sourceFDSDataRecords.ForEach(d => 
                {
                    if (d.Table.Count == 0)
                        remove.Add(d);
                }
                    );

                // msg keeps growing, so each addError call carries every message collected so far,
                // and the final progress message below starts with all of them.
                remove.ForEach (d => 
                {
                    msg += "Не удалось прочитать датчик " + d.Name + " из файла " + fileName + Environment.NewLine;

                    ErrorBus.addError(MessagePriority.prHight, msg);

                    sourceFDSDataRecords.Remove(d);
                }
                    );
            }
            catch (Exception ex)
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. File " + fileName + " parsing error. Message: " + ex.Message);
            }

            // If getCSVData itself threw, sourceFDSDataRecords is still null and an empty list is
            // returned without the end message.
            List<IDataRecord> resultDataRecords = new List<IDataRecord>();
            if (sourceFDSDataRecords == null)
                return resultDataRecords;

            for (int i = 0; i < sourceFDSDataRecords.Count; i++)
            {
                CFDSData fDSDataRecord = sourceFDSDataRecords[i];
                char[] trimChars = new char[] { '"', '\'' };
                foreach (KeyValuePair<double, double> keyValue in fDSDataRecord.Table)
                {
                    IDataRecord rskDataRecord = new CDataRecord();
                    // SourceID is the column name without quotes and ParameterName is the column's
                    // measure; RelativeTime and Value come from the column's time-to-value table.
                    rskDataRecord.SourceID = fDSDataRecord.Name.Trim(trimChars);
                    rskDataRecord.ParameterName = fDSDataRecord.Measure;
                    rskDataRecord.RelativeTime = keyValue.Key;
                    rskDataRecord.Value = keyValue.Value;
                    rskDataRecord.Tag = CRSKDataRecordTags.FDS;
                    resultDataRecords.Add(rskDataRecord);
                }
            }
            msg += string.Format(LocalizerBus.getL("ImportFileProcessEnd"), fileName.Replace(GlobalConstants.UNC_POSTFIX, ""));
            MessageBus.sendMessage(MessageImportProgress, msg);
            return resultDataRecords;
        }

        /// <summary>
        /// Builds one HRR data record per parsed row, taking the value from the row's parameter
        /// named with the lower-case HRR name. A parse failure is logged and yields an empty list.
        /// </summary>
        private List<IDataRecord> parseHrrFile(string fileName)
        {
            String msg = string.Format(LocalizerBus.getL("ImportFileProcessStart"), fileName.Replace(GlobalConstants.UNC_POSTFIX, ""));
            MessageBus.sendMessage(MessageImportStart, msg);

            List<IFDSDataRecord> sourceFDSDataRecords = null;
            try
            {
                sourceFDSDataRecords = parser_fds.VELBELIA.CParserVELBELIA.parseHrr(fileName, onImportCallback);
            }
            catch (Exception ex)
            {
                ErrorBus.addError(MessagePriority.prHight, "rskImportFDSFileExecutor. File " + fileName + " parsing error. Message: " + ex.Message);
            }

            List<IDataRecord> resultDataRecords = new List<IDataRecord>();
            if (sourceFDSDataRecords == null)
                return resultDataRecords;

            for (int i = 0; i < sourceFDSDataRecords.Count; i++)
            {
                IFDSDataRecord fDSDataRecord = sourceFDSDataRecords[i];
                IDataRecord rskDataRecord = new CDataRecord();
                rskDataRecord.SourceID = fDSDataRecord.Name.Trim();
                rskDataRecord.ParameterName = CRSKQuantityNames.HRR;
                rskDataRecord.RelativeTime = fDSDataRecord.RelativeTime;
                rskDataRecord.Value = fDSDataRecord.getParameter(CRSKQuantityNames.HRR.ToLower());
                rskDataRecord.Tag = CRSKDataRecordTags.FDS;
                resultDataRecords.Add(rskDataRecord);
            }

            msg = string.Format(LocalizerBus.getL("ImportFileProcessEnd"), fileName.Replace(GlobalConstants.UNC_POSTFIX, ""));
            MessageBus.sendMessage(MessageImportProgress, msg);

            return resultDataRecords;
        }

        private void onImportCallback(string file, int currentLine, int totalLine)
        {
            // Перевод в int происходит автоматически без потерь (100% < totalLine < 214 748 364)
            int currentProgress = 0;
            if (totalLine != 0)
            {
                currentProgress = (int)(((currentLine + 1) / (Single)totalLine) * 100);
                if (currentProgress > 100)
                    currentProgress = 100;
            }

            String sMsg = string.Format(LocalizerBus.getL("ImportFileProcess"), file.Replace(GlobalConstants.UNC_POSTFIX, ""), currentProgress);
            MessageBus.sendMessage(MessageImportProgress, sMsg);
        }
        #endregion

        /// <summary>
        /// With a Scenario parameter, only that scenario is linked; otherwise every scenario in the
        /// model is.
        /// </summary>
        private void linkFDSDevicesWithPoints(IQuery query)
        {
            IScenario lScenario = query.getParameter<IScenario>("Scenario", null);
            if (lScenario != null)
            {
                linkFDSDevicesWithPoints(lScenario);
            }
            else
            {
                List<IScenario> scenarios = _model.getObjectsCast<IScenario>();

                for (int i = 0; i < scenarios.Count; i++)
                {
                    IScenario scenario = scenarios[i];
                    linkFDSDevicesWithPoints(scenario);
                }
            }
        }

        /// <summary>
        /// Attaches each non-HRR device to a calculation point, creating a point when none fits.
        /// Points are checked in list order. The first one that already lists the device's ID, or
        /// lies within 0.001 of the device, ends the search, so at most one of rskLikePoint and
        /// rskPoint is set.
        /// </summary>
        private void linkFDSDevicesWithPoints(IScenario scenario)
        {
            if (scenario == null)
                return;
            IObject pointManager = scenario.getChild<IPointManager>();
            List<IFDSDevice> fdsDevices = new List<IFDSDevice>();
            scenario.getAllChildsCast(fdsDevices);
            List<ICalculationPoint> rskUpdatedPoints = new List<ICalculationPoint>();
            List<ICalculationPoint> existedPoints = new List<ICalculationPoint>();
            scenario.getAllChildsCast(existedPoints);
            for (int a = 0; a < fdsDevices.Count; a++)
            {
                IFDSDevice fdsDevice = fdsDevices[a];
                String deviceID = fdsDevice.FDSObjectId;

                if (fdsDevice.Quantity == CRSKQuantityNames.HRR)
                {
                    continue;
                }

                ICalculationPoint rskPoint = null;
                ICalculationPoint rskLikePoint = null;

                for (int b = 0; b < existedPoints.Count; b++)
                {
                    ICalculationPoint point = existedPoints[b];
                    if (point.getLinkedFDSDeviceNames().Contains(deviceID))
                    {
                        rskLikePoint = point;
                        break;
                    }
                    // Для того, чтобы устройство FDS добавилось к Расчетной точке, если координаты
                    // расчетной точки совпадают с точностью до Epsilon = 0.001 с координатами устройства FDS
                    if (Math.Sqrt((point.X - fdsDevice.X) * (point.X - fdsDevice.X) + (point.Y - fdsDevice.Y) * (point.Y - fdsDevice.Y) + (point.Z - fdsDevice.Z) * (point.Z - fdsDevice.Z)) <= 0.001)
                    {
                        // A point at (1, 2, 3.0005) matches a device at (1, 2, 3), at a distance
                        // of 0.0005.
                        rskPoint = point;
                        break;
                    }
                }
                ICalculationPoint rsk = rskLikePoint;
                if (rsk == null)
                    rsk = rskPoint;

                if (rsk == null)
                {
                    // NeedImportNewPoint counts as true when absent; when it is false, devices
                    // without a matching point stay unlinked.
                    if (!ConfigBus.getParameter<bool>("NeedImportNewPoint", true))
                    {
                        continue; // не нужно добавлять расчетные точки
                    }

                    CQuery lQuery = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", CClassNames.CALC_POINT);
                    MessageBus.sendQuery(lQuery);
                    rsk = lQuery.getParameter<ICalculationPoint>(GlobalConstants.OBJECT);

                    if (rsk == null)
                        continue;

                    // IsSetNamePointByDevice, false when absent, names the point after the number
                    // in the device name. The name is lower-cased and co2, then o2, are removed.
                    // Characters are then taken from the first digit on, keeping digits and
                    // lsepSymbol characters and stopping at any other character, and separators
                    // are trimmed. CO2_12.5a gives 12.5, and dev_3_ gives 3.
                    if (ConfigBus.getParameter<bool>("IsSetNamePointByDevice", false))
                    {
                        // получаем окончательное имя
                        // 1. перевод в нижний регистр
                        var name = fdsDevice.getName().ToLower();
                        // 2. удаление "co2" и "o2"
                        var capitalLetters = new string[] { "co2", "o2" };
                        foreach (string capital in capitalLetters)
                            name = name.Replace(capital, string.Empty);
                        // 3. выделяем номер
                        bool bFindNumberStart = false;
                        String lstrValue = string.Empty;

                        char[] lsepSymbol = new char[] { '.', GlobalConstants.COMMA_SEPARATOR, '_', '-', '/' };

                        foreach (char lChar in name)
                        {
                            if ((lChar >= '0') && (lChar <= '9'))
                            {
                                bFindNumberStart = true;

                            }
                            else
                                if (bFindNumberStart && (Array.IndexOf(lsepSymbol,lChar)==-1))
                                {
                                    break;
                                }
                            if (bFindNumberStart)
                                lstrValue += lChar;
                        }
                        if (!string.IsNullOrEmpty(lstrValue))
                            rsk.setName(lstrValue.Trim(lsepSymbol));
                    }
                    rsk.IsChangeNotificationEnabled = false;
                    rsk.setParent(pointManager);
                    rsk.IsChangeNotificationEnabled = true;
                    // New points join existedPoints, so a later device at the same spot reuses the
                    // point instead of creating another.
                    existedPoints.Add(rsk);
                }
                rsk.IsChangeNotificationEnabled = false;
                rsk.addFDSDevice(fdsDevice);
                // Позиция по мере определения
                if (!rskUpdatedPoints.Contains(rsk))
                {
                    // Only the first device linked to a point in this pass moves the point to that
                    // device's coordinates; later devices on the same point leave its position
                    // alone.
                    rskUpdatedPoints.Add(rsk);
                    //Перемещаем в точку с FDS устройства
                    rsk.X = fdsDevice.X;
                    rsk.Y = fdsDevice.Y;
                    rsk.Z = fdsDevice.Z;
                }
                rsk.IsChangeNotificationEnabled = true;
            }
            // Every point in the list, old or new, gets updateComboBoxProperties once, after all
            // devices are linked.
            foreach (ICalculationPoint point in existedPoints)
            {
                point.updateComboBoxProperties();
            }
        }

        /// <summary>
        /// Applies fixed axis ranges for known quantities, compared case-insensitively; the first
        /// match returns, and other quantities keep their current settings. VISIBILITY gets an
        /// inverted 0..30 axis and TEMPERATURE 20..150. CARBON_DIOXIDE gets 0..0.25 and
        /// CARBON_MONOXIDE 0..0.002. OXYGEN gets an inverted 0.1..0.28 and HCL 0..4.6e-5.
        /// Auto-scale is off for each.
        /// </summary>
        private void setSurfaceAxisSettings(IFDSSurface surface)
        {
            if (surface == null) return;
            string quantity = surface.Quantity;
            if (string.IsNullOrWhiteSpace(quantity)) return;
            bool mainConditions = (surface.Quantity != null)
                && ((quantity.Equals(CRSKQuantityNames.VISIBILITY, StringComparison.InvariantCultureIgnoreCase)
                || quantity.Equals(CRSKQuantityNames.SOOT_VISIBILITY, StringComparison.InvariantCultureIgnoreCase)));
            // для тел. и куб. срезов
            if (mainConditions)
            {
                surface.IsInvertAxis = true;
                surface.IsAutoScale = false;
                surface.AxisMinValue = 0;
                surface.AxisMaxValue = 30;
                return;
            }
            if (quantity.Equals(CRSKQuantityNames.TEMPERATURE, StringComparison.InvariantCultureIgnoreCase))
            {
                surface.IsInvertAxis = false;
                surface.IsAutoScale = false;
                surface.AxisMinValue = 20;
                surface.AxisMaxValue = 150;
                return;
            }
            mainConditions = (surface.Quantity != null)
                && ((quantity.Equals(CRSKQuantityNames.CARBON_DIOXIDE, StringComparison.InvariantCultureIgnoreCase)
                || quantity.Equals(CRSKQuantityNames.CARBON_DIOXIDE_DENSITY, StringComparison.InvariantCultureIgnoreCase)));
            if (mainConditions)
            {
                surface.IsInvertAxis = false;
                surface.IsAutoScale = false;
                surface.AxisMinValue = 0;
                surface.AxisMaxValue = 0.25;
                return;
            }
            mainConditions = (surface.Quantity != null)
                && ((quantity.Equals(CRSKQuantityNames.CARBON_MONOXIDE, StringComparison.InvariantCultureIgnoreCase)
                || quantity.Equals(CRSKQuantityNames.CARBON_MONOXIDE_DENSITY, StringComparison.InvariantCultureIgnoreCase)));
            if (mainConditions)
            {
                surface.IsInvertAxis = false;
                surface.IsAutoScale = false;
                surface.AxisMinValue = 0;
                surface.AxisMaxValue = 0.002;
                return;
            }
            mainConditions = (surface.Quantity != null)
                && ((quantity.Equals(CRSKQuantityNames.OXYGEN, StringComparison.InvariantCultureIgnoreCase)
                || quantity.Equals(CRSKQuantityNames.OXYGEN_DENSITY, StringComparison.InvariantCultureIgnoreCase)));
            if (mainConditions)
            {
                surface.IsInvertAxis = true;
                surface.IsAutoScale = false;
                surface.AxisMinValue = 0.1;
                surface.AxisMaxValue = 0.28;
                return;
            }
            mainConditions = (surface.Quantity != null)
                && ((quantity.Equals(CRSKQuantityNames.HCL, StringComparison.InvariantCultureIgnoreCase)
                || quantity.Equals(CRSKQuantityNames.HCL_DENSITY, StringComparison.InvariantCultureIgnoreCase)));
            if (mainConditions)
            {
                surface.IsInvertAxis = false;
                surface.IsAutoScale = false;
                surface.AxisMinValue = 0;
                surface.AxisMaxValue = 4.6e-5;
                return;
            }
        }

        /// <summary>
        /// Same table for volume slices, except that the visibility quantities leave auto-scale on.
        /// </summary>
        private void setSurfaceAxisSettings(IFDS3DSurface surface)
        {
            if (surface == null) return;
            string quantity = surface.Quantity;
            if (string.IsNullOrWhiteSpace(quantity)) return;
            bool mainConditions = (surface.Quantity != null)
                && ((quantity.Equals(CRSKQuantityNames.VISIBILITY, StringComparison.InvariantCultureIgnoreCase)
                || quantity.Equals(CRSKQuantityNames.SOOT_VISIBILITY, StringComparison.InvariantCultureIgnoreCase)));
            // для тел. и куб. срезов
            if (mainConditions)
            {
                surface.IsInvertAxis = true;
                surface.IsAutoScale = true;
                surface.AxisMinValue = 0;
                surface.AxisMaxValue = 30;
                return;
            }
            if (quantity.Equals(CRSKQuantityNames.TEMPERATURE, StringComparison.InvariantCultureIgnoreCase))
            {
                surface.IsInvertAxis = false;
                surface.IsAutoScale = false;
                surface.AxisMinValue = 20;
                surface.AxisMaxValue = 150;
                return;
            }
            mainConditions = (surface.Quantity != null)
                && ((quantity.Equals(CRSKQuantityNames.CARBON_DIOXIDE, StringComparison.InvariantCultureIgnoreCase)
                || quantity.Equals(CRSKQuantityNames.CARBON_DIOXIDE_DENSITY, StringComparison.InvariantCultureIgnoreCase)));
            if (mainConditions)
            {
                surface.IsInvertAxis = false;
                surface.IsAutoScale = false;
                surface.AxisMinValue = 0;
                surface.AxisMaxValue = 0.25;
                return;
            }
            mainConditions = (surface.Quantity != null)
                && ((quantity.Equals(CRSKQuantityNames.CARBON_MONOXIDE, StringComparison.InvariantCultureIgnoreCase)
                || quantity.Equals(CRSKQuantityNames.CARBON_MONOXIDE_DENSITY, StringComparison.InvariantCultureIgnoreCase)));
            if (mainConditions)
            {
                surface.IsInvertAxis = false;
                surface.IsAutoScale = false;
                surface.AxisMinValue = 0;
                surface.AxisMaxValue = 0.002;
                return;
            }
            mainConditions = (surface.Quantity != null)
                && ((quantity.Equals(CRSKQuantityNames.OXYGEN, StringComparison.InvariantCultureIgnoreCase)
                || quantity.Equals(CRSKQuantityNames.OXYGEN_DENSITY, StringComparison.InvariantCultureIgnoreCase)));
            if (mainConditions)
            {
                surface.IsInvertAxis = true;
                surface.IsAutoScale = false;
                surface.AxisMinValue = 0.1;
                surface.AxisMaxValue = 0.28;
                return;
            }
            mainConditions = (surface.Quantity != null)
                && ((quantity.Equals(CRSKQuantityNames.HCL, StringComparison.InvariantCultureIgnoreCase)
                || quantity.Equals(CRSKQuantityNames.HCL_DENSITY, StringComparison.InvariantCultureIgnoreCase)));
            if (mainConditions)
            {
                surface.IsInvertAxis = false;
                surface.IsAutoScale = false;
                surface.AxisMinValue = 0;
                surface.AxisMaxValue = 4.6e-5;
                return;
            }
        }
    }
}
