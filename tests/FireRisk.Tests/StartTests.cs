/*
 * Checks the start-up wiring by loading modules from the test output folder and inspecting what
 * they report. One test initializes every executor found and maps each operation code to a single
 * owner. It then requires codes 1 to 31, and every constant of three code classes, to have an
 * owner. The other test reads the main window's XAML for x:Name attributes. It requires every
 * control name the instruments and views report to exist there, with an element type that matches
 * the name's lowercase prefix. Both tests run module initialization inside
 * WithoutNewSubscriptions, so the message bus's handler table is put back afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
        /// <summary>
        /// Returns the modules of type T that CModuleEnumerator adds from the output folder into a
        /// fresh list, so an empty result means none were found.
        /// </summary>
        private static List<T> Scan<T>()
        {
            List<T> modules = new List<T>();
            new CModuleEnumerator<T>().scanFolder(AppContext.BaseDirectory, modules);
            return modules;
        }

        /// <summary>
        /// Runs the action and then takes back the message subscriptions it made, so that the
        /// modules initialized here (a log window among them) don't answer other tests' messages.
        /// </summary>
        private static void WithoutNewSubscriptions(Action action)
        {
            // Reaches the bus's private static handler table by reflection, cast to the
            // non-generic IDictionary so its key and value types need not be known; if the field
            // is renamed, GetField returns null and this line throws.
            IDictionary handlers = (IDictionary)typeof(telrara.Buses.MessageBus).GetField("_messageHandlers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Snapshots every entry before the action runs, because the table is changed in place
            // and the old values are needed to restore it.
            Dictionary<object, object> saved = handlers.Keys.Cast<object>().ToDictionary(key => key, key => handlers[key]);
            try
            {
                action();
            }
            finally
            {
                // Clearing before re-adding the snapshot drops any keys the action added; being in
                // finally, this also runs when an initialize call throws.
                handlers.Clear();
                foreach (KeyValuePair<object, object> pair in saved)
                    handlers[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Walks up from the output folder to the first directory holding FireRisk.slnx and
        /// resolves the path there; with no such directory, dir becomes null past the root and the
        /// loop throws.
        /// </summary>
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
            List<IExecutor> executors = Scan<IExecutor>();
            // Every executor is initialized before its codes are read, with the subscriptions it
            // makes rolled back.
            WithoutNewSubscriptions(() => executors.ForEach(executor => executor.initialize()));
            foreach (IExecutor executor in executors)
            {
                foreach (int code in executor.getOperationCodes())
                {
                    // The message is built even when the assertion passes, so the conditional
                    // guards the owners lookup; on a clash it names both the current executor and
                    // the type already recorded.
                    Assert.False(owners.ContainsKey(code), code + ": " + executor.GetType().Name + " and " + (owners.ContainsKey(code) ? owners[code] : ""));
                    owners[code] = executor.GetType().Name;
                }
            }
            // Each of codes 1 through 31 must be owned; a missing code 7, for example, fails with
            // "query 7".
            for (int code = 1; code <= 31; code++) Assert.True(owners.ContainsKey(code), "query " + code);
            // Every query the instruments send under their code names reaches an executor.
            foreach (Type codes in new[] { typeof(rsk.CommandType), typeof(rsk.Instruments.Query2Types), typeof(rsk.Instruments.Query3Types) })
                foreach (FieldInfo code in codes.GetFields())
                    Assert.True(owners.ContainsKey((int)code.GetValue(null)), codes.Name + "." + code.Name);
        }

        [Fact]
        public void MainWindowHoldsEveryLinkedControl()
        {
            // x:Name sits in the XAML language namespace, so only attributes in that namespace are
            // collected, not plain Name attributes.
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // Maps each x:Name to its element's local name, for example btnNewProject to Button; a
            // repeated name makes ToDictionary throw.
            Dictionary<string, string> names = XDocument.Load(RepoFile("FireRisk/MainWindow.xaml")).Descendants()
                .Where(e => e.Attribute(x + "Name") != null).ToDictionary(e => (string)e.Attribute(x + "Name"), e => e.Name.LocalName);
            List<string> linked = new List<string>();
            List<IInstrument> instruments = Scan<IInstrument>();
            List<IView> views = Scan<IView>();
            WithoutNewSubscriptions(() =>
            {
                instruments.ForEach(instrument => instrument.initialize());
                views.ForEach(view => view.initialize());
            });
            instruments.ForEach(instrument => linked.AddRange(instrument.getComponentNames()));
            views.ForEach(view => linked.AddRange(view.getComponentNames()));
            // Guards against an empty scan, which would otherwise pass the following checks
            // trivially.
            Assert.Contains("btnNewProject", linked);
            Assert.Empty(linked.Where(n => !names.ContainsKey(n)).Distinct());
            // The control types the instruments and views cast to, by the names' prefixes.
            Dictionary<string, string[]> types = new Dictionary<string, string[]>
            {
                { "btn", new[] { "Button", "ToggleButton" } }, { "mnu", new[] { "MenuItem" } }, { "bmnu", new[] { "MenuItem" } },
                { "grd", new[] { "DataGrid" } }, { "stp", new[] { "StackPanel" } }, { "tb", new[] { "ToolBar" } }, { "trv", new[] { "TreeView" } },
                { "tab", new[] { "TabControl" } }, { "img", new[] { "Image" } }, { "cb", new[] { "CheckBox" } }, { "pbr", new[] { "PropertyBar" } },
                { "spr", new[] { "Separator" } }, { "n", new[] { "NChartControl" } },
            };
            // The prefix is the run of leading lowercase letters, so bmnuX gives bmnu and nX gives
            // n. A prefix missing from the table throws rather than failing the assertion.
            // names[n] cannot miss because the previous assertion proved every name present.
            Assert.Empty(linked.Distinct().Where(n => !types[new string(n.TakeWhile(char.IsLower).ToArray())].Contains(names[n])));
            // The btn prefix accepts Button or ToggleButton, so this pins the one control that
            // must be a ToggleButton.
            Assert.Equal("ToggleButton", names["btnNeedImportNewPoint"]);
        }
    }
}
