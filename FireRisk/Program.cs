using System;
using System.Text;
using telrara.Buses;
using telrara.Executors;
using telrara.Instruments;
using telrara.Model;
using telrara.Objects;
using telrara.Views;

namespace FireRisk
{
    /// <summary>
    /// The program's start: settings and module folders first, then the application with the main
    /// window, which creates the main controller.
    /// </summary>
    public static class Program
    {
        public static readonly string ConfigFileName = AppDomain.CurrentDomain.BaseDirectory + "FireRisk.settings.xml";

        [STAThread]
        public static void Main()
        {
            Initialize();
            new BELRORA.App().Run(new MainWindow());
        }

        /// <summary>
        /// Everything before the main window: settings, the program's parameters, the module
        /// folders and the default objects of a new project.
        /// </summary>
        public static void Initialize()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            ConfigBus.loadConfig(ConfigFileName);

            ParameterBus.setParameter("ProgramName", "FireRisk");
            ParameterBus.setParameter("ProgramShortName", "FireRisk");
            ParameterBus.setParameter("ProgramVersion", 1);
            ParameterBus.setParameter("ProgramSubversion", 50);
            ParameterBus.setParameter("ProgramBuild", 0);
            ParameterBus.setParameter("ProgramVersionString", "1.50");
            ParameterBus.setParameter("MinProgramVersionString", "1.50");
            ParameterBus.setParameter("MaxProgramVersionString", "1.50");
            ParameterBus.setParameter("ProjectFileExtension", "rsk");

            CQueryController.addModuleFolder("exepath");
            CViewController.addModuleFolder("exepath");
            CInstrumentController.addModuleFolder("exepath");
            CObjectFactory.addModuleFolder("exepath");

            // The calculation root and the managers created under it in a new project, then the
            // project settings and the report manager at the root, and its report. Each one is
            // parented on the one before, so the variants' manager follows the scenario manager.
            CModel.addDefaultObjectClassName("rskCalculation");
            CModel.addDefaultObjectClassName("rskScenarioManager");
            CModel.addDefaultObjectClassName("rskCompositeScenarioManager");
            CModel.addDefaultObjectClassName("rskRoomManager");
            CModel.addDefaultObjectClassName("rskPeopleGroupManager");
            CModel.addDefaultObjectClassName("rskProjectSettings");
            CModel.addDefaultObjectClassName("rskReportManager");
            CModel.addDefaultObjectClassName("rskReport");
        }
    }
}
