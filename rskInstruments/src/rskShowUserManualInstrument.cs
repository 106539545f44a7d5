/*
 * Opens bundled PDF documents from the Docs folder beside the entry assembly. Each linked menu
 * item maps by its Name to an index into three parallel file tables, while the linked button and
 * select both open index 0. The culture setting picks the Russian or English table, falling back
 * to the common table when the chosen file is missing.
 */
using System;
using System.Collections.Generic;

using telrara;
using telrara.Instruments;

using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using rsk.Controls;
using rsk.Objects;
using telrara.Common;
using telrara.Buses;

namespace rsk.Instruments
{
    public class rskShowUserManualInstrument : CPushButtonInstrument
    {
        List<MenuItem> mi = new List<MenuItem>();
        /// <summary>
        /// The three tables are indexed alike: 0 is the user manual, and 1 and 2 are the
        /// methodology documents, whose names are the same in every table.
        /// </summary>
        string[] ru = new string[] { @"FireRisk_RU.pdf", @"Metodika_1140.pdf", @"Metodika_533.pdf" };
        string[] en = new string[] { @"FireRisk_EN.pdf", @"Metodika_1140.pdf", @"Metodika_533.pdf" };
        string[] com = new string[] { @"FireRisk.pdf", @"Metodika_1140.pdf", @"Metodika_533.pdf" };


        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuUserManual");
            addComponentName("mnuMetodika_1140");
            addComponentName("mnuMetodika_533");
            setToolTip("UserTemplates");
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Links each control with its own click handler. A button also gets the localized tooltip,
        /// with the hotkey text appended when there is one.
        /// </summary>
        public override void linkWithControl(object control)
        {
            if (control is Button)
            {
                _linkedButton = control as Button;

                if (_linkedButton != null)
                {
                    _linkedButton.Click += linkedButtonClick;

                    string tooltip = LocalizerBus.getL(_toolTipText);

                    if (!String.IsNullOrWhiteSpace(_hotKeyToolTip))
                        tooltip = tooltip + " (" + _hotKeyToolTip + ")";

                    _linkedButton.ToolTip = tooltip;
                }
            }
            else if (control is MenuItem)
            {
                var menuItem = control as MenuItem;

                if (menuItem != null)
                {
                    menuItem.Click += linkedMenuItemClick;

                    if (!String.IsNullOrWhiteSpace(_hotKeyToolTip))
                        menuItem.InputGestureText = _hotKeyToolTip;

                    mi.Add(menuItem);
                }
            }
        }

        private void linkedMenuItemClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                // -1 marks an unrecognized item name, for which nothing is opened.
                int ii = -1;
                if (menuItem.Name == "mnuUserManual")
                {
                    ii = 0;
                }
                else if (menuItem.Name == "mnuMetodika_1140")
                {
                    ii = 1;
                }
                else if (menuItem.Name == "mnuMetodika_533")
                {
                    ii = 2;
                }

                if (ii != -1)
                {
                    OpenManual(ii);
                }
            }
        }

        private void linkedButtonClick(object sender, RoutedEventArgs e)
        {
            OpenManual(0);
        }

        public override void select()
        {
            OpenManual(0);
        }

        /// <summary>
        /// Expects an index from 0 to 2. Shell launch errors, such as a missing file, are shown in
        /// a message box.
        /// </summary>
        public void OpenManual(int index)
        {
            string fileName = GetFileName(index);

            try
            {
                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private string GetFileName(int index)
        {
            // Files are looked up relative to the executable's folder, not the working directory.
            string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            string newFile = "";
            // This is a substring match on the culture name. With no setting, the default "ru-RU"
            // selects the Russian table.
            if (ConfigBus.getParameter<string>("CultureName", "ru-RU").Contains("ru"))
            {
                newFile = ru[index];
            }
            else
            {
                newFile = en[index];
            }
            // Example: CultureName "en-US" with index 0 tries Docs\FireRisk_EN.pdf. If that file
            // is absent it uses Docs\FireRisk.pdf without checking that this one exists.
            if (!File.Exists(Path.Combine(path, "Docs", newFile)))
            {
                newFile = com[index];
            }

            return Path.Combine(path, "Docs", newFile);
        }

    }
}
