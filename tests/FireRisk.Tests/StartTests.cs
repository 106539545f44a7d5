using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using telrara.Executors;
using telrara.Instruments;
using telrara.Modules;
using telrara.Views;
using Xunit;

namespace FireRisk.Tests
{
    /// <summary>
    /// The start's joins: the modules found in the program's output folder (this test's output
    /// folder holds FireRisk and every module it references) and the main window's named controls.
    /// </summary>
    public class StartTests
    {
        private static List<T> Scan<T>()
        {
            List<T> modules = new List<T>();
            new CModuleEnumerator<T>().scanFolder(AppContext.BaseDirectory, modules);
            return modules;
        }

        private static string RepoFile(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "FireRisk.slnx"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, path);
        }

        [Fact]
        public void EveryOperationCodeHasOneExecutor()
        {
            Dictionary<int, string> owners = new Dictionary<int, string>();
            foreach (IExecutor executor in Scan<IExecutor>())
            {
                executor.initialize();
                foreach (int code in executor.getOperationCodes())
                {
                    Assert.False(owners.ContainsKey(code), code + ": " + executor.GetType().Name + " and " + (owners.ContainsKey(code) ? owners[code] : ""));
                    owners[code] = executor.GetType().Name;
                }
            }
            for (int code = 1; code <= 31; code++) Assert.True(owners.ContainsKey(code), "query " + code);
        }

        [Fact]
        public void MainWindowHoldsEveryLinkedControl()
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            HashSet<string> names = new HashSet<string>(XDocument.Load(RepoFile("FireRisk/MainWindow.xaml")).Descendants()
                .Select(e => (string)e.Attribute(x + "Name")).Where(n => n != null));
            List<string> linked = new List<string>();
            foreach (IInstrument instrument in Scan<IInstrument>())
            {
                instrument.initialize();
                linked.AddRange(instrument.getComponentNames());
            }
            foreach (IView view in Scan<IView>())
            {
                view.initialize();
                linked.AddRange(view.getComponentNames());
            }
            Assert.Contains("btnNewProject", linked);
            Assert.Empty(linked.Where(n => !names.Contains(n)).Distinct());
        }
    }
}
