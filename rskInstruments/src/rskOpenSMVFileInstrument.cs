/*
 * Opens a scenario's .smv results file in an external viewer whose path is kept in _smokeViewPath.
 * getPathToExecutableFile resolves that path from config, or derives it from _pyrosimPath, which
 * itself comes from config or the registry. As a last resort, select asks for the file through a
 * dialog. Any path found or chosen is written back to config, so later runs can skip the lookup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

using telrara;
using telrara.Instruments;
using telrara.Buses;
using telrara.Objects;
using telrara.Common;
using telrara.Executors;
using telrara.Helpers;

using rsk.Objects;
using rsk.Controls;

using Microsoft.Win32;

namespace rsk.Instruments
{
    public class rskOpenSMVFileInstrument : CPushButtonInstrument
    {
        /// <summary>
        /// Path of the executable whose folder the viewer path is derived from, filled from config
        /// or the registry.
        /// </summary>
        private string _pyrosimPath = string.Empty;
        /// <summary>
        /// Path of the viewer executable, read again before every launch.
        /// </summary>
        private string _smokeViewPath = string.Empty;

        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addComponentName("btnOpenSMVFile");
            setToolTip("OpenSMVFile");
            setHotKeyToolTip("Ctrl+Y");

            // Resolving at startup also persists any path found in the registry right away.
            getPathToExecutableFile();
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();

            IObject currentObject = getCurrentObject();

            if (currentObject == null) 
                return;

            var scenario = currentObject.getObjectCast<IScenario>();

            if (scenario == null) 
                return;

            var fds = scenario.FdsFileName;

            if (String.IsNullOrWhiteSpace(fds)) 
            {
                MessageBox.Show(String.Format(LocalizerBus.getL("FDSFileNameIsEmpty"), scenario.getName()));
                return;
            }

            // Example: C:\runs\case.fds gives C:\runs\case.smv in the same folder.
            var smv = Path.GetDirectoryName(fds) + "\\" + Path.GetFileNameWithoutExtension(fds) + ".smv";

            if (File.Exists(smv) == false)
            {
                // When the plain name is missing, the name produced by getEncodedFileName is tried
                // before giving up.
                string encodedFile = CCommonFunctions.getEncodedFileName(smv);

                if (File.Exists(encodedFile))
                    smv = encodedFile;
                else
                {
                    MessageBox.Show(String.Format(LocalizerBus.getL("FileNotFoundError"), smv));
                    return;
                }
            }

            // Read again so that config edits made since initialize take effect.
            getPathToExecutableFile();

            //если путя нет или не указан - покажем диалог и запишем его в конфиг
            if (String.IsNullOrWhiteSpace(_smokeViewPath) || File.Exists(_smokeViewPath) == false)
            {
                //покажем диалог выбора файла
                var pathDialog = new RskPathDialog();
                pathDialog.Message = LocalizerBus.getL("SelectSmokeviewFile");
                pathDialog.FileName = _smokeViewPath;

                // Cancelling the dialog ends the command without a message.
                if (pathDialog.ShowDialog() != true)
                    return;

                _smokeViewPath = pathDialog.FileName;

                // The chosen path is stored before the existence check below runs.
                ConfigBus.setParameter("SmokeViewPath", _smokeViewPath);
            }

            //если снова нет - значит пользователь наврал или файл недоступен, выйдем
            if (String.IsNullOrWhiteSpace(_smokeViewPath) || File.Exists(_smokeViewPath) == false)
            {
                MessageBox.Show(String.Format(LocalizerBus.getL("FileNotFoundError"), _smokeViewPath));
                return;
            }

            try
            {
                // The .smv path is wrapped in quotes so a folder containing spaces reaches the
                // viewer as one argument. Launch failures are shown in a message box.
                Process.Start(_smokeViewPath, "\"" + smv + "\"");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            return obj.getObject<IScenario>();
        }

        /// <summary>
        /// Fills both path fields. Config values win; the registry and derived paths are tried only
        /// when the stored file is blank or absent.
        /// </summary>
        void getPathToExecutableFile()
        {
            _pyrosimPath = ConfigBus.getParameter("PyrosimPath", string.Empty);
            _smokeViewPath = ConfigBus.getParameter("SmokeViewPath", ConfigBus.SmokeViewPathDefaultPath);

            //пробуем определить
            if (String.IsNullOrWhiteSpace(_pyrosimPath) || File.Exists(_pyrosimPath) == false)
            {
                try
                {
                    // Reads the default value of the open command registered for .psm project
                    // files under HKLM.
                    using (var regKey = Registry.LocalMachine.OpenSubKey(@"Software\Classes\PyroSim.psmfile\Shell\Open\Command"))
                    {
                        if (regKey != null)
                        {
                            // Example: the command "C:\App\app.exe" "%1" splits on quotes into "",
                            // C:\App\app.exe, " ", %1 and "", so element 1 is the executable path.
                            var command = (string)regKey.GetValue("");

                            // An empty command returns from the whole method, so the viewer path
                            // is not derived in this call either.
                            if (String.IsNullOrWhiteSpace(command) == true)
                                return;

                            //первая кавычка закрывает путь
                            var strTmp = command.Split('\"');

                            if (strTmp.Length >= 2)
                            {
                                _pyrosimPath = strTmp[1];
                                ConfigBus.setParameter("PyrosimPath", _pyrosimPath);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // As a fallback, the viewer is taken to live in fds32 beside that executable, for
            // example C:\App\fds32\smokeview.exe. It is saved without checking that it exists;
            // select performs that check.
            if (String.IsNullOrWhiteSpace(_smokeViewPath) || File.Exists(_smokeViewPath) == false)
            {
                if (String.IsNullOrWhiteSpace(_pyrosimPath) == false && File.Exists(_pyrosimPath) == true)
                {
                    _smokeViewPath = Path.GetDirectoryName(_pyrosimPath) + "\\fds32\\smokeview.exe";
                    ConfigBus.setParameter("SmokeViewPath", _smokeViewPath);
                }
            }
        }
    }
}
