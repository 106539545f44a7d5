/*
 * Sets up the application when the main window is built. It picks the UI culture from config,
 * falling back to the current culture, stores the window and a new CModel in ParameterBus, and
 * reports required DLLs that are missing. It then creates and initializes the query, view and
 * instrument controllers in that order. If a project extension is configured, it registers a
 * per-user file association whose open command passes the file path as the first argument. That
 * argument is read back to send an open-project query, or else a new-project query is sent.
 */
using telrara.Info;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using telrara.Buses;
using telrara.Executors;
using telrara.Instruments;
using telrara.Model;
using telrara.Views;

namespace telrara.Controllers
{
    public class CMainController
    {
        private IModel _model;
        private CInstrumentController _instrumentController;
        private CQueryController _queryController;
        private CViewController _viewController;
        /// <summary>
        /// Name fragments that CheckExistDLLs looks for. The list is empty here, so the check
        /// passes unless an override of initialize fills it before calling the base.
        /// </summary>
        protected List<string> _need_dlls = new List<string>();

        public CMainController(Window mainWindow)
        {
            initialize(mainWindow);
        }

        /// <summary>
        /// This runs from the base constructor, so an override executes before any derived
        /// constructor body.
        /// </summary>
        protected virtual void initialize(Window mainWindow)
        {
            string locale = System.Globalization.CultureInfo.CurrentCulture.Name;
            LocalizerBus.setDefaultCulture(ConfigBus.getParameter<string>("CultureName", locale));
            LocalizerBus.initialize();

            ParameterBus.setParameter("MainWindow", mainWindow);

            _model = new CModel();
            ParameterBus.setParameter("Model", _model);

            List<string> not_found_files = new List<string>();
            if (!CheckExistDLLs(not_found_files))
            {
                MessageBox.Show("DLL not found! " + string.Join(", ", not_found_files));
            }

            _queryController = new CQueryController();
            _queryController.initialize();

            _viewController = new CViewController();
            _viewController.initialize();

            _instrumentController = new CInstrumentController();
            _instrumentController.initialize();

            string file_name = Assembly.GetEntryAssembly().Location;
            string ext = ParameterBus.getParameter<string>("ProjectFileExtension", string.Empty);
            if (!string.IsNullOrWhiteSpace(ext))
                associateExtension(file_name, ext);

            string[] args = Environment.GetCommandLineArgs();
            // args[0] is the executable, so the file to open is args[1]. Returning after the open
            // query means no empty project is created as well.
            if (args.Length > 1)
            {
                string file_path = args[1];
                if (!string.IsNullOrWhiteSpace(file_path) && File.Exists(file_path))
                {
                    CQuery q = new CQuery((int)QueryCode.OPEN_PROJECT);
                    q.setParameter("FileName", file_path);
                    MessageBus.sendQuery(q);
                    return;
                }
            }
            CQuery createEmptyQuery = new CQuery((int)QueryCode.NEW_PROJECT);
            MessageBus.sendMessage((int)MessageCode.QUERY, createEmptyQuery);
        }

        private bool CheckExistDLLs(List<string> not_found_files)
        {
            not_found_files.Clear();
            string exeFilePath = string.Empty;
            if (Assembly.GetEntryAssembly() != null)
            {
                exeFilePath = Assembly.GetEntryAssembly().Location;
            }
            // Every DLL under the executable's folder and its subfolders is searched. A required
            // name counts as found when it appears anywhere in a full path, ignoring case, so it
            // can also match a folder name. The caller's list is cleared first and then collects
            // the missing names.
            string[] names = Directory.GetFiles(Path.GetDirectoryName(exeFilePath), "*.dll", SearchOption.AllDirectories);

            foreach (string file in _need_dlls)
            {
                if (string.IsNullOrEmpty(names.FirstOrDefault(f => f.IndexOf(file, StringComparison.CurrentCultureIgnoreCase) >= 0)))
                    not_found_files.Add(file);
            }
            return not_found_files.Count == 0;
        }

        public static void associateExtension(string applicationExecutablePath, string extension)
        {
            // ",0" selects the first icon resource in the executable.
            associateExtension(applicationExecutablePath, extension, applicationExecutablePath + ",0");
        }

        public static void associateExtension(string applicationExecutablePath, string extension, string icon)
        {
            if (string.IsNullOrWhiteSpace(extension))
                return;
            try
            {
                // All keys go under the current user's Software\Classes. For example, extension
                // "abc" maps ".abc" to the type "abc_auto_file", whose Open command runs the
                // quoted executable with the quoted file path, the argument initialize later
                // reads. Errors are shown in a message box and not rethrown.
                Microsoft.Win32.RegistryKey UMkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Classes", true);

                Microsoft.Win32.RegistryKey key = UMkey.CreateSubKey("." + extension);
                key.SetValue("", extension + "_auto_file");

                Microsoft.Win32.RegistryKey dataKey = UMkey.CreateSubKey(extension + "_auto_file");
                dataKey.CreateSubKey("DefaultIcon").SetValue("", icon);

                Microsoft.Win32.RegistryKey shellKey = dataKey.CreateSubKey("Shell");
                shellKey.SetValue("", "Open");

                Microsoft.Win32.RegistryKey openKey = shellKey.CreateSubKey("Open");
                openKey.CreateSubKey("Command").SetValue("", "\"" + applicationExecutablePath + "\" \"%1\"");
                openKey.CreateSubKey(@"ddeexec\Topic").SetValue("", "System");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка записи в реестр. " + ex.Message);
            }
        }

    }
}
