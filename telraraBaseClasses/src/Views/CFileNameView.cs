/*
 * Keeps the main window title in step with the project: on each update it reads the program,
 * project and project file names from ParameterBus and writes them, plus a localized suffix, to
 * the window registered as MainWindow.
 */
using System;
using System.Windows.Controls;
using telrara.Objects;
using telrara.Model;
using telrara.Buses;
using telrara.Executors;

namespace telrara.Views
{
    public abstract class CFileNameView : CView
    {
        ////////////////////////////////////////////
        public override void initialize()
        {
            base.initialize();
        }
        ////////////////////////////////////////////
        public override void linkWithControl(object control)
        {
        }
        ////////////////////////////////////////////
        public override void update()
        {
            base.update();
            // Without a registered main window the title is left as it is.
            var window = telrara.Buses.ParameterBus.getParameter<System.Windows.Window>("MainWindow");
            if (window == null)
                return;

            if (!window.Dispatcher.CheckAccess())
            {
                // Off the UI thread the whole update is re-posted to the window's dispatcher, so
                // base.update runs again there.
                window.Dispatcher.BeginInvoke(new Action(update));
                return;
            }
            string exeName = telrara.Buses.ParameterBus.getParameter<string>("ProgramName", string.Empty);
            string projectName = telrara.Buses.ParameterBus.getParameter<string>("ProjectName", string.Empty);
            string fileName = telrara.Buses.ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
            string title = string.Empty;
            // The file name takes precedence over the project name. Example: file "a.prj" and
            // program "App" give "a.prj - App - " followed by the localized text; with both names
            // empty the title starts with " - ".
            if (string.IsNullOrEmpty(fileName))
            {
                title = projectName + " - " + exeName;
            }
            else
            {
                title = fileName + " - " + exeName;
            }

            title = title + " - " + telrara.Buses.LocalizerBus.getL("DemoVersion");
            window.Title = title;
        }
        ////////////////////////////////////////////
    }
}
