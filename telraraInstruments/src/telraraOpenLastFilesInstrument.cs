/*
 * Shows recently used project files, read from config, as menu items and opens one when it is
 * clicked. Menu items and a separator are collected as they are linked. The list is rebuilt from
 * the config keys LastFileName1, LastFileName2 and so on whenever a project open or save finishes,
 * and when the separator is linked. Empty entries are hidden, and the separator shows only if at
 * least one entry is visible.
 */
namespace telrara.Instruments
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using telrara.Buses;
    using telrara.Executors;
    using telrara.Info;
    using telrara.Objects;

    public class telraraOpenLastFilesInstrument: CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuLastFile1");
            addComponentName("mnuLastFile2");
            addComponentName("mnuLastFile3");
            addComponentName("mnuLastFile4");
            addComponentName("mnuLastFile5");

            addComponentName("sprLastFilesSeparator");
            
            MessageBus.subscribeToMessage((int)MessageCode.PROJECT_OPEN_FINISHED, onProjectOpenFinished);
            MessageBus.subscribeToMessage((int)MessageCode.PROJECT_SAVE_FINISHED, onProjectSaveFinished);
        }

        private void onProjectOpenFinished(object arg)
        {
            updateLastFilesList();
        }

        private void onProjectSaveFinished(object arg)
        {
            updateLastFilesList();            
        }
        
        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Link with control.
        /// </summary>
        /// <param name="control">Control.</param>
        public override void linkWithControl(object control)
        {
            base.linkWithControl(control);

            if (control is MenuItem)
            {
                var item = control as MenuItem;

                // Items keep their linking order, which fixes the mapping: the item at index i
                // shows the config key LastFileName(i+1).
                _menuItems.Add(item);                
                item.Click += item_Click;
            }
            if (control is Separator)
            {
                // Linking the separator triggers the first fill of the list; items linked after it
                // keep their state until the next open or save message.
                _separator = control as Separator;
                updateLastFilesList();
            }
        }

        void item_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;

            if (item == null)
            {
                return;
            }

            // Tag holds the full path, while the header may be shortened and have doubled
            // underscores, so the path is read from Tag.
            if (!(item.Tag is string))
            {
                return;
            }

            var fileName = item.Tag as string;

            if (String.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            // A missing file gets a localized message with the path put into the format string,
            // and no open query is sent.
            if (!System.IO.File.Exists(fileName))
            {
                MessageBox.Show(String.Format(LocalizerBus.getL("FileNotFoundError"), fileName));
                return;
            }

            var query = new CQuery((int)QueryCode.OPEN_PROJECT);            
            query.setParameter("FileName", fileName);
            MessageBus.sendQuery(query);
        }

        public override void select()
        {
            base.select();            
        } 

        private void updateLastFilesList()
        {
            var window = ParameterBus.getParameter<Window>("MainWindow");

            if (window == null)
            {
                return;
            }

            // If method called not from main thread - invoke it from there.
            if (!window.Dispatcher.CheckAccess())
            {            
                window.Dispatcher.BeginInvoke(new Action(updateLastFilesList));
                return;
            }
            
            bool visible = false;

            for (int i = 0; i < _menuItems.Count; i++)
	        {
                var menuItem = _menuItems[i];

                var file = ConfigBus.getParameter<string>("LastFileName" + (i + 1), string.Empty);

                if (string.IsNullOrWhiteSpace(file))
                {                                
                    menuItem.Visibility = Visibility.Collapsed;
                }
                else
                {
                    visible = true;
                    
                    menuItem.Visibility = Visibility.Visible;
                    menuItem.Tag = file;

                    // Compress long name, because windows menu item width limited.
                    var compressedName = file;

                    var arrNames = compressedName.Split('\\');

                    // Paths over 50 characters with at least four parts keep the first part and
                    // the last two: D:\Projects\Engineering\Models\Archive\Site\plan_v2.prj (55
                    // characters, 7 parts) becomes D:\...\Site\plan_v2.prj.
                    if (compressedName.Length > 50 && arrNames.Length > 3)
                    {
                        compressedName = arrNames[0] + "\\...\\" + arrNames[arrNames.Length - 2] + "\\" + arrNames[arrNames.Length - 1];
                    }

                    // Replace '_' => '__' to avoid menu key badge decoration in file name.
                    menuItem.Header = compressedName.Replace("_", "__");
                }
	        }

            if (_separator != null)
            {
                if (visible)
                {
                    _separator.Visibility = Visibility.Visible;
                }
                else
                {
                    _separator.Visibility = Visibility.Collapsed;
                }
            }
        }

        List<MenuItem> _menuItems = new List<MenuItem>();
        /// <summary>
        /// Stays null until a separator is linked, and visibility updates skip it until then.
        /// </summary>
        Separator _separator;
    }
}
